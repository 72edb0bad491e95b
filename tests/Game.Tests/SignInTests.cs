/*
 * Checks signing in from the title with Facebook and Google Play, the following start and logging
 * out. The user is given through FACEBOOK_USER or GOOGLE_PLAY_USER as id:name, and each test
 * clears its variable in a finally block so a later test sees no user and the sign-in is refused.
 * The Facebook test runs the player as a separate process from a tap script and reads its printed
 * output, while the others drive the title in-process through the Title helpers and read the saved
 * preferences.
 */
using System;
using System.IO;
using GooglePlayGames;
using PlayerHost;
using UnityEngine;
using Xunit;

/// <summary>Signing in with Facebook and Google Play from the title, the next start, and logging out.</summary>
public class SignInTests : PlayTest
{
    [Fact]
    public void FacebookSignInIsSavedWithItsIconAndKeepsProgressUnderItsKey()
    {
        // A run of its own: the title asks FB.Init once per run. Screen points through the title camera: empty
        // (0, 8) at 540 1710, start (0, -6) at 540 398, Facebook (0, 0) at 540 960; level 1 of level select (camera at y 6) at 540 398.
        string save = Play.NewSave();
        // The id and name reappear as LOGIN-ID, LOGIN-NAME and the FB-4242- key prefix.
        Environment.SetEnvironmentVariable("FACEBOOK_USER", "4242:Ann Lee");
        string output;
        try
        {
            // The script waits, taps the empty area, start and the Facebook button, shows the
            // scene after each of the next four frames and after 300 more, then taps level 1.
            output = Play.RunPlayer("frames 200\ntap 540 1710\ntap 540 398\ntap 540 960\n"
                + "frames 1\nshow\nframes 1\nshow\nframes 1\nshow\nframes 1\nshow\nframes 300\nshow\nframes 20\ntap 540 398\n", save);
        }
        finally
        {
            // Cleared even when the run throws, since the refused sign-in test needs Facebook to
            // refuse.
            Environment.SetEnvironmentVariable("FACEBOOK_USER", null);
        }
        Assert.Contains("CLICK LOGIN BUTTON 2", output);
        Assert.Contains("/logging ", output);
        Assert.Contains("text=\"LOGIN\"", output);
        Assert.Contains("text=\"DOWNLOAD\"", output);
        Assert.Contains("text=\"DOWNLOAD PICTURE\"", output);
        Assert.Contains("text=\"{\"data\":[]", output); // the /me/friends answer, after which the title exits
        // The account name joins FB, the id and the name with hyphens.
        Assert.Contains("SetAccountName(FB-4242-Ann Lee)", output);
        Assert.Contains("scene 3 ", output);
        Assert.Contains("sprite= ", Array.Find(output.Split('\n'), l => l.Contains("/PlayerIcon ")));

        Assert.Equal(2, Title.Saved("LOGIN-TYPE", save).GetInt32());
        Assert.Equal("4242", Title.Saved("LOGIN-ID", save).GetString());
        Assert.Equal("Ann Lee", Title.Saved("LOGIN-NAME", save).GetString());
        // Starting level 1 spent one of ten hearts, saved under the account's key prefix.
        Assert.Equal(9, Title.Saved("FB-4242-PLAYER-HEART", save).GetInt32());
        // LoadImage resizes the 1 by 1 texture to the PNG's size, so its width is the saved
        // icon's.
        Texture2D icon = new Texture2D(1, 1);
        Assert.True(icon.LoadImage(File.ReadAllBytes(Path.Combine(save, "PlayerIcon.png"))));
        Assert.Equal(64, icon.width);
    }

    [Fact]
    public void GooglePlaySignInIsSavedWithItsIconAndKeepsProgressUnderItsKey()
    {
        Environment.SetEnvironmentVariable("GOOGLE_PLAY_USER", "g77:Bo Chen");
        try
        {
            GameTitle title = Title.Start();
            Title.OpenLogin(title);
            // Login child 2 is Google Play, saved as login type 3; child 1 is Facebook.
            Title.Tap(title, title.m_logIn.transform.GetChild(2).gameObject);
            Assert.True(Play.Until(() => Play.Scene == 3, 150));
            Assert.Equal(3, Title.Saved("LOGIN-TYPE").GetInt32());
            Assert.Equal("g77", Title.Saved("LOGIN-ID").GetString());
            Assert.True(new Texture2D(1, 1).LoadImage(File.ReadAllBytes(Path.Combine(Play.Save, "PlayerIcon.png"))));

            GameLevel level = Play.Find<GameLevel>();
            Scenes.Frames(50);
            Assert.NotNull(Login.m_icon);
            Assert.Same(Login.m_icon, level.m_playerIcon.GetComponent<SpriteRenderer>().sprite);
            // Level 1 (the first child the level select adds) with a new run's hearts: starting it saves progress.
            ValvanixPlayer.m_Heart = 10;
            Play.TapAt(level.m_cameraGame, level.transform.GetChild(0).position);
            Assert.Equal(9, Title.Saved("GP-g77-PLAYER-HEART").GetInt32());
        }
        finally
        {
            Environment.SetEnvironmentVariable("GOOGLE_PLAY_USER", null);
        }
    }

