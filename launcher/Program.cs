// Does the engine's part and no more: sets the engine stand-in's folders, creates the first scene
// (a GameObject holding Start, and the program root holding NotifyInteraction, which the
// device's photo picker answers), runs the player loop, and between frames takes typed commands
// in place of a screen and a mouse:
//   screens            print each open screen with its active labels, inputs, toggles and sprites
//   click PATH         click an object: "PanelType/child/path" inside an open screen, or touch a
//                      scene object by its path from a scene root (select it or walk to it)
//   click PATH X Y     the same tap at screen point (X, Y) (from the bottom-left, as NGUI's touch)
//   type PATH TEXT     type TEXT into the UIInput at PATH (fires its change and submit events)
//   wait N | wait Ns   run N frames, or N seconds of frames
//   quit
// "--mapinfo ASSETS" instead makes the maps' route files (the build runs it, see MapInfoFiles).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;
using Common;
using UnityEngine;

namespace LauncherHost
{
    public class GameHost
    {
        public TextWriter Output = Console.Out;

        /// <summary>Sets the engine's folders and loads the first scene, as the engine does on start.</summary>
        public void Boot(string assetsRoot, string dataFolder)
        {
            EngineLoop.AssetsRoot = Path.GetFullPath(assetsRoot);
            EngineLoop.DataFolder = Path.GetFullPath(dataFolder);
            Directory.CreateDirectory(EngineLoop.DataFolder);
            new GameObject("[ProgramRoot]").AddComponent<NotifyInteraction>();
            new GameObject("Start").AddComponent<Start>();
            EngineLoop.RunFrame();
        }

        /// <summary>Runs frames at the engine's pace (one FixedStep of real time each), so that
        /// network answers and downloads arrive as they would.</summary>
        public void Frames(int count)
        {
            for (int i = 0; i < count && !EngineLoop.QuitRequested; i++) Frame();
        }

        private void Frame()
        {
            EngineLoop.RunFrame();
            Thread.Sleep(TimeSpan.FromSeconds(EngineLoop.FixedStep));
        }

        public void Seconds(float seconds)
        {
            Frames(Math.Max(1, (int)Math.Ceiling(seconds / EngineLoop.FixedStep)));
        }

        /// <summary>Runs frames until cond holds, at most maxSeconds of game time.</summary>
        public bool RunUntil(Func<bool> cond, float maxSeconds)
        {
            int frames = (int)Math.Ceiling(maxSeconds / EngineLoop.FixedStep);
            for (int i = 0; i < frames; i++)
            {
                if (cond()) return true;
                Frame();
            }
            return cond();
        }

        public List<UIScene> OpenScreens()
        {
            List<UIScene> open = new List<UIScene>();
            foreach (UIScene scene in UIManager.Instance.scenes)
            {
                if (scene != null && scene.rootGameObject != null && scene.rootGameObject.activeInHierarchy) open.Add(scene);
            }
            return open;
        }

        public T Screen<T>() where T : UIScene
        {
            foreach (UIScene scene in OpenScreens()) if (scene is T) return (T)scene;
            return null;
        }

        /// <summary>Each open screen with its active labels, inputs, toggles, sliders and sprites.</summary>
        public string DescribeScreens()
        {
            StringBuilder sb = new StringBuilder();
            foreach (UIScene scene in OpenScreens())
            {
                sb.AppendLine("[" + scene.GetType().Name + "]");
                Describe(scene.rootTransform, "", sb);
            }
            return sb.ToString();
        }

