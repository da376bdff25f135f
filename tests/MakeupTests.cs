using System.Collections.Generic;
using System.Linq;
using Spine;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The makeup, hair, fairy choice, face swap and hit-threshold screens, as the example builds and runs them.
public class MakeupTests
{
    // A fresh start with the keys earlier screens saved, then the scene.
    static void Open(string scene, params (string key, int value)[] saved)
    {
        Host.Start();
        foreach (var (key, value) in saved)
        {
            // The keys are set after Host.Start, so the fresh start does not erase them, and
            // before Open, so the scene finds them when it loads.
            PlayerPrefs.SetInt(key, value);
        }
        Host.Open(scene);
    }

    static Skeleton Skel(string name)
    {
        return Game.Find(name).GetComponent<SkeletonAnimation>().skeleton;
    }

    static string Attachment(string part, string slot)
    {
        // An empty slot gives null instead of throwing.
        return Skel(part).FindSlot(slot).Attachment?.Name;
    }

    static Color ColorOf(string part, string slot)
    {
        Slot s = Skel(part).FindSlot(slot);
        return new Color(s.r, s.g, s.b, s.a);
    }

    // The buttons under content, shown or not, by name.
    static List<GameObject> Buttons(string prefix)
    {
        Transform content = Game.Find("content").transform;
        // Hidden buttons are included here; ShownGroups filters on activeSelf.
        return Enumerable.Range(0, content.childCount).Select(i => content.GetChild(i).gameObject)
            .Where(b => b.name.StartsWith(prefix)).ToList();
    }

    // The groups whose buttons are shown.
    static string[] ShownGroups()
    {
        // A button's group is the part of its name before the first '_'.
        return Buttons("").Where(b => b.activeSelf).Select(b => b.name.Split('_')[0]).Distinct().ToArray();
    }

    [Fact]
    public void MakeupScreenMakesSevenGroupsShowsBlushAndPutsTheChosenMakeupOn()
    {
        Host.Start();
        PlayerPrefs.SetString("xoa_lenL", "lenL3");
        PlayerPrefs.SetInt("raceIndex", 1);
        Host.Open("FaceOthers");

        var counts = new Dictionary<string, int> { { "BLUSH", 24 }, { "box", 23 }, { "EYEBROW", 23 }, { "eyeLash", 23 }, { "MASK", 21 }, { "lip", 38 }, { "EYEBLUSH", 24 } };
        foreach (var group in counts)
        {
            List<GameObject> buttons = Buttons(group.Key + "_");
            Assert.Equal(group.Value, buttons.Count);
            // Every group except BLUSH locks its odd-numbered buttons.
            Assert.All(buttons, b => Assert.Equal(group.Key != "BLUSH" && int.Parse(b.name.Split('_')[1]) % 2 == 1, b.GetComponent<ItemLock>() != null));
        }
        Assert.Equal(new[] { "BLUSH" }, ShownGroups());
        // Opening the screen removes the saved xoa_lenL key.
        Assert.False(PlayerPrefs.HasKey("xoa_lenL"));

        Game.Step("BLUSH_2");
        Assert.Equal("pink2", Attachment("face", "xoa_pink"));
        Assert.Equal("pink2", PlayerPrefs.GetString("xoa_pink"));

        // The wheel is turned to 270 first so the eyebrow buttons are shown before one is pressed.
        Game.Step("wheel=270", "EYEBROW_4");
        Assert.Equal(new[] { "ebL4", "ebR4" }, new[] { Attachment("face", "xoa_ebL"), Attachment("face", "xoa_ebR") });
        Assert.Equal(new[] { "ebL4", "ebR4" }, new[] { PlayerPrefs.GetString("xoa_ebL"), PlayerPrefs.GetString("xoa_ebR") });

        // The lip slots start tinted; choosing a lip resets both to white.
        Assert.NotEqual(Color.white, ColorOf("face", "xoa_lip_up"));
        Game.Step("wheel=225", "lip_2");
        Assert.Equal(new[] { "lip_up2", "lip_down2" }, new[] { Attachment("face", "xoa_lip_up"), Attachment("face", "xoa_lip_down") });
        Assert.Equal(new[] { Color.white, Color.white }, new[] { ColorOf("face", "xoa_lip_up"), ColorOf("face", "xoa_lip_down") });
    }

