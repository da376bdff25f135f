/*
 * Drives the dress, wing, shoes, bag, background and pose screens through Host and Game, and
 * checks what each screen builds, saves to PlayerPrefs and shows on its Spine skeletons and UI
 * images. Tests that need keys from earlier screens use Open, which writes those keys between the
 * host's start and the scene's opening. The other tests call Game.Open directly. The small readers
 * (Part, Skin, Attachment, ColorOf, Played, Skeletons, Ui) look objects up by name in the open
 * scene, so they only work once a scene is open. Screens and SkinSlots are shared tables that the
 * theories index by position.
 */
using System.Collections.Generic;
using System.Linq;
using Spine.Unity;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// The dress, wing, shoes, bag, background and pose screens, as the example builds and runs them.
public class DressUpTests
{
    // The screens in the game's order; each puts back what the ones before it saved.
    static readonly string[] Screens = { "ChangeDress", "Princess_3_Fairy", "Princess_4", "ChangeBag", "ChangeBG", "ChangePose" };

    // The slots each screen colours with the saved skin colour.
    static readonly string[][] SkinSlots =
    {
        new[] { "body", "legR1", "legR2", "legL1", "legL2", "body2", "armR", "armL", "armRU", "armLU" },
        new[] { "hand", "handL", "handL1", "handR", "handR1" },
        new[] { "face", "face", "n", "xoa_lip_up", "xoa_lip_down", "earL", "earR", "xoa_eyelashR_down", "xoa_eyelashR_up",
            "xoa_eyelashL_down", "xoa_eyelashL_up", "xoa_eyelashL", "xoa_eyelashR", "xoa_eye_lineL", "xoa_eye_lineR" }
    };

    // A fresh start with the keys earlier screens saved, then the scene.
    static void Open(string scene, params (string key, object value)[] saved)
    {
        // The keys are written after Host.Start and before Host.Open, so they are already in place
        // when the scene starts and reads them.
        Host.Start();
        foreach (var (key, value) in saved)
        {
            // Ints go through SetInt and every other value is cast to string. For example,
            // ("raceIndex", 2) is stored as an int and ("nowBgType", "5") as a string. A value of
            // any other type would throw InvalidCastException at the cast.
            if (value is int number)
            {
                PlayerPrefs.SetInt(key, number);
            }
            else
            {
                PlayerPrefs.SetString(key, (string)value);
            }
        }
        Host.Open(scene);
    }

    static SkeletonAnimation Part(string name)
    {
        // GameObject.Find returns null when no active object has the name, so a missing part shows
        // up here as a NullReferenceException rather than as an assertion failure.
        return Game.Find(name).GetComponent<SkeletonAnimation>();
    }

    static string Skin(string part)
    {
        // A skeleton with no skin set reports "default", which is the name the assertions expect
        // for a part that is still untouched.
        return Part(part).skeleton.Skin?.Name ?? "default";
    }

    static string Attachment(string part, string slot)
    {
        // The ?. only covers a slot that shows nothing; it does not cover an unknown slot name.
        return Part(part).skeleton.FindSlot(slot).Attachment?.Name;
    }

    static Color ColorOf(string part, string slot)
    {
        Spine.Slot s = Part(part).skeleton.FindSlot(slot);
        // Rebuilds a Color from the slot's four channel fields so Assert.Equal can compare it with
        // the values from Init.HexToColor.
        return new Color(s.r, s.g, s.b, s.a);
    }

    static List<string> Played()
    {
        // These are the names of the clips recorded on the AudioManager's AudioSource, in order.
        // The tests use them to count the click sounds a step produced.
        return Game.Find("AudioManager").GetComponent<AudioSource>().played.Select(c => c.name).ToList();
    }

    static IEnumerable<SkeletonAnimation> Skeletons()
    {
        // Returns the active SkeletonAnimation components on body and under it, with body's own
        // included; the animation assertions run over all of them.
        return Game.Find("body").GetComponentsInChildren<SkeletonAnimation>();
    }

