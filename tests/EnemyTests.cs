/*
 * These tests check enemy behaviour in a round started from a JSON sheet. They cover zombie
 * spawning and chasing, stalker and turret fire, the guardian zone, moving far bots to dummies,
 * deaths, loot odds, the bonus pool and bullet damage falloff. Zombies are found by their clone
 * name, and stalkers are the EnemyBot instances. Each test moves or disables enemies, advances
 * time with Do("wait ..."), and reads results through the player's health and the singleton
 * controllers BulletController, BonusesController and BotsController. The player is expected to
 * start at 200 health.
 */
using System.Linq;
using Invector;
using Invector.CharacterController;
using UnityEngine;
using Xunit;

/// <summary>Zombies, stalkers, the turret and the guardian zone; their deaths and their loot.</summary>
public class EnemyTests
{
    /// <summary>
    /// Only spawned copies named "Zombie(Clone)" count, so any zombie placed directly in the scene
    /// is left out.
    /// </summary>
    static v_AIController[] Zombies() => Object.FindObjectsOfType<v_AIController>().Where(z => z.name == "Zombie(Clone)").ToArray();

    /// <summary>
    /// Every test in this class starts from this same sheet.
    /// </summary>
    static Session Round() => Session.Round("{\"HEALTH\":5}");

    [Fact]
    public void ARoundKeepsZombiesAndStalkersAroundThePlayerWhoChaseStrikeAndShoot()
    {
        using var game = Round();
        Vector3 player = Session.Player.transform.position;
        Assert.Equal(12, Zombies().Length);
        // All twelve zombies must spawn more than 27 units from the player.
        Assert.All(Zombies(), z => Assert.True(Vector3.Distance(z.transform.position, player) > 27f));
        Assert.InRange(Object.FindObjectsOfType<EnemyBot>().Length, 3, 5);

        // A zombie close by chases and strikes.
        v_AIController zombie = Zombies()[0];
        // An offset of 8 units on x brings it close enough that, within 3 s, it takes the player
        // as target and lands at least one strike below 200.
        zombie.transform.position = player + new Vector3(8, 0, 0);
        game.Do("wait 3");
        Assert.Same(Session.Player.transform, zombie.target);
        Assert.True(Session.Player.currentHealth < 200f);
        // It is killed so its strikes don't mix into the stalker's damage measured next.
        zombie.ChangeHealth(-1000);

        // A stalker in range fires pooled bullets that hit for the mob sheet's damage.
        foreach (v_AIController z in Zombies()) z.gameObject.SetActive(false);
        EnemyBot stalker = Object.FindObjectOfType<EnemyBot>();
        Assert.Equal(5f, stalker.GetComponent<BotShootWeapon>().mobData.Damage);
        float health = Session.Player.currentHealth;
        stalker.transform.position = player + new Vector3(0, 0, 25);
        game.Do("wait 5");
        Assert.True(health - Session.Player.currentHealth >= 5f);
        // At least one hit and a remainder of 0 mean every hit was exactly the sheet's 5 points.
        Assert.Equal(0f, (health - Session.Player.currentHealth) % 5f);
        Assert.NotEmpty(BulletController.Instance.enemyBulletsList);

        // With a scatter each bullet flies the way it was turned, not straight out of the muzzle.
        stalker.GetComponent<BotShootWeapon>().bulletScatter = 10f;
        game.Do("wait 3");
        Transform muzzle = stalker.GetComponent<BotShootWeapon>().BulletPoint;
        // Each pooled bullet must move along its own forward to within 0.1 degree, while at least
        // one is turned more than 1 degree off the muzzle by the scatter.
        Assert.All(BulletController.Instance.enemyBulletsList, b => Assert.True(Vector3.Angle(b.GetComponent<Rigidbody>().velocity, b.transform.forward) < 0.1f));
        Assert.Contains(BulletController.Instance.enemyBulletsList, b => Vector3.Angle(b.transform.forward, muzzle.forward) > 1f);
    }

    [Fact]
    public void TheTurretFiresInRangeAndTheGuardianZoneTurnsEveryBotOnThePlayer()
    {
        using var game = Round();
        // Zombies are only disabled, so they stay in place but do nothing, and stalkers are
        // deactivated. Any damage to the player must then come from the turret.
        foreach (v_AIController z in Zombies()) z.enabled = false;
        foreach (EnemyBot s in Object.FindObjectsOfType<EnemyBot>()) s.gameObject.SetActive(false);
        Session.Player.transform.position = new Vector3(40, 0, 0);
        game.Do("wait 3");
        Assert.True(Session.Player.currentHealth < 200f);

        // Paused, the turret holds its fire.
        game.Do("click PauseButton");
        int bullets = Object.FindObjectsOfType<vEnemyProjectileControl>().Length;
        game.Do("wait 3");
        // An unchanged projectile count over 3 s of pause means none were fired and none were
        // removed.
        Assert.Equal(bullets, Object.FindObjectsOfType<vEnemyProjectileControl>().Length);
        game.Do("click ResumeButton");

        game.WalkTo(new Vector3(40, 0, 15));
        // After the walk, the player is placed at (0,0,82), inside the guardian zone. Within 0.1 s
        // every zombie must target the player.
        Session.Player.transform.position = new Vector3(0, 0, 82);
        game.Do("wait 0.1");
        Assert.All(Zombies(), z => Assert.Same(Session.Player.transform, z.target));
    }

