// Stand-in for the Spine runtime (Esoteric Software, namespace Spine): Skeleton, AnimationState and its TrackEntry,
// Animation, AtlasPage. A stand-in written from the game's calls in src/, not a copy of the library. State only:
// no bones, no meshes. A track entry's Start, Complete and End callbacks fire as its time passes, which the
// owning component drives from its Update. The Spine enums and interfaces src already declares are not redeclared here.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Spine
{
    /// <summary>A posed skeleton. No bones are modelled; it keeps the tint the game sets through SkeletonExtensions.</summary>
    public class Skeleton
    {
        internal Color color = Color.white;

        /// <summary>Puts bones and slots back to the setup pose: there are none here, so nothing changes (the tint is not part of it).</summary>
        public void SetToSetupPose() { }
    }

    /// <summary>An animation of a skeleton: its name and length in seconds.</summary>
    public class Animation
    {
        public Animation(string name, float duration)
        {
            Name = name ?? throw new ArgumentNullException(nameof(name));
            Duration = duration;
        }

        public string Name { get; }
        public float Duration { get; }
    }

    /// <summary>The atlas page a TextureLoader loads (src declares TextureLoader); nothing is loaded here.</summary>
    public class AtlasPage
    {
    }

    /// <summary>Plays animations on numbered tracks, one entry per track.</summary>
    public class AnimationState
    {
        public delegate void TrackEntryDelegate(TrackEntry trackEntry);

        readonly List<TrackEntry> tracks = new List<TrackEntry>();

        /// <summary>Sets the track's animation at once: the entry that was playing there ends, the new one starts at the next update.</summary>
        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            if (trackIndex < 0) throw new ArgumentOutOfRangeException(nameof(trackIndex));
            if (animationName == null) throw new ArgumentNullException(nameof(animationName));
            var animation = new Animation(animationName, Spine.Unity.SkeletonDataAsset.DefaultDuration);
            while (tracks.Count <= trackIndex) tracks.Add(null);
            TrackEntry old = tracks[trackIndex];
            var entry = new TrackEntry(trackIndex, animation, loop);
            tracks[trackIndex] = entry;
            old?.RaiseEnd();
            return entry;
        }

        /// <summary>Advances every track by deltaTime seconds, firing the entries' callbacks that fall within it.</summary>
        public void Update(float deltaTime)
        {
            foreach (TrackEntry entry in tracks.ToArray())
                if (entry != null && tracks[entry.TrackIndex] == entry) entry.Advance(deltaTime);
        }
    }

    /// <summary>One animation playing on a track.</summary>
    public class TrackEntry
    {
        const double Epsilon = 1e-5;
        double trackTime;
        bool started, completed;

        internal TrackEntry(int trackIndex, Animation animation, bool loop)
        {
            TrackIndex = trackIndex;
            Animation = animation;
            Loop = loop;
        }

        public int TrackIndex { get; }
        public Animation Animation { get; }
        public bool Loop { get; }

        /// <summary>Fires at the first update after SetAnimation.</summary>
        public event AnimationState.TrackEntryDelegate Start;
        /// <summary>Fires each time the animation reaches its end: once if it doesn't loop (it then holds its last pose), every time round if it does.</summary>
        public event AnimationState.TrackEntryDelegate Complete;
        /// <summary>Fires when the entry leaves its track (another animation is set on the track).</summary>
        public event AnimationState.TrackEntryDelegate End;

        internal void RaiseEnd() => End?.Invoke(this);

        internal void Advance(float deltaTime)
        {
            if (!started)
            {
                started = true;
                Start?.Invoke(this);
            }
            double from = trackTime, to = from + Math.Max(0f, deltaTime), d = Animation.Duration;
            trackTime = to;
            if (!Loop)
            {
                if (completed || to + Epsilon < d) return;
                completed = true;
                Complete?.Invoke(this);
                return;
            }
            // A looping entry: Complete at each end passed.
            long first = (long)Math.Floor((from + Epsilon) / d), last = (long)Math.Floor((to + Epsilon) / d);
            for (long round = first; round < last; round++) Complete?.Invoke(this);
        }

        public override string ToString() => Animation.Name;
    }
}
