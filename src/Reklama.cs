/*
 * Wraps Appodeal ads and receives the rewarded-video callbacks on this component. Interstitials
 * are shown when one is loaded, and rewarded videos are shown, or a toast appears when none is
 * loaded. A finished rewarded video credits virtual currency through the PlayFabLogin on the same
 * GameObject.
 */
using UnityEngine;
using AppodealAds.Unity.Api;
using AppodealAds.Unity.Common;

/// <summary>
/// Кошерный класс
/// </summary>
public class Reklama : MonoBehaviour, IRewardedVideoAdListener
{
    private string appKey = "YOUR_APPODEAL_APP_KEY";

    public bool show_ad_local;
    public bool first_start_wait;
    public float interval;

    private float last_time;
    private bool first;
    private GameObject last_button;
    private bool one_show;

    private PlayFabLogin play_fab_login;

    void Awake()
    {
        // Cached here because onRewardedVideoFinished needs it to pay the reward.
        play_fab_login = GetComponent<PlayFabLogin>();
    }

    /// <summary>
    /// Appodeal is initialized only in scene index 0. Every scene registers the rewarded-video
    /// callbacks, so a video watched in any scene pays.
    /// </summary>
    void Start()
    {
        if (Application.loadedLevel == 0)
        {
            // The combined flags are the same values passed to isLoaded and show below: 1 for
            // interstitials and 128 for rewarded video.
            Appodeal.initialize(appKey, 1 | 128);
        }
        Appodeal.setRewardedVideoCallbacks(this);
    }

    public bool InterstitialIsLoaded()
    {
        return Appodeal.isLoaded(1);
    }

    public void ShowInterstitial()
    {
        // No interstitial ready: nothing is shown and the player isn't told.
        if (!Appodeal.isLoaded(1))
        {
            return;
        }
        Appodeal.show(1);
    }

    public void ShowRewardedVideo()
    {
        // Unlike interstitials, a missing rewarded video is reported to the player through a
        // localized toast.
        if (!Appodeal.isLoaded(128))
        {
            GlobalCommand.ShowMessageToast(Localization.Instance.GetWord("VideoNotLoaded"));
            return;
        }
        Appodeal.show(128);
    }

    public void onInterstitialLoaded()
    {

    }

    public void onInterstitialFailedToLoad()
    {

    }

    public void onInterstitialShown()
    {

    }

    public void onInterstitialClosed()
    {

    }

    public void onInterstitialClicked()
    {

    }

    public void onRewardedVideoLoaded()
    {
        print("Video loaded");
    }

    public void onRewardedVideoFailedToLoad()
    {
        print("Video failed");
    }

    public void onRewardedVideoShown()
    {
        print("Video shown");
    }

    public void onRewardedVideoClosed()
    {
        print("Video closed");
    }

    /// <summary>
    /// Посмотрел видео
    /// </summary>
    public void onRewardedVideoFinished(int amount, string name)
    {
        // The reward is a fixed 500, whatever amount and name the callback passes.
        play_fab_login.AddVirtualCurrency(500);
    }
}
