using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Spine.Unity;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The ad layer, the remote config, the locks and the store. The ad-config stand-in is shared by
// every test: what a test changes in its documents is put back after it.
public class AdsTests : IDisposable
{
    /// <summary>
    /// Warnings carry a "Warning: " prefix and every other log type is stored bare, so assertions
    /// must match that exact form.
    /// </summary>
    readonly ConcurrentQueue<string> logs = new ConcurrentQueue<string>();
    /// <summary>
    /// These copies are taken before the test body edits anything; xUnit builds one instance per
    /// test, so every test puts back the values it started with.
    /// </summary>
    readonly Dictionary<string, string> config = new Dictionary<string, string>(Host.AdServer.Config);
    readonly Dictionary<string, string> adParams = new Dictionary<string, string>(Host.AdServer.AdParams);

    public AdsTests()
    {
        // Unsubscribing in Dispose stops an earlier test object from collecting later tests' log
        // lines.
        Application.logMessageReceived += Record;
    }

    public void Dispose()
    {
        Application.logMessageReceived -= Record;
        // The dictionaries are refilled in place rather than replaced, so anything holding
        // Host.AdServer keeps seeing the same objects; Clear also drops keys the test added.
        Restore(Server.Config, config);
        Restore(Server.AdParams, adParams);
    }

    void Record(string message, string stackTrace, LogType type)
    {
        // For example, a warning "key:x was not found!" is stored as "Warning: key:x was not
        // found!", which is the form AMissingKeyIsWarnedAboutAndGivesEmptyOrZero looks for.
        logs.Enqueue((type == LogType.Warning ? "Warning: " : "") + message);
    }

    static void Restore(Dictionary<string, string> target, Dictionary<string, string> saved)
    {
        target.Clear();
        foreach (var pair in saved)
        {
            target[pair.Key] = pair.Value;
        }
    }

    /// <summary>
    /// These properties are read again on each access, so they always return the host's current
    /// values.
    /// </summary>
    static AdServer Server => Host.AdServer;
    static string Pkg => Application.identifier;
    static com.unity3d.player.UnityPlayerActivity Activity => com.unity3d.player.UnityPlayer.currentActivity;

    // Whether the button has its ItemLock, and its lock image.
    static (bool, bool) Lock(string name)
    {
        // (true, true) means locked: the button has its ItemLock and a child named "lock". (false,
        // false) means fully unlocked.
        GameObject button = Game.Find(name);
        return (button.GetComponent<ItemLock>() != null, button.transform.Find("lock") != null);
    }

    class Callback : VideoCallBack
    {
        /// <summary>
        /// Counts the finish callbacks so a test can require exactly one.
        /// </summary>
        public int finished;

        public void onVideoFinish()
        {
            finished++;
        }
    }

    // ---- one test a job ----

