using System.IO;
using System.Text.Json;
using GooglePlayGames;
using PlayerHost;
using UnityEngine;
using Xunit;

/// <summary>The title (scene 2) built by the player: intro, start, the login popup, the guest login, the music's end.</summary>
public class TitleTests : PlayTest
{
    [Fact]
    public void TheIntroFadesInAndATapJumpsToReady()
    {
        GameTitle title = Title.Start();
        Scenes.Frames(100);
        Assert.Equal(0.5f, title.m_music.volume, 3);
        Assert.Equal(0f, Title.Alpha(title.m_logo));
        Scenes.Frames(60);
        Assert.InRange(Title.Alpha(title.m_logo), 0.1f, 0.99f);
        Assert.Equal(0f, Title.Alpha(title.m_start));

        Title.TapEmpty(title);
        Assert.Equal(1f, Title.Alpha(title.m_logo));
        Assert.Equal(1f, Title.Alpha(title.m_start));
    }

    [Fact]
    public void TheStartLabelOpensTheLoginPopupAndAnEmptyTapDoesNothing()
    {
        GameTitle title = Title.Start();
        Title.TapEmpty(title);
        Title.TapEmpty(title);
        Assert.False(title.m_logIn.activeSelf);
        Assert.False(title.m_shade.activeSelf);

        Title.Tap(title, title.m_start);
        Assert.True(title.m_audioStart.isPlaying);
        Assert.True(title.m_logIn.activeSelf);
        Assert.True(title.m_shade.activeSelf);
    }

    [Fact]
    public void ATapOutsideThePopupClosesItAndLiftsTheShade()
    {
        GameTitle title = Title.Start();
        Title.OpenLogin(title);
        Title.TapEmpty(title);
        Assert.False(title.m_logIn.activeSelf);
        Assert.True(Play.Until(() => !title.m_shade.activeSelf, 40));
    }

    [Fact]
    public void TheGuestLoginIsSavedAndLevelSelectFollows()
    {
        GameTitle title = Title.Start();
        Title.Analytics();
        Title.OpenLogin(title);
        Vector3 guest = title.m_camera.WorldToScreenPoint(title.m_logIn.transform.GetChild(0).position);
        Input.SetMouse(guest.x, guest.y, true, false);
        Engine.Frame();
        Assert.True(Play.Logged("CLICK LOGIN BUTTON 1"));
        Assert.True(title.m_logging.activeSelf);
        Input.SetMouse(guest.x, guest.y, false, true);
        Engine.Frame();
        Assert.False(title.m_logging.activeSelf);
        Scenes.Frames(10);
        Assert.True(title.m_start.transform.localScale.x > 1);

        Assert.True(Play.Until(() => Play.Scene == 3, 120));
        Assert.Equal(1, Title.Saved("LOGIN-TYPE").GetInt32());
        Assert.Equal("GUEST PLAYER", Title.Saved("LOGIN-NAME").GetString());
        Assert.True(Play.Logged("SetAccountName(GUEST)"));
    }

    [Fact]
    public void TheMusicEndingOpensTheLoginPopupOnce()
    {
        GameTitle title = Title.Start();
        Assert.True(Play.Until(() => title.m_logIn.activeSelf, 700));
        Assert.False(title.m_music.isPlaying);
        Title.TapEmpty(title);
        Scenes.Frames(60);
        Assert.False(title.m_logIn.activeSelf);
    }
}

/// <summary>Starts the title as a new run of the app would, and taps it through its own camera.</summary>
static class Title
{
    /// <summary>The title on a fresh save folder, or again on the same one (the next start).</summary>
    public static GameTitle Start(bool sameSave = false)
    {
        // A new run holds no login in memory and no provider session.
        Login.Logout();
        if (Social.Active is PlayGamesPlatform gp) gp.SignOut();
        if (sameSave)
        {
            Engine.Reset();
            Scenes.Register();
            Engine.Start(2);
        }
        else
        {
            Play.Start(2);
        }
        return Play.Find<GameTitle>();
    }

    /// <summary>The next start after a Google Play login was saved with its icon.</summary>
    public static GameTitle SignedIn()
    {
        Start();
        Login.m_type = Login.LOGIN_GOOGLEPLAY;
        Login.m_id = "g77";
        Login.m_name = "Bo Chen";
        Login.Save();
        Login.SaveIcon(new Texture2D(64, 64));
        return Start(true);
    }

    /// <summary>The analytics singleton that scene 0 makes.</summary>
    public static void Analytics()
    {
        MyGameDataAnalysis._Instance = null;
        Scenes.Obj("MyGameDataAnalysis").AddComponent<MyGameDataAnalysis>();
    }

    public static void Tap(GameTitle title, GameObject target) { Play.TapAt(title.m_camera, target.transform.position); }

    /// <summary>Above the popup box, away from the start label and the option button.</summary>
    public static void TapEmpty(GameTitle title) { Play.TapAt(title.m_camera, new Vector3(0, 8, 0)); }

    /// <summary>Skips the intro and taps start: the login popup opens.</summary>
    public static void OpenLogin(GameTitle title)
    {
        TapEmpty(title);
        Tap(title, title.m_start);
        Assert.True(title.m_logIn.activeSelf);
    }

    public static float Alpha(GameObject go) { return go.GetComponent<Renderer>().sharedMaterial.color.a; }

    /// <summary>A value in the PlayerPrefs file written to the save folder.</summary>
    public static JsonElement Saved(string key, string folder = null)
    {
        using JsonDocument doc = JsonDocument.Parse(File.ReadAllText(Path.Combine(folder ?? Play.Save, "PlayerPrefs.json")));
        return doc.RootElement.GetProperty(key).Clone();
    }
}
