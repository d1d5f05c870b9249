/*
 * Connects the Invector third-person character to the shops, the save data and the UI through one
 * scene-wide instance. Start begins a half-second health and stamina poll, subscribes to the shops
 * so purchases reapply stats, and hooks the menu's start-game event to rebind the live character.
 * Consumable methods change SaveManager.Instance.saveCell, write it with SaveData and report new
 * counts through the public actions. Several methods replace personController, usually with
 * vGameController.instance.currentController.
 */
#pragma warning disable 0649

using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Invector;
using Invector.CharacterController;
using UnityEngine.UI;

public class PlayerController : MonoBehaviour
{
	public vThirdPersonController personController;
	public ShopControllerNew ShopController;
	public PlayerStatManager playerStatManager;
	private PlayerEffects playerEffects;

	public CustomizeModel playerCustomize;            //костюм
	private vShooterManager shooterManager;
	private WeaponShop weaponShop;
	private CharacteristicsShop characteristicsShop;
	private HelpfulShop helpfulShop;
	private vMeleeManager meleeManager;
	/// <summary>
	/// Cached waits let the coroutines loop without allocating. yiCheck paces CheckHealth, and
	/// yiPause is the one-second delay.
	/// </summary>
	private YieldInstruction yiCheck = new WaitForSeconds(0.5f);
	private YieldInstruction yiPause = new WaitForSeconds(1f);
	private YieldInstruction yiHealth = new WaitForSeconds(5f);

	/// <summary>
	/// Receives health and stamina as fractions of their maximums; for example, 50 of 200 health
	/// arrives as 0.25.
	/// </summary>
	public System.Action<float, float> setPlayerStatsAction;
	public System.Action playerDeadAction;
	public System.Action playerDamageAction;                        //когда герой получил удар
	public System.Action<int> useFirstAidKitAction;
	public System.Action<int> useEnergyDrinkAction;
	public Transform menuStartPoint;
	public Transform missionStartPoint;

	private Vector3 center = new Vector3(0f, 0.1f, 0f);

	public static PlayerController Instance { get; private set; }

	public Transform PlayerTransform
	{
		get
		{
			return personController == null ? null : personController.transform;
		}
	}

	private void Awake()
	{
		// A second PlayerController destroys its whole GameObject, so the first one created stays
		// the Instance.
		if (Instance != null)
		{
			Destroy(gameObject);
			return;
		}
		Instance = this;
	}

	private void Start()
	{
		// These lookups run before the fallback to vThirdPersonController.instance below, so they
		// use only a controller assigned in the inspector. playerCustomize is overwritten with
		// whatever that controller carries, null included.
		if (personController)
		{
			shooterManager = personController.GetComponent<vShooterManager>();
			playerCustomize = personController.GetComponent<CustomizeModel>();
		}

		StartCoroutine(CheckHealth());
		InitShop();

		if (personController == null)
			if (vThirdPersonController.instance != null)
				personController = vThirdPersonController.instance;

		StartCoroutine(CheckGameController());
		if (MenuManager.Instance != null)
		{
			// Multicast delegates run in the order they were added, so on each start-game
			// SetStartPosition rebinds the character before SetPlayerCharacteristics reapplies the
			// saved levels.
			MenuManager.Instance.startGameAction += SetStartPosition;
			MenuManager.Instance.startGameAction += SetPlayerCharacteristics;
		}

		SetStartPoint();
	}

	public void SetStartPoint()
	{
		if (personController && menuStartPoint)
		{
			personController.transform.position = menuStartPoint.position;
			personController.transform.LookAt(center);
		}
	}

	public void InitShop()
	{
		// Each shop is resolved and subscribed once, guarded by its null check, so calling
		// InitShop again adds no duplicate handlers. The direct casts throw InvalidCastException
		// if an entry has another type.
		if (ShopController)
		{
			if (!characteristicsShop)
				if (ShopController.shopsDictionary.ContainsKey(ShopType.CHARACTERISTICS))
				{
					characteristicsShop = (CharacteristicsShop)ShopController.shopsDictionary[ShopType.CHARACTERISTICS];
					characteristicsShop.ChangeItemAction += SetPlayerStats;
				}

			// Saved upgrade levels apply as soon as the characteristics shop is known; nothing
			// happens when that shop is absent.
			SetPlayerCharacteristics();

			if (!helpfulShop)
				if (ShopController.shopsDictionary.ContainsKey(ShopType.HELPFUL))
				{
					helpfulShop = (HelpfulShop)ShopController.shopsDictionary[ShopType.HELPFUL];
					helpfulShop.ChangeItemAction += SetPlayerStats;
				}

			if (!weaponShop)
				if (ShopController.shopsDictionary.ContainsKey(ShopType.WEAPON))
				{
					weaponShop = (WeaponShop)ShopController.shopsDictionary[ShopType.WEAPON];
					weaponShop.ChangeItemAction += SetWeaponAndStats;
				}

		}
	}


