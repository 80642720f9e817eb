// The start: plays Unity's part. It registers a builder for each scene, loads the scene named on the command line,
// runs frames for that many seconds of game time, and reads commands from standard input, one a line.
using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.Linq;
using System.Threading;
using UnityEngine;

namespace GamePlayer
{
    public static class Program
    {
        /// <summary>
        /// Printed after the unknown-scene message and after any unknown command, so it lists both
        /// the command-line form and every command Execute understands.
        /// </summary>
        const string Usage = "usage: Player [<Scene> [seconds]]   commands on standard input: wait <s> | click <path> | touch <x> <y> | release | key <KeyCode> | tree";

        /// <summary>
        /// Returns 2 when the scene is not registered and 0 after the run; the game-time budget is
        /// counted in frames, and both input modes share that one counter.
        /// </summary>
        public static int Main(string[] args)
        {
            // Must run before the HasScene check, which looks the name up among the scenes
            // registered here.
            SceneBuilders.RegisterAll();
            string scene = args.Length > 0 ? args[0] : SceneBuilders.DefaultScene;
            // Parsed with the invariant culture, so "2.5" means two and a half seconds whatever
            // the system locale; without a second argument the run lasts 10 s.
            float seconds = args.Length > 1 ? float.Parse(args[1], CultureInfo.InvariantCulture) : 10f;
            if (!EngineHost.HasScene(scene))
            {
                Console.Error.WriteLine($"unknown scene '{scene}'. Scenes: {string.Join(", ", SceneBuilders.Names)}\n{Usage}");
                return 2;
            }
            Console.WriteLine($"== {scene}, {seconds} s of game time");
            // Attached before the first LoadScene, so any scene change the engine reports from
            // then on is printed by name.
            UnityEngine.SceneManagement.SceneManager.sceneLoaded += (loaded, mode) => Console.WriteLine($"== scene {loaded.name}");
            EngineHost.LoadScene(scene);
            // Rounded up, so a budget that is not a whole number of frames still gets its last
            // partial frame: with a frame time of 0.1 s, 0.25 s gives 3 frames.
            int frames = 0, total = (int)Math.Ceiling(seconds / EngineHost.FrameTime);
            void Advance(float s)
            {
                // Runs ceil(s / FrameTime) frames but stops once frames reaches total, so no wait
                // can go past the budget; a zero or negative wait runs nothing.
                for (int n = (int)Math.Ceiling(s / EngineHost.FrameTime); n > 0 && frames < total; n--, frames++) EngineHost.Frame();
            }

            if (Console.IsInputRedirected)
            {
                // A script: the commands run in order, `wait` lets game time pass; then the rest of the time runs.
                for (string line; (line = Console.ReadLine()) != null && frames < total;)
                    Execute(line, Advance);
            }
            else
            {
                // A terminal: the game runs at its own pace and takes each command as it is typed.
                var typed = new BlockingCollection<string>();
                // A background thread, so a ReadLine still blocked on the terminal does not keep
                // the process alive after Main returns; the collection hands typed lines to the
                // frame loop.
                new Thread(() => { for (string l; (l = Console.ReadLine()) != null;) typed.Add(l); }) { IsBackground = true }.Start();
                // In game seconds: a typed wait runs no frames itself; it only holds back the next
                // command until game time reaches this mark.
                float waitUntil = 0f;
                while (frames < total)
                {
                    // At most one command is taken per frame, and none while a wait is pending.
                    if (frames * EngineHost.FrameTime >= waitUntil && typed.TryTake(out string line))
                        Execute(line, s => waitUntil = frames * EngineHost.FrameTime + s);
                    EngineHost.Frame();
                    frames++;
                    // Paces the loop to roughly sixty frames a second of wall-clock time plus the
                    // cost of each frame.
                    Thread.Sleep(16);
                }
            }
            // Asks for the whole budget, but the cap in Advance stops it at total, so it just runs
            // whatever frames are left: those a script did not use up, or none after the terminal
            // loop.
            Advance(seconds);
            // Can exceed the requested seconds by less than one frame, because total was rounded
            // up.
            Console.WriteLine($"== end of {scene} after {frames * EngineHost.FrameTime:F2} s");
            return 0;
        }

        /// <summary>
        /// The wait action is what makes the two modes differ: a script's runs frames at once, a
        /// terminal's only sets a time mark.
        /// </summary>
        static void Execute(string line, Action<float> wait)
        {
            // With a count of 2, the path or argument after the first word stays whole, inner
            // spaces included, and is trimmed on the next line.
            string[] w = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
            // Blank lines and lines starting with # are skipped without being echoed.
            if (w.Length == 0 || w[0].StartsWith("#")) return;
            string arg = w.Length > 1 ? w[1].Trim() : "";
            Console.WriteLine($"> {line.Trim()}");
            try
            {
                switch (w[0])
                {
                    case "wait": wait(float.Parse(arg, CultureInfo.InvariantCulture)); break;
                    case "click":
                        GameObject target = EngineHost.FindPath(arg);
                        if (target == null) Console.WriteLine($"no object at '{arg}'");
                        else EngineHost.Click(target);
                        break;
                    case "touch":
                        // Fewer than two numbers fail at xy[1] with IndexOutOfRangeException,
                        // which the catch below reports; any numbers after the second are ignored.
                        float[] xy = arg.Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(s => float.Parse(s, CultureInfo.InvariantCulture)).ToArray();
                        EngineHost.Touch(xy[0], xy[1]);
                        break;
                    case "release": EngineHost.Release(); break;
                    // Case-insensitive, so "key space" finds KeyCode.Space; an unknown name throws
                    // ArgumentException and is reported.
                    case "key": EngineHost.PressKey(Enum.Parse<KeyCode>(arg, true)); break;
                    case "tree": Tree(); break;
                    default: Console.WriteLine($"unknown command '{w[0]}'. {Usage}"); break;
                }
            }
            catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is ArgumentException)
            {
                Console.WriteLine($"bad command '{line.Trim()}': {e.Message}");
            }
        }

        static void Tree()
        {
            foreach (var root in UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.parent == null))
                Print(root, 0);
        }

        static void Print(Transform t, int depth)
        {
            // Returning here also skips the whole subtree, so children of an inactive object are
            // not listed even when they are active themselves.
            if (!t.gameObject.activeSelf) return;
            Vector3 p = t.position;
            // Two spaces per level of depth, then the world x and y with two decimals.
            Console.WriteLine($"{new string(' ', depth * 2)}{t.name} ({p.x:F2}, {p.y:F2})");
            foreach (Transform child in t) Print(child, depth + 1);
        }
    }
}
