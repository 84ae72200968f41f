/*
 * Runs a free-play session as a scene singleton: Awake registers the instance returned by Get(),
 * builds lookup tables from the item and prefab settings, allocates a shared collider buffer and
 * treasure cooldown slots, and creates the status canvas and sound objects. Gameplay code then
 * spawns objects through GenerateCharacter, GenerateItem, GeneratePrefab and Generate, which set
 * team, reset status, attach status panels and add characters and eggs to per-team lists. The
 * nearest and random search methods run sphere overlaps into one shared buffer, so each result
 * must be read before the next query. FixedUpdate adds to the score and counts down loot
 * cooldowns, and callers must wait for Awake, since Get() is null and the tables are empty before
 * it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class FreeModeManager : MonoBehaviour
{
	/// <summary>
	/// Set in Awake, so Get() returns null until then; if several instances exist, the last one to
	/// wake wins.
	/// </summary>
	public static FreeModeManager _gameManager = null;

	public static int stageNumber = 0;

	/// <summary>
	/// Running score. FixedUpdate adds Get_CurrentShishiScoreAddValue once every 50 steps, and
	/// Add_ShishiScore caps it at 9999999999999999999.
	/// </summary>
	public ulong shishiScore = 0;
	/// <summary>
	/// Counts down from shishiScore_AddWait. The first FixedUpdate sees 0, adds and resets to 49.
	/// The next 49 calls bring it back to 0, so one add happens every 50 fixed steps.
	/// </summary>
	private int shishiScore_AddCount = 0;
	private const int shishiScore_AddWait = 49;

	/// <summary>
	/// Indexed by (int)RiumTreasureLoot.LootType and allocated in Awake. Each slot holds the fixed
	/// steps left before that loot type can be picked again, and 0 means it is ready.
	/// </summary>
	public int[] treasureLootCooldown = null;
	/// <summary>
	/// Cooldown given to a loot type when GetRandomTreasureLoot picks it, in FixedUpdate steps.
	/// </summary>
	const int treasureLootCooldownWaitFrame = 1000;

	[Header("=== DEBUG ===")]
	public bool isForceMobileMode = false;

	[Header("=== Maingame Prefab ===")]
	public GameObject prefab_SoundManager = null;
	public GameObject prefab_Listener;
	public GameObject prefab_StatusPanel;
	public GameObject prefab_StatusPanelCanvas;

	[Header("=== 参照 ===")]
	public _ItemSetting itemSetting = null;				//アイテムの設定
	public _PrefabSetting prefabSetting = null;			//キャラクター、エフェクト　などの設定
	public ItemSelectGUI itemSelectGUI = null;			//アイテム選択
	public FreeModeController controller;

	public Light config_controlCastShadowLight;

	/// <summary>
	/// Awake fills statusPanelCanvas with a new instance of prefab_StatusPanelCanvas, and
	/// SetStatusPanel parents every panel under it.
	/// </summary>
	[Header("=== Auto ===")]
	public GameObject statusPanelCanvas;

	public Camera singlePlay_camera;	//シングルプレイ時
	public Camera player1_camera;
	public Camera player2_camera;

	/// <summary>
	/// Awake calls Clear on these per-team lists, so they must already be non-null by then.
	/// Generate appends eggs for teams 0 and 1.
	/// </summary>
	public List<RiumEgg> player1_egg;
	public List<RiumEgg> player2_egg;

	/// <summary>
	/// This class only counts and removes entries in the vending, merukari, campfire and
	/// level-limit lists.
	/// </summary>
	public List<RiumStatus> player1_vending;
	public List<RiumStatus> player2_vending;

	public List<RiumStatus> player1_merukari;
	public List<RiumStatus> player2_merukari;

	public List<RiumStatus> player1_campFire;
	public List<RiumStatus> player2_campFire;

	public List<RiumStatus> player1_levelLimit;
	public List<RiumStatus> player2_levelLimit;

	/// <summary>
	/// AddPlaceItem fills these by the item's data tag and RemovePlaceItem empties them. Awake does
	/// not clear them.
	/// </summary>
	public List<RiumAttribute> player1_work_vending;
	public List<RiumAttribute> player1_work_famicom;
	public List<RiumAttribute> player1_work_merukari;


	/// <summary>
	/// Each query uses one mask: surface uses ground, characters use character, ally status uses
	/// searchStatus, food and treasure use item, enemies use enemy, pickups use pickUpItem, and
	/// action points use playerActionPoint.
	/// </summary>
	[Header("=== LayerMask ===")]
	public LayerMask groundLayerMask = default;
	public LayerMask itemLayerMask = default;
	public LayerMask enemyLayerMask = default;
	public LayerMask characterLayerMask = default;
	public LayerMask searchStatusLayerMask = default;
	public LayerMask pickUpItemLayerMask = default;
	public LayerMask playerActionPointLayerMask = default;

	/// <summary>
	/// Shared by every overlap query. Each call overwrites it, and OverlapSphereNonAlloc returns at
	/// most 500 colliders.
	/// </summary>
	Collider[] raycastBuffer;

	[Header("=== State ===")]
	public List<RiumAttribute> player1_placeItemList = new List<RiumAttribute>(); //人が置いた物リスト	

	public List<RiumCharacter> player1_character = new List<RiumCharacter>();
	public List<RiumCharacter> player2_character = new List<RiumCharacter>();

	/// <summary>
	/// Keyed by prefab name, or by a placeholder for a missing prefab or a repeated name, so every
	/// non-null item entry has a key.
	/// </summary>
	Dictionary<string, _ItemData> itemSettingTable = new Dictionary<string, _ItemData>();
	/// <summary>
	/// Maps the same keys to the item's index in itemSetting.list, which is what mySettingNumber
	/// stores.
	/// </summary>
	Dictionary<string, int> itemSettingNumberTable = new Dictionary<string, int>();

	/// <summary>
	/// Maps prefab name to prefab for GeneratePrefab. Dictionary.Add throws on a repeated name, so
	/// names in prefabList must be unique.
	/// </summary>
	Dictionary<string, GameObject> prefabSettingTable = new Dictionary<string, GameObject>();

	public enum EnemyType
	{
		RABBIT,
		PURPLE_SLIME,
	}

	//アイテムの種類（プレハブでも使用するのでここの順番は変えないで。）
	public enum ObjectType
	{
		CHARACTER,				//女の子
		CHARACTER_SAKAMOTO,		//サカモト
		CHARACTER_SAIGOU,		//サイゴウ

		EGG, 					//卵
		FOOD,			        //ボウル 木の実
		FOOD_2,			        //リンゴ

		VENDING_MACHINE,        //自動販売機
		MERUKARI,               //メルカリ
		CAMPFIRE,               //焚き火

		WEAPON_SWORD,					//武器
		FLAMETHROWER,					//火炎放射

		LEVEL_LIMIT,            //レベル制限
		EGG_SAKAMOTO,			//卵
		EGG_SAIGOU,				//卵

		BUTTERFLY,              //設定１フレーム

		DECO_TOMB,              //飾り

		EFFECT_MOVETO,          //エフェクトＭｏｖｅＴｏ
		EFFECT_LEVELUP, 	    //レベルアップエフェクト
		EFFECT_HIT, 		    //敵ヒットエフェクト
		EFFECT_KENKA_HIT, 	    //剣撃ヒットエフェクト
		EFFECT_ENEMY_DEATH, 	//死亡エフェクト
		EFFECT_EGG, 			//卵エフェクト
	}

	/// <summary>
	/// Registers the singleton first, then builds the tables, so lookups made later see complete
	/// data.
	/// </summary>
	void Awake()
	{
		_gameManager = this;

		player1_placeItemList.Clear ();
		itemSettingTable.Clear ();
		itemSettingNumberTable.Clear();
		prefabSettingTable.Clear();

		//アイテム設定を読み込む
		for( int i = 0;i < itemSetting.list.Length;i++ )
		{
			// A null entry is skipped, so the items after it are still put in the tables.
			if( itemSetting.list[i] == null )
			{
				Debug.Log ("Item Setting Data is Null (itemSetting.list : " + i + ")");
				continue;
			}

			// An item with no prefab is stored under "NULL " plus its index, so a lookup by a real
			// name never finds it.
			if( itemSetting.list [i].prefab_gameObject == null ) 
			{
				itemSettingTable.Add ("NULL " + i, itemSetting.list [i]);
				itemSettingNumberTable.Add ("NULL " + i, i);
			}
			else if (itemSettingTable.ContainsKey( itemSetting.list [i].prefab_gameObject.name )
				|| itemSettingNumberTable.ContainsKey( itemSetting.list [i].prefab_gameObject.name ))
			{
				// A repeated prefab name keeps the first index. If list[2] and list[5] both use
				// prefab "Apple", then "Apple" maps to 2 and entry 5 is reachable only by index.
				itemSettingTable.Add ("ALREADY EXIXST " + i, itemSetting.list [i]);
				itemSettingNumberTable.Add ("ALREADY EXIXST " + i, i);
				Debug.Log ("prefab_gameObject.name is already exist : " + i + ")");
			}
			else 
			{
				itemSettingTable.Add (itemSetting.list [i].prefab_gameObject.name, itemSetting.list [i]);
				itemSettingNumberTable.Add (itemSetting.list[i].prefab_gameObject.name, i);
			}
		}

		//Prefab設定を
		for( int i = 0;i < prefabSetting.prefabList.Length;i++ )
		{
			if (prefabSetting.prefabList [i] == null)
			{
				continue;
			}

			prefabSettingTable.Add(prefabSetting.prefabList[i].name, prefabSetting.prefabList[i]);
		}
		
		// Sets the largest number of hits any single overlap query can see.
		raycastBuffer = new Collider[500];

		// One cooldown slot for each loot type.
		treasureLootCooldown = new int[(int)RiumTreasureLoot.LootType._MAX];
		
		// Starts every per-team list empty for this scene.
		player1_character.Clear ();
		player2_character.Clear ();

		player1_egg.Clear();
		player2_egg.Clear ();

		player1_vending.Clear ();
		player2_vending.Clear ();

		player1_merukari.Clear ();
		player2_merukari.Clear ();

		player1_campFire.Clear ();
		player2_campFire.Clear ();

		player1_levelLimit.Clear ();
		player2_levelLimit.Clear ();

		//ステータスキャンバスを作成
		statusPanelCanvas = GameObject.Instantiate(prefab_StatusPanelCanvas);

		//音響マネージャ
		GameObject.Instantiate(prefab_SoundManager);

		if (prefab_Listener) 
		{
			GameObject.Instantiate (prefab_Listener);
		}
	}

	// Use this for initialization
	void Start () 
	{
	}

	/// <summary>
	/// Runs on the physics step, so the score rate and loot cooldowns are measured in fixed steps
	/// rather than in frames.
	/// </summary>
	void FixedUpdate()
	{
		if (shishiScore_AddCount <= 0)
		{
			shishiScore_AddCount = shishiScore_AddWait;
			Add_ShishiScore (Get_CurrentShishiScoreAddValue ());
		}
		else
		{
			shishiScore_AddCount--;
		}

		// Each slot loses one per step and stops at 0, so a slot set to 1000 blocks its loot type
		// for 1000 steps.
		for (int i = 0; i < treasureLootCooldown.Length; i++)
		{
			if (treasureLootCooldown [i] >= 1)
			{
				treasureLootCooldown [i]--;
			}
		}
	}

	/// <summary>
	/// Android and iPhone return true without touching the instance. On other platforms Get() is
	/// dereferenced, so Awake must already have run.
	/// </summary>
	public static bool Get_IsMobile()
	{
		if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
		{
			return true;
		}

		if (Get ().isForceMobileMode) 
		{
			return true;
		}

		return false;
	}

	/// <summary>
	/// Saves through the controller when the application exits.
	/// </summary>
	void OnApplicationQuit()
	{
		Debug.Log ("OnApplicationQuit AutoSave");
		controller.SaveGame ();
	}

	/// <summary>
	/// The entry is appended even when att is null. For a non-null att, its setting's tag sends it
	/// to at most one work list, because a single tag value is compared three times.
	/// </summary>
	public void AddPlaceItem(RiumAttribute att)
	{
		player1_placeItemList.Add (att);

		if (att) 
		{
			//仕事机のアイテムかどうか
			if (itemSetting.list [att.mySettingNumber].tag == _ItemData.DataTag.WORK_VENDING)
			{
				player1_work_vending.Add (att);
			}

			if (itemSetting.list [att.mySettingNumber].tag == _ItemData.DataTag.WORK_FAMICOM) 
			{
				player1_work_famicom.Add (att);
			}

			if (itemSetting.list [att.mySettingNumber].tag == _ItemData.DataTag.WORK_MERUKARI) 
			{
				player1_work_merukari.Add (att);
			}
		}
	}

	public void RemovePlaceItem(RiumAttribute att)
	{
		// List.Remove drops only the first match and does nothing when the item is absent, so it
		// is harmless to remove from lists that never held att.
		player1_placeItemList.Remove (att);

		player1_work_vending.Remove (att);
		player1_work_famicom.Remove (att);
		player1_work_merukari.Remove (att);
	}

	//生きている侍の数
	public int Get_ShishiCountAlive(int team = 0)
	{
		// Counts the living characters in player1_character only.
		int count = 0;

		for (int i = 0; i < player1_character.Count; i++)
		{
			if (player1_character [i].Get_IsAlive ())
			{
				count++;
			}
		}

		return count;
	}

	/// <summary>
	/// Casts down from 50 units above pos for 55 units, so it finds ground from 50 above pos to 5
	/// below. For example, pos.y = 10 casts from y = 60 down to y = 5. On a miss, hitPos is
	/// Vector3.zero and the method returns false.
	/// </summary>
	public bool GetSurface(Vector3 pos, out Vector3 hitPos)
	{
		RaycastHit hit;

		float toubleOffset = 50.0f;
		float rangeOffset = 5.0f;

		Vector3 from = new Vector3 (pos.x, pos.y + toubleOffset, pos.z);

		if (Physics.Raycast (from, Vector3.down, out hit, toubleOffset + rangeOffset, groundLayerMask)) 
		{
			hitPos = hit.point;
			return true;
		} 
		else 
		{
			hitPos = Vector3.zero;
			return false;
		}
	}

	/// <summary>
	/// Returns the closest RiumStatus on the character layer whose team equals team, or null.
	/// Distance is measured to the collider's transform position, and with &gt;= a later hit at an
	/// equal distance replaces an earlier one.
	/// </summary>
	public RiumStatus GetNearestCharacter(Vector3 pos,  float radius, int team)
	{
		float nearestDistance = float.PositiveInfinity;
		RiumStatus nearestStatus = null;

		int nearHitCount = Physics.OverlapSphereNonAlloc(pos, radius, raycastBuffer, characterLayerMask);

		for (int i = 0; i < nearHitCount; i++)
		{
			RiumStatus status = raycastBuffer[i].transform.GetComponent<RiumStatus> ();

			if (status != null) 
			{
				if(status.team == team)
				{
					float distance = Vector3.Distance(pos, raycastBuffer[i].transform.position);

					if (nearestDistance >= distance) 
					{
						nearestDistance = distance;
						nearestStatus = status;
					}
				}
			}
		}

		return nearestStatus;
	}

	//自分の範囲から最も近い志士を検索。自分は含まない
	public RiumCharacter GetNearestAllyCharacter(Vector3 pos, float radius, int myTeam, RiumCharacter me)
	{
		// Same search as GetNearestCharacter, but it returns RiumCharacter components, reads the
		// team through GetStatus, and skips me.
		float nearestDistance = float.PositiveInfinity;
		RiumCharacter nearestStatus = null;

		int nearHitCount = Physics.OverlapSphereNonAlloc(pos, radius, raycastBuffer, characterLayerMask);

		for (int i = 0; i < nearHitCount; i++)
		{
			RiumCharacter nearCharacter = raycastBuffer[i].transform.GetComponent<RiumCharacter> ();

			//ステータスを持っている
			if (nearCharacter != null)
			{
				if (nearCharacter != me) //私自身ではない
				{
					if (nearCharacter.GetStatus ().team == myTeam) 
					{
						float distance = Vector3.Distance (pos, raycastBuffer [i].transform.position);

						if (nearestDistance >= distance) 
						{
							nearestDistance = distance;
							nearestStatus = nearCharacter;
						}
					}
				}
			}
		}

		return nearestStatus;
	}

	//自分の範囲から最も近い志士を検索。
	public RiumStatus GetNearestAllyStatus(Vector3 pos, float radius, int myTeam, RiumStatus me)
	{
		// Searches the status layer for the closest RiumStatus on myTeam other than me, or returns
		// null.
		float nearestDistance = float.PositiveInfinity;
		RiumStatus nearestStatus = null;

		int nearHitCount = Physics.OverlapSphereNonAlloc(pos, radius, raycastBuffer, searchStatusLayerMask);

		for (int i = 0; i < nearHitCount; i++)
		{
			RiumStatus nearStatus = raycastBuffer[i].transform.GetComponent<RiumStatus> ();

			//ステータスを持っている
			if (nearStatus != null)
			{
				if (nearStatus != me) //私自身ではない
				{
					if (nearStatus.team == myTeam) 
					{
						float distance = Vector3.Distance (pos, raycastBuffer [i].transform.position);

						if (nearestDistance >= distance) 
						{
							nearestDistance = distance;
							nearestStatus = nearStatus;
						}
					}
				}
			}
		}

		return nearestStatus;
	}

	//見つからなければnullを返す
	public RiumFood GetNearestFood(Vector3 pos, float radius, int myTeam, List<GameObject> avoidList)
	{
		// Colliders whose GameObject is in avoidList are skipped before any component lookup, so
		// avoidList must not be null. The method returns the closest RiumFood whose status team is
		// myTeam.
		float nearestDistance = float.PositiveInfinity;
		RiumFood nearestFood = null;

		int nearHitCount = Physics.OverlapSphereNonAlloc(pos, radius, raycastBuffer, itemLayerMask);

		for (int i = 0; i < nearHitCount; i++)
		{
			//対象リストにあるなら　次へ
			if (avoidList.Contains (raycastBuffer [i].gameObject))
			{
				continue;
			}

			RiumFood food = raycastBuffer[i].transform.GetComponent<RiumFood> ();

			//食べ物を持っている　自分のチームのものである
			if (food != null) 
			{
				if (food.GetStatus ().team == myTeam) 
				{
					float distance = Vector3.Distance (pos, raycastBuffer [i].transform.position);

					if (nearestDistance >= distance) 
					{
						nearestDistance = distance;
						nearestFood = food;
					}
				}
			}
		}

		return nearestFood;
	}

	public RiumStatus GetNearestEnemy(Vector3 pos, float radius, int myTeam)
	{
		// Picks the closest status on the enemy layer whose team differs from myTeam, or returns
		// null.
		float nearestDistance = float.PositiveInfinity;
		RiumStatus nearestStatus = null;

		int nearHitCount = Physics.OverlapSphereNonAlloc(pos, radius, raycastBuffer, enemyLayerMask);

		for (int i = 0; i < nearHitCount; i++)
		{
			RiumStatus status = raycastBuffer[i].transform.GetComponent<RiumStatus> ();

			//ステータスを持っている　私のチームでない
			if (status != null)
			{
				if (status.team != myTeam)
				{
					float distance = Vector3.Distance (pos, raycastBuffer [i].transform.position);

					if (nearestDistance >= distance) 
					{
						nearestDistance = distance;
						nearestStatus = status;
					}
				}
			}
		}

		return nearestStatus;
	}

	/// <summary>
	/// team does not enter the filter. Any attribute marked allyCanPickUp or everyPlayerCanPickUp
	/// qualifies, and the closest one is returned.
	/// </summary>
	public RiumAttribute GetNearestAllayCanPickUp(Vector3 pos, float radius, int team)
	{
		float nearestDistance = float.PositiveInfinity;
		RiumAttribute nearestAttribute = null;

		int nearHitCount = Physics.OverlapSphereNonAlloc(pos, radius, raycastBuffer, pickUpItemLayerMask);

		for (int i = 0; i < nearHitCount; i++)
		{
			RiumAttribute attribute = raycastBuffer[i].transform.GetComponent<RiumAttribute> ();

			//任意位置に設置されたアイテム
			if (attribute != null)
			{
				if (attribute.allyCanPickUp || attribute.everyPlayerCanPickUp) 
				{
					float distance = Vector3.Distance (pos, raycastBuffer [i].transform.position);

					if (nearestDistance >= distance)
					{
						nearestDistance = distance;
						nearestAttribute = attribute;
					}
				}
			}
		}

		return nearestAttribute;
	}

	/// <summary>
	/// Collects usable points into a new list and picks one uniformly at random. A point limited to
	/// one character is left out while isFull is set, and null is returned when nothing qualifies.
	/// </summary>
	public RiumCharacterActionPoint GetRandomActionPoint(Vector3 pos, float radius, int team, List<GameObject> avoidList)
	{
		List<RiumCharacterActionPoint> aplist = new List<RiumCharacterActionPoint> ();

		int nearHitCount = Physics.OverlapSphereNonAlloc(pos, radius, raycastBuffer, playerActionPointLayerMask);

		for (int i = 0; i < nearHitCount; i++)
		{
			//対象リストにあるなら　次へ
			if (avoidList.Contains (raycastBuffer [i].gameObject))
			{
				continue;
			}

			RiumCharacterActionPoint ap = raycastBuffer[i].transform.GetComponent<RiumCharacterActionPoint> ();

			//持っている
			if (ap != null)
			{
				//一人しか使えない行動ポイント
				if (ap.isAllowOnlyOneCharacter)
				{
					if (!ap.isFull)
					{
						aplist.Add (ap);
					}
				}
				else 
				{
					aplist.Add (ap);
				}
			}
		}

		if (aplist.Count <= 0)
			return null;

		int select = UnityEngine.Random.Range (0, aplist.Count);

		return aplist [select];
	}

	/// <summary>
	/// Skips treasures whose loot type is cooling down or that GetCanLoot rejects. Picking one
	/// starts the cooldown for its whole type, so no treasure of that type is returned to any
	/// caller for 1000 fixed steps.
	/// </summary>
	public RiumTreasureLoot GetRandomTreasureLoot(Vector3 pos, float radius, int team)
	{
		List<RiumTreasureLoot> treasureList = new List<RiumTreasureLoot> ();

		int nearHitCount = Physics.OverlapSphereNonAlloc(pos, radius, raycastBuffer, itemLayerMask);

		for (int i = 0; i < nearHitCount; i++)
		{
			RiumTreasureLoot treasure = raycastBuffer[i].transform.GetComponent<RiumTreasureLoot> ();

			//持っている
			if (treasure != null)
			{
				//クールタイム中のは除外リスト
				if (treasureLootCooldown [(int)treasure.lootType] >= 1)
				{
					continue;
				}

				//何か採取できる？
				if (treasure.GetCanLoot ()) 
				{
					treasureList.Add (treasure);
				}
			}
		}

		Debug.Log ("treasureList count : " + treasureList.Count);

		if (treasureList.Count <= 0)
			return null;

		int select = UnityEngine.Random.Range (0, treasureList.Count);

		//クールダウンを登録。
		treasureLootCooldown [(int)treasureList [select].lootType] = treasureLootCooldownWaitFrame;

		return treasureList [select];
	}

	//細部の設定を取得する
	public _ItemData GetItemData(string name)
	{
		// The dictionary indexer throws KeyNotFoundException for an unknown name.
		return itemSettingTable [name];
	}

	public _ItemData GetItemData(int itemSettinNumber)
	{
		// Indexes the settings array directly, so an entry left null in itemSetting.list comes
		// back as null.
		return itemSetting.list [itemSettinNumber];
	}

	//アイテムの設定番号を取得する
	public int GetItemSettinNumber(string name)
	{ 
		// Throws KeyNotFoundException for a name that is not a key, including names of items
		// without a prefab.
		return itemSettingNumberTable [name];
	}

	//ステータスパネルを表示させる
	public void SetStatusPanel(RiumStatus status)
	{
		// SetParent keeps world scale by default, so localScale is reset to one afterwards to keep
		// the panel at its authored size under the canvas.
		GameObject gui = GameObject.Instantiate (prefab_StatusPanel);
		GUIStatusPanel guiStatusPanel = gui.GetComponent<GUIStatusPanel> ();

		gui.transform.SetParent (statusPanelCanvas.transform);
		gui.transform.localScale = Vector3.one;

		if (guiStatusPanel) 
		{
			guiStatusPanel.cameraTransform = controller.cameraGo.transform;

			guiStatusPanel.SetTargetStatus(status);
		}
	}

	//生成・設定
	public RiumAttribute GenerateCharacter(Vector3 pos, Quaternion rotate, int modelNumber, int team = 0)
	{
		// Uses itemSetting.prefab_character directly, not Generate. A team other than 0 or 1 is
		// put in no list, and a status panel is always attached.
		GameObject gobj = GameObject.Instantiate (itemSetting.prefab_character, pos, rotate);

		RiumAttribute attribute = gobj.GetComponent<RiumAttribute> ();

		attribute.riumCharacter.SetPosition (pos);

		if (team == 0)
		{
			player1_character.Add (attribute.riumCharacter);
		}

		if (team == 1)
		{
			player2_character.Add (attribute.riumCharacter);
		}

		//初期化前にやらないと他キャラとの接触など面倒
		attribute.riumStatus.ResetStatus ();

		//チーム
		attribute.riumStatus.team = team;

		//ステータスの場所
		SetStatusPanel (attribute.riumStatus);

		//キャラクターモデル
		attribute.riumCharacter.SetCharacterModel (modelNumber);

		//誕生直後
		attribute.riumCharacter.SetMovement (RiumCharacter.Movement.BIRTH);

		return attribute;
	}

	public void GenerateAndAddPlaceItem(Vector3 pos, UnityEngine.Quaternion rotate, string prefabName, int team = 0)
	{
		// GenerateItem already stores mySettingNumber, and the prefab must carry a RiumAttribute
		// because the result is dereferenced. Unlike AddPlaceItem, the item is not sorted into the
		// work lists.
		int itemSettingNumber = GetItemSettinNumber (prefabName);

		GameObject gobj = GenerateItem (pos, rotate, itemSettingNumber, team);

		RiumAttribute attribute = gobj.GetComponent<RiumAttribute> ();

		attribute.mySettingNumber = itemSettingNumber;

		player1_placeItemList.Add (attribute);
	}

	public GameObject GeneratePrefab(Vector3 pos, Quaternion rotate, string prefabName, int team = 0)
	{
		// prefabName must be a key in prefabSettingTable, or the indexer throws.
		return Generate( pos, rotate, prefabSettingTable[prefabName], team);
	}

	public GameObject GenerateItem(Vector3 pos, Quaternion rotate, string itemName, int team = 0)
	{
		// Resolves the name to its settings index, then uses the index overload.
		return GenerateItem (pos, rotate, GetItemSettinNumber (itemName), team);
	}

	//名前で生成（アイテムの設定番号も付与）
	public GameObject GenerateItem(Vector3 pos, Quaternion rotate, int itemSettingNumber, int team = 0)
	{
		// Spawns the item's prefab through Generate and records its settings index on the
		// attribute, when one exists.
		GameObject gobj = Generate( pos, rotate, GetItemData(itemSettingNumber).prefab_gameObject, team);

		//オブジェクトがこないものがある：カメラエフェクト
		RiumAttribute attribute = gobj.GetComponent<RiumAttribute> ();

		if (attribute) 
		{
			attribute.mySettingNumber = itemSettingNumber;
		}

		return gobj;
	}

	/// <summary>
	/// Objects without a RiumAttribute come back untouched. With a status, the team is set before
	/// ResetStatus, and a second reset runs only when a panel is shown. Eggs are listed for teams 0
	/// and 1 only.
	/// </summary>
	public GameObject Generate(Vector3 pos, Quaternion rotate, GameObject prefab, int team = 0)
	{
		//オブジェクト生成
		GameObject gobj = null;

		gobj = GameObject.Instantiate (prefab, pos, rotate);

		//オブジェクトがこないものがある：カメラエフェクト
		RiumAttribute attribute = gobj.GetComponent<RiumAttribute> ();

		if (attribute) 
		{

			//RiumStatus を持っている場合。
			if (attribute.riumStatus)
			{
				attribute.riumStatus.team = team;

				//初期化前にやらないと他キャラとの接触など面倒
				attribute.riumStatus.ResetStatus ();

				//ステータスを表示
				if (attribute.riumStatus.showStatusPanel) 
				{
					//初期化前にやらないと他キャラとの接触など面倒
					attribute.riumStatus.ResetStatus ();

					//ステータスの場所
					SetStatusPanel (attribute.riumStatus);
				}
			}

			//RiumEgg を持っている場合。
			if (attribute.riumEgg)
			{
				if(team == 0)
				{
					player1_egg.Add (attribute.riumEgg);
				}
				if(team == 1)
				{
					player2_egg.Add (attribute.riumEgg);
				}
			}
		}

		return gobj;
	}

	public void CharacterRemoveList(RiumCharacter character)
	{
		// Picks the list by the character's team at the time of removal.
		if (character.GetStatus ().team == 0) 
		{
			for (int i = 0; i < player1_character.Count; i++)
			{
				if (player1_character [i] == character) 
				{
					player1_character.RemoveAt (i);
				}
			}
		}

		if (character.GetStatus ().team == 1) 
		{
			for (int i = 0; i < player2_character.Count; i++)
			{
				if (player2_character [i] == character) 
				{
					player2_character.RemoveAt (i);
				}
			}
		}
	}

	/// <summary>
	/// Returns -1 for any team other than 0 or 1, as do the egg, vending, merukari, campfire and
	/// level-limit counters.
	/// </summary>
	public int GetCharacterCount(int team)
	{
		if (team == 0)
		{
			return player1_character.Count;
		}

		if (team == 1) 
		{
			return player2_character.Count;
		}

		return -1;
	}

	public void EggRemoveList(RiumEgg egg)
	{
		// Same removal pattern as CharacterRemoveList, applied to the egg lists by the egg's
		// status team.
		if (egg.GetStatus ().team == 0) 
		{
			for (int i = 0; i < player1_egg.Count; i++) 
			{
				if (player1_egg [i] == egg) 
				{
					player1_egg.RemoveAt (i);
				}
			}
		}

		if (egg.GetStatus ().team == 1)
		{
			for (int i = 0; i < player2_egg.Count; i++)
			{
				if (player2_egg [i] == egg)
				{
					player2_egg.RemoveAt (i);
				}
			}
		}
	}

	public int GetEggCount(int team)
	{
		if (team == 0)
		{
			return player1_egg.Count;
		}

		if (team == 1) 
		{
			return player2_egg.Count;
		}

		return -1;
	}

	public void VendingMachineRemoveList(RiumStatus vending)
	{
		// Removes matching entries from the chosen team's vending list; the merukari, campfire and
		// level-limit removers below follow the same pattern.
		if (vending.team == 0) 
		{
			for (int i = 0; i < player1_vending.Count; i++)
			{
				if (player1_vending [i] == vending) 
				{
					player1_vending.RemoveAt (i);
				}
			}
		}

		if (vending.team == 1)
		{
			for (int i = 0; i < player2_vending.Count; i++)
			{
				if (player2_vending [i] == vending)
				{
					player2_vending.RemoveAt (i);
				}
			}
		}
	}

	public int GetVendingMachineCount(int team)
	{
		if (team == 0)
		{
			return player1_vending.Count;
		}

		if (team == 1) 
		{
			return player2_vending.Count;
		}

		return -1;
	}

	public void MerukariRemoveList(RiumStatus marukari)
	{
		if (marukari.team == 0) 
		{
			for (int i = 0; i < player1_merukari.Count; i++)
			{
				if (player1_merukari [i] == marukari) 
				{
					player1_merukari.RemoveAt (i);
				}
			}
		}

		if (marukari.team == 1)
		{
			for (int i = 0; i < player2_merukari.Count; i++)
			{
				if (player2_merukari [i] == marukari)
				{
					player2_merukari.RemoveAt (i);
				}
			}
		}
	}

	public int GetMerukariCount(int team)
	{
		if (team == 0)
		{
			return player1_merukari.Count;
		}

		if (team == 1) 
		{
			return player2_merukari.Count;
		}

		return -1;
	}

	public void CampFireRemoveList(RiumStatus camp)
	{
		if (camp.team == 0) 
		{
			for (int i = 0; i < player1_campFire.Count; i++)
			{
				if (player1_campFire [i] == camp) 
				{
					player1_campFire.RemoveAt (i);
				}
			}
		}

		if (camp.team == 1)
		{
			for (int i = 0; i < player2_campFire.Count; i++)
			{
				if (player2_campFire [i] == camp)
				{
					player2_campFire.RemoveAt (i);
				}
			}
		}
	}

	public int GetCampFireCount(int team)
	{
		if (team == 0)
		{
			return player1_campFire.Count;
		}

		if (team == 1) 
		{
			return player2_campFire.Count;
		}

		return -1;
	}

	public void LevelLimitRemoveList(RiumStatus camp)
	{
		if (camp.team == 0) 
		{
			for (int i = 0; i < player1_levelLimit.Count; i++)
			{
				if (player1_levelLimit [i] == camp) 
				{
					player1_levelLimit.RemoveAt (i);
				}
			}
		}

		if (camp.team == 1)
		{
			for (int i = 0; i < player2_levelLimit.Count; i++)
			{
				if (player2_levelLimit [i] == camp)
				{
					player2_levelLimit.RemoveAt (i);
				}
			}
		}
	}

	public int GetLevelLimitCount(int team)
	{
		if (team == 0)
		{
			return player1_levelLimit.Count;
		}

		if (team == 1) 
		{
			return player2_levelLimit.Count;
		}

		return -1;
	}

	//実行された
	public void LootItem(RiumTreasureLoot_ItemData data, RiumTreasureLoot loot, RiumCharacter gatherer)
	{
		// NOTHING skips every branch, including the sound. For ITEM, data.value is an index into
		// itemSetting.list and one of that item is added. For MONEY and STAR, data.value is the
		// amount added.
		if (data.type != RiumTreasureLoot_ItemData.LootItemType.NOTHING)
		{
			//アイテム
			if (data.type == RiumTreasureLoot_ItemData.LootItemType.ITEM) 
			{
				string sendText;
				sendText = itemSetting.list [data.value].itemGUIName;

				controller.guiItem.ShowPlayerNotice ("志士が " + itemSetting.list [loot.attribute.mySettingNumber].itemGUIName + " から " + sendText + " を見つけました"  );
				controller.AddItemCount (data.value, 1);
			}

			//お金
			if (data.type == RiumTreasureLoot_ItemData.LootItemType.MONEY) 
			{
				controller.guiItem.ShowPlayerNotice ("志士が " + itemSetting.list [loot.attribute.mySettingNumber].itemGUIName + " から お金" + data.value + " を見つけました"  );
				controller.resource.AddMoney (data.value);
			}

			//星
			if (data.type == RiumTreasureLoot_ItemData.LootItemType.STAR) 
			{
				controller.guiItem.ShowPlayerNotice ("志士が " + itemSetting.list [loot.attribute.mySettingNumber].itemGUIName + " から ★ を見つけました"  );
				controller.resource.AddStar (data.value);
			}

			MaingameSound.Get ().PlaySE (MaingameSound.SEType.LOOT_TREASURE, 0.5f);


			Debug.Log ("LootItem : " + data.type + " / " + loot.attribute.mySettingNumber );
		}
	}

	public ulong Get_CurrentShishiScoreAddValue()
	{
		// Sums age + 1 over every entry in player1_character, so a newborn still counts 1. Ages 0,
		// 3 and 10 give 1 + 4 + 11 = 16. The total is capped at 10^18.
		ulong value = 0;

		//生きている志士の年齢を足す
		for (int i = 0; i < player1_character.Count; i++)
		{
			value += (uint)(player1_character[i].GetStatus().age + 1);
		}

		//オーバーフローの警告
		if (value >= 1000000000000000000)
		{
			value = 1000000000000000000;
		}

		return value;
	}

	public void Add_ShishiScore(ulong value)
	{
		// Both parts are capped, so the sum is at most about 1.1e19, below ulong's maximum of
		// about 1.8e19. It cannot wrap before the cap is applied.
		shishiScore += value;

		//オーバーフローの警告
		if (shishiScore >= 9999999999999999999)
		{
			shishiScore = 9999999999999999999;
		}
	}

	/// <summary>
	/// Ages each player1 character by one, addDayCount times. A zero or negative count does
	/// nothing.
	/// </summary>
	public void Day_NextDay(int addDayCount = 1)
	{
		//生きている志士に加算
		for (int NextCount = 0; NextCount < addDayCount; NextCount++)
		{
			for (int i = 0; i < player1_character.Count; i++)
			{
				player1_character [i].GetStatus ().Add_Age (1);
			}
		}
	}

	//チーム全員に指令。動けなくなっていた場合でも動かす
	public void TeamAllMoveTo(Vector3 pos, int team)
	{
		// Only teams 0 and 1 receive the order; any other team value does nothing.
		if (team == 0) 
		{
			for (int i = 0; i < player1_character.Count; i++) 
			{
				player1_character [i].SetMovementMoveTo(pos);
			}
		}
		if (team == 1) 
		{
			for (int i = 0; i < player2_character.Count; i++) 
			{
				player2_character [i].SetMovementMoveTo(pos);
			}
		}
	}

	/// <summary>
	/// Returns the instance registered in Awake, or null before any Awake has run.
	/// </summary>
	public static FreeModeManager Get()
	{
		return _gameManager;
	}
}
