/*
 * Defines one item as an asset created from the MyGame menu. It holds the prefab to spawn, the
 * base cost and unlock thresholds, the happy and work values, an easy-grid type, and the icon,
 * texts, colour, tab and sorting numbers used by the item menu. Instances are gathered in
 * _ItemSetting.list.
 */
using UnityEngine;
using M.Util;

[CreateAssetMenu(menuName = "MyGame/Create ItemData", fileName = "_ItemData")]
public class _ItemData : ScriptableObject
{
	public enum DataTag
	{
		NONE,
		EGG,
		WORK_VENDING,
		WORK_FAMICOM,
		WORK_MERUKARI,
	}
	[Header ("Game")]
	public DataTag tag = DataTag.NONE;
	public GameObject prefab_gameObject 	= null;
	public int baseCost 					= 0;
	public int itemSpace 					= 0;
	public int unlockStarCost 				= 0;
	public int unlockMoneyCost 				= 0;
	public int unlockHappy 					= 0;
	/// <summary>
	/// Unsigned 64-bit, unlike the int unlock thresholds above, so it cannot hold negative values.
	/// </summary>
	public ulong unlockShishiScore				= 0;
	public bool cannotBuy 					= false;
	public bool isHiddenItem 				= false;
	public bool isNotInItemMenu 			= false;

	[Header ("Status")]
	public int happy 			= 0;
	public int work 			= 0;

	public enum EasyGridType
	{
		NONE,

		FLOOR,
		WALL,
		PROP,
	}
	[Header ("Easy Grid Type")]
	public EasyGridType easyGridType = EasyGridType.NONE;

	[Header ("First Person")]
	public bool isCreateCeilMySelf				= false;

	[Header ("GUI")]
	public Sprite sprite_icon 					= null;
	public string itemGUIName;
	public string itemInfo1;
	public string itemInfo2;

	public enum ItemColor
	{
		ORIGINAL,

		RED,
		YELLOW,
		ORANGE,
		GREEN,
		BLUE,
		INDIGO,
		PURPLE,
	}
	public ItemColor itemColor 					= ItemColor.ORIGINAL;
	public ItemSelectGUI.Tab itemTab 			= ItemSelectGUI.Tab.NONE;
	public int sortingLayer; //sortingLayer（現実があるなら）
	public int sortingGenre; //sortingGenre（食事とか家電とかの分類）
	public int sortingNumber; //sortingNumber（リプレイする時に必要）
	public bool allowBuy5						= true;
}
