// Stand-in for the Spine runtime (spine-csharp): a skeleton's slots, skin and attachments,
// written for this game's scripts. No rendering, no bones.
using System;

namespace Spine
{
    public class Skeleton
    {
        internal SkeletonData data;
        internal ExposedList<Slot> slots = new ExposedList<Slot>();
        internal Skin skin;

        /// <summary>A skeleton in the setup pose, without a skin (the default skin's attachments).</summary>
        public Skeleton(SkeletonData data)
        {
            this.data = data ?? throw new ArgumentNullException("data");
            for (int i = 0; i < data.slots.Count; i++)
            {
                slots.Add(new Slot(data.slots.Items[i], this));
            }
        }

        public SkeletonData Data => data;
        public ExposedList<Slot> Slots => slots;

        /// <summary>The current skin, or null.</summary>
        public Skin Skin => skin;

        /// <summary>The slot, or null.</summary>
        public Slot FindSlot(string slotName) => Array.Find(slots.Items, s => s != null && s.data.name == slotName);

        /// <summary>
        /// Sets the skin; throws when the data has no such skin. With an old skin, the attachments
        /// that came from it give way to the new skin's of the same name; without one, each slot
        /// whose setup attachment the new skin has gets it.
        /// </summary>
        public void SetSkin(string skinName)
        {
            Skin newSkin = data.FindSkin(skinName);
            if (newSkin == null)
            {
                throw new ArgumentException("Skin not found: " + skinName, "skinName");
            }
            if (skin != null)
            {
                newSkin.AttachAll(this, skin);
            }
            else
            {
                for (int i = 0; i < slots.Count; i++)
                {
                    string name = slots.Items[i].data.attachmentName;
                    Attachment attachment = name == null ? null : newSkin.GetAttachment(i, name);
                    if (attachment != null)
                    {
                        slots.Items[i].attachment = attachment;
                    }
                }
            }
            skin = newSkin;
        }

        /// <summary>Each slot's colour and attachment back to the setup pose.</summary>
        public void SetSlotsToSetupPose()
        {
            for (int i = 0; i < slots.Count; i++)
            {
                slots.Items[i].SetToSetupPose();
            }
        }

        /// <summary>The slot's named attachment in the current skin, else in the default skin; or null.</summary>
        public Attachment GetAttachment(int slotIndex, string attachmentName)
        {
            Attachment attachment = skin != null ? skin.GetAttachment(slotIndex, attachmentName) : null;
            if (attachment == null && data.defaultSkin != null)
            {
                attachment = data.defaultSkin.GetAttachment(slotIndex, attachmentName);
            }
            return attachment;
        }

        /// <summary>Attaches the named attachment (see GetAttachment) to the slot, none for null; throws when either is missing.</summary>
        public void SetAttachment(string slotName, string attachmentName)
        {
            Slot slot = FindSlot(slotName);
            if (slot == null)
            {
                throw new Exception("Slot not found: " + slotName);
            }
            Attachment attachment = null;
            if (attachmentName != null)
            {
                attachment = GetAttachment(slot.data.index, attachmentName);
                if (attachment == null)
                {
                    throw new Exception("Attachment not found: " + attachmentName + ", for slot: " + slotName);
                }
            }
            slot.attachment = attachment;
        }
    }

    public class Slot
    {
        internal SlotData data;
        internal Skeleton skeleton;
        internal Attachment attachment;
        public float r, g, b, a;

        /// <summary>
        /// A null data fails here with a NullReferenceException from SetToSetupPose, where
        /// spine-csharp's Slot throws ArgumentNullException.
        /// </summary>
        public Slot(SlotData data, Skeleton skeleton)
        {
            this.data = data;
            this.skeleton = skeleton;
            SetToSetupPose();
        }

        public SlotData Data => data;
        public Skeleton Skeleton => skeleton;

        /// <summary>The attachment shown in the slot, or null.</summary>
        public Attachment Attachment
        {
            get { return attachment; }
            set { attachment = value; }
        }

        /// <summary>Colour and attachment of the setup pose (its attachment name looked up as Skeleton.GetAttachment does).</summary>
        public void SetToSetupPose()
        {
            r = data.r;
            g = data.g;
            b = data.b;
            a = data.a;
            attachment = data.attachmentName == null ? null : skeleton.GetAttachment(data.index, data.attachmentName);
        }
    }
}
