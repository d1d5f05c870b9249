/*
 * Plays short rounds and asserts how the knife, the pistol, its reserve and ammo packs, and the
 * first-aid kits and energy drinks behave. Each test opens a round through Session.Round,
 * sometimes from a JSON save, and drives it with text commands through Do. It then reads results
 * back from the player, the pistol component, the ammo manager and the save cell. The helpers at
 * the top look objects up again on every call, so they reflect the scene after a weapon change or
 * a kill. Each round is disposed at the end of its using block, which also fails the test if the
 * game threw on the way.
 */
using System.Linq;
using Invector;
using Invector.CharacterController;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Fighting with the player's weapons, and the player's first-aid kits and energy drinks.</summary>
public class FightTests
{
    /// <summary>
    /// Read afresh on every access rather than cached, so ammoCount is current after a reload or a
    /// weapon change.
    /// </summary>
    static vShooterWeapon Pistol => Session.Find("Pistol").GetComponent<vShooterWeapon>();
    /// <summary>
    /// Index 3 of the ammo list is the reserve these tests read; the same index 3 appears in the
    /// save's Weapons array in the reward tests.
    /// </summary>
    static vAmmo PistolReserve => Session.Player.GetComponent<vAmmoManager>().ammos[3];
    /// <summary>
    /// Takes the first living zombie clone; First throws if none is left. Dead ones are skipped, so
    /// a second call after a kill yields a new target.
    /// </summary>
    static v_AIController Zombie() => Object.FindObjectsOfType<v_AIController>().First(z => z.name == "Zombie(Clone)" && !z.isDead);

    /// <summary>
    /// Played, tutorial tapped through and already run 2.1 s, so bots are present when the test
    /// starts.
    /// </summary>
    static Session Round(string save = null) => Session.Round(save);

    [Fact]
    public void GunAndKnifeKillWhatIsInFrontReloadTakesTheGunsTimeAndTheButtonsFollow()
    {
        // The round starts with the knife in hand, which the shoot button's sprite name hit
        // reflects.
        using var game = Round();
        Assert.Equal("hit", Session.Get<Image>("ShootButton").sprite.name);
        v_AIController zombie = Zombie();
        // 1.5 units is within the knife's reach, while the pistol later uses the default distance
        // of 4.
        Session.PlaceInFront(zombie, 1.5f);
        game.Do("press ShootButton", "wait 0.5", "release ShootButton");
        Assert.True(zombie.isDead);

        // 1.1 s lets the weapon change finish before the button sprite and the ammo panel are
        // checked.
        game.Do("click ChangeWeaponButton", "wait 1.1");
        Assert.Equal(("shoot", true), (Session.Get<Image>("ShootButton").sprite.name, Session.Shown("AmmoPanel")));
        zombie = Zombie();
        Session.PlaceInFront(zombie);
        // Holding fire for one second, the assertion below expects 8, which is 12 minus four
        // shots, and 96, which assumes stamina starts at 100 and each shot costs 1.
        game.Do("press ShootButton", "wait 1", "release ShootButton");
        // Four pistol shots a second, 15 damage each: the zombie's 50 health is gone.
        Assert.Equal((8, 96f), (Pistol.ammoCount, Session.Player.currentStamina));
        Assert.True(zombie.isDead);

        // Three more seconds of fire spends the 8 rounds left, which brings up the reload button.
        game.Do("press ShootButton", "wait 3", "release ShootButton");
        Assert.True(Session.Shown("ReloadButton"));
        game.Do("click ReloadButton", "wait 0.6");
        // 0.6 s into the reload the bar is about half full, so the whole reload is expected to
        // take about 1.2 s, and weapon changes are blocked meanwhile.
        Assert.InRange(Session.Get<Image>("ReloadBar").fillAmount, 0.45f, 0.55f);
        Assert.False(Session.Get<Button>("ChangeWeaponButton").interactable);
        // 0.6 plus 0.7 s passes the end of the reload, so the bar hides, the shoot button returns
        // and the clip is back at 12.
        game.Do("wait 0.7");
        Assert.False(Session.Shown("ReloadBar"));
        Assert.True(Session.Shown("ShootButton"));
        Assert.Equal(12, Pistol.ammoCount);
    }

    [Fact]
    public void TheKnifeHurtsOnlyWhileItSwings()
    {
        using var game = Round();
        v_AIController zombie = Zombie();
        // The AI is switched off so the zombie neither moves out of reach nor strikes back while
        // the swing is timed.
        zombie.enabled = false;
        Session.PlaceInFront(zombie, 1.5f);
        // A 0.05 s tap followed by a 1 s wait lands a single swing, taking 20 of the 50 health and
        // leaving 30.
        game.Do("press ShootButton", "wait 0.05", "release ShootButton", "wait 1");
        Assert.Equal(30f, zombie.currentHealth);
    }

