// Stand-in for the Spine runtime's Unity side (spine-unity): the data and atlas assets, the
// SkeletonRenderer / SkeletonAnimation components and the attachment tools, written for this
// game's scripts. No rendering: the components hold a Skeleton and advance its AnimationState.
using System;
using UnityEngine;

namespace Spine.Unity
{
    /// <summary>The asset of a skeleton's data; the host builds it around the data.</summary>
    public class SkeletonDataAsset : UnityEngine.Object
    {
        public float scale = 0.01f;
        private readonly SkeletonData skeletonData;

        public SkeletonDataAsset(SkeletonData skeletonData)
        {
            this.skeletonData = skeletonData;
        }

        /// <summary>The data, or null (logged unless quiet).</summary>
        public SkeletonData GetSkeletonData(bool quiet)
        {
            if (skeletonData == null && !quiet)
            {
                UnityEngine.Debug.Log("SkeletonDataAsset " + name + " has no skeleton data.");
            }
            return skeletonData;
        }
    }

    /// <summary>The asset of a texture atlas; the host builds it around the atlas.</summary>
    public class SpineAtlasAsset : UnityEngine.Object
    {
        private readonly Atlas atlas;

        public SpineAtlasAsset(Atlas atlas)
        {
            this.atlas = atlas;
        }

        public Atlas GetAtlas() => atlas;
    }

    public class SkeletonRenderer : MonoBehaviour
    {
        public SkeletonDataAsset skeletonDataAsset;
        public string initialSkinName = "default";
        [NonSerialized] public Skeleton skeleton;
        // Not serialized (not public): an Instantiate copy builds its own skeleton in Awake.
        protected bool valid;

        /// <summary>The skeleton, initialized first if it is not yet; null without data.</summary>
        public Skeleton Skeleton
        {
            get
            {
                Initialize(false);
                return skeleton;
            }
        }

        /// <summary>
        /// When overwrite or not yet valid: a new Skeleton from the asset's data, with
        /// initialSkinName (unless empty or "default"), in the setup pose; null without data.
        /// </summary>
        public virtual void Initialize(bool overwrite)
        {
            if (valid && !overwrite)
            {
                return;
            }
            skeleton = null;
            SkeletonData data = skeletonDataAsset == null ? null : skeletonDataAsset.GetSkeletonData(false);
            valid = data != null;
            if (!valid)
            {
                return;
            }
            skeleton = new Skeleton(data);
            if (!string.IsNullOrEmpty(initialSkinName) && initialSkinName != "default")
            {
                skeleton.SetSkin(initialSkinName);
            }
            skeleton.SetSlotsToSetupPose();
        }

        private void Awake()
        {
            Initialize(false);
        }
    }

    public class SkeletonAnimation : SkeletonRenderer
    {
        /// <summary>Whether AnimationName loops.</summary>
        public bool loop;
        [SerializeField] private string _animationName;
        [NonSerialized] protected AnimationState state;

        /// <summary>The animation state, initialized first if it is not yet; null without data.</summary>
        public AnimationState AnimationState
        {
            get
            {
                Initialize(false);
                return state;
            }
        }

        /// <summary>The animation the scene plays on track 0 (when the data has it); setting it once initialized plays it.</summary>
        public string AnimationName
        {
            get { return _animationName; }
            set
            {
                _animationName = value;
                PlayAnimationName();
            }
        }

        /// <summary>As SkeletonRenderer's, then a new AnimationState playing AnimationName; null without data.</summary>
        public override void Initialize(bool overwrite)
        {
            if (valid && !overwrite)
            {
                return;
            }
            base.Initialize(overwrite);
            state = valid ? new AnimationState(skeleton.data) : null;
            PlayAnimationName();
        }

        private void PlayAnimationName()
        {
            if (valid && !string.IsNullOrEmpty(_animationName) && skeleton.data.FindAnimation(_animationName) != null)
            {
                state.SetAnimation(0, _animationName, loop);
            }
        }

        private void Awake()
        {
            Initialize(false);
        }

        private void Update()
        {
            if (valid)
            {
                state.Update(Time.deltaTime);
            }
        }
    }

    public static class SkeletonExtensions
    {
        public static void SetColor(this Slot slot, Color color)
        {
            slot.r = color.r;
            slot.g = color.g;
            slot.b = color.b;
            slot.a = color.a;
        }
    }
}

namespace Spine.Unity.Modules
{
    // spine-unity's optional modules; the scripts only name the namespace.
    internal static class SpineUnityModules
    {
    }
}

namespace Spine.Unity.Examples
{
    // spine-unity's example components; the scripts only name the namespace.
    internal static class SpineUnityExamples
    {
    }
}

namespace Spine.Unity.Modules.AttachmentTools
{
    public static class AttachmentExtensions
    {
        /// <summary>
        /// A copy of the attachment (same name) showing the region: a region attachment takes the
        /// region's size times scale unless useOriginalRegionSize; other kinds are plain copies.
        /// </summary>
        public static Attachment GetRemappedClone(this Attachment o, AtlasRegion atlasRegion, bool cloneMeshAsLinked = true, bool useOriginalRegionSize = false, float scale = 0.01f)
        {
            Attachment copy = o.Copy();
            if (copy is RegionAttachment clone)
            {
                clone.Region = atlasRegion ?? throw new ArgumentNullException("atlasRegion");
                if (!useOriginalRegionSize)
                {
                    clone.Width = atlasRegion.width * scale;
                    clone.Height = atlasRegion.height * scale;
                }
            }
            return copy;
        }

        /// <summary>A new region attachment showing the region, its original size times scale.</summary>
        public static RegionAttachment ToRegionAttachment(this AtlasRegion region, string attachmentName, float scale = 0.01f, float rotation = 0f)
        {
            RegionAttachment attachment = new RegionAttachment(attachmentName);
            attachment.Region = region ?? throw new ArgumentNullException("region");
            attachment.Path = region.name;
            attachment.Width = region.originalWidth * scale;
            attachment.Height = region.originalHeight * scale;
            attachment.Rotation = rotation;
            return attachment;
        }
    }
}