    static T Ui<T>(string name) where T : Component
    {
        return Game.Find(name).GetComponent<T>();
    }

    [Fact]
    public void DressScreenMakesFortyButtonsAndPutsTheChosenDressOn()
    {
        Game.Open("ChangeDress");
        GameObject[] buttons = Game.Named("dressBtn_");
        Assert.Equal(40, buttons.Length);
        // Exactly the odd-numbered dress buttons carry an ItemLock. dressBtn_4 has none, since 4 %
        // 2 == 0, so one step is enough to choose it.
        Assert.All(buttons, b => Assert.Equal(int.Parse(b.name.Split('_')[1]) % 2 == 1, b.GetComponent<ItemLock>() != null));
        // dressId already reads "0" before any choice is made.
        Assert.Equal("0", PlayerPrefs.GetString("dressId"));

        Game.Step("dressBtn_4");

        Assert.Equal("4", PlayerPrefs.GetString("dressId"));
        Assert.Equal("dress4", Skin("dress"));
        Assert.Equal("dress4", Attachment("dress", "dress"));
        // There must be exactly one heart, and its parent is the chosen button.
        Assert.Equal("dressBtn_4", Game.Named("heart").Single().transform.parent.name);
        // One choice produces exactly one click sound.
        Assert.Equal(new[] { "click" }, Played());
    }

    [Fact]
    public void WingScreenMakesTwentyFiveButtonsAndPutsTheChosenWingOn()
    {
        // The button names must run wingBtn_1 to wingBtn_25 in scene order, with no wingBtn_0.
        Open("Princess_3_Fairy", ("isFairy", 0), ("wingBtn_6_lock", 0));
        Assert.Equal(Enumerable.Range(1, 25).Select(i => "wingBtn_" + i), Game.Named("wingBtn_").Select(b => b.name));
        Assert.Equal("0", PlayerPrefs.GetString("wingId"));

        Game.Step("wingBtn_6");

        Assert.Equal("6", PlayerPrefs.GetString("wingId"));
        Assert.Equal("wing6", Skin("wing"));
        Assert.Equal("wing6", Attachment("wing", "wing"));
    }

    // Choosing shoes puts the body's slots back to setup colours; InitLastScene then puts the skin colour back.
    [Fact]
    public void ShoesScreenPutsTheChosenShoesOnAndKeepsTheSavedSkinColour()
    {
        Open("Princess_4", ("raceIndex", 2));
        Assert.Equal(30, Game.Named("shoesBtn_").Length);
        // The content width is one 166 plus 30 steps of 166 + 157. That gives (166 + 157) * 30 +
        // 166 = 9856, and the height is 200.
        Assert.Equal(new Vector2((166 + 157) * 30 + 166, 200).ToString(), Ui<RectTransform>("content").sizeDelta.ToString());

        Game.Step("shoesBtn_2");

        Assert.Equal("2", PlayerPrefs.GetString("shoesId"));
        Assert.Equal("s2", Skin("body"));
        Assert.Equal("s2", Attachment("body", "shoeL"));
        // raceIndex 2 stands for 0xFDC7BE. Skip(1) drops the part name that starts each SkinSlots
        // row, which leaves body's nine slots.
        Assert.All(SkinSlots[0].Skip(1), slot => Assert.Equal(Init.HexToColor(0xFDC7BE), ColorOf("body", slot)));
    }

