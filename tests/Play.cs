// Drives the example's own scenes through the stand-in engine. The engine is global, so tests run
// one at a time and each starts a fresh Level_1 with a fixed seed.
using System;
using System.IO;
using System.Linq;
using Example;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static System.FormattableString;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

static class Play
{
    public static void Start(int seed = 1)
    {
        UnityEngine.Random.InitState(seed);
        Program.Start();
    }

    public static 卡片[] Cards => UnityEngine.Object.FindObjectsOfType<卡片>();
    public static 卡片[] Shown => Cards.Where(c => c.M_gameobject().layer == 3).ToArray();
    public static Sheep[] Sheep => UnityEngine.Object.FindObjectsOfType<Sheep>();
    public static string Scene => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;

    public static string[] Bar => Program.Bar(GameCenter.instance.Card_UI);

    public static Color Button(string name) => GameCenter.instance.GetUI(name).GetComponent<Image>().color;

    public static void Click(Vector3 p) => Program.Command(Invariant($"click {p.x} {p.y}"));
    public static void Click(卡片 card) => Click(card.M_transform().position);

    /// <summary>Picks the shown card whose face the bar holds most of.</summary>
    public static void PickBest() => Click(Shown.OrderByDescending(c => Bar.Count(b => b == c.name)).First());

    /// <summary>What the action writes to the console (logs, sounds, URLs).</summary>
    public static string Log(Action action)
    {
        var before = Console.Out;
        var log = new StringWriter();
        Console.SetOut(log);
        try { action(); }
        finally { Console.SetOut(before); }
        return log.ToString();
    }
}
