namespace PlayerHost
{
    public static partial class Scenes
    {
        static void BuildLevel()
        {
            UnityEngine.Debug.Log("[player] scene 3 is not built yet");
        }
    }
}
