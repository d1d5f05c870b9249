/*
 * Applies characteristic and weapon values to the Invector character. Awake binds the controller,
 * preferring vThirdPersonController.instance over its own component, and indexes each PlayerWeapon
 * under it by weaponName so SetWeapon can switch which one is active. SetHealth, SetSpeed and
 * SetEndurance take the values PlayerController reads from the characteristics shop. SetStats
 * copies per-attack damage and stamina arrays into reusable lists.
 */
using UnityEngine;
using System.Collections.Generic;
using Invector;
using Invector.CharacterController;


public class PlayerStatManager : MonoBehaviour
{
	public vThirdPersonController playerThirdPersonController;		//параметры игрока
	public PlayerWeapon[] playerWeapons;		//его боевое оружие
	private string currentWeaponName = "HANDS";		//название текущего боевого оружия
	private int currentPunch;		//тип удара


	private List<int> botDamages = new List<int>();
	private List<float> staminaPunches = new List<float>();
	private Coroutine pauseCoroutine;
	private YieldInstruction pauseChecking = new WaitForSeconds(1f);

	private Dictionary<string, PlayerWeapon> playerWeaponDictionary = new Dictionary<string, PlayerWeapon>();  //cловарь боевого оружия

	private void Awake()
	{
		if (vThirdPersonController.instance != null)
		{
			playerThirdPersonController = vThirdPersonController.instance;
		}
		else
		{
			playerThirdPersonController = GetComponent<vThirdPersonController>();
		}

		if (playerThirdPersonController == null)
		{
			return;
		}

		// The true argument includes inactive children. weaponName must be unique, since
		// Dictionary.Add throws on a duplicate key.
		playerWeapons = playerThirdPersonController.GetComponentsInChildren<PlayerWeapon>(true);
		if (playerWeapons.Length > 0)
		{
			if (playerWeaponDictionary.Count > 0)
				playerWeaponDictionary.Clear();

			for (int i = 0; i < playerWeapons.Length; i++)
				playerWeaponDictionary.Add(playerWeapons[i].weaponName, playerWeapons[i]);
		}
	}

	public void SetWeapon(string weaponName)
	{
		// Unknown names are ignored and the current weapon stays active.
		if (playerWeaponDictionary.ContainsKey(weaponName))
		{
			if (playerWeaponDictionary.ContainsKey(currentWeaponName))
				playerWeaponDictionary[currentWeaponName].SetWeaponActive(false);

			currentWeaponName = weaponName;
			playerWeaponDictionary[weaponName].SetWeaponActive(true);
		}
	}

	//параметры оружия
	public void SetStats(float[] damagesArray, float[] staminaArray, float damageBonus = 0f)
	{
		// Each list is overwritten in place and resized to the array's length; an empty array
		// leaves its list unchanged. Damages {10.7, 20} with bonus 5 become {15, 25}, since the
		// cast truncates.
		if (damagesArray.Length > 0)
		{
			int currentLength = botDamages.Count;
			int maxLength = damagesArray.Length;

			for (int i = 0; i < maxLength; i++)
			{
				if (i < currentLength) botDamages[i] = (int)(damagesArray[i] + damageBonus);
				else botDamages.Add((int)(damagesArray[i] + damageBonus));
			}
			if (currentLength > damagesArray.Length)
				botDamages.RemoveRange(damagesArray.Length, currentLength - damagesArray.Length);
		}
		if (staminaArray.Length > 0)
		{
			int currentLength = staminaPunches.Count;
			int maxLength = staminaArray.Length;

			for (int i = 0; i < maxLength; i++)
			{
				if (i < currentLength) staminaPunches[i] = staminaArray[i];
				else staminaPunches.Add(staminaArray[i]);
			}
			if (currentLength > staminaArray.Length)
				staminaPunches.RemoveRange(staminaArray.Length, currentLength - staminaArray.Length);
		}
	}

	//параметры здоровья
	public void SetHealth(float maxHealth)
	{
		if (playerThirdPersonController != null && maxHealth > 0)
		{
			float prevMaxHealth = playerThirdPersonController.maxHealth;
			// Keeps the health fraction: 50 of 100 with a new maximum of 150 gives koef 1.5 and
			// current health 75.
			float koef = maxHealth / prevMaxHealth;
			playerThirdPersonController.maxHealth = maxHealth;
			playerThirdPersonController.currentHealth *= koef;
		}
	}

	//параметры скорости
	public void SetSpeed(float koef)
	{
		if (playerThirdPersonController != null && koef > 0)
		{
			// The value is a percentage of a 4.5 base: 120 gives running 5.4 and sprint 6.75,
			// while walk and crouch match running.
			koef *= 0.01f;

			playerThirdPersonController.speed = 4.5f * koef;
			playerThirdPersonController.freeSpeed.runningSpeed = 4.5f * koef;
			playerThirdPersonController.freeSpeed.sprintSpeed = playerThirdPersonController.freeSpeed.runningSpeed * 1.25f;
			playerThirdPersonController.freeSpeed.walkSpeed = playerThirdPersonController.freeSpeed.runningSpeed;
			playerThirdPersonController.freeSpeed.crouchSpeed = playerThirdPersonController.freeSpeed.runningSpeed;
		}
	}

	//параметры выносливости
	public void SetEndurance(float value)
	{
		if (playerThirdPersonController != null && value > 0)
		{
			// Sets the maximum and refills current stamina to it.
			playerThirdPersonController.maxStamina = playerThirdPersonController.currentStamina = value;
		}
	}


	private bool CheckMeleeType(vMeleeType type)
	{
		return type == vMeleeType.AttackAndDefense ||
			type == vMeleeType.OnlyAttack;
	}
}