    // The wheel stops at the nearest eighth, each stop a group: 180° is blush again (no stop shows the masks),
    // 270° the eyebrows, 315° the eye blush, and past 337.5° it wraps round to 0°, blush.
    [Theory]
    [InlineData(180, "BLUSH")]
    [InlineData(225, "lip")]
    [InlineData(270, "EYEBROW")]
    [InlineData(315, "EYEBLUSH")]
    [InlineData(335, "EYEBLUSH")]
    [InlineData(350, "BLUSH")]
    public void WheelAngleShowsOneMakeupGroup(int angle, string group)
    {
        Open("FaceOthers");
        // The wheel is turned to 45 first, so 180 must actively bring blush back rather than leave
        // the starting group showing.
        Game.Step("wheel=45", "wheel=" + angle);
        Assert.Equal(new[] { group }, ShownGroups());
    }

    // Each saved skin colour puts its own tone, eyebrows, headband and hair colour back, and a saved face
    // (not -1) is swapped onto the "face" region of its atlas.
    [Theory]
    [InlineData(0, -1, 0xFFFFFF, 0xFFFFFF, "headband0", "0")]
    [InlineData(1, 2, 0x513228, 0x000000, "headband2", "6")]
    [InlineData(2, 3, 0xFDC7BE, 0x542900, "headband1", "7")]
    [InlineData(3, 1, 0xD78E6D, 0xC95800, "headband2", "6")]
    public void MakeupScreenPutsTheSavedFaceAndSkinColourBack(int race, int face, int skin, int hair, string headband, string brows)
    {
        Open("FaceOthers", ("raceIndex", race), ("faceIndex", face));

        foreach (string slot in new[] { "face", "n", "body", "earL", "xoa_lip_up", "xoa_eyelashR", "xoa_eye_lineL" })
        {
            Assert.Equal(Init.HexToColor(skin), ColorOf("face", slot));
        }
        Assert.Equal(Init.HexToColor(hair), ColorOf("face", "hair"));
        Assert.Equal(headband, Attachment("face", "xoa_headband"));
        Assert.Equal(new[] { "ebL" + brows, "ebR" + brows }, new[] { Attachment("face", "xoa_ebL"), Attachment("face", "xoa_ebR") });
        AtlasRegion region = ((RegionAttachment)Skel("face").FindSlot("face").Attachment).Region;
        // With face -1 no atlas is swapped in and the face region stays null.
        Assert.Equal(face == -1 ? null : Resources.Load<SpineAtlasAsset>("Sprites/ReplaceImage/face" + face + "_Atlas").GetAtlas().FindRegion("face"), region);
    }

    // An odd button of a group other than blush opens the video dialog and changes nothing; once the
    // video has played and unlocked it, it puts its makeup on. Odd blush buttons are never locked.
    [Fact]
    public void LockedMakeupButtonChangesNothingUntilUnlocked()
    {
        Open("FaceOthers");
        Game.Step("BLUSH_3");
        Assert.Equal("pink3", Attachment("face", "xoa_pink"));

        Game.Step("wheel=270", "EYEBROW_3");
        // While the button is locked, the eyebrows stay ebL0, nothing is saved and the video
        // dialog is created.
        Assert.Equal("ebL0", Attachment("face", "xoa_ebL"));
        Assert.False(PlayerPrefs.HasKey("xoa_ebL"));
        Assert.NotNull(Game.Find("AdsDialog(Clone)"));

        // "Yes" plays the video and "2s" lets it finish; pressing the button again then applies
        // it.
        Game.Step("Yes", "2s", "EYEBROW_3");
        Assert.Equal("ebL3", Attachment("face", "xoa_ebL"));
        Assert.Equal("ebR3", PlayerPrefs.GetString("xoa_ebR"));
    }

