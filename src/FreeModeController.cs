/*
 * Runs the player side of free mode every frame. Update reads the tool hotkeys, casts the pointer
 * onto the ground to move the cursor and keeps the placement preview in step. It then sends the
 * press to the chosen tool: pick up and drop a character, push one, place an item or remove one.
 * Item counts and unlocks are arrays indexed by the item list's setting number; placing takes one
 * from the count, removing gives it back, and stars buy unlocks. Awake sizes those arrays and
 * loads the config, and then Start loads the stage save over them, applies the config and
 * refreshes the GUI.
 */
using UnityEngine;
using M.Util;

/// <summary>
/// The free-mode player: its tools (pick up, poke, place and remove items), the item counts and
/// unlocks, the config and the save.
/// </summary>
public class FreeModeController : MonoBehaviour
{
	/// <summary>
	/// ItemSelectGUI.tooltip_str follows this order after NONE.
	/// </summary>
	public enum Tool
	{
		NONE,
		PICKUP,
		VIOLENT,
		ADD_ITEM,
		REMOVE_ITEM,
	}

	public enum CameraMode
	{
		THREE_PERSON,
		ORTHOGRAPHIC,
		FIRST_PERSON,
	}

	[Header("=== Setting ===")]
	public ItemSelectGUI guiItem;
	public FreeModePlayerResource resource;
	public GameObject cameraGo;
	public Transform cursor;
	public SaveFileManager saveFileManager;
	public float violencePower = 5.0f;

	[Header("=== State ===")]
	public Tool currentTool = Tool.NONE;
	/// <summary>
	/// -1 means no item is chosen; Get_CurrentItemCount then gives 0 and the preview stays hidden.
	/// </summary>
	public int currentItemSettingNumber = -1;
	public bool event_LootFirstStar = false;
	public int[] itemCount;
	public bool[] itemUnlocked;

	[Header("=== Config ===")]
	public bool config_playMusic = true;
	public bool config_castShadow = true;
	public CameraMode config_cameraMode = CameraMode.THREE_PERSON;
	public GridManager.Type config_gridType = GridManager.Type.GRID_100;
	public bool config_showGrid = false;
	public bool config_useEasyPlaceGrid = false;
	public float config_volume_master = 0;
	public float config_volume_bgm = 0;
	public float config_volume_se = 0;
	public float config_volume_voice = 0;
	public float config_cameraMoveSpeed = 1;
	public float config_cameraRotateSpeed = 1;
	public bool config_cameraRotation_invertVertical = false;
	public bool config_cameraRotation_invertHorizon = false;
	public bool config_showTooltip = true;

	/// <summary>
	/// The character held by PICKUP, or null; SetSelectTool drops it before any tool change, so no
	/// switch leaves one held.
	/// </summary>
	RiumCharacter pickUp_character;

	GameObject preview_go;
	RiumItemPlacement preview_placement;
	/// <summary>
	/// Records which item preview_go was built from, so that a changed selection makes
	/// Update_Preview rebuild it.
	/// </summary>
	int preview_settingNumber = -1;
	/// <summary>
	/// Never reset, so a newly chosen item starts at the last angle; each rotate key adds or
	/// subtracts 45 degrees.
	/// </summary>
	float preview_angle;
	const float rotateItemAngle = 45.0f;

	/// <summary>
	/// Passed to CheckHitCollider on every placement try, so one array of 20 serves all calls.
	/// </summary>
	Collider[] placeCheckBuffer = new Collider[20];

	void Awake()
	{
		// Before the menu's Start reads the counts, unlocks and config.
		int length = guiItem.itemSetting.list.Length;
		itemCount = new int[length];
		itemUnlocked = new bool[length];
		for (int i = 0; i < length; i++)
		{
			_ItemData data = guiItem.itemSetting.list[i];
			// An item starts unlocked only when it has data, costs no stars and is not hidden;
			// unlockStarCost 3 leaves it locked until UnlockItem_ByUseStar or a positive
			// AddItemCount.
			itemUnlocked[i] = data != null && data.unlockStarCost <= 0 && !data.isHiddenItem;
		}

		// With no config file, the field initialisers above stay in force.
		saveFileManager.LoadConfig(this);
	}

	void Start()
	{
		// With no save, the counts stay at zero and the unlocks keep the values set in Awake.
		if (!saveFileManager.LoadGame(this))
		{
			Debug.Log("FreeModeController : New Game");
		}

		// Runs after both loads, so the volumes, the shadow and the camera come from the loaded
		// config.
		Config_Apply();
		if (config_playMusic)
		{
			MaingameSound.Get().PlayBGM(MaingameSound.BGMType.FREE);
		}
		guiItem.Update_Resource();
		guiItem.Update_ConfigPanel();
		guiItem.Update_CurrentTabItemCount();
	}

