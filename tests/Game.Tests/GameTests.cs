/*
 * Drives the game from start to end through the PlayerHost helpers. StartBoard sets the static
 * ValvanixGlobal and ValvanixPlayer state, opens the board scene on a level text registered as a
 * resource, and hands back its GridMap. Each test then taps, drags or runs frames and checks the
 * map's fields, the lines logged through Debug.Log and what was written to PlayerPrefs. Board
 * cells are addressed by column x and row y and turned into world points by Cell, then into screen
 * points through the game camera, while menu buttons go through the UI camera. Every wait is
 * bounded by the frame count given to Play.Until, whose result each test asserts.
 */
using System;
using System.IO;
using PlayerHost;
using UnityEngine;
using Xunit;

public class GameTests : PlayTest
{
    /// <summary>A 9x9 board with one step and no line: (2,7)-(2,8) lines up colour 1 (the goal), (6,1)-(6,0) colour 2.</summary>
    const string Board = "[GAME]\nSTEP=1\nSTAR=100,400,900\n[MAP]\n"
        + "CS01,CS02,CS03,CS04,CS05,CS06,CS01,CS02,CS02\nCS03,CS04,CS05,CS06,CS01,CS02,CS02,CS04,CS05\n"
        + "CS05,CS06,CS01,CS02,CS03,CS04,CS05,CS06,CS01\nCS05,CS05,CS03,CS05,CS05,CS06,CS01,CS02,CS03\n"
        + "CS03,CS04,CS05,CS06,CS01,CS02,CS03,CS04,CS05\nCS05,CS06,CS01,CS02,CS03,CS04,CS05,CS06,CS01\n"
        + "CS01,CS02,CS03,CS04,CS05,CS06,CS01,CS02,CS03\nCS03,CS04,CS01,CS06,CS01,CS02,CS03,CS04,CS05\n"
        + "CS01,CS01,CS04,CS02,CS03,CS04,CS05,CS06,CS01\n"
        + "[GOAL]\nTYPE=REMOVE\nTARGET=CSX1,3\nMAIN\n[SPAWN]\nLIST=CS0R\n"
        + "POS=0,0,4\nPOS=1,0,4\nPOS=2,0,4\nPOS=3,0,4\nPOS=4,0,4\nPOS=5,0,4\nPOS=6,0,4\nPOS=7,0,4\nPOS=8,0,4\n";

    /// <summary>Opens scene 4 on a level given as the resource Maps/NAME (standing in for the list's first level), past its fade-in.</summary>
    static GridMap StartBoard(string level = Board, bool help = false, string name = "TestBoard")
    {
        // With help on, the help panel (m_info) is shown at the start and has to be tapped away
        // before the board takes input.
        ValvanixGlobal.FirstHelp = help;
        ValvanixGlobal.MapFilePath = null;
        ValvanixGlobal.MapLevelFile = name;
        Play.Start(4);
        // The level text is registered after Play.Start but before any frame runs. The random seed
        // is also fixed at this point, so pieces falling in to refill the board come out the same
        // on every run.
        Resources.Add("Maps/" + name, new TextAsset(level));
        UnityEngine.Random.InitState(7);
        Scenes.Frames(50);
        return Play.Find<GridMap>();
    }

    /// <summary>
    /// Cells lie 1.28 world units apart, with x growing right and y growing down. For example,
    /// (2,7) gives (2.56, -8.96, 0).
    /// </summary>
    static Vector3 Cell(int x, int y) { return new Vector3(x * 1.28f, -y * 1.28f, 0); }

    /// <summary>
    /// Board cells are tapped through the game camera and buttons through the UI camera, because
    /// the two are seen through different cameras.
    /// </summary>
    static void TapCell(GridMap map, int x, int y) { Play.TapAt(map.m_cameraGame, Cell(x, y)); }

    static void TapUI(GridMap map, Transform t) { Play.TapAt(map.m_ui.m_cameraUI, t.position); }

    static Chess At(GridMap map, int x, int y) { return map.GetPosChess(new GridPosView { x = x, y = y }); }

