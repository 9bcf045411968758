// Stand-in for the ASCSDK ad SDK: not the real SDK, and no ad network. Each call prints one line
// saying what it would show; a shown video reports that it finished.
using System;

namespace ASCSDK
{
    public enum CallBackStatus { AdCallBackStatusFinish, AdCallBackStatusSkip, AdCallBackStatusError }

    public class ASCSDKInterface
    {
        public delegate void VideoHandler(CallBackStatus status);
        public static ASCSDKInterface Instance { get; } = new ASCSDKInterface();
        public VideoHandler OnVideoCallBack;
        bool ready;

        /// <summary>Interstitials and videos are ready once the SDK is initialised.</summary>
        public void Init() { ready = true; Console.WriteLine("[ads] initialised"); }
        public bool IsSupportExit() => true;
        public void SDKExit() { Console.WriteLine("[ads] exit"); Environment.Exit(0); }
        public void ShowBanner() => Console.WriteLine("[ads] would show a banner");
        public void HideBanner() => Console.WriteLine("[ads] would hide the banner");
        public bool GetIntersFlag() => ready;
        public void ShowInters(string level) => Console.WriteLine("[ads] would show an interstitial for level " + level);
        public bool GetVideoFlag() => ready;

        public void ShowVideo()
        {
            Console.WriteLine("[ads] would show a rewarded video");
            OnVideoCallBack?.Invoke(CallBackStatus.AdCallBackStatusFinish);
        }
    }
}