    [Fact]
    public void NoShotWithoutStaminaAndTheReserveFillsTheClipPackByPack()
    {
        using var game = Round();
        game.Do("click ChangeWeaponButton", "wait 1.1");
        Assert.Equal((12, 24), (Pistol.ammoCount, PistolReserve.count));
        // With both stamina and its recovery at zero, a second of held fire must not spend a
        // round.
        Session.Player.currentStamina = 0;
        Session.Player.staminaRecovery = 0;
        game.Do("press ShootButton", "wait 1", "release ShootButton");
        Assert.Equal(12, Pistol.ammoCount);

        Session.Player.currentStamina = 100;
        // The pack count is read before the reload so the assertion can expect exactly one pack to
        // be spent.
        int packs = SaveManager.Instance.saveCell.AMMO_PACK;
        // 3.5 s of fire empties the clip, and the reload moves 12 of the 24 reserve rounds into
        // it.
        game.Do("press ShootButton", "wait 3.5", "release ShootButton", "click ReloadButton", "wait 1.3");
        Assert.Equal((12, 12, packs - 1), (Pistol.ammoCount, PistolReserve.count, SaveManager.Instance.saveCell.AMMO_PACK));
        // The reserve still had rounds, so the add-ammo panel stays closed.
        Assert.False(Session.Shown("AddAmmoPanel"));

        // A part-used clip put away goes back to the reserve with its pack: switching back and forth makes no packs.
        game.Do("press ShootButton", "wait 0.5", "release ShootButton", "click ChangeWeaponButton", "wait 1.1", "click ChangeWeaponButton", "wait 1.1");
        // Three rounds are fired, the 9 left return to the reserve (12 + 9 = 21), and drawing the
        // gun again fills the clip to 12 from it, leaving 9.
        Assert.Equal((12, 9, packs - 1), (Pistol.ammoCount, PistolReserve.count, SaveManager.Instance.saveCell.AMMO_PACK));
    }

    [Fact]
    public void AnEmptyClipIsFilledAtOnceWhenTheGunIsTakenUp()
    {
        using var game = Round();
        // The clip is emptied directly to set up a gun that is taken up with nothing loaded.
        Pistol.ammoCount = 0;
        game.Do("click ChangeWeaponButton");
        // The clip is filled on the change itself, without the 1.1 s wait the other tests use,
        // taking the reserve from 24 to 12.
        Assert.Equal((12, 12), (Pistol.ammoCount, PistolReserve.count));
    }

    [Fact]
    public void WithEveryReserveEmptyTheLastRoundOpensAddAmmoAndTheRewardGivesThreeClips()
    {
        // The save has no ammo packs, so nothing refills the reserve once it runs dry.
        using var game = Round("{\"AMMO_PACK\":0}");
        // Fire is held, not released, and 3.5 s empties the clip, which switches the menu to
        // AddAmmo.
        game.Do("click ChangeWeaponButton", "wait 1.1", "press ShootButton", "wait 3.5");
        Assert.Equal(MenuState.AddAmmo, MenuManager.Instance.state);
        game.Do("click AddAmmoRewardButton");
        Assert.Equal(MenuState.Game, MenuManager.Instance.state);
        // The reward leaves three clips' worth: 12 loaded plus 24 in reserve, recorded as 3 cages
        // on Weapons[3].
        Assert.Equal((12, 24, 3), (Pistol.ammoCount, PistolReserve.count, SaveManager.Instance.saveCell.Weapons[3].cages));
        Assert.True(Session.Shown("ShootButton"));
    }

    [Fact]
    public void AGunWithSavedCagesIsTakenUpFirstAndTheRewardFillsIt()
    {
        // Rows 0 and 3 are owned (state 2), and only row 3 has 3 saved cages, so the pistol is
        // fired without any weapon change.
        using var game = Round("{\"AMMO_PACK\":0,\"Weapons\":[{\"state\":2},{},{},{\"state\":2,\"cages\":3},{},{},{},{}]}");
        game.Do("press ShootButton", "wait 3.5", "click AddAmmoRewardButton");
        // The reward adds 3 cages to the 3 saved, making 6, and none go to row 0.
        Assert.Equal((12, 24, 6, 0), (Pistol.ammoCount, PistolReserve.count, SaveManager.Instance.saveCell.Weapons[3].cages, SaveManager.Instance.saveCell.Weapons[0].cages));
    }

    [Fact]
    public void KitsAndDrinksHelpOnlyBelowTheMaximumAndWhileAnyAreLeft()
    {
        using var game = Round("{\"FIRST_AID_KIT\":1,\"ENERGY_DRINK\":1}");
        // Used while health and stamina are still full, the kit and the drink must both stay at 1.
        game.Do("click FirstAidButton", "click EnergyDrinkButton");
        Assert.Equal(("1", "1"), (Session.Text("FirstAidText"), Session.Text("EnergyDrinkText")));

        // Taking health from 100 to 50 and waiting 0.6 s lets the health bar catch up to 0.5.
        game.Do("send Player ChangeHealth -50", "wait 0.6");
        Assert.Equal(0.5f, Session.Get<Image>("HealthBar").fillAmount);
        Session.Player.currentStamina = 50;
        // The kit restores 25 (50 to 75) and the drink about 10 stamina (50 to 60–61); both counts
        // drop to 0 and the kit button is disabled.
        game.Do("click FirstAidButton", "click EnergyDrinkButton", "wait 0.6");
        Assert.Equal((75f, "0", false), (Session.Player.currentHealth, Session.Text("FirstAidText"), Session.Get<Button>("FirstAidButton").interactable));
        Assert.InRange(Session.Player.currentStamina, 60f, 61f);
        Assert.Equal("0", Session.Text("EnergyDrinkText"));
        // With no kits left, a further click leaves health at 75.
        game.Do("click FirstAidButton");
        Assert.Equal(75f, Session.Player.currentHealth);
    }

    [Fact]
    public void AHitFlashesTheDamageImage()
    {
        using var game = Round();
        Session.PlaceInFront(Zombie(), 1f);
        // Polls in 0.02 s steps for at most 3 s, until the nearby zombie's hit shows the damage
        // image.
        for (int i = 0; i < 150 && !Session.Shown("DamageImage"); i++) game.Do("wait 0.02");
        Assert.True(Session.Shown("DamageImage"));
        Assert.True(Session.Player.currentHealth < 100f);
    }
}