    static void DragCell(GridMap map, int x, int y, int x2, int y2)
    {
        // Both cells are turned into screen points by the same camera, so the drag runs exactly
        // from one cell centre to the other.
        Vector3 a = map.m_cameraGame.WorldToScreenPoint(Cell(x, y)), b = map.m_cameraGame.WorldToScreenPoint(Cell(x2, y2));
        Scenes.Drag(a.x, a.y, b.x, b.y);
    }

    static int Pieces(GridMap map)
    {
        int n = 0;
        // Counts only direct children of the map that carry a Chess. A destroyed Chess reads as
        // false through Object's bool conversion, so pieces already destroyed are not counted.
        for (int i = 0; i < map.transform.childCount; i++) n += map.transform.GetChild(i).GetComponent<Chess>() ? 1 : 0;
        return n;
    }

    [Fact]
    public void TheBoardLoadsWithHelpAndASwapThatLinesUpThreeClearsThem()
    {
        GridMap map = StartBoard(help: true);
        // 81 is the full 9x9 board.
        Assert.Equal(81, Pieces(map));
        Assert.True(map.m_ui.m_info.activeSelf);
        // (540, 30) is near the bottom middle of the 1080x1920 screen, since screen y counts up
        // from the bottom. Tapping there closes the help panel.
        Scenes.Tap(540, 30);
        Assert.False(map.m_ui.m_info.activeSelf);

        // A drag that lines up nothing swaps back and spends no step.
        Vector3 a = map.m_cameraGame.WorldToScreenPoint(Cell(0, 0));
        // A drag 100 pixels to the right swaps (0,0) with (1,0). That turns row 0 into
        // CS02,CS01,CS03, which lines up nothing.
        Scenes.Drag(a.x, a.y, a.x + 100, a.y);
        Scenes.Frames(30);
        Assert.Equal("CS01", map.GetPosChess(new GridPosView { x = 0, y = 0 }).GetName());
        Assert.Equal(1, map.m_gameStep);
        // The dragged piece was lifted above the others while selected and is put back at its order 0.
        Assert.Equal(0, At(map, 0, 0).GetComponent<Renderer>().sortingOrder);

        TapCell(map, 2, 7);
        Scenes.Frames(3);
        TapCell(map, 2, 8);
        // 300 is three CS01 pieces at +100 each, all cleared by the one step.
        Assert.True(Play.Until(() => map.m_score == 300, 60));
        Assert.Equal(0, map.m_gameStep);
        Assert.True(Play.Logged("ChessBasic (CS01) +100"));
        // After the clear, the board refills back to 81 pieces.
        Assert.True(Play.Until(() => Pieces(map) == 81, 120));
    }

    [Fact]
    public void MeetingTheMainGoalSavesTheStarsAndATapGoesBackToLevelSelect()
    {
        // With the name "1", the results are saved under MAP-STAR-1 and MAP-SCORE-1, which the
        // level select reads back as the first level, at index 0.
        GridMap map = StartBoard(name: "1");
        Vector3 a = map.m_cameraGame.WorldToScreenPoint(Cell(2, 7));
        // Moving down on the screen moves to a higher row, so this drag swaps (2,7) with (2,8),
        // the winning move.
        Scenes.Drag(a.x, a.y, a.x, a.y - 100);
        Assert.True(Play.Until(() => map.m_ui.m_objWIN.activeSelf, 200));
        Assert.True(map.m_gameStar > 0);
        Assert.Equal(map.m_gameStar, PlayerPrefs.GetInt("MAP-STAR-1"));
        Assert.Equal(map.m_score, PlayerPrefs.GetInt("MAP-SCORE-1"));
        Scenes.Frames(30);
        // A tap in the middle of the screen leaves the win panel for the level select, which is
        // scene 3.
        Scenes.Tap(540, 960);
        Assert.True(Play.Until(() => Play.Scene == 3, 5));
        Scenes.Frames(2);
        Assert.Equal(map.m_gameStar, Level.m_levelStar[0]);
        Assert.True(Level.CanPlayLevel(1));
    }

