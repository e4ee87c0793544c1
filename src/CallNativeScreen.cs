using UnityEngine;

namespace Lambda
{
    /// <summary>
    /// Opens one of the device's own settings screens.
    /// </summary>
    public abstract class CallNativeScreen
    {
        public abstract void OpenGPSSettings();
    }

    /// <summary>
    /// The screens of the running platform. There is no location settings screen to open here,
    /// so the request is only logged.
    /// </summary>
    public class CallNativeScreenByPlatform : CallNativeScreen
    {
        public override void OpenGPSSettings()
        {
            Debug.Log("CallNativeScreen: no location settings screen on this platform");
        }
    }
}
