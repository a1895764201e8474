/*
 * Runs the game as a console program driven by text commands. Start clears all engine state,
 * builds three block templates and registers the mainmenu and level scenes, so it must run before
 * Command or Show. Command then turns each line into input state and advances frames, in which the
 * scripts read that state. Show returns a text snapshot of what the last frame left: the GUI
 * controls it drew, the root objects, the player's stats and the global settings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

public static class Game
{
    static void Main()
    {
        Start();
        Console.Write(Show());
        string line;
        // The loop stops when a command leads to Application.Quit, or when input ends, because
        // ReadLine gives null at the end of the stream.
        while (!Engine.quit && (line = Console.ReadLine()) != null)
        {
            Console.Write(Command(line));
        }
    }

    public static void Start()
    {
        Engine.Reset();
        List<generation> generations = new List<generation>();
        GameObject freeBlock = Block("freeBlock", generations);
        GameObject oneBlock = Block("oneBlock", generations);
        GameObject twoBlock = Block("twoBlock", generations);
        // The generation components are wired only after all three templates exist, because each
        // one needs references to every template, including the ones built after its own.
        foreach (generation g in generations)
        {
            g.freeBlock = freeBlock;
            g.oneBlock = oneBlock;
            g.twoBlock = twoBlock;
        }

        Engine.scenes["mainmenu"] = () => new GameObject("mainmenu").AddComponent<mainmenu>().autor = new GUIStyle();
        Engine.scenes["level"] = () =>
        {
            UnityEngine.Object.Instantiate(freeBlock, Vector3.zero, Quaternion.identity);
            GameObject player = new GameObject("player");
            character c = player.AddComponent<character>();
            c.player = player;
            c.uCharControler = player.AddComponent<CharacterController>();
            userGUI gui = player.AddComponent<userGUI>();
            gui.ml1 = player.AddComponent<MouseLook>();
            gui.ml2 = Child("camera", player).AddComponent<MouseLook>();
            GameObject flashlight = Child("flashlight", player);
            gui.l = flashlight.AddComponent<light>();
            gui.l.l = flashlight.AddComponent<Light>();
            gui.timer = new GUIStyle();
        };
        Application.LoadLevel("mainmenu");
        Engine.Frame();
        Engine.Frame(); // the first frame loads the menu, the second draws it
    }

    static GameObject Block(string name, List<generation> generations)
    {
        // Engine.Reset has just cleared Engine.scene, so the GameObject constructor keeps this
        // template out of Engine.objects. Templates therefore get no frames, are not shown and
        // cannot be found by Physics; only their copies take part.
        GameObject block = new GameObject(name);
        GameObject cell = Child("cell", block);
        Collider collider = cell.AddComponent<Collider>();
        collider.size = new Vector3(10, 10, 10);
        collider.isTrigger = true;
        generations.Add(cell.AddComponent<generation>());
        return block;
    }

    static GameObject Child(string name, GameObject parent)
    {
        GameObject child = new GameObject(name);
        // Setting the parent also adds the child to the parent's children list, which lets
        // Instantiate copy the cell along with its block.
        child.transform.parent = parent.transform;
        return child;
    }

    public static string Command(string line)
    {
        // An empty or blank line leaves words empty, so words[0] throws and the line is reported
        // as unknown, the same as a bad number, a missing argument or an unknown key name.
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        int frames = 1;
        try
        {
            switch (words[0])
            {
                case "hold":
                    Input.held.Add(Enum.Parse<KeyCode>(words[1]));
                    break;
                case "release":
                    Input.held.Remove(Enum.Parse<KeyCode>(words[1]));
                    break;
                case "press":
                    Input.pressed.Add(Enum.Parse<KeyCode>(words[1]));
                    break;
                case "click":
                    Input.click = new Vector3(float.Parse(words[1]), float.Parse(words[2]), 0);
                    break;
                case "look":
                    Input.mouseX = float.Parse(words[1]);
                    break;
                case "wait":
                    frames = int.Parse(words[1]);
                    break;
                default:
                    throw new FormatException();
            }
        }
        catch (Exception)
        {
            return "unknown command: " + line + "\n";
        }
        // Each command runs one frame, except wait n, which runs n frames, so wait 0 runs none.
        // Pressed keys, the click and mouseX are cleared at the end of every frame, so press,
        // click and look last one frame, while hold lasts until release.
        for (int i = 0; i < frames && !Engine.quit; i++)
        {
            Engine.Frame();
        }
        return Show();
    }

    /// <summary>
    /// When several scene objects have a T, the first in Engine.objects order wins.
    /// </summary>
    public static T Find<T>() => Engine.Components<T>().FirstOrDefault();

    public static string Show()
    {
        StringBuilder view = new StringBuilder();
        foreach (var control in GUI.drawn)
        {
            view.AppendLine(control.kind + " " + control.rect + " " + control.text.Replace("\n", " "));
        }
        foreach (GameObject o in Engine.objects.Where(o => o.transform.parent == null))
        {
            view.AppendLine(o.name + " " + o.transform.position);
        }
        character player = Find<character>();
        if (player != null)
        {
            view.AppendLine("HP " + player.playerHP + " isDead " + player.isDead + " flashlight " + Find<Light>().range);
        }
        view.AppendLine("timeScale " + Time.timeScale + " showCursor " + Screen.showCursor + " volume " + AudioListener.volume
            + " screen " + Screen.width + "x" + Screen.height + " fullScreen " + Screen.fullScreen);
        return view.ToString();
    }
}
