/*
 * A lazily created singleton that calls onDone only when AdManager reports the rewarded ad of that
 * type as shown.
 */
using System;

public class Ads {
    private static Ads instance;

    public static Ads getInstance()
    {
        if (instance == null)
        {
            instance = new Ads();
        }
        return instance;
    }

    //播放激励视频，播放成功后回调
    public void PlayAds(Action onDone, string type)
    {
        if (AdManager.instance.showRewardedAd(type))
        {
            onDone();
        }
    }
}