    [Fact]
    public void BagScreenPutsTheChosenBagOnAndShowsTheGlovesToChooseFrom()
    {
        // Bag mode comes first, with 25 active bag_ buttons and no active glove_ buttons, since
        // Game.Named passes over inactive objects.
        Open("ChangeBag", ("bag_2_lock", 0), ("glove_4_lock", 0));
        Assert.Equal(25, Game.Named("bag_").Length);
        Assert.Empty(Game.Named("glove_"));

        Game.Step("bag_2");

        Assert.Equal("2", PlayerPrefs.GetString("nowBagType"));
        // bag_2 saves nowBagType "2" and shows the attachment bagL2 on both the bag and the
        // bagBelt skeletons.
        Assert.Equal(new[] { "bagL2", "bagL2" }, new[] { Attachment("bag", "bag"), Attachment("bagBelt", "bagBelt") });

        // heart is read before the switch, and the assertion below expects ChangeBtnType=false to
        // have moved it to (100, 100, 100).
        Transform heart = Game.Find("heart").transform;
        Game.Step("ChangeBtnType=false");
        Assert.Equal((Vector3.one * 100).ToString(), heart.position.ToString());
        Game.Step("glove_4");

        // After the switch the bag buttons drop out of the active set and the 25 glove buttons
        // take their place.
        Assert.Empty(Game.Named("bag_"));
        Assert.Equal(25, Game.Named("glove_").Length);
        Assert.Equal("4", PlayerPrefs.GetString("nowGloveType"));
        Assert.Equal("glove4", Attachment("glove", "glove"));
    }

    [Fact]
    public void BackgroundScreenFadesToTheChosenBackgroundAndTheSameOneAgainChangesNothing()
    {
        Game.Open("ChangeBG");
        // The background names run bg_0 to bg_30, 31 in all.
        Assert.Equal(Enumerable.Range(0, 31).Select(i => "bg_" + i), Game.Named("bg_").Select(b => b.name));

        Game.Step("bg_2");

        Assert.Equal("2", PlayerPrefs.GetString("nowBgType"));
        // bg takes the new sprite at once, and the fade is then seen on bgTemp.
        Assert.Equal("bg2", Ui<Image>("bg").sprite.name);
        Assert.True(Ui<ParticleSystem>("startVFX").isPlaying);
        Game.Step("1s");
        // One second in, bgTemp is part-way through its fade. After the second second it holds bg2
        // fully opaque.
        Assert.InRange(Ui<Image>("bgTemp").color.a, 0.01f, 0.99f);
        Game.Step("1s");
        Assert.Equal("bg2", Ui<Image>("bgTemp").sprite.name);
        Assert.Equal(Color.white, Ui<Image>("bgTemp").color);

        // Choosing the background already shown adds no second click and leaves bgTemp opaque.
        Game.Step("bg_2");

        Assert.Equal(new[] { "click" }, Played());
        Assert.Equal(Color.white, Ui<Image>("bgTemp").color);
        Assert.All(Skeletons(), s => Assert.Equal("0_idle", s.AnimationState.GetCurrent(0).Animation.Name));
    }

    [Fact]
    public void PoseScreenPutsTheSavedBackgroundBackAndPlaysTheChosenPoseOnEverySkeleton()
    {
        // nowBgType is saved as a string, and the pose screen shows bg5 as soon as it opens.
        Open("ChangePose", ("nowBgType", "5"));
        Assert.Equal("bg5", Ui<Image>("bg").sprite.name);

        Game.Step("pose_3");

        // pose_3 switches every skeleton under body to the pose3_idle animation.
        Assert.All(Skeletons(), s => Assert.Equal("pose3_idle", s.AnimationState.GetCurrent(0).Animation.Name));
        Assert.True(Ui<ParticleSystem>("startVFX").isPlaying);
    }

