/*
 * Loads the Main scene in the background but holds its activation until the Spine loading
 * animation completes, so the switch happens only when both the load and the animation have
 * finished.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Spine.Unity;
using Spine;

public class Loading : MonoBehaviour {
	AsyncOperation asyncOperation;
	// Use this for initialization
	void Start () {
		//异步预加载场景
		asyncOperation = SceneManager.LoadSceneAsync ("Main");
		//取消自动加载
		asyncOperation.allowSceneActivation = false;
		//监听loading动画是否播放完成
		GetComponent<SkeletonAnimation> ().AnimationState.Complete += new Spine.AnimationState.TrackEntryDelegate (LoadingMain);
    }
    /// <summary>
    /// Complete fires on every finished loop; setting the flag again later has no further effect.
    /// </summary>
    void LoadingMain (TrackEntry trackEntry)
    {
        //可以跳转场景
        asyncOperation.allowSceneActivation = true;
    }

}