    [Fact]
    public void RunningOutOfStepsWithTheGoalUnmetLosesAndSavesNothing()
    {
        GridMap map = StartBoard();
        TapCell(map, 6, 1);
        Scenes.Frames(3);
        // This swap lines up three of colour 2 in row 0. It spends the only step without touching
        // the colour-1 goal.
        TapCell(map, 6, 0);
        Assert.True(Play.Until(() => map.m_ui.m_objLOSE.activeSelf, 200));
        Assert.True(Play.Logged("GAME LOSE"));
        Assert.False(PlayerPrefs.HasKey("MAP-STAR-TestBoard"));
        Scenes.Tap(540, 960);
        Assert.True(Play.Until(() => Play.Scene == 3, 5));
    }

    [Fact]
    public void ThePauseMenuShowsHelpRetriesForAHeartAndGoesBack()
    {
        ValvanixPlayer.m_Heart = 1;
        GridMap map = StartBoard();
        Transform menu = map.m_ui.m_menu.transform;
        // The top-right tap opens the pause menu. Its children are used by index: 1 retries, 2
        // shows help and 3 goes back.
        Scenes.Tap(1000, 1880);
        Assert.True(menu.gameObject.activeSelf);
        TapUI(map, menu.GetChild(2));
        Assert.True(map.m_ui.m_info.activeSelf);
        Scenes.Tap(540, 30);
        Scenes.Tap(1000, 1880);
        TapUI(map, menu.GetChild(1));
        // The retry builds a new GridMap within three frames and spends the only heart.
        Assert.True(Play.Until(() => Play.Find<GridMap>() != map, 3));
        Assert.Equal(0, PlayerPrefs.GetInt("PLAYER-HEART"));

        // No heart left: retry is dimmed and does nothing.
        map = Play.Find<GridMap>();
        menu = map.m_ui.m_menu.transform;
        Scenes.Frames(50);
        Scenes.Tap(1000, 1880);
        // Reading sharedMaterial rather than material leaves the renderer's material as it is. An
        // alpha of 0.25 marks the retry button as dimmed.
        Assert.Equal(0.25f, menu.GetChild(1).GetComponent<Renderer>().sharedMaterial.color.a);
        TapUI(map, menu.GetChild(1));
        // With no heart left, the retry tap keeps the same map and leaves the menu open.
        Assert.Same(map, Play.Find<GridMap>());
        Assert.True(menu.gameObject.activeSelf);
        TapUI(map, menu.GetChild(3));
        Assert.True(Play.Until(() => Play.Scene == 3, 3));
    }

    [Fact]
    public void ItemsAddAStepPutOnSunglassesAndLiftAPieceOnceEach()
    {
        ValvanixPlayer.m_Items = new[] { 1, 0, 0, 1, 0, 0, 1 };
        ValvanixPlayer.m_ItemChoosed = new[] { ItemType.addStep1, ItemType.sunGlasses, ItemType.ufo, -1 };
        GridMap map = StartBoard();
        // Child 4 of the UI holds the item buttons, in the order given by m_ItemChoosed.
        Transform items = map.m_ui.transform.GetChild(4);
        TapUI(map, items.GetChild(0));
        TapCell(map, 4, 4);
        Assert.Equal(2, map.m_gameStep);
        // Only one add-step item is held, so a second use leaves the step count at 2.
        TapUI(map, items.GetChild(0));
        TapCell(map, 4, 4);
        Assert.Equal(2, map.m_gameStep);

        TapUI(map, items.GetChild(1));
        TapCell(map, 4, 4);
        Assert.True(map.m_ui.m_sunglasses.activeSelf);
        // The sunglasses are only put on after m_arrow2 is tapped to confirm.
        TapUI(map, map.m_ui.m_arrow2.transform);
        Assert.True(((ChessBasic)map.GetPosChess(new GridPosView { x = 4, y = 4 })).IsSunGlasses());

        TapUI(map, items.GetChild(2));
        TapCell(map, 0, 0);
        Assert.NotNull(Play.Find<ItemUFO>());
        // The map waits up to 400 frames for the ItemUFO to finish and leave. The piece it lifts
        // scores at least 100.
        Assert.True(Play.Until(() => Play.Find<ItemUFO>() == null, 400));
        Assert.True(map.m_score >= 100);

        Scenes.Tap(1000, 1880);
        // Going back through menu child 3 stores the item counts. Each item used once is now saved
        // as 0.
        TapUI(map, map.m_ui.m_menu.transform.GetChild(3));
        Scenes.Frames(2);
        Assert.Equal(0, PlayerPrefs.GetInt("PLAYER-ITEMS-add_step1"));
        Assert.Equal(0, PlayerPrefs.GetInt("PLAYER-ITEMS-sun_glasses"));
        Assert.Equal(0, PlayerPrefs.GetInt("PLAYER-ITEMS-ufo"));
    }

