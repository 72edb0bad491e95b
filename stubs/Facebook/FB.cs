// Stand-in for the Facebook SDK's FB class: init always succeeds, login answers with the account in the
// environment variable FACEBOOK_USER ("id:name") or comes back cancelled, and the Graph API answers
// "/me", "/me/picture" and "/me/friends" for that account. Callbacks run at the start of the next frame.
using System;
using System.Collections.Generic;
using System.Text.Encodings.Web;
using System.Text.Json;
using UnityEngine;

namespace Facebook.Unity
{
    public static class FB
    {
        // Non-ASCII names stay readable in RawResult (the game shows it in a debug text).
        private static readonly JsonSerializerOptions s_jsonOptions = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

        private static string s_userId;
        private static string s_userName;

        public static bool IsInitialized { get; private set; }

        /// <summary>
        /// onHideUnity and authResponse are ignored here, unlike the SDK, which calls onHideUnity
        /// when its dialogs hide or show the game.
        /// </summary>
        public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity, string authResponse)
        {
            Engine.Later(() =>
            {
                IsInitialized = true;
                if (onInitComplete != null)
                {
                    onInitComplete();
                }
            });
        }

        public static void LogOut()
        {
            s_userId = null;
            s_userName = null;
        }

        public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
        {
            Engine.Later(() =>
            {
                Result result;
                string account = Environment.GetEnvironmentVariable("FACEBOOK_USER");
                if (string.IsNullOrEmpty(account))
                {
                    result = new Result("{\"cancelled\":true}", null, true, null);
                }
                else
                {
                    int colon = account.IndexOf(':');
                    s_userId = colon < 0 ? account : account.Substring(0, colon);
                    s_userName = colon < 0 ? account : account.Substring(colon + 1);
                    // Every requested permission is reported as granted and the token lasts one
                    // hour, whereas the SDK reports what the user actually granted.
                    string raw = "{\"user_id\":" + Quote(s_userId)
                        + ",\"access_token\":" + Quote("stand-in-token-" + s_userId)
                        + ",\"granted_permissions\":" + JsonSerializer.Serialize(new List<string>(permissions ?? new string[0]), s_jsonOptions)
                        + ",\"expiration_timestamp\":" + (DateTimeOffset.UtcNow.ToUnixTimeSeconds() + 3600)
                        + "}";
                    result = new Result(raw, null, false, null);
                }
                if (callback != null)
                {
                    callback(result);
                }
            });
        }

        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback)
        {
            Engine.Later(() =>
            {
                Result result;
                if (string.IsNullOrEmpty(s_userId))
                {
                    result = Failure("not logged in");
                }
                else if (query == "/me")
                {
                    result = new Result("{\"id\":" + Quote(s_userId) + ",\"name\":" + Quote(s_userName) + "}", null, false, null);
                }
                else if (query == "/me/picture")
                {
                    // The picture is a blank 64 by 64 texture, not the account's profile image.
                    result = new Result("{\"width\":64,\"height\":64}", null, false, new Texture2D(64, 64));
                }
                else if (query == "/me/friends")
                {
                    result = new Result("{\"data\":[],\"summary\":{\"total_count\":0}}", null, false, null);
                }
                else
                {
                    result = Failure("unsupported query " + query);
                }
                if (callback != null)
                {
                    callback(result);
                }
            });
        }

        private static Result Failure(string error)
        {
            return new Result("{\"error\":{\"message\":" + Quote(error) + "}}", error, false, null);
        }

        private static string Quote(string text)
        {
            return JsonSerializer.Serialize(text, s_jsonOptions);
        }
    }
}
