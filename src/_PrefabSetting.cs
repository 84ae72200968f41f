/*
 * Asset holding an array of prefabs assigned in the inspector.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "MyGame/Create PrefabSetting", fileName = "_PrefabSetting")]
public class _PrefabSetting : ScriptableObject
{
	public GameObject[] prefabList = null;//素材のprefabを全部ここにぶち込む
}