    [Fact]
    public void LoadingPlaysItsAnimationToTheEndThenOpensMain()
    {
        Host.Start();
        Host.Open("Loading");
        Assert.Equal("loading", Game.Find("Loading").GetComponent<SkeletonAnimation>().AnimationState.GetCurrent(0).Animation.Name);
        // The scene is still Loading at 1.5 s and is Main by 2.5 s, which puts the scene change
        // between those two times.
        Engine.Run(1.5f);
        Assert.Equal("Loading", SceneManager.GetActiveScene().name);
        Engine.Run(1f);
        Assert.Equal("Main", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void MainInitsTheAdsPutsTheBannerAtTheBottomAndAnswersThroughTheActivityAndAdControl()
    {
        // Setting -1 first means the later check for 60 can only pass if startup set the value.
        Application.targetFrameRate = -1;
        Server.Config["param." + Pkg + "1"] = "level=3";
        Host.Start();
        var activity = Activity;
        Assert.Equal(new[] { "initAds", "isAdOpen", "showBanner", "setBannerBottom true" }, activity.calls);
        Assert.True(activity.bannerShown && activity.bannerBottom);
        Assert.Equal(60, Application.targetFrameRate);

        Game.Step("key=Escape", "AdManager.gamePause=1,level3");
        // Cleared after the step, so the isVideoReady check below sees false.
        activity.videoReady = false;

        Assert.True(activity.exitRequested);
        Assert.Contains("gamePause 1 level3", activity.calls);
        Assert.False(AdManager.instance.isVideoReady());
        Assert.True(AdManager.instance.isCommentOpen());
        Assert.Equal("level=3", AdManager.instance.getOnlineParam());
        Game.Step("HideBanner");
        Assert.False(activity.bannerBottom);
    }

    [Fact]
    public void AdControlTakesTheFlagsFromTheConfigAndTheIdsAndRatesFromTheDecodedDocument()
    {
        // A value of "0" reads as false and "1" as true, giving the expected (false, "p", true,
        // true).
        Server.Config[Pkg + "1"] = "0";
        Server.Config["param." + Pkg + "1"] = "p";
        Server.Config["child." + Pkg + "1"] = "1";
        Server.Config["show." + Pkg + "1"] = "1";
        Server.AdParams["param8"] = "0.75";
        Server.AdParams["param9"] = "0.25";
        Host.Start();
        AdControl c = AdControl.instance;
        Assert.Equal((false, "p", true, true), (c.isCommentOpen, c.onlineParam, c.isChildMode, c.isShowMode));
        Assert.Equal((adParams["param7"], adParams["param6"], adParams["rewardid"]), (c.otherBannerId, c.otherInterId, c.otherRewardId));
        // Traced: param9 0.25 becomes the banner rate and param8 0.75 the interstitial rate. The
        // reward rate of 1 comes from the untouched document.
        Assert.Equal((0.25f, 0.75f, 1f), (c.otherBannerRate, c.otherInterRate, c.otherRewardRate));
    }

    [Fact]
    public void ALockedItemOpensOneDialogNoClosesItYesPlaysTheVideoAndUnlocksIt()
    {
        Game.Open("ChangeDress");
        GameObject[] buttons = Game.Named("dressBtn_");
        // The number after "_" picks the buttons; for example "dressBtn_3" gives 3, which is odd,
        // so that button must start locked.
        Assert.All(buttons.Where(b => int.Parse(b.name.Split('_')[1]) % 2 == 1), b =>
        {
            Assert.Equal("watchVideo_0", b.transform.Find("lock").GetComponent<UnityEngine.UI.Image>().sprite.name);
            Assert.Equal(1, PlayerPrefs.GetInt(b.name + "_lock"));
        });

        // Clicking two locked buttons in a row must still leave only one dialog.
        Game.Step("dressBtn_3", "dressBtn_5");
        Assert.Single(Game.Named("AdsDialog"));
        Game.Step("No");
        Assert.Empty(Game.Named("AdsDialog"));

        Game.Step("dressBtn_3", "Yes", "2s");
        Assert.Contains("playVideo dressBtn", Activity.calls);
        Assert.Empty(Game.Named("AdsDialog"));
        Assert.Equal((false, false), Lock("dressBtn_3"));
        // The unlock is checked in the scene and in the saved flag; after that, clicking the item
        // selects dress "3".
        Assert.Equal(0, PlayerPrefs.GetInt("dressBtn_3_lock"));
        Game.Step("dressBtn_3");
        Assert.Equal("3", PlayerPrefs.GetString("dressId"));
    }

    [Fact]
    public void UnityAdsShowsNothingBeforeInitThenTheRewardedVideoWithItsCallbackAndTheInterstitial()
    {
        Host.Start();
        var callback = new Callback();
        AdManager.instance.GetComponent<UnityAds>().setRewardCallback(callback);
        Game.Step("UnityAds.showRewardedAd", "UnityAds.showInterAd");
        // Before init, neither show call may produce a "Show" log line.
        Assert.DoesNotContain(logs, l => l.Contains(": Show "));

        Game.Step("UnityAds.init=1234", "UnityAds.showRewardedAd", "UnityAds.showInterAd");
        Assert.Equal(1, callback.finished);
        Assert.Equal(new[] { "Monetization: Show rewardedVideo -> Finished", "Monetization: Show video -> Finished" },
            logs.Where(l => l.Contains(": Show ")));
    }

    [Fact]
    public void VungleLoadsTheInterstitialOnALaterFrameReloadsItAfterPlayAndPlaysTheRewardWhenPlayable()
    {
        Host.Start();
        VungleAds ads = AdManager.instance.GetComponent<VungleAds>();
        var callback = new Callback();
        ads.setRewardCallback(callback);
        ads.init("app", "reward", "skip");
        // The ad is not ready after one frame but is ready after the second. That matches
        // Vungle.OnFrame, where an event queued while another is being raised waits for the next
        // frame.
        Engine.Frame();
        Assert.False(ads.isInterAdReady());
        Engine.Frame();
        Assert.True(ads.isInterAdReady());

        ads.showInterAd();
        ads.showRewardedAd();
        Engine.Run(3 * Time.deltaTime);
        Assert.True(ads.isInterAdReady());
        // Two "loadAd skip" lines are expected: one from init and one after the interstitial is
        // played.
        Assert.Equal(2, logs.Count(l => l == "Vungle: loadAd skip"));

        // Loaded straight through Vungle; the reward becomes playable one frame later.
        Vungle.loadAd("reward");
        Engine.Frame();
        ads.showRewardedAd();
        Engine.Frame();
        Assert.Equal(1, callback.finished);
        // A playAd call that is ignored logs a warning; its "Warning: " prefix keeps it out of
        // this StartsWith filter.
        Assert.Equal(new[] { "Vungle: playAd skip", "Vungle: playAd reward" }, logs.Where(l => l.StartsWith("Vungle: playAd")));
    }

    [Fact]
    public void APurchaseReachesTheStoreWhichAnswersUnpaid()
    {
        Host.Start();
        Game.Step("IapManager.purchase=vip");
        Assert.Contains("iap result:vip#1", logs);
    }

    [Fact]
    public void TheSafeAreaIsTheWholeScreenAndAButtonHandlerPlaysClick()
    {
        int width = Screen.width;
        Screen.width = 1080;
        try
        {
            Assert.Equal(new Rect(0, 0, 1080, Screen.height), MySDK.GetSafeArea());
        }
        finally
        {
            // Restored in finally so a failed assert cannot leave a changed width for later tests.
            Screen.width = width;
        }
        Game.Open("ChangeDress");
        Game.Step("dressBtn_4");
        // Only clip names are compared, and exactly one "click" must have played.
        Assert.Equal(new[] { "click" }, AudioManager.instance.GetComponent<AudioSource>().played.Select(clip => clip.name));
    }

    // ---- the rules ----

    [Theory]
    [InlineData("ca-app-pub-3940256099942544/6300978111", "0.25")]
    [InlineData("a~ z{}!", "1")] // codes of two and of three digits once 27 is added
    [InlineData("", "")]
    public void TheAdParameterDocumentIsDecodedCharacterByCharacter(string id, string rate)
    {
        Server.AdParams["param7"] = id;
        Server.AdParams["param9"] = rate;
        Host.Start();
        Assert.Equal(id, AdControl.instance.otherBannerId);
        // An empty rate is expected to read as 0, and other rates are parsed with the invariant
        // culture.
        Assert.Equal(rate == "" ? 0 : float.Parse(rate, CultureInfo.InvariantCulture), AdControl.instance.otherBannerRate);
    }

    [Theory]
    [InlineData("config", "{pkg}1", "isCommentOpen", "False")]
    [InlineData("config", "param.{pkg}1", "onlineParam", "")]
    [InlineData("config", "{pkg}", "otherRewardId", "")] // no address of the ad-parameter document: it is not read
    [InlineData("params", "param7", "otherBannerId", "")]
    [InlineData("params", "rewardrate", "otherRewardRate", "0")]
    public void AMissingKeyIsWarnedAboutAndGivesEmptyOrZero(string document, string key, string field, string expected)
    {
        key = key.Replace("{pkg}", Pkg);
        // Remove must return true, so every row really deletes a key that exists.
        Assert.True((document == "config" ? Server.Config : Server.AdParams).Remove(key));
        Host.Start();
        Assert.Contains("Warning: key:" + key + " was not found!", logs);
        // The field is read by reflection and formatted with the invariant culture; for example,
        // false becomes "False" and 0f becomes "0".
        Assert.Equal(expected, Convert.ToString(typeof(AdControl).GetField(field).GetValue(AdControl.instance), CultureInfo.InvariantCulture));
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void AnUnreachableServerIsLoggedAndChangesNothing(bool configDown)
    {
        // Port 0 lets the system choose a free port. Stopping the listener leaves that port
        // closed, so any request to it fails to connect.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        string closed = "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        if (!configDown)
        {
            // Only the ad-parameter document's address points at the closed port.
            Server.Config[Pkg] = closed + Server.AdParamsPath;
        }
        Host.Start();
        if (configDown)
        {
            // Main again, its new AdControl pointed at the closed port before its Awake.
            Scenes.adConfigUrl = closed + Server.ConfigPath;
            Host.Open("Main");
        }
        AdControl c = AdControl.instance;
        Assert.Contains("Cannot connect to destination host", logs);
        // If only the ad parameters are down, isCommentOpen still comes from the config; the ids
        // and the rate stay empty or 0 in both rows.
        Assert.Equal((!configDown, "", "", 0f), (c.isCommentOpen, c.otherBannerId, c.otherRewardId, c.otherInterRate));
    }

    [Fact]
    public void ALockIsKeptAcrossVisitsUntilItsVideoIsWatched()
    {
        Game.Open("ChangeDress");
        Game.Step("ChangeBag", "ChangeDress");
        // The lock survives leaving the screen and coming back.
        Assert.Equal((true, true), Lock("dressBtn_3"));
        Assert.Equal(1, PlayerPrefs.GetInt("dressBtn_3_lock"));

        // Watching the video for dressBtn_3 unlocks only that item; dressBtn_5 stays locked.
        Game.Step("dressBtn_3", "Yes", "2s", "ChangeBag", "ChangeDress");
        Assert.Equal((false, false), Lock("dressBtn_3"));
        Assert.Equal((true, true), Lock("dressBtn_5"));
    }

    [Fact]
    public void WithAdsOffMainHidesTheBannerAndNoItemIsLockedThoughItsLockWasSaved()
    {
        Game.Open("ChangeDress");
        var activity = Activity;
        activity.adOpen = false;
        // Clearing the calls means the next assertion sees only calls made while reopening Main.
        activity.calls.Clear();

        // Back to Main: the kept AdManager inits once, and MainScript asks isAdOpen again.
        Host.Open("Main");
        Assert.Equal(new[] { "isAdOpen", "hideBanner", "setBannerBottom true" }, activity.calls);
        Assert.False(activity.bannerShown);

        Host.Open("ChangeDress");
        Assert.All(Game.Named("dressBtn_"), b => Assert.Equal((false, false), Lock(b.name)));
        // No lock is shown, yet the saved flag is still 1.
        Assert.Equal(1, PlayerPrefs.GetInt("dressBtn_3_lock"));
    }

    [Theory]
    [InlineData("reward", false, true, 1)]
    [InlineData("skip", true, false, 0)]
    [InlineData("", true, true, 0)]
    public void VunglePlayableEventsMoveOnlyTheirPlacementsReadiness(string placement, bool rewardReady, bool interReady, int finished)
    {
        Host.Start();
        VungleAds ads = AdManager.instance.GetComponent<VungleAds>();
        var callback = new Callback();
        ads.setRewardCallback(callback);
        ads.init("app", "reward", "skip");
        // Two frames let the initialize event and the first load events arrive, as in the earlier
        // Vungle test.
        Engine.Run(2 * Time.deltaTime);
        Vungle.loadAd("reward");
        Vungle.loadAd("");
        Engine.Frame();
        Assert.True(ads.isRewardedVideoReady() && ads.isInterAdReady());

        Vungle.playAd(placement);
        Engine.Frame();
        // Per row: "reward" makes only the reward ad unready and fires the callback once; "skip"
        // makes only the interstitial unready; "" changes nothing.
        Assert.Equal((rewardReady, interReady, finished), (ads.isRewardedVideoReady(), ads.isInterAdReady(), callback.finished));
    }
}
