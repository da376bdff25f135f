// Stand-in for the Spine runtime (spine-csharp): attachments and texture atlases, written for
// this game's scripts. No rendering: an attachment only knows its name, path, region and size.
using System;
using System.Collections.Generic;

namespace Spine
{
    public abstract class Attachment
    {
        internal string name;

        protected Attachment(string name)
        {
            this.name = name ?? throw new ArgumentNullException("name");
        }

        public string Name => name;

        /// <summary>A new attachment with the same values.</summary>
        public abstract Attachment Copy();
    }

    /// <summary>An attachment showing one image: an atlas region, or the path's image when it has none.</summary>
    public class RegionAttachment : Attachment
    {
        public string Path;
        /// <summary>The atlas region it shows; null for the host's placeholders.</summary>
        public AtlasRegion Region;
        /// <summary>Size in skeleton units, and rotation in degrees.</summary>
        public float Width, Height, Rotation;

        public RegionAttachment(string name)
            : base(name)
        {
            Path = name;
        }

        public override Attachment Copy() => (Attachment)MemberwiseClone();
    }

    public class AtlasRegion
    {
        public string name;
        /// <summary>Pixel size of the packed image, and of the image before whitespace was stripped.</summary>
        public int width, height, originalWidth, originalHeight;
    }

    public class Atlas
    {
        private readonly List<AtlasRegion> regions = new List<AtlasRegion>();

        /// <summary>Host: adds a region of the given pixel size.</summary>
        public AtlasRegion AddRegion(string name, int width, int height)
        {
            AtlasRegion region = new AtlasRegion();
            region.name = name;
            region.width = region.originalWidth = width;
            region.height = region.originalHeight = height;
            regions.Add(region);
            return region;
        }

        /// <summary>The first region with the name, or null.</summary>
        public AtlasRegion FindRegion(string name) => regions.Find(r => r.name == name);
    }
}
