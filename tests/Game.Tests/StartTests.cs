/*
 * Checks the start of the game: a separate player run from its first scene reaching the logo, and
 * the logo scene run in-process advancing once on a tap.
 */
using System;
using System.IO;
using PlayerHost;
using UnityEngine;
using Xunit;

public class StartTests : PlayTest
{
    [Fact]
    public void TheStartReachesTheLogo()
    {
        string save = Play.NewSave();
        // Twenty frames from a fresh save are enough to start analytics and reach the logo's fade.
        string output = Play.RunPlayer("frames 20\nshow\n", save);
        Assert.Contains("TalkingDataGA.OnStart", output);
        Assert.Contains("scene 1 1) LOGO", output);
        Assert.Contains("/Fade(Clone)", output);
    }

    [Fact]
    public void TheLogoAdvancesOnATapBeforeItsTimeRunsOut()
    {
        Play.Start(1);
        Scenes.Frames(50);
        Assert.Equal(1, Play.Scene);
        Scenes.Tap(540, 960);
        // A second tap and the automatic advance at frame 90 start no second fade-out.
        Scenes.Tap(540, 960);
        Scenes.Frames(40);
        Assert.Single(Engine.roots, r => r.name == "Fade(Clone)");
        Assert.True(Play.Until(() => Play.Scene == 2, 60));
    }
}