	void Update()
	{
		// Called before any read of Mobile.pointer_* this frame.
		Mobile.Pointer_ProcessUpdate();

		if (ConfigurableInput.GetKeyDown("ToolPickUp")) { SetSelectTool(Tool.PICKUP); }
		if (ConfigurableInput.GetKeyDown("ToolViolent")) { SetSelectTool(Tool.VIOLENT); }
		if (ConfigurableInput.GetKeyDown("ToolAddItem")) { SetSelectTool(Tool.ADD_ITEM); }
		if (ConfigurableInput.GetKeyDown("ToolRemoveItem")) { SetSelectTool(Tool.REMOVE_ITEM); }

		if (ConfigurableInput.GetKeyDown("ItemSelect")) { guiItem.Toggle_ItemSelectScreen(); }
		if (ConfigurableInput.GetKeyDown("GameStatus")) { guiItem.Toggle_GameStatusScreen(); }

		Vector3 groundPos;
		bool isGround = GetGroundPosition(out groundPos);
		// On a phone the cursor stays where the last finger was.
		if (isGround && (Utility.App_IsEditor() || Mobile.pointer_info != Mobile.PointerInfo.NONE))
		{
			cursor.position = groundPos;
		}

		// Runs before the menu check; Update_Preview tests the menu itself, so opening a menu
		// still removes the preview that frame.
		Update_Preview();

		// Nothing reaches the world while a menu is open or the press began on the GUI.
		if (guiItem.isShowMenu() || Mobile.pointer_isOverGUI)
		{
			return;
		}

		Tool tool = currentTool;
		// Holding "Remove" turns any tool into removal for this frame only; currentTool is left
		// unchanged.
		if (ConfigurableInput.GetKey("Remove"))
		{
			tool = Tool.REMOVE_ITEM;
		}

		if (tool == Tool.PICKUP)
		{
			// A press that begins on the ground with nothing held picks up the character there; a
			// later release drops it at the cursor.
			if (Mobile.pointer_info == Mobile.PointerInfo.BEGAN && isGround && !pickUp_character)
			{
				PickUp_Character(groundPos);
			}
			else if (Mobile.pointer_info == Mobile.PointerInfo.ENDED && pickUp_character)
			{
				Release_Character(cursor.position);
			}
		}
		else if (tool == Tool.VIOLENT)
		{
			if (Mobile.pointer_info == Mobile.PointerInfo.BEGAN && isGround)
			{
				Violence_Character(groundPos);
			}
		}
		else if (tool == Tool.ADD_ITEM)
		{
			// On mobile, placing comes only from a GUI button calling Submit_PlaceItem.
			if (!FreeModeManager.Get_IsMobile() && ConfigurableInput.GetKeyDown("Submit"))
			{
				Submit_PlaceItem();
			}
		}
		else if (tool == Tool.REMOVE_ITEM)
		{
			if (Mobile.pointer_info == Mobile.PointerInfo.BEGAN)
			{
				RemoveItem_AtPointer();
			}
		}
	}

	/// <summary>
	/// The camera's ray through the pointer onto the ground.
	/// </summary>
	bool GetGroundPosition(out Vector3 pos)
	{
		Ray ray = cameraGo.GetComponent<Camera>().ScreenPointToRay(Mobile.pointer_screenPosition);
		RaycastHit hit;
		if (Physics.Raycast(ray, out hit, Mathf.Infinity, FreeModeManager.Get().groundLayerMask))
		{
			pos = hit.point;
			return true;
		}
		pos = Vector3.zero;
		return false;
	}

	RiumCharacter GetCharacter_AtPosition(Vector3 pos)
	{
		// A status without a RiumCharacter on the same object gives null, as does no status at
		// all.
		RiumStatus status = FreeModeManager.Get().GetNearestCharacter(pos, 1.0f, 0);
		if (status)
		{
			return status.GetComponent<RiumCharacter>();
		}
		return null;
	}

	void PickUp_Character(Vector3 pos)
	{
		RiumCharacter character = GetCharacter_AtPosition(pos);
		if (character)
		{
			pickUp_character = character;
			pickUp_character.PickUp_Begin(cursor);
			MaingameSound.Get().PlaySE(MaingameSound.SEType.PICKUP, 1);
		}
	}

	void Release_Character(Vector3 pos)
	{
		// Callers check pickUp_character first; with nothing held, this line would throw.
		pickUp_character.PickUp_End(pos);
		pickUp_character = null;
		MaingameSound.Get().PlaySE(MaingameSound.SEType.RELEASE, 1);
	}

