/*
 * Wraps Unity Monetization for two placements: "video" for interstitials and "rewardedVideo" for
 * rewards. Each show call does nothing unless its placement is ready and returns
 * ShowAdPlacementContent. Only a rewarded ad that ends with ShowResult.Finished calls the callback
 * set by setRewardCallback, and a null callback is skipped.
 */
using UnityEngine;
using UnityEngine.Monetization;

public class UnityAds : MonoBehaviour {
    private VideoCallBack videoCallBack;
    public void init (string id){
        // The false argument turns test mode off.
        Monetization.Initialize (id, false);
    }

    public void showRewardedAd ()
    {
        if (isRewardedVideoReady ()) {
            ShowAdPlacementContent ad = null;
            ad = Monetization.GetPlacementContent ("rewardedVideo") as ShowAdPlacementContent;

            if (ad != null) {
                ad.Show (AdFinished);
            }
        }
    }

    private void AdFinished (ShowResult result)
    {
        // Skipped or failed views give no callback.
        if (result == ShowResult.Finished) {
            if (videoCallBack != null) {
                videoCallBack.onVideoFinish ();
            }
        }
    }

    public void showInterAd ()
    {
        if (isInterAdReady()) {
            ShowAdPlacementContent ad = null;
            ad = Monetization.GetPlacementContent ("video") as ShowAdPlacementContent;

            if (ad != null) {
                // Interstitials are shown with no result handler.
                ad.Show ();
            }
        }
    }

    public bool isInterAdReady ()
    {
        return Monetization.IsReady ("video");
    }


    public bool isRewardedVideoReady ()
    {
        return Monetization.IsReady ("rewardedVideo");
    }

    public void setRewardCallback (VideoCallBack callback)
    {
        videoCallBack = callback;
    }
}
