/*
 * Builds scene 0 in code, in stages: saved progress, SDK objects and loaders, then prefabs, the
 * world, the player, and finally the managers and the canvas. Each stage returns a small holder
 * (Prefabs, World, Player) whose references later stages wire into components. Helpers such as Go,
 * Ui, Label, Picture, Tap, OnPointer and Box each make one named object with one kind of
 * component, and those names are what Commands looks up. The weapons and skins sheets are read
 * once and size the player's weapon slots, ammo entries and outfits, as well as the shops' item
 * lists. Prefabs sit under an inactive root, so Find prefers any active object of the same name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Invector;
using Invector.CharacterController;
using Invector.CharacterController.TopDownShooter;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityStandardAssets.CrossPlatformInput;

/// <summary>
/// Scene 0, built as the Unity scene holds it: the managers with their fields, the canvas with its
/// panels and buttons wired as the scene wires them, the player, the prefabs (under an inactive
/// parent, as assets are) and the world of two districts. Object names are the ones `show` prints.
/// </summary>
public static class Scene0
{
    /// <summary>
    /// The tag is set only when one is given. The object is parented without keeping its world
    /// position, so x, y and z are local to the parent, or world coordinates when there is none.
    /// </summary>
    static GameObject Go(string name, Transform parent = null, float x = 0, float y = 0, float z = 0, string tag = null)
    {
        var g = new GameObject(name);
        if (tag != null) g.tag = tag;
        if (parent) g.transform.SetParent(parent, false);
        g.transform.localPosition = new Vector3(x, y, z);
        return g;
    }

    /// <summary>
    /// Created with a RectTransform and always parented. The active flag lets panels such as
    /// NoMoneyPanel start hidden.
    /// </summary>
    static GameObject Ui(string name, Transform parent, bool active = true)
    {
        var g = new GameObject(name, typeof(RectTransform));
        g.transform.SetParent(parent, false);
        g.SetActive(active);
        return g;
    }

    /// <summary>
    /// The default text is empty, and ShowScreen skips empty texts, so such a label is listed only
    /// after a script fills it.
    /// </summary>
    static Text Label(string name, Transform parent, string text = "")
    {
        var t = Ui(name, parent).AddComponent<Text>();
        t.text = text;
        return t;
    }

    /// <summary>
    /// The sprite takes the object's name, so an Image prints under the name it was created with.
    /// </summary>
    static Image Picture(string name, Transform parent, bool active = true)
    {
        var i = Ui(name, parent, active).AddComponent<Image>();
        i.sprite = Art(name);
        return i;
    }

    /// <summary>
    /// Image and Button sit on one object. The onClick listener is optional, and several callers
    /// add their listeners after creation.
    /// </summary>
    static Button Tap(string name, Transform parent, UnityAction onClick = null, bool active = true)
    {
        GameObject g = Ui(name, parent, active);
        g.AddComponent<Image>().sprite = Art(name);
        var b = g.AddComponent<Button>();
        if (onClick != null) b.onClick.AddListener(onClick);
        return b;
    }

    /// <summary>
    /// An existing EventTrigger is reused, so repeated calls on one object add entries to a single
    /// trigger, as ShootButton's down and up entries do. Commands' press and release reach these
    /// entries through their pointer handler interfaces.
    /// </summary>
    static void OnPointer(GameObject g, EventTriggerType type, UnityAction<BaseEventData> call)
    {
        EventTrigger trigger = g.GetComponent<EventTrigger>() ?? g.AddComponent<EventTrigger>();
        var entry = new EventTrigger.Entry { eventID = type };
        entry.callback.AddListener(call);
        trigger.triggers.Add(entry);
    }

    /// <summary>
    /// The footprint is square and the center is raised by half the height, so the box rests on the
    /// object's origin: height 2 gives center y 1, spanning 0 to 2.
    /// </summary>
    static BoxCollider Box(GameObject g, float size, bool trigger = false, float height = 2f)
    {
        var box = g.AddComponent<BoxCollider>();
        box.size = new Vector3(size, height, size);
        box.center = new Vector3(0, height / 2, 0);
        box.isTrigger = trigger;
        return box;
    }

    /// <summary>Blank placeholders for the art: a sprite, a clip or a material with a name.</summary>
    static Sprite Art(string name) => new Sprite { name = name };
    static AudioClip Clip(string name) => new AudioClip { name = name };

    /// <summary>
    /// Point names are numbered from 1: two positions for "Waypoint" give Waypoint1 and Waypoint2.
    /// Every point has y 0 and is local to its parent.
    /// </summary>
    static Transform[] Points(string name, Transform parent, params (float x, float z)[] at) =>
        at.Select((p, i) => Go(name + (i + 1), parent, p.x, 0, p.z).transform).ToArray();

    public static void Build()
    {
        // Saved progress first: everything else reads it in Awake. The defaults are those
        // SaveManager.ClearData writes; the shops size Weapons and Skins from their sheets.
        var saveManager = Go("SaveManager").AddComponent<SaveManager>();
        SaveCell cell = ScriptableObject.CreateInstance<SaveCell>();
        // The chained assignment sets all three maxima to 10.
        cell.FIRST_AID_KIT_MAX = cell.ENERGY_DRINK_MAX = cell.AMMO_PACK_MAX = 10;
        cell.AMMO_PACK = 2;
        cell.LEVEL = 1;
        saveManager.saveCell = cell;

        // The maker's SDK objects and the balance loaders.
        Go("Analytics").AddComponent<LANRIDORFlurry>();
        Go("Ads").AddComponent<GBNHZshow>();
        Go("BotsStatsLoader").AddComponent<BotsStatsLoader>();
        Go("ParamsLoader").AddComponent<ParamsLoader>();
        Go("GameController").AddComponent<vGameController>();

        // Row order matters downstream: BuildPlayer uses a weapon row's index as its itemID and
        // ammo ID.
        WeaponsCloudData[] weaponRows = LANRIDORCloud.ReadSheet<WeaponsCloudData>(GBNHZinit.CloudBalanceId, "weapons");
        SkinShopItem[] skinRows = LANRIDORCloud.ReadSheet<SkinShopItem>(GBNHZinit.CloudBalanceId, "skins");

        // The stages run in this order because the world clones coins from the prefab bonuses, the
        // player's guns take the prefab bullets, and the managers take references from all three
        // holders.
        Prefabs prefabs = BuildPrefabs(weaponRows);
        World world = BuildWorld(prefabs);
        Player player = BuildPlayer(prefabs, weaponRows, skinRows);
        BuildManagers(prefabs, world, player, weaponRows, skinRows);
    }

    /// <summary>
    /// A plain holder of references, used only while Build runs.
    /// </summary>
    class Prefabs
    {
        public v_AIController zombie;
        public EnemyBot stalker;
        public vEnemyProjectileControl enemyBullet;
        public Dictionary<string, GameObject> playerBullets = new Dictionary<string, GameObject>();
        public Bonus[] bonuses;
        public BonusObject notebook, food, bag;
        public ToolObject[] tools;
        public GameObject deathBurst, tree;
        public ShopItemPanel itemPanel;
        public WeaponItemPanel weaponPanel;
    }

    static Prefabs BuildPrefabs(WeaponsCloudData[] weaponRows)
    {
        var p = new Prefabs();
        Transform root = Go("Prefabs").transform;
        // Deactivating the root leaves every prefab inactive in hierarchy while each keeps its own
        // active flag.
        root.gameObject.SetActive(false);

        GameObject burst = Go("DeathBurst", root);
        burst.AddComponent<ParticleSystem>();
        // The burst removes itself after 2 through ObjectDestroyer, and stalkers and soldiers use
        // it as their death particle.
        burst.AddComponent<ObjectDestroyer>().time = 2f;
        p.deathBurst = burst;
        p.tree = Go("Tree", root);
        p.tree.AddComponent<MeshRenderer>();

        GameObject bullet = Go("EnemyBullet", root);
        bullet.AddComponent<Rigidbody>();
        p.enemyBullet = bullet.AddComponent<vEnemyProjectileControl>();
        p.enemyBullet.forceMultiplier = 4f;
        // Every enemy built in this scene (zombies, stalker, turret, tower and soldier) carries
        // the Enemy tag that this bullet ignores.
        p.enemyBullet.ignoreTags.Add("Enemy");

        // One bullet prefab per FIREARMS row, keyed by the row's Name, which BuildPlayer uses for
        // lookup. The objects are named Name + "Bullet".
        foreach (WeaponsCloudData w in weaponRows.Where(w => w.Type == WeaponType.FIREARMS))
            p.playerBullets[w.Name] = Go(w.Name + "Bullet", root).AddComponent<vProjectileControl>().gameObject;

        p.zombie = Zombie("Zombie", root);

        // A stalker: EnemyBot with a gun held as a melee weapon, firing pooled bullets.
        GameObject stalker = Go("Stalker", root, tag: "Enemy");
        p.stalker = stalker.AddComponent<EnemyBot>();
        p.stalker.maxHealth = 60f;
        p.stalker.playerDistance = 40f;
        p.stalker.playerLostDistance = 60f;
        stalker.AddComponent<Animator>();
        stalker.AddComponent<NavMeshAgent>();
        stalker.AddComponent<Rigidbody>().isKinematic = true;
        Box(stalker, 0.8f);
        var stalkerMelee = stalker.AddComponent<vMeleeManager>();
        // The gun sits 1.2 up and 0.3 forward; the BulletPoint below sits 0.3 further forward at
        // the same height.
        var gun = Go("StalkerGun", stalker.transform, 0, 1.2f, 0.3f).AddComponent<vMeleeWeapon>();
        gun.distanceToAttack = 20f;
        var shooter = stalker.AddComponent<BotShootWeapon>();
        shooter.weaponType = MobWeaponType.PISTOL;
        shooter.BulletPrefab = bullet;
        shooter.BulletPoint = Go("BulletPoint", stalker.transform, 0, 1.2f, 0.6f).transform;
        // The shooter gets the same gun and melee manager that sit on the stalker, plus the
        // stalker's own controller.
        shooter.weapon = gun;
        shooter.meleeManager = stalkerMelee;
        shooter.botController = p.stalker;
        var stalkerDead = stalker.AddComponent<BotDead>();
        stalkerDead.mobType = MobType.STALKER;
        stalkerDead.deadType = DeadType.PARTICLE;
        stalkerDead.DeadParticle = burst;
        stalkerDead.waitSinkingTimer = 10f;
        stalkerDead.HasListenSound = true;
        stalkerDead.DeadSoundType = SoundType.BOT_DEATH;
        stalker.AddComponent<BotSoundEffects>().BotAttackSound = SoundType.PISTOL_SHOT;
        var looks = stalker.AddComponent<CustomizeModel>();
        // Two alternative looks, each a model with a body and a weapon: body IDs 0 and 1, weapon
        // upper-body IDs 2 and 3.
        for (int i = 0; i < 2; i++)
        {
            GameObject model = Go("StalkerModel" + (i + 1), stalker.transform);
            Go("Body", model.transform).AddComponent<StalkerBody>().BodyID = i;
            Go("Weapon", model.transform).AddComponent<StalkerWeapon>().UpperBody_ID = 2 + i;
            looks.modelsList.Add(model);
        }
        looks.isModelsDelete = true;

        (BonusType type, int value)[] loot = { (BonusType.MONEY, 25), (BonusType.AMMO, 1), (BonusType.FIRST_AID_KIT, 1), (BonusType.ENERGY_DRINK, 1) };
        // Each bonus gets a 1.5 trigger box, a Sparkle particle child and a Spin child turning 90
        // about the vertical axis.
        p.bonuses = loot.Select(l =>
        {
            GameObject g = Go(l.type + "Bonus", root);
            Box(g, 1.5f, true);
            var bonus = g.AddComponent<Bonus>();
            bonus.bonusType = l.type;
            bonus.Value = l.value;
            bonus.Particle = Go("Sparkle", g.transform).AddComponent<ParticleSystem>();
            Go("Spin", g.transform).AddComponent<vRotateObject>().rotationSpeed = new Vector3(0, 90, 0);
            return bonus;
        }).ToArray();

        // A trigger-box pickup tagged only by its ObjectType; the notebook's box is twice the size
        // of food and bag.
        BonusObject Pickup(string name, ObjectType type, float size)
        {
            GameObject g = Go(name, root);
            Box(g, size, true);
            var b = g.AddComponent<BonusObject>();
            b.type = type;
            return b;
        }
        p.notebook = Pickup("Notebook", ObjectType.NOTEBOOK, 3f);
        p.food = Pickup("Food", ObjectType.FOOD, 1.5f);
        p.bag = Pickup("Bag", ObjectType.BAG, 1.5f);

        // These are the same three tool types used for the barricades, the minimap arrows and the
        // mission header icons. Objects are named AXETool, PIPETool and WRENCHTool.
        p.tools = new[] { ToolType.AXE, ToolType.PIPE, ToolType.WRENCH }.Select(t =>
        {
            GameObject g = Go(t + "Tool", root);
            Box(g, 1.5f, true);
            var tool = g.AddComponent<ToolObject>();
            tool.toolType = t;
            return tool;
        }).ToArray();

        // Shop cards: a price button, name, price and bought labels, and a value bar.
        GameObject card = Ui("ShopItem", root);
        var item = card.AddComponent<ShopItemPanel>();
        item.itemImage = Picture("ItemImage", card.transform);
        item.ItemNameText = Label("ItemName", card.transform);
        item.PriceButton = Tap("BuyButton", card.transform);
        item.PriceText = Label("Price", card.transform);
        // Only the shop card's Bought label starts with text; the weapon card's Bought label
        // starts empty.
        item.BougthedText = Label("Bought", card.transform, "BOUGHT");
        item.MoneyIcon = Picture("Coin", card.transform).gameObject;
        item.ValueBar = Ui("ValueBar", card.transform);
        // The fill sits inside ValueBar, and both names match ShowScreen's bar rule when a card is
        // on screen.
        item.ValueImage = Picture("ValueFill", item.ValueBar.transform);
        item.ValueText = Label("Value", item.ValueBar.transform);
        p.itemPanel = item;

        GameObject weaponCard = Ui("WeaponItem", root);
        var weapon = weaponCard.AddComponent<WeaponItemPanel>();
        weapon.itemImage = Picture("WeaponImage", weaponCard.transform);
        weapon.ItemNameText = Label("WeaponName", weaponCard.transform);
        // Both cards name their button BuyButton, so once cards are on screen they are told apart
        // by Name#k.
        weapon.PriceButton = Tap("BuyButton", weaponCard.transform);
        weapon.PriceText = Label("Price", weaponCard.transform);
        weapon.BougthedText = Label("Bought", weaponCard.transform);
        weapon.MoneyIcon = Picture("Coin", weaponCard.transform).gameObject;
        // The weapon card also keeps three state sprites: selected, buy and owned.
        weapon.changedSprite = Art("selected");
        weapon.standartSprite = Art("buy");
        weapon.boughtedSprite = Art("owned");
        p.weaponPanel = weapon;
        return p;
    }

    /// <summary>
    /// A zombie: Invector AI with a melee claw. Loot and the mission count come through BotDead;
    /// a zombie without it (the boss) counts through DeathEvent.
    /// </summary>
    static v_AIController Zombie(string name, Transform parent, bool withBotDead = true)
    {
        GameObject zombie = Go(name, parent, tag: "Enemy");
        var ai = zombie.AddComponent<v_AIController>();
        // Every zombie starts with these values; the boss raises maxHealth only after this
        // returns.
        ai.maxHealth = 50f;
        ai.maxDetectDistance = 15f;
        ai.distanceToLostTarget = 25f;
        ai.chaseStopDistance = 1.2f;
        ai.chaseSpeed = 3f;
        ai.minTimeToAttack = 2f;
        ai.maxTimeToAttack = 3f;
        zombie.AddComponent<Animator>();
        zombie.AddComponent<Rigidbody>().isKinematic = true;
        Box(zombie, 0.8f);
        zombie.AddComponent<NavMeshAgent>();
        var claws = Go("ZombieClaws", zombie.transform, 0, 1, 0.5f).AddComponent<vMeleeWeapon>();
        claws.damage.damageValue = 10;
        // The claws are a child 1 up and 0.5 forward dealing 10 damage, set as the manager's right
        // weapon.
        zombie.AddComponent<vMeleeManager>().SetRightWeapon(claws);
        if (withBotDead)
        {
            var dead = zombie.AddComponent<BotDead>();
            dead.mobType = MobType.ZOMBIE;
            dead.deadType = DeadType.SINKING;
            dead.waitSinkingTimer = 10f;
            dead.HasListenSound = true;
            dead.DeadSoundType = SoundType.ZOMBIE_DEATH;
        }
        else
            zombie.AddComponent<DeathEvent>().mobType = MobType.ZOMBIE;
        var sounds = zombie.AddComponent<BotSoundEffects>();
        sounds.BotHitSound = SoundType.ZOMBIE_HIT;
        sounds.BotDeathSound = SoundType.ZOMBIE_DEATH;
        return ai;
    }

    /// <summary>
    /// A plain holder of the world's points and objects for BuildManagers.
    /// </summary>
    class World
    {
        public MissionDistrict[] districts;
        public vWaypointArea waypoints;
        public Transform[] zombieDummies, toolPoints, notebookPoints;
        public Transform menuStart, topView;
        public Transform[] foodPoints, bagPoints;
    }

    static World BuildWorld(Prefabs prefabs)
    {
        var w = new World();
        Transform root = Go("World").transform;
        w.menuStart = Go("MenuStartPoint", root).transform;
        // The top view sits 60 above the center. CamChanger's second target is this point.
        w.topView = Go("TopViewPoint", root, 0, 60, 0).transform;

        // Two districts, north and south. Every district keeps zombie and stalker points far
        // apart, so one is always beyond the bots' minimum distance from the player.
        MissionDistrict District(string name, float s)
        {
            // s is 1 for North and -1 for South, and the district root sits at z = 60 * s. Zombie
            // and stalker points are its children with unscaled offsets: North's ZombiePoint1
            // lands at (-40, 0, 100), South's at (-40, 0, -20). The other points hang on the world
            // root with z scaled by s: North starts at (0, 50) and (10, 55), South at (0, -50) and
            // (10, -55).
            Transform d = Go(name, root, 0, 0, 60 * s).transform;
            var district = new MissionDistrict
            {
                Name = name,
                PlayerSpawnPoints = Points(name + "Start", root, (0, 50 * s), (10, 55 * s)),
                ZombiePoints = Points(name + "ZombiePoint", d, (-40, 40), (40, 40), (-40, -40), (40, -40)),
                StalkerPoints = Points(name + "StalkerPoint", d, (-35, 35), (35, 35), (0, -45)),
                FoodPoints = Points(name + "FoodPoint", root, (5, 58 * s), (-8, 62 * s), (12, 45 * s)),
                ToolPoints = Points(name + "ToolPoint", root, (-15, 60 * s), (15, 60 * s), (0, 75 * s)),
                PackagePoints = Points(name + "BagPoint", root, (-6, 52 * s), (8, 66 * s)),
            };
            // Only player starts get a SpawnPoint component.
            foreach (Transform t in district.PlayerSpawnPoints) t.gameObject.AddComponent<SpawnPoint>();
            return district;
        }
        w.districts = new[] { District("North", 1), District("South", -1) };
        // Each list holds North's points followed by South's.
        w.foodPoints = w.districts.SelectMany(d => d.FoodPoints).ToArray();
        w.bagPoints = w.districts.SelectMany(d => d.PackagePoints).ToArray();
        w.toolPoints = w.districts.SelectMany(d => d.ToolPoints).ToArray();
        // One notebook point per district, on opposite sides of the center.
        w.notebookPoints = Points("NotebookPoint", root, (-10, 40), (10, -40));

        w.waypoints = Go("Waypoints", root).AddComponent<vWaypointArea>();
        // Eight waypoints, four at the corners of a 60-wide square and four on the axes at 60,
        // each added to the area's list.
        foreach (Transform t in Points("Waypoint", w.waypoints.transform, (-30, 30), (30, 30), (-30, -30), (30, -30), (0, 60), (0, -60), (60, 0), (-60, 0)))
            w.waypoints.waypoints.Add(t.gameObject.AddComponent<vWaypoint>());
        // Eight dummy points, four at the corners (±50, ±50) and four on the axes at 90.
        w.zombieDummies = Points("ZombieDummy", root, (50, 50), (-50, 50), (50, -50), (-50, -50), (0, 90), (0, -90), (90, 0), (-90, 0));

        // Each barricade is a 6-wide trigger box keyed to one tool: AXE at (-25, 40), PIPE at (25,
        // -40), WRENCH at (25, 70). Objects are named BarricadeAXE and so on.
        foreach (var (tool, x, z) in new[] { (ToolType.AXE, -25f, 40f), (ToolType.PIPE, 25f, -40f), (ToolType.WRENCH, 25f, 70f) })
        {
            GameObject barricade = Go("Barricade" + tool, root, x, 0, z);
            Box(barricade, 6f, true);
            barricade.AddComponent<Barricade>().barricadeTool = tool;
        }

        // Coins lying in both districts.
        foreach (var (x, z) in new[] { (3f, 53f), (-3f, 47f), (3f, -53f), (-3f, -47f) })
        {
            // Clones of the MONEY bonus renamed "Coins", so all four share one name and Commands
            // reaches them as Coins, Coins#2 and so on.
            Bonus coin = UnityEngine.Object.Instantiate(prefabs.bonuses[0], new Vector3(x, 0, z), Quaternion.identity);
            coin.name = "Coins";
            coin.transform.SetParent(root);
        }

        // A turret on a tower east of the centre and a gun tower west of it.
        GameObject turret = Go("Turret", root, 60, 6, 0, "Enemy");
        // The turret gets a solid 2 by 2 box; the tower below gets no collider.
        Box(turret, 2f, false, 2f);
        var turretObject = turret.AddComponent<TurretObject>();
        turretObject.dist = 50f;
        turretObject.BulletSpeed = 5f;
        turretObject.BulletDamage = 2f;
        turretObject.TurretBullet = prefabs.enemyBullet.gameObject;
        // The turret aims 5.5 above the player; its muzzle sits 4.5 below its pivot to hit the body.
        turretObject.SpawnPoints = new[] { Go("TurretMuzzle", turret.transform, 0, -4.5f, 1.5f).transform };
        // The turret's sound source does not play on awake.
        turret.AddComponent<AudioSource>().playOnAwake = false;
        GameObject tower = Go("Tower", root, -60, 0, 0, "Enemy");
        var towerObject = tower.AddComponent<TowerObject>();
        towerObject.dist = 50f;
        towerObject.BulletSpeed = 5f;
        towerObject.BulletDamage = 2f;
        towerObject.TurretBullet = prefabs.enemyBullet.gameObject;
        // The tower's cursor sits 8 above its base.
        towerObject.TowerCursor = Go("TowerCursor", tower.transform, 0, 8, 0).transform;

        // A soldier guards the tower: Invector AI with a rifle held as a melee weapon, its stats
        // from the mob sheet. The guards keep their posts, far from the start points.
        GameObject soldier = Go("Soldier", root, -65, 0, 5, "Enemy");
        // The soldier takes none of the zombie's chase or attack values here; only its detect and
        // lose distances are set.
        var soldierAi = soldier.AddComponent<v_AIController>();
        soldierAi.maxDetectDistance = 25f;
        soldierAi.distanceToLostTarget = 35f;
        soldier.AddComponent<Animator>();
        soldier.AddComponent<Rigidbody>().isKinematic = true;
        Box(soldier, 0.8f);
        soldier.AddComponent<NavMeshAgent>();
        var soldierMelee = soldier.AddComponent<vMeleeManager>();
        var rifle = Go("SoldierGun", soldier.transform, 0, 1.2f, 0.3f).AddComponent<vMeleeWeapon>();
        rifle.distanceToAttack = 20f;
        // The rifle object carries both a vMeleeWeapon and a vShooterWeapon, and the shooter
        // manager holds the latter.
        soldier.AddComponent<vShooterManager>().rWeapon = rifle.gameObject.AddComponent<vShooterWeapon>();
        var soldierGun = soldier.AddComponent<BotShootWeapon>();
        soldierGun.weaponType = MobWeaponType.RIFLE;
        soldierGun.BulletPrefab = prefabs.enemyBullet.gameObject;
        soldierGun.BulletPoint = Go("BulletPoint", soldier.transform, 0, 1.2f, 0.6f).transform;
        soldierGun.weapon = rifle;
        soldierGun.meleeManager = soldierMelee;
        // Unlike the stalker's shooter, which is given botController, this one is given the
        // v_AIController.
        soldierGun.aiController = soldierAi;
        soldier.AddComponent<SoldierStats>().mobWeaponType = MobWeaponType.RIFLE;
        var soldierDead = soldier.AddComponent<BotDead>();
        // The soldier's death uses MobType.STALKER and the same particle as the stalker prefab.
        soldierDead.mobType = MobType.STALKER;
        soldierDead.deadType = DeadType.PARTICLE;
        soldierDead.DeadParticle = prefabs.deathBurst;
        soldier.AddComponent<BotSoundEffects>().BotAttackSound = SoundType.RIFLE_SHOT;

        // A boss zombie far in the north, with its name over its head.
        v_AIController boss = Zombie("BossZombie", root, false);
        // The boss is moved after creation, and its health of 150 replaces the 50 set in Zombie.
        boss.transform.position = new Vector3(60, 0, 120);
        boss.maxHealth = 150f;
        GameObject bossLabel = Go("BossName", boss.transform, 0, 3, 0);
        // The BossNameUI and the Text it fills sit on the same object, 3 above the boss.
        bossLabel.AddComponent<BossNameUI>().BossNameText = bossLabel.AddComponent<Text>();

        // Scenery: trees filled in by LoadingPrefabs in batches, and a crate that breaks.
        GameObject trees = Go("Trees", root);
        var loader = trees.AddComponent<LoadingPrefabs>();
        loader.prefabs = prefabs.tree;
        // The loader is given two per frame with a 0.1 pause, and six TreePoint children under
        // Trees.
        loader.numbersInOneFrame = 2;
        loader.pauseBetweenInstantiate = 0.1f;
        Points("TreePoint", trees.transform, (-80, -80), (80, -80), (-80, 80), (80, 80), (-100, 0), (100, 0));
        GameObject crate = Go("Crate", root, 6, 0, 6);
        Box(crate, 1f, false, 1f);
        // The crate is a solid 1 by 1 box with 30 health.
        crate.AddComponent<Breakeable>().health = 30f;
        return w;
    }

    /// <summary>
    /// A plain holder of the player's components for BuildManagers.
    /// </summary>
    class Player
    {
        public vThirdPersonController controller;
        public PlayerWeaponController weapons;
        public PlayerStatManager stats;
        public vLockOn lockOn;
    }

    static Player BuildPlayer(Prefabs prefabs, WeaponsCloudData[] weaponRows, SkinShopItem[] skinRows)
    {
        var p = new Player();
        GameObject body = Go("Player", tag: "Player");
        p.controller = body.AddComponent<vThirdPersonController>();
        body.AddComponent<Animator>();
        // The freeze keeps the body at its height and stops physics from turning it.
        body.AddComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezePositionY | RigidbodyConstraints.FreezeRotation;
        Box(body, 0.8f);
        var shooter = body.AddComponent<vShooterManager>();
        var ammo = body.AddComponent<vAmmoManager>();
        body.AddComponent<vMeleeManager>();
        p.weapons = body.AddComponent<PlayerWeaponController>();
        p.stats = body.AddComponent<PlayerStatManager>();
        var effects = body.AddComponent<PlayerEffects>();
        effects.HealParticle = Go("HealEffect", body.transform).AddComponent<ParticleSystem>();
        effects.FastTrail = Go("FastTrail", body.transform).AddComponent<TrailRenderer>();
        body.AddComponent<vTopDownShooterInput>();
        p.lockOn = body.AddComponent<vLockOn>();

        // One weapon model per row of the weapons sheet, in the right hand; the row is its itemID
        // and its ammo entry.
        Transform hand = Go("RightHand", body.transform, 0.3f, 1.2f, 0.3f).transform;
        var data = new List<PlayerWeaponData>();
        // Each row gets a slot and an ammo entry, melee rows included, so ammo IDs match row
        // indexes. For example, row 0 melee and row 1 firearm give slots with itemID 0 and 1,
        // WeaponID 1 and 2, and the gun's ammoID 1 matches vAmmo 1.
        for (int i = 0; i < weaponRows.Length; i++)
        {
            WeaponsCloudData row = weaponRows[i];
            GameObject model = Go(row.Name, hand);
            var slot = new PlayerWeaponData { itemID = i, WeaponPrefab = model, ArmPoint = hand, WeaponID = i + 1 };
            if (row.Type == WeaponType.COLDSTEEL)
            {
                var melee = model.AddComponent<vMeleeWeapon>();
                // The cast drops the fraction: a sheet damage of 12.7 becomes 12.
                melee.damage.damageValue = (int)row.Damage;
                melee.distanceToAttack = 2f;
                model.AddComponent<PlayerWeapon>().weaponName = row.Name;
            }
            else
            {
                var gun = model.AddComponent<vShooterWeapon>();
                gun.ammoID = i;
                // Guns come loaded: a full clip, the reserve from the saved packs.
                gun.ammoCount = row.CageVolume;
                gun.upperBodyID = 1f;
                gun.reloadTime = row.Reload;
                gun.projectile = prefabs.playerBullets[row.Name];
                // The gun's muzzle and the slot's bullet spawn point are one object, 0.6 in front
                // of the model.
                gun.muzzle = slot.BulletSpawnPoint = Go("Muzzle", model.transform, 0, 0, 0.6f).transform;
                slot.UppedBodyID = 1f;
            }
            data.Add(slot);
            ammo.ammos.Add(new vAmmo { ammoID = i });
        }
        p.weapons.Weapons = data.ToArray();
        // The aim object sits 2 ahead of the player, just above the ground.
        p.weapons.PlayerAim = Go("PlayerAim", body.transform, 0, 0.1f, 2f);

        // One look per row of the skins sheet.
        var customize = body.AddComponent<CustomizeModel>();
        // The materials list follows the sheet's row order, one entry per skin, each with a
        // renderer and a material named after the skin.
        foreach (SkinShopItem skin in skinRows)
        {
            var renderer = Go(skin.name + "Outfit", body.transform).AddComponent<MeshRenderer>();
            customize.materialsList.Add(new Meshes { meshesArray = new[] { new MeshMaterial { renderer = renderer, material = new Material { name = skin.name } } } });
        }
        return p;
    }

    static void BuildManagers(Prefabs prefabs, World world, Player player, WeaponsCloudData[] weaponRows, SkinShopItem[] skinRows)
    {
        var gameManager = Go("GameManager").AddComponent<GameManager>();
        var menu = Go("MenuManager").AddComponent<MenuManager>();
        Go("MoneyController").AddComponent<MoneyController>();
        Go("AdsControl").AddComponent<AdsControl>();
        var cheats = Go("CheatGUI").AddComponent<LANRIDORCheatGUI>();

        var bullets = Go("BulletController").AddComponent<BulletController>();
        // The bullet controller uses the enemy bullet prefab.
        bullets.bulletPrefab = prefabs.enemyBullet;

        var bonuses = Go("BonusesController").AddComponent<BonusesController>();
        // The bonus prefabs stay in loot order, MONEY first.
        bonuses.BonusPrefab = prefabs.bonuses;
        bonuses.NotebookPrefab = prefabs.notebook.gameObject;
        bonuses.NotebookSpawnPoints = world.notebookPoints;
        bonuses.bonusesArray = new[]
        {
            new BonusesOnLocation { bonusPrefab = prefabs.food, spawnPoints = world.foodPoints },
            new BonusesOnLocation { bonusPrefab = prefabs.bag, spawnPoints = world.bagPoints },
        };

        // Every mission type named in the three levels (kill zombies, kill stalkers, download
        // data, find food, find bags) has exactly one entry in missionValues.
        var missions = Go("MissionManager").AddComponent<MissionManager>();
        missions.missionDistricts = world.districts;
        missions.levels = new[]
        {
            new MissionsList { type = new[] { MissionType.KILL_ZOMBIE, MissionType.FIND_FOOD } },
            new MissionsList { type = new[] { MissionType.KILL_STALKER, MissionType.FIND_BAG } },
            new MissionsList { type = new[] { MissionType.DOWNLOAD_DATA, MissionType.KILL_ZOMBIE } },
        };
        missions.missionValues = new[]
        {
            new MissionValues { type = MissionType.KILL_ZOMBIE, maxValue = 5, icon = Art("ZombieIcon"), desc = "Kill 5 zombies" },
            new MissionValues { type = MissionType.KILL_STALKER, maxValue = 3, icon = Art("StalkerIcon"), desc = "Kill 3 stalkers" },
            new MissionValues { type = MissionType.DOWNLOAD_DATA, maxValue = 1, icon = Art("NotebookIcon"), desc = "Download the data from a notebook" },
            new MissionValues { type = MissionType.FIND_FOOD, maxValue = 3, icon = Art("FoodIcon"), desc = "Find 3 food packs" },
            new MissionValues { type = MissionType.FIND_BAG, maxValue = 2, icon = Art("BagIcon"), desc = "Find 2 bags" },
        };

        var bots = Go("BotsController").AddComponent<BotsController>();
        bots.TPC = player.controller;
        bots.zombiePrefab = prefabs.zombie;
        // The stalker prefab is the only entry in its array; zombies are capped at 12.
        bots.stalkerPrefab = new[] { prefabs.stalker };
        bots.waypointArea = world.waypoints;
        bots.missionManager = missions;
        bots.zombieDummies = world.zombieDummies;
        bots.maxZombie = 12;
        // The guardian zone in the north turns every bot on the player who walks in.
        GameObject guardian = Go("GuardianZone", null, 0, 0, 95);
        // The zone is a 30-wide, 4-tall trigger with no parent, 95 north of the center.
        Box(guardian, 30f, true, 4f);
        guardian.AddComponent<Guardian>();

        var tools = Go("ToolsController").AddComponent<ToolsController>();
        tools.toolPrefabs = prefabs.tools;
        tools.toolSpawnPoints = world.toolPoints;

        // The camera follows the player; the camera button cycles it to a view from above.
        GameObject cameraObject = Go("MainCamera", tag: "MainCamera");
        cameraObject.AddComponent<Camera>();
        var follow = cameraObject.AddComponent<SmoothFollow>();
        var camChanger = Go("CameraRig").AddComponent<CamChanger>();
        camChanger.smoothFollow = follow;
        // Index 0 follows the player and index 1 is the top view.
        camChanger.targets = new[] { player.controller.transform, world.topView };

        var cursor = Go("AimCursor").AddComponent<ShooterTopDownCursor>();
        cursor.sprite = Go("AimCursorSprite", cursor.transform);
        // The cursor's line renderer sits on the cursor object and its sprite on a child.
        cursor.lineRender = cursor.gameObject.AddComponent<LineRenderer>();
        var lockOnMarker = Go("LockOnMarker").AddComponent<TargetController>();
        lockOnMarker.TargetParticle = Go("LockOnParticle", lockOnMarker.transform).AddComponent<ParticleSystem>();

        // The canvas and its panels.
        GameObject canvas = new GameObject("Canvas", typeof(RectTransform));
        var ui = canvas.AddComponent<GameInterface>();
        Transform c = canvas.transform;

        var minimap = Go("MinimapCamera").AddComponent<MinimapController>();
        minimap.PlayerTransform = player.controller.transform;
        GameObject mapPanel = Ui("Minimap", c);
        // The minimap container is 200 by 200, with one arrow per tool, each holding an image
        // child.
        minimap.MinimapContainer = (RectTransform)mapPanel.transform;
        minimap.MinimapContainer.sizeDelta = new Vector2(200, 200);
        minimap.Cursors = new[] { ToolType.AXE, ToolType.PIPE, ToolType.WRENCH }.Select(t =>
        {
            GameObject arrow = Ui(t + "Arrow", mapPanel.transform);
            return new CursorForBarricade { tool = t, cursorRect = (RectTransform)arrow.transform, imageRect = (RectTransform)Picture(t + "ArrowImage", arrow.transform).transform };
        }).ToArray();

        // First screen.
        GameObject first = Ui("FirstScreenPanel", c);
        Tap("PlayButton", first.transform, menu.CheckAndPlay);
        Tap("MenuShopButton", first.transform, menu.OpenShop);
        Text menuMoney = Label("MoneyText", first.transform);
        // Hidden in the scene; CheckPlatform shows it where the platform wants it.
        var privacy = Tap("PrivacyButton", first.transform, active: false);
        var privacyEvent = privacy.gameObject.AddComponent<SendFlurryEvent>();
        // Tap got no listener here, so the event call is the privacy button's only click action.
        privacy.onClick.AddListener(() => privacyEvent.SetStringEvent("Tap Privacy Policy"));
        var license = first.AddComponent<LicenseManager>();
        // The lambdas call ViewLicense on the manager created on the line above: true from the
        // open button, false from the close button.
        license.OpenLicenseButton = Tap("LicenseButton", first.transform, () => license.ViewLicense(true));
        license.LicensePanel = Ui("LicensePanel", first.transform);
        license.licenseText = Label("LicenseText", license.LicensePanel.transform);
        license.license = "The game's scripts run here on stand-ins for the engine and the SDK.";
        Tap("LicenseCloseButton", license.LicensePanel.transform, () => license.ViewLicense(false));
        var soundPanel = Ui("SoundPanel", first.transform).AddComponent<SoundPanel>();
        soundPanel.musicSlider = Ui("MusicSlider", soundPanel.transform).AddComponent<Slider>();
        soundPanel.soundSlider = Ui("SoundSlider", soundPanel.transform).AddComponent<Slider>();
        // Both sound sliders start at 1.
        soundPanel.musicSlider.value = soundPanel.soundSlider.value = 1f;
        soundPanel.musicButton = Tap("MusicButton", soundPanel.transform);
        soundPanel.soundButton = Tap("SoundButton", soundPanel.transform);
        soundPanel.buttonOn = Art("sound_on");
        soundPanel.buttonOff = Art("sound_off");

        // Shop: four tabs and their panels.
        GameObject shopPanel = Ui("ShopPanel", c);
        Text shopMoney = Label("ShopMoneyText", shopPanel.transform);
        var header = Ui("ShopHeader", shopPanel.transform).AddComponent<ShopHeaderButtons>();
        ShopButton TabButton(string name, ShopType type)
        {
            var tab = Tap(name, header.transform).gameObject.AddComponent<ShopButton>();
            tab.shopType = type;
            tab.buttonOn = Art("tab_on");
            tab.buttonOff = Art("tab_off");
            return tab;
        }
        // The tab order (weapons, items, upgrades, skins) is the same as shopController.shops
        // below.
        header.buttons = new[] { TabButton("WeaponsTab", ShopType.WEAPON), TabButton("ItemsTab", ShopType.HELPFUL), TabButton("UpgradesTab", ShopType.CHARACTERISTICS), TabButton("SkinsTab", ShopType.SKINS) };

        GameObject weaponsPanel = Ui("WeaponShopPanel", shopPanel.transform);
        var weaponShop = weaponsPanel.AddComponent<WeaponShop>();
        weaponShop.shopType = ShopType.WEAPON;
        weaponShop.sheetName = "weapons";
        // One sprite per weapons-sheet row, named after the row.
        weaponShop.weapons = weaponRows.Select(r => new ShopItemSprites { Name = r.Name, sprite = Art(r.Name) }).ToArray();
        weaponShop.shopItemPrefab = prefabs.weaponPanel;
        weaponShop.rootWindowTransform = Ui("WeaponShopContent", weaponsPanel.transform).transform;
        // Weapon cards are laid out in 300 by 400 cells.
        weaponShop.rootWindowTransform.gameObject.AddComponent<GridLayoutGroup>().cellSize = new Vector2(300, 400);
        // One type button for each of COLDSTEEL and FIREARMS, named COLDSTEELTypeButton and
        // FIREARMSTypeButton.
        weaponShop.typeButtons = new[] { WeaponType.COLDSTEEL, WeaponType.FIREARMS }.Select(type =>
        {
            var typeButton = Tap(type + "TypeButton", weaponsPanel.transform).gameObject.AddComponent<ChangeWeaponTypeButton>();
            typeButton.Type = type;
            typeButton.buttonOn = Art("type_on");
            typeButton.buttonOff = Art("type_off");
            return typeButton;
        }).ToArray();

        GameObject itemsPanel = Ui("ItemsShopPanel", shopPanel.transform);
        var helpfulShop = itemsPanel.AddComponent<HelpfulShop>();
        helpfulShop.shopType = ShopType.HELPFUL;
        helpfulShop.sheetName = "helpful";
        helpfulShop.helpfulItems = new[] { "First aid kit", "Energy drink", "Ammo pack" }.Select(n => new ShopItemSprites { Name = n, sprite = Art(n) }).ToArray();
        helpfulShop.shopItemPrefab = prefabs.itemPanel;
        helpfulShop.rootWindowTransform = Ui("ItemsShopContent", itemsPanel.transform).transform;

        GameObject upgradesPanel = Ui("UpgradesShopPanel", shopPanel.transform);
        var upgrades = upgradesPanel.AddComponent<CharacteristicsShop>();
        upgrades.shopType = ShopType.CHARACTERISTICS;
        upgrades.sheetName = "characteristics";
        upgrades.sheetCharacteristicsPricesName = "characteristicsPrices";
        // Each ability row gets an upgrade button wired to TapToUpgrade, a Bar with a fill Image,
        // price and name labels and a coin. Show lists the fill, such as HEALTHUpgradeFill, as a
        // bar because the Bar object has no Image.
        upgrades.AbilityShopItems = new[] { "HEALTH", "SPEED", "ENDURANCE" }.Select(n =>
        {
            GameObject row = Ui(n + "Upgrade", upgradesPanel.transform);
            var ability = row.AddComponent<UpgradableAbility>();
            ability.abilityTypeName = n;
            ability.buyButton = Tap(n + "UpgradeButton", row.transform, ability.TapToUpgrade).gameObject;
            ability.bar = Ui(n + "UpgradeBar", row.transform).AddComponent<Bar>();
            ability.bar.fillImage = Picture(n + "UpgradeFill", ability.bar.transform);
            ability.priceText = Label(n + "UpgradePrice", row.transform);
            ability.nameText = Label(n + "UpgradeName", row.transform, n);
            ability.coinImage = Picture(n + "UpgradeCoin", row.transform).gameObject;
            return ability;
        }).ToArray();

        GameObject skinsPanel = Ui("SkinsShopPanel", shopPanel.transform);
        var skins = skinsPanel.AddComponent<SkinsShop>();
        skins.shopType = ShopType.SKINS;
        // Only the skins shop is given a panel mode.
        skins.panelMode = ShopPanelMode.OnlyMenu;
        skins.sheetName = "skins";
        skins.skinItems = skinRows.Select(r => new ShopItemSprites { Name = r.name, sprite = Art(r.name) }).ToArray();
        skins.shopItemPrefab = prefabs.itemPanel;
        skins.rootWindowTransform = Ui("SkinsShopContent", skinsPanel.transform).transform;
        skins.shopImage = Picture("SkinPreview", skinsPanel.transform);

        // Each shop's panel is the shop's own object.
        foreach (Shop shop in new Shop[] { weaponShop, helpfulShop, upgrades, skins }) shop.shopPanel = shop.gameObject;

        var shopController = Go("ShopController").AddComponent<ShopControllerNew>();
        shopController.shopButtons = header;
        shopController.shops = new Shop[] { weaponShop, helpfulShop, upgrades, skins };
        // Order matters: index 2, FreeMoneyButton, is what CheckPlatform receives as its rewards
        // button.
        shopController.DownPanelButtons = new[]
        {
            Tap("ShopCloseButton", shopPanel.transform, menu.CloseShop).gameObject,
            Tap("ShopPlayButton", shopPanel.transform, menu.CheckAndPlay).gameObject,
            Tap("FreeMoneyButton", shopPanel.transform, menu.GetRewardFreeMoney).gameObject,
        };
        shopController.GamePanelButtons = new[] { Tap("ShopBackButton", shopPanel.transform, menu.CloseShopFromGame).gameObject };
        var platform = canvas.AddComponent<CheckPlatform>();
        platform.privacyPolicy = new[] { privacy.gameObject };
        platform.rewards = new[] { shopController.DownPanelButtons[2] };

        // Game panel.
        GameObject gamePanel = Ui("GamePanel", c);
        Transform g = gamePanel.transform;
        Text gameMoney = Label("GameMoneyText", g);
        // The health and stamina fields are Images named HealthBar and StaminaBar, so show prints
        // them as bars with percentages.
        ui.HealthSlider = Picture("HealthBar", g);
        ui.ArmorSlider = Picture("StaminaBar", g);
        var missionHeader = Ui("MissionHeader", g).AddComponent<MissionHeaderPanel>();
        // The mission header and the interface share one label.
        missionHeader.missionText = ui.MissionText = Label("MissionText", missionHeader.transform);
        Tap("MissionHeaderButton", missionHeader.transform, missionHeader.ViewMissionInfo);
        foreach (ToolType t in new[] { ToolType.AXE, ToolType.PIPE, ToolType.WRENCH })
            missionHeader.iconList.Add(new ToolIcon { type = t, image = Picture(t + "Icon", missionHeader.transform) });
        ui.missionHeaderPanel = missionHeader;
        ui.EventText = Label("EventText", g);
        ui.FirstAidButton = Tap("FirstAidButton", g);
        // The first-aid icon is the button's own Image, not a separate picture.
        ui.FirstAidIcon = ui.FirstAidButton.image;
        ui.FirstAidText = Label("FirstAidText", ui.FirstAidButton.transform);
        ui.EnergyDrinkButton = Tap("EnergyDrinkButton", g);
        ui.EnergyDrinkText = Label("EnergyDrinkText", ui.EnergyDrinkButton.transform);
        ui.ShootingButton = Tap("ShootButton", g);
        ui.ShootingButtonImage = ui.ShootingButton.image;
        // Shooting runs on pointer down and up rather than on click, so press ShootButton starts
        // fire and release ShootButton stops it.
        OnPointer(ui.ShootingButton.gameObject, EventTriggerType.PointerDown, e => player.weapons.StartShooting());
        OnPointer(ui.ShootingButton.gameObject, EventTriggerType.PointerUp, e => player.weapons.StopShooting());
        ui.ShootWeaponSprite = Art("shoot");
        ui.MeleeWeaponSprite = Art("hit");
        // The reload button calls ReloadAmmo with false.
        ui.ReloadButton = Tap("ReloadButton", g, () => player.weapons.ReloadAmmo(false));
        ui.ChangeWeaponButton = Tap("ChangeWeaponButton", g);
        ui.ChangeButtonImage = ui.ChangeWeaponButton.image;
        ui.ShootWeaponChangeSprite = Art("to_gun");
        ui.MeleeWeaponChangeSprite = Art("to_melee");
        ui.WeaponChangedImage = Picture("WeaponImage", g);
        ui.ReloadAmmoBar = Picture("ReloadBar", g);
        // The damage overlay starts hidden.
        ui.DamageImage = Picture("DamageImage", g, false);
        ui.AmmoPanel = Ui("AmmoPanel", g);
        ui.UseButton = Tap("UseButton", g, tools.UseTool);
        ui.BarricadeTimer = Ui("BarricadeTimer", g);
        ui.BarricadeImageSlider = Picture("BarricadeBar", ui.BarricadeTimer.transform);
        var message = Ui("MessagePanel", g).AddComponent<MessagePanel>();
        message.messageText = Label("MessageText", message.transform);
        message.imageObject = Ui("MessageIcon", message.transform);
        message.infoImage = message.imageObject.AddComponent<Image>();
        ui.messagePanel = message;
        var missionPanel = Ui("MissionPanel", g).AddComponent<MissionPanel>();
        // The background starts inactive, hiding the panel's text, icon and close button with it.
        missionPanel.BackgroundObject = Ui("MissionPanelBackground", missionPanel.transform, false);
        missionPanel.messageText = Label("MissionPanelText", missionPanel.BackgroundObject.transform);
        missionPanel.imageObject = Ui("MissionPanelIcon", missionPanel.BackgroundObject.transform);
        missionPanel.infoImage = missionPanel.imageObject.AddComponent<Image>();
        Tap("MissionPanelCloseButton", missionPanel.BackgroundObject.transform, missionPanel.ClosePanel);
        ui.missionPanel = missionPanel;
        Tap("PauseButton", g, () => menu.PauseButton(true));
        Tap("GameShopButton", g, menu.OpenShop);
        Tap("CameraButton", g, camChanger.ChangeCam);
        Button lockOnButton = Tap("LockOnButton", g, player.lockOn.ToggleLockOn);
        // The lock-on button calls ToggleLockOn first, then starts a 2-second timer on its
        // cooldown picture, in the order the listeners were added.
        var lockOnCooldown = Picture("LockOnCooldown", lockOnButton.transform).gameObject.AddComponent<btnCd>();
        lockOnButton.onClick.AddListener(() => lockOnCooldown.SetTimer(2f));
        // This is the only Joystick in the scene, so it is the one the joystick command finds.
        var joystick = Ui("Joystick", g).AddComponent<Joystick>();
        var forward = Ui("ForwardControls", g).AddComponent<AdditionalControls>();
        // The controller takes the axis name as it stands right after AddControls is added.
        player.controller.forwardAxisName = forward.axisName;
        // ForwardButton sets forward to true; BackwardButton keeps the default.
        Ui("ForwardButton", forward.transform).AddComponent<ControlsButton>().forward = true;
        Ui("BackwardButton", forward.transform).AddComponent<ControlsButton>();
        GameObject cameraPanel = Ui("CameraPanel", g);
        var drag = cameraPanel.AddComponent<ControlsPanel>();
        cameraPanel.AddComponent<EmptyCanvasRenderer>();
        // Pointer down, drag and exit on the camera panel are routed through an EventTrigger to
        // the matching ControlsPanel methods.
        OnPointer(cameraPanel, EventTriggerType.PointerDown, drag.PointerDown);
        OnPointer(cameraPanel, EventTriggerType.Drag, drag.Drag);
        OnPointer(cameraPanel, EventTriggerType.PointerExit, drag.PointerExit);
        GameObject bossPanel = Ui("BossPanel", g);
        bossPanel.AddComponent<BossNameUI>().BossNameText = Label("BossPanelName", bossPanel.transform);

        // Pause panel.
        GameObject pausePanel = Ui("PausePanel", c);
        Tap("ResumeButton", pausePanel.transform, () => menu.PauseButton(false));
        Tap("PauseMenuButton", pausePanel.transform, menu.OpenMenu);
        Tap("PauseShopButton", pausePanel.transform, menu.OpenShop);
        ui.PauseMissionText = Label("PauseMissionText", pausePanel.transform);
        ui.SensitivitySlider = Ui("SensitivitySlider", pausePanel.transform).AddComponent<Slider>();
        // The slider starts at the joystick's sensitivity as it stands at build time.
        ui.SensitivitySlider.value = joystick.sensitivity;
        ui.SensitivityButton = Tap("SensitivityButton", pausePanel.transform);
        var controls = Go("Controls").AddComponent<MeleeCombatInput>();
        controls.gameInterface = ui;
        controls.joystick = joystick;

        // Result panel.
        GameObject resultPanel = Ui("WinLosePanel", c);
        Transform r = resultPanel.transform;
        ui.WinLoseHeaderImage = Picture("WinLoseHeaderImage", r);
        ui.WinSprite = Art("win");
        ui.LoseSprite = Art("lose");
        ui.WinLoseHeaderText = Label("WinLoseHeaderText", r);
        ui.ScoreLevelText = Label("ScoreText", r);
        ui.ShopButton = Tap("ResultShopButton", r, menu.OpenShop);
        ui.MenuButton = Tap("ResultMenuButton", r, menu.OpenMenu);
        // Next level calls StartGame; the icon and its next and restart sprites are left to the
        // interface.
        ui.NextLevelButton = Tap("NextLevelButton", r, menu.StartGame);
        ui.NextLevelIcon = Picture("NextLevelIcon", ui.NextLevelButton.transform);
        ui.NextLevelSprite = Art("next");
        ui.RestartLevelSprite = Art("restart");
        Tap("MoreGamesButton", r, menu.SetMoreGamesEvent);
        Tap("RateAppButton", r, menu.SetRateAppEvent);
        resultPanel.AddComponent<SendFlurryEventWinLose>();

        GameObject ammoPanel = Ui("AddAmmoPanel", c);
        ui.AddAmmoPanel = ammoPanel;
        Tap("AddAmmoRewardButton", ammoPanel.transform, player.weapons.AddAmmo);
        Tap("AddAmmoMenuButton", ammoPanel.transform, menu.OpenMenu);

        // The no-money, loading and rate panels all start hidden.
        ui.noMoneyPanel = Ui("NoMoneyPanel", c, false);
        Tap("NoMoneyRewardButton", ui.noMoneyPanel.transform, menu.GetRewardNoMoneyPanel);
        Tap("NoMoneyCloseButton", ui.noMoneyPanel.transform, ui.CloseNoMoneyPanel);
        ui.LoadingPanel = Ui("LoadingPanel", c, false);
        ui.RateAsPanel = Ui("RateAsPanel", c, false);
        // The money labels of the menu, the shop and the game panel.
        ui.moneyText = new[] { menuMoney, shopMoney, gameMoney };
        // The cheat panel lies over every screen.
        GameObject cheatPanel = Ui("CheatPanel", c);
        Tap("CheatClearButton", cheatPanel.transform, cheats.ClearPrefs);
        Tap("CheatMoneyButton", cheatPanel.transform, cheats.AddMoney);

        var tutorial = Go("TutorialController").AddComponent<TutorialController>();
        // The tutorial panel starts hidden, carries a Button, and its three steps point at the
        // joystick, the shoot button and the mission header.
        tutorial.TutorialPanel = Ui("TutorialPanel", c, false);
        tutorial.TutorialPanel.AddComponent<Button>();
        tutorial.Steps = new[]
        {
            new TutorialStep { targetObject = joystick.gameObject, tutorialObject = Label("TutorialMove", tutorial.TutorialPanel.transform, "Drag the joystick to walk").gameObject },
            new TutorialStep { targetObject = ui.ShootingButton.gameObject, tutorialObject = Label("TutorialShoot", tutorial.TutorialPanel.transform, "Hold to shoot").gameObject },
            new TutorialStep { targetObject = missionHeader.gameObject, tutorialObject = Label("TutorialMission", tutorial.TutorialPanel.transform, "Tap the header to see the mission").gameObject },
        };

        // Music per panel, one clip per sound cue, and the sources that play them.
        var sound = Go("SoundManager").AddComponent<SoundManager>();
        AudioClip menuTheme = Clip("MenuTheme"), battleTheme = Clip("BattleTheme");
        // One track for each of the six states the menu panels below use.
        sound.musicForPanel = new List<PanelMusic>
        {
            new PanelMusic { state = MenuState.FirstScreen, clip = menuTheme },
            new PanelMusic { state = MenuState.Shop, clip = menuTheme },
            new PanelMusic { state = MenuState.Game, clip = battleTheme },
            new PanelMusic { state = MenuState.Pause, clip = menuTheme },
            new PanelMusic { state = MenuState.WinLose, clip = Clip("ResultTheme") },
            new PanelMusic { state = MenuState.AddAmmo, clip = battleTheme },
        };
        // One cue per SoundType value, its clip named by the lowercased enum name: ZOMBIE_HIT
        // gives "zombie_hit".
        sound.soundsForGame = Enum.GetValues(typeof(SoundType)).Cast<SoundType>().Select(t => new Sounds { type = t, clip = Clip(t.ToString().ToLowerInvariant()) }).ToList();
        sound.musicSource = Go("MusicSource", sound.transform).AddComponent<AudioSource>();
        sound.musicSource.loop = true;
        // Three sources named SoundSource1 to SoundSource3; the one-shot source is appended as a
        // fourth below.
        sound.soundSources = Enumerable.Range(1, 3).Select(i => Go("SoundSource" + i, sound.transform).AddComponent<AudioSource>()).ToArray();
        sound.playerOneShotSoundSource = Go("OneShotSource", sound.transform).AddComponent<AudioSource>();
        // The one-shot source is one of the sources the sound volume governs.
        sound.soundSources = sound.soundSources.Append(sound.playerOneShotSoundSource).ToArray();
        sound.soundPanel = soundPanel;

        var playerController = Go("PlayerController").AddComponent<PlayerController>();
        playerController.personController = player.controller;
        playerController.ShopController = shopController;
        playerController.playerStatManager = player.stats;
        playerController.menuStartPoint = world.menuStart;
        // The weapon controller is handed the weapon shop built above.
        player.weapons.weaponShop = weaponShop;

        menu.gameInterface = ui;
        // Each panel pairs a state with its root object and a time scale: 0 for Shop, Pause and
        // Add ammo, 1 for the rest.
        menu.panels = new List<Panel>
        {
            new Panel { name = "First screen", state = MenuState.FirstScreen, gameObjects = new[] { first }, timeScale = 1f },
            new Panel { name = "Shop", state = MenuState.Shop, gameObjects = new[] { shopPanel }, timeScale = 0f },
            new Panel { name = "Game", state = MenuState.Game, gameObjects = new[] { gamePanel }, timeScale = 1f },
            new Panel { name = "Pause", state = MenuState.Pause, gameObjects = new[] { pausePanel }, timeScale = 0f },
            new Panel { name = "Result", state = MenuState.WinLose, gameObjects = new[] { resultPanel }, timeScale = 1f },
            new Panel { name = "Add ammo", state = MenuState.AddAmmo, gameObjects = new[] { ammoPanel }, timeScale = 0f },
        };

        // The game manager is wired last, once every component it refers to exists.
        gameManager.menuManager = menu;
        gameManager.missionManager = missions;
        gameManager.playerController = playerController;
        gameManager.shooterTopDownCursor = cursor;
        gameManager.gameInterface = ui;
        gameManager.weaponShop = weaponShop;
        gameManager.helpfulShop = helpfulShop;
        gameManager.tutorialController = tutorial;
        gameManager.bonusesController = bonuses;
        gameManager.botsController = bots;
        gameManager.playerWeaponController = player.weapons;
        gameManager.bulletController = bullets;
        gameManager.toolsController = tools;
        gameManager.minimapController = minimap;
    }
}
