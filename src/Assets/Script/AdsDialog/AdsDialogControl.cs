/*
 * Runs the unlock dialog created by ItemLock. The dialog pops in and offers to play an ad via Yes
 * or to close via No. After Unlock it plays a short animation, marks the item unlocked in
 * PlayerPrefs, and removes the dialog, the lock overlay and the item's ItemLock.
 */
using System;
using DG.Tweening;
using UnityEngine;

public class AdsDialogControl : MonoBehaviour {

	[SerializeField]
	private GameObject panel;
	[HideInInspector]
	public GameObject lockObj,obj;

	[SerializeField]
	private GameObject unlockedImg;
	// Use this for initialization
	void Start ()
	{
		panel.transform.localScale = Vector3.zero;
		panel.transform.DOScale (Vector3.one, 0.6f).SetEase (Ease.OutBounce);
		// Every AdsDialog-tagged object after the first one returned is destroyed, so at most one
		// dialog stays open.
		GameObject[] AdsDialogs = GameObject.FindGameObjectsWithTag ("AdsDialog");
		for (int i = 1;i<AdsDialogs.Length;i++){
			Destroy (AdsDialogs [i]);
		}
	}

	/**
	 * 播放广告
	 */
	public void Yes ()
	{
		//这里播放广告，广告播放完之后解锁
		Ads.getInstance().PlayAds (Unlock, obj.name.Split('_')[0]);
	}

	/**
	 * 关闭弹窗
	 */
	public void No()
	{
		Destroy (gameObject);
	}

	/**
	 * 解锁
	 */
	private void Unlock ()
	{
		Destroy (panel);
		//播放解锁动画
		Sequence sequence = DOTween.Sequence ();
		// Timeline: grow for 0.6 s, hold for 1 s, shrink for 0.3 s, so the callback fires about
		// 1.9 s after Unlock.
		sequence.Append (unlockedImg.transform.DOScale (Vector3.one, 0.6f).SetEase (Ease.OutBounce));
		sequence.AppendInterval (1);
		sequence.Append (unlockedImg.transform.DOScale (Vector3.zero, 0.3f));
        // Saved before the animation so the unlock persists even if the scene changes
        // mid-animation; the key matches ItemLock's name + "_lock".
        PlayerPrefs.SetInt(obj.name + "_lock", 0);
		sequence.AppendCallback (() => {
			Destroy (gameObject);
			Destroy (lockObj);
			// lockObj was destroyed just above, but Unity destroys objects at frame end, so its
			// parent can still be read here.
			Destroy (lockObj.transform.parent.GetComponent<ItemLock>());
		});
	}
}
