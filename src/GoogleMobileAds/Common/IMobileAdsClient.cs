/*
 * Calls a platform ads client must provide: start up with an app ID, set the sound volume and
 * mute, and choose whether the app pauses in the background on iOS.
 */
namespace GoogleMobileAds.Common
{
    public interface IMobileAdsClient
    {
        void Initialize(string appId);
        void SetApplicationVolume(float volume);
        void SetApplicationMuted(bool muted);
        void SetiOSAppPauseOnBackground(bool pause);
    }
}
