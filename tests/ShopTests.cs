/*
 * Checks the shop's tabs and type buttons, buying and equipping weapons and skins, items up to
 * their caps, upgrades and what they do to the player, and how money labels and rewards follow.
 * Each test opens a Session from a JSON save, usually enters through the menu shop button, and
 * reads results from the save cell, MoneyController and the panels' texts and sprites. The
 * assertions show weapon and skin rows at 2 for the equipped row, 1 for owned but not equipped and
 * 0 for not owned. Some tests also check the save file on disk, or what a later round or a new
 * Session built from it shows.
 */
using System.IO;
using System.Linq;
using Invector;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The shop and its four tabs, and money.</summary>
public class ShopTests
{
    /// <summary>
    /// Read through SaveManager on each use, so it follows a save cell that was loaded again.
    /// </summary>
    static SaveCell Save => SaveManager.Instance.saveCell;
    static string Sprite(string name) => Session.Get<Image>(name).sprite.name;

    [Fact]
    public void TheShopOpensFromMenuGameAndPauseWithTabsThatFitAndClosesBackAndSaves()
    {
        using var game = new Session();
        game.Do("click MenuShopButton");
        Assert.True(Session.Shown("WeaponShopPanel") && Session.Shown("SkinsTab") && Session.Shown("ShopCloseButton"));
        game.Do("click ItemsTab");
        Assert.True(Session.Shown("ItemsShopPanel"));
        Assert.False(Session.Shown("WeaponShopPanel"));
        Assert.Equal(("tab_off", "tab_on"), (Sprite("WeaponsTab"), Sprite("ItemsTab")));
        // The save is deleted so closing the shop can be seen to write it.
        File.Delete(game.SavePath);
        game.Do("click ShopCloseButton");
        Assert.Equal(MenuState.FirstScreen, MenuManager.Instance.state);
        Assert.True(File.Exists(game.SavePath));

        game.Play();
        game.Do("wait 3", "click GameShopButton");
        // Opened from the game, the shop hides the skins tab and the close button, and its back
        // button returns to the game with the bots still there.
        Assert.False(Session.Shown("SkinsTab") || Session.Shown("ShopCloseButton"));
        game.Do("click ShopBackButton");
        Assert.Equal(MenuState.Game, MenuManager.Instance.state);
        Assert.NotEmpty(Object.FindObjectsOfType<EnemyBot>());

        // From pause the shop is its own menu state, and the round's bots are gone.
        game.Do("click PauseButton", "click PauseShopButton");
        Assert.Equal(MenuState.Shop, MenuManager.Instance.state);
        Assert.Empty(Object.FindObjectsOfType<EnemyBot>());
    }

    [Fact]
    public void ATypeButtonListsThatTypeOnlyAndIsTheOneLit()
    {
        using var game = new Session();
        // Item names of the weapon panels present, compared in order below.
        string[] Listed() => Object.FindObjectsOfType<WeaponItemPanel>().Select(p => p.ItemNameText.text).ToArray();
        game.Do("click MenuShopButton", "click FIREARMSTypeButton");
        // Firearms list five weapons and cold steel three, and only the chosen type's button is
        // lit.
        Assert.Equal(new[] { "Pistol", "Shotgun", "Rifle", "SMG", "Sniper" }, Listed());
        Assert.Equal(("type_on", "type_off"), (Sprite("FIREARMSTypeButton"), Sprite("COLDSTEELTypeButton")));
        game.Do("click COLDSTEELTypeButton");
        Assert.Equal(new[] { "Knife", "Bat", "Axe" }, Listed());
        Assert.Equal(("type_off", "type_on"), (Sprite("FIREARMSTypeButton"), Sprite("COLDSTEELTypeButton")));
    }

