/*
 * Runs the free-mode HUD. At Start it sorts the item catalogue in itemSetting into one list per
 * tab, then builds a row of ItemSelect_Node buttons for the chosen tab and shows the viewed item's
 * details, lock state and buy options. The five menu screens shut each other out: every Show_
 * method first calls Hide_AllScreen, whose Hide_ methods bring back the tool panel, current-item
 * panel and mobile submit button, and the Show_ method then hides what it covers. Buying,
 * unlocking and node clicks change state through controller and resource, then call the Update_
 * methods to redraw. FixedUpdate counts down the player notice and rewrites the score and clock
 * texts only when their values change.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ItemSelectGUI : MonoBehaviour
{
    /* ==============================
     * === Setting ==================
     * ==============================*/
    [Header("=== Setting ===")]
    public FreeModeController controller;
    public FreeModePlayerResource resource;

    /// <summary>
    /// Every settingNumber in this class is an index into itemSetting.list. Entries in that array
    /// may be null, so Start skips them when it groups items by tab.
    /// </summary>
    public _ItemSetting itemSetting;
    public MaingameDayCycle dayCycle;

    public GameObject prefab_itemNode;

    /// <summary>
    /// While a menu is open, this panel is hidden on mobile only. The Hide_ methods of every screen
    /// except the exit screen turn it back on.
    /// </summary>
    public GameObject go_currentItemPanel;

    public GameObject go_itemPanel;
    public GameObject go_itemIconPanel;

    public GameObject go_gameStatusPanel;
    public GameObject go_ExitGamePanel;
    public GameObject go_HelpPanel;
    public GameObject go_ConfigPanel;

    public GameObject go_toolPanel;

    public GameObject go_itemRotatePanel;

    /// <summary>
    /// This button can only become active on mobile, because SetActive_MobileSubmitButton ignores a
    /// request to show it on other platforms.
    /// </summary>
    public GameObject go_mobileSubmitButton;

    public GameObject go_gridButton;
    public GameObject go_gridEnabledButton;

    public Text text_tooltip;

    public Sprite sprite_toolPickUp;
    public Sprite sprite_toolViolence;
    public Sprite sprite_toolRemove;

    /* ==============================
     * === State ====================
     * ==============================*/
    [Header("=== State ===")]
    public bool isShowSelectItem = false;
    public bool isShowGameStatus = false;
    public bool isShowExitGame = false;
    public bool isShowHelp = false;
    public bool isShowConfig = false;

    /// <summary>
    /// This is not one of the menu flags: isShowMenu ignores it, and Hide_AllScreen leaves the
    /// notice as it is.
    /// </summary>
    public bool isShowPlayerNotice = false;

    /// <summary>
    /// The tab whose nodes are in list_node. CreateNode sets it, and Unlock_CurrentItem rebuilds
    /// this same tab.
    /// </summary>
    public Tab currenTab;

    /* ==============================
     * === Resource =================
     * ==============================*/
    [Header("=== Resource ===")]
    public Text text_money;
    public Text text_star;

    /* ==============================
     * === Time =====================
     * ==============================*/
    [Header("=== Time ===")]
    public Text text_time;
    /// <summary>
    /// Last day and hour written to text_time. Starting at -1 makes the first Update_TimeText call
    /// write the text.
    /// </summary>
    private int time_prevDay = -1;
    private int time_prevHour = -1;

    /* ==============================
     * === Current Item =============
     * ==============================*/
    [Header("=== Current Item ===")]
    public Image image_currentItemIcon;
    public Text text_currentItemCount;

    public Image image_toolPickUp;
    public Image image_toolViolence;
    public Image image_toolAdd;
    public Image image_toolRemove;

    /* ==============================
     * === Item Select ==============
     * ==============================*/
    [Header("=== Item Select ===")]
    public Sprite sprite_hiddenItem;
    public Image image_itemIconLarge;
    public Text text_itemCountLarge;
    public Text text_itemName;
    public Text text_itemInfo1;
    public Text text_itemInfo2;
    public Text text_itemCostX1;
    public Text text_itemCostX5;

    public Text text_unlockStarCost;
    public Text text_unlockByScore;

    public GameObject go_Buy1_Button;
    public GameObject go_Buy5_Button;
    public GameObject go_ItemLockedPanel;
    public GameObject go_ItemLockedByScorePanel;

    /// <summary>
    /// Each value indexes list_itemDataTab and is compared with _ItemData.itemTab cast to int, so
    /// this order must match the order in which Start adds the lists. _MAX is the count of tabs, 7.
    /// </summary>
    public enum Tab
    {
        NONE = 0,

        ITEM,
        FOOD,
        FLOOR,
        PROP,
        WORK,
        WALL,

        _MAX
    }

    /// <summary>
    /// Holds seven lists, one per Tab value from NONE to WALL, filled and sorted in Start.
    /// CreateNode reads list_itemDataTab[(int)tab].
    /// </summary>
    public List<List<_ItemData>> list_itemDataTab;

    public List<_ItemData> list_NoneSorted;

    public List<_ItemData> list_ItemSorted;
    public List<_ItemData> list_FoodSorted;
    public List<_ItemData> list_FloorSorted;
    public List<_ItemData> list_PropSorted;
    public List<_ItemData> list_WorkSorted;
    public List<_ItemData> list_WallSorted;

    /// <summary>
    /// Holds the nodes built for currenTab, in sorted order and without isNotInItemMenu entries. A
    /// node's position here can therefore differ from its position in list_itemDataTab and from its
    /// setting number.
    /// </summary>
    public List<ItemSelect_Node> list_node;

    /// <summary>
    /// Setting number of the item shown in the detail panel, written by Update_ItemData. It is
    /// separate from controller.currentItemSettingNumber, so Buy_CurrentItem and Unlock_CurrentItem
    /// act on the viewed item, which need not be the controller's selection.
    /// </summary>
    public int currentItemSettingNumber = -1;

    /* ==============================
     * === Game Status ==============
     * ==============================*/
    [Header("=== Game Status ===")]
    public Text text_shishiCount;
    public Text text_score;
    public Text text_happy;
    public Image image_happyGauge;
    public Text text_work;
    public Image image_workGauge;
    public Text text_hintWork;

    /// <summary>
    /// Last shishi score seen by FixedUpdate. Because it starts at 0, a starting score of 0
    /// triggers no refresh until the score changes.
    /// </summary>
    private ulong prev_shishiScore = 0;

    /* ==============================
     * === Player Notice  ===========
     * ==============================*/
    [Header("=== Player Notice ===")]
    public GameObject go_PlayerNoticePanel;
    public Text text_playerNotice;
    /// <summary>
    /// Fixed steps left before the notice hides. ShowPlayerNotice sets it to 350.
    /// </summary>
    private int playerNoticeCount = 0;

    /* ==============================
     * === Config ===================
     * ==============================*/
    [Header("=== Config ===")]
    public Sprite sprite_config_bgmOn;
    public Sprite sprite_config_bgmOff;
    public Sprite sprite_config_shadowOn;
    public Sprite sprite_config_shadowOff;
    public Sprite sprite_config_cameraMode_1;
    public Sprite sprite_config_cameraMode_2;
    public Sprite sprite_config_cameraMode_3;
    public Sprite sprite_config_grid_1;
    public Sprite sprite_config_grid_2;
    public Sprite sprite_config_grid_3;
    public Sprite sprite_config_grid_On;
    public Sprite sprite_config_grid_Off;
    public Image image_config_bgm;
    public Image image_config_shadow;
    public Image image_config_cameraMode;
    public Image image_config_grid;
    public Image image_config_gridEnabled;
    public Toggle toggle_useEasyPlaceGrid;
    public Toggle toggle_showGrid;
    public Toggle toggle_showTooltip;
    public Toggle toggle_castShadow;
    public Slider slider_volume_master;
    public Slider slider_volume_bgm;
    public Slider slider_volume_se;
    public Slider slider_volume_voice;
    public Slider slider_cameraMoveSpeed;
    public Slider slider_cameraRotationSpeed;
    public Toggle toggle_cameraInverse_vertical;
    public Toggle toggle_cameraInverse_horizon;

    /// <summary>
    /// Update_Tooltip indexes this array by Tool value minus one, so the strings must stay in the
    /// order of the Tool values that follow NONE.
    /// </summary>
    private string[] tooltip_str = new string[]
    {
        "志士をフリックすると移動できます",
        "志士をタップでつつきます",
        "アイテムを置きたい場所をタップして設置ボタンをタップすると設置できます",
        "アイテムをタップすると撤去できます",
    };

    /// <summary>
    /// Shown instead of the ADD_ITEM tooltip while the selected item's count is zero or less.
    /// </summary>
    private string tooltip_itemCountIsZero = "アイテムの個数が０です　アイテムを購入しましょう";

    private void Start()
    {
        //============================
        // === アイテムをカテゴリでフィルタリングします

        list_itemDataTab = new List<List<_ItemData>>();

        list_NoneSorted = new List<_ItemData>();

        list_ItemSorted = new List<_ItemData>();
        list_FoodSorted = new List<_ItemData>();
        list_FloorSorted = new List<_ItemData>();
        list_PropSorted = new List<_ItemData>();
        list_WorkSorted = new List<_ItemData>();
        list_WallSorted = new List<_ItemData>();

        list_itemDataTab.Add(list_NoneSorted);

        list_itemDataTab.Add(list_ItemSorted);
        list_itemDataTab.Add(list_FoodSorted);
        list_itemDataTab.Add(list_FloorSorted);
        list_itemDataTab.Add(list_PropSorted);
        list_itemDataTab.Add(list_WorkSorted);
        list_itemDataTab.Add(list_WallSorted);

        // The outer loop runs over tab values 0 to 6 and the inner loop scans the whole catalogue,
        // so each non-null entry lands in the single list that matches its itemTab. An itemTab
        // value of 7 or more is placed in no list.
        for (int i_ = 0; i_ < (int)Tab._MAX; i_++)
        {
            // -- タブ単位で繰り返します
            for(int i = 0; i < itemSetting.list.Length; i++)
            {
                // -- アイテムセッティングの要素数は固定にしていないため
                // -- nullの可能性があるのでnull以外かつタブ番号が一致した場合、処理に進みます
                if (itemSetting.list[i] != null && (int)itemSetting.list[i].itemTab == i_)
                {
                    list_itemDataTab[i_].Add(itemSetting.list[i]);
                }
            }
            // Sorts ascending by sortingLayer, so layers 3, 1, 2 come out as 1, 2, 3. List.Sort is
            // not stable, so entries with equal sortingLayer may come out in any order.
            list_itemDataTab[i_].Sort((a, b) => a.sortingLayer - b.sortingLayer);
        }

        go_ItemLockedPanel.SetActive(false);
        go_ItemLockedByScorePanel.SetActive(false);

        // Clearing first drops whatever references the serialized list held, so CreateNode's
        // destroy loop has nothing to remove on this first build.
        list_node.Clear();
        CreateNode(Tab.ITEM);

        // Besides closing the menus, this sets the tool panel, current-item panel, submit button
        // and rotate panel to their no-menu state.
        Hide_AllScreen();

        HidePlayerNotice();

        // Copies the controller's config into the widgets and icons before the player can open the
        // config screen.
        Update_ConfigPanel();
    }

    private void FixedUpdate()
    {
        // The countdown runs in fixed steps. After ShowPlayerNotice sets 350, the notice hides on
        // the 351st step, about 7 seconds at a 0.02 s fixed timestep.
        if(isShowPlayerNotice == true)
        {
            if(playerNoticeCount <= 0)
            {
                HidePlayerNotice();
            }
            else
            {
                playerNoticeCount--;
            }
        }

        // The score text is rebuilt only when the score changes. prev_shishiScore is updated even
        // while the status screen is closed; Show_GameStatusScreen then rewrites the score itself
        // when the screen opens.
        if(prev_shishiScore != FreeModeManager.Get().shishiScore)
        {
            prev_shishiScore = FreeModeManager.Get().shishiScore;
            Update_GameStatusWindw_ShishiScore();
        }

        // Called every fixed step, but the clock text is written only when the hour or day has
        // changed.
        Update_TimeText();
    }

    /// <summary>
    /// True when any of the five menu screens is open. Update_CurrentTool uses this to keep the
    /// submit button and rotate panel off behind a menu.
    /// </summary>
    public bool isShowMenu()
    {
        if(isShowSelectItem == true)
        {
            return true;
        }

        if(isShowGameStatus == true)
        {
            return true;
        }

        if(isShowExitGame == true)
        {
            return true;
        }

        if(isShowHelp == true)
        {
            return true;
        }

        if(isShowConfig == true)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Each Hide_ method also turns the tool panel, current-item panel and mobile submit button
    /// back on, except the exit screen's. The item and status Hide_ methods also re-show the rotate
    /// panel when ADD_ITEM is the tool. Show_ methods call this first and then turn off what they
    /// cover.
    /// </summary>
    public void Hide_AllScreen()
    {
        Hide_ItemSelectScreen();
        Hide_GameStatusScreen();
        Hide_ExitGameScreen();
        Hide_HelpScreen();
        Hide_ConfigScreen();
    }

    /// <summary>
    /// A request to show takes effect only on mobile; on other platforms the button keeps its
    /// current state. A request to hide always applies.
    /// </summary>
    private void SetActive_MobileSubmitButton(bool flag)
    {
        if (flag == true)
        {
            if(FreeModeManager.Get_IsMobile() == true)
            {
                go_mobileSubmitButton.SetActive(true);
            }
        }
        else
        {
            go_mobileSubmitButton.SetActive(false);
        }
    }

    public void Toggle_ItemSelectScreen()
    {
        if (isShowSelectItem == true)
        {
            Hide_ItemSelectScreen();
        }
        else
        {
            Show_ItemSelectScreen();
        }
    }

    public void Show_ItemSelectScreen()
    {
        // Order matters: Hide_AllScreen may turn the rotate panel and submit button on, so they
        // are turned off after it.
        Hide_AllScreen();

        isShowSelectItem = true;
        go_itemPanel.SetActive(true);
        go_toolPanel.SetActive(false);

        if (FreeModeManager.Get_IsMobile() == true)
        {
            go_currentItemPanel.SetActive(false);
        }

        SetActive_MobileSubmitButton(false);

        ShowItemRotatePanel(false);

        // Item counts may have changed while the screen was closed, so every node redraws its
        // count.
        for (int i = 0; i < list_node.Count; i++)
        {
            list_node[i].UpdateItemCount();
        }

        // Opens on the controller's selected item. With no selection (-1), Update_ItemData returns
        // at once and the detail panel keeps its last contents.
        Update_ItemData(controller.currentItemSettingNumber);
    }

    public void Hide_ItemSelectScreen()
    {
        isShowSelectItem = false;
        go_itemPanel.SetActive(false);
        go_toolPanel.SetActive(true);
        go_currentItemPanel.SetActive(true);

        SetActive_MobileSubmitButton(true);

        // Shows the rotate panel again only if ADD_ITEM is still the active tool.
        Update_ItemRotatePanel();
    }

    /* ==============================
     * === Game Status ==============
     * ==============================*/
    public void Toggle_GameStatusScreen()
    {
        if (isShowGameStatus == true)
        {
            Hide_GameStatusScreen();
        }
        else
        {
            Show_GameStatusScreen();
        }
    }

    public void Show_GameStatusScreen()
    {
        Hide_AllScreen();

        isShowGameStatus = true;
        go_gameStatusPanel.SetActive(true);
        go_toolPanel.SetActive(false);

        if (FreeModeManager.Get_IsMobile() == true)
        {
            go_currentItemPanel.SetActive(false);
        }

        ShowItemRotatePanel(false);

        SetActive_MobileSubmitButton(false);

        // A full refresh is needed here because FixedUpdate writes the score only while this
        // screen is open.
        Update_GameStatusWindw();
    }

    public void Hide_GameStatusScreen()
    {
        isShowGameStatus = false;
        go_gameStatusPanel.SetActive(false);
        go_toolPanel.SetActive(true);
        go_currentItemPanel.SetActive(true);

        SetActive_MobileSubmitButton(true);

        Update_ItemRotatePanel();
    }

    public void Toggle_ExitGameScreen()
    {
        if (isShowExitGame == true)
        {
            Hide_ExitGameScreen();
        }
        else
        {
            Show_ExitGameScreen();
        }
    }

    /// <summary>The exit screen's confirm button. Quitting saves the stage through FreeModeManager.OnApplicationQuit.</summary>
    public void Exit_Game()
    {
        // Application.Quit has no effect while running in the Unity editor.
        Application.Quit();
    }

    public void Show_ExitGameScreen()
    {
        // Unlike the other screens, this one leaves the tool panel, current-item panel and submit
        // button as Hide_AllScreen set them.
        Hide_AllScreen();

        isShowExitGame = true;

        go_ExitGamePanel.SetActive(true);
    }

    public void Hide_ExitGameScreen()
    {
        isShowExitGame = false;

        go_ExitGamePanel.SetActive(false);
    }

    public void Toggle_HelpScreen()
    {
        if (isShowHelp == true)
        {
            Hide_HelpScreen();
        }
        else
        {
            Show_HelpScreen();
        }
    }

    public void Show_HelpScreen()
    {
        Hide_AllScreen();

        isShowHelp = true;
        go_HelpPanel.SetActive(true);
        go_toolPanel.SetActive(false);

        if (FreeModeManager.Get_IsMobile() == true)
        {
            go_currentItemPanel.SetActive(false);
        }

        SetActive_MobileSubmitButton(false);
    }

    public void Hide_HelpScreen()
    {
        isShowHelp = false;
        go_HelpPanel.SetActive(false);
        go_toolPanel.SetActive(true);
        go_currentItemPanel.SetActive(true);

        SetActive_MobileSubmitButton(true);
    }

    public void Toggle_ConfigScreen()
    {
        if(isShowConfig == true)
        {
            Hide_ConfigScreen();
        }
        else
        {
            Show_ConfigScreen();
        }
    }

    public void Show_ConfigScreen()
    {
        Hide_AllScreen();

        isShowConfig = true;
        go_ConfigPanel.SetActive(true);
        go_toolPanel.SetActive(false);

        if (FreeModeManager.Get_IsMobile() == true)
        {
            go_currentItemPanel.SetActive(false);
        }

        SetActive_MobileSubmitButton(false);

        Update_ConfigPanel();
    }

    public void Hide_ConfigScreen()
    {
        isShowConfig = false;
        go_ConfigPanel.SetActive(false);
        go_toolPanel.SetActive(true);
        go_currentItemPanel.SetActive(true);

        SetActive_MobileSubmitButton(true);
    }

    public void Show_GridButton(bool flag)
    {
        go_gridButton.SetActive(flag);
    }

    public void Config_ToggleCameraMode()
    {
        controller.Config_ToggleCameraMode();

        // Redraws the config icons so the camera mode icon follows the controller's new mode.
        Update_ConfigPanel();
    }

    /// <summary>
    /// Picks each icon sprite from the controller's config. A camera mode or grid type not listed
    /// here leaves its icon unchanged.
    /// </summary>
    public void Update_ButtonPanel()
    {
        if (controller.config_playMusic == true)
        {
            image_config_bgm.sprite = sprite_config_bgmOn;
        }
        else
        {
            image_config_bgm.sprite = sprite_config_bgmOff;
        }

        if (controller.config_castShadow == true)
        {
            image_config_shadow.sprite = sprite_config_shadowOn;
        }
        else
        {
            image_config_shadow.sprite = sprite_config_shadowOff;
        }

        if (controller.config_cameraMode == FreeModeController.CameraMode.THREE_PERSON)
        {
            image_config_cameraMode.sprite = sprite_config_cameraMode_1;
        }
        else if (controller.config_cameraMode == FreeModeController.CameraMode.ORTHOGRAPHIC)
        {
            image_config_cameraMode.sprite = sprite_config_cameraMode_2;
        }
        else if (controller.config_cameraMode == FreeModeController.CameraMode.FIRST_PERSON)
        {
            image_config_cameraMode.sprite = sprite_config_cameraMode_3;
        }

        if (controller.config_gridType == GridManager.Type.GRID_50)
        {
            image_config_grid.sprite = sprite_config_grid_1;
        }
        else if (controller.config_gridType == GridManager.Type.GRID_100)
        {
            image_config_grid.sprite = sprite_config_grid_2;
        }
        else if (controller.config_gridType == GridManager.Type.GRID_200)
        {
            image_config_grid.sprite = sprite_config_grid_3;
        }

        if (controller.config_showGrid == true)
        {
            image_config_gridEnabled.sprite = sprite_config_grid_On;
        }
        else
        {
            image_config_gridEnabled.sprite = sprite_config_grid_Off;
        }
    }

    /// <summary>
    /// Pushes the controller's config into the widgets, the reverse of Config_OnValueChanged.
    /// Assigning isOn or value raises the widget's onValueChanged event whenever the value actually
    /// changes.
    /// </summary>
    public void Update_ConfigPanel()
    {
        toggle_useEasyPlaceGrid.isOn = controller.config_useEasyPlaceGrid;
        toggle_showGrid.isOn = controller.config_showGrid;
        toggle_castShadow.isOn = controller.config_castShadow;

        slider_volume_master.value = controller.config_volume_master;
        slider_volume_bgm.value = controller.config_volume_bgm;
        slider_volume_se.value = controller.config_volume_se;
        slider_volume_voice.value = controller.config_volume_voice;

        slider_cameraMoveSpeed.value = controller.config_cameraMoveSpeed;
        slider_cameraRotationSpeed.value = controller.config_cameraRotateSpeed;

        toggle_cameraInverse_vertical.isOn = controller.config_cameraRotation_invertVertical;
        toggle_cameraInverse_horizon.isOn = controller.config_cameraRotation_invertHorizon;

        toggle_showTooltip.isOn = controller.config_showTooltip;

        Update_ButtonPanel();
    }

    /// <summary>
    /// The config widgets' change event: copies every widget back into the controller's config and
    /// applies it.
    /// </summary>
    public void Config_OnValueChanged()
    {
        controller.config_useEasyPlaceGrid = toggle_useEasyPlaceGrid.isOn;
        controller.config_showGrid = toggle_showGrid.isOn;
        controller.config_castShadow = toggle_castShadow.isOn;

        controller.config_volume_master = slider_volume_master.value;
        controller.config_volume_bgm = slider_volume_bgm.value;
        controller.config_volume_se = slider_volume_se.value;
        controller.config_volume_voice = slider_volume_voice.value;

        controller.config_cameraMoveSpeed = slider_cameraMoveSpeed.value;
        controller.config_cameraRotateSpeed = slider_cameraRotationSpeed.value;

        controller.config_cameraRotation_invertVertical = toggle_cameraInverse_vertical.isOn;
        controller.config_cameraRotation_invertHorizon = toggle_cameraInverse_horizon.isOn;

        controller.config_showTooltip = toggle_showTooltip.isOn;

        // Config_Apply runs once, after every field is copied. The icons and tooltip are then
        // redrawn, because showGrid, castShadow or showTooltip may have changed.
        controller.Config_Apply();
        Update_ButtonPanel();
        Update_Tooltip();
    }

    /* ==============================
     * === Player Notice  ===========
     * ==============================*/
    public void ShowPlayerNotice(string str)
    {
        // A new notice replaces the text and restarts the 350-step countdown that FixedUpdate
        // runs.
        isShowPlayerNotice = true;
        go_PlayerNoticePanel.SetActive(true);
        playerNoticeCount = 350;
        text_playerNotice.text = str;
    }

    public void HidePlayerNotice()
    {
        isShowPlayerNotice = false;
        go_PlayerNoticePanel.SetActive(false);
    }

    /* ==============================
     * === Tooltip ===================
     * ==============================*/
    public void Update_Tooltip()
    {
        // Hides the tooltip when no tool is selected or tooltips are off in config. The early
        // return also skips the text update.
        if(controller.currentTool == FreeModeController.Tool.NONE || controller.config_showTooltip == false)
        {
            text_tooltip.enabled = false;
            return;
        }
        else
        {
            text_tooltip.enabled = true;
        }

        // This check comes before the per-tool text, so with ADD_ITEM and a count of 0 the player
        // is told to buy the item.
        if(controller.currentTool == FreeModeController.Tool.ADD_ITEM && controller.Get_CurrentItemCount() <= 0)
        {
            text_tooltip.text = tooltip_itemCountIsZero;
            return;
        }

        // The tool value minus one picks the string, so value 1 reads tooltip_str[0]. A tool value
        // above 4 would fall outside the array.
        text_tooltip.text = tooltip_str[(int)(controller.currentTool - 1)];
    }

    public void Update_TimeText()
    {
        int hour = dayCycle.Get_CurrentHour();
        int day = dayCycle.Get_CurrentDay();

        // Both the hour and the day are compared before writing, so a change in either one
        // rewrites the text once.
        bool isUpdate = false;

        if (time_prevHour != hour)
        {
            time_prevHour = hour;
            isUpdate = true;
        }


        if (time_prevDay != day)
        {
            time_prevDay = day;
            isUpdate = true;
        }

        if(isUpdate == true)
        {
            text_time.text = day + " 日目　 " + hour + " 時";
        }
    }

    /// <summary>
    /// Rebuilds list_node for tab. It destroys the current node objects, then creates one prefab
    /// instance, in sorted order, per list_itemDataTab entry not flagged isNotInItemMenu. Destroy
    /// takes effect at the end of the frame, so the old nodes still exist briefly, but they are
    /// already out of list_node.
    /// </summary>
    private void CreateNode(Tab tab)
    {
        currenTab = tab;

        for (int i = 0; i < list_node.Count; i++)
        {
            Destroy(list_node[i].gameObject);
        }

        list_node.Clear();

        int settingNumber = 0;

        int t = (int)tab;
        for (int i = 0; i < list_itemDataTab[t].Count; i++)
        {
            // === アイコンメニューに表示しないアイテムはスキップする
            if (list_itemDataTab[t][i].isNotInItemMenu == true)
            {
                continue;
            }

            GameObject go = Instantiate(prefab_itemNode);
            ItemSelect_Node node = go.GetComponent<ItemSelect_Node>();

            // worldPositionStays false keeps the prefab's local layout under the icon panel.
            go.transform.SetParent(go_itemIconPanel.transform, false);

            // Must be set before SetItemSetting, which reads _gui to check lock and hidden state.
            node._gui = this;

            // The node's number is the catalogue index found from the prefab's name, not the
            // entry's position in the tab list. Every Update_ and IsItem method expects this
            // index.
            settingNumber = FreeModeManager.Get().GetItemSettinNumber(list_itemDataTab[t][i].prefab_gameObject.name);
            node.SetItemSetting(settingNumber, list_itemDataTab[t][i]);

            list_node.Add(node);
        }
    }

    /// <summary>
    /// tabNumber is cast straight to Tab; a value outside 0 to 6 would index past the end of
    /// list_itemDataTab.
    /// </summary>
    public void Select_ItemTab(int tabNumber)
    {
        CreateNode((Tab)tabNumber);
    }

    /// <summary>
    /// All three sound hooks play the same SELECT_ICON sound at volume 0.65.
    /// </summary>
    public void Select_PlayItemTabSound()
    {
        MaingameSound.Get().PlaySE(MaingameSound.SEType.SELECT_ICON, 0.65f);
    }

    public void Select_PlayItemSelectSound()
    {
        MaingameSound.Get().PlaySE(MaingameSound.SEType.SELECT_ICON, 0.65f);
    }

    public void Select_PlayGameMenuSelectSound()
    {
        MaingameSound.Get().PlaySE(MaingameSound.SEType.SELECT_ICON, 0.65f);
    }

    /// <summary>
    /// Acts on the item in the detail panel. UnlockItem_ByUseStar returns true when it unlocked the
    /// item, and only then is the tab rebuilt so the lock icon clears and the item becomes the
    /// controller's selection. On false nothing changes here.
    /// </summary>
    public void Unlock_CurrentItem()
    {
        if(controller.UnlockItem_ByUseStar(currentItemSettingNumber) == true)
        {
            CreateNode(currenTab);

            controller.SetSelectItem(currentItemSettingNumber);
            Update_ItemData(currentItemSettingNumber);
            Update_CurrentItem(currentItemSettingNumber);

            MaingameSound.Get().PlaySE(MaingameSound.SEType.UNLOCK_ITEM, 1f);
        }
    }

    /// <summary>
    /// Buys count of the shown item at its cost each, when money allows and the panel offers it.
    /// </summary>
    public void Buy_CurrentItem(int count)
    {
        int settingNumber = currentItemSettingNumber;

        // These guards match Update_ItemData: locked and hidden items show no buy buttons, so a
        // call for them does nothing.
        if (settingNumber <= -1 || IsItemShowLocked(settingNumber) || IsItemIconShowHidden(settingNumber))
        {
            return;
        }

        // Only a count of exactly 5 checks allowBuy5; any other count only needs cannotBuy to be
        // false.
        if (itemSetting.list[settingNumber].cannotBuy == true || (count == 5 && itemSetting.list[settingNumber].allowBuy5 == false))
        {
            return;
        }

        // The controller's unit cost is multiplied by count. With a cost of 120, buying 5 needs
        // 600 money; with 599 the method returns without any change.
        int cost = controller.GetItemCost(settingNumber) * count;
        if (resource.money < cost)
        {
            return;
        }

        // Money is taken before the items are added.
        resource.AddMoney(-cost);
        controller.AddItemCount(settingNumber, count);

        MaingameSound.Get().PlaySE(MaingameSound.SEType.BUY_ITEM, 1f);

        // Counts appear in the nodes, the detail panel and the current-item panel, and the
        // tooltip's zero-count text may no longer apply, so all of them are redrawn.
        Update_CurrentTabItemCount();
        Update_ItemData(settingNumber);
        // Uses the controller's selection, which may differ from the item just bought.
        Update_CurrentItem(controller.currentItemSettingNumber);
        Update_Tooltip();
    }

    public void Update_CurrentTabItemCount()
    {
        for (int i = 0; i < list_node.Count; i++)
        {
            list_node[i].UpdateItemCount();
        }
    }

    public void Update_Resource()
    {
        text_money.text = resource.money.ToString();
        text_star.text = resource.star.ToString();
    }

    /// <summary>
    /// Fills the detail panel for settingNumber and records it as currentItemSettingNumber; -1
    /// means there is nothing to show. The lock cases are checked in a fixed order: star,
    /// happiness, score, then hidden. An item that is both star-locked and score-locked therefore
    /// shows only the star unlock panel.
    /// </summary>
    public void Update_ItemData(int settingNumber)
    {
        if(settingNumber <= -1)
        {
            return;
        }

        currentItemSettingNumber = settingNumber;

        // The name and icon are masked for hidden items separately from the lock panels below, so
        // a hidden item that is also locked shows its lock panel with the masked icon and name.
        if(IsItemIconShowHidden(settingNumber) == true)
        {
            image_itemIconLarge.sprite = sprite_hiddenItem;
            text_itemName.text = "？？？？？";
        }
        else
        {
            image_itemIconLarge.sprite = itemSetting.list[settingNumber].sprite_icon;
            text_itemName.text = itemSetting.list[settingNumber].itemGUIName;
        }

        if (IsItemShowLocked_Star(currentItemSettingNumber) == true)
        {
            go_ItemLockedPanel.SetActive(true);
            go_ItemLockedByScorePanel.SetActive(false);
            go_Buy1_Button.SetActive(false);
            go_Buy5_Button.SetActive(false);

            text_itemCountLarge.enabled = false;

            text_itemInfo1.enabled = false;
            text_itemInfo2.enabled = false;

            text_unlockStarCost.text = "x " + itemSetting.list[settingNumber].unlockStarCost.ToString() + " でアンロック";
        }
        else if(IsItemShowLocked_Happy(currentItemSettingNumber) == true)
        {
            go_ItemLockedPanel.SetActive(false);
            go_ItemLockedByScorePanel.SetActive(true);
            go_Buy1_Button.SetActive(false);
            go_Buy5_Button.SetActive(false);

            text_itemCountLarge.enabled = false;

            text_itemInfo1.enabled = false;
            text_itemInfo2.enabled = false;

            // The happiness and score locks share go_ItemLockedByScorePanel and its text; only the
            // message differs.
            text_unlockByScore.color = Color.cyan;
            text_unlockByScore.text = "幸せ度 " + itemSetting.list[settingNumber].unlockHappy.ToString() + " 以上でアンロック";
        }
        else if (IsItemShowLocked_Score(currentItemSettingNumber) == true)
        {
            go_ItemLockedPanel.SetActive(false);
            go_ItemLockedByScorePanel.SetActive(true);
            go_Buy1_Button.SetActive(false);
            go_Buy5_Button.SetActive(false);

            text_itemCountLarge.enabled = false;

            text_itemInfo1.enabled = false;
            text_itemInfo2.enabled = false;

            text_unlockByScore.color = Color.cyan;
            // "{0:#,0}" groups thousands, so 12000 shows as 12,000 with the current culture's
            // separator.
            text_unlockByScore.text = "志士スコア " + string.Format("{0:#,0}", itemSetting.list[settingNumber].unlockShishiScore) + " 以上でアンロック";
        }
        else if(IsItemIconShowHidden(settingNumber) == true)
        {
            go_ItemLockedPanel.SetActive(false);
            go_ItemLockedByScorePanel.SetActive(false);
            go_Buy1_Button.SetActive(false);
            go_Buy5_Button.SetActive(false);

            text_itemCountLarge.enabled = false;

            text_itemInfo1.enabled = false;
            text_itemInfo2.enabled = false;
        }
        else
        {
            go_ItemLockedPanel.SetActive(false);
            go_ItemLockedByScorePanel.SetActive(false);

            go_Buy1_Button.SetActive(true);
            go_Buy5_Button.SetActive(true);

            text_itemCountLarge.enabled = true;

            // cannotBuy hides both buy buttons, while allowBuy5 false hides only the x5 button,
            // matching Buy_CurrentItem's guards.
            if (itemSetting.list[settingNumber].cannotBuy == true)
            {
                go_Buy1_Button.SetActive(false);
                go_Buy5_Button.SetActive(false);
            }

            if(itemSetting.list[settingNumber].allowBuy5 == false)
            {
                go_Buy5_Button.SetActive(false);
            }

            text_itemInfo1.enabled = true;
            text_itemInfo2.enabled = true;

            text_itemCountLarge.text = "x" + controller.GetItemCount(settingNumber).ToString();

            text_itemInfo1.text = itemSetting.list[settingNumber].itemInfo1;

            string tasseiText_2 = string.Empty;

            // The suffix is added only for a positive work value: work 3 appends "（お仕事＋3）".
            if(itemSetting.list[settingNumber].work > 0){
                tasseiText_2 = "（お仕事＋" + itemSetting.list[settingNumber].work.ToString() + "）";
            }

            text_itemInfo2.text = itemSetting.list[settingNumber].itemInfo2 + tasseiText_2;

            int cost = controller.GetItemCost(settingNumber);

            text_itemCostX1.text = cost.ToString();
            // The x5 price is the unit cost times 5, the same product Buy_CurrentItem charges, so
            // 120 shows 600.
            text_itemCostX5.text = (cost * 5).ToString();
        }
    }

    /// <summary>
    /// An item is hidden when it is flagged isHiddenItem and not yet unlocked. Once the controller
    /// reports it unlocked, its icon and name show normally.
    /// </summary>
    public bool IsItemIconShowHidden(int settingNumber)
    {
        if(itemSetting.list[settingNumber].isHiddenItem == true && controller.GetItemIsUnlocked(settingNumber) == false)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// True for any of the three lock kinds. Buy_CurrentItem uses this to refuse purchases of
    /// locked items.
    /// </summary>
    public bool IsItemShowLocked(int settingNumber)
    {
        if (IsItemShowLocked_Star(settingNumber))
        {
            return true;
        }

        if (IsItemShowLocked_Happy(settingNumber))
        {
            return true;
        }

        if (IsItemShowLocked_Score(settingNumber))
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Locked while the item has a positive star cost and the controller has not unlocked it. A
    /// star cost of 0 or less never locks.
    /// </summary>
    public bool IsItemShowLocked_Star(int settingNumber)
    {
        bool flag_0 = true;
        bool flag_1 = true;

        if (itemSetting.list[settingNumber].unlockStarCost <= 0)
        {
            flag_0 = false;
        }

        if (controller.GetItemIsUnlocked(settingNumber) == true)
        {
            flag_1 = false;
        }

        if (flag_0 == true && flag_1 == true)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Checked against current happiness on every call, so the item locks again if happiness drops.
    /// With unlockHappy 50, happiness 49 is locked and 50 is not. An unlockHappy of 0 or less never
    /// locks.
    /// </summary>
    public bool IsItemShowLocked_Happy(int settingNumber)
    {
        bool flag_0 = true;
        bool flag_1 = true;

        if (itemSetting.list[settingNumber].unlockHappy <= 0)
        {
            flag_0 = false;
        }

        if (resource.GetCurrentHappy() >= itemSetting.list[settingNumber].unlockHappy)
        {
            flag_1 = false;
        }

        if (flag_0 == true && flag_1 == true)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Follows the same rule as the happiness lock, against FreeModeManager's shishi score;
    /// reaching the score is not recorded as an unlock here.
    /// </summary>
    public bool IsItemShowLocked_Score(int settingNumber)
    {
        bool flag_0 = true;
        bool flag_1 = true;

        if (itemSetting.list[settingNumber].unlockShishiScore <= 0)
        {
            flag_0 = false;
        }

        if (FreeModeManager.Get().shishiScore >= itemSetting.list[settingNumber].unlockShishiScore)
        {
            flag_1 = false;
        }

        if (flag_0 == true && flag_1 == true)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Shows the given item's icon and count. Update_CurrentTool later replaces the icon for
    /// pick-up, violent and remove modes and disables this count for every tool except NONE.
    /// </summary>
    public void Update_CurrentItem(int settingNumber)
    {
        if (settingNumber <= -1)
        {
            return;
        }

        image_currentItemIcon.sprite = itemSetting.list[settingNumber].sprite_icon;

        text_currentItemCount.enabled = true;
        text_currentItemCount.text = "x" + controller.GetItemCount(settingNumber).ToString();
    }

    public void ShowItemRotatePanel(bool flag)
    {
        go_itemRotatePanel.SetActive(flag);
    }

    /// <summary>
    /// The rotate panel is shown only for the ADD_ITEM tool.
    /// </summary>
    public void Update_ItemRotatePanel()
    {
        if(controller.currentTool == FreeModeController.Tool.ADD_ITEM)
        {
            ShowItemRotatePanel(true);
        }
        else
        {
            ShowItemRotatePanel(false);
        }
    }

    /// <summary>
    /// Resets all four tool buttons to white, hides the rotate panel, then highlights the active
    /// tool green. NONE returns before the icon and count text are touched. ADD_ITEM keeps the item
    /// icon and shows the submit button and rotate panel only when no menu is open, since a menu's
    /// Hide_ method restores them on close.
    /// </summary>
    public void Update_CurrentTool(FreeModeController.Tool tool)
    {
        ShowItemRotatePanel(false);

        image_toolPickUp.color = Color.white;
        image_toolViolence.color = Color.white;
        image_toolAdd.color = Color.white;
        image_toolRemove.color = Color.white;

        if (tool == FreeModeController.Tool.NONE)
        {
            return;
        }
        else if (tool == FreeModeController.Tool.PICKUP)
        {
            SetActive_MobileSubmitButton(false);

            image_toolPickUp.color = Color.green;

            image_currentItemIcon.sprite = sprite_toolPickUp;
        }
        else if(tool == FreeModeController.Tool.VIOLENT)
        {
            SetActive_MobileSubmitButton(false);

            image_toolViolence.color = Color.green;

            image_currentItemIcon.sprite = sprite_toolViolence;
        }
        else if (tool == FreeModeController.Tool.ADD_ITEM)
        {
            image_toolAdd.color = Color.green;

            if(isShowMenu() == false)
            {
                SetActive_MobileSubmitButton(true);
                ShowItemRotatePanel(true);
            }
        }
        else if (tool == FreeModeController.Tool.REMOVE_ITEM)
        {
            SetActive_MobileSubmitButton(false);

            image_toolRemove.color = Color.green;

            image_currentItemIcon.sprite = sprite_toolRemove;
        }

        // Reached by every tool except NONE, ADD_ITEM included.
        text_currentItemCount.enabled = false;
    }

    /// <summary>
    /// Writes only while the status screen is open. A score of 1234567 with an add value of 250
    /// shows "1,234,567(+250)".
    /// </summary>
    public void Update_GameStatusWindw_ShishiScore()
    {
        if(isShowGameStatus == true)
        {
            text_score.text = string.Format("{0:#,0}", FreeModeManager.Get().shishiScore) + "(+" + string.Format("{0:#,0}", FreeModeManager.Get().Get_CurrentShishiScoreAddValue()) + ")";
        }
    }

    public void Update_GameStatusWindw()
    {
        text_shishiCount.text = FreeModeManager.Get().Get_ShishiCountAlive(0).ToString();

        Update_GameStatusWindw_ShishiScore();

        int currentHappy = resource.GetCurrentHappy();
        int maxHappy = resource.GetMaxHappy();

        text_happy.text = "幸せ度　（" + currentHappy + "/" + maxHappy + "）";
        // InverseLerp clamps to 0..1: happiness 30 of 120 fills 0.25, and a maximum of 0 gives 0.
        image_happyGauge.fillAmount = Mathf.InverseLerp(0, maxHappy, currentHappy);

        int currentIncome = resource.GetCurrentMoenyIncome();
        int maxMoney = resource.GetMaxMoenyIncome();
        float gauge = Mathf.InverseLerp(0, maxMoney, currentIncome);

        text_work.text = "お仕事　（収入：" + currentIncome + "）";
        image_workGauge.fillAmount = gauge;

        // Income at or above the maximum means work is the limit, so the hint asks for more work;
        // otherwise it asks for more shishi.
        if(currentIncome >= maxMoney)
        {
            text_hintWork.text = "★もっと収入を増やすためにお仕事を増やしましょう。";
        }
        else
        {
            text_hintWork.text = "★お仕事が余っているようです。収入を増やすために志士の数を増やしましょう。";
        }
    }
}