        private static void Describe(Transform t, string path, StringBuilder sb)
        {
            for (int i = 0; i < t.childCount; i++)
            {
                Transform child = t.GetChild(i);
                if (!child.gameObject.activeSelf) continue;
                string p = path.Length == 0 ? child.name : path + "/" + child.name;
                UILabel label = child.GetComponent<UILabel>();
                UIInput input = child.GetComponent<UIInput>();
                UIToggle toggle = child.GetComponent<UIToggle>();
                UIProgressBar bar = child.GetComponent<UIProgressBar>();
                UISprite sprite = child.GetComponent<UISprite>();
                if (input != null) sb.AppendLine("  " + p + " input \"" + input.value + "\"");
                else if (label != null && label.enabled && !string.IsNullOrEmpty(label.text)) sb.AppendLine("  " + p + " \"" + label.text + "\"");
                UIArrayTexture digits = child.GetComponent<UIArrayTexture>();
                if (digits != null && !string.IsNullOrEmpty(digits.text)) sb.AppendLine("  " + p + " \"" + digits.text + "\"");
                if (toggle != null) sb.AppendLine("  " + p + " toggle " + (toggle.value ? "on" : "off"));
                if (bar != null) sb.AppendLine("  " + p + " value " + bar.value);
                if (sprite != null && !string.IsNullOrEmpty(sprite.spriteName)) sb.AppendLine("  " + p + " sprite " + sprite.spriteName);
                Describe(child, p, sb);
            }
        }

        /// <summary>"PanelType/child/path" inside an open screen, else a path from a scene root. A
        /// name that several siblings share takes "#N" for the Nth of them (from 0).</summary>
        public GameObject Find(string path)
        {
            int slash = path.IndexOf('/');
            string head = slash < 0 ? path : path.Substring(0, slash);
            foreach (UIScene scene in OpenScreens())
            {
                if (scene.GetType().Name != head) continue;
                if (slash < 0) return scene.rootGameObject;
                Transform t = FindNth(scene.rootTransform, path.Substring(slash + 1));
                if (t != null) return t.gameObject;
            }
            return GameObject.Find(path);
        }

        private static Transform FindNth(Transform t, string path)
        {
            foreach (string part in path.Split('/'))
            {
                int hash = part.LastIndexOf('#');
                int nth;
                if (hash < 0 || !int.TryParse(part.Substring(hash + 1), out nth)) { t = t == null ? null : t.Find(part); continue; }
                Transform found = null;
                for (int i = 0; t != null && i < t.childCount && found == null; i++)
                    if (t.GetChild(i).name == part.Substring(0, hash) && nth-- == 0) found = t.GetChild(i);
                t = found;
            }
            return t;
        }

        /// <summary>Clicks a widget inside an open screen (at a screen point, when given); a scene
        /// path is a touch on the world (an entity's object selects it, any other object is a point to walk to).</summary>
        public bool Click(string path, Vector2? at = null)
        {
            GameObject go = Find(path);
            if (go == null || !go.activeInHierarchy) return false;
            if (!InScreen(path) && PelnoTra.PlayerInput.Touch(go)) return true;
            // NGUI's raycast misses an object whose collider is off.
            Collider collider = go.GetComponent<Collider>();
            if (collider != null && !collider.enabled) return false;
            // A tap, as NGUI delivers it: press, release, then click.
            if (at != null) UICamera.currentTouch = new UICamera.MouseOrTouch { pos = at.Value };
            UICamera.Notify(go, "OnPress", true);
            UICamera.Notify(go, "OnPress", false);
            UICamera.Notify(go, "OnClick", null);
            UICamera.currentTouch = null;
            return true;
        }

        private bool InScreen(string path)
        {
            int slash = path.IndexOf('/');
            string head = slash < 0 ? path : path.Substring(0, slash);
            foreach (UIScene scene in OpenScreens()) if (scene.GetType().Name == head) return true;
            return false;
        }

        public bool Type(string path, string text)
        {
            GameObject go = Find(path);
            UIInput input = go == null ? null : go.GetComponent<UIInput>();
            if (input == null) return false;
            input.value = text;
            UIInput.current = input;
            EventDelegate.Execute(input.onSubmit);
            UIInput.current = null;
            return true;
        }