    [Fact]
    public void HairScreenLoadsTheChosenStyleAndColoursIt()
    {
        Host.Start();
        PlayerPrefs.SetString("hairType", "7");
        PlayerPrefs.SetString("hairColor", "R");
        Host.Open("HairTypeAndColor");

        // Loading the screen removes both saved hair keys.
        Assert.False(PlayerPrefs.HasKey("hairType") || PlayerPrefs.HasKey("hairColor"));
        List<GameObject> buttons = Buttons("hairBtn_");
        Assert.Equal(36, buttons.Count);
        int[] turned = { 2, 3, 6, 9, 11, 21, 22, 35 };
        // These button numbers are turned to 270°; the rest stay at 0. Angles are compared to 2
        // decimal places.
        Assert.All(buttons, b => Assert.Equal(turned.Contains(int.Parse(b.name.Split('_')[1])) ? 270 : 0, b.transform.localEulerAngles.z, 2));

        string[] parts = { "hair", "hairBack", "hairPanel" };
        Game.Step("hairBtn_4");
        Assert.Equal("4", PlayerPrefs.GetString("hairType"));
        // Each part loads its own skeleton data for the style: U, B or D.
        Assert.Equal(new[] { "03_hairU4", "03_hairB4", "03_hairD4" }, parts.Select(p => Game.Find(p).GetComponent<SkeletonAnimation>().skeletonDataAsset.name));
        Assert.All(parts, p => Assert.Equal("hair4_0", Skel(p).Skin.Name));

        Game.Step("wheel=80");
        // Worked example: 80° stops at 80, which is G; 25° stops at 40, which is B; 345° rounds to
        // 360 and wraps to BL.
        Assert.Equal("G", PlayerPrefs.GetString("hairColor"));
        Assert.All(parts, p => Assert.Equal("hair4_G", Attachment(p, "hair")));
        Assert.True(Game.Find("whiteBtn").activeSelf);

        // ColorWhite puts the uncoloured skin back and removes whiteBtn.
        Game.Step("ColorWhite");
        Assert.All(parts, p => Assert.Equal("hair4_0", Attachment(p, "hair")));
        Assert.Null(Game.Find("whiteBtn"));
    }

    // The wheel stops at the nearest 40°; each stop has its colour, and near 360° it wraps to the first one.
    [Theory]
    [InlineData(15, "BL")]
    [InlineData(25, "B")]
    [InlineData(80, "G")]
    [InlineData(345, "BL")]
    public void WheelAngleGivesOneHairColour(int angle, string color)
    {
        Open("HairTypeAndColor");
        Game.Step("hairBtn_4", "wheel=" + angle);
        Assert.Equal(color, PlayerPrefs.GetString("hairColor"));
        Assert.Equal("hair4_" + color, Skel("hair").Skin.Name);
    }

    // Styles 30 to 35 have no back hair: that part is left without a skeleton and colouring passes it by.
    [Fact]
    public void HairStyleWithoutBackHairLeavesThatPartEmptyAndStillColoursTheRest()
    {
        Open("HairTypeAndColor");
        Game.Step("hairBtn_30", "wheel=80");

        Assert.Null(Skel("hairBack"));
        Assert.Equal("hair30_G", Skel("hair").Skin.Name);
        Assert.Equal("hair30_G", Skel("hairPanel").Skin.Name);
    }

    [Fact]
    public void FairyChoiceSavesAndRemovesTheFairyKey()
    {
        Open("IfFairyControl");
        Game.Step("SetFairyKey");
        Assert.True(PlayerPrefs.HasKey("isFairy"));
        Game.Step("DeleteFairyKey");
        Assert.False(PlayerPrefs.HasKey("isFairy"));
    }

    [Fact]
    public void FaceSwapMapsTheFaceSlotOntoFace1sRegion()
    {
        Open("Test");
        var face = (RegionAttachment)Skel("face").FindSlot("face").Attachment;
        Assert.Equal("face", face.Name);
        // Assert.Same requires the exact region object from the face1 atlas, not an equal copy.
        Assert.Same(Resources.Load<SpineAtlasAsset>("Sprites/ReplaceImage/face1_Atlas").GetAtlas().FindRegion("face"), face.Region);
    }

    [Fact]
    public void FaceSwapEmptiesTheSlotWhenTheAtlasHasNoFaceRegion()
    {
        Host.Start();
        // The loader is replaced between Start and Open, so face1_Atlas loads as an empty atlas
        // while every other path loads as usual.
        Resources.loader = path => path.EndsWith("face1_Atlas") ? new Object[] { new SpineAtlasAsset(new Atlas()) } : Art.Load(path);
        Host.Open("Test");
        Assert.Null(Skel("face").FindSlot("face").Attachment);
    }

    [Fact]
    public void AlphaEventSetIgnoresTapsOnMostlyClearPixels()
    {
        Open("AlphaEventSet");
        Assert.Equal(0.5f, Game.Find("image").GetComponent<Image>().alphaHitTestMinimumThreshold);
    }
}
