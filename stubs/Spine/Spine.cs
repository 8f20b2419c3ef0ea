// Stands in for the Spine runtime (namespace Spine): skeleton data is art, so it is a placeholder
// in which any animation or skin asked for exists (an animation lasts PlaceholderDuration seconds),
// and AnimationState plays track entries by time: a looping entry raises Complete after each pass,
// one that does not loop raises Complete and End when its time is up and leaves the track empty.
using System.Collections.Generic;

namespace Spine
{
    public class Animation
    {
        public string Name { get; private set; }
        public float Duration { get; set; }
        public Animation(string name, float duration) { Name = name; Duration = duration; }
    }

    public class Skin
    {
        public string Name { get; private set; }
        public Skin(string name) { Name = name; }
    }

    public class EventData
    {
        public string Name { get; private set; }
        public EventData(string name) { Name = name; }
    }

    public class Event
    {
        public EventData Data { get; private set; }
    }

    public class SkeletonData
    {
        public const float PlaceholderDuration = 1f;
        public List<Skin> skins = new List<Skin> { new Skin("default") };
        public List<Animation> Animations { get; } = new List<Animation>();

        /// <summary>The placeholder has every animation: one not seen before is made with the fixed duration.</summary>
        public Animation FindAnimation(string name)
        {
            Animation a = Animations.Find(x => x.Name == name);
            if (a == null) Animations.Add(a = new Animation(name, PlaceholderDuration));
            return a;
        }

        public Skin FindSkin(string name)
        {
            Skin s = skins.Find(x => x.Name == name);
            if (s == null) skins.Add(s = new Skin(name));
            return s;
        }
    }

    public class Skeleton
    {
        public bool flipX;
        internal object owner;
        readonly Dictionary<string, string> attachments = new Dictionary<string, string>();

        public Skeleton(SkeletonData data) { Data = data; Skin = data.skins[0]; }

        public SkeletonData Data { get; private set; }
        public Skin Skin { get; private set; }
        public bool FlipX { get { return flipX; } set { flipX = value; } }

        public void SetSkin(string skinName) { Skin = Data.FindSkin(skinName); }
        public void SetSkin(Skin newSkin) { Skin = newSkin; }

        /// <summary>A null attachment name empties the slot.</summary>
        public void SetAttachment(string slotName, string attachmentName)
        {
            if (attachmentName == null) attachments.Remove(slotName);
            else attachments[slotName] = attachmentName;
        }
    }

    public class TrackEntry
    {
        internal TrackEntry next;
        internal int loopsDone;
        internal bool complete;

        public int TrackIndex { get; internal set; }
        public Animation Animation { get; internal set; }
        public bool Loop { get; internal set; }
        /// <summary>Seconds after the previous entry's start at which this queued entry begins.</summary>
        public float Delay { get; internal set; }
        /// <summary>Seconds this entry has played; below 0 while a delayed start is pending.</summary>
        public float TrackTime { get; internal set; }
    }

    public class AnimationState
    {
        public delegate void TrackEntryDelegate(TrackEntry trackEntry);
        public delegate void TrackEntryEventDelegate(TrackEntry trackEntry, Event e);

        public event TrackEntryDelegate Complete, End;
        public event TrackEntryEventDelegate Event;

        readonly SkeletonData data;
        readonly List<TrackEntry> tracks = new List<TrackEntry>();

        public AnimationState(SkeletonData data) { this.data = data; }

        public TrackEntry GetCurrent(int trackIndex) { return trackIndex < tracks.Count ? tracks[trackIndex] : null; }

        /// <summary>Replaces the track's entry (the old one raises End) and drops what was queued.</summary>
        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            while (tracks.Count <= trackIndex) tracks.Add(null);
            TrackEntry old = tracks[trackIndex];
            TrackEntry e = NewEntry(trackIndex, animationName, loop);
            tracks[trackIndex] = e;
            if (old != null && End != null) End(old);
            return e;
        }

        /// <summary>Queues after the track's last entry; a delay of 0 or less counts from that entry's end.</summary>
        public TrackEntry AddAnimation(int trackIndex, string animationName, bool loop, float delay)
        {
            while (tracks.Count <= trackIndex) tracks.Add(null);
            TrackEntry e = NewEntry(trackIndex, animationName, loop);
            TrackEntry last = tracks[trackIndex];
            if (last == null)
            {
                e.TrackTime = -System.Math.Max(0, delay);
                tracks[trackIndex] = e;
                return e;
            }
            while (last.next != null) last = last.next;
            e.Delay = delay > 0 ? delay : last.Animation.Duration + delay;
            last.next = e;
            return e;
        }

        TrackEntry NewEntry(int trackIndex, string animationName, bool loop)
        {
            return new TrackEntry { TrackIndex = trackIndex, Animation = data.FindAnimation(animationName), Loop = loop };
        }

        /// <summary>Advances every track by delta seconds, raising Complete and End as entries finish.</summary>
        public void Update(float delta)
        {
            for (int i = 0; i < tracks.Count; i++)
            {
                TrackEntry e = tracks[i];
                if (e == null) continue;
                e.TrackTime += delta;
                if (e.TrackTime < 0) continue;
                float d = e.Animation.Duration;
                if (e.Loop)
                {
                    while (d > 0 && tracks[i] == e && e.TrackTime >= d * (e.loopsDone + 1))
                    {
                        e.loopsDone++;
                        if (Complete != null) Complete(e);
                    }
                }
                else if (!e.complete && e.TrackTime >= d)
                {
                    e.complete = true;
                    if (Complete != null) Complete(e);
                }
                if (tracks[i] != e) continue;
                TrackEntry n = e.next;
                if (n != null ? e.TrackTime < n.Delay : !e.complete) continue;
                if (n != null) n.TrackTime = e.TrackTime - n.Delay;
                tracks[i] = n;
                if (End != null) End(e);
            }
        }
    }
}