	void Violence_Character(Vector3 pos)
	{
		RiumCharacter character = GetCharacter_AtPosition(pos);
		if (character)
		{
			// Away from the camera, and a little up.
			Vector3 dir = character.transform.position - cameraGo.transform.position;
			// Camera at (0,10,0) and character at (1,0,0): dir (1,-10,0) flattens to (1,0,0),
			// giving (1,0.5,0). A character straight below the camera flattens to zero, so only
			// (0,0.5,0) remains.
			dir.y = 0;
			character.Violence_Attack(dir.normalized + Vector3.up * 0.5f, violencePower);
		}
	}

	void RemoveItem_AtPointer()
	{
		Ray ray = cameraGo.GetComponent<Camera>().ScreenPointToRay(Mobile.pointer_screenPosition);
		RaycastHit hit;
		if (!Physics.Raycast(ray, out hit, Mathf.Infinity, FreeModeManager.Get().itemLayerMask))
		{
			return;
		}

		RiumAttribute att = hit.transform.GetComponentInParent<RiumAttribute>();
		// Only items in the player's placed list can be removed, so other objects on the item
		// layer are left alone.
		if (att && FreeModeManager.Get().player1_placeItemList.Contains(att))
		{
			FreeModeManager.Get().RemovePlaceItem(att);
			Destroy(att.gameObject);
			// The removed item's count goes up by one, which also marks it unlocked.
			AddItemCount(att.mySettingNumber, 1);
			MaingameSound.Get().PlaySE(MaingameSound.SEType.REMOVE_ITEM, 1);

			guiItem.Update_CurrentItem(currentItemSettingNumber);
			guiItem.Update_Tooltip();
		}
	}

	/// <summary>
	/// The item that ADD_ITEM would place follows the cursor, and goes when the tool or item
	/// changes.
	/// </summary>
	void Update_Preview()
	{
		bool isShow = currentTool == Tool.ADD_ITEM && currentItemSettingNumber >= 0 && !guiItem.isShowMenu();

		// A stale preview is destroyed when it should hide or when the selected item has changed;
		// the block below then builds one for the current item.
		if (preview_go && (!isShow || preview_settingNumber != currentItemSettingNumber))
		{
			Destroy(preview_go);
			preview_go = null;
		}

		if (!isShow)
		{
			return;
		}

		if (ConfigurableInput.GetKeyDown("RotateItemForward")) { preview_angle += rotateItemAngle; }
		if (ConfigurableInput.GetKeyDown("RotateItemBack")) { preview_angle -= rotateItemAngle; }

		Quaternion rotation = Quaternion.Euler(0, preview_angle, 0);

		if (!preview_go)
		{
			// Made by the same call that placing uses, then altered by the calls below. It is
			// never added to player1_placeItemList, so removal and saving skip it.
			preview_go = FreeModeManager.Get().GenerateItem(cursor.position, rotation, currentItemSettingNumber);
			preview_settingNumber = currentItemSettingNumber;

			RiumAttribute att = preview_go.GetComponent<RiumAttribute>();
			att.SetRiumActive(false);
			att.SetEnableForItemAddTool(false);
			att.SetRigidBodyIsKinematic(true);
			att.SetCollider_IsTrigger(true);
			att.SetEnabled_Collider(false);

			preview_placement = preview_go.GetComponent<RiumItemPlacement>();
			if (preview_placement)
			{
				preview_placement.SetActive_NavMeshSourceTag(false);
			}
		}

		// Follows the cursor every frame, including the frame in which it is made.
		preview_go.transform.position = cursor.position;
		preview_go.transform.rotation = rotation;
	}

	/// <summary>
	/// Places the selected item where the preview stands: the phone's submit button, and "Submit"
	/// on a PC.
	/// </summary>
	public void Submit_PlaceItem()
	{
		if (!preview_go)
		{
			return;
		}

		// With none left, or no item chosen (any negative number counts as 0), nothing is placed.
		if (Get_CurrentItemCount() <= 0)
		{
			return;
		}

		// When CheckHitCollider reports a hit on the item or character layers, nothing is placed;
		// an item without RiumItemPlacement skips this check.
		if (preview_placement && preview_placement.CheckHitCollider(placeCheckBuffer, FreeModeManager.Get().itemLayerMask | FreeModeManager.Get().characterLayerMask))
		{
			return;
		}

		// A fresh item is made at the preview's position and rotation; the preview itself stays on
		// as the cursor marker.
		GameObject go = FreeModeManager.Get().GenerateItem(preview_go.transform.position, preview_go.transform.rotation, currentItemSettingNumber);
		FreeModeManager.Get().AddPlaceItem(go.GetComponent<RiumAttribute>());
		// A count of 1 drops to 0 here, and the next Submit stops at the count check.
		AddItemCount(currentItemSettingNumber, -1);

		MaingameSound.Get().PlaySE(MaingameSound.SEType.PLACE_ITEM, 1);

		guiItem.Update_CurrentItem(currentItemSettingNumber);
		guiItem.Update_Tooltip();
	}

