// The board, the bar and the tools, and the rules they rest on.
using System.Linq;
using UnityEngine;
using Xunit;

public class BoardTests
{
    /// <summary>
    /// Play.Start seeds Random with 1 before loading, so the layout, and every count asserted in
    /// these tests, is the same on each run.
    /// </summary>
    [Fact]
    public void LevelStartSpawnsTriplesAndHidesCoveredCards()
    {
        Play.Start();
        var cards = Play.Cards;
        Assert.Equal(18, cards.Length);
        // Each face appears a multiple of three times, so every card can in principle be cleared
        // in triples.
        Assert.All(cards.GroupBy(c => c.name), g => Assert.Equal(0, g.Count() % 3));
        Assert.Equal(9, Play.Shown.Length);
        // Layer 3 marks a pickable card, which is what Play.Shown filters on, and layer 4 a
        // covered one; shown cards are tinted white and covered ones grey.
        Assert.All(cards, c => Assert.Equal(c.M_gameobject().layer == 3 ? Color.white : Color.grey,
            c.GetComponent<SpriteRenderer>().color));
        // Every card covered by another one nearer the camera is hidden.
        Assert.All(cards.Except(Play.Shown), c => Assert.Contains(cards, o =>
            o.M_transform().position.z < c.M_transform().position.z &&
            Mathf.Abs(o.M_transform().position.x - c.M_transform().position.x) < 0.57f &&
            Mathf.Abs(o.M_transform().position.y - c.M_transform().position.y) < 0.57f));
    }

    [Fact]
    public void PickingSendsAShownCardToTheBarAndUncoversTheOneBelow()
    {
        Play.Start();
        var top = Play.Shown.First();
        // A sqrMagnitude under 0.1 means the two centres lie less than about 0.32 apart; Single
        // demands exactly one covered card under the picked one.
        var below = Play.Cards.Single(c => c != top && c.M_gameobject().layer == 4
            && (c.M_transform().position - top.M_transform().position).sqrMagnitude < 0.1f);
        // Play.Log captures console output, where each played sound appears as a line starting
        // with "sound: ".
        var log = Play.Log(() => Play.Click(top));
        Assert.Equal(new[] { top.name }, Play.Bar);
        Assert.DoesNotContain(top, Play.Cards);
        Assert.Equal(3, below.M_gameobject().layer);
        Assert.Contains("sound: q弹", log);
    }

    [Fact]
    public void AHiddenCardCannotBePicked()
    {
        Play.Start();
        var hidden = Play.Cards.First(c => c.M_gameobject().layer == 4);
        // Its top edge, which the card covering it leaves free.
        Play.Click(hidden.M_transform().position + new Vector3(0, 0.25f, 0));
        Assert.Empty(Play.Bar);
        Assert.Contains(hidden, Play.Cards);
    }

    [Fact]
    public void ThreeAlikeInTheBarClear()
    {
        Play.Start();
        var log = Play.Log(() =>
        {
            // PickBest first takes the first shown card, since all counts are 0, then prefers
            // shown cards whose face the bar already holds; with seed 1 the three picks make one
            // triple, so the bar empties and 18 − 3 = 15 cards remain.
            for (int i = 0; i < 3; i++) Play.PickBest();
        });
        Assert.Empty(Play.Bar);
        Assert.Equal(15, Play.Cards.Length);
        Assert.Contains("sound: 消除", log);
    }

    [Fact]
    public void AFullBarEndsTheGame()
    {
        // With seed 3 the loop can keep picking faces held fewer than twice, so seven cards fill
        // the bar without a triple; the eighth pick then ends the game.
        Play.Start(3);
        while (Play.Bar.Length < 7)
            Play.Click(Play.Shown.First(c => Play.Bar.Count(b => b == c.name) < 2));
        Assert.Equal("Level_1", Play.Scene);
        Play.Click(Play.Shown.First());
        Assert.Equal("GamePass", Play.Scene);
    }

    [Fact]
    public void UndoPutsTheLastBarCardBackOncePerLevel()
    {
        Play.Start();
        var card = Play.Shown.First();
        var place = card.M_transform().position;
        Play.Click(card);
        Program("press Ctrl_Z");
        Assert.Empty(Play.Bar);
        Assert.Contains(Play.Cards, c => c.name == card.name && c.M_transform().position == place && c.M_gameobject().layer == 3);
        Assert.Equal(Color.gray, Play.Button("撤回"));

        // A second undo in the same level does nothing, so the newly picked card stays in the bar.
        Play.Click(Play.Shown.First());
        Program("press Ctrl_Z");
        Assert.Single(Play.Bar);
    }

