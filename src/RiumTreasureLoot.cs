/*
 * Rolls loot from an interactive object. RiumTreasureLoot.LootItem builds a new weighted table on
 * every call, choosing rows from lootType and from the current happy value that FreeModeManager
 * reports. It then starts a cooldown and draws one entry. RiumTreasureLoot_LootTable stacks each
 * row's weight onto a running total and stores the resulting [min, max) range in a
 * RiumTreasureLoot_ItemData. GetRandom returns the row whose range holds a random roll.
 * FixedUpdate counts the cooldown down, and GetCanLoot reports whether it has reached zero.
 */
using System.Collections.Generic;
using UnityEngine;

//==============================================
public class RiumTreasureLoot_ItemData {
	public enum LootItemType {
		NOTHING,
		ITEM,
		MONEY,
		STAR
	}
	public LootItemType type;
	/// <summary>
	/// For MONEY rows this is the amount, and for STAR rows the count. For ITEM rows it is a number
	/// this file passes on without reading, and NOTHING rows store 0.
	/// </summary>
	public int value;
	/// <summary>
	/// The range is half-open: a roll r matches when minChanceValue &lt;= r &lt; maxChanceValue.
	/// </summary>
	public int minChanceValue;
	public int maxChanceValue;


	//----------------------------------------------
	public RiumTreasureLoot_ItemData (LootItemType t, int v, int min, int max) {
		Set (t, v, min, max);
	}

	//----------------------------------------------
	public void Set (LootItemType t, int v, int min, int max) {
		type = t;
		value = v;
		minChanceValue = min;
		maxChanceValue = max;
	}
}

//==============================================
/// <summary>
/// Weighted table: each entry holds [min, max) of the running weight total.
/// </summary>
public class RiumTreasureLoot_LootTable {
	List<RiumTreasureLoot_ItemData> list = new List<RiumTreasureLoot_ItemData> ();
	/// <summary>
	/// totalWeight is the running sum of all weights added so far; it becomes the next row's start
	/// and the roll's exclusive upper bound.
	/// </summary>
	int totalWeight;

	//----------------------------------------------
	public void Set (int weight, RiumTreasureLoot_ItemData.LootItemType type, int value) {
		// Each row starts where the previous one ended. Example: Set(10), Set(10), Set(4) gives
		// [0,10), [10,20) and [20,24) with totalWeight 24, so the third row has a 4 in 24 chance.
		// A weight of 0 gives an empty range that never matches.
		list.Add (new RiumTreasureLoot_ItemData (type, value, totalWeight, totalWeight + weight));
		totalWeight += weight;
	}

	//----------------------------------------------
	public RiumTreasureLoot_ItemData GetRandom () {
		// Integer Random.Range excludes totalWeight, so with positive weights every roll lands in
		// exactly one row. With no rows, Random.Range(0,0) returns 0, the loop finds nothing, and
		// null is returned.
		int chance = Random.Range (0, totalWeight);
		for (int i = 0; i < list.Count; i++) {
			if (chance >= list [i].minChanceValue && chance < list [i].maxChanceValue) {
				return list [i];
			}
		}
		return null;
	}

	//----------------------------------------------
	public void Debug_Show () {
		for (int i = 0; i < list.Count; i++) {
			Debug.Log ("LootTable " + i + " : " + list [i].type + " " + list [i].value + " [" + list [i].minChanceValue + ", " + list [i].maxChanceValue + ")");
		}
	}
}

//==============================================
public class RiumTreasureLoot : MonoBehaviour {
	public enum LootType {
		NONE,
		VENDING_MACHINE, 
		REIZOUKO,
		MERUKARI,
		KITCHEN_SINK,
		KITCHEN_COOKTOP,
		_MAX
	}

	[Header ("=== Cooldown ===")]
	public int cooldown;
	/// <summary>
	/// The cooldown is counted in FixedUpdate ticks. At Unity's default 0.02 s fixed step, 3000
	/// ticks is 60 seconds.
	/// </summary>
	private const int cooldownWait = 3000;

	[Header ("=== ===")]
	public LootType lootType;
	public RiumAttribute attribute;

	public string[] animStateName;


