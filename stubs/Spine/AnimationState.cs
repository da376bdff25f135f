// Stand-in for the Spine runtime (spine-csharp): which animation plays on each track and for how
// long, written for this game's scripts. No mixing, no timelines, no rendering: only the track
// times and the Complete events.
using System;
using System.Collections.Generic;

namespace Spine
{
    public class AnimationState
    {
        public delegate void TrackEntryDelegate(TrackEntry trackEntry);

        /// <summary>Raised for any entry of this state, after the entry's own Complete.</summary>
        public event TrackEntryDelegate Complete;

        private readonly SkeletonData skeletonData;
        private readonly List<TrackEntry> tracks = new List<TrackEntry>();

        public AnimationState(SkeletonData skeletonData)
        {
            this.skeletonData = skeletonData ?? throw new ArgumentNullException("skeletonData");
        }

        /// <summary>Plays the named animation on the track from its start; throws when the data has no such animation.</summary>
        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            Animation animation = skeletonData.FindAnimation(animationName);
            if (animation == null)
            {
                throw new ArgumentException("Animation not found: " + animationName, "animationName");
            }
            while (tracks.Count <= trackIndex)
            {
                tracks.Add(null);
            }
            TrackEntry entry = new TrackEntry(animation, loop);
            tracks[trackIndex] = entry;
            return entry;
        }

        /// <summary>The entry playing on the track, or null.</summary>
        public TrackEntry GetCurrent(int trackIndex) => trackIndex < tracks.Count ? tracks[trackIndex] : null;

        /// <summary>
        /// Advances every track by delta seconds. An entry completes when its time passes its
        /// animation's duration: once when not looping, at each loop (at most once an update) when
        /// looping. Complete is raised once all tracks are advanced, so handlers may set animations.
        /// </summary>
        public void Update(float delta)
        {
            List<TrackEntry> completed = new List<TrackEntry>();
            foreach (TrackEntry entry in tracks)
            {
                if (entry != null && entry.Advance(delta))
                {
                    completed.Add(entry);
                }
            }
            foreach (TrackEntry entry in completed)
            {
                entry.OnComplete();
                Complete?.Invoke(entry);
            }
        }
    }

    public class TrackEntry
    {
        internal Animation animation;
        internal bool loop;
        internal float trackTime;
        private int completions;

        /// <summary>Raised when this entry completes its animation (each loop when looping).</summary>
        public event AnimationState.TrackEntryDelegate Complete;

        internal TrackEntry(Animation animation, bool loop)
        {
            this.animation = animation;
            this.loop = loop;
        }

        public Animation Animation => animation;
        public bool Loop => loop;
        /// <summary>Seconds since the entry started.</summary>
        public float TrackTime => trackTime;

        /// <summary>Adds delta to the track time; true when the entry completed (again) in doing so.</summary>
        internal bool Advance(float delta)
        {
            trackTime += delta;
            float duration = animation.duration;
            // Completions so far: one at most when not looping; a loop of no length completes each update.
            int done = !loop ? (trackTime >= duration ? 1 : 0)
                : duration > 0 ? (int)Math.Floor(trackTime / duration) : completions + 1;
            if (done > completions)
            {
                completions = done;
                return true;
            }
            return false;
        }

        internal void OnComplete() => Complete?.Invoke(this);
    }
}