    [Fact]
    public void MoveOutPutsTheLastThreeAboveTheBarOncePerLevel()
    {
        Play.Start();
        // One card of each of three different faces, so the three picks cannot clear.
        var names = Play.Shown.GroupBy(c => c.name).Select(g => g.First()).Take(3).ToArray();
        foreach (var c in names) Play.Click(c);
        Program("press UI_MoveOut 3");
        Assert.Empty(Play.Bar);
        var bar = GameCenter.instance.Card_UI.m_transfrom.position;
        // Move-out sets the cards in a row one unit above the bar, newest first: names[2] at x
        // offset 0, names[1] at −0.6 and names[0] at −1.2, each 0.3 nearer the camera.
        for (int i = 0; i < 3; i++)
            Assert.Contains(Play.Cards, c => c.name == names[2 - i].name
                && c.M_transform().position == bar + new Vector3(-0.6f * i, 1f, -0.3f));
        Assert.Equal(Color.gray, Play.Button("移出"));

        Play.Click(Play.Shown.First());
        Program("press UI_MoveOut 3");
        Assert.Single(Play.Bar);
    }

    [Fact]
    public void ShuffleSwirlsThenLandsOnTheSamePlacesOncePerLevel()
    {
        Play.Start();
        // Positions are compared as sorted strings, so only the set of places must match, not
        // which card sits where.
        var places = Play.Cards.Select(c => c.M_transform().position.ToString()).OrderBy(p => p).ToList();
        Program("press UIDisturbance");
        // While swirling every card is on the covered layer, so none can be picked.
        Assert.All(Play.Cards, c => Assert.Equal(4, c.M_gameobject().layer));
        Assert.NotEqual(places, Play.Cards.Select(c => c.M_transform().position.ToString()).OrderBy(p => p));
        Program("wait 5");
        Assert.Equal(places, Play.Cards.Select(c => c.M_transform().position.ToString()).OrderBy(p => p));
        Assert.Equal(9, Play.Shown.Length);
        Assert.Equal(Color.gray, Play.Button("打乱"));

        // A second shuffle in the level leaves the nine shown cards on layer 3, so it did not
        // start.
        Program("press UIDisturbance");
        Assert.Equal(9, Play.Shown.Length);
    }

    [Fact]
    public void ReSetKillGivesEachToolBack()
    {
        Play.Start();
        Play.Click(Play.Shown.First());
        Program("press Ctrl_Z");
        Program("press UI_MoveOut 3");
        Program("press UIDisturbance");
        Program("wait 5");
        // ReSetKill restores all three tools: afterwards undo clears the bar again and a shuffle
        // puts every card on the covered layer.
        Program("press ReSetKill");
        Assert.All(new[] { "撤回", "移出", "打乱" }, b => Assert.Equal(Color.white, Play.Button(b)));
        Play.Click(Play.Shown.First());
        Program("press Ctrl_Z");
        Assert.Empty(Play.Bar);
        Program("press UIDisturbance");
        Assert.Empty(Play.Shown);
    }

    [Fact]
    public void AnEmptyBoardStartsTheNextLevelWithItsCoveredCardsHidden()
    {
        Play.Start();
        Program("press Ctrl_Z");
        // The loop ends when the board empties or the next level's 69 cards push the count past
        // 18; 30 picks is only a bound.
        for (int i = 0; i < 30 && Play.Cards.Length <= 18 && Play.Cards.Length > 0; i++) Play.PickBest();
        Program("wait 1");
        Assert.Equal(69, Play.Cards.Length);
        Assert.Equal("Level_1", Play.Scene);
        Assert.InRange(Play.Shown.Length, 1, 68);
        Assert.All(Play.Cards.Except(Play.Shown), c => Assert.Equal(Color.grey, c.GetComponent<SpriteRenderer>().color));
        // Undo, pressed once before any card was picked, is white in the new level.
        Assert.Equal(Color.white, Play.Button("撤回"));
    }

    [Fact]
    public void CompletingTheLastLevelLoadsGamePass()
    {
        Play.Start();
        // Level_4 is the last level here: completing it goes to GamePass rather than to another
        // level.
        UnityEngine.Engine.Begin("Level_4");
        Program("wait 1");
        Assert.Equal(87, Play.Cards.Length);
        Program("press UIFUNCTION_Complete");
        Assert.Equal("GamePass", Play.Scene);
    }

    /// <summary>
    /// Commands are plain strings read by Example.Program: press with a button name, click with two
    /// coordinates, wait with seconds.
    /// </summary>
    static void Program(string command) => Example.Program.Command(command);
}
