/*
 * Wraps the Vungle SDK for one rewarded and one interstitial placement. init registers the ids,
 * starts the SDK and subscribes handlers. These handlers keep two readiness flags in step with
 * adPlayableEvent, load the interstitial after startup and again after each play, and call the
 * reward callback when the rewarded placement finishes. The show methods play only when the
 * matching flag is true, so both do nothing until the SDK reports an ad playable.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class VungleAds : MonoBehaviour {

	string VungleID;
	string Vungle_Reward_Id;
	string Vungle_Skip_Id;

	bool isRewardVideoReady = false;
	bool isInterVideoReady = false;

	private VideoCallBack videoCallBack;

	public void init (string vungleId, string rewardId,string skipId)
	{
		// A dictionary collects the placement ids, so equal reward and skip ids, or either one
		// being empty, make Add throw ArgumentException.
		Dictionary<string,bool> pidDic = new Dictionary<string,bool> ();
		pidDic.Add (rewardId, false);
		pidDic.Add (skipId, false);
		pidDic.Add ("", false); // empty placement id is used to initialize banner only. DO NOT FORGET IT.

		VungleID = vungleId;
		Vungle_Reward_Id = rewardId;
		Vungle_Skip_Id = skipId;

		string[] ids = new string[pidDic.Keys.Count];
		pidDic.Keys.CopyTo (ids, 0);
		Vungle.init (vungleId, ids);

		// Handlers are attached after Vungle.init; each further call to init adds another copy of
		// every handler.
		Vungle.onInitializeEvent +=  () => {
			Debug.Log("Vungle SDK initialized:"+Vungle.VersionInfo);
			Vungle.loadAd(Vungle_Skip_Id);
		};
		Vungle.onAdFinishedEvent += (placementID, args) => {
			// Any finish of the rewarded placement triggers the callback; args is not inspected.
			if(placementID.Equals(Vungle_Reward_Id) && videoCallBack!=null){
				videoCallBack.onVideoFinish ();
			}
			else if(placementID.Equals(Vungle_Skip_Id)){
				// Reloads so the next interstitial can become ready.
				Vungle.loadAd(Vungle_Skip_Id);
			}
		};
		Vungle.adPlayableEvent += (placementID, adPlayable) => {
			Debug.Log("placementId:"+placementID+"=>"+adPlayable);
			if(placementID.Equals(Vungle_Reward_Id)){
				isRewardVideoReady = adPlayable;
			}
			else if(placementID.Equals(Vungle_Skip_Id)){
				isInterVideoReady = adPlayable;
			}
		};
	}

	public void setRewardCallback (VideoCallBack callback)
	{
		videoCallBack = callback;
	}

	public bool isInterAdReady ()
	{
		return isInterVideoReady;
	}

	public void showInterAd ()
	{
		if (isInterAdReady()) {
			Vungle.playAd (Vungle_Skip_Id);
		}
	}

	public bool isRewardedVideoReady ()
	{
		return isRewardVideoReady;
	}

	public void showRewardedAd ()
	{
		if (isRewardedVideoReady()) {
			Vungle.playAd (Vungle_Reward_Id);
		}
	}
}
