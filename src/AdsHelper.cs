/*
 * Passes game input and UI events to the ad SDK singleton ASCSDKInterface.Instance. init sets up
 * the SDK and installs a video callback. A finished video goes to UM.um.OnComplete and any other
 * status to UM.um.OnFail. The interstitial and video handlers call the SDK only when its ready
 * flag is set. Escape asks the SDK to exit where it supports exiting.
 */
using UnityEngine;
using ASCSDK;

public class AdsHelper : MonoBehaviour
{
    static ASCSDKInterface.VideoHandler bs;
    void Awake()
    {
        DontDestroyOnLoad(gameObject);
    }
    void Update()
    {
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            if (ASCSDKInterface.Instance.IsSupportExit())
            { 
                ASCSDKInterface.Instance.SDKExit();
            }
        }
    }

    public void init()
    {
        ASCSDKInterface.Instance.Init();
        // Plain assignment replaces any earlier callback, so calling init twice leaves a single
        // handler.
        ASCSDKInterface.Instance.OnVideoCallBack = (ASCSDK.CallBackStatus status) =>
        {
            if (status == ASCSDK.CallBackStatus.AdCallBackStatusFinish)
            {
                UM.um.OnComplete();
            }
            else
            {
                UM.um.OnFail();
            }
        };
    }

    public void OnBannerClick(bool isOn)
    {
        if (isOn)
        {
            ASCSDKInterface.Instance.ShowBanner();
        }
        else
        {
            ASCSDKInterface.Instance.HideBanner();
        }
    }

    public void OnIntersClick(string level)
    {
        if (ASCSDKInterface.Instance.GetIntersFlag())
        {
            ASCSDKInterface.Instance.ShowInters(level);
        }
    }

    public void OnVideoClick()
    {
        if (ASCSDKInterface.Instance.GetVideoFlag())
        {
            ASCSDKInterface.Instance.ShowVideo();
        }
    }
}
