// Sheep spawn, wander, eat shown cards, merge, and spill what they ate when clicked.
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Each test restarts play with Play.Start and advances time either with "wait" commands or with
/// single Engine.Step calls.
/// </summary>
public class SheepTests
{
    [Fact]
    public void SheepSpawnAtTheSidesAndWander()
    {
        Play.Start();
        Example.Program.Command("wait 20");
        Assert.InRange(Play.Sheep.Length, 1, 4);
        // At least one sheep within 3.4 units of the centre on x shows that it has walked in from
        // a side.
        Assert.Contains(Play.Sheep, s => Mathf.Abs(s.M_transform().position.x) < 3.4f);
    }

    [Fact]
    public void ASheepEatsTheShownCardAtItsMouthAndSpillsItWhenClicked()
    {
        Play.Start();
        Example.Program.Command("wait 2");
        var sheep = Play.Sheep.First();
        var card = Play.Shown.First();
        var eatPos = sheep.M_transform().GetChild(0);
        // Held with its mouth on the card until it chooses to eat.
        for (int i = 0; i < 60 * 30 && card.M_gameobject().activeSelf; i++)
        {
            // Each step shifts the whole sheep so that its first child, the mouth point, sits on
            // the card; the loop stops once the card is hidden or after 1800 steps.
            sheep.M_transform().position += card.M_transform().position - eatPos.position;
            Engine.Step();
        }
        Assert.False(card.M_gameobject().activeSelf);
        // The card count and sheep position are recorded before the click, so the spill can be
        // checked as one extra card within one unit of that spot.
        var board = Play.Cards.Length;
        var at = sheep.M_transform().position;

        var log = Play.Log(() => Play.Click(sheep.M_transform().position));
        Assert.Contains("sound: 羊叫", log);
        Assert.Equal(board + 1, Play.Cards.Length);
        Assert.Contains(Play.Cards, c => c.name == card.name &&
            (c.M_transform().position - at).sqrMagnitude < 1f);
        Example.Program.Command("wait 3");
        Assert.False(sheep.M_gameobject().activeSelf);
    }

    [Fact]
    public void TwoSheepThatMeetMergeWithACloudFromThePool()
    {
        Play.Start();
        Example.Program.Command("wait 6");
        var (a, b) = (Play.Sheep[0], Play.Sheep[1]);
        for (int i = 0; i < 60 * 30 && a.M_gameobject().activeSelf && b.M_gameobject().activeSelf; i++)
        {
            // B is snapped onto a every step until one of them is deactivated.
            b.M_transform().position = a.M_transform().position;
            Engine.Step();
        }
        // Either sheep may survive the merge.
        var kept = a.M_gameobject().activeSelf ? a : b;
        Assert.False((kept == a ? b : a).M_gameobject().activeSelf);
        var cloud = GameCenter.instance.PoolTransform.GetChild(0).gameObject;
        Assert.True(cloud.activeSelf);
        Example.Program.Command("wait 1");
        Assert.False(cloud.activeSelf);
        // Both the live scale and Beforelocal must read 1.05, to three decimals, after merging.
        Assert.Equal(1.05f, kept.M_transform().localScale.y, 3);
        Assert.Equal(1.05f, kept.Beforelocal.y, 3);
    }
}
