// Stands in for Unity's player: sets the paths, loads the first build scene, runs frames, and takes typed commands for screen, touch, keys and the Bluetooth gun.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using com.example.ble;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;
using Object = UnityEngine.Object;

public static class Program
{
    static ConcurrentQueue<string> s_Lines = new ConcurrentQueue<string>();
    static volatile bool s_InputEnded;
    static float s_WaitUntil;
    static bool s_Quit;
    static List<KeyCode> s_Pressed = new List<KeyCode>();
    static bool s_Touched;

    public static int Main(string[] args)
    {
        string root = AppContext.BaseDirectory;
        string data = null;
        RuntimePlatform platform = RuntimePlatform.LinuxPlayer;
        double speed = 1;
        string behaviour = null;
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            switch (args[i])
            {
                case "--root": root = args[i + 1]; break;
                case "--data": data = args[i + 1]; break;
                case "--platform": platform = Enum.Parse<RuntimePlatform>(args[i + 1]); break;
                case "--speed": speed = double.Parse(args[i + 1], CultureInfo.InvariantCulture); break;
                case "--behaviour": behaviour = args[i + 1]; break;
                default: Console.WriteLine("unknown option " + args[i]); return 1;
            }
        }
        Engine.Boot(Path.Combine(root, "Assets"), data ?? Path.Combine(root, "PersistentData"), platform);
        if (behaviour != null)
        {
            // A debug screen whose scene is not shipped: a new object with that behaviour of the game is all there is.
            new GameObject(behaviour).AddComponent(Type.GetType(behaviour + ", Assembly-CSharp", true));
        }
        else
        {
            // Unity's player loads build scene 0 by itself; this stub loads the scene by name
            // after Boot.
            UnityEngine.SceneManagement.SceneManager.LoadSceneAsync("Logo");
        }

