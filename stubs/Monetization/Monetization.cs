// Stand-in for Unity Ads' UnityEngine.Monetization API: a plain stand-in with no network and no
// real ads. After Initialize every placement is ready, and showing an ad reports Finished.
using System;

namespace UnityEngine.Monetization
{
    public enum ShowResult
    {
        Failed,
        Skipped,
        Finished
    }

    public delegate void ShowAdFinishCallback(ShowResult result);

    public static class Monetization
    {
        static Monetization()
        {
            Engine.onReset += Reset;
        }

        public static bool isInitialized { get; private set; }

        public static void Initialize(string gameId, bool testMode)
        {
            Debug.Log("Monetization: Initialize gameId=" + gameId + " testMode=" + testMode);
            isInitialized = true;
        }

        public static bool IsReady(string placementId)
        {
            Debug.Log("Monetization: IsReady " + placementId + " -> " + isInitialized);
            return isInitialized;
        }

        // Null until Initialize, as the SDK has no content before then.
        public static PlacementContent GetPlacementContent(string placementId)
        {
            Debug.Log("Monetization: GetPlacementContent " + placementId + (isInitialized ? "" : " (not initialized)"));
            if (!isInitialized)
            {
                return null;
            }
            return new ShowAdPlacementContent(placementId);
        }

        // Host/test call (also on Engine.Reset): back to the state before Initialize.
        public static void Reset()
        {
            isInitialized = false;
        }
    }

    public class PlacementContent
    {
        public string placementId { get; private set; }

        public PlacementContent(string placementId)
        {
            this.placementId = placementId;
        }
    }

    public class ShowAdPlacementContent : PlacementContent
    {
        public ShowAdPlacementContent(string placementId) : base(placementId)
        {
        }

        public void Show(ShowAdFinishCallback cb = null)
        {
            Debug.Log("Monetization: Show " + placementId + " -> " + ShowResult.Finished);
            if (cb != null)
            {
                cb(ShowResult.Finished);
            }
        }
    }
}
