using System.Linq;
using UnityEngine;
using Xunit;

public class StoreTests : GameTest
{
    // Carpenter, Lumberjack, Builder (locked) are characters; Oak, Pine, Ebony (locked) woods.
    static bool[] Chosen() => PurchaseManager.Instance.items.Select(i => i.selectImage.activeSelf).ToArray();

    [Fact]
    public void SelectMovesTheChoiceWithinItsTypeAndItHoldsWhenTheStoreOpensAgain()
    {
        Load(Navigation.LEVEL.PURCHASE);
        Click("Lumberjack");
        // Lumberjack replaces Carpenter. The wood choice, Oak, is untouched.
        Assert.Equal(new[] { false, true, false, true, false, false }, Chosen());
        Load(Navigation.LEVEL.GAMEPLAY);
        Load(Navigation.LEVEL.PURCHASE);
        Assert.Equal(new[] { false, true, false, true, false, false }, Chosen());
        Assert.Empty(EngineHost.Errors);
    }

    [Fact]
    public void SelectingALockedItemChangesNothing()
    {
        Load(Navigation.LEVEL.PURCHASE);
        Click("Builder");
        Click("Ebony");
        Assert.Equal(new[] { true, false, false, true, false, false }, Chosen());
        // Locked picks write no prefs.
        Assert.False(PlayerPrefs.HasKey("CHARACTER") || PlayerPrefs.HasKey("WOOD"));
    }

    [Fact]
    public void BonusEffectShowsTheValuesSpriteMovesUpThenParksInactiveForReuse()
    {
        BonusScoreHandler bonus = BonusScoreHandler.Instance;
        bonus.ShowBonusEffect(2);
        PoolObject shown = bonus.activeBonusScoreObjectList.Single(o => o.gameObject.activeSelf);
        Assert.Equal("bonus2", shown.image.sprite.name);
        Run(0.25f);
        // Midway, the sprite has risen and is partly faded.
        Assert.InRange(shown.transform.localPosition.y, 1, 69);
        Assert.InRange(shown.image.color.a, 0.1f, 0.9f);
        Run(0.35f);
        Assert.False(shown.gameObject.activeSelf);
        // Parked off-screen at (100,100,100), transparent and inactive.
        Assert.Equal(new Vector3(100, 100, 100), shown.transform.position);
        Assert.Equal(0f, shown.image.color.a);
        bonus.ShowBonusEffect(9);
        // 9 shows bonus4, reusing the parked object.
        Assert.Equal("bonus4", shown.image.sprite.name);
    }

    [Fact]
    public void ThreeEffectsArePreloadedAndReusedAndNoneShowInTheTutorial()
    {
        BonusScoreHandler bonus = BonusScoreHandler.Instance;
        var pool = bonus.activeBonusScoreObjectList;
        // Three are preloaded, inactive and parented to the handler.
        Assert.True(pool.Count == 3 && pool.All(o => !o.gameObject.activeSelf && o.transform.parent == bonus.transform));
        GlobalData.isInTutorial = true;
        bonus.ShowBonusEffect(1);
        Assert.DoesNotContain(pool, o => o.gameObject.activeSelf);
        GlobalData.isInTutorial = false;
        // With three busy, the fourth request grows the pool. Once all have finished, a new
        // request reuses one and the count stays 4.
        for (int i = 1; i <= 4; i++) bonus.ShowBonusEffect(i);
        Assert.Equal(4, pool.Count(o => o.gameObject.activeSelf));
        Run(1f);
        bonus.ShowBonusEffect(1);
        Assert.Equal(4, pool.Count);
        Assert.Empty(EngineHost.Errors);
    }
}
