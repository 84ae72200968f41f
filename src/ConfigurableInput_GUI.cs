/*
 * Lets the player rebind the actions listed in controlNode. The arrow keys move the selection,
 * Return arms isWaitNewMapKey for the selected node's action, and the next key pressed becomes
 * that action's key. While waiting, navigation is ignored and Escape cancels without rebinding, so
 * Escape itself cannot be bound here. Labels are redrawn at start and after each rebind.
 */
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class ConfigurableInput_GUI : MonoBehaviour
{
	[Header("===  ===")]
	public string newMapAction = "Test";

	[Header("=== Setting Node ===")]
	public ConfigurableInput_GUI_ControlNode[] controlNode;

	public bool isWaitNewMapKey = false;

	int selectNode = 0;
	KeyCode downKeyCheck;

	void Start()
	{
		Update_NodeTextAll();
	}

	void Update()
	{
		if (isWaitNewMapKey)
		{
			// Polled every frame while waiting; None means no key went down yet, so waiting
			// continues.
			downKeyCheck = ConfigurableInput.DownKeyCheck();
			if (downKeyCheck == KeyCode.Escape)
			{
				isWaitNewMapKey = false;
			}
			else if (downKeyCheck != KeyCode.None)
			{
				ConfigurableInput.OverwriteActionKeyCode(newMapAction, downKeyCheck);
				isWaitNewMapKey = false;
				Update_NodeTextAll();
			}
		}
		else
		{
			if (Input.GetKeyDown(KeyCode.DownArrow)) { Select_Next(); }
			if (Input.GetKeyDown(KeyCode.UpArrow)) { Select_Prev(); }
			// Return starts waiting for a key for the selected node's action.
			if (Input.GetKeyDown(KeyCode.Return))
			{
				newMapAction = controlNode[selectNode].action;
				isWaitNewMapKey = true;
			}
		}
	}

	void Update_NodeTextAll()
	{
		for (int i = 0; i < ConfigurableInput.controlTable.Count; i++)
		{
			controlNode[i].Text_Update();
		}
	}

	void Select_Next()
	{
		selectNode++;
		// Selection wraps in both directions, e.g. with 4 nodes Next moves 3 to 0 and Prev moves 0
		// to 3.
		if (selectNode >= controlNode.Length)
			selectNode = 0;
	}

	void Select_Prev()
	{
		selectNode--;
		if (selectNode <= -1)
			selectNode = controlNode.Length - 1;
	}
}
