// Stand-in for the Facebook SDK's delegate, result and HttpMethod types: only the members the game reads.
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void InitDelegate();

    public delegate void HideUnityDelegate(bool isUnityShown);

    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public enum HttpMethod
    {
        GET
    }

    public interface IResult
    {
        string RawResult { get; }
        string Error { get; }
        bool Cancelled { get; }
    }

    public interface ILoginResult : IResult
    {
    }

    public interface IGraphResult : IResult
    {
        Texture2D Texture { get; }
    }

    // The one result class behind every answer the stand-in FB gives.
    internal class Result : ILoginResult, IGraphResult
    {
        public Result(string rawResult, string error, bool cancelled, Texture2D texture)
        {
            RawResult = rawResult;
            Error = error;
            Cancelled = cancelled;
            Texture = texture;
        }

        public string RawResult { get; private set; }
        public string Error { get; private set; }
        public bool Cancelled { get; private set; }
        public Texture2D Texture { get; private set; }
    }
}
