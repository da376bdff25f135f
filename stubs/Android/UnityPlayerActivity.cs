// Stand-in for the game's Android activity behind com.unity3d.player.UnityPlayer.currentActivity:
// a plain stand-in with no device. It answers the calls AdManager makes through AndroidJavaObject,
// keeps the banner's state and records each call; ads are on and a video is ready unless the host
// or a test sets adOpen / videoReady to false.
using System.Collections.Generic;
using UnityEngine;

namespace com.unity3d.player
{
    public class UnityPlayer
    {
        public static UnityPlayerActivity currentActivity = new UnityPlayerActivity();

        // Engine.Reset (a fresh start for a test) gives a fresh activity.
        static UnityPlayer()
        {
            Engine.onReset += () => currentActivity = new UnityPlayerActivity();
        }
    }

    public class UnityPlayerActivity
    {
        public bool adOpen = true;
        public bool videoReady = true;

        // Each call made, e.g. "playVideo dressBtn", "setBannerBottom true", "gamePause 1 level3".
        public readonly List<string> calls = new List<string>();

        public bool bannerShown { get; private set; }
        public bool bannerBottom { get; private set; }
        public bool exitRequested { get; private set; }

        public void initAds()
        {
            Record("initAds");
        }

        public void showBanner()
        {
            Record("showBanner");
            bannerShown = adOpen;
            if (!adOpen)
            {
                Debug.Log("Android: banner not shown, ads are off");
            }
        }

        public void hideBanner()
        {
            Record("hideBanner");
            bannerShown = false;
        }

        public void setBannerBottom(bool bottom)
        {
            Record("setBannerBottom " + (bottom ? "true" : "false"));
            bannerBottom = bottom;
        }

        public void esc()
        {
            Record("esc");
            exitRequested = true;
        }

        public void gamePause(int state, string level)
        {
            Record("gamePause " + state + " " + level);
        }

        public void playVideo(string type)
        {
            Record("playVideo " + type);
            if (adOpen && videoReady)
            {
                Debug.Log("Android: video played for " + type);
            }
            else
            {
                Debug.Log("Android: no video played for " + type + (adOpen ? ", none ready" : ", ads are off"));
            }
        }

        public bool isVideoReady()
        {
            Record("isVideoReady", " -> " + videoReady);
            return videoReady;
        }

        public bool isAdOpen()
        {
            Record("isAdOpen", " -> " + adOpen);
            return adOpen;
        }

        private void Record(string call, string answer = "")
        {
            calls.Add(call);
            Debug.Log("Android: " + call + answer);
        }
    }
}