    // The photo frame is 675 design pixels wide, scaled to this screen's canvas width (1125 here, not 750).
    [Fact]
    public void ScreenshotIsShownForOneSecondThenFadesAndIsHiddenWithItsImagesWhiteAgain()
    {
        Game.Open("ChangePose");
        // The capture runs at a width of 1125. The finally block puts 750 back even if the step
        // fails, because all tests share one process-wide world.
        Screen.width = 1125;
        try
        {
            Game.Step("PrintScreenAndSave");
        }
        finally
        {
            Screen.width = 750;
        }
        GameObject dialog = Game.Find("printScreenDialog");
        Assert.True(dialog.activeSelf);
        // The captured sprite is as wide as the screen was during the step.
        Assert.Equal(1125, Game.Find("photo").GetComponent<Image>().sprite.texture.width);
        Vector2 frame = Game.Find("frame").GetComponent<RectTransform>().sizeDelta;
        // 675 * 1125 / 750 = 1012.5. The height of 1100 is not scaled. x is rounded to two places
        // so that float error does not fail the comparison.
        Assert.Equal((1012.5, 1100.0), (System.Math.Round(frame.x, 2), (double)frame.y));
        Image[] images = dialog.GetComponentsInChildren<Image>();

        // Step times add up: every image is still opaque at 0.9s and part-faded at 1.9s. By 3.1s
        // the dialog is hidden and every image is back to white.
        Game.Step("0.9s");
        Assert.All(images, i => Assert.Equal(1f, i.color.a));
        Game.Step("1s");
        Assert.All(images, i => Assert.InRange(i.color.a, 0.01f, 0.99f));
        Game.Step("1.2s");

        Assert.False(dialog.activeSelf);
        Assert.All(images, i => Assert.Equal(Color.white, i.color));
    }

    [Theory]
    [InlineData(true, "Princess_3_Fairy", typeof(ChangeWing))]
    [InlineData(false, "Princess_4", typeof(ChangeShoes))]
    public void AfterTheDressAFairyGoesToTheWingsAndAnyoneElseToTheShoes(bool fairy, string scene, System.Type screen)
    {
        // With SetFairyKey, the NextScene step from the dress screen leads to Princess_3_Fairy run
        // by ChangeWing. Without it, the step leads to Princess_4 run by ChangeShoes.
        Game.Open("IfFairyControl");
        if (fairy)
        {
            Game.Step("SetFairyKey");
        }

        Game.Step("ChangeDress", "NextScene");

        Assert.Equal(scene, SceneManager.GetActiveScene().name);
        // Scenes.script is checked for the exact controller type the new scene runs.
        Assert.IsType(screen, Scenes.script);
    }

    // A change of bag or background plays one random animation of the body's on every skeleton, then idle.
    [Theory]
    [InlineData("ChangeBag", "bag_1")]
    [InlineData("ChangeBG", "bg_2")]
    public void ChangingBagOrBackgroundPlaysOneRandomAnimationThenIdleOnEverySkeleton(string scene, string button)
    {
        Game.Open(scene);

        Game.Step(button);

        // Whatever animation body is playing must exist in body's own skeleton data. Every
        // skeleton must play that same one without looping, and after 2s all of them are back on a
        // looping 0_idle.
        string played = Part("body").AnimationState.GetCurrent(0).Animation.Name;
        Assert.NotNull(Part("body").skeleton.Data.FindAnimation(played));
        Assert.All(Skeletons(), s => Assert.Equal((played, false), (s.AnimationState.GetCurrent(0).Animation.Name, s.AnimationState.GetCurrent(0).Loop)));
        Game.Step("2s");
        Assert.All(Skeletons(), s => Assert.Equal(("0_idle", true), (s.AnimationState.GetCurrent(0).Animation.Name, s.AnimationState.GetCurrent(0).Loop)));
    }

    public static IEnumerable<object[]> EveryScreenAndRace()
    {
        // Each row holds a raceIndex, its skin colour as 0xRRGGBB and its eyebrow suffix; races 1
        // and 3 share "6". Crossed with the six Screens, this gives 24 cases.
        var races = new[] { (0, 0xFFFFFF, "0"), (1, 0x513228, "6"), (2, 0xFDC7BE, "7"), (3, 0xD78E6D, "6") };
        return Screens.SelectMany(s => races.Select(r => new object[] { s, r.Item1, r.Item2, r.Item3 }));
    }

