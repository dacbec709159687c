using UnityEngine;

/// <summary>
/// Asks the Android activity to go back to immersive (full screen) mode, e.g. after the keyboard.
/// </summary>
public class MobileIntegration : MonoBehaviour
{
    public void setImmersiveMode()
    {
        AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject currentActivity = jc.GetStatic<AndroidJavaObject>("currentActivity");
        currentActivity.Call("setImmersiveMode");
    }
}
