// The smaller scripts: named animations, layout capture, effects and the bar's mini card.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Animancer;
using EpicToonFX;
using UnityEngine;
using Xunit;

public class ScriptTests
{
    [Fact]
    public void NamedAnimationsPlayAndCallBackWhenLeft()
    {
        Play.Start();
        var go = new GameObject("Dog");
        var animancer = go.AddComponent<NamedAnimancerComponent>();
        var clips = go.AddComponent<AnimationCollictiones>();
        // The collection plays through the Animancer component it is given and looks clips up by
        // each entry's Name.
        clips.MyAnimancer = animancer;
        clips.GetClips = new List<MyClipTransition>
        {
            new MyClipTransition { Name = "Idle", Clip = new ClipTransition { Name = "dog_idle" } },
            new MyClipTransition { Name = "Run", Clip = new ClipTransition { Name = "dog_run" } },
        };
        Engine.Step();
        Assert.Equal("dog_run", clips.GetAniamtionClip("Run").Name);
        int ends = 0;
        // GotoAnimtion returns the played state; playing the same name again gives the same state
        // back.
        var run = clips.GotoAnimtion("Run", End: () => ends++);
        Assert.Equal("Run", clips.GetAnimationName());
        Assert.Equal("dog_run", clips.GetClipName());
        Assert.Same(run, clips.GotoAnimtion("Run"));
        Assert.Equal(0, ends);
        // Across Idle, Run, Idle the End callback given with the first Run play is counted exactly
        // once.
        clips.ACTION_GotoAnimtion("Idle");
        clips.ACTION_GotoAnimtion("Run");
        clips.ACTION_GotoAnimtion("Idle");
        Assert.Equal(1, ends);
        // An unknown name throws KeyNotFoundException.
        Assert.Throws<KeyNotFoundException>(() => clips.ACTION_GotoAnimtion("Jump"));
    }

    [Fact]
    public void GetPosAppendsItsActiveChildrensPositions()
    {
        Play.Start();
        var (home, culture) = (Environment.CurrentDirectory, CultureInfo.CurrentCulture);
        // GetPos writes Assets/Prefab/MapType.cs relative to the working directory, so the test
        // runs in a fresh temporary folder and restores folder and culture afterwards.
        var dir = Directory.CreateTempSubdirectory().FullName;
        Directory.CreateDirectory(Path.Combine(dir, "Assets/Prefab"));
        Environment.CurrentDirectory = dir;
        // A locale with decimal commas still writes C# literals.
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        try
        {
            var layout = new GameObject("Layout");
            // The inactive middle tile is left out of the output, and the active ones keep their
            // child order.
            foreach (var (x, active) in new[] { (1.5f, true), (2f, false), (-3f, true) })
            {
                var tile = new GameObject("Tile");
                tile.transform.SetParent(layout.transform);
                tile.transform.position = new Vector3(x, 0.25f, -3f);
                tile.SetActive(active);
            }
            layout.AddComponent<GetPos>();
            Assert.Contains("配置结束", Play.Log(Engine.Step));
            // Floats print as short C# literals with a dot: 1.5 gives 1.5f and -3 gives -3f, even
            // under de-DE.
            Assert.Equal("new List<ATile>(){\nnew ATile{\nOffsetPos = new Vector3(1.5f,0.25f,-3f),\n},\n"
                + "new ATile{\nOffsetPos = new Vector3(-3f,0.25f,-3f),\n},\n},", File.ReadAllText("Assets/Prefab/MapType.cs"));
        }
        finally { Environment.CurrentDirectory = home; CultureInfo.CurrentCulture = culture; }
    }

    [Fact]
    public void EffectsFadeTheLightRandomizePitchAndRotate()
    {
        Play.Start();
        var go = new GameObject("Spark");
        go.AddComponent<Light>().intensity = 2;
        go.AddComponent<AudioSource>();
        // Starting from intensity 2, one frame of fading brings it into 1.7 to 1.9, and after a
        // second the Light component is destroyed.
        go.AddComponent<ETFXLightFade>();
        // The pitch is drawn within 0.9 to 1.1 and moves away from the default of 1.
        go.AddComponent<ETFXPitchRandomizer>();
        go.AddComponent<ETFXRotation>().rotateVector = new Vector3(0, 0, 90);
        var world = new GameObject("Halo");
        world.transform.SetParent(go.transform);
        world.transform.localRotation = Quaternion.AngleAxis(90, new Vector3(0, 1, 0));
        var spin = world.AddComponent<ETFXRotation>();
        spin.rotateVector = new Vector3(0, 0, 90);
        spin.rotateSpace = ETFXRotation.spaceEnum.World;

        Engine.Step();
        Assert.InRange(go.GetComponent<Light>().intensity, 1.7f, 1.9f);
        Assert.InRange(go.GetComponent<AudioSource>().pitch, 0.9f, 1.1f);
        Assert.NotEqual(1f, go.GetComponent<AudioSource>().pitch);
        var right = go.transform.rotation * new Vector3(1, 0, 0);
        var halo = world.transform.rotation * new Vector3(0, 0, -1);
        Engine.Wait(1f);
        Assert.True(go.GetComponent<Light>() == null);
        // 90 degrees a second about z; the child turns about the world z axis on top of its parent's turn.
        var turned = go.transform.rotation * new Vector3(1, 0, 0);
        // A quarter turn about z maps (x, y) to (−y, x): a right axis near (1, 0, 0) ends near (0,
        // 1, 0).
        Assert.Equal(-right.y, turned.x, 2);
        Assert.Equal(right.x, turned.y, 2);
        // The child's back axis starts near world −x, as its local turn is 90 degrees about y; its
        // own 90 degrees plus its parent's 90 make half a turn, so x and y change sign.
        Assert.Equal(-halo.x, (world.transform.rotation * new Vector3(0, 0, -1)).x, 2);
        Assert.Equal(-halo.y, (world.transform.rotation * new Vector3(0, 0, -1)).y, 2);
    }

    [Fact]
    public void MiniCardsHideAndShow()
    {
        Play.Start();
        Play.Click(Play.Shown.First());
        // The picked card shows up in the bar as the first child under Card_UI's m_transfrom,
        // carrying a MiniCard.
        var mini = GameCenter.instance.Card_UI.m_transfrom.GetChild(0).GetComponent<MiniCard>();
        mini.HideCard();
        Assert.False(mini.MyImage.enabled);
        mini.ShowCard();
        Assert.True(mini.MyImage.enabled);
    }
}
