/*
 * Drives the level select scene in-process and checks its list, scrolling, hearts, shops and item
 * slots against scene objects, the static player state and the saved preferences file. Every test
 * goes through Open, which starts the scene, resets the process-wide statics that earlier tests
 * may have changed and writes the saved values before any frame is advanced. Child, Glyphs and
 * Saved turn child-index paths, digit sprites and the preferences JSON into values the assertions
 * compare, and Tap turns an object's world position into a tap through the given camera.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.Json;
using PlayerHost;
using UnityEngine;
using Xunit;

/// <summary>Level select (scene 3): the list, scrolling, starting a level, hearts, the shop and items.</summary>
public class LevelTests : PlayTest
{
    /// <summary>Level select on a fresh save, faded in: the game's statics as on a first run, then the given
    /// saved values. The analytics object normally comes from scene 0, which can't run in-process (it reads the
    /// test runner's arguments as a map path), so it is added here.</summary>
    static GameLevel Open(params (string key, object value)[] prefs)
    {
        // The scene is started first; the static resets and saved values below are applied only
        // after Play.Start and before any frame is advanced.
        Play.Start(3);
        Login.Logout();
        // These statics are process-wide and keep whatever an earlier test left, so each is put
        // back to a first-run value: ten hearts, no gems, no level being played (-1) and no items.
        ValvanixGlobal.MapLevelFile = null;
        ValvanixPlayer.m_Camera = 0;
        ValvanixPlayer.m_Gem = 0;
        ValvanixPlayer.m_Heart = 10;
        ValvanixPlayer.m_HeartTime = 0;
        ValvanixPlayer.m_PlayLevel = -1;
        ValvanixPlayer.m_Items = null;
        ValvanixPlayer.m_ItemChoosed = null;
        // Added only when no instance exists yet, so repeated calls in one run leave a single
        // analytics object.
        if (MyGameDataAnalysis._Instance == null) Scenes.Obj("MyGameDataAnalysis").AddComponent<MyGameDataAnalysis>();
        foreach ((string key, object value) in prefs)
        {
            // Ints are saved as ints and every other value is cast to string, so a value of any
            // other type throws an InvalidCastException here.
            if (value is int n) PlayerPrefs.SetInt(key, n);
            else PlayerPrefs.SetString(key, (string)value);
        }
        // Sixty frames let the scene fade in with the saved values in place before the level
        // select is returned.
        Scenes.Frames(60);
        return Play.Find<GameLevel>();
    }

    /// <summary>A value in the saved preferences file.</summary>
    static string Saved(string key)
    {
        using JsonDocument doc = JsonDocument.Parse(File.ReadAllText(Path.Combine(Play.Save, "PlayerPrefs.json")));
        // JsonElement.ToString gives a number's raw text and a string's value, so callers compare
        // against text such as "9"; a missing key makes GetProperty throw KeyNotFoundException.
        return doc.RootElement.GetProperty(key).ToString();
    }

    /// <summary>The font glyphs shown by the active children of a row of digits.</summary>
    static string Glyphs(Transform row)
    {
        // Each active child is matched against the font sprite of every character from '!' up to
        // 'c' and adds the characters whose sprite it shows; an inactive child, one without a
        // SpriteRenderer or one matching none adds nothing, so a row showing 0, 0, 1 yields "001".
        string text = "";
        for (int i = 0; i < row.childCount; i++)
        {
            Transform t = row.GetChild(i);
            SpriteRenderer sr = t.GetComponent<SpriteRenderer>();
            if (!t.gameObject.activeSelf || sr == null) continue;
            for (char c = '!'; c < 'd'; c++)
            {
                if (sr.sprite != null && sr.sprite == GameSupport.GetFontSprite(c)) text += c;
            }
        }
        return text;
    }

    /// <summary>
    /// The tests pass m_cameraGame for list rows and m_cameraUI for panels and popups.
    /// </summary>
    static void Tap(Camera cam, GameObject go) { Play.TapAt(cam, go.transform.position); }

    /// <summary>
    /// Follows child indices in order, so Child(go, 5, 1, 3) is the fourth child of the second
    /// child of the sixth child of go.
    /// </summary>
    static GameObject Child(GameObject go, params int[] path)
    {
        Transform t = go.transform;
        foreach (int i in path) t = t.GetChild(i);
        return t.gameObject;
    }

    [Fact]
    public void TheListNumbersTheLevelsOpensThemByStarsAndPutsThePlayerOnTheLastOpen()
    {
        // Two stars saved for level 1 fill two of its three star slots and open level 2, while
        // level 3 stays locked.
        GameLevel level = Open(("MAP-STAR-1", 2));
        GameObject first = Child(level.gameObject, 0), second = Child(level.gameObject, 1), third = Child(level.gameObject, 2);

        Assert.Equal("1", Level.GetLevelFile(0));
        // Level numbers are drawn as three zero-padded digit glyphs.
        Assert.Equal("001", Glyphs(first.transform));
        Assert.Equal("002", Glyphs(second.transform));
        Assert.Equal(new[] { "TinyStar", "TinyStar", "StarEmpty" }, new[] { 0, 1, 2 }.Select(i => Child(first, i).GetComponent<SpriteRenderer>().sprite.name));
        // Rows run right from level 1 to level 2 and then up to level 3.
        Assert.True(second.transform.position.x > first.transform.position.x && third.transform.position.y > second.transform.position.y);
        // Child 7 of a row is fully opaque for an open level and at alpha 0.25 for a locked one.
        Assert.Equal(1f, Child(second, 7).GetComponent<Renderer>().material.color.a);
        Assert.Equal(0.25f, Child(third, 7).GetComponent<Renderer>().material.color.a);
        // The player marker stands on the last open level, here level 2.
        Assert.Equal(second.transform.position.y, level.m_player.transform.position.y);
    }

    [Fact]
    public void AVerticalDragScrollsTheCameraWhichEasesBackWithinItsLimits()
    {
        GameLevel level = Open();
        Transform cam = level.m_cameraGame.transform;
        float rest = cam.position.y;
        // Upper scroll limit: the last level's row height less 6; Math.Max below keeps the allowed
        // range from rest up to whichever of the two is higher.
        float top = level.transform.GetChild(Level.GetTotal() - 1).localPosition.y - 6;

        // The drag from screen y 1500 to 500 carries the camera more than one unit past that range
        // before release.
        Scenes.Drag(100, 1500, 100, 500);
        Assert.True(cam.position.y > Math.Max(rest, top) + 1);
        // After 200 frames the camera must have eased back inside the range, within 0.05.
        Scenes.Frames(200);
        Assert.InRange(cam.position.y, rest - 0.05f, Math.Max(rest, top) + 0.05f);
    }

    [Fact]
    public void ATapOnAnOpenLevelSpendsAHeartAndLoadsTheGameOnItWhileALockedOneDoesNothing()
    {
        GameLevel level = Open();
        GameObject first = Child(level.gameObject, 0);

        // Level 2 is locked on a fresh save, so even after 100 frames the tap neither changes
        // scene nor spends a heart.
        Tap(level.m_cameraGame, Child(level.gameObject, 1));
        Scenes.Frames(100);
        Assert.Equal(3, Play.Scene);
        Assert.Equal(10, ValvanixPlayer.m_Heart);

        // The checks after this tap run without advancing frames, so the log line, the row's ninth
        // child, the saved heart and the chosen map file are all set during the tap itself.
        Tap(level.m_cameraGame, first);
        Assert.True(Play.Logged("CLICK = 0"));
        Assert.Equal(9, first.transform.childCount);
        Assert.Equal("9", Saved("PLAYER-HEART"));
        Assert.Equal("1", ValvanixGlobal.MapLevelFile);
        // Up to 120 frames are allowed for the game scene to load.
        Assert.True(Play.Until(() => Play.Scene == 4, 120));
    }

    [Fact]
    public void WithNoHeartsALevelTapOpensTheRefillWhereAGemBuysFiveHearts()
    {
        // No hearts and a single gem: child 3 of the refill popup spends that gem for five hearts.
        GameLevel level = Open(("PLAYER-HEART", 0), ("PLAYER-GEM", 1));

        Tap(level.m_cameraGame, Child(level.gameObject, 0));
        Assert.True(level.m_popupHeart.activeSelf);
        Tap(level.m_cameraUI, Child(level.m_popupHeart, 3));
        Assert.False(level.m_popupHeart.activeSelf);
        Assert.Equal("5", Saved("PLAYER-HEART"));
        Assert.Equal("0", Saved("PLAYER-GEM"));
        Assert.True(Play.Logged("TalkingDataGA.OnEvent(REFILL HEART, {number=5, reason=GEM})"));
    }

    [Fact]
    public void WithoutGemsTheRefillOpensTheGemShopAndTheVideoGivesThreeHearts()
    {
        // With no gems, the same child 3 opens the shop on its gem tab instead of buying.
        GameLevel level = Open(("PLAYER-HEART", 0));

        Tap(level.m_cameraGame, Child(level.gameObject, 0));
        Tap(level.m_cameraUI, Child(level.m_popupHeart, 3));
        Assert.True(level.m_popupShop.activeSelf && Child(level.m_popupShop, 2).activeSelf);

        // After this tap and 30 frames, a tap on level 1 opens the refill popup again, and its
        // child 1 grants the video reward of three hearts.
        Scenes.Tap(540, 60);
        Scenes.Frames(30);
        Tap(level.m_cameraGame, Child(level.gameObject, 0));
        Tap(level.m_cameraUI, Child(level.m_popupHeart, 1));
        Assert.Equal(3, ValvanixPlayer.m_Heart);
        Assert.Equal("3", Saved("PLAYER-HEART"));
        Assert.True(Play.Logged("TalkingDataGA.OnEvent(REFILL HEART, {number=3, reason=AdMob RewardVideo})"));
    }

    [Fact]
    public void AHeartComesBackForEach600SecondsOfTheStoredClockAndTheTimerCountsDown()
    {
        // File time counts 100-nanosecond ticks, so dividing by 10,000,000 gives whole seconds,
        // the unit of the stored heart clock.
        long now = DateTime.Now.ToFileTimeUtc() / 10000000;
        // Stored 1330 seconds ago: 1330 / 600 gives two hearts, so 5 + 2 = 7, and the remaining
        // 130 seconds leave 470 until the next one, shown as 07:50.
        GameLevel level = Open(("PLAYER-HEART", 5), ("PLAYER-HEART_TIME", (now - 1330).ToString()));

        Assert.Equal(7, ValvanixPlayer.m_Heart);
        Assert.Equal("7", Glyphs(Child(level.m_panelHeart, 0).transform));
        Assert.StartsWith("07:", Glyphs(Child(level.m_panelHeart, 1).transform));
    }

    [Fact]
    public void TheGemShopVideoAddsOneToThreeGems()
    {
        GameLevel level = Open();

        // Tapping the gem panel opens the shop, and child 0 of its gem tab plays the video.
        Tap(level.m_cameraUI, level.m_panelGem);
        Tap(level.m_cameraUI, Child(level.m_popupShop, 2, 0));
        Assert.InRange(int.Parse(Saved("PLAYER-GEM")), 1, 3);
        // The logged reward and, after 60 frames, the panel's digits must both match the amount
        // drawn and saved.
        Assert.True(Play.Logged("TDGAVirtualCurrency.OnReward(" + Saved("PLAYER-GEM") + ", AdMob RewardVideo)"));
        Scenes.Frames(60);
        Assert.Equal(Saved("PLAYER-GEM"), Glyphs(Child(level.m_panelGem, 0).transform));
    }

    [Fact]
    public void AnItemIsBoughtWithGemsThenEquippedByDragMovedByTapAndClearedByTap()
    {
        GameLevel level = Open(("PLAYER-GEM", 5));
        // Both screen points come from the item's and slot 0's world positions, taken before the
        // shop opens and used by the drag after the purchase.
        GameObject sunglasses = Child(level.m_popupShop, 5, 1, 3);
        Vector3 from = level.m_cameraUI.WorldToScreenPoint(sunglasses.transform.position);
        Vector3 to = level.m_cameraUI.WorldToScreenPoint(Child(level.m_panelItems, 0).transform.position);

        Tap(level.m_cameraUI, level.m_panelItems);
        Assert.True(Child(level.m_popupShop, 5).activeSelf);
        // Selecting the item and then the buy button (shop child 5, 4) spends three of the five
        // gems.
        Tap(level.m_cameraUI, sunglasses);
        Tap(level.m_cameraUI, Child(level.m_popupShop, 5, 4));
        Assert.Equal("1", Saved("PLAYER-ITEMS-sun_glasses"));
        Assert.Equal("2", Saved("PLAYER-GEM"));
        Assert.True(Play.Logged("TDGAItem.OnPurchase(sun_glasses, 1, 3)"));

        // Dragging the bought item onto slot 0 equips it there.
        Scenes.Drag(from.x, from.y, to.x, to.y);
        Assert.Equal(ItemType.sunGlasses, ValvanixPlayer.m_ItemChoosed[0]);
        Assert.Equal("sun_glasses", Child(level.m_panelItems, 0, 0).GetComponent<SpriteRenderer>().sprite.name);
        // Tapping slot 1 moves the item from slot 0 to slot 1, leaving -1 in slot 0; a second tap
        // on slot 1 clears it.
        Tap(level.m_cameraUI, Child(level.m_panelItems, 1));
        Assert.Equal(new[] { -1, ItemType.sunGlasses }, ValvanixPlayer.m_ItemChoosed[..2]);
        Tap(level.m_cameraUI, Child(level.m_panelItems, 1));
        Assert.Equal(-1, ValvanixPlayer.m_ItemChoosed[1]);
    }

    [Fact]
    public void BuyingWithTooFewGemsFailsAndOpensTheGemTab()
    {
        // Two gems are one short of the price of three, so the buy leaves the item count and gems
        // unchanged and switches the shop from the item tab (child 5) to the gem tab (child 2).
        GameLevel level = Open(("PLAYER-GEM", 2));

        Tap(level.m_cameraUI, level.m_panelItems);
        Tap(level.m_cameraUI, Child(level.m_popupShop, 5, 1, 3));
        Tap(level.m_cameraUI, Child(level.m_popupShop, 5, 4));
        Assert.Equal(0, ValvanixPlayer.m_Items[ItemType.sunGlasses]);
        Assert.Equal(2, ValvanixPlayer.m_Gem);
        Assert.True(Child(level.m_popupShop, 2).activeSelf);
        Assert.False(Child(level.m_popupShop, 5).activeSelf);
    }

    [Fact]
    public void ThePlainLevelsLoadInTheGameSceneWithoutParserErrors()
    {
        foreach (string name in new[] { "1", "2", "3" })
        {
            // Clears any map path left by an earlier test so the game scene is given only the
            // level file name.
            ValvanixGlobal.MapFilePath = null;
            ValvanixGlobal.MapLevelFile = name;
            Play.Start(4);
            Scenes.Frames(1);
            GridMap map = Play.Find<GridMap>();
            // The map must load with no ERROR or UNKNOWN line in the log.
            Assert.DoesNotContain(Engine.log, l => l.Contains("ERROR") || l.Contains("UNKNOWN"));
            int cells = 0;
            // Scans a 10 by 10 grid with x = i % 10 and y = i / 10, so i = 23 is cell (3, 2); each
            // map must enable 81 cells and start with at least 20 moves.
            for (int i = 0; i < 100; i++) cells += map.GetPosData(new GridPosMap { x = i % 10, y = i / 10 }).m_enable ? 1 : 0;
            Assert.Equal(81, cells);
            Assert.True(map.m_gameStep >= 20);
        }
    }
}
