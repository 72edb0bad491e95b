// Stand-in for the Google Play Games plugin's PlayGamesPlatform: sign-in answers with the account in
// the environment variable GOOGLE_PLAY_USER ("id:name"); unset or empty, sign-in fails.
using System;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
    public class PlayGamesPlatform : ISocialPlatform
    {
        private static PlayGamesPlatform s_instance;

        private readonly PlayGamesLocalUser m_user = new PlayGamesLocalUser();

        public static PlayGamesPlatform Activate()
        {
            if (s_instance == null)
            {
                s_instance = new PlayGamesPlatform();
            }
            Social.Active = s_instance;
            return s_instance;
        }

        public ILocalUser localUser
        {
            get { return m_user; }
        }

        public void SignOut()
        {
            m_user.SignOut();
        }
    }

    internal class PlayGamesLocalUser : ILocalUser
    {
        private bool m_authenticated;
        private string m_id = "";
        private string m_userName = "";
        private Texture2D m_image;

        public string id { get { return m_id; } }
        public string userName { get { return m_userName; } }
        public Texture2D image { get { return m_image; } }
        public bool authenticated { get { return m_authenticated; } }
        public IUserProfile[] friends { get { return new IUserProfile[0]; } }

        public void Authenticate(Action<bool> callback)
        {
            Engine.Later(() =>
            {
                string account = Environment.GetEnvironmentVariable("GOOGLE_PLAY_USER");
                bool success = !string.IsNullOrEmpty(account);
                if (success)
                {
                    int colon = account.IndexOf(':');
                    m_id = colon < 0 ? account : account.Substring(0, colon);
                    m_userName = colon < 0 ? account : account.Substring(colon + 1);
                    m_image = new Texture2D(64, 64);
                    m_authenticated = true;
                }
                if (callback != null)
                {
                    callback(success);
                }
            });
        }

        public void SignOut()
        {
            m_authenticated = false;
            m_id = "";
            m_userName = "";
            m_image = null;
        }
    }
}

namespace GooglePlayGames.BasicApi
{
    // Placeholder: the game only has a using directive for this namespace and uses none of its types.
    internal static class NamespacePlaceholder
    {
    }
}

namespace GooglePlayGames.BasicApi.SavedGame
{
    // Placeholder: the game only has a using directive for this namespace and uses none of its types.
    internal static class NamespacePlaceholder
    {
    }
}
