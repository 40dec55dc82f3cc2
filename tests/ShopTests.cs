/*
 * Exercises the shop through its on-screen buttons on a save already past the intro. OpenShop tops
 * up the Currency total and opens the shop, Cost reads the price text of a shown item, and
 * Presents and Progress read back the balance and achievement progress after each click. Tests
 * cover buying upgrade levels, buying and wearing hats, the not-enough-money popup, the
 * affordability badge and buying everything. The last test checks how forced upgrade levels change
 * the player's physics, the boost recharge and the creature counts.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The shop, its indicators, and what upgrades change.</summary>
public class ShopTests : SceneTest
{
    StatsManager Stats { get { return StatsManager.Instance; } }
    float Presents { get { return Stats.FromTotalsArray(StatsManager.StatType.Currency); } }
    float Progress(string achievement) { return UM_GameServiceManager.Instance.GetAchievementProgress(achievement); }

    public ShopTests()
    {
        PastIntro();
    }

    void OpenShop(int presents)
    {
        Stats.ModifyTotalsArray(StatsManager.StatType.Currency, presents);
        // The Shop click must succeed, so the test fails early if the button cannot be reached
        // from the current screen.
        Assert.True(Game.Click("Shop"));
    }

    /// <summary>The texts of the index-th shown shop item.</summary>
    string Cost(int index) { return Game.Find("Content").transform.GetChild(index).GetComponent<ShopItem>().Cost.text; }

    [Fact]
    public void UpgradesAreBoughtLevelByLevelAtRisingPricesUpToMax()
    {
        // Level prices are 50, 150 and 400: 1000 - 50 = 950, then 950 - 150 = 800 and 800 - 400 =
        // 400; prices show as four digits, and MAX once all three lights are lit.
        OpenShop(1000);
        Assert.Equal("0050", Cost(0));
        Game.Click("Upgrade", 0);
        Assert.Equal(950, Presents);
        Assert.Equal("0150", Cost(0));
        Assert.Equal(ShopItem.Status.Upgrade_01, ShopManager.Instance.GetUpgradeStatus(0));
        Assert.Equal(100, Progress("achievement_purchase_an_upgrade"));
        Game.Click("Upgrade", 0);
        Assert.Equal("0400", Cost(0));
        Game.Click("Upgrade", 0);
        Assert.Equal(400, Presents);
        Assert.Equal("MAX", Cost(0));
        Assert.True(Game.Find("Content").transform.GetChild(0).GetComponentsInChildren<UnityEngine.UI.Image>().Count(i => i.name == "Light") == 3);
        // A fourth click on a maxed item charges nothing and leaves the status at Upgrade_03.
        Game.Click("Upgrade", 0);
        Assert.Equal(400, Presents);
        Assert.Equal(ShopItem.Status.Upgrade_03, ShopManager.Instance.GetUpgradeStatus(0));
        // Each upgrade level adds about 5.55556, one eighteenth of 100, because six items at three
        // levels each reach 100 in the buy-everything test; three levels give about 16.667.
        Assert.Equal(3 * 5.55556f, Progress("achievement_unstoppable"), 3);
        NoExceptions();
    }

    [Fact]
    public void HatsAreBoughtOnceThenWornOneAtATimeByThePlayer()
    {
        OpenShop(300);
        Game.Click("Hats");
        // Upgrade buttons cannot be clicked while the Hats tab is shown, and become clickable
        // again after switching back to Upgrades.
        Assert.False(Game.Click("Upgrade"));
        Game.Click("Hat", 0);
        // The first hat costs 100 (300 to 200) and the second 150 (200 to 50); choosing an owned
        // hat again costs nothing and only swaps what the player wears.
        Assert.Equal(200, Presents);
        Assert.Equal("OWNED", Cost(0));
        // A newly bought hat is instantiated as the player's last child.
        Assert.Equal("HatBobble(Clone)", Player.Instance.transform.GetChild(Player.Instance.transform.childCount - 1).name);
        Game.Click("Hat", 1);
        Assert.Equal(50, Presents);
        Assert.Single(Player.Instance.GetComponentsInChildren<Transform>(), t => t.name.StartsWith("Hat"));
        Assert.Equal("HatTop", ShopManager.Instance.GetCurrentHat().name);
        Game.Click("Hat", 0);
        Assert.Equal(50, Presents);
        Assert.Equal("HatBobble", ShopManager.Instance.GetCurrentHat().name);
        // Each hat bought adds about 16.6667, one sixth of 100, to the happy-shopper achievement,
        // and a hat purchase alone completes the purchase-an-upgrade achievement.
        Assert.Equal(2 * 16.6667f, Progress("achievement_happy_shopper"), 3);
        Assert.Equal(100, Progress("achievement_purchase_an_upgrade"));
        Game.Wait(0.1f);
        // After a short wait exactly one Hat child remains, so the previously worn hat does not
        // linger on the player.
        Assert.Single(Player.Instance.GetComponentsInChildren<Transform>(), t => t.name.StartsWith("Hat"));
        Game.Click("Upgrades");
        Assert.True(Game.Click("Upgrade"));
    }

    [Fact]
    public void TooLittleMoneyOpensThePopupAndBuysNothing()
    {
        // 20 presents are below the 50 needed for the first level, so the popup opens and nothing
        // is charged or changed.
        OpenShop(20);
        Game.Click("Upgrade", 0);
        Assert.True(Shown("Popup"));
        Assert.Equal(20, Presents);
        Assert.Equal(ShopItem.Status.None, ShopManager.Instance.GetUpgradeStatus(0));
        Game.Click("PopupClose");
        Assert.False(Shown("Popup"));
    }

    [Fact]
    public void IndicatorsShowWhileAnythingIsAffordable()
    {
        Assert.False(Shown("ShopBadgeText"));
        // Two rewarded ads at 25 each give exactly 50, enough for the first 50-price level, which
        // turns the badge on; spending it leaves nothing affordable, and the badge is off after
        // the shop closes.
        Game.Click("WatchAd");
        Game.Click("WatchAd");
        Assert.Equal(50, Presents);
        Assert.True(Shown("ShopBadgeText"));
        Game.Click("Shop");
        Game.Click("Upgrade", 0);
        Game.Click("ShopClose");
        Assert.False(Shown("ShopBadgeText"));
    }

    [Fact]
    public void BuyingEverythingCompletesTheFullUpgradeAndAllHatsAchievements()
    {
        OpenShop(7000);
        for (int i = 0; i < 6; i++)
            for (int level = 0; level < 3; level++) Game.Click("Upgrade", i);
        Game.Click("Hats");
        for (int i = 0; i < 6; i++) Game.Click("Hat", i);
        // Eighteen upgrade levels total 5475 and six hats 1500, so 25 of the 7000 remain.
        Assert.Equal(7000 - 5475 - 1500, Presents);
        Assert.Equal(100, Progress("achievement_unstoppable"));
        Assert.Equal(100, Progress("achievement_happy_shopper"));
    }

    [Fact]
    public void UpgradeLevelsSetThePlayersBounceAndFrictionTheBoostAndTheCreatureCounts()
    {
        ShopManager shop = ShopManager.Instance;
        // Levels are written straight into the shop status without spending presents, then a run
        // is started so the player picks them up.
        shop.UpdateShopItemStatus(ShopItem.Category.Upgrade, (int)UpgradeManager.UpgradeItems.RubberBones, ShopItem.Status.Upgrade_02);
        shop.UpdateShopItemStatus(ShopItem.Category.Upgrade, (int)UpgradeManager.UpgradeItems.OiledUp, ShopItem.Status.Upgrade_03);
        shop.UpdateShopItemStatus(ShopItem.Category.Upgrade, (int)UpgradeManager.UpgradeItems.BoostRecharge, ShopItem.Status.Upgrade_01);
        shop.UpdateShopItemStatus(ShopItem.Category.Upgrade, (int)UpgradeManager.UpgradeItems.SmallDinoFood, ShopItem.Status.Upgrade_03);
        shop.UpdateShopItemStatus(ShopItem.Category.Upgrade, (int)UpgradeManager.UpgradeItems.RareDinoFood, ShopItem.Status.Upgrade_01);
        ToGame();
        Launch();
        Game.Wait(2);
        Game.Tap();
        PhysicMaterial m = Player.Instance.GetComponent<Collider>().material;
        // With RubberBones at level 2 and OiledUp at level 3 the player's collider material has
        // bounciness 0.7 and dynamic friction 0.1.
        Assert.Equal(0.7f, m.bounciness);
        Assert.Equal(0.1f, m.dynamicFriction);

        UntilGameOver();
        Game.Click("Restart");
        Game.Wait(2);
        Launch();
        Game.Wait(2);
        Game.Tap();
        Game.Wait(0.3f);
        Game.Tap();
        Transform fill = Game.Find("BoostFill").transform;
        int frames = 0;
        // The step count is capped at 3000, so a fill that never reaches full ends the loop and
        // fails the range check instead of hanging.
        while (fill.localScale.y < 1 && frames < 3000) { Engine.Step(); frames++; }
        Assert.InRange(frames, 1300, 1340);

        Transform dynamics = Game.Find("Dynamics").transform;
        // The pool is captured once; each of the 600 steps counts active clones by name and keeps
        // the highest count seen at one time.
        GameObject[] pool = Enumerable.Range(0, dynamics.childCount).Select(i => dynamics.GetChild(i).gameObject).ToArray();
        int small = 0, rare = 0;
        for (int f = 0; f < 600; f++)
        {
            Engine.Step();
            small = System.Math.Max(small, pool.Count(g => g.activeSelf && g.name == "SmallDino(Clone)"));
            rare = System.Math.Max(rare, pool.Count(g => g.activeSelf && g.name == "RareDino(Clone)"));
        }
        // SmallDinoFood at level 3 gives 4 to 6 small dinos at once, and RareDinoFood at level 1
        // exactly one rare dino.
        Assert.InRange(small, 4, 6);
        Assert.Equal(1, rare);
    }
}
