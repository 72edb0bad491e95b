namespace PlayerHost
{
    public static partial class Scenes
    {
        static void BuildTitle()
        {
            UnityEngine.Debug.Log("[player] scene 2 is not built yet");
        }
    }
}
