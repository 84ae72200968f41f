/*
 * Keeps the config and one save per stage as JSON files under Application.persistentDataPath,
 * written and read with JsonUtility. The config moves to and from FreeModeController by
 * reflection, matching each config field to a controller field of the same name. SaveGame writes
 * both files. LoadGame rebuilds money, stars, item arrays, day cycle, placed items and living
 * characters through the manager's generate methods. LoadConfig_Title sets only the volumes, and
 * DeleteSaveFile removes every stage save but keeps the config.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;

/// <summary>
/// The config, with the same names as FreeModeController's config_* fields.
/// </summary>
[Serializable]
public class SaveFileManager_Config
{
	public bool config_playMusic;
	public bool config_castShadow;
	public FreeModeController.CameraMode config_cameraMode;
	public GridManager.Type config_gridType;
	public bool config_showGrid;
	public bool config_useEasyPlaceGrid;
	public float config_volume_master;
	public float config_volume_bgm;
	public float config_volume_se;
	public float config_volume_voice;
	public float config_cameraMoveSpeed;
	public float config_cameraRotateSpeed;
	public bool config_cameraRotation_invertVertical;
	public bool config_cameraRotation_invertHorizon;
	public bool config_showTooltip;
}

[Serializable]
public class SaveFileManager_PlaceItem
{
	public int settingNumber;
	public Vector3 position;
	public Quaternion rotation;
}

[Serializable]
public class SaveFileManager_Character
{
	public Vector3 position;
	public Quaternion rotation;

	// RiumCharacter "State Save"
	public int modelNumber;
	/// <summary>
	/// Stored as ints; LoadGame casts them back to RiumWeapon.WeaponType and
	/// RiumAccessory.AccsessoyType, so reordering those enums changes what old saves load.
	/// </summary>
	public int equipWeapon;
	public int equipAccessory;
	public int status_specialSkill;
	public int status_treasureLootCooldown;
	public int status_sizeScaleUp;

	// RiumStatus
	public int team;
	public int age;
	public int level;
	public int exp;
	public int life;
	public int food;
}

/// <summary>
/// One save for each stage (FreeModeManager.stageNumber).
/// </summary>
[Serializable]
public class SaveFileManager_StageData
{
	public int money;
	public int star;
	public int[] itemCount;
	public bool[] itemUnlocked;
	public bool event_LootFirstStar;
	public ulong shishiScore;
	public int day;
	public float totalDaytimeCount;
	/// <summary>
	/// Initialised here so that SaveGame can add to the lists at once.
	/// </summary>
	public List<SaveFileManager_PlaceItem> placeItem = new List<SaveFileManager_PlaceItem>();
	public List<SaveFileManager_Character> character = new List<SaveFileManager_Character>();
}

/// <summary>
/// Writes and reads the config file and the free mode's saves under Application.persistentDataPath.
/// </summary>
public class SaveFileManager : MonoBehaviour
{
	const string configFileName = "config.json";
	const string saveFilePrefix = "save_stage_";

	string GetConfigPath()
	{
		return Path.Combine(Application.persistentDataPath, configFileName);
	}

	string GetSavePath(int stageNumber)
	{
		// Stage 2 gives save_stage_2.json, which the save_stage_*.json pattern in DeleteSaveFile
		// matches.
		return Path.Combine(Application.persistentDataPath, saveFilePrefix + stageNumber + ".json");
	}

	T ReadFile<T>(string path) where T : class
	{
		if (!File.Exists(path))
		{
			// A missing file gives null, which callers read as no config or no save.
			return null;
		}
		return JsonUtility.FromJson<T>(File.ReadAllText(path));
	}

	void WriteFile(string path, object data)
	{
		// Creates the folder first so the write can go ahead on a fresh install; nothing happens
		// when the folder already exists.
		Directory.CreateDirectory(Application.persistentDataPath);
		// WriteAllText replaces any earlier file in full.
		File.WriteAllText(path, JsonUtility.ToJson(data));
		Debug.Log("SaveFileManager : Save " + path);
	}

	//=============================================================================
	// Title
	public void LoadConfig_Title()
	{
		SaveFileManager_Config config = ReadFile<SaveFileManager_Config>(GetConfigPath());
		if (config == null)
		{
			return;
		}

		// The title screen uses only the volumes; the other config fields are read and ignored.
		MaingameSound.Set_Volume_Master(config.config_volume_master);
		MaingameSound.Set_Volume_BGM(config.config_volume_bgm);
		MaingameSound.Set_Volume_SE(config.config_volume_se);
		MaingameSound.Set_Volume_Voice(config.config_volume_voice);
	}

	public void DeleteSaveFile()
	{
		if (!Directory.Exists(Application.persistentDataPath))
		{
			return;
		}

		// The prefix keeps config.json out of the match, so the config survives a delete.
		foreach (string path in Directory.GetFiles(Application.persistentDataPath, saveFilePrefix + "*.json"))
		{
			File.Delete(path);
			Debug.Log("SaveFileManager : Delete " + path);
		}
	}

	//=============================================================================
	// Free mode
	static FieldInfo[] ConfigFields()
	{
		// The public instance fields of the config type, which both LoadConfig and SaveGame walk
		// by name.
		return typeof(SaveFileManager_Config).GetFields();
	}

	/// <summary>
	/// Reads the config into the controller's config_* fields; false when there is none.
	/// </summary>
	public bool LoadConfig(FreeModeController controller)
	{
		SaveFileManager_Config config = ReadFile<SaveFileManager_Config>(GetConfigPath());
		if (config == null)
		{
			return false;
		}

		foreach (FieldInfo field in ConfigFields())
		{
			// Each config field needs a public field of the same name and type on
			// FreeModeController; otherwise GetField gives null, or SetValue rejects the type, and
			// the load throws.
			typeof(FreeModeController).GetField(field.Name).SetValue(controller, field.GetValue(config));
		}
		return true;
	}

	public void SaveGame(FreeModeController controller)
	{
		SaveFileManager_Config config = new SaveFileManager_Config();
		foreach (FieldInfo field in ConfigFields())
		{
			// The reverse copy: each controller value is read under the config field's name.
			field.SetValue(config, typeof(FreeModeController).GetField(field.Name).GetValue(controller));
		}
		WriteFile(GetConfigPath(), config);

		FreeModeManager manager = FreeModeManager.Get();
		SaveFileManager_StageData data = new SaveFileManager_StageData();
		data.money = controller.resource.money;
		data.star = controller.resource.star;
		// These are the controller's own arrays, not copies; ToJson reads them before the method
		// returns.
		data.itemCount = controller.itemCount;
		data.itemUnlocked = controller.itemUnlocked;
		data.event_LootFirstStar = controller.event_LootFirstStar;
		data.shishiScore = manager.shishiScore;
		data.day = controller.guiItem.dayCycle.Get_CurrentDay();
		data.totalDaytimeCount = controller.guiItem.dayCycle.totalDaytimeCount;

		foreach (RiumAttribute att in manager.player1_placeItemList)
		{
			// Null or destroyed entries, and items with a negative setting number, are left out.
			if (att && att.mySettingNumber >= 0)
			{
				data.placeItem.Add(new SaveFileManager_PlaceItem { settingNumber = att.mySettingNumber, position = att.transform.position, rotation = att.transform.rotation });
			}
		}

		foreach (RiumCharacter character in manager.player1_character)
		{
			// Dead characters are not saved, so they are gone after a load.
			if (character && character.Get_IsAlive())
			{
				RiumStatus status = character.GetStatus();
				data.character.Add(new SaveFileManager_Character
				{
					position = character.transform.position,
					rotation = character.transform.rotation,
					modelNumber = character.modelNumber,
					equipWeapon = character.equipWeapon,
					equipAccessory = character.equipAccessory,
					status_specialSkill = character.status_specialSkill,
					status_treasureLootCooldown = character.status_treasureLootCooldown,
					status_sizeScaleUp = character.status_sizeScaleUp,
					team = status.team,
					age = status.age,
					level = status.level,
					exp = status.exp,
					life = status.life,
					food = status.food,
				});
			}
		}

		WriteFile(GetSavePath(FreeModeManager.stageNumber), data);
	}

	/// <summary>
	/// Builds the stage's saved world again through the game's own calls; false when there is no
	/// save.
	/// </summary>
	public bool LoadGame(FreeModeController controller)
	{
		SaveFileManager_StageData data = ReadFile<SaveFileManager_StageData>(GetSavePath(FreeModeManager.stageNumber));
		if (data == null)
		{
			return false;
		}

		FreeModeManager manager = FreeModeManager.Get();
		controller.resource.money = data.money;
		controller.resource.star = data.star;
		// Copies only the overlap: a save with 10 counts loaded into 12 slots fills the first 10
		// and leaves the last 2 as Awake set them, while a longer save loses its tail.
		Array.Copy(data.itemCount, controller.itemCount, Math.Min(data.itemCount.Length, controller.itemCount.Length));
		Array.Copy(data.itemUnlocked, controller.itemUnlocked, Math.Min(data.itemUnlocked.Length, controller.itemUnlocked.Length));
		controller.event_LootFirstStar = data.event_LootFirstStar;
		manager.shishiScore = data.shishiScore;
		controller.guiItem.dayCycle.Set_CurrentDay(data.day);
		controller.guiItem.dayCycle.Set_TotalDaytimeCount(data.totalDaytimeCount);

		// Items go through the same GenerateItem and AddPlaceItem as a placement but take no
		// count, because the saved counts were already lowered when the items were placed.
		foreach (SaveFileManager_PlaceItem item in data.placeItem)
		{
			GameObject go = manager.GenerateItem(item.position, item.rotation, item.settingNumber);
			manager.AddPlaceItem(go.GetComponent<RiumAttribute>());
		}

		foreach (SaveFileManager_Character c in data.character)
		{
			// The saved team goes into GenerateCharacter; the equipment and status values below
			// then replace what generation set.
			RiumCharacter character = manager.GenerateCharacter(c.position, c.rotation, c.modelNumber, c.team).riumCharacter;
			character.EquipWeapon((RiumWeapon.WeaponType)c.equipWeapon);
			character.EquipAccessory((RiumAccessory.AccsessoyType)c.equipAccessory);
			character.status_specialSkill = c.status_specialSkill;
			character.status_treasureLootCooldown = c.status_treasureLootCooldown;
			character.status_sizeScaleUp = c.status_sizeScaleUp;

			RiumStatus status = character.GetStatus();
			status.age = c.age;
			status.level = c.level;
			status.exp = c.exp;
			status.life = c.life;
			status.food = c.food;
		}

		Debug.Log("SaveFileManager : Load stage " + FreeModeManager.stageNumber);
		return true;
	}
}