    [Fact]
    public void TheCommandLineOpensTheGameOnAFileAndSavesNoStars()
    {
        string save = Play.NewSave();
        Directory.CreateDirectory(save);
        string file = Path.Combine(save, "board.txt");
        File.WriteAllText(file, Board);
        // Cells (2,7) and (2,8) of the 9-cell board at 1080x1920.
        string output = Play.RunPlayer("frames 60\ntap 540 30\ntap 310 586\nframes 3\ntap 310 471\nframes 150\nquit\n", save, file);
        Assert.Contains("LoadPathFile('" + file + "')", output);
        Assert.Contains("GAME WIN", output);
        // Even after a win, a level opened from a file writes no MAP-STAR key.
        Assert.DoesNotContain("MAP-STAR", File.ReadAllText(Path.Combine(save, "PlayerPrefs.json")));
    }

    [Fact]
    public void AGhostWithoutPartnerFindsColourSix()
    {
        GridMap map = StartBoard("[MAP]\nCS06,,CS06\n");
        Assert.Equal(6, map.FindRandomChessSubType());
    }

    /// <summary>Colours 3-6 laid so no swap lines up three (no move left); the other boards put colours 1 and 2 on it.</summary>
    const string NoMove = "[MAP]\n"
        + "CS03,CS04,CS05,CS06,CS03,CS04,CS05,CS06,CS03\nCS05,CS06,CS03,CS04,CS05,CS06,CS03,CS04,CS05\n"
        + "CS03,CS04,CS05,CS06,CS03,CS04,CS05,CS06,CS03\nCS05,CS06,CS03,CS04,CS05,CS06,CS03,CS04,CS05\n"
        + "CS03,CS04,CS05,CS06,CS03,CS04,CS05,CS06,CS03\nCS05,CS06,CS03,CS04,CS05,CS06,CS03,CS04,CS05\n"
        + "CS03,CS04,CS05,CS06,CS03,CS04,CS05,CS06,CS03\nCS05,CS06,CS03,CS04,CS05,CS06,CS03,CS04,CS05\n"
        + "CS03,CS04,CS05,CS06,CS03,CS04,CS05,CS06,CS03\n";

    [Fact]
    public void FourInARowMakesSunglassesAnLWindglassesAndFiredTheyClearALineAndAnArea()
    {
        // Swapping (4,2)-(4,3) lines up four of colour 2 in row 2 and an L of colour 1 at (4,3); (6,5)-(6,4) then
        // lines the sunglasses up with two of colour 2.
        GridMap map = StartBoard("[GAME]\nSTEP=9\n[MAP]\n"
            + "CS03,CS04,CS05,CS06,CS03,CS04,CS05,CS06,CS03\nCS05,CS06,CS03,CS04,CS05,CS06,CS03,CS04,CS05\n"
            + "CS03,CS04,CS05,CS02,CS01,CS02,CS02,CS06,CS03\nCS05,CS06,CS03,CS04,CS02,CS01,CS01,CS04,CS05\n"
            + "CS03,CS04,CS05,CS06,CS01,CS02,CS05,CS06,CS03\nCS05,CS06,CS03,CS04,CS01,CS06,CS02,CS04,CS05\n"
            + "CS03,CS04,CS05,CS06,CS03,CS04,CS05,CS06,CS03\nCS05,CS06,CS03,CS04,CS05,CS06,CS03,CS04,CS05\n"
            + "CS03,CS04,CS05,CS06,CS03,CS04,CS05,CS06,CS03\n[GOAL]\nTYPE=REMOVE\nTARGET=CSX3,99\nMAIN\n");
        DragCell(map, 4, 2, 4, 3);
        Assert.True(Play.Until(() => At(map, 4, 4) is ChessBasic s && s.IsSunGlasses(), 120));
        Assert.True(((ChessBasic)At(map, 4, 5)).IsWindGlasses());
        Scenes.Frames(30);

        // The sunglasses clear column 4 and set off the windglasses there, which clear the cells two steps round (4,5).
        DragCell(map, 6, 5, 6, 4);
        Assert.True(Play.Until(() => At(map, 4, 8) == null, 60));
        // Only rows 2 to 8 are checked, at the moment (4,8) first stands empty, before anything
        // falls back in.
        for (int x = 0; x < 9; x++)
        {
            for (int y = 2; y < 9; y++)
            {
                int dx = Math.Abs(x - 4), dy = Math.Abs(y - 5);
                // A cell must be empty exactly when it lies in column 4 or within two steps of
                // (4,5) on each axis with dx+dy under 4. For example, (6,6) has dx 2 and dy 1, so
                // it is cleared; (6,7) has a sum of 4, so it stays.
                Assert.Equal(x == 4 || (dx + dy < 4 && dx < 3 && dy < 3), At(map, x, y) == null);
            }
        }
        Assert.True(Play.Logged("ChessBasic (CS12) +1000") && Play.Logged("ChessBasic (CS31) +2000"));
    }

