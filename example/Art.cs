// The host's asset loader: placeholder art for every path the scripts load (art is not in the
// repository). Blank sprites, skeleton data holding the slots, skins and animations the scripts
// name, the face atlases, the diamond sheet, the ad dialog prefab and the click clip.
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Spine;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds placeholder assets on demand and caches them, so loading the same path or part twice
/// gives the same objects. Make tests the path in a fixed order: hair skeleton data, face atlases,
/// the diamond sheet, the ad dialog, audio, then any other image folder, and gives an empty array
/// for anything else. Part returns the skeleton data for the princess and pony parts. The three
/// hair parts go back through Resources.Load with a HairDress path; every other part is built by
/// Data, which adds slots with default attachments, one skin per name and a shared set of
/// animations. Face adds its makeup slots first and then hands its data to Data for the remaining
/// slots.
/// </summary>
public static class Art
{
    /// <summary>
    /// Keyed by the exact path; a path that matched nothing is cached too, as an empty array, so it
    /// is never rebuilt.
    /// </summary>
    static readonly Dictionary<string, Object[]> loaded = new Dictionary<string, Object[]>();

    /// <summary>
    /// Each hair style gets one skin per code, named hair&lt;type&gt;_&lt;code&gt;; for example,
    /// type 7 with code BL gives hair7_BL, ten skins in all.
    /// </summary>
    public static readonly string[] HairColors = { "0", "BL", "B", "G", "O", "P", "R", "V", "Y", "BR" };

    // The same path gives the same asset, as Unity's Resources does.
    public static Object[] Load(string path)
    {
        if (!loaded.TryGetValue(path, out Object[] assets))
        {
            assets = Make(path);
            loaded[path] = assets;
        }
        return assets;
    }

    static Object[] Make(string path)
    {
        // Group 1 is the side letter (U, B or D) and group 2 the style number; for example,
        // Sprites/Spine/HairDress/03_hairB12_SkeletonData gives part B and type 12.
        Match hair = Regex.Match(path, @"^Sprites/Spine/HairDress/03_hair([UBD])(\d+)_SkeletonData$");
        if (hair.Success)
        {
            return HairData(hair.Groups[1].Value, int.Parse(hair.Groups[2].Value));
        }
        // Each face<number>_Atlas gets a new atlas with one 256x256 region named face, and the
        // asset takes the last path segment as its name, for example face1_Atlas.
        if (Regex.IsMatch(path, @"^Sprites/ReplaceImage/face\d+_Atlas$"))
        {
            var atlas = new Atlas();
            atlas.AddRegion("face", 256, 256);
            return new Object[] { new SpineAtlasAsset(atlas) { name = path.Substring(path.LastIndexOf('/') + 1) } };
        }
        if (path == "Sprites/Diamond/Diamon")
        {
            // The diamond sheet comes back as 36 sprites of 100x120, named Diamon_0 to Diamon_35,
            // from one load.
            return Enumerable.Range(0, 36).Select(i => (Object)Blank("Diamon_" + i, 100, 120)).ToArray();
        }
        // Tested ahead of the general Ads/ case below, which would otherwise return a blank sprite
        // for the dialog path.
        if (path.StartsWith("Ads/AdsDialog_"))
        {
            return new Object[] { AdsDialog() };
        }
        if (path.StartsWith("Audio/"))
        {
            // The clip is named by the rest of the path after Audio/, so Audio/btn gives a clip
            // named btn.
            return new Object[] { new AudioClip { name = path.Substring(6) } };
        }
        if (path.StartsWith("NewImage/") || path.StartsWith("Sprites/") || path.StartsWith("Ads/"))
        {
            // Any other image path gives one 160x200 blank sprite named after its last segment.
            return new Object[] { Blank(path.Substring(path.LastIndexOf('/') + 1), 160, 200) };
        }
        return new Object[0];
    }

    public static Sprite Blank(string name, int width, int height)
    {
        // Each sprite gets its own texture; the rect covers the whole texture and the pivot is its
        // centre.
        Sprite sprite = Sprite.Create(new Texture2D(width, height), new Rect(0, 0, width, height), new Vector2(0.5f, 0.5f));
        sprite.name = name;
        return sprite;
    }