    [Fact]
    public void AWeaponBoughtIsEquippedForItsTypeAndTheNextRoundCarriesIt()
    {
        using var game = new Session(Session.Save(money: 1500));
        // A default save owns rows 0 and 3, both equipped, out of 8 rows.
        Assert.Equal(new[] { 2, 0, 0, 2, 0, 0, 0, 0 }, Save.Weapons.Select(w => w.state));
        game.Do("click MenuShopButton", "click BuyButton#6");
        // BuyButton#6 buys row 5 for 1200 (1500 to 300); it becomes equipped and row 3, a firearm
        // like it, drops to owned.
        Assert.Equal(new[] { 2, 0, 0, 1, 0, 2, 0, 0 }, Save.Weapons.Select(w => w.state));
        Assert.Equal(300, MoneyController.Instance.Money);
        Assert.Equal(("SELECT", "SELECTED"), (Session.Text("Bought#2"), Session.Text("Bought#3")));
        // The save file on disk already holds the new states right after the purchase.
        Assert.Contains("{\"state\":2,\"cages\":0},{\"state\":0", File.ReadAllText(game.SavePath));

        // An owned one equips for free; one beyond the money opens the panel and changes nothing.
        game.Do("click BuyButton#4");
        Assert.Equal((2, 1, 300), (Save.Weapons[3].state, Save.Weapons[5].state, MoneyController.Instance.Money));
        // BuyButton#3 costs more than the 300 left, so rows 0 and 2 keep their states and the
        // no-money panel opens.
        game.Do("click BuyButton#3");
        Assert.Equal((2, 0, 300), (Save.Weapons[0].state, Save.Weapons[2].state, MoneyController.Instance.Money));
        Assert.True(Session.Shown("NoMoneyPanel"));

        // Row 5 is equipped again before play, so the game's weapon image shows the rifle and a
        // weapon change brings it out.
        game.Do("click BuyButton#6", "click ShopPlayButton");
        while (Session.Shown("TutorialPanel")) game.Do("click TutorialPanel");
        Assert.Equal("Rifle", Sprite("WeaponImage"));
        game.Do("click ChangeWeaponButton");
        Assert.True(Session.Shown("Rifle"));
    }

    [Fact]
    public void ItemsCostTheirPriceUpToTheirCapsAndTheGameCountsFollow()
    {
        // Nine kits against a cap of 10: one purchase for 50 fills it, a second is refused, and a
        // drink costs 30 (150 to 120).
        using var game = new Session("{\"MONEY\":200,\"FIRST_AID_KIT\":9}");
        game.Do("click MenuShopButton", "click ItemsTab", "click BuyButton#1");
        Assert.Equal((10, 150), (Save.FIRST_AID_KIT, MoneyController.Instance.Money));
        // The 10/10 label and the Bought mark show the cap is reached.
        Assert.Equal("10/10", Session.Text("Value#1"));
        Assert.True(Session.Shown("Bought"));
        game.Do("click BuyButton#1", "click BuyButton#2");
        Assert.Equal((10, 1, 120), (Save.FIRST_AID_KIT, Save.ENERGY_DRINK, MoneyController.Instance.Money));

        game.Play();
        // The game's counters show the amounts bought.
        Assert.Equal(("10", "1"), (Session.Text("FirstAidText"), Session.Text("EnergyDrinkText")));
    }

    [Fact]
    public void AnUpgradeCostsThePriceOfItsLevelAndThePlayerStatsFollowAlsoAfterARestart()
    {
        string saved;
        using (var game = new Session(Session.Save(money: 1000)))
        {
            game.Do("click MenuShopButton", "click UpgradesTab", "click HEALTHUpgradeButton");
            // The first health level costs 100, the next price reads 200, and the bar shows 1 of 5
            // levels as 0.2.
            Assert.Equal((1, 900), (Save.HEALTH, MoneyController.Instance.Money));
            Assert.Equal("200", Session.Text("HEALTHUpgradePrice"));
            Assert.Equal(0.2f, Session.Get<Image>("HEALTHUpgradeFill").fillAmount, 3);
            game.Do("click SPEEDUpgradeButton", "click ENDURANCEUpgradeButton");
            // Speed and endurance cost 250 together (900 to 650); max health and stamina reach 120
            // and running speed becomes 4.5 × 1.05.
            Assert.Equal((1, 1, 650), (Save.SPEED, Save.ENDURANCE, MoneyController.Instance.Money));
            Assert.Equal((120f, 120f), (Session.Player.maxHealth, Session.Player.maxStamina));
            Assert.Equal(4.5f * 1.05f, Session.Player.freeSpeed.runningSpeed, 3);
            saved = File.ReadAllText(game.SavePath);
        }
        // A new Session built from the saved text has the same stats before any play.
        using var again = new Session(saved);
        Assert.Equal((120f, 120f), (Session.Player.maxHealth, Session.Player.maxStamina));
    }

