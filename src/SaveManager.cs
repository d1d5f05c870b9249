/*
 * Keeps the one SaveCell in sync with data.json under Application.persistentDataPath. Awake loads
 * the file, or writes the current values when none exists, and keeps the object across scene
 * loads. Instance is found on first access; callers change saveCell directly or by field name
 * through reflection, then call SaveData.
 */
#pragma warning disable 0219

using System.IO;
using System.Reflection;
using UnityEngine;

[System.Serializable]
public class SaveManager : MonoBehaviour
{
	private static SaveManager _instance;

	public SaveCell saveCell;

	public static SaveManager Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = FindObjectOfType<SaveManager>();
			}
			return _instance;
		}
	}

	private void Awake()
	{
		LoadData();
		DontDestroyOnLoad(this);
	}

	public void LoadData()
	{
		string path = Path.Combine(Application.persistentDataPath, "data.json");
		if (File.Exists(path))
		{
			saveCell = Load(path);
		}
		else
		{
			SaveData();
		}
	}

	public void SaveData()
	{
		string path = Path.Combine(Application.persistentDataPath, "data.json");
		Save(path);
	}

	private void Save(string path)
	{
		string value = JsonUtility.ToJson(saveCell);
		File.WriteAllText(path, value);
	}

	private SaveCell Load(string path)
	{
		string json = File.ReadAllText(path);
		// Overwrites the existing asset instead of creating one, so references to saveCell stay
		// valid and fields absent from the JSON keep their values.
		JsonUtility.FromJsonOverwrite(json, saveCell);
		return saveCell;
	}

	//metods for get and set data
	public int GetValueByName(string fieldName)
	{
		// Returns -1 without a save cell and 0 for an unknown field name; the unboxing cast throws
		// for a field that is not an int.
		if (saveCell == null) return -1;

		FieldInfo field = saveCell.GetType().GetField(fieldName);
		if (field != null)
		{
			return (int)field.GetValue(saveCell);
		}
		else return 0;
	}


	/// <summary>
	/// Both setters return false without a save cell or for an unknown name. SetValue throws when
	/// the value's type does not match the field, so SetFloatValueByName suits float fields such as
	/// reload_time.
	/// </summary>
	public bool SetIntValueByName(string fieldName, int value)
	{
		if (saveCell == null) return false;

		FieldInfo field = saveCell.GetType().GetField(fieldName);
		if (field != null)
		{
			field.SetValue(saveCell, value);
			return true;
		}
		return false;
	}

	public bool SetFloatValueByName(string fieldName, float value)
	{
		if (saveCell == null) return false;

		FieldInfo field = saveCell.GetType().GetField(fieldName);
		if (field != null)
		{
			field.SetValue(saveCell, value);
			return true;
		}
		return false;
	}

	public void ClearData()
	{
		if (saveCell == null) return;

		saveCell.MONEY = saveCell.ENDURANCE = saveCell.SPEED = saveCell.HEALTH = 0;
		saveCell.FIRST_AID_KIT = 0; saveCell.FIRST_AID_KIT_MAX = 10;
		saveCell.ENERGY_DRINK = 0; saveCell.ENERGY_DRINK_MAX = 10;
		saveCell.AMMO_PACK = 2; saveCell.AMMO_PACK_MAX = 10;

		saveCell.LEVEL = 1; saveCell.MISSION = 0;
		// Weapon entries 0 and 3 start with state 2 and the rest with 0, the first skin gets 2,
		// and the reset is then saved.
		saveCell.Weapons = new WeaponItem[18];
		for (int i = 0; i < saveCell.Weapons.Length; i++)
		{
			saveCell.Weapons[i].state = (i == 0 || i == 3) ? 2 : 0;
			saveCell.Weapons[i].cages = 0;
		}
		for (int i = 0; i < saveCell.Skins.Length; i++)
		{
			saveCell.Skins[i] = (i == 0) ? 2 : 0;
		}
		saveCell.cartridges = 0;

		SaveData();
	}
}