	public void SetSelectTool(Tool tool)
	{
		// Any held character is dropped where it stands before the tool changes.
		if (pickUp_character)
		{
			Release_Character(pickUp_character.transform.position);
		}

		currentTool = tool;

		guiItem.Update_CurrentTool(currentTool);
		if (currentTool == Tool.ADD_ITEM)
		{
			guiItem.Update_CurrentItem(currentItemSettingNumber);
		}
		guiItem.Update_Tooltip();
	}

	public void SetSelectItem(int settingNumber)
	{
		currentItemSettingNumber = settingNumber;
		// Choosing an item always switches to ADD_ITEM, which also refreshes the current item in
		// the GUI.
		SetSelectTool(Tool.ADD_ITEM);
	}

	/// <summary>
	/// The selected item while the ADD_ITEM tool is on, else -1.
	/// </summary>
	public int GetCurrentSettingNumber()
	{
		if (currentTool == Tool.ADD_ITEM)
		{
			return currentItemSettingNumber;
		}
		return -1;
	}

	public int GetItemCount(int settingNumber)
	{
		return itemCount[settingNumber];
	}

	/// <summary>
	/// An item found or bought is unlocked from then on.
	/// </summary>
	public void AddItemCount(int settingNumber, int count)
	{
		// Clamped at zero: a count of 2 with -5 gives 0, not -3. settingNumber must lie inside the
		// item list.
		itemCount[settingNumber] = Mathf.Max(0, itemCount[settingNumber] + count);
		// Only a gain unlocks; a loss never locks the item again.
		if (count > 0)
		{
			itemUnlocked[settingNumber] = true;
		}
	}

	public int Get_CurrentItemCount()
	{
		if (currentItemSettingNumber <= -1)
		{
			return 0;
		}
		return itemCount[currentItemSettingNumber];
	}

	public int GetItemCost(int settingNumber)
	{
		return guiItem.itemSetting.list[settingNumber].baseCost;
	}

	public bool GetItemIsUnlocked(int settingNumber)
	{
		return itemUnlocked[settingNumber];
	}

	public bool UnlockItem_ByUseStar(int settingNumber)
	{
		// A negative number or an item already unlocked spends nothing and returns false.
		if (settingNumber <= -1 || itemUnlocked[settingNumber])
		{
			return false;
		}

		int cost = guiItem.itemSetting.list[settingNumber].unlockStarCost;
		// 2 stars against a cost of 3 fails with nothing spent; 3 stars pay the cost and leave 0.
		if (resource.star < cost)
		{
			return false;
		}

		resource.AddStar(-cost);
		itemUnlocked[settingNumber] = true;
		return true;
	}

	public void Config_ToggleCameraMode()
	{
		// Cycles THREE_PERSON, ORTHOGRAPHIC, FIRST_PERSON and back to the start; the 3 must match
		// the number of enum values.
		config_cameraMode = (CameraMode)(((int)config_cameraMode + 1) % 3);
		Config_Apply();
	}

	/// <summary>
	/// Puts the config into the mixer, the shadow light and the camera.
	/// </summary>
	public void Config_Apply()
	{
		MaingameSound.Set_Volume_Master(config_volume_master);
		MaingameSound.Set_Volume_BGM(config_volume_bgm);
		MaingameSound.Set_Volume_SE(config_volume_se);
		MaingameSound.Set_Volume_Voice(config_volume_voice);

		// The shadow light is optional; with none set, config_castShadow has no effect.
		if (FreeModeManager.Get().config_controlCastShadowLight)
		{
			FreeModeManager.Get().config_controlCastShadowLight.shadows = config_castShadow ? LightShadows.Soft : LightShadows.None;
		}

		// Only ORTHOGRAPHIC changes the camera here; the two perspective modes look the same to
		// this method.
		cameraGo.GetComponent<Camera>().orthographic = config_cameraMode == CameraMode.ORTHOGRAPHIC;
	}

	public void SaveGame()
	{
		// Writes the config file as well as the stage save.
		saveFileManager.SaveGame(this);
	}
}
