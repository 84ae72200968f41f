using UnityEngine;

/// <summary>
/// The free-mode player's money and stars, and the happiness and income that the placed items and
/// the living characters give.
/// </summary>
public class FreeModePlayerResource : MonoBehaviour
{
	public int money;
	public int star;

	int moneyGainCount = 0;
	/// <summary>
	/// Counts 0..49 and pays on the pass after that, as MaingameController does.
	/// </summary>
	const int moneyGainWait = 49;

	void FixedUpdate()
	{
		if (moneyGainCount >= moneyGainWait)
		{
			moneyGainCount = 0;
			AddMoney(GetCurrentMoenyIncome());
		}
		else
		{
			moneyGainCount++;
		}
	}

	public void AddMoney(int value)
	{
		money += value;
		FreeModeManager.Get().itemSelectGUI.Update_Resource();
	}

	public void AddStar(int value)
	{
		star += value;
		FreeModeManager.Get().itemSelectGUI.Update_Resource();
	}

	/// <summary>
	/// Adds a value up over the items placed.
	/// </summary>
	int SumPlacedItems(System.Func<_ItemData, int> value)
	{
		int sum = 0;
		foreach (RiumAttribute att in FreeModeManager.Get().player1_placeItemList)
		{
			if (att && att.mySettingNumber >= 0)
			{
				sum += value(FreeModeManager.Get().GetItemData(att.mySettingNumber));
			}
		}
		return sum;
	}

	public int GetCurrentHappy()
	{
		return SumPlacedItems(data => data.happy);
	}

	/// <summary>
	/// 100 for each living character.
	/// </summary>
	public int GetMaxHappy()
	{
		return 100 * FreeModeManager.Get().Get_ShishiCountAlive(0);
	}

	/// <summary>
	/// The work that the placed items offer.
	/// </summary>
	public int GetMaxMoenyIncome()
	{
		return SumPlacedItems(data => data.work);
	}

	/// <summary>
	/// One for each living character, up to the work on offer.
	/// </summary>
	public int GetCurrentMoenyIncome()
	{
		return Mathf.Min(FreeModeManager.Get().Get_ShishiCountAlive(0), GetMaxMoenyIncome());
	}

	public bool IsLockingItem(_ItemData item)
	{
		return FreeModeManager.Get().itemSelectGUI.IsItemShowLocked(System.Array.IndexOf(FreeModeManager.Get().itemSetting.list, item));
	}
}
