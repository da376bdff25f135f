/*
 * Forwards ad requests from game scripts to the current Android activity by calling Java methods
 * on it by name. Awake keeps one persistent instance across scenes and caches the activity, and
 * each Android wrapper below then issues one activity.Call, so none of them can run before Awake.
 * The public facade methods route to these wrappers, except a few that read AdControl's downloaded
 * settings or only log and return true.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

public class AdManager : MonoBehaviour
{
    AdmobAds admobScript = null;
    UnityAds unityAdsScript = null;
    VungleAds vungleScript = null;

    AndroidJavaObject activity;

    const int COUNT_2 = 1;
    int COUNT_1 = 0;
    int pause_count;
    int pass_count;
    int fail_count;

    public static AdManager instance;
    public bool hasInited = false;
    public bool isChildMode = false;
    private bool isChina = false;

    void Awake()
    {

        // The first AdManager becomes the singleton and survives scene loads; any later copy
        // destroys its whole GameObject, so scripts must go through instance.
        if (instance == null)
        {
            instance = this;
            //如果是安卓
            using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {
                // currentActivity is the Unity player's Android Activity; every Java call in this
                // class targets this object.
                activity = jc.GetStatic<AndroidJavaObject>("currentActivity");
            }
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            Destroy(gameObject);
        } 
    }

    public void init()
    {
        // The flag is set before the coroutine starts, so repeated calls never initialise twice.
        if (hasInited)
            return;
        hasInited = true;
        StartCoroutine("initAds");
    }

    IEnumerator initAds()
    {
        initAdsAndroid();
        // Yielding once makes this a coroutine; the Java init call itself runs synchronously as
        // soon as StartCoroutine is called.
        yield return null;
    }

    //Android API调用
    public void initAdsAndroid()
    {
        activity.Call("initAds");
    }
    public void showBannerAndroid()
    {
        activity.Call("showBanner");
    }
    public void hideBannerAndroid()
    {
        activity.Call("hideBanner");
    }

    public void escAndroid()
    {
        activity.Call("esc");
    }

    public void setBannerBottomAndroid(bool value)
    {
        activity.Call("setBannerBottom", value);
    }

    public void gamePauseAndroid(int state, string level)
    {
        activity.Call("gamePause", state,level);
    }
    public bool isVideoReadyAndroid()
    {
        return activity.Call<bool>("isVideoReady");
    }
    public void playVideoAndroid(string type)
    {
        activity.Call("playVideo",type);
    }

    public bool isAdOpenAndroid()
    {
        return activity.Call<bool>("isAdOpen");
    }

    //Android 参数接收
    public void uEvent(string str)
    {
    }
    //积分墙接收参数使用
    public void uEvent(string str1, string str2)
    {
        Debug.Log(str1 + "###" + str2);
    }
    public bool isCommentOpen()
    {
        // Reads AdControl's downloaded flag, so the result stays false until that request has
        // finished, and it throws NullReferenceException if no AdControl exists.
        return AdControl.instance.isCommentOpen;
    }
    public string getOnlineParam()
    {
        return AdControl.instance.onlineParam;
    }

    public void gamePause(int state, string level)
    {
        gamePauseAndroid(state, level);
    }
    
    /// <summary>
    /// Shows nothing itself: it only logs and reports success.
    /// </summary>
    public bool showFullAd()
    {
        Debug.Log ("showFullAd");
        return true;
    }

    public void Rate()
    {
    }

    public void setVideoCallBack(VideoCallBack callBack)
    {
    }

    /// <summary>
    /// Returns true without checking readiness; isVideoReady reports the actual state.
    /// </summary>
    public bool showRewardedAd (string type)
    {
        playVideoAndroid(type);
        return true;
    }

    public bool isVideoReady()
    {
        return isVideoReadyAndroid();
    }


    public void setBannerVisibility(bool value)
    {
        if (value)
        {
            showBannerAndroid();
        }
        else
        {
            hideBannerAndroid();
        }
    }

    /// <summary>
    /// Top placement is expressed as setBannerBottom(false).
    /// </summary>
    public void setBannerTop()
    {
        setBannerBottomAndroid(false);
    }

    public void setBannerBottom()
    {
        setBannerBottomAndroid(true);
    }

    public bool isAdOpen()
    {
        return isAdOpenAndroid();
    }

    public void exit()
    {
        escAndroid();
    }
}
