/*
 * Stand-in of the Unity engine's Android player class com.unity3d.player.UnityPlayer, reached
 * through AndroidJavaClass. currentActivity is the activity the player runs in.
 */
namespace com.unity3d.player
{
    public static class UnityPlayer
    {
        public static readonly object currentActivity = new object();
    }
}