    [Fact]
    public void ARefusedSignInShowsTheLogFailPopupUntilBack()
    {
        GameTitle title = Title.Start();
        Title.OpenLogin(title);
        // With GOOGLE_PLAY_USER unset the sign-in fails within 5 frames, and by then the logging
        // popup is hidden.
        Title.Tap(title, title.m_logIn.transform.GetChild(2).gameObject);
        Assert.True(Play.Until(() => title.m_logFail.activeSelf, 5));
        Assert.False(title.m_logging.activeSelf);

        // Child 0 of the fail popup returns to the title, scene 2, with no one signed in.
        Title.Tap(title, title.m_logFail.transform.GetChild(0).gameObject);
        Assert.False(title.m_logFail.activeSelf);
        Assert.False(Login.IsAlreadyLogin());
        Assert.Equal(2, Play.Scene);

        // Facebook refused (FACEBOOK_USER unset), twice in one run: the second attempt asks for the login again.
        for (int attempt = 0; attempt < 2; attempt++)
        {
            Title.Tap(title, title.m_start);
            Title.Tap(title, title.m_logIn.transform.GetChild(1).gameObject);
            Assert.True(Play.Until(() => title.m_logFail.activeSelf, 5));
            Title.Tap(title, title.m_logFail.transform.GetChild(0).gameObject);
        }
    }

    [Fact]
    public void TheNextStartShowsTheAccountCardAndStartGoesStraightOn()
    {
        // The card shows the saved account's name, GOOGLE PLAY as its source and the same icon
        // sprite Login holds.
        GameTitle title = Title.SignedIn();
        Assert.True(title.m_option.activeSelf);
        Assert.Equal("Bo Chen", title.m_cardText.text);
        Assert.Equal("GOOGLE PLAY", title.m_cardFrom.text);
        Assert.NotNull(title.m_cardIcon.GetComponent<SpriteRenderer>().sprite);
        Assert.Same(Login.m_icon, title.m_cardIcon.GetComponent<SpriteRenderer>().sprite);

        // Once the empty area is tapped, start goes to the level select without opening the login
        // popup.
        Title.TapEmpty(title);
        Title.Tap(title, title.m_start);
        Assert.False(title.m_logIn.activeSelf);
        Assert.True(Play.Until(() => Play.Scene == 3, 120));
    }

    [Fact]
    public void LogoutSignsOutSavesAndHidesTheCard()
    {
        Environment.SetEnvironmentVariable("GOOGLE_PLAY_USER", "g77:Bo Chen");
        try
        {
            GameTitle title = Title.SignedIn();
            Title.Analytics();
            // The provider's session is still open from the last run.
            PlayGamesPlatform.Activate().localUser.Authenticate(ok => { });
            Title.TapEmpty(title);
            Assert.True(Social.localUser.authenticated);

            Title.Tap(title, title.m_option);
            Assert.True(title.m_logOut.activeSelf);
            // Child 1 of the logout popup cancels: the popup closes and the card stays.
            Title.Tap(title, title.m_logOut.transform.GetChild(1).gameObject);
            Assert.False(title.m_logOut.activeSelf);
            Assert.True(title.m_option.activeSelf);

            Title.Tap(title, title.m_option);
            // Child 0 confirms: the card goes, the provider signs out, login type 0 is saved and
            // the account name becomes GUEST.
            Title.Tap(title, title.m_logOut.transform.GetChild(0).gameObject);
            Assert.False(title.m_logOut.activeSelf);
            Assert.False(title.m_option.activeSelf);
            Assert.False(Social.localUser.authenticated);
            Assert.Equal(0, Title.Saved("LOGIN-TYPE").GetInt32());
            Assert.True(Play.Logged("SetAccountName(GUEST)"));
        }
        finally
        {
            Environment.SetEnvironmentVariable("GOOGLE_PLAY_USER", null);
        }
    }
}
