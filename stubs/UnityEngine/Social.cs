// Stand-in for Unity's Social API (UnityEngine.Social and the UnityEngine.SocialPlatforms interfaces):
// only what the game calls. Until a platform is activated, a default local one refuses every sign-in.
using System;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
    public static class Social
    {
        private static ISocialPlatform s_active = new DefaultPlatform();

        public static ISocialPlatform Active
        {
            get { return s_active; }
            set { s_active = value; }
        }

        public static ILocalUser localUser
        {
            get { return Active.localUser; }
        }
    }
}

namespace UnityEngine.SocialPlatforms
{
    public interface IUserProfile
    {
        string id { get; }
        string userName { get; }
        Texture2D image { get; }
    }

    public interface ILocalUser : IUserProfile
    {
        bool authenticated { get; }
        IUserProfile[] friends { get; }
        void Authenticate(Action<bool> callback);
    }

    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }
    }

    // The platform in use before any other is activated: nobody can sign in.
    internal class DefaultPlatform : ISocialPlatform
    {
        private readonly DefaultUser m_user = new DefaultUser();

        public ILocalUser localUser
        {
            get { return m_user; }
        }
    }

    internal class DefaultUser : ILocalUser
    {
        public string id { get { return ""; } }
        public string userName { get { return ""; } }
        public Texture2D image { get { return null; } }
        public bool authenticated { get { return false; } }
        public IUserProfile[] friends { get { return new IUserProfile[0]; } }

        public void Authenticate(Action<bool> callback)
        {
            if (callback != null)
            {
                Engine.Later(() => callback(false));
            }
        }
    }
}
