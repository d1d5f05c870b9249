/*
 * These xUnit tests each open a fresh Session, which is disposed when the test ends. They drive it
 * with text commands through Do, such as wait, click and send. They then check scene objects
 * looked up by name through Host.Objects and the Session helpers. They cover tree batches, a
 * spinning coin, a self-clearing burst, screen buttons and analytics events, the lock-on cooldown,
 * breaking a crate, soldier drops and the mob sheet's values.
 */
using System.Linq;
using Invector;
using Invector.CharacterController;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The small components, each where the scene puts it.</summary>
public class ComponentTests
{
    /// <summary>
    /// Every live object whose name matches exactly is counted, so spawned copies are found by
    /// their "(Clone)" suffix.
    /// </summary>
    static int Count(string name) => Host.Objects.Count(o => o.name == name);

    [Fact]
    public void TreesFillInBatchesCoinsSpinAndABurstClearsItself()
    {
        using var game = new Session();
        Assert.Equal(0, Count("Tree(Clone)"));
        game.Do("wait 0.1");
        Assert.Equal(2, Count("Tree(Clone)"));
        game.Do("wait 0.2");
        Assert.Equal(6, Count("Tree(Clone)"));

        Transform spin = Session.Get<vRotateObject>("Spin").transform;
        float before = spin.localEulerAngles.y;
        game.Do("wait 0.5");
        // Half a second adding 45 degrees means 90 degrees a second. The modulo handles a wrap
        // past 360, and precision 0 compares to whole degrees.
        Assert.Equal((before + 45f) % 360f, spin.localEulerAngles.y, 0);

        Object.Instantiate(Session.Find("DeathBurst"));
        game.Do("wait 1.9");
        // Still present at 1.9 s and gone by 2.1 s, so the burst's lifetime falls between the two
        // checks.
        Assert.Equal(1, Count("DeathBurst(Clone)"));
        game.Do("wait 0.2");
        Assert.Equal(0, Count("DeathBurst(Clone)"));
    }

    [Fact]
    public void ScreenPartsShowTellAndCoolDown()
    {
        using var game = new Session();
        Assert.True(Session.Shown("PrivacyButton"));
        game.Do("click PrivacyButton", "send WinLosePanel SetRateAppEvent true");
        // The two actions must have logged their events in this order and nothing else.
        Assert.Equal(new[] { "Tap Privacy Policy", "Tap Rate App WW" }, Object.FindObjectOfType<LANRIDORFlurry>().Events);
        Assert.Equal("BOSS", Session.Find("BossName").GetComponent<Text>().text);

        game.Do("click MenuShopButton", "click FIREARMSTypeButton");
        Assert.Equal("type_on", Session.Get<Image>("FIREARMSTypeButton").sprite.name);

        game.Do("click ShopPlayButton");
        while (Session.Shown("TutorialPanel")) game.Do("click TutorialPanel");
        game.Do("send LockOnCooldown SetTimer 2", "wait 1");
        Assert.False(Session.Get<Button>("LockOnButton").interactable);
        // After 1 s of a 2 s timer the fill should be about 0.5. The range leaves room for frame
        // steps.
        Assert.InRange(Session.Get<Image>("LockOnCooldown").fillAmount, 0.45f, 0.55f);
        game.Do("wait 1.1");
        Assert.True(Session.Get<Button>("LockOnButton").interactable);
    }

    [Fact]
    public void ACrateBreaksAndFallsAwayOnlyOnceItsHealthIsGone()
    {
        using var game = new Session();
        var crate = Session.Get<Breakeable>("Crate");
        crate.Break(new Vector3(0, 0, 500), 10f);
        // A 10-point hit leaves the crate whole, with no Rigidbody added yet.
        Assert.Null(crate.GetComponent<Rigidbody>());
        crate.Break(new Vector3(0, 0, 500), 25f);
        // The breaking hit adds a Rigidbody whose velocity is the hit vector (0,0,500) divided by
        // 100.
        Assert.Equal(new Vector3(0, 0, 5), crate.GetComponent<Rigidbody>().velocity);
        Vector3 at = crate.transform.position;
        game.Do("wait 1");
        Assert.True(crate.transform.position.z > at.z + 4f);
        game.Do("wait 60");
        // Destroyed objects compare equal to null, so this checks that the crate removed itself
        // within the minute.
        Assert.True(crate == null);
    }

    [Fact]
    public void EveryOtherDeadSoldierDropsTheCagesOfTheParamsSheet()
    {
        using var game = new Session();
        game.Play();
        game.Do("send BonusesController DeadSoldierBonus 0,0,30");
        Assert.DoesNotContain(Object.FindObjectsOfType<Bonus>(), b => b.bonusType == BonusType.AMMO);
        game.Do("send BonusesController DeadSoldierBonus 0,0,30");
        // The first death drops no ammo and the second drops exactly one ammo cage worth 2,
        // matching "every other".
        Assert.Equal(2, Object.FindObjectsOfType<Bonus>().Single(b => b.bonusType == BonusType.AMMO).Value);
    }

    [Fact]
    public void TheMobSheetSetsTheSoldiersHealthSpeedAndRifle()
    {
        using var game = new Session();
        var soldier = Session.Get<v_AIController>("Soldier");
        Assert.Equal((80f, 80f), (soldier.maxHealth, soldier.currentHealth));
        // Expected patrol speed: 1.5 * 2.5 / 3 = 1.25, compared to three decimals.
        Assert.Equal(1.5f * 2.5f / 3f, soldier.patrolSpeed, 3);
        var rifle = Session.Get<vShooterWeapon>("SoldierGun");
        Assert.Equal((4, 30, 4f), (rifle.maxDamage, rifle.clipSize, rifle.shootFrequency));
    }
}
