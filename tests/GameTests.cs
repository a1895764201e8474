/*
 * Plays the game end to end through Game.Command, using the same text commands the console loop
 * accepts. The tests check the controls drawn in the last frame along with engine, screen and
 * player state. Each test starts with Game.Start, which resets the engine's static state; because
 * all tests share that state, parallel runs are turned off. Click and Play advance frames
 * themselves.
 */
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GameTests
{
    /// <summary>
    /// Only the controls from the most recent frame count, matched by the start of their text.
    /// </summary>
    static bool Drawn(string text) => GUI.drawn.Any(c => c.text.StartsWith(text));

    static void Click(string text, float along = 0.5f)
    {
        // A control is found either by its kind, as with HorizontalSlider, or by the start of its
        // text. The click lands at the given fraction of the width, so along 0.25 on a slider
        // gives leftValue + 0.25 × (rightValue − leftValue).
        Rect r = GUI.drawn.First(c => c.kind == text || c.text.StartsWith(text)).rect;
        Game.Command($"click {r.x + r.width * along} {r.y + r.height / 2}");
        // A scene requested by the click loads at the end of the click frame. This extra frame
        // draws the new state, so GUI.drawn then shows the screen the click led to.
        Game.Command("wait 1");
    }

    static character Play()
    {
        Game.Start();
        Click("Играть");
        Game.Command("wait 1");
        return Game.Find<character>();
    }

    static Vector3[] Blocks() => Engine.objects.Where(o => o.name.EndsWith("Block")).Select(o => o.transform.position).ToArray();

    [Fact]
    public void PlayLoadsTheLevel()
    {
        Assert.NotNull(Play());
        Assert.Contains(Vector3.zero, Blocks());
        Assert.True(Drawn("Time: 0:0:0"));
    }

    [Fact]
    public void VideoOptionsSetTheResolutionAndMode()
    {
        Game.Start();
        Click("Опции");
        Assert.True(Drawn("Видео"));
        Click("Видео");
        Click("HorizontalSlider", 0);
        Click("На весь экран?");
        Click("Сохранить");
        Assert.True(Drawn("800x600"));
        Assert.Equal((800, 600, false), (Screen.width, Screen.height, Screen.fullScreen));
        Click("Назад");
        Assert.True(Drawn("Аудио"));
    }

    [Fact]
    public void AudioOptionsSetTheVolume()
    {
        Game.Start();
        Click("Опции");
        Click("Аудио");
        Click("HorizontalSlider", 0.25f);
        Assert.Equal(0.25f, AudioListener.volume);
        Assert.True(Drawn("25%"));
    }

    [Fact]
    public void AboutShowsTheAuthorAndVersion()
    {
        Game.Start();
        Click("Об авторе");
        Assert.Contains(GUI.drawn, c => c.text.Contains("Иван Петров") && c.text.EndsWith("Версия сборки: 0.1.2"));
        Click("Назад");
        Assert.True(Drawn("Играть"));
    }

    [Fact]
    public void ExitEndsTheGame()
    {
        Game.Start();
        // An unknown command returns at once and runs no frame.
        Assert.StartsWith("unknown", Game.Command("fly"));
        Click("Выход");
        Assert.True(Engine.quit);
    }

    [Fact]
    public void PlayerWalksRunsTowardsWhereItFaces()
    {
        Transform player = Play().transform;
        // mouseX lasts one frame, in which the MouseLook on the player turns it by 6 × 15 = 90
        // degrees. At yAngle 90, TransformDirection maps (0, 0, 1) to (1, 0, 0), so the walk is
        // expected along x with z at 0.
        Game.Command("look 6");
        Game.Command("hold W");
        Game.Command("wait 9");
        float walked = player.position.x;
        Assert.Equal(1.2f, walked, 2);
        Assert.Equal(0, player.position.z, 2);
        Game.Command("hold LeftShift");
        Game.Command("wait 10");
        Assert.Equal(1.92f, player.position.x - walked, 2);
    }

    [Fact]
    public void PlayerJumpsOnlyFromTheGround()
    {
        character player = Play();
        // A press lasts only one frame, so the second press comes while the player is still in the
        // air.
        Game.Command("press Space");
        float rising = player.uCharControler.velocity.y;
        Game.Command("press Space");
        Assert.True(player.uCharControler.velocity.y < rising);
        Assert.True(player.transform.position.y > 0);
    }

    [Fact]
    public void LandingFromAHeightCostsHpAndHpUnderOneKills()
    {
        character player = Play();
        player.transform.position = new Vector3(0, 30, 0);
        Game.Command("wait 90");
        Assert.Equal(97, player.playerHP);
        Assert.False(player.isDead);
        player.playerHP = 3;
        player.transform.position = new Vector3(0, 30, 0);
        Game.Command("wait 90");
        Assert.Equal(0, player.playerHP);
        Assert.True(player.isDead);
    }

    [Fact]
    public void MazeGrowsOnlyAtFreeCellsOncePerBlock()
    {
        character player = Play();
        Assert.Equal(5, Blocks().Length);
        Game.Command("hold W");
        Game.Command("wait 60");
        Game.Command("release W");
        Vector3[] blocks = Blocks();
        Assert.Equal(8, blocks.Length);
        Assert.Equal(8, blocks.Distinct().Count());
        Assert.Contains(new Vector3(0, 0, 20), blocks);
        Assert.DoesNotContain(Engine.objects, o => o.name.Contains("(Clone)"));
        // Removing these objects from Engine.objects takes the z = 20 block out of frames and out
        // of Blocks(). Moving to the origin and back then makes the controller enter the z = 10
        // cell's trigger again, because Move fires OnTriggerEnter only for triggers it did not
        // overlap on its previous move.
        Engine.objects.RemoveAll(o => o.transform.position.z == 20);
        player.transform.position = Vector3.zero;
        Game.Command("wait 1");
        player.transform.position = new Vector3(0, 0, 10);
        Game.Command("wait 2");
        Assert.Equal(7, Blocks().Length);
    }

    [Fact]
    public void FlashlightShinesWhileMouseIsHeld()
    {
        Play();
        Game.Command("hold Mouse0");
        Assert.Equal(11, Game.Find<Light>().range);
        Game.Command("release Mouse0");
        Assert.Equal(0, Game.Find<Light>().range);
    }

    [Fact]
    public void TimerCountsMinutesAndHours()
    {
        Play();
        // 3000 frames × 0.02 s = 60 s, one minute.
        Game.Command("wait 3000");
        Assert.True(Drawn("Time: 0:1:"));
        userGUI gui = Game.Find<userGUI>();
        gui.timeMin = 59;
        Game.Command("wait 3000");
        Assert.True(Drawn("Time: 1:0:"));
    }

    [Fact]
    public void PauseStopsTheGameAndLeadsToSettingsAndMenu()
    {
        character player = Play();
        userGUI gui = Game.Find<userGUI>();
        Game.Command("hold W");
        // The position is taken after the Escape frame, so the check covers only the 10 frames at
        // timeScale 0, in which Time.deltaTime is 0.
        Game.Command("press Escape");
        Vector3 stood = player.transform.position;
        Game.Command("wait 10");
        Assert.Equal(stood, player.transform.position);
        Assert.Equal(0, Time.timeScale);
        Assert.True(Screen.showCursor);
        Assert.False(gui.ml1.enabled || gui.ml2.enabled || gui.l.enabled);
        Assert.True(Drawn("Time: 0:0:0"));
        Click("Продолжить");
        Assert.Equal(1, Time.timeScale);
        Assert.True(gui.ml1.enabled && gui.ml2.enabled && gui.l.enabled);
        Game.Command("press Escape");
        Click("Настройки");
        Click("Видео");
        Assert.True(Drawn("Разрешение:"));
        Click("Назад");
        Click("Назад");
        Click("Выход");
        Assert.True(Drawn("Играть"));
        // Loading a scene clears Engine.objects, so going back to the menu removes the player.
        Assert.Null(Game.Find<character>());
    }
}