	//--------------------------------------------------
	public float startLootRadius = 1.0f;

	//--------------------------------------------------
	int current_happy;
	
	//--------------------------------------------------
	void Start () {
	}

	void Awake () {
		// GetComponentInParent searches this object and then its parents. A missing attribute or
		// an empty animStateName is only logged here, but GetAnimStateName throws on an empty
		// array.
		attribute = GetComponentInParent<RiumAttribute> ();
		if (!attribute) {
			Debug.LogError ("attribute not found (" + transform.name + ")");
		}
		if (animStateName.Length <= 0) {
			Debug.LogError ("animStateName not defined (" + transform.name + ")");
		}
	}

	void FixedUpdate () {

		// The countdown stops at 0 and never goes negative.
		if (cooldown >= 1) {
			cooldown--;
		}
	}
	//--------------------------------------------------
	public string GetAnimStateName () {
		
		// The integer maximum is exclusive, so every index drawn is valid for a non-empty array.
		int indexChoice = UnityEngine.Random.Range (0, animStateName.Length);
		return animStateName [indexChoice];
	}

	//--------------------------------------------------
	public RiumTreasureLoot_ItemData LootItem () {
		RiumTreasureLoot_LootTable lootTable = new RiumTreasureLoot_LootTable ();

		// The happy value is read once per call and cached, so every Check_Happy test in the
		// switch compares against the same number.
		current_happy = FreeModeManager.Get ().controller.resource.GetCurrentHappy ();

		// NONE returns before the cooldown is set. _MAX has no case, so the table stays empty and
		// GetRandom returns null, yet the cooldown still starts.
		switch (lootType){
		case LootType.NONE:
			Debug.LogError ("TreasureLootType : NONE");
			return null;
		case LootType.VENDING_MACHINE:
			{

				// Branches are tested in order, and Check_Happy includes both ends, so happy 200
				// lands in the 30..200 branch and happy 400 in the 200..400 branch. Below 30 the
				// roll is even odds between nothing and 10 to 1000 money.
				if (current_happy < 30) {
					lootTable.Set(10, RiumTreasureLoot_ItemData.LootItemType.NOTHING,0);
					lootTable.Set(10, RiumTreasureLoot_ItemData.LootItemType.MONEY, Get_RandomMoney(10, 1000));
				} else if (!FreeModeManager.Get().controller.event_LootFirstStar) {
					// This branch is reached the first time happy is 30 or more while the flag is
					// unset. Its single row of weight 1 means the roll is always 0, so a star is
					// certain. The flag is set while the table is built, so later calls skip this
					// branch.
					lootTable.Set(1, RiumTreasureLoot_ItemData.LootItemType.STAR, 1);
					FreeModeManager.Get().controller.event_LootFirstStar = true;
				} else if (Check_Happy(30,200)) {
					// Money amounts are rolled while the table is built, before the draw, so each
					// money row gets its own amount on every call. Weights 10, 10 and 4 total 24,
					// giving a star a 4 in 24 chance, about 17%. Happy above 800 reaches the final
					// else, whose rows match the 600..800 tier.
					lootTable.Set(10, RiumTreasureLoot_ItemData.LootItemType.MONEY, Get_RandomMoney(10, 1000));
					lootTable.Set(10, RiumTreasureLoot_ItemData.LootItemType.MONEY, Get_RandomMoney(1000, 2000));
					lootTable.Set(4, RiumTreasureLoot_ItemData.LootItemType.STAR, 1);
				} else if (Check_Happy(200, 400)) {
					lootTable.Set(10, RiumTreasureLoot_ItemData.LootItemType.MONEY, Get_RandomMoney(10, 2000));
					lootTable.Set(10, RiumTreasureLoot_ItemData.LootItemType.MONEY, Get_RandomMoney(1000, 2000));
					lootTable.Set(4, RiumTreasureLoot_ItemData.LootItemType.STAR, 1);
				} else if (Check_Happy(400, 600)) {
					lootTable.Set(10, RiumTreasureLoot_ItemData.LootItemType.MONEY, Get_RandomMoney(10, 3000));
					lootTable.Set(10, RiumTreasureLoot_ItemData.LootItemType.MONEY, Get_RandomMoney(1500, 3000));
					lootTable.Set(4, RiumTreasureLoot_ItemData.LootItemType.STAR, 1);
				} else if (Check_Happy(600, 800)) {
					lootTable.Set(10, RiumTreasureLoot_ItemData.LootItemType.MONEY, Get_RandomMoney(10, 4000));
					lootTable.Set(10, RiumTreasureLoot_ItemData.LootItemType.MONEY, Get_RandomMoney(2000, 4000));
					lootTable.Set(4, RiumTreasureLoot_ItemData.LootItemType.STAR, 1);
				} else {
					lootTable.Set(10, RiumTreasureLoot_ItemData.LootItemType.MONEY, Get_RandomMoney(10, 4000));
					lootTable.Set(10, RiumTreasureLoot_ItemData.LootItemType.MONEY, Get_RandomMoney(2000, 4000));
					lootTable.Set(4, RiumTreasureLoot_ItemData.LootItemType.STAR, 1);
				}

				break;
			}
		case LootType.REIZOUKO:
			{
				// Happy below 0 or above 1000 reaches the final else, which has no weight-5
				// NOTHING row. First tier: weights 5+10+8+2 total 25, so NOTHING has 15 in 25
				// (60%), item 4 has 8 in 25 and item 120 has 2 in 25.
				if (Check_Happy(0, 200)) {
					lootTable.Set(5, RiumTreasureLoot_ItemData.LootItemType.NOTHING,0);
					lootTable.Set(10, RiumTreasureLoot_ItemData.LootItemType.NOTHING, 0);
					lootTable.Set(8, RiumTreasureLoot_ItemData.LootItemType.ITEM, 4);
					lootTable.Set(2, RiumTreasureLoot_ItemData.LootItemType.ITEM, 120);
				} else if (Check_Happy(200, 400)) {
					lootTable.Set(5, RiumTreasureLoot_ItemData.LootItemType.NOTHING,0);
					lootTable.Set(10, RiumTreasureLoot_ItemData.LootItemType.NOTHING, 0);
					lootTable.Set(4, RiumTreasureLoot_ItemData.LootItemType.ITEM, 4);
					lootTable.Set(8, RiumTreasureLoot_ItemData.LootItemType.ITEM, 120);
				} else if (Check_Happy(400, 600)) {
					lootTable.Set(5, RiumTreasureLoot_ItemData.LootItemType.NOTHING,0);
					lootTable.Set(10, RiumTreasureLoot_ItemData.LootItemType.NOTHING, 0);
					lootTable.Set(2, RiumTreasureLoot_ItemData.LootItemType.ITEM, 4);
					lootTable.Set(8, RiumTreasureLoot_ItemData.LootItemType.ITEM, 120);
					lootTable.Set(4, RiumTreasureLoot_ItemData.LootItemType.ITEM, 121);
				} else if (Check_Happy(600, 800)) {
					lootTable.Set(5, RiumTreasureLoot_ItemData.LootItemType.NOTHING,0);
					lootTable.Set(10, RiumTreasureLoot_ItemData.LootItemType.NOTHING, 0);
					lootTable.Set(2, RiumTreasureLoot_ItemData.LootItemType.ITEM, 4);
					lootTable.Set(8, RiumTreasureLoot_ItemData.LootItemType.ITEM, 120);
					lootTable.Set(4, RiumTreasureLoot_ItemData.LootItemType.ITEM, 121);
					lootTable.Set(2, RiumTreasureLoot_ItemData.LootItemType.ITEM, 122);
				} else if (Check_Happy(800, 1000)) {
					lootTable.Set(5, RiumTreasureLoot_ItemData.LootItemType.NOTHING,0);
					lootTable.Set(10, RiumTreasureLoot_ItemData.LootItemType.NOTHING, 0);
					lootTable.Set(2, RiumTreasureLoot_ItemData.LootItemType.ITEM, 4);
					lootTable.Set(8, RiumTreasureLoot_ItemData.LootItemType.ITEM, 120);
					lootTable.Set(4, RiumTreasureLoot_ItemData.LootItemType.ITEM, 121);
					lootTable.Set(2, RiumTreasureLoot_ItemData.LootItemType.ITEM, 122);
					lootTable.Set(1, RiumTreasureLoot_ItemData.LootItemType.ITEM, 123);
				} else {
					lootTable.Set(10, RiumTreasureLoot_ItemData.LootItemType.NOTHING, 0);
					lootTable.Set(2, RiumTreasureLoot_ItemData.LootItemType.ITEM, 4);
					lootTable.Set(8, RiumTreasureLoot_ItemData.LootItemType.ITEM, 120);
					lootTable.Set(4, RiumTreasureLoot_ItemData.LootItemType.ITEM, 121);
					lootTable.Set(2, RiumTreasureLoot_ItemData.LootItemType.ITEM, 122);
					lootTable.Set(1, RiumTreasureLoot_ItemData.LootItemType.ITEM, 123);
				}

				// Every row of the finished table is logged on each call.
				lootTable.Debug_Show ();

				break;
			}
			case LootType.KITCHEN_SINK:
			{
				// Three tiers: 0..400, then 400..800, then anything else. Example for the last
				// tier: weights 10+20+4+2+1 total 37, so item 138 has a 1 in 37 chance.
				if (Check_Happy(0, 400)) {
						lootTable.Set(10, RiumTreasureLoot_ItemData.LootItemType.NOTHING,0);
						lootTable.Set(20, RiumTreasureLoot_ItemData.LootItemType.NOTHING, 0);
						lootTable.Set(4, RiumTreasureLoot_ItemData.LootItemType.ITEM, 136);
				} else if (Check_Happy(400, 800)) {
						lootTable.Set(10, RiumTreasureLoot_ItemData.LootItemType.NOTHING,0);
						lootTable.Set(20, RiumTreasureLoot_ItemData.LootItemType.NOTHING, 0);
						lootTable.Set(4, RiumTreasureLoot_ItemData.LootItemType.ITEM, 136);
						lootTable.Set(2, RiumTreasureLoot_ItemData.LootItemType.ITEM, 137);
				} else {
						lootTable.Set(10, RiumTreasureLoot_ItemData.LootItemType.NOTHING,0);
						lootTable.Set(20, RiumTreasureLoot_ItemData.LootItemType.NOTHING, 0);
						lootTable.Set(4, RiumTreasureLoot_ItemData.LootItemType.ITEM, 136);
						lootTable.Set(2, RiumTreasureLoot_ItemData.LootItemType.ITEM, 137);
						lootTable.Set(1, RiumTreasureLoot_ItemData.LootItemType.ITEM, 138);
					}

					lootTable.Debug_Show ();

					break;
				}
			case LootType.KITCHEN_COOKTOP:
				{
					// The same three tiers as the sink. In the last tier the weights total 47, so
					// item 135 has a 1 in 47 chance, and NOTHING has 40 in 47.
					if (Check_Happy(0, 400)) {
						lootTable.Set(20, RiumTreasureLoot_ItemData.LootItemType.NOTHING,0);
						lootTable.Set(20, RiumTreasureLoot_ItemData.LootItemType.NOTHING, 0);
						lootTable.Set(4, RiumTreasureLoot_ItemData.LootItemType.ITEM, 133);
					} else if (Check_Happy(400, 800)) {
						lootTable.Set(20, RiumTreasureLoot_ItemData.LootItemType.NOTHING,0);
						lootTable.Set(20, RiumTreasureLoot_ItemData.LootItemType.NOTHING, 0);
						lootTable.Set(4, RiumTreasureLoot_ItemData.LootItemType.ITEM, 133);
						lootTable.Set(2, RiumTreasureLoot_ItemData.LootItemType.ITEM, 134);
					} else {
						lootTable.Set(20, RiumTreasureLoot_ItemData.LootItemType.NOTHING,0);
						lootTable.Set(20, RiumTreasureLoot_ItemData.LootItemType.NOTHING, 0);
						lootTable.Set(4, RiumTreasureLoot_ItemData.LootItemType.ITEM, 133);
						lootTable.Set(2, RiumTreasureLoot_ItemData.LootItemType.ITEM, 134);
						lootTable.Set(1, RiumTreasureLoot_ItemData.LootItemType.ITEM, 135);
					}

					lootTable.Debug_Show ();

					break;
				}
			case LootType.MERUKARI:
				{
					//まずは星１個あげる
					if (Check_Happy(0, 400)) {
						// Every tier here includes the weight-2 star row. In the first tier the
						// weights total 24, so a star comes up 2 times in 24.
						lootTable.Set(2, RiumTreasureLoot_ItemData.LootItemType.STAR, 1);
						lootTable.Set(10, RiumTreasureLoot_ItemData.LootItemType.NOTHING, 0);
						lootTable.Set(10, RiumTreasureLoot_ItemData.LootItemType.MONEY, Get_RandomMoney(10, 4000));
						lootTable.Set(2, RiumTreasureLoot_ItemData.LootItemType.ITEM, 125);
					} else if (Check_Happy(400, 800)) {
						lootTable.Set(2, RiumTreasureLoot_ItemData.LootItemType.STAR, 1);
						lootTable.Set(10, RiumTreasureLoot_ItemData.LootItemType.NOTHING, 0);
						lootTable.Set(10, RiumTreasureLoot_ItemData.LootItemType.MONEY, Get_RandomMoney(10, 4000));
						lootTable.Set(2, RiumTreasureLoot_ItemData.LootItemType.ITEM, 125);
						lootTable.Set(2, RiumTreasureLoot_ItemData.LootItemType.ITEM, 126);
					} else if (Check_Happy(800, 1200)) {
						lootTable.Set(2, RiumTreasureLoot_ItemData.LootItemType.STAR, 1);
						lootTable.Set(10, RiumTreasureLoot_ItemData.LootItemType.NOTHING, 0);
						lootTable.Set(10, RiumTreasureLoot_ItemData.LootItemType.MONEY, Get_RandomMoney(10, 4000));
						lootTable.Set(2, RiumTreasureLoot_ItemData.LootItemType.ITEM, 125);
						lootTable.Set(2, RiumTreasureLoot_ItemData.LootItemType.ITEM, 126);
						lootTable.Set(1, RiumTreasureLoot_ItemData.LootItemType.ITEM, 127);
					} else {
						lootTable.Set(2, RiumTreasureLoot_ItemData.LootItemType.STAR, 1);
						lootTable.Set(10, RiumTreasureLoot_ItemData.LootItemType.NOTHING, 0);
						lootTable.Set(10, RiumTreasureLoot_ItemData.LootItemType.MONEY, Get_RandomMoney(10, 4000));
						lootTable.Set(2, RiumTreasureLoot_ItemData.LootItemType.ITEM, 125);
						lootTable.Set(2, RiumTreasureLoot_ItemData.LootItemType.ITEM, 126);
						lootTable.Set(1, RiumTreasureLoot_ItemData.LootItemType.ITEM, 127);
						lootTable.Set(1, RiumTreasureLoot_ItemData.LootItemType.ITEM, 128);
					}

					lootTable.Debug_Show ();

					break;
				}
		}

		// The cooldown starts as soon as the table is built, even when the draw turns out to be
		// NOTHING or null.
		cooldown = cooldownWait;

		return lootTable.GetRandom ();
	}
	bool Check_Happy (int min, int max) {
		// Both bounds are inclusive, which is why neighbouring tiers that share a bound are
		// decided by the order of the if chain.
		if (current_happy >= min && current_happy <= max) {
			return true;
		}
		return false;
	}

	//--------------------------------------------------
	public bool GetCanLoot () {
		// GetCanLoot is true only once the cooldown reaches 0. LootItem does not check it itself.
		if (cooldown >= 1) {
			return false;
		} else {
			return true;
		}
	}

	int GetImcomeBasedMoney (float rate) {
		return Mathf.RoundToInt (rate * FreeModeManager.Get().controller.resource.GetCurrentMoenyIncome());
	}

	int Get_RandomMoney (float min, float max) {
		// Float Random.Range can return either end of the range, and the result is rounded.
		// Example: (10, 1000) gives 10 to 1000, and a draw of 512.6 becomes 513.
		return Mathf.RoundToInt (UnityEngine.Random.Range (min, max));
	}
}