    // Hair styles 30 to 35 have no back hair.
    static Object[] HairData(string part, int type)
    {
        // Above 35 no side has data. Because && binds tighter than ||, type 40 gives nothing for
        // every side, while type 31 gives nothing only for B.
        if (type > 35 || part == "B" && type >= 30)
        {
            return new Object[0];
        }
        string[] skins = HairColors.Select(c => "hair" + type + "_" + c).ToArray();
        // Only the slot named hair exists, and each skin replaces its attachment. The asset is
        // named 03_hair plus side and type, for example 03_hairU0.
        return new Object[] { Data("03_hair" + part + type, new[] { "hair" }, new[] { "hair" }, skins) };
    }

    /// <summary>
    /// The cache for Part, kept apart from the path cache, so each part name maps to a single
    /// asset.
    /// </summary>
    static readonly Dictionary<string, SkeletonDataAsset> parts = new Dictionary<string, SkeletonDataAsset>();

    // The skeleton data of a part of the princess or the pony.
    public static SkeletonDataAsset Part(string part)
    {
        if (!parts.TryGetValue(part, out SkeletonDataAsset asset))
        {
            asset = MakePart(part);
            parts[part] = asset;
        }
        return asset;
    }

    static SkeletonDataAsset MakePart(string part)
    {
        switch (part)
        {
            case "hair":
            case "hairBack":
            case "hairPanel":
                string side = part == "hair" ? "U" : part == "hairBack" ? "B" : "D";
                // Each hair part uses style 0 for its side: U for hair, B for hairBack and D for
                // hairPanel.
                return Resources.Load<SkeletonDataAsset>("Sprites/Spine/HairDress/03_hair" + side + "0_SkeletonData");
            case "body":
                // All eleven body slots get default attachments, but the 30 skins s0 to s29
                // replace only the two shoe slots.
                return Data(part, new[] { "legR1", "legR2", "legL1", "legL2", "body2", "armR", "armL", "armRU", "armLU", "shoeL", "shoeR" },
                    new[] { "shoeL", "shoeR" }, Names("s", 0, 30));
            case "face":
                return Face();
            case "hand":
                // The hand slots have no skins, so only the default skin exists.
                return Data(part, new[] { "handL", "handL1", "handL2", "handL3", "handL4", "handR", "handR1", "handR2", "handR3", "handR4" },
                    new string[0], new string[0]);
            case "dress":
                return Data(part, new[] { "dress" }, new[] { "dress" }, Names("dress", 0, 40));
            case "wing":
                return Data(part, new[] { "wing" }, new[] { "wing" }, Names("wing", 0, 26));
            case "bag":
            case "bagBelt":
                // bag and bagBelt each get a slot named after themselves, but both take their skin
                // names from the bagL family, bagL0 to bagL25.
                return Data(part, new[] { part }, new[] { part }, Names("bagL", 0, 26));
            case "glove":
                return Data(part, new[] { "glove" }, new[] { "glove" }, Names("glove", 0, 26));
            case "loading":
                // The loading skeleton has only the default skin and one 2-second animation named
                // loading, none of the shared animations that Data adds.
                var loading = new SkeletonData();
                loading.AddSkin(new Skin("default"));
                loading.AddAnimation("loading", 2);
                return new SkeletonDataAsset(loading) { name = "loading" };
        }
        // The pony's parts: each dresses from its family of skins.
        string family = part.StartsWith("hair") ? "Hair_" : part.StartsWith("wing") ? "Wing_" : part == "horn" ? "Horn_"
            : part.StartsWith("boots") ? "Boots_" : part == "tail" ? "Tail_" : null;
        // Skins per family: Hair_ 22, Wing_ 30, Horn_ 33, and Boots_ and Tail_ 24, so horn gets
        // Horn_0 to Horn_32. A name in no family, such as leg_up, gets its slot and default
        // attachment and no skins.
        int count = family == "Hair_" ? 22 : family == "Wing_" ? 30 : family == "Horn_" ? 33 : family == null ? 0 : 24;
        return Data(part, new[] { part }, new[] { part }, Names(family, 0, count));
    }

    static string[] Names(string prefix, int from, int count)
    {
        // Gives consecutive names, so Names("wing", 0, 3) gives wing0, wing1 and wing2.
        return Enumerable.Range(from, count).Select(i => prefix + i).ToArray();
    }

