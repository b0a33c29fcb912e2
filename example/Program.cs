// The start: does Unity's part for the game. It loads Level_1, steps frames and takes one command a
// line from standard input (click X Y, wait S, press METHOD [ARG]), printing the screen after each.
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using static System.FormattableString;

namespace Example
{
    public static class Program
    {
        public static void Main()
        {
            Start();
            Console.Write(Screen());
            string line;
            while (!Engine.Quit && (line = Console.ReadLine()) != null)
            {
                Command(line);
                Console.Write(Screen());
            }
        }

        /// <summary>Loads Level_1 and lets its cards fly in.</summary>
        public static void Start()
        {
            Engine.SceneBuilder = Scenes.Build;
            Engine.Begin("Level_1");
            Engine.Wait(1f);
        }

        /// <summary>One command; a click or a press is followed by half a second of frames.</summary>
        public static void Command(string line)
        {
            var w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (w.Length == 3 && w[0] == "click")
                Engine.Click(Number(w[1]), Number(w[2]));
            else if (w.Length == 2 && w[0] == "wait")
            {
                Engine.Wait(Number(w[1]));
                return;
            }
            else if (w.Length is 2 or 3 && w[0] == "press")
                Engine.Run(() => Press(w[1], w.Length == 3 ? w[2] : null));
            else
            {
                Console.WriteLine("unknown command: " + line);
                return;
            }
            Engine.Wait(0.5f);
        }

        // A UI button: the public method of that name on the first active behaviour that has it.
        static void Press(string method, string arg)
        {
            foreach (var b in UnityEngine.Object.FindObjectsOfType<MonoBehaviour>())
            {
                var m = b.GetType().GetMethods().FirstOrDefault(m => m.Name == method && m.GetParameters().Length == (arg == null ? 0 : 1));
                if (m == null) continue;
                m.Invoke(b, arg == null ? null : new[] { Convert.ChangeType(arg, m.GetParameters()[0].ParameterType, CultureInfo.InvariantCulture) });
                return;
            }
            Debug.Log("no button " + method);
        }

        static float Number(string s) => float.Parse(s, CultureInfo.InvariantCulture);

        /// <summary>The names of the bar's active cards, in order.</summary>
        public static string[] Bar(CardUI cardUI)
        {
            var bar = cardUI.m_transfrom;
            return Enumerable.Range(0, bar.childCount).Select(bar.GetChild).Where(t => t.gameObject.activeSelf)
                .Select(t => t.name).ToArray();
        }

        public static string Screen()
        {
            var s = new StringBuilder().AppendLine("scene: " + SceneManager.GetActiveScene().name);
            foreach (var c in UnityEngine.Object.FindObjectsOfType<卡片>())
            {
                var p = c.M_transform().position;
                s.AppendLine(Invariant($"card: {c.name} {p.x:F2} {p.y:F2} {p.z:F2} {(c.M_gameobject().layer == 3 ? "shown" : "hidden")}"));
            }
            var center = UnityEngine.Object.FindObjectsOfType<GameCenter>().FirstOrDefault();
            if (center != null)
            {
                s.AppendLine("bar:" + string.Concat(Bar(center.Card_UI).Select(name => " " + name)));
                foreach (var button in new[] { "撤回", "移出", "打乱" })
                {
                    var color = center.GetUI(button).GetComponent<Image>().color;
                    s.AppendLine($"button: {button} {(color == Color.white ? "white" : color == Color.gray ? "gray" : Invariant($"{color.r:F2},{color.g:F2},{color.b:F2}"))}");
                }
            }
            foreach (var sheep in UnityEngine.Object.FindObjectsOfType<Sheep>())
            {
                var t = sheep.M_transform();
                s.AppendLine(Invariant($"sheep: {t.position.x:F2} {t.position.y:F2} {Mathf.Abs(t.localScale.y):F2}"));
            }
            return s.ToString();
        }
    }
}
