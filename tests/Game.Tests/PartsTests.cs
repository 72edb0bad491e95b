/*
 * Loads each feature map into the game scene in-process, makes one or a few swaps and checks how
 * its special pieces react through the map's layers, the step and water counters, the camera and
 * logged scores. Load fixes the random seed and lets the board settle, Swap turns cell coordinates
 * into two taps, and At reads the piece on one layer of a cell.
 */
using PlayerHost;
using UnityEngine;
using Xunit;

/// <summary>The feature levels (Resources/Maps/parts_*.txt): each loaded through scene 4, one move that makes its parts act.</summary>
public class PartsTests : PlayTest
{
    static GridMap Load(string level, bool help = false)
    {
        // A fixed seed makes the random board fill repeat, so the cells the tests swap hold the
        // same pieces on each run.
        Random.InitState(7);
        ValvanixGlobal.MapFilePath = null;
        ValvanixGlobal.MapLevelFile = level;
        ValvanixGlobal.FirstHelp = help;
        Play.Start(4);
        // 240 frames let the board fill and settle before the first swap.
        Scenes.Frames(240);
        return Play.Find<GridMap>();
    }

    /// <summary>Taps the piece at map cell (x1, y1), then its neighbour (x2, y2), and lets the board settle.</summary>
    static void Swap(GridMap map, int x1, int y1, int x2, int y2, int frames = 200)
    {
        // A cell is 1.28 world units wide and rows grow downward, so cell (2, 3) is tapped at
        // (2.56, -3.84).
        Play.TapAt(map.m_cameraGame, new Vector3(x1 * 1.28f, -y1 * 1.28f, 0));
        Play.TapAt(map.m_cameraGame, new Vector3(x2 * 1.28f, -y2 * 1.28f, 0));
        Scenes.Frames(frames);
    }

    static Stuff At(GridMap map, int x, int y, int layer = 2)
    {
        // Both fields are set before use, as a struct local must be fully assigned.
        GridPosMap pos;
        pos.x = x;
        pos.y = y;
        return map.GetPosStuff(layer, pos);
    }

    [Fact]
    public void ALineOnIceFreesTheKittyCracksTheIceOpensTheCageAndHitsTheJelly()
    {
        GridMap map = Load("parts_ice");
        Swap(map, 2, 3, 2, 4);
        Assert.True(Play.Logged("KITTY 'KITTY' OK!"));
        Assert.Null(At(map, 2, 4, 1));
        Assert.Equal("ICE1", At(map, 3, 4, 1).GetName());
        Assert.Null(At(map, 4, 4, 3));
        Assert.Equal("JLY1", At(map, 3, 5, 3).GetName());
    }

    [Fact]
    public void ALineBesideTheLaserChargesItAndItShootsThroughRockAndIronAndTheCrateBreaks()
    {
        GridMap map = Load("parts_box");
        Swap(map, 7, 7, 7, 8);
        Assert.True(Play.Logged("Box (BOX1) +100"));
        Assert.True(Play.Logged("Rock (ROCK) +100"));
        Assert.True(Play.Logged("Iron (IRON) +100"));
        Assert.Equal("DRT1", At(map, 5, 7).GetName());
        Assert.True(Play.Logged("GAME WIN"));
    }

    [Fact]
    public void TheLaserCountsAPenguinDownTheOilerAddsStepsAndTheOctopusChangesColour()
    {
        GridMap map = Load("parts_penguin");
        Stuff octopus = At(map, 8, 4);
        Assert.Equal(5, octopus.GetSubType());
        Swap(map, 4, 7, 4, 8);
        Assert.Equal("PGN2", At(map, 1, 7).GetName());
        // 25 - 1 + 3: the swap spends one of the 25 moves and the oiler adds three.
        Assert.Equal(25 - 1 + 3, map.m_gameStep);
        // Unity's overloaded == reports a destroyed object as null, so the old octopus is gone and
        // a new Octopus with another subtype holds its cell.
        Assert.True(octopus == null);
        Assert.IsType<Octopus>(At(map, 8, 4));
        Assert.NotEqual(5, At(map, 8, 4).GetSubType());
    }

    [Fact]
    public void ThreeHitsFillTheEggsAndTheyHatch()
    {
        GridMap map = Load("parts_eggs");
        Swap(map, 7, 3, 7, 4);
        Swap(map, 1, 5, 1, 4);
        // The third swap waits only 60 frames before the hatch effect is looked up as the last
        // child.
        Swap(map, 6, 6, 6, 5, 60);
        Transform root = At(map, 4, 4).transform.GetChild(1);
        Assert.Equal("GhostBallPS(Clone)", root.GetChild(root.childCount - 1).gameObject.name);
    }

    [Fact]
    public void TheFenceBlocksATapSwapAndEachMoveTurnsTheBeltAndCarriesPiecesThroughThePortals()
    {
        GridMap map = Load("parts_belt");
        Stuff left = At(map, 2, 4);
        Swap(map, 2, 4, 3, 4);
        // The fence keeps both pieces where they were and no move is spent, the count staying at
        // 25.
        Assert.Same(left, At(map, 2, 4));
        Assert.Equal(25, map.m_gameStep);

        Stuff onBelt = At(map, 1, 3);
        Stuff floor = At(map, 0, 8);
        Stuff ring = At(map, 2, 8);
        Stuff wall = At(map, 4, 8);
        // One move on the bottom row turns the belt: the floor goes from x 0 to 7 and the ring
        // from x 2 to 8, while the wall stays at x 4.
        Swap(map, 5, 8, 4, 8);
        Assert.Same(onBelt, At(map, 1, 2));
        Assert.Equal(7, floor.GetPosMap().x);
        Assert.Equal(8, ring.GetPosMap().x);
        Assert.Equal(4, wall.GetPosMap().x);
    }

    [Fact]
    public void ClearingBubblePiecesRaisesTheWater()
    {
        GridMap map = Load("parts_water");
        Assert.Equal(5, map.m_waterLevel);
        Swap(map, 5, 1, 5, 2);
        // Clearing bubble pieces brings m_waterLevel from 5 to 2.
        Assert.Equal(2, map.m_waterLevel);
    }

    [Fact]
    public void TheBallScoresInItsGoalAndTheGoalsActionScrollsTheView()
    {
        // As the first game of a run: the help opens while the start view scrolls, a tap closes it and the scroll goes on.
        GridMap map = Load("parts_soccer", true);
        Assert.True(map.m_ui.m_info.activeSelf);
        Scenes.Tap(540, 30);
        Assert.False(map.m_ui.m_info.activeSelf);
        Scenes.Frames(240);
        float y = map.m_cameraGame.transform.position.y;
        Swap(map, 2, 7, 2, 8);
        Scenes.Frames(60);
        Assert.True(Play.Logged("Soccer (SOCR) +10000"));
        // The view moves by three cells of 1.28 units, compared to three decimal places.
        Assert.Equal(y - 3 * 1.28f, map.m_cameraGame.transform.position.y, 3);
    }
}
