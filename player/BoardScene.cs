namespace PlayerHost
{
    public static partial class Scenes
    {
        static void BuildGame()
        {
            UnityEngine.Debug.Log("[player] scene 4 is not built yet");
        }
    }
}
