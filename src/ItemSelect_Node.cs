/*
 * Draws one item button in the item-select row. CreateNode creates it and calls SetItemSetting
 * with the item's catalogue index; the node then draws its icon, count and lock overlays through
 * the ItemSelectGUI it was given. A click selects the item on the controller, or deselects it if
 * it is already selected, and then asks the GUI to redraw.
 */
using UnityEngine;
using UnityEngine.UI;

public class ItemSelect_Node : MonoBehaviour
{
    [Header("=== Setting ===")]
    public int number;

    public ItemSelectGUI _gui;

    public Image image_icon;
    public Image image_selecting;

    public GameObject go_LockIcon;
    public GameObject go_LockIconUnlockByScore;
    public GameObject go_GuiHidden;

    public Text text_space;
    public Text text_cost;
    public Text text_itemCount;

    public void SetItemSetting(int settingNumber, _ItemData itemData)
    {
        // number must be set before Update_ItemData runs, because that method checks hidden state
        // by number.
        number = settingNumber;

        Update_ItemData(itemData);

        UpdateItemCount();
    }

    private void Update_ItemData(_ItemData itemData)
    {
        if(_gui.IsItemIconShowHidden(number) == true)
        {
            image_icon.sprite = _gui.sprite_hiddenItem;
        }
        else
        {
            image_icon.sprite = itemData.sprite_icon;
        }

        text_space.text = itemData.itemSpace.ToString();
        // Shows baseCost, while the detail panel shows controller.GetItemCost.
        text_cost.text = "$" + itemData.baseCost.ToString();
    }

    public void UpdateItemCount()
    {
        bool isUnlocked = _gui.controller.GetItemIsUnlocked(number);

        // Unlocked items show their count and hidden ones show nothing; any other item keeps the
        // text on but empty.
        if(isUnlocked == true)
        {
            text_itemCount.enabled = true;

            text_itemCount.text = "x" + _gui.controller.GetItemCount(number).ToString();
        }
        else if (_gui.IsItemIconShowHidden(number) == true)
        {
            text_itemCount.enabled = false;
        }
        else
        {
            text_itemCount.enabled = true;
            text_itemCount.text = "";
        }

        image_selecting.enabled = false;

        if (_gui.controller.GetCurrentSettingNumber() == number)
        {
            image_selecting.enabled = true;
        }

        // The overlays are reset first, then the same lock order as ItemSelectGUI.Update_ItemData
        // applies: star, happiness, score, hidden.
        go_LockIcon.SetActive(false);
        go_LockIconUnlockByScore.SetActive(false);
        go_GuiHidden.SetActive(false);
        text_space.enabled = true;
        text_cost.enabled = true;

        if(_gui.IsItemShowLocked_Star(number) == true)
        {
            go_LockIcon.SetActive(true);
            go_LockIconUnlockByScore.SetActive(false);
            text_space.enabled = false;
            text_cost.enabled = false;
        }
        else if (_gui.IsItemShowLocked_Happy(number) == true)
        {
            go_LockIcon.SetActive(false);
            go_LockIconUnlockByScore.SetActive(true);
            text_space.enabled = false;
            text_cost.enabled = false;
        }
        else if (_gui.IsItemShowLocked_Score(number) == true)
        {
            go_LockIcon.SetActive(false);
            go_LockIconUnlockByScore.SetActive(true);
            text_space.enabled = false;
            text_cost.enabled = false;
        }
        else if (_gui.IsItemIconShowHidden(number) == true)
        {
            go_GuiHidden.SetActive(true);
            text_space.enabled = false;
            text_cost.enabled = false;
        }
    }

    public void Button_OnClick()
    {
        if (number == -1)
        {
            return;
        }

        _ItemData itemData = _gui.itemSetting.list[number];

        // === お金が不足していたら選択出来ないようにする ===
        if (_gui.resource.IsLockingItem(_gui.itemSetting.list[number]))
        {
            // Redraws this node and the detail panel without changing the selection.
            Update_ItemData(itemData);
            _gui.Update_ItemData(number);
            return;
        }

        // === 取替用のトグル画像を再表示 ===
        if (_gui.controller.GetCurrentSettingNumber() == number)
        {
            // Clicking the already-selected item deselects it by switching to Tool.NONE.
            _gui.controller.SetSelectTool(FreeModeController.Tool.NONE);
        }
        else
        {
            _gui.controller.SetSelectItem(number);
        }

        // The current-item panel is drawn before the tool, so tool modes can then replace its
        // icon.
        _gui.Update_CurrentItem(_gui.controller.currentItemSettingNumber);

        _gui.Update_CurrentTool(_gui.controller.currentTool);

        _gui.Update_Tooltip();

        // === IDとアイコンとカーソルを更新 ===
        _gui.Update_CurrentTabItemCount();

        // === 選択したアイテムの情報を更新 ===
        _gui.Update_ItemData(number);
    }

    /// <summary>
    /// Here number is the parameter, an index into _gui.list_node, and it hides the field of the
    /// same name; node.number is the catalogue index.
    /// </summary>
    public void ShowItemDataShort(int number)
    {
        if (number == -1)
        {
            return;
        }

        ItemSelect_Node node = _gui.list_node[number];

        // Hidden items keep their name hidden here too.
        _gui.text_tooltip.enabled = true;
        _gui.text_tooltip.text = _gui.IsItemIconShowHidden(node.number) ? "？？？？？" : _gui.itemSetting.list[node.number].itemGUIName;
    }

    public void ShowItemDataLong(int number)
    {
        if (number == -1)
        {
            return;
        }

        // Shows the full details of the node at that list position in the GUI's detail panel.
        ItemSelect_Node node = _gui.list_node[number];

        _gui.Update_ItemData(node.number);
    }
}