    [Fact]
    public void BotsOutOfReachAreMovedToADummyAndInactiveOnesAreReused()
    {
        using var game = Round();
        v_AIController far = Zombies()[0], off = Zombies()[1];
        // Disabling it keeps it from walking back, so only the controller can move it from 150
        // units out.
        far.enabled = false;
        far.transform.position = Session.Player.transform.position + new Vector3(0, 0, 150);
        off.gameObject.SetActive(false);
        game.Do("wait 2");
        float distance = Vector3.Distance(far.transform.position, Session.Player.transform.position);
        Assert.Contains(BotsController.Instance.zombieDummies, d => Vector3.Distance(d.position, far.transform.position) < 1f);
        // It must end up on a dummy point between 36.7 and 100 units from the player. The
        // deactivated zombie is made active again, and the total stays 12, so inactive bots are
        // reused rather than new ones spawned.
        Assert.InRange(distance, 36.7f, 100f);
        Assert.True(off.gameObject.activeSelf);
        Assert.Equal(12, Zombies().Length);
    }

    [Fact]
    public void ADeadZombieCountsPlaysItsSoundSinksAndGoesAndADeadStalkerBursts()
    {
        using var game = Round();
        v_AIController zombie = Zombies()[0];
        zombie.ChangeHealth(-1000);
        BonusesController.Instance.CreateBonus(BonusType.ENERGY_DRINK, 1, zombie.transform);
        Bonus drop = Object.FindObjectsOfType<Bonus>().Single(b => b.bonusType == BonusType.ENERGY_DRINK);
        // Deactivating the first drop returns it to the pool, so the next CreateBonus reuses that
        // same object.
        drop.gameObject.SetActive(false);
        BonusesController.Instance.CreateBonus(BonusType.ENERGY_DRINK, 1, zombie.transform);
        // The mission text counts this kill, and the death sound shows up in the session's
        // captured output.
        Assert.Equal("1 / 5", Session.Text("MissionText"));
        Assert.Contains("audio: Zombie(Clone) plays zombie_death", game.Output.ToString());
        float y = zombie.transform.position.y;
        game.Do("wait 11");
        // By 11 s the body has sunk below its starting height, and by 12.5 s it is destroyed.
        Assert.True(zombie.transform.position.y < y);
        game.Do("wait 1.5");
        Assert.True(zombie == null);
        // Its loot, a pooled bonus used again, lies on where it fell.
        Assert.True(drop && drop.gameObject.activeSelf);

        EnemyBot stalker = Object.FindObjectOfType<EnemyBot>();
        game.Do("wait 1");
        // A 1000-point hit with no hit source kills the stalker, which must leave a DeathBurst
        // copy.
        stalker.OnReceiveAttack(new vDamage { damageValue = 1000 }, null);
        Assert.NotNull(GameObject.Find("DeathBurst(Clone)"));
        // The dead stalker stays where it fell.
        Vector3 fell = stalker.transform.position;
        game.Do("wait 1");
        Assert.Equal(fell, stalker.transform.position);
        game.Do("wait 10.5");
        // The dead stalker is destroyed within 11.5 s of its death.
        Assert.True(stalker == null);
    }

    [Fact]
    public void LootFollowsTheOddsOfTheMobType()
    {
        using var game = Round();
        Transform at = Session.Player.transform;
        for (int seed = 0; seed < 60; seed++)
            foreach (MobType type in new[] { MobType.ZOMBIE, MobType.STALKER })
            {
                // Reseeding before both the expected roll and DeadSoldierBonus means the drop
                // code's first Random draw gets this same value. For example, a roll of 0.9
                // expects AMMO from a stalker and ENERGY_DRINK from a zombie.
                Random.InitState(seed);
                float roll = Random.Range(0f, 1f);
                BonusType? expected = type == MobType.STALKER
                    ? roll >= 0.95f ? BonusType.FIRST_AID_KIT : roll >= 0.85f ? BonusType.AMMO : roll >= 0.7f ? BonusType.ENERGY_DRINK : (BonusType?)null
                    : roll >= 0.95f ? BonusType.FIRST_AID_KIT : roll >= 0.85f ? BonusType.ENERGY_DRINK : (BonusType?)null;
                // All bonuses are deactivated first, so the search after the call finds only this
                // death's drop, and Single requires at most one.
                foreach (Bonus b in Object.FindObjectsOfType<Bonus>()) b.gameObject.SetActive(false);
                Random.InitState(seed);
                BonusesController.Instance.DeadSoldierBonus(at, type);
                Bonus[] dropped = Object.FindObjectsOfType<Bonus>();
                Assert.Equal(expected, dropped.Length == 0 ? null : dropped.Single().bonusType);
            }
    }

