// Stand-in for the Spine runtime (namespace Spine): a plain stand-in; tracks only keep time and raise Complete.
using System;
using System.Collections.Generic;

namespace Spine
{
    public class Animation
    {
        public Animation(string name, float duration)
        {
            Name = name;
            Duration = duration;
        }

        public string Name { get; }
        public float Duration { get; set; }
    }

    public class TrackEntry
    {
        internal bool Completed;
        internal int Wraps;

        internal TrackEntry(Animation animation, bool loop)
        {
            Animation = animation;
            Loop = loop;
        }

        public Animation Animation { get; }
        public bool Loop { get; set; }
        public float TrackTime { get; set; }
    }

    /// <summary>The skeleton's pose settings; ScaleX -1 faces it the other way.</summary>
    public class Skeleton
    {
        public float ScaleX { get; set; } = 1;
    }

    public delegate void TrackEntryDelegate(TrackEntry trackEntry);

    /// <summary>Tracks of animations; Update moves them on and raises Complete at each animation end (each loop too).</summary>
    public class AnimationState
    {
        private readonly Func<string, Animation> _find;
        private readonly List<TrackEntry> _tracks = new List<TrackEntry>();
        internal AnimationState(Func<string, Animation> find)
        {
            _find = find;
        }

        /// <summary>
        /// Only Complete is raised here. The Spine runtime's AnimationState also raises Start,
        /// Interrupt, End, Dispose and Event, including when SetAnimation replaces an entry or
        /// ClearTracks empties the tracks.
        /// </summary>
        public event TrackEntryDelegate Complete;

        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            var animation = _find(animationName);
            if (animation == null)
            {
                throw new ArgumentException("Animation not found: " + animationName, nameof(animationName));
            }
            while (_tracks.Count <= trackIndex)
            {
                _tracks.Add(null);
            }
            // The new entry replaces the old one at once, with no mixing from the animation it
            // interrupts, unlike the Spine runtime.
            return _tracks[trackIndex] = new TrackEntry(animation, loop);
        }

        public TrackEntry GetCurrent(int trackIndex) => trackIndex < _tracks.Count ? _tracks[trackIndex] : null;

        public void ClearTracks() => _tracks.Clear();

        public void Update(float delta)
        {
            for (var i = 0; i < _tracks.Count; i++)
            {
                var entry = _tracks[i];
                if (entry == null)
                {
                    continue;
                }
                entry.TrackTime += delta;
                var duration = entry.Animation.Duration;
                var complete = false;
                if (entry.Loop && duration > 0)
                {
                    var wraps = (int)(entry.TrackTime / duration);
                    complete = wraps > entry.Wraps;
                    entry.Wraps = Math.Max(wraps, entry.Wraps);
                }
                else if (!entry.Completed && entry.TrackTime >= duration)
                {
                    complete = entry.Completed = true;
                }
                if (complete)
                {
                    Complete?.Invoke(entry);
                }
            }
        }
    }
}
