/*
 * Drives the crown, earring, necklace and pony screens, and checks their scroll buttons, the
 * diamonds placed on a jewel and the pony's Spine skins. The jewel screens switch between jewel
 * buttons and diamond buttons through the ChangeBtnType step. The placed diamonds are read back as
 * the jewel's children and compared with (x, y, scale) triples in AssertDiamonds. Content,
 * Children and AssertButtons read objects by name from the open scene, and Content counts only
 * active children. One test reads the screen's private diamondPrefab field by reflection.
 */
using System.Globalization;
using System.Linq;
using System.Reflection;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class JewelPonyTests
{
    [Fact]
    public void CrownScreenSetsTheCrownAndPutsTheChosenDiamondOnEachOfItsPlaces()
    {
        Game.Open("ChangeCrown");
        // content holds 46 children: the 10 jewel buttons plus the 36 diamond buttons. Only the 10
        // jewel buttons are active, and the odd-numbered ones carry an ItemLock.
        Assert.Equal(46, Game.Find("content").transform.childCount);
        Assert.All(Content(), b => Assert.Equal(int.Parse(b.name.Split('_')[1]) % 2 == 1, b.GetComponent<ItemLock>() != null));
        Assert.Equal(10, Content().Length);

        Game.Step("crown_2");
        Transform heart = Game.Find("heart").transform;
        Game.Step("ChangeBtnType=false");
        Assert.Equal((Vector3.one * 100).ToString(), heart.position.ToString());
        Game.Step("diamond_5");

        Assert.Equal("2", Game.Find("jewel").GetComponent<Image>().sprite.name);
        // The crown has six places. For example, z 1.3 gives a diamond 45.5 wide and 54.6 high.
        AssertDiamonds("Diamon_5", 12.6f, -92.6f, 1.3f, -173.6f, 40.3f, 0.8f, -120, 123.4f, 0.8f, 11.5f, 195.9f, 1.2f,
            139.2f, 126.4f, 0.8f, 192, 45.5f, 0.8f);
        MonoBehaviour script = Scenes.script;
        // diamondPrefab is private, so reflection reads it to check that the prefab itself now has
        // the chosen diamond's sprite.
        var prefab = (GameObject)script.GetType().GetField("diamondPrefab", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(script);
        Assert.Equal("Diamon_5", prefab.GetComponent<Image>().sprite.name);
    }

    [Fact]
    public void EarringScreenSetsBothEarringsAndPutsTwoDiamondsOnThem()
    {
        Game.Open("ChangeEarrings");
        Assert.Equal(10, Content().Length);

        Game.Step("earring_2", "ChangeBtnType=false", "diamond_1");

        Assert.Equal("2", Game.Find("jewel").GetComponent<Image>().sprite.name);
        // The second earring shows the same jewel sprite as the first, and one diamond is placed
        // on each earring.
        Assert.Equal("2", Game.Find("otherEarring").GetComponent<Image>().sprite.name);
        AssertDiamonds("Diamon_1", -2, 26.5f, 1.2f, 355, 29, 1.2f);
    }

    [Fact]
    public void NecklaceScreenSetsTheNecklaceAndPutsItsThreeDiamondsOn()
    {
        Game.Open("ChangeNecklace");
        Assert.Equal(10, Content().Length);

        Game.Step("necklace_6", "ChangeBtnType=false", "diamond_2");

        Assert.Equal("6", Game.Find("jewel").GetComponent<Image>().sprite.name);
        // necklace_6 takes three diamonds, the first at scale 1.2 and the other two at 0.8.
        AssertDiamonds("Diamon_2", 12.3f, 88.5f, 1.2f, -26, 92.2f, 0.8f, 47, 96.6f, 0.8f);
    }

    [Fact]
    public void PonyScreenDressesAPartThenChoosesABackgroundAndTakesAScreenshot()
    {
        Game.Open("PonyControl");
        Assert.Equal(22, Content().Length);
        // The pony screen opens on its 22 hair buttons.
        Assert.All(Content(), b => Assert.StartsWith("hair_", b.name));

        Game.Step("typeBtn_2", "horn_4");
        Assert.Equal("Horn_4", Skin("horn"));

        Game.Step("nextBtn");
        // GameObject.Find returns null both for removed objects and for inactive ones, so these
        // checks cover either case.
        Assert.Null(Game.Find("nextBtn"));
        Assert.Null(Game.Find("typeBtns"));
        Assert.NotNull(Game.Find("printScreenBtn"));
        // After nextBtn the content holds the 31 background buttons.
        Assert.Equal(31, Content().Length);
        Assert.All(Content(), b => Assert.StartsWith("bg_", b.name));

        Game.Step("bg_4");
        Assert.Equal("bg4", Game.Find("bg").GetComponent<Image>().sprite.name);
        // bgTemp below full alpha means the fade is still under way.
        Assert.True(Game.Find("bgTemp").GetComponent<Image>().color.a < 1);
        Game.Step("3s");
        Assert.Equal("bg4", Game.Find("bgTemp").GetComponent<Image>().sprite.name);

        Game.Step("printScreenBtn");
        Assert.NotNull(Game.Find("photo").GetComponent<Image>().sprite);
        Game.Step("4s");
        // Four more seconds after the capture, no active printScreenDialog is left.
        Assert.Null(Game.Find("printScreenDialog"));
    }

    // Each jewel type has its own number of diamonds at its own places (odd types are unlocked by the video first).
    [Theory]
    [InlineData("ChangeEarrings", "earring_3", "2.38 -32.5 1.4 357 -30 1.4 2.38 -98.5 1.4 357 -96 1.4")]
    [InlineData("ChangeNecklace", "necklace_3", "-117.4 -78.8 1.2 -42.2 -57.4 1.2 44.8 -54.5 1.2 108.2 -101.7 1.2")]
    [InlineData("ChangeNecklace", "necklace_9", "3.1 88.8 0.8 3.1 44.1 0.8")]
    [InlineData("ChangeNecklace", "necklace_0", "0 -24.5 1.5")]
    public void EachJewelTypeTakesItsOwnDiamonds(string scene, string jewel, string places)
    {
        Game.Open(scene);
        // Odd jewel types are locked. The first click opens the video dialog, Yes and 3s unlock
        // the type, and the jewel step below then selects it.
        if (int.Parse(jewel.Split('_')[1]) % 2 == 1)
        {
            Game.Step(jewel, "Yes", "3s");
        }
        Game.Step(jewel, "ChangeBtnType=false", "diamond_0");

        // Parsing with InvariantCulture reads "2.38" the same under any locale. For necklace_0, "0
        // -24.5 1.5" means one diamond at (0, -24.5), 52.5 wide and 63 high.
        AssertDiamonds("Diamon_0", places.Split(' ').Select(x => float.Parse(x, CultureInfo.InvariantCulture)).ToArray());
    }

    // Destroy takes effect at the end of the frame, so the loop over the children removes every old diamond.
    [Theory]
    [InlineData("ChangeCrown", "crown_2", 6, "crown_4")]
    [InlineData("ChangeEarrings", "earring_0", 2, "earring_2")]
    [InlineData("ChangeNecklace", "necklace_6", 3, "necklace_8")]
    public void ANewDiamondReplacesEveryOldOneAndANewJewelRemovesThem(string scene, string jewel, int count, string other)
    {
        Game.Open(scene);
        // Choosing a second diamond keeps the count at the jewel's number of places (6, 2 or 3),
        // and every diamond shows the newer sprite.
        Game.Step(jewel, "ChangeBtnType=false", "diamond_1", "diamond_3");

        Transform[] diamonds = Diamonds();
        Assert.Equal(count, diamonds.Length);
        Assert.All(diamonds, d => Assert.Equal("Diamon_3", d.GetComponent<Image>().sprite.name));

        Game.Step("ChangeBtnType=true", other);
        // Switching back and choosing another jewel leaves jewel with no children.
        Assert.Empty(Diamonds());
    }

    // Spacing is 277 (necklace: 300) less the width of the first button shown: the jewel's, or the diamond's in diamond mode.
    [Theory]
    [InlineData("ChangeCrown", "crown_", 157, 3220, 152, 11022)]
    [InlineData("ChangeEarrings", "earring_", 157, 3220, 152, 11022)]
    [InlineData("ChangeNecklace", "necklace_", 180, 4000, 175, 13700)]
    public void SwitchingShowsTheJewelOrTheDiamondButtonsWithTheirSpacingAndWidth(string scene, string prefix,
        float spacing, float width, float diamondSpacing, float diamondWidth)
    {
        Game.Open(scene);
        // Crown spacing is 277 - 120 = 157 and diamond spacing is 277 - 125 = 152, so the first
        // jewel button is 120 wide and the first diamond button 125. The necklace gives 300 - 120
        // = 180 and 300 - 125 = 175.
        AssertButtons(prefix, 10, spacing, width);
        Game.Step("ChangeBtnType=false");
        AssertButtons("diamond_", 36, diamondSpacing, diamondWidth);
        Game.Step("ChangeBtnType=true");
        AssertButtons(prefix, 10, spacing, width);
    }

    // A step whose value after '=' is not one (a typo) says what was wrong and changes nothing.
    [Fact]
    public void StepWithAMistypedValueSaysSoAndChangesNothing()
    {
        Game.Open("ChangeCrown");

        // Host.Step is called directly because it returns the error text, while Game.Step would
        // fail the test on anything but null.
        Assert.Equal("not an angle: abc", Host.Step("wheel=abc"));
        Assert.StartsWith("ChangeBtnType=flase: ", Host.Step("ChangeBtnType=flase"));
        // After both bad steps, the buttons and their layout are unchanged.
        AssertButtons("crown_", 10, 157, 3220);
    }

    [Theory]
    [InlineData(0, "hair_", 22, "Hair_2", "hair_down", "hair_up")]
    [InlineData(1, "wing_", 30, "Wing_2", "wing_down", "wing_up")]
    [InlineData(2, "horn_", 33, "Horn_2", "horn")]
    [InlineData(3, "boot_", 24, "Boots_2", "boots_down", "boots_up")]
    [InlineData(4, "tail_", 24, "Tail_2", "tail")]
    public void APonyTypeButtonStandsOutShowsItsButtonsAndTheyDressOnlyItsParts(int type, string prefix, int count, string skin,
        params string[] parts)
    {
        Game.Open("PonyControl");
        Game.Step("typeBtn_4", "typeBtn_" + type, prefix + "2");

        for (int i = 0; i < 5; i++)
        {
            GameObject button = Game.Find("typeBtn_" + i);
            // The chosen type button is scaled to 1.3 and opaque, and the other four stay at scale
            // 1 with alpha 0.7.
            Assert.Equal((Vector3.one * (i == type ? 1.3f : 1)).ToString(), button.transform.localScale.ToString());
            Assert.Equal(i == type ? 1 : 0.7f, button.GetComponent<Image>().color.a);
        }
        // Spacing is 100 and width is 280 per button plus 180. For hair that is 280 * 22 + 180 =
        // 6340.
        AssertButtons(prefix, count, 100, 280 * count + 180);
        foreach (Transform part in Children("pony"))
        {
            // Only the listed parts of pony take the chosen skin; every other child stays
            // "default".
            Assert.Equal(parts.Contains(part.name) ? skin : "default", Skin(part.name));
        }
    }

    // The first change kills a tween not made yet; the same background again does nothing; a new one mid-fade
    // ends the old fade (bgTemp takes the old background) and fades again.
    [Fact]
    public void PonyBackgroundChangesOnceFromNothingAndNotAgainForTheSameOne()
    {
        Game.Open("PonyControl");
        Game.Step("nextBtn", "bg_4", "3s");
        AudioSource audio = Game.Find("AudioManager").GetComponent<AudioSource>();
        // The clip count is taken before the repeat so that the next step can be shown to add no
        // click.
        int clicks = audio.played.Count;

        Game.Step("bg_4");
        Assert.Equal(clicks, audio.played.Count);
        Assert.Equal(1, Game.Find("bgTemp").GetComponent<Image>().color.a);

        Game.Step("bg_2", "bg_6");
        Assert.Equal("bg6", Game.Find("bg").GetComponent<Image>().sprite.name);
        // After bg_2 then bg_6, bg shows bg6 while bgTemp still holds bg2. Once the fade ends,
        // bgTemp holds bg6.
        Assert.Equal("bg2", Game.Find("bgTemp").GetComponent<Image>().sprite.name);
        Game.Step("3s");
        Assert.Equal("bg6", Game.Find("bgTemp").GetComponent<Image>().sprite.name);
    }

    // The active buttons in the scroll content.
    static GameObject[] Content()
    {
        // Only the direct children of content count, and only those that are active themselves.
        return Children("content").Select(t => t.gameObject).Where(go => go.activeSelf).ToArray();
    }

    static Transform[] Diamonds()
    {
        // The placed diamonds are the jewel's direct children.
        return Children("jewel");
    }

    static Transform[] Children(string name)
    {
        Transform t = Game.Find(name).transform;
        // Returns the direct children in sibling order, whether active or not.
        return Enumerable.Range(0, t.childCount).Select(t.GetChild).ToArray();
    }

    static string Skin(string part)
    {
        Spine.Skin skin = Game.Find(part).GetComponent<SkeletonAnimation>().skeleton.Skin;
        // A skeleton with no skin counts as "default", as in DressUpTests.
        return skin == null ? "default" : skin.Name;
    }

    static void AssertButtons(string prefix, int count, float spacing, float width)
    {
        Assert.Equal(count, Content().Length);
        Assert.All(Content(), b => Assert.StartsWith(prefix, b.name));
        GameObject content = Game.Find("content");
        // Spacing is compared to three decimal places, and the size through its string form with a
        // height of 200.
        Assert.Equal(spacing, content.GetComponent<HorizontalLayoutGroup>().spacing, 3);
        Assert.Equal(new Vector2(width, 200).ToString(), content.GetComponent<RectTransform>().sizeDelta.ToString());
    }

    // One diamond per (x, y, z): at (x, y), 35z wide and 35z times the diamond's height/width (120/100) high.
    static void AssertDiamonds(string sprite, params float[] places)
    {
        Transform[] diamonds = Diamonds();
        // Integer division ignores one or two trailing numbers that do not make a full triple.
        Assert.Equal(places.Length / 3, diamonds.Length);
        for (int i = 0; i < diamonds.Length; i++)
        {
            float z = places[3 * i + 2];
            // Positions and sizes are compared as strings, so only differences that show in the
            // default formatting fail the test.
            Assert.Equal(new Vector3(places[3 * i], places[3 * i + 1], 0).ToString(), diamonds[i].localPosition.ToString());
            Assert.Equal(new Vector2(35 * z, 35 * z * 1.2f).ToString(), diamonds[i].GetComponent<RectTransform>().sizeDelta.ToString());
            Assert.Equal(sprite, diamonds[i].GetComponent<Image>().sprite.name);
        }
    }
}