	public void AddEnergyDrink()
	{
		// The count rises only below ENERGY_DRINK_MAX and only while a character is bound.
		// Listeners get the new count after it is saved.
		if (personController && SaveManager.Instance && SaveManager.Instance.saveCell && SaveManager.Instance.saveCell.ENERGY_DRINK < SaveManager.Instance.saveCell.ENERGY_DRINK_MAX)
		{
			SaveManager.Instance.saveCell.ENERGY_DRINK++;
			SaveManager.Instance.SaveData();

			if (useEnergyDrinkAction != null) useEnergyDrinkAction(SaveManager.Instance.saveCell.ENERGY_DRINK);
		}
	}

	public void AddAmmoPack()
	{
		if (personController && SaveManager.Instance && SaveManager.Instance.saveCell && SaveManager.Instance.saveCell.AMMO_PACK < SaveManager.Instance.saveCell.AMMO_PACK_MAX)
		{
			SaveManager.Instance.saveCell.AMMO_PACK++;
			SaveManager.Instance.SaveData();
		}
	}


	public void SetSkin()
	{
		if (playerCustomize)
		{
			playerCustomize.SetMeshFromSave();
		}
	}

	public void SetPlayerCharacteristics()
	{
		if (characteristicsShop)
		{
			SetPlayerStats("HEALTH");
			SetPlayerStats("SPEED");
			SetPlayerStats("ENDURANCE");
		}
	}

	public void GetHit()
	{
		if (SoundManager.Instance)
			SoundManager.Instance.PlaySound(SoundType.PLAYER_HIT);
	}

	public void AddHealth()
	{
		// A kit is spent only when one is left and health is below maximum. Each kit passes 25
		// points to ChangeHealth, then the save is written, then effects, event, sound and
		// listener follow; with 3 kits, listeners receive 2.
		if (personController && SaveManager.Instance && SaveManager.Instance.saveCell && SaveManager.Instance.saveCell.FIRST_AID_KIT > 0 && personController.currentHealth < personController.maxHealth)
		{
			personController.ChangeHealth(25);

			SaveManager.Instance.saveCell.FIRST_AID_KIT--;
			SaveManager.Instance.SaveData();


			if (playerEffects)
			{
				playerEffects.StartHeal();
			}

			if (LANRIDORFlurry.Instance)
				LANRIDORFlurry.Instance.pSetEventStr("Use Item FirstAidKit");

			if (SoundManager.Instance)
				SoundManager.Instance.PlaySound(SoundType.FIRST_AID_KIT);

			if (useFirstAidKitAction != null) useFirstAidKitAction(SaveManager.Instance.saveCell.FIRST_AID_KIT);
		}
	}

	public void AddStamina()
	{
		// Mirrors AddHealth for stamina: one energy drink passes 10 points to ChangeStamina, and
		// listeners receive the remaining drink count.
		if (personController && SaveManager.Instance && SaveManager.Instance.saveCell && SaveManager.Instance.saveCell.ENERGY_DRINK > 0 && personController.currentStamina < personController.maxStamina)
		{
			personController.ChangeStamina(10);

			SaveManager.Instance.saveCell.ENERGY_DRINK--;
			SaveManager.Instance.SaveData();

			if (LANRIDORFlurry.Instance)
				LANRIDORFlurry.Instance.pSetEventStr("Use Item EnergyDrink");

			if (SoundManager.Instance)
				SoundManager.Instance.PlaySound(SoundType.FIRST_AID_KIT);

			if (useEnergyDrinkAction != null) useEnergyDrinkAction(SaveManager.Instance.saveCell.ENERGY_DRINK);
		}
	}

	public void ViewFirstAidKits()
	{
		if (personController && SaveManager.Instance && SaveManager.Instance.saveCell)
		{
			if (useFirstAidKitAction != null) useFirstAidKitAction(SaveManager.Instance.saveCell.FIRST_AID_KIT);
			if (useEnergyDrinkAction != null) useEnergyDrinkAction(SaveManager.Instance.saveCell.ENERGY_DRINK);
		}
	}

	private void SetStartPosition()
	{
		if (vGameController.instance)
		{
			personController = vGameController.instance.currentController;
			personController.currentHealth = personController.maxHealth;

			// Removing before adding keeps one subscription per event even when start-game fires
			// repeatedly on the same character.
			personController.onDead.RemoveListener(PlayerDead);
			personController.onDead.AddListener(PlayerDead);

			personController.onReceiveDamage.RemoveListener(TakeDamage);
			personController.onReceiveDamage.AddListener(TakeDamage);

			playerEffects = personController.GetComponent<PlayerEffects>();
		}
	}

	private void TakeDamage(vDamage damage)
	{
		if (playerDamageAction != null)
			playerDamageAction();
	}

	public void SetPosition(Transform startTransform)
	{
		// Binds the game controller's current character if none is bound, then copies both
		// position and rotation. Nothing moves while vGameController is absent.
		if (vGameController.instance)
		{
			if (!personController)
				personController = vGameController.instance.currentController;

			if (personController)
			{
				personController.transform.position = startTransform.position;
				personController.transform.rotation = startTransform.rotation;
			}
		}
	}


	IEnumerator CheckGameController()
	{
		// Polls once per second until vGameController exists, then adds the reload listener a
		// single time.
		while (vGameController.instance == null)
		{
			yield return yiPause;
		}

		vGameController.instance.OnReloadGame.AddListener(ReloadGameSetStats);
	}

