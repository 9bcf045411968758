// The example: starts the game at the title scene and plays the frames, reading the user's
// commands from standard input, one a line.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Example
{
    public static class Program
    {
        public static void Main() => Run(Console.In, Console.Out);

        /// <summary>Loads the title scene and runs the commands until quit or the end of input.</summary>
        public static void Run(TextReader input, TextWriter output)
        {
            Boot();
            for (string line; (line = input.ReadLine()) != null;)
            {
                string[] words = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
                if (words.Length == 0) continue;
                string arg = words.Length > 1 ? words[1] : "";
                switch (words[0])
                {
                    case "quit": return;
                    case "wait": Wait(float.Parse(arg, System.Globalization.CultureInfo.InvariantCulture)); break;
                    case "click": if (!Click(arg)) output.WriteLine($"no script here has {arg}"); break;
                    case "key": Host.PressKey(Enum.Parse<KeyCode>(arg)); break;
                    case "show": output.Write(Show()); break;
                    default: output.WriteLine("commands: wait S, click NAME, key Escape, show, quit"); break;
                }
            }
        }

        /// <summary>Starts the game at scene 0, as the player does.</summary>
        public static void Boot()
        {
            Scenes.Setup();
            SceneManager.LoadScene(0);
            Host.Frame();
        }

        /// <summary>Runs S seconds of frames, 60 a second.</summary>
        public static void Wait(float seconds)
        {
            for (int i = (int)Math.Round(seconds * 60); i > 0; i--) Host.Frame();
        }

        /// <summary>Calls the public method of that name on the scene's scripts, as its button does.</summary>
        public static bool Click(string name)
        {
            foreach (var script in Host.SceneObjects().SelectMany(g => g.GetComponents<MonoBehaviour>()))
            {
                MethodInfo method = script.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.Public, Type.EmptyTypes);
                if (method == null || method.DeclaringType.Assembly != typeof(GM).Assembly) continue;
                try { method.Invoke(script, null); }
                catch (TargetInvocationException e) { Debug.LogError(e.InnerException); }
                return true;
            }
            return false;
        }

        /// <summary>What the screen holds.</summary>
        public static string Show()
        {
            var text = new StringBuilder();
            text.AppendLine($"scene {SceneManager.GetActiveScene().buildIndex}, time {Time.time:F1} s");
            foreach (var label in Host.SceneObjects().SelectMany(g => g.GetComponents<UILabel>()))
                if (label.enabled) text.AppendLine($"{label.name}: {label.text.Replace("\n", " / ")}");
            foreach (var sprite in Host.SceneObjects().SelectMany(g => g.GetComponents<UISprite>()))
                if (sprite.enabled && sprite.spriteName != null) text.AppendLine($"{sprite.name}: [{sprite.spriteName}]");
            if (SceneManager.GetActiveScene().buildIndex >= 2 && GM.gm != null)
            {
                foreach (var (runner, i) in GM.gm.players.Select((p, i) => (p, i)))
                {
                    string state = new[] { "Idle", "Run", "Jump", "Fly", "Drop" }.FirstOrDefault(s => runner.m_AnimInfo.IsName("Base Layer." + s));
                    text.AppendLine($"runner {i}: at {runner.transform.position}, layer {LayerMask.LayerToName(runner.gameObject.layer)}, {state}{(runner.IsDead ? ", dead" : "")}");
                }
                text.AppendLine($"night {GM.gm.IsNight}, over {GM.gm.IsOver}, lost {GM.gm.IsDefeat}");
            }
            text.AppendLine($"person {SysData.person}, water {SysData.water}, food {SysData.food}, weapon {SysData.weapon}, wood {SysData.wood}, rock {SysData.rock}, bone {SysData.bone}, day {SysData.day}");
            return text.ToString();
        }
    }
}