        /// <summary>Runs one typed command; false for quit.</summary>
        public bool Command(string line)
        {
            string[] parts = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0) return true;
            switch (parts[0])
            {
                case "quit":
                    return false;
                case "screens":
                    Output.Write(DescribeScreens());
                    break;
                case "click":
                    // The last two words are a screen point when both are numbers; the rest is the path,
                    // whose names may hold spaces (the rich text's "New Game Object").
                    string[] words = line.Trim().Substring(5).Trim().Split(' ');
                    float x = 0, y = 0;
                    bool point = words.Length > 2 && float.TryParse(words[words.Length - 2], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out x)
                        && float.TryParse(words[words.Length - 1], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out y);
                    string path = string.Join(" ", words, 0, point ? words.Length - 2 : words.Length);
                    if (path.Length == 0 || !Click(path, point ? new Vector2(x, y) : (Vector2?)null)) Output.WriteLine("no active object " + path);
                    break;
                case "type":
                    if (parts.Length < 3 || !Type(parts[1], parts[2])) Output.WriteLine("no input at " + (parts.Length < 2 ? "" : parts[1]));
                    break;
                case "wait":
                    string n = parts.Length < 2 ? "1" : parts[1];
                    if (n.EndsWith("s")) Seconds(float.Parse(n.TrimEnd('s'), System.Globalization.CultureInfo.InvariantCulture));
                    else Frames(int.Parse(n));
                    break;
                default:
                    Output.WriteLine("commands: screens | click PATH [X Y] | type PATH TEXT | wait N | wait Ns | quit");
                    break;
            }
            return true;
        }
    }

    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length > 1 && args[0] == "--mapinfo") return MapInfoFiles(args[1]);
            string assets = args.Length > 0 ? args[0] : FindAssets();
            string data = args.Length > 1 ? args[1] : Path.Combine(Path.GetDirectoryName(Path.GetFullPath(assets)), "run", "data");
            GameHost host = new GameHost();
            host.Boot(assets, data);
            BlockingCollection<string> commands = new BlockingCollection<string>();
            new Thread(() =>
            {
                string line;
                while ((line = Console.ReadLine()) != null) commands.Add(line);
                commands.Add("quit");
            }) { IsBackground = true }.Start();
            TimeSpan step = TimeSpan.FromSeconds(EngineLoop.FixedStep);
            while (!EngineLoop.QuitRequested)
            {
                string line;
                if (commands.TryTake(out line, step))
                {
                    if (!host.Command(line)) break;
                }
                else
                {
                    EngineLoop.RunFrame();
                }
            }
            return 0;
        }

        /// <summary>
        /// Makes MapInfo/Minimap/&lt;scene&gt;_MapInfo.bytes (the placed objects the task routes, the
        /// life skill Go and the world map read) from each MapInfo/&lt;scene&gt;_MapInfo.xml, with
        /// the game's own MapInfoData.LoadScene and SaveScene.
        /// </summary>
        private static int MapInfoFiles(string assets)
        {
            EngineLoop.AssetsRoot = Path.GetFullPath(assets);
            string folder = Path.Combine(EngineLoop.AssetsRoot, "MapInfo");
            foreach (string xml in Directory.GetFiles(folder, "*" + MapElement.MapInfoData.XmlExtName))
            {
                string scene = Path.GetFileName(xml);
                scene = scene.Substring(0, scene.Length - MapElement.MapInfoData.XmlExtName.Length);
                GameObject root = MapElement.MapInfoData.LoadScene(scene);
                if (!MapElement.MapInfoData.SaveScene(Path.Combine(folder, "Minimap"), scene, root)) return 1;
            }
            return 0;
        }

        private static string FindAssets()
        {
            for (DirectoryInfo d = new DirectoryInfo(Directory.GetCurrentDirectory()); d != null; d = d.Parent)
            {
                if (Directory.Exists(Path.Combine(d.FullName, "assets"))) return Path.Combine(d.FullName, "assets");
            }
            return "assets";
        }
    }
}