	private void PlayerDead(GameObject obj)
	{
		if (playerEffects)
		{
			playerEffects.StopEffects();
		}

		// The handler is removed only for the bound character; SetStartPosition adds it back on
		// the next start-game.
		if (personController != null)
			if (obj == personController.gameObject)
				personController.onDead.RemoveListener(PlayerDead);

		if (SoundManager.Instance)
			SoundManager.Instance.PlaySound(SoundType.DEATH);

		if (playerDeadAction != null) playerDeadAction();

		SaveArmorData();
	}

	private void ReloadGameSetStats()
	{
		// After a reload, the stats manager is rebound to the new player object; stats are not
		// reapplied here.
		playerStatManager = vGameController.instance.currentPlayer.GetComponent<PlayerStatManager>();
	}

	private void SetPlayerStats(string characteristicName)
	{
		// Saved level 0 selects baseValue and level n selects values[n - 1]; for example, HEALTH 2
		// reads values[1]. Other names, or names missing from charaDict, change nothing.
		if (playerStatManager && SaveManager.Instance != null)
		{
			switch (characteristicName)
			{
				case "HEALTH":
					if (characteristicsShop.charaDict.ContainsKey(characteristicName))
					{
						if (SaveManager.Instance.saveCell.HEALTH > 0)
							playerStatManager.SetHealth(characteristicsShop.charaDict[characteristicName].values[SaveManager.Instance.saveCell.HEALTH - 1]);
						else
							playerStatManager.SetHealth(characteristicsShop.charaDict[characteristicName].baseValue);
					}
					break;
				case "ENDURANCE":
					if (characteristicsShop.charaDict.ContainsKey(characteristicName))
					{
						if (SaveManager.Instance.saveCell.ENDURANCE > 0)
							playerStatManager.SetEndurance(characteristicsShop.charaDict[characteristicName].values[SaveManager.Instance.saveCell.ENDURANCE - 1]);
						else
							playerStatManager.SetEndurance(characteristicsShop.charaDict[characteristicName].baseValue);
					}
					break;
				case "SPEED":
					if (characteristicsShop.charaDict.ContainsKey(characteristicName))
					{
						if (SaveManager.Instance.saveCell.SPEED > 0)
							playerStatManager.SetSpeed(characteristicsShop.charaDict[characteristicName].values[SaveManager.Instance.saveCell.SPEED - 1]);
						else
							playerStatManager.SetSpeed(characteristicsShop.charaDict[characteristicName].baseValue);
					}
					break;
			}
		}
	}

	private void SetWeaponAndStats(string newWeapon)
	{
	}

	private IEnumerator CheckHealth()
	{
		// Waits one second first, then checks every half second indefinitely. A missing or dead
		// character is replaced by the game controller's current one, so the reported fractions
		// follow a respawned character.
		yield return yiPause;

		while (true)
		{
			yield return yiCheck;

			if ((personController == null || personController.isDead) && vGameController.instance)
			{
				personController = vGameController.instance.currentController;
			}

			if (personController != null)
				if (setPlayerStatsAction != null)
				{
					setPlayerStatsAction(personController.currentHealth / personController.maxHealth, personController.currentStamina / personController.maxStamina);
				}
		}
	}

	public void AddHealth(float percentage)
	{
		// The fraction is clamped to [-1, 1] and turned into whole points of maxHealth, truncated
		// toward zero: with maxHealth 150, 0.33 gives 49 and -0.5 gives -75.
		percentage = Mathf.Clamp(percentage, -1f, 1f);

		if (vGameController.instance != null)
		{
			vGameController.instance.currentController.ChangeHealth((int)(vThirdPersonController.instance.maxHealth * percentage));
		}
	}

	public void SaveArmorData()
	{
		if (personController && SaveManager.Instance && SaveManager.Instance.saveCell)
		{
			SaveManager.Instance.SaveData();
		}
	}

	public void SaveArmorData(bool isPause)
	{
		if (isPause)
		{
			SaveArmorData();
		}
	}

	private IEnumerator StartAds()
	{
		yield return yiPause;

		if (GBNHZshow.Instance)
		{
			GBNHZshow.Instance.Show("lose");
		}
	}

	//если есть оружие стреляем
	public void ShootFromWeapon()
	{
		if (shooterManager && shooterManager.rWeapon)
		{
			Vector3 shootPos = shooterManager.rWeapon.transform.position + shooterManager.rWeapon.transform.forward * 50f;
			shooterManager.Shoot(shootPos);
		}
	}

	public void AddHealthKit()
	{
		// The count rises in memory only, up to FIRST_AID_KIT_MAX. It reaches disk with the next
		// SaveData call, and no action is raised.
		if (SaveManager.Instance && SaveManager.Instance.saveCell != null)
			if (SaveManager.Instance.saveCell.FIRST_AID_KIT < SaveManager.Instance.saveCell.FIRST_AID_KIT_MAX)
				SaveManager.Instance.saveCell.FIRST_AID_KIT++;
	}
}
