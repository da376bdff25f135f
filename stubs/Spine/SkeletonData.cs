// Stand-in for the Spine runtime (spine-csharp): the setup data of a skeleton (slots, skins,
// animations), written for this game's scripts. No rendering, no bones, no timelines.
// The host (the example) builds the data with the constructors and Add* methods below.
using System;
using System.Collections.Generic;

namespace Spine
{
    /// <summary>A list whose backing array is public, as Spine's.</summary>
    public class ExposedList<T>
    {
        public T[] Items = new T[4];
        public int Count;

        public void Add(T item)
        {
            if (Count == Items.Length)
            {
                Array.Resize(ref Items, Items.Length * 2);
            }
            Items[Count++] = item;
        }
    }

    public class SlotData
    {
        internal int index;
        internal string name;
        /// <summary>The setup pose's attachment name; null for none.</summary>
        public string attachmentName;
        public float r = 1, g = 1, b = 1, a = 1;

        public SlotData(int index, string name)
        {
            this.index = index;
            this.name = name ?? throw new ArgumentNullException("name");
        }

        public int Index => index;
        public string Name => name;
    }

    public class Animation
    {
        internal string name;
        internal float duration;

        public Animation(string name, float duration)
        {
            this.name = name ?? throw new ArgumentNullException("name");
            this.duration = duration;
        }

        public string Name => name;
        /// <summary>The animation's length in seconds.</summary>
        public float Duration => duration;
    }

    public class SkeletonData
    {
        internal ExposedList<SlotData> slots = new ExposedList<SlotData>();
        internal ExposedList<Skin> skins = new ExposedList<Skin>();
        internal Skin defaultSkin;
        internal ExposedList<Animation> animations = new ExposedList<Animation>();

        public ExposedList<SlotData> Slots => slots;
        /// <summary>All skins, the default skin included.</summary>
        public ExposedList<Skin> Skins => skins;
        /// <summary>The skin named "default" (attachments that are in no named skin); may be null.</summary>
        public Skin DefaultSkin => defaultSkin;
        public ExposedList<Animation> Animations => animations;

        /// <summary>Host: adds a slot (its index is its position) with its setup attachment name, or null.</summary>
        public SlotData AddSlot(string slotName, string setupAttachmentName)
        {
            SlotData slotData = new SlotData(slots.Count, slotName);
            slotData.attachmentName = setupAttachmentName;
            slots.Add(slotData);
            return slotData;
        }

        /// <summary>Host: adds a skin; the one named "default" is also the default skin.</summary>
        public Skin AddSkin(Skin skin)
        {
            skins.Add(skin);
            if (skin.name == "default")
            {
                defaultSkin = skin;
            }
            return skin;
        }

        /// <summary>Host: adds an animation lasting the given seconds.</summary>
        public Animation AddAnimation(string animationName, float duration)
        {
            Animation animation = new Animation(animationName, duration);
            animations.Add(animation);
            return animation;
        }

        /// <summary>The slot's data, or null. (Items past Count are null: nothing is removed.)</summary>
        public SlotData FindSlot(string slotName) => Array.Find(slots.Items, s => s != null && s.name == slotName);

        /// <summary>The skin, or null.</summary>
        public Skin FindSkin(string skinName) => Array.Find(skins.Items, s => s != null && s.name == skinName);

        /// <summary>The animation, or null.</summary>
        public Animation FindAnimation(string animationName) => Array.Find(animations.Items, a => a != null && a.name == animationName);
    }

    /// <summary>Attachments by (slot index, name), kept in the order they were added.</summary>
    public class Skin
    {
        internal string name;
        private readonly List<(int slotIndex, string name, Attachment attachment)> entries = new List<(int, string, Attachment)>();

        public Skin(string name)
        {
            this.name = name ?? throw new ArgumentNullException("name");
        }

        public string Name => name;

        /// <summary>Adds an attachment under (slotIndex, name), or replaces the one there in its place.</summary>
        public void SetAttachment(int slotIndex, string name, Attachment attachment)
        {
            if (attachment == null)
            {
                throw new ArgumentNullException("attachment");
            }
            int i = entries.FindIndex(e => e.slotIndex == slotIndex && e.name == name);
            if (i >= 0)
            {
                entries[i] = (slotIndex, name, attachment);
            }
            else
            {
                entries.Add((slotIndex, name, attachment));
            }
        }

        /// <summary>The attachment under (slotIndex, name), or null.</summary>
        public Attachment GetAttachment(int slotIndex, string name)
        {
            int i = entries.FindIndex(e => e.slotIndex == slotIndex && e.name == name);
            return i >= 0 ? entries[i].attachment : null;
        }

        /// <summary>Adds the slot's attachments to the list, in the order they were added to the skin.</summary>
        public void FindAttachmentsForSlot(int slotIndex, List<Attachment> attachments)
        {
            attachments.AddRange(entries.FindAll(e => e.slotIndex == slotIndex).ConvertAll(e => e.attachment));
        }

        /// <summary>Where the old skin's attachment is attached, attaches this skin's one of the same name (Spine's AttachAll).</summary>
        internal void AttachAll(Skeleton skeleton, Skin oldSkin)
        {
            foreach (var entry in oldSkin.entries)
            {
                Slot slot = skeleton.slots.Items[entry.slotIndex];
                if (slot.attachment == entry.attachment)
                {
                    Attachment attachment = GetAttachment(entry.slotIndex, entry.name);
                    if (attachment != null)
                    {
                        slot.attachment = attachment;
                    }
                }
            }
        }
    }
}
