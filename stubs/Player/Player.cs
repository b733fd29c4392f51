// Stand-in for the engine's player: loads the first level (or the one given with --scene), runs
// the frame loop and feeds input from commands read on standard input, one per line:
//   wait <seconds> | key <KeyCode> | axis <name> <value> | touch [<x> <y>] | click <path> | tap | tilt
//   | gaze [<path>] | show | quit
// The end of the commands quits as 'quit' does.
// Options: --scene <file>, --editor (runs as in the engine's editor), --download-static-data
// (the editor's call of Program.DownloadStaticData, then the player stops).
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;

namespace PlayerHost
{
    public static class Player
    {
        public static int Main(string[] args)
        {
            string scene = null;
            bool download = false;
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--scene" && i + 1 < args.Length) scene = Path.GetFullPath(args[++i]);
                else if (args[i] == "--editor") Application.isEditor = true;
                else if (args[i] == "--download-static-data") download = true;
                else { Console.Error.WriteLine("unknown option " + args[i]); return 2; }
            }
            if (download)
            {
                Program.DownloadStaticData();
                for (int i = 0; i < 600 && UnityEngine.Object.FindObjectsOfType<HTTP.HTTPLoader>().Length > 0; i++) Engine.Frame();
                return 0;
            }
            Start(scene);
            string line;
            while (!Engine.QuitRequested && (line = Console.ReadLine()) != null)
            {
                if (!Execute(line, Console.Out)) break;
            }
            Application.Quit();
            Engine.Run(0f);
            return 0;
        }

        /// <summary>Loads the first level, or a level file, and runs its first frame.</summary>
        public static void Start(string sceneFile)
        {
            Application.LoadNow(sceneFile ?? "boot", false);
            Engine.Frame();
        }

        /// <summary>Carries out one command; false when the player should stop.</summary>
        public static bool Execute(string line, TextWriter output)
        {
            var parts = line.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0 || parts[0].StartsWith("#")) return true;
            string arg = parts.Length > 1 ? string.Join(" ", parts.Skip(1)) : null;
            switch (parts[0])
            {
                case "wait":
                    Engine.Run(Number(parts[1]));
                    break;
                case "key":
                    Input.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), parts[1]));
                    Engine.Frame();
                    break;
                case "axis":
                    Input.SetAxis(parts[1], Number(parts[2]));
                    break;
                case "touch":
                    // one finger held at a screen point (pixels) until 'touch' without one lifts it
                    if (parts.Length > 2) Input.SetTouches(new Touch { position = new Vector2(Number(parts[1]), Number(parts[2])) });
                    else Input.SetTouches();
                    break;
                case "click":
                    var target = Engine.FindByPath(arg, false);
                    if (target == null) { output.WriteLine("no active object " + arg); break; }
                    Input.PressMouse(0, new Vector3(Screen.width / 2f, Screen.height / 2f, 0f));
                    PlayerPointer.Click(target);
                    Engine.Frame();
                    break;
                case "tap":
                    // a tap on the phone's screen, which the headset SDK also reports as its trigger
                    Input.PressMouse(0, new Vector3(Screen.width / 2f, Screen.height / 2f, 0f));
                    Cardboard.SDK.Trigger();
                    Engine.Frame();
                    break;
                case "tilt":
                    Cardboard.SDK.Tilt();
                    Engine.Frame();
                    break;
                case "gaze":
                    Gaze(arg, output);
                    Engine.Frame();
                    break;
                case "show":
                    foreach (var l in PlayerPointer.Describe()) output.WriteLine(l);
                    break;
                case "quit":
                    Application.Quit();
                    return false;
                default:
                    output.WriteLine("unknown command " + parts[0]);
                    break;
            }
            return !Engine.QuitRequested;
        }

        static float Number(string text) { return float.Parse(text, System.Globalization.CultureInfo.InvariantCulture); }

        /// <summary>Turns the head so that the main camera looks at the object's collider (or
        /// the object), or straight up, away from everything, when no path is given.</summary>
        static void Gaze(string path, TextWriter output)
        {
            var cam = Camera.main;
            if (cam == null) { output.WriteLine("no main camera"); return; }
            Vector3 dir = Vector3.up;
            if (path != null)
            {
                var target = Engine.FindByPath(path, false);
                if (target == null) { output.WriteLine("no active object " + path); return; }
                var col = target.GetComponent<Collider>();
                dir = (col != null ? col.bounds.center : target.transform.position) - cam.transform.position;
            }
            var look = Quaternion.LookRotation(dir, Mathf.Abs(Vector3.Dot(dir.normalized, Vector3.up)) > 0.99f ? Vector3.back : Vector3.up);
            // the head (the camera's parent, when it has one) turns; the camera keeps its pose on it
            var head = cam.transform.parent ?? cam.transform;
            var rel = head == cam.transform ? Quaternion.identity : cam.transform.localRotation;
            head.rotation = look * Quaternion.Inverse(rel);
        }
    }
}