    // Every part has the same animations, as the body's random choice plays on all of them.
    static SkeletonDataAsset Data(string name, string[] slots, string[] skinSlots, string[] skins, SkeletonData data = null)
    {
        // Face passes in data that already holds its makeup slots and default skin; that skin is
        // reused, not joined by a second one named default.
        data = data ?? new SkeletonData();
        Skin defaultSkin = data.DefaultSkin ?? data.AddSkin(new Skin("default"));
        foreach (string slot in slots)
        {
            SlotData slotData = data.AddSlot(slot, slot);
            // Each slot's setup attachment has the slot's own name, so a new skeleton shows every
            // slot listed here.
            defaultSkin.SetAttachment(slotData.Index, slot, new RegionAttachment(slot));
        }
        foreach (string skinName in skins)
        {
            Skin skin = data.AddSkin(new Skin(skinName));
            foreach (string slot in skinSlots)
            {
                // The attachment is keyed by the slot name but carries the skin name, so skin
                // dress3 puts dress3 on the dress slot. FindSlot needs every skin slot to be among
                // slots, which each caller above keeps.
                skin.SetAttachment(data.FindSlot(slot).Index, slot, new RegionAttachment(skinName));
            }
        }
        // 0_idle lasts 1 s, pose1_idle to pose10_idle 1.5 s each, and jump and wave 1 s each.
        data.AddAnimation("0_idle", 1);
        for (int i = 1; i <= 10; i++)
        {
            data.AddAnimation("pose" + i + "_idle", 1.5f);
        }
        data.AddAnimation("jump", 1);
        data.AddAnimation("wave", 1);
        return new SkeletonDataAsset(data) { name = name };
    }

    // The face: skin-coloured slots (the makeup screen colours its "body" too), and makeup slots whose attachments are picked by index.
    static SkeletonDataAsset Face()
    {
        var data = new SkeletonData();
        Skin defaultSkin = data.AddSkin(new Skin("default"));
        string[] makeup = { "xoa_lenL", "xoa_lenR", "xoa_ebL", "xoa_ebR", "xoa_eyelashL_down", "xoa_eyelashL_up", "xoa_eyelashR_down",
            "xoa_eyelashR_up", "xoa_lip_up", "xoa_lip_down", "xoa_eye_blushR", "xoa_eye_blushL", "xoa_pink", "xoa_headband" };
        foreach (string slot in makeup)
        {
            // Strips the xoa_ prefix, so xoa_lip_up gives lip_up, whose attachments are lip_up0 to
            // lip_up39.
            string shortName = slot.Substring(4);
            // Only the two eyebrow slots and the headband show an attachment at setup, their
            // number 0; the other makeup slots start empty.
            string setup = slot == "xoa_ebL" || slot == "xoa_ebR" || slot == "xoa_headband" ? shortName + "0" : null;
            SlotData slotData = data.AddSlot(slot, setup);
            // Forty attachments per makeup slot, all in the default skin, so choosing one means
            // looking up the short name with the index appended.
            for (int i = 0; i < 40; i++)
            {
                defaultSkin.SetAttachment(slotData.Index, shortName + i, new RegionAttachment(shortName + i));
            }
        }
        // These slots, including body and hair, are added after the makeup slots and so get the
        // later slot indices; no skins are added.
        return Data("face", new[] { "face", "n", "earL", "earR", "xoa_eyelashL", "xoa_eyelashR", "xoa_eye_lineL", "xoa_eye_lineR", "hair", "body" },
            new string[0], new string[0], data);
    }

    // The dialog a locked item opens: its panel with Yes and No, and the unlocked picture.
    static GameObject AdsDialog()
    {
        // The dialog is tagged AdsDialog so it can be found by tag.
        GameObject dialog = Engine.Prefab("AdsDialog");
        dialog.tag = "AdsDialog";
        GameObject panel = Scenes.Child(dialog, "panel", typeof(Image));
        GameObject unlocked = Scenes.Child(dialog, "unlockedImg", typeof(Image));
        // The unlocked picture starts at scale zero and stays invisible until something scales it
        // up.
        unlocked.transform.localScale = Vector3.zero;
        // Wire fills AdsDialogControl's panel and unlockedImg fields, turning each GameObject into
        // the component or Transform that the field's type asks for.
        AdsDialogControl control = Scenes.Wire(dialog.AddComponent<AdsDialogControl>(), new Dictionary<string, object> { { "panel", panel }, { "unlockedImg", unlocked } });
        // Yes and No are persistent listeners naming the control's methods, as a prefab's saved
        // button events would be.
        Scenes.Child(panel, "Yes", typeof(Image), typeof(Button)).GetComponent<Button>().onClick.AddPersistentListener(control, "Yes");
        Scenes.Child(panel, "No", typeof(Image), typeof(Button)).GetComponent<Button>().onClick.AddPersistentListener(control, "No");
        return dialog;
    }
}
