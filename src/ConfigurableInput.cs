/*
 * Maps action names to keys in one static table that callers query instead of reading KeyCode
 * values directly. The static constructor fills in the default bindings the first time any member
 * is touched, so the table is never empty when it is queried. Lookups by action name fall back to
 * false or null for unknown names. OverwriteActionKeyCode edits the stored KeyCodeSetting in
 * place, so anything holding that object sees the new key.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using UnityEngine.Networking;
using UnityEngine.UI;

/// <summary>
/// Pairs a key with the display alias for its action; both fields are public and mutable, so
/// rebinding changes the shared instance.
/// </summary>
public class KeyCodeSetting
{
	public KeyCode keyCode;
	public string aliasName;

	public KeyCodeSetting(KeyCode key, string alias)
	{
		this.keyCode = key;
		this.aliasName = alias;
	}
}
public static class ConfigurableInput
{
	public static Dictionary<string, KeyCodeSetting> controlTable;

	static ConfigurableInput()
	{
		controlTable = new Dictionary<string, KeyCodeSetting>();
		Debug.Log("ConfigurableInput");
		// SetActionControl refuses duplicates, so the first registration of a name wins;
		// RotateItemForward and RotateItemBack share one alias but keep separate keys.
		SetActionControl("Submit", new KeyCodeSetting(KeyCode.Mouse0, "決定／アイテムを置く"));
		SetActionControl("Remove", new KeyCodeSetting(KeyCode.LeftShift, "一時アイテム撤去モード"));
		SetActionControl("RotateItemForward", new KeyCodeSetting(KeyCode.E, "アイテムの回転"));
		SetActionControl("RotateItemBack", new KeyCodeSetting(KeyCode.Q, "アイテムの回転"));
		SetActionControl("ToolPickUp", new KeyCodeSetting(KeyCode.Alpha1, "つまむ"));
		SetActionControl("ToolViolent", new KeyCodeSetting(KeyCode.Alpha2, "たたく"));
		SetActionControl("ToolAddItem", new KeyCodeSetting(KeyCode.Alpha3, "アイテム設置"));
		SetActionControl("ToolRemoveItem", new KeyCodeSetting(KeyCode.Alpha4, "アイテム撤去"));
		SetActionControl("CameraForward", new KeyCodeSetting(KeyCode.W, "カメラ移動　前"));
		SetActionControl("CameraBack", new KeyCodeSetting(KeyCode.S, "カメラ移動　後ろ"));
		SetActionControl("CameraLeft", new KeyCodeSetting(KeyCode.A, "カメラ移動　左"));
		SetActionControl("CameraRight", new KeyCodeSetting(KeyCode.D, "カメラ移動　右"));
		SetActionControl("ItemSelect", new KeyCodeSetting(KeyCode.F1, "アイテム選択"));
		SetActionControl("GameStatus", new KeyCodeSetting(KeyCode.F2, "情報"));
		SetActionControl("Test", new KeyCodeSetting(KeyCode.Z, "テスト"));
	}

	/// <summary>
	/// 登録された入力キーが押されているかどうか
	/// </summary>
	public static bool GetKey(string action)
	{
		// Unknown actions read as not pressed rather than throwing, and the two methods below do
		// the same.
		if (controlTable.ContainsKey(action))
			return Input.GetKey(controlTable[action].keyCode);
		return false;
	}

	/// <summary>
	/// 登録された入力キーが押された瞬間かどうか
	/// </summary>
	public static bool GetKeyDown(string action)
	{
		if (controlTable.ContainsKey(action))
			return Input.GetKeyDown(controlTable[action].keyCode);
		return false;
	}

	/// <summary>
	/// 登録された入力キーが離された瞬間かどうか
	/// </summary>
	public static bool GetKeyUp(string action)
	{
		if (controlTable.ContainsKey(action))
			return Input.GetKeyUp(controlTable[action].keyCode);
		return false;
	}

	/// <summary>
	/// アクションに対する入力キーを登録
	/// テーブルに存在していない場合はNewに登録する
	/// </summary>
	public static bool SetActionControl(string action, KeyCodeSetting setting)
	{
		// An existing entry is left untouched and false is returned; OverwriteActionControl is the
		// path that replaces an entry.
		if (controlTable.ContainsKey(action))
			return false;
		controlTable.Add(action, setting);
		return true;
	}

	/// <summary>
	/// アクションに対する入力キーを上書き
	/// </summary>
	public static void OverwriteActionControl(string action, KeyCodeSetting setting)
	{
		// The indexer adds the action when it is missing, so unlike SetActionControl this accepts
		// new names too.
		controlTable[action] = setting;
	}

	/// <summary>
	/// アクションに対する入力キーを上書き
	/// </summary>
	public static bool OverwriteActionKeyCode(string action, KeyCode keyCode)
	{
		if (!controlTable.ContainsKey(action))
			return false;
		// Changes the stored object rather than replacing it, so KeyCodeSetting references handed
		// out by GetKeyCodeSetting see the change.
		controlTable[action].keyCode = keyCode;
		return true;
	}

	/// <summary>
	/// アクションに対する入力キーを取得
	/// </summary>
	public static KeyCodeSetting GetKeyCodeSetting(string action)
	{
		if (controlTable.ContainsKey(action))
			return controlTable[action];
		return null;
	}

	/// <summary>
	/// どのキーが押されたか調べる
	/// </summary>
	public static KeyCode DownKeyCheck()
	{
		if (Input.anyKeyDown)
		{
			// Scans every KeyCode value in declaration order and returns the first one that went
			// down this frame, so when several keys go down together the one declared earliest
			// wins; the scan runs only on frames where some key went down.
			var allkey = Enum.GetValues(typeof(KeyCode));
			foreach (KeyCode key in allkey)
			{
				if (Input.GetKeyDown(key))
					return key;
			}
		}
		return KeyCode.None;
	}
}