    [Fact]
    public void APooledBonusIsReusedAndNothingDropsWhileAllAreOut()
    {
        using var game = Round();
        Transform at = Session.Player.transform;
        BonusesController.Instance.CreateBonus(BonusType.ENERGY_DRINK, 1, at);
        Bonus first = Object.FindObjectsOfType<Bonus>().Single(b => b.bonusType == BonusType.ENERGY_DRINK);
        BonusesController.Instance.CreateBonus(BonusType.ENERGY_DRINK, 1, at);
        // With the one energy drink already out, a second request adds nothing.
        Assert.Single(Object.FindObjectsOfType<Bonus>(), b => b.bonusType == BonusType.ENERGY_DRINK);
        first.gameObject.SetActive(false);
        BonusesController.Instance.CreateBonus(BonusType.ENERGY_DRINK, 1, at);
        Assert.True(first.gameObject.activeSelf);
        // The reused bonus comes back active and unparented, so it doesn't follow whatever it was
        // created at.
        Assert.Null(first.transform.parent);
    }

    [Fact]
    public void EnemyBulletsLoseDamageWithDistanceAndLifeOnASurface()
    {
        using var game = Round();
        foreach (v_AIController z in Zombies()) z.gameObject.SetActive(false);
        foreach (EnemyBot s in Object.FindObjectsOfType<EnemyBot>()) s.gameObject.SetActive(false);
        Vector3 target = Session.Player.transform.position + Vector3.up;

        // The helper fires a bullet from the given point at one unit above the player's position,
        // at 40 units a second. Its damage falls off with distance between min and max, and the
        // bullet itself is recorded as the sender.
        vEnemyProjectileControl Fire(Vector3 from, int min, int max)
        {
            var bullet = Object.Instantiate(BulletController.Instance.bulletPrefab, from, Quaternion.LookRotation(target - from));
            bullet.damageByDistance = true;
            bullet.minDamage = min;
            bullet.maxDamage = bullet.damage.damageValue = max;
            bullet.damage.sender = bullet.transform;
            bullet.GetComponent<Rigidbody>().velocity = (target - from).normalized * 40f;
            return bullet;
        }

        // 29 units away: half way from DropOffStart 8 to DropOffEnd 50, so 40 - 30 * 0.5 = 25.
        Fire(target + new Vector3(0, 0, 29.5f), 10, 40);
        game.Do("wait 1");
        // 200 - 25 = 175.
        Assert.Equal(175f, Session.Player.currentHealth);

        // A bullet grazing the player's side is reached by more than one of its casts, and hits once.
        Fire(target + new Vector3(-0.6f, 0, 6.3f), 10, 10);
        game.Do("wait 1");
        // 175 - 10 = 165, so the grazing bullet counted only once.
        Assert.Equal(165f, Session.Player.currentHealth);

        // A crate that takes a quarter of the damage and lets the bullet through, then the player.
        var settings = ScriptableObject.CreateInstance<Invector.vCharacterController.vActions.vBulletLifeSettings>();
        // Wood entry: a crossing bullet loses 40 life and 25% of its damage, through up to 2 units
        // of thickness.
        settings.bulletLifeList.Add(new Invector.vCharacterController.vActions.vBulletLifeInfo { tags = { "Wood" }, lostLife = 40, lostDamage = 25, maxThicknessToCross = 2f });
        GameObject crate = GameObject.Find("Crate");
        // The tag must match the settings entry for the crate to be treated as wood.
        crate.tag = "Wood";
        crate.transform.position = target + new Vector3(0, -1, 3);
        var shot = Fire(target + new Vector3(0, 0, 6), 20, 20);
        shot.bulletLifeSettings = settings;
        game.Do("wait 0.2");
        // Damage goes 20 * (1 - 0.25) = 15, and life goes 100 - 40 = 60, after the 8 units the
        // bullet covers in 0.2 s.
        Assert.Equal((15, 60), (shot.maxDamage, shot.bulletLife));
    }
}