    // Each raceIndex gives its skin colour to the body, hand and face slots and its own eyebrows.
    [Theory]
    [MemberData(nameof(EveryScreenAndRace))]
    public void SavedSkinColourIsPutBackOnBodyHandsAndFace(string scene, int raceIndex, int rgb, string eyebrows)
    {
        Open(scene, ("raceIndex", raceIndex));

        foreach (string[] part in SkinSlots)
        {
            // part[0] names the skeleton, and every slot after it must take the race colour. In
            // the face row, the second "face" is the slot.
            Assert.All(part.Skip(1), slot => Assert.Equal(Init.HexToColor(rgb), ColorOf(part[0], slot)));
        }
        // Both eyebrow slots take the race's suffix, for example ebL6 and ebR6 for raceIndex 1.
        Assert.Equal(new[] { "ebL" + eyebrows, "ebR" + eyebrows }, new[] { Attachment("face", "xoa_ebL"), Attachment("face", "xoa_ebR") });
    }

    // Everything saved before a screen is put back on it: makeup (a saved lip is white whatever the
    // skin), hair, then from the wings on the dress, from the bag on the shoes and (fairy only) the
    // wings, from the background on the bag and gloves, and on the pose screen the background.
    [Theory]
    [InlineData(0, true)]
    [InlineData(1, true)]
    [InlineData(2, true)]
    [InlineData(3, true)]
    [InlineData(3, false)]
    [InlineData(4, true)]
    [InlineData(4, false)]
    [InlineData(5, true)]
    [InlineData(5, false)]
    public void SavedLookIsCarriedToTheLaterScreens(int screen, bool fairy)
    {
        // Only xoa_ebL is saved, so xoa_ebR is expected to be ebR6, the race-1 eyebrow, rather
        // than anything else saved.
        var saved = new List<(string, object)>
        {
            ("raceIndex", 1), ("xoa_lenL", "lenL3"), ("xoa_ebL", "ebL9"), ("xoa_lip_up", "lip_up5"), ("xoa_lip_down", "lip_down5"),
            ("xoa_eye_blushR", "eye_blushR2"), ("hairType", "4"), ("hairColor", "G"), ("dressId", "3"), ("shoesId", "2"),
            ("wingId", "6"), ("nowBagType", "7"), ("nowGloveType", "8"), ("nowBgType", "5")
        };
        if (fairy)
        {
            saved.Add(("isFairy", 0));
        }
        Open(Screens[screen], saved.ToArray());

        Assert.Equal(new[] { "lenL3", "ebL9", "ebR6", "lip_up5", "lip_down5", "eye_blushR2" },
            new[] { "xoa_lenL", "xoa_ebL", "xoa_ebR", "xoa_lip_up", "xoa_lip_down", "xoa_eye_blushR" }.Select(s => Attachment("face", s)));
        Assert.Equal(Color.white, ColorOf("face", "xoa_lip_up"));
        // The nose slot n still takes race 1's colour, 0x513228.
        Assert.Equal(Init.HexToColor(0x513228), ColorOf("face", "n"));
        foreach (string hair in new[] { "hair", "hairBack", "hairPanel" })
        {
            Assert.Equal("hair4_G", Skin(hair));
        }
        // Screen index 0 is ChangeDress and 5 is ChangePose. Shoes first appear at index 3
        // (ChangeBag), and the wings there also need fairy, so the case (3, false) expects
        // "default".
        Assert.Equal(screen >= 1 ? "dress3" : "default", Skin("dress"));
        Assert.Equal(screen >= 3 ? "s2" : "default", Skin("body"));
        Assert.Equal(screen >= 3 && fairy ? "wing6" : "default", Skin("wing"));
        Assert.Equal(screen >= 4 ? "bagL7" : "default", Skin("bag"));
        Assert.Equal(screen >= 4 ? "bagL7" : "default", Skin("bagBelt"));
        Assert.Equal(screen >= 4 ? "glove8" : "default", Skin("glove"));
        // Before the pose screen, bg has no sprite, so sprite?.name is null.
        Assert.Equal(screen >= 5 ? "bg5" : null, Ui<Image>("bg").sprite?.name);
    }
}
