using System.Linq;
using Spine.Unity;
using UnityEngine;
using Xunit;

public class DressUpTests
{
    [Fact]
    public void DressScreenMakesFortyButtonsWithTheOddOnesLockedAndPutsTheChosenDressOn()
    {
        Game.Open("ChangeDress");
        GameObject[] buttons = Game.Named("dressBtn_");
        Assert.Equal(40, buttons.Length);
        Assert.All(buttons, b => Assert.Equal(int.Parse(b.name.Split('_')[1]) % 2 == 1, b.GetComponent<ItemLock>() != null));

        Game.Step("dressBtn_4");

        Assert.Equal("4", PlayerPrefs.GetString("dressId"));
        Assert.Equal("dress4", Game.Find("dress").GetComponent<SkeletonAnimation>().skeleton.Skin.Name);
    }
}
