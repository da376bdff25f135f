// Stand-in for the Vungle SDK's Unity API (global class Vungle): a plain stand-in with no real ads.
// As the SDK calls back from native code, every event is raised on a later frame: each call queues
// its event and the next Engine.onFrame raises it.
using System;
using System.Collections.Generic;
using UnityEngine;

public class AdFinishedEventArgs : EventArgs
{
    public bool WasCallToActionClicked { get; set; }
    public bool IsCompletedView { get; set; }
    public double TimeWatched { get; set; }
}

public static class Vungle
{
    public static event Action onInitializeEvent;
    public static event Action<string, bool> adPlayableEvent;
    public static event Action<string, AdFinishedEventArgs> onAdFinishedEvent;

    private static readonly List<Action> pending = new List<Action>();
    private static readonly HashSet<string> placements = new HashSet<string>();
    private static readonly HashSet<string> playable = new HashSet<string>();
    private static bool initStarted;
    private static bool initialized;
    private static bool hooked;

    static Vungle()
    {
        Engine.onReset += Reset;
    }

    public static string VersionInfo
    {
        get { return "stand-in 6.3.0"; }
    }

    public static void init(string appId, string[] placementIds)
    {
        Debug.Log("Vungle: init appId=" + appId + " placements=[" + string.Join(",", placementIds ?? new string[0]) + "]");
        if (initStarted)
        {
            return;
        }
        initStarted = true;
        if (placementIds != null)
        {
            placements.UnionWith(placementIds);
        }
        Later(() =>
        {
            initialized = true;
            if (onInitializeEvent != null)
            {
                onInitializeEvent();
            }
        });
    }

    public static void loadAd(string placementId)
    {
        Debug.Log("Vungle: loadAd " + placementId);
        if (!initialized || !placements.Contains(placementId))
        {
            Debug.LogWarning("Vungle: loadAd " + placementId + " ignored (" + (initialized ? "unknown placement" : "not initialized") + ")");
            return;
        }
        Later(() =>
        {
            playable.Add(placementId);
            if (adPlayableEvent != null)
            {
                adPlayableEvent(placementId, true);
            }
        });
    }

    public static void playAd(string placementId)
    {
        Debug.Log("Vungle: playAd " + placementId);
        if (!playable.Remove(placementId))
        {
            Debug.LogWarning("Vungle: playAd " + placementId + " ignored (no ad loaded)");
            return;
        }
        Later(() =>
        {
            if (adPlayableEvent != null)
            {
                adPlayableEvent(placementId, false);
            }
            AdFinishedEventArgs args = new AdFinishedEventArgs();
            args.IsCompletedView = true;
            args.TimeWatched = 30;
            if (onAdFinishedEvent != null)
            {
                onAdFinishedEvent(placementId, args);
            }
        });
    }

    // Host/test call (also on Engine.Reset): forget the SDK's state, its queued events and its subscribers.
    public static void Reset()
    {
        pending.Clear();
        placements.Clear();
        playable.Clear();
        initStarted = false;
        initialized = false;
        onInitializeEvent = null;
        adPlayableEvent = null;
        onAdFinishedEvent = null;
    }

    private static void Later(Action raise)
    {
        pending.Add(raise);
        if (!hooked)
        {
            hooked = true;
            Engine.onFrame += OnFrame;
        }
    }

    // Raises what was queued before this frame; what these raise queues waits for the next frame.
    private static void OnFrame()
    {
        if (pending.Count == 0)
        {
            return;
        }
        Action[] due = pending.ToArray();
        pending.Clear();
        foreach (Action raise in due)
        {
            raise();
        }
    }
}