    [Fact]
    public void AtTheLastLevelAnUpgradeOffersNothingMore()
    {
        // HEALTH 5 is the last level: the button hides, the price is empty, the bar is full and
        // max health is 200, which is 100 plus 20 for each level.
        using var game = new Session("{\"MONEY\":5000,\"HEALTH\":5}");
        game.Do("click MenuShopButton", "click UpgradesTab");
        Assert.False(Session.Shown("HEALTHUpgradeButton"));
        Assert.Equal("", Session.Text("HEALTHUpgradePrice"));
        Assert.Equal(1f, Session.Get<Image>("HEALTHUpgradeFill").fillAmount);
        Assert.Equal(200f, Session.Player.maxHealth);
    }

    [Fact]
    public void ASaveFromBeforeRowsWereAddedGetsThemUnownedAndTheyCanBeBought()
    {
        // An older save with 2 skin rows and 4 weapon rows is padded out to 4 and 8 rows, and the
        // added rows are unowned.
        using var game = new Session("{\"MONEY\":2500,\"Skins\":[2,0],\"Weapons\":[{\"state\":2},{},{},{\"state\":2}]}");
        Assert.Equal(new[] { 2, 0, 0, 2, 0, 0, 0, 0 }, Save.Weapons.Select(w => w.state));
        Assert.Equal(new[] { 2, 0, 0, 0 }, Save.Skins);
        // 2500 pays for weapon row 5 (1200) and skin row 3 (1200), leaving 100.
        game.Do("click MenuShopButton", "click BuyButton#6", "click SkinsTab", "click BuyButton#4");
        Assert.Equal((2, 2, 100), (Save.Weapons[5].state, Save.Skins[3], MoneyController.Instance.Money));
    }

    [Fact]
    public void ASkinBoughtIsTheOneSelectedAndOwnedOnesSwitchForFree()
    {
        using var game = new Session(Session.Save(money: 600));
        // Skin 2 costs 500 (600 to 100) and becomes selected, the first skin drops to owned, and
        // the shown outfit changes with it.
        game.Do("click MenuShopButton", "click SkinsTab", "click BuyButton#2");
        Assert.Equal(new[] { 1, 2, 0, 0 }, Save.Skins);
        Assert.Equal(100, MoneyController.Instance.Money);
        Assert.Equal(("SELECT", "SELECTED"), (Session.Text("Bought#1"), Session.Text("Bought#2")));
        Assert.True(Session.Shown("SoldierOutfit"));
        Assert.False(Session.Shown("SurvivorOutfit"));

        // Choosing an owned skin costs nothing and switches the outfit back.
        game.Do("click BuyButton#1");
        Assert.Equal(new[] { 2, 1, 0, 0 }, Save.Skins);
        Assert.Equal(100, MoneyController.Instance.Money);
        Assert.True(Session.Shown("SurvivorOutfit"));
    }

    [Fact]
    public void MoneyShowsOnEveryLabelAndTheRewardsAddTheirCoins()
    {
        using var game = new Session();
        // Free money adds 100 and shows it on each of the three money labels.
        game.Do("click MenuShopButton", "click FreeMoneyButton");
        Assert.Equal(new[] { "100", "100", "100" }, Object.FindObjectOfType<GameInterface>().moneyText.Select(t => t.text));
        // Skin 2 costs 500, more than the 100 held, so the no-money panel opens; its reward adds
        // 50 and closes the panel.
        game.Do("click SkinsTab", "click BuyButton#2");
        Assert.True(Session.Shown("NoMoneyPanel"));
        game.Do("click NoMoneyRewardButton");
        Assert.False(Session.Shown("NoMoneyPanel"));
        Assert.Equal("150", Session.Text("ShopMoneyText"));
        // The earned reward is also recorded as an analytics event.
        Assert.Contains("Reward NoMoney Shop Earned", Object.FindObjectOfType<LANRIDORFlurry>().Events);
    }
}
