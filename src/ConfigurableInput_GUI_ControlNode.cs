/*
 * Shows one action's alias and current key in two UI Text fields, reading both again from
 * ConfigurableInput on each Text_Update call.
 */
using UnityEngine;
using UnityEngine.UI;

public class ConfigurableInput_GUI_ControlNode : MonoBehaviour
{
	public string action;

	public Text text_action;
	public Text text_keyCode;

	public void Text_Update()
	{
		Debug.Log("Text_Update");
		text_action.text = ConfigurableInput.GetKeyCodeSetting(action).aliasName;
		text_keyCode.text = ConfigurableInput.GetKeyCodeSetting(action).keyCode.ToString();
	}
}