        Thread reader = new Thread(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                s_Lines.Enqueue(line);
            }
            s_InputEnded = true;
        });
        reader.IsBackground = true;
        reader.Start();

        // Frames run at real time divided by speed; between two frames the next queued command runs.
        Stopwatch clock = Stopwatch.StartNew();
        for (long frame = 1; !s_Quit && !Engine.IsQuitting; frame++)
        {
            if (Time.unscaledTime >= s_WaitUntil)
            {
                if (s_Lines.TryDequeue(out string line))
                {
                    try
                    {
                        Run(line.Trim());
                    }
                    catch (Exception e)
                    {
                        // A bad number, or a handler's exception, which Unity's event system logs too; the frames go on.
                        Debug.LogException(e);
                    }
                }
                else if (s_InputEnded && s_Lines.IsEmpty)
                {
                    break;
                }
            }
            Engine.Frame();
            // A key command holds its key down for exactly one frame, unlike a real key, which
            // stays down until released.
            foreach (KeyCode key in s_Pressed)
            {
                Input.SetKey(key, false);
            }
            s_Pressed.Clear();
            if (s_Touched)
            {
                Input.SetTouches();
                s_Touched = false;
            }
            int ahead = (int)(frame * 1000 / 60.0 / speed - clock.ElapsedMilliseconds);
            if (ahead > 0)
            {
                Thread.Sleep(ahead);
            }
        }
        Engine.Quit();
        return 0;
    }

    static void Run(string line)
    {
        string[] words = line.Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
        string command = words.Length > 0 ? words[0] : "";
        string rest = words.Length > 1 ? words[1] : "";
        // For type and pick: the path, then the text or index.
        string[] pair = rest.Split(' ', 2);
        string arg = pair.Length > 1 ? pair[1] : "";
        GameObject go;
        switch (command)
        {
            case "":
                break;
            case "click":
                if ((go = Find(rest)) != null)
                {
                    Pointer(go, ExecuteEvents.pointerDownHandler);
                    Pointer(go, ExecuteEvents.pointerUpHandler);
                    Pointer(go, ExecuteEvents.pointerClickHandler);
                }
                break;
            case "down":
                if ((go = Find(rest)) != null) Pointer(go, ExecuteEvents.pointerDownHandler);
                break;
            case "up":
                if ((go = Find(rest)) != null) Pointer(go, ExecuteEvents.pointerUpHandler);
                break;
            case "type":
                if (pair[0].StartsWith("{"))
                {
                    // {N}: the N-th OnGUI text field of a debug screen, during the next frame.
                    GUILayout.Type(int.Parse(pair[0].Trim('{', '}')), arg);
                }
                else if ((go = Find(pair[0])) != null && Need(go.GetComponent<InputField>(), pair[0]) is InputField field)
                {
                    field.text = arg;
                    // Invoked by hand, since Unity fires onEndEdit only when editing of the field
                    // ends, not when text is set from code.
                    field.onEndEdit.Invoke(field.text);
                }
                break;
            case "pick":
                if ((go = Find(pair[0])) != null && Need(go.GetComponent<Dropdown>(), pair[0]) is Dropdown drop)
                {
                    drop.value = int.Parse(arg);
                    // Unity selects the dropdown again when its list closes.
                    ExecuteEvents.Execute(go, new BaseEventData(EventSystem.current), ExecuteEvents.selectHandler);
                }
                break;
            case "wait":
                s_WaitUntil = Time.unscaledTime + float.Parse(rest, CultureInfo.InvariantCulture);
                break;
            case "show":
                Show(rest);
                break;
            case "key":
                if (Enum.TryParse(rest, true, out KeyCode key))
                {
                    Input.SetKey(key, true);
                    s_Pressed.Add(key);
                }
                else
                {
                    Console.WriteLine("unknown key " + rest);
                }
                break;
            case "aim":
                // A finger dragged X, Y pixels from the screen's centre during one frame.
                string[] xy = rest.Split(' ');
                Vector2 drag = new Vector2(float.Parse(xy[0], CultureInfo.InvariantCulture), float.Parse(xy[1], CultureInfo.InvariantCulture));
                Input.SetTouches(new Touch { position = new Vector2(Screen.width / 2, Screen.height / 2) + drag, deltaPosition = drag, phase = TouchPhase.Moved });
                s_Touched = true;
                break;
            case "ble":
                string[] ble = rest.Split(' ');
                if (ble[0] == "key" && ble.Length == 2)
                {
                    BlePlugin.PressKey(int.Parse(ble[1]));
                }
                else if (ble[0] == "stick" && ble.Length == 3)
                {
                    BlePlugin.MoveStick(float.Parse(ble[1], CultureInfo.InvariantCulture), float.Parse(ble[2], CultureInfo.InvariantCulture));
                }
                else
                {
                    Console.WriteLine("unknown command " + line);
                }
                break;
            case "press":
                // An OnGUI button by its label, during the next frame.
                GUILayout.Press(rest);
                break;
            case "quit":
                s_Quit = true;
                break;
            default:
                Console.WriteLine("unknown command " + line);
                break;
        }
    }

    static void Pointer<T>(GameObject go, ExecuteEvents.EventFunction<T> handler) where T : IEventSystemHandler
    {
        // The event goes to the first handler found on go or its parents, with an empty
        // PointerEventData that carries no position, unlike a real press, which Unity's input
        // module routes by raycasting under the pointer.
        ExecuteEvents.ExecuteHierarchy(go, new PointerEventData(EventSystem.current), handler);
    }

    static object Need(Component c, string path)
    {
        if (c == null)
        {
            Console.WriteLine("no such control at " + path);
        }
        return c;
    }

    static string FullPath(Transform t)
    {
        return t.parent == null ? t.name : FullPath(t.parent) + "/" + t.name;
    }

    // An active object by its full path, or the only one whose path ends with "/" + path.
    static GameObject Find(string path)
    {
        Transform[] all = Object.FindObjectsOfType<Transform>();
        Transform[] found = all.Where(t => FullPath(t) == path).ToArray();
        if (found.Length == 0)
        {
            found = all.Where(t => FullPath(t).EndsWith("/" + path)).ToArray();
        }
        if (found.Length != 1)
        {
            Console.WriteLine((found.Length == 0 ? "no object " : "more than one object ") + path);
            return null;
        }
        return found[0].gameObject;
    }

    // The active objects under the UI roots (the outermost Canvas objects), or under path, one line each.
    static void Show(string path)
    {
        List<Transform> roots = new List<Transform>();
        if (path != "")
        {
            GameObject go = Find(path);
            if (go == null) return;
            roots.Add(go.transform);
        }
        else
        {
            foreach (Canvas canvas in Object.FindObjectsOfType<Canvas>())
            {
                if (canvas.transform.parent == null || canvas.transform.parent.GetComponentInParent<Canvas>() == null)
                {
                    roots.Add(canvas.transform);
                }
            }
        }
        foreach (Transform root in roots)
        {
            foreach (Transform t in root.GetComponentsInChildren<Transform>())
            {
                Console.WriteLine(Describe(t));
            }
        }
        if (path == "")
        {
            // What the debug screens' OnGUI drew last frame: labels, [buttons], {text fields}.
            foreach (string entry in GUILayout.drawn)
            {
                Console.WriteLine("GUI " + entry.Replace("\n", "\\n"));
            }
        }
    }

    static string Describe(Transform t)
    {
        string line = FullPath(t);
        foreach (Component c in t.gameObject.GetComponents<Component>())
        {
            switch (c)
            {
                case Text text: line += " \"" + (text.text ?? "").Replace("\n", "\\n") + "\""; break;
                case Toggle toggle: line += toggle.isOn ? " on" : " off"; break;
                case Dropdown drop: line += " value=" + drop.value + (drop.options.Count > drop.value ? " \"" + drop.options[drop.value].text + "\"" : ""); break;
                case InputField field: line += " input=\"" + field.text + "\""; break;
                case Image image when image.fillAmount != 1: line += " fill=" + image.fillAmount.ToString(CultureInfo.InvariantCulture); break;
                case GameUnit unit: line += " hp=" + unit.hp + " at " + t.position; break;
                case AudioSource audio when audio.clip != null: line += " audio=" + audio.clip.name + (audio.isPlaying ? " playing" : " stopped"); break;
                case Camera camera: line += " fov=" + camera.fieldOfView.ToString(CultureInfo.InvariantCulture); break;
                case MeshRenderer mesh when mesh.material.mainTexture is WebCamTexture webcam: line += " webcam=" + webcam.deviceName + (webcam.isPlaying ? " playing" : " stopped"); break;
            }
            if (c is Camera view && view.clearFlags != CameraClearFlags.Skybox)
            {
                line += " clear=" + view.clearFlags;
            }
            if (c is Button button && !button.interactable)
            {
                line += " interactable=false";
            }
        }
        return line;
    }
}
