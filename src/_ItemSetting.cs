/*
 * Asset holding a character prefab and the ordered array of _ItemData entries.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "MyGame/Create ItemSetting", fileName = "_ItemSetting")]
public class _ItemSetting : ScriptableObject
{
	public GameObject prefab_character 	= null;

	[SerializeField]
	public _ItemData[] list;
}