    [Fact]
    public void FiveInARowMakesAGhostThatClearsThePartnersColour()
    {
        // Swapping (4,7)-(4,8) lines up five of colour 1; the colour 2 piece falls beside the ghost.
        GridMap map = StartBoard("[GAME]\nSTEP=9\n[MAP]\n"
            + "CS03,CS04,CS05,CS06,CS03,CS04,CS05,CS06,CS03\nCS05,CS02,CS03,CS04,CS05,CS06,CS03,CS04,CS05\n"
            + "CS03,CS04,CS05,CS06,CS03,CS04,CS05,CS02,CS03\nCS05,CS06,CS03,CS04,CS05,CS06,CS03,CS04,CS05\n"
            + "CS03,CS04,CS05,CS06,CS03,CS04,CS05,CS06,CS03\nCS05,CS06,CS03,CS04,CS05,CS02,CS03,CS04,CS05\n"
            + "CS03,CS04,CS05,CS06,CS03,CS04,CS05,CS06,CS03\nCS05,CS06,CS03,CS02,CS01,CS06,CS03,CS04,CS05\n"
            + "CS03,CS04,CS01,CS01,CS03,CS01,CS01,CS06,CS03\n[GOAL]\nTYPE=REMOVE\nTARGET=CSX3,99\nMAIN\n");
        DragCell(map, 4, 7, 4, 8);
        Assert.True(Play.Until(() => At(map, 4, 8) is ChessGhost && At(map, 3, 8)?.GetSubType() == 2, 120));
        // 81 - 5 cleared + 1 ghost = 77.
        Assert.True(Play.Until(() => Pieces(map) == 77, 30));
        Scenes.Frames(30);

        // The four pieces of colour 2 go, then the ghost, and nothing else.
        DragCell(map, 4, 8, 3, 8);
        // The four colour-2 pieces and the ghost go next: 77 - 5 = 72.
        Assert.True(Play.Until(() => Pieces(map) == 72, 300));
        // Exactly four colour-2 clears are logged, which shows that no other piece of that colour
        // was taken.
        Assert.Equal(4, Engine.log.FindAll(l => l.Contains("ChessBasic (CS02) +100")).Count);
    }

    [Fact]
    public void ABoardWithNoMoveLeftShufflesAndKeepsEveryPiece()
    {
        GridMap map = StartBoard(NoMove);
        Assert.True(Play.Until(() => Play.Logged("SHUFFLE - SWAP"), 120));
        Assert.True(Play.Until(() => !map.m_shuffle.activeSelf, 120));
        Scenes.Frames(20);
        // Shuffling has to run without any exception being logged, and it must keep all 81 pieces.
        Assert.False(Play.Logged("[EXCEPTION]"));
        Assert.Equal(81, Pieces(map));
    }
}
