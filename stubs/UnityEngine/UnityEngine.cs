// Stand-in for the Unity engine: only what the game's scripts call, and Engine, the host that builds scenes and runs frames.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 zero => new Vector3(0, 0, 0);
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        public override string ToString() => $"({x:F1}, {y:F1}, {z:F1})";
    }

    public struct Quaternion
    {
        public static Quaternion identity => new Quaternion();
    }

    public struct Rect
    {
        public float x, y, width, height;

        public Rect(float x, float y, float width, float height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }

        public bool Contains(Vector3 point) => point.x >= x && point.x < x + width && point.y >= y && point.y < y + height;
        public override string ToString() => $"({x}, {y}, {width}, {height})";
    }

    public enum KeyCode { Space, Escape, LeftShift, W, A, S, D, Mouse0 }

    public class Object
    {
        public string name;

        /// <summary>
        /// Unity applies the rotation argument to the copy; this stub ignores it and sets only the
        /// position.
        /// </summary>
        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            GameObject copy = Copy(original, null);
            copy.name = original.name + "(Clone)";
            copy.transform.position = position;
            return copy;
        }

        static GameObject Copy(GameObject original, Transform parent)
        {
            GameObject copy = new GameObject(original.name);
            copy.transform = (Transform)original.transform.Copy(copy);
            copy.transform.children = new List<Transform>();
            copy.transform.parent = parent;
            copy.components = original.components.Select(c => c.Copy(copy)).ToList();
            foreach (Transform child in original.transform.children)
            {
                Copy(child.gameObject, copy.transform);
            }
            return copy;
        }
    }

    public class GameObject : Object
    {
        public Transform transform;
        public List<Component> components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            // Unity puts every new GameObject into the active scene. Here an object made before
            // any scene has loaded, for example right after Engine.Reset, is left out of
            // Engine.objects, and so it never takes part in frames, physics or Engine.Components.
            if (Engine.scene != null)
            {
                Engine.objects.Add(this);
            }
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T { gameObject = this };
            components.Add(component);
            return component;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject;
        public Transform transform => gameObject.transform;

        internal Component Copy(GameObject owner)
        {
            Component copy = (Component)MemberwiseClone();
            copy.gameObject = owner;
            return copy;
        }
    }

    public class Transform : Component
    {
        public Vector3 localPosition;
        public float yAngle;
        internal List<Transform> children = new List<Transform>();
        Transform parentTransform;

        public Transform parent
        {
            get => parentTransform;
            set
            {
                parentTransform = value;
                value?.children.Add(this);
            }
        }

        public Vector3 position
        {
            // Unity also applies the parent's rotation and scale; here the world position is only
            // the parent's position plus localPosition.
            get => parent == null ? localPosition : parent.position + localPosition;
            set => localPosition = parent == null ? value : value - parent.position;
        }

        public Vector3 TransformDirection(Vector3 direction)
        {
            double turn = yAngle * Math.PI / 180;
            float cos = (float)Math.Cos(turn), sin = (float)Math.Sin(turn);
            return new Vector3(direction.x * cos + direction.z * sin, direction.y, direction.z * cos - direction.x * sin);
        }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;

        internal void Send(string message, object argument = null)
        {
            var method = GetType().GetMethod(message, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic);
            method?.Invoke(this, method.GetParameters().Length == 0 ? null : new[] { argument });
        }
    }

    public class Light : Behaviour
    {
        public float range;
    }

    public class Collider : Component
    {
        public Vector3 size;
        public bool isTrigger;

        internal float Distance(Vector3 point)
        {
            Vector3 center = transform.position;
            float dx = Math.Max(Math.Abs(point.x - center.x) - size.x / 2, 0);
            float dy = Math.Max(Math.Abs(point.y - center.y) - size.y / 2, 0);
            float dz = Math.Max(Math.Abs(point.z - center.z) - size.z / 2, 0);
            return (float)Math.Sqrt(dx * dx + dy * dy + dz * dz);
        }
    }

    public class CharacterController : Collider
    {
        public bool isGrounded;
        public Vector3 velocity;
        List<Collider> inside = new List<Collider>();

        public void Move(Vector3 motion)
        {
            Vector3 position = transform.position + motion;
            // Unity's CharacterController collides with the scene's colliders. This stub stops
            // only at the plane y = 0 and counts as grounded there; it meets other colliders only
            // as triggers.
            isGrounded = position.y <= 0;
            position.y = Math.Max(position.y, 0);
            transform.position = position;
            velocity = Time.deltaTime == 0 ? Vector3.zero : motion * (1 / Time.deltaTime);
            List<Collider> entered = Physics.OverlapSphere(position, 0).Where(c => c.isTrigger).ToList();
            foreach (Collider trigger in entered.Except(inside))
            {
                foreach (MonoBehaviour behaviour in trigger.gameObject.components.OfType<MonoBehaviour>())
                {
                    behaviour.Send("OnTriggerEnter", this);
                }
            }
            inside = entered;
        }
    }

    public static class Physics
    {
        public static Collider[] OverlapSphere(Vector3 center, float radius)
        {
            return Engine.Components<Collider>().Where(c => c.Distance(center) <= radius).ToArray();
        }
    }

    public static class AudioListener
    {
        public static float volume = 1;
    }

    public static class Input
    {
        public static HashSet<KeyCode> held = new HashSet<KeyCode>();
        public static HashSet<KeyCode> pressed = new HashSet<KeyCode>();
        public static float mouseX;
        public static Vector3? click;

        public static bool GetKey(KeyCode key) => held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => pressed.Contains(key);
        public static bool GetMouseButton(int button) => button == 0 && GetKey(KeyCode.Mouse0);

        public static float GetAxis(string axisName)
        {
            switch (axisName)
            {
                // Unity smooths keyboard axes toward their target over several frames; here the
                // value jumps straight to -1, 0 or 1.
                case "Horizontal":
                    return Held(KeyCode.D) - Held(KeyCode.A);
                case "Vertical":
                    return Held(KeyCode.W) - Held(KeyCode.S);
                case "Mouse X":
                    return mouseX;
            }
            return 0;
        }

        static float Held(KeyCode key) => GetKey(key) ? 1 : 0;

        internal static void EndFrame()
        {
            pressed.Clear();
            mouseX = 0;
            click = null;
        }
    }

    public static class Time
    {
        public static float timeScale = 1;
        /// <summary>
        /// Unity measures the real time of each frame; this stub uses a fixed 0.02 s scaled by
        /// timeScale. That makes 50 frames one second at timeScale 1, and deltaTime 0 at timeScale
        /// 0.
        /// </summary>
        public static float deltaTime => 0.02f * timeScale;
    }

    public static class Random
    {
        static System.Random random = new System.Random();

        public static int Range(int min, int max) => random.Next(min, max);
    }

    public static class Screen
    {
        public static int width = 1440;
        public static int height = 900;
        public static bool fullScreen = true;
        public static bool showCursor = true;

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
            fullScreen = fullscreen;
        }
    }

    public static class Application
    {
        public static void LoadLevel(string name) => Engine.pending = name;
        public static void Quit() => Engine.quit = true;
    }

    public class GUIStyle
    {
    }

    public static class GUI
    {
        public static List<(string kind, Rect rect, string text)> drawn = new List<(string, Rect, string)>();
        static Rect group;

        public static void BeginGroup(Rect position) => group = position;
        public static void EndGroup() => group = new Rect();
        public static void Label(Rect position, string text) => Draw("Label", position, text);
        public static void Box(Rect position, string text) => Draw("Box", position, text);
        public static void Box(Rect position, string text, GUIStyle style) => Draw("Box", position, text);
        public static bool Button(Rect position, string text) => Draw("Button", position, text) != null;
        public static bool Toggle(Rect position, bool value, string text) => Draw("Toggle", position, text + " " + value) == null ? value : !value;

        public static float HorizontalSlider(Rect position, float value, float leftValue, float rightValue)
        {
            Vector3? click = Draw("HorizontalSlider", position, value.ToString());
            return click == null ? value : leftValue + (click.Value.x - group.x - position.x) / position.width * (rightValue - leftValue);
        }

        static Vector3? Draw(string kind, Rect position, string text)
        {
            Rect rect = new Rect(group.x + position.x, group.y + position.y, position.width, position.height);
            drawn.Add((kind, rect, text));
            Vector3? click = Input.click;
            if (kind == "Label" || kind == "Box" || click == null || !rect.Contains(click.Value))
            {
                return null;
            }
            Input.click = null;
            return click;
        }
    }

    public static class Engine
    {
        public static Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        public static List<GameObject> objects = new List<GameObject>();
        public static string scene;
        public static string pending;
        public static bool quit;

        public static void Reset()
        {
            scenes.Clear();
            objects.Clear();
            scene = pending = null;
            quit = false;
            Input.held.Clear();
            Input.EndFrame();
            Time.timeScale = AudioListener.volume = 1;
            Screen.SetResolution(1440, 900, true);
            Screen.showCursor = true;
        }

        public static IEnumerable<T> Components<T>() => objects.SelectMany(o => o.components).OfType<T>();

        public static void Frame()
        {
            List<MonoBehaviour> behaviours = Components<MonoBehaviour>().ToList();
            foreach (MonoBehaviour behaviour in behaviours.Where(b => b.enabled))
            {
                if (!behaviour.started)
                {
                    behaviour.started = true;
                    behaviour.Send("Start");
                }
                behaviour.Send("Update");
            }
            GUI.drawn.Clear();
            foreach (MonoBehaviour behaviour in behaviours.Where(b => b.enabled))
            {
                behaviour.Send("OnGUI");
            }
            Input.EndFrame();
            if (pending != null)
            {
                objects.Clear();
                scene = pending;
                pending = null;
                scenes[scene]();
            }
        }
    }
}
