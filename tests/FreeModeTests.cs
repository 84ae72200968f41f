/*
 * Drives the free-mode scene through the StandIn Play harness with scripted input: key presses,
 * mouse moves, holds and releases, GUI clicks and widget sets. After that input, each test checks
 * GUI texts, the controller's money and item counts, the manager's placed-item list and the host's
 * sound log. The static helpers look up the live ItemSelectGUI and FreeModeController from Play on
 * every use, so they always act on the scene that the test loaded last with Play.Load. Several
 * tests end with Play.NoErrors, so an error logged anywhere during the run also fails them.
 */
using System.Linq;
using StandIn;
using UnityEngine;
using UnityEngine.AI;
using Xunit;

/// <summary>The free-mode player: menus, buying, tools, status, config and notices.</summary>
public class FreeModeTests
{
    /// <summary>
    /// The GUI is looked up on every access and never cached, so a test never sees an object from a
    /// scene loaded by an earlier test.
    /// </summary>
    static ItemSelectGUI Gui => Play.Find<ItemSelectGUI>();
    static FreeModeController Controller => Play.Find<FreeModeController>();
    /// <summary>
    /// The result is used as the index into itemSetting.list and as the key for the controller's
    /// count and unlock methods.
    /// </summary>
    static int Number(string prefab) => FreeModeManager.Get().GetItemSettinNumber(prefab);

    /// <summary>Opens the item's tab if needed and clicks its node.</summary>
    static void ClickItem(string prefab)
    {
        var gui = Gui;
        int number = Number(prefab);
        // The menu shows the nodes of one tab at a time, so the item's own tab is selected first
        // and one frame is let pass before the node list is searched.
        int tab = (int)gui.itemSetting.list[number].itemTab;
        if ((int)gui.currenTab != tab) Play.Run("click ItemSelectGUI.Select_ItemTab " + tab, "frames 1");
        // The node is addressed by its position in list_node, found by matching its number; an
        // item that is not listed would give -1.
        Play.Run("click ItemSelect_Node#" + gui.list_node.FindIndex(n => n.number == number) + ".Button_OnClick");
    }

    static void Buy(string prefab, int count)
    {
        // F1 toggles the item menu, as ItemMenu_ListsTabsInOrderAndShowsEachLock shows, so this
        // press opens it and the last press closes it again.
        Play.Run("press F1");
        ClickItem(prefab);
        Play.Run("click ItemSelectGUI.Buy_CurrentItem " + count, "press F1");
    }

    static string ScreenOf(Vector3 world)
    {
        // InvariantCulture keeps a dot as the decimal separator on any machine locale, so the
        // command text has the same form everywhere.
        Vector3 s = Camera.main.WorldToScreenPoint(world);
        return "mouse " + s.x.ToString(System.Globalization.CultureInfo.InvariantCulture) + " " + s.y.ToString(System.Globalization.CultureInfo.InvariantCulture);
    }

    [Fact]
    public void ItemMenu_ListsTabsInOrderAndShowsEachLock()
    {
        Play.Load("NewFreeMode");
        var gui = Gui;
        Play.Run("press F1");
        Assert.True(gui.isShowSelectItem && gui.go_itemPanel.activeSelf);

        // Clicking Food_Dagashi also switches to its tab, whose nodes must appear in number order
        // 2, 3, 4.
        ClickItem("Food_Dagashi");
        Assert.Equal(new[] { 2, 3, 4 }, gui.list_node.Select(n => n.number));
        Assert.True(gui.go_Buy1_Button.activeSelf && gui.go_Buy5_Button.activeSelf);
        Assert.Equal("20", gui.text_itemCostX1.text);
        Play.Run("click ItemSelect_Node.ShowItemDataShort 1", "click ItemSelect_Node.ShowItemDataLong 2", "click ItemSelect_Node.ShowItemDataLong -1");
        Assert.Equal("Food_Kinoko", gui.text_tooltip.text);
        Assert.Equal("Food_Onigiri", gui.text_itemName.text);

        // A star-locked item shows the lock panel in place of the buy buttons.
        ClickItem("Egg_Saigou");
        Assert.True(gui.go_ItemLockedPanel.activeSelf);
        Assert.False(gui.go_Buy1_Button.activeSelf);
        Assert.Equal("x 1 でアンロック", gui.text_unlockStarCost.text);

        ClickItem("Work_Merukari");
        Assert.True(gui.go_ItemLockedByScorePanel.activeSelf);
        Assert.Equal("幸せ度 30 以上でアンロック", gui.text_unlockByScore.text);

        ClickItem("Accessory_KinokoGreen");
        Assert.Equal("志士スコア 100,000 以上でアンロック", gui.text_unlockByScore.text);

        // The secret item shows a masked name and neither the buy buttons nor any lock panel.
        ClickItem("Prop_Secret");
        Assert.Equal("？？？？？", gui.text_itemName.text);
        Assert.False(gui.go_Buy1_Button.activeSelf || gui.go_ItemLockedPanel.activeSelf || gui.go_ItemLockedByScorePanel.activeSelf);
        // A found item past the list's empty slot is listed too.
        Assert.Contains(133, gui.list_node.Select(n => n.number));
        var secret = gui.list_node.Single(n => n.number == Number("Prop_Secret"));
        Assert.True(secret.go_GuiHidden.activeSelf);

        // Once one secret item is owned, the menu is closed and opened again (it is still open, so
        // the first F1 closes it), after which the node no longer shows its hidden cover.
        Controller.AddItemCount(Number("Prop_Secret"), 1);
        Play.Run("press F1", "press F1");
        Assert.False(secret.go_GuiHidden.activeSelf);
        Play.Run("press F1");
        Assert.False(gui.isShowSelectItem || gui.go_itemPanel.activeSelf);
        Play.NoErrors();
    }

    [Fact]
    public void Buying_TakesMoneyOrIsRefused()
    {
        Play.Load("NewFreeMode");
        var controller = Controller;
        // Money starts at 1000, since the loot test reaches 1050 after adding 50, so six eggs
        // leaving 400 means each costs 100.
        Buy("Egg_Sakamoto", 1);
        Buy("Egg_Sakamoto", 5);
        Assert.Equal(400, controller.resource.money);
        Assert.Equal(6, controller.GetItemCount(Number("Egg_Sakamoto")));
        Assert.Equal("400", Gui.text_money.text);
        Assert.Equal(2, Host.SoundLog.Count(s => s.EndsWith("seClip_BuyItem")));

        // All four purchases must be refused with 400 left: five Food_Kinoko would cost 750 at the
        // 150 each shown by the final purchase, and Egg_Saigou is still star-locked.
        Buy("Work_Vending", 5);
        Buy("Food_Kinoko", 5);
        Buy("Prop_Tombstone", 1);
        Buy("Egg_Saigou", 1);
        Assert.Equal(400, controller.resource.money);
        Buy("Food_Kinoko", 1);
        Assert.Equal(250, controller.resource.money);
    }

    [Fact]
    public void StarLockedItem_UnlocksWithStars()
    {
        Play.Load("NewFreeMode");
        var controller = Controller;
        int saigou = Number("Egg_Saigou");
        Play.Run("press F1");
        ClickItem("Egg_Saigou");
        // With no stars the unlock click does nothing; once one star is added, the same click
        // unlocks the item and spends the star, leaving 0.
        Play.Run("click ItemSelectGUI.Unlock_CurrentItem");
        Assert.False(controller.GetItemIsUnlocked(saigou));

        controller.resource.AddStar(1);
        Play.Run("click ItemSelectGUI.Unlock_CurrentItem");
        Assert.True(controller.GetItemIsUnlocked(saigou));
        Assert.Equal(0, controller.resource.star);
        Assert.True(Gui.go_Buy1_Button.activeSelf);
        Assert.True(Play.Played("seClip_UnlockItem"));
    }

    [Fact]
    public void PickUpTool_CarriesACharacterToTheCursor()
    {
        Play.Load("NewFreeMode");
        var character = FreeModeManager.Get().GenerateCharacter(Vector3.zero, Quaternion.identity, 0).riumCharacter;
        // The point 640 360 is the center of the stub's fixed 1280 by 720 screen; holding Mouse0
        // there for two frames with tool Alpha1 must pick the character up.
        Play.Run("press Alpha1", "mouse 640 360", "hold Mouse0", "frames 2");
        Assert.True(character.isPickUp);
        // After dragging to 400 300 and releasing, the character must rest exactly on the cursor,
        // which lies at x below -3 there.
        Play.Run("mouse 400 300", "frames 3", "release Mouse0", "frames 2");
        Assert.False(character.isPickUp);
        Assert.True(Vector3.Distance(Controller.cursor.position, character.transform.position) < 0.01f);
        Assert.True(character.transform.position.x < -3);
        Play.NoErrors();
    }

    [Fact]
    public void PokeTool_KnocksACharacterAway()
    {
        Play.Load("NewFreeMode");
        var character = FreeModeManager.Get().GenerateCharacter(new Vector3(2, 0, 2), Quaternion.identity, 0).riumCharacter;
        int food = character.GetStatus().food;
        // ScreenOf aims the poke at the same world point where the character was generated.
        Play.Run("press Alpha2", ScreenOf(new Vector3(2, 0, 2)), "press Mouse0");
        Assert.True(character.isRigidbodyMode);
        // One poke must take exactly 51 food, put the character into rigidbody mode and push it
        // toward larger z.
        Assert.Equal(food - 50 - 1, character.GetStatus().food);
        Assert.True(character.transform.position.z > 2);

        // At the stub's fixed 0.02 s per frame, 400 frames are 8 s, by which time the character
        // must have left rigidbody mode.
        Play.Run("frames 400");
        Assert.False(character.isRigidbodyMode);
        Play.NoErrors();
    }

    [Fact]
    public void AddTool_PlacesTurnsAndRefuses()
    {
        Play.Load("NewFreeMode");
        var controller = Controller;
        Buy("Food_Dagashi", 2);
        int food = Number("Food_Dagashi");
        // Buying an item leaves the controller on the add-item tool.
        Assert.Equal(FreeModeController.Tool.ADD_ITEM, controller.currentTool);

        Play.Run("mouse 640 360", "frames 1", "press E");
        // The placement preview is identified as the food object on layer 2, the layer Unity
        // reserves for objects ignored by raycasts; pressing E must turn it to 45 degrees.
        var preview = Host.Objects().Single(o => o.layer == 2 && o.GetComponent<RiumFood>() != null);
        Assert.Equal(45f, preview.transform.rotation.eulerAngles.y, 2);

        // A click made while the pointer is over the GUI, and another made while the F2 status
        // window is open, must both place nothing.
        Play.Run("overgui 1", "press Mouse0", "overgui 0", "press F2", "press Mouse0", "press F2");
        Assert.Empty(FreeModeManager.Get().player1_placeItemList);
        // After those refused clicks, two more presses must leave exactly one placed item and one
        // of the two bought still in stock.
        Play.Run("press Mouse0", "press Mouse0");
        Assert.Single(FreeModeManager.Get().player1_placeItemList);
        Assert.Equal(1, controller.GetItemCount(food));

        // A click at another screen point places the second item, which empties the stock and
        // plays the place sound for the second time.
        Play.Run("mouse 800 360", "frames 1", "press Mouse0", "mouse 900 360", "frames 1", "press Mouse0");
        Assert.Equal(2, FreeModeManager.Get().player1_placeItemList.Count);
        Assert.Equal(0, controller.GetItemCount(food));
        Assert.Equal(2, Host.SoundLog.Count(s => s.EndsWith("seClip_PlaceItem")));

        // Switching to tool Alpha1 must remove the placement preview.
        Play.Run("press Alpha1", "frames 1");
        Assert.DoesNotContain(Host.Objects(), o => o.layer == 2 && o.GetComponent<RiumFood>() != null);
        Play.NoErrors();
    }

    [Fact]
    public void RemoveTool_AndShift_GiveTheItemBack()
    {
        Play.Load("NewFreeMode");
        var controller = Controller;
        Buy("Food_Dagashi", 2);
        Play.Run("mouse 640 360", "frames 1", "press Mouse0", "mouse 900 360", "frames 1", "press Mouse0");
        Assert.Equal(2, FreeModeManager.Get().player1_placeItemList.Count);

        // The remove tool, clicked a few pixels off the first item's spot, must put that item back
        // into stock and play its sound.
        Play.Run("press Alpha4", "mouse 640 365", "press Mouse0");
        Assert.Single(FreeModeManager.Get().player1_placeItemList);
        Assert.Equal(1, controller.GetItemCount(Number("Food_Dagashi")));
        Assert.True(Play.Played("seClip_RemoveItem"));

        // With LeftShift held, a click of tool Alpha1 on the other item must also return it,
        // leaving nothing placed and both items in stock.
        Play.Run("press Alpha1", "hold LeftShift", "mouse 900 365", "press Mouse0", "release LeftShift", "frames 1");
        Assert.Empty(FreeModeManager.Get().player1_placeItemList);
        Assert.Equal(2, controller.GetItemCount(Number("Food_Dagashi")));
        Play.NoErrors();
    }

    [Fact]
    public void StatusWindow_ShowsCharactersHappinessIncomeAndHint()
    {
        Play.Load("NewFreeMode");
        var manager = FreeModeManager.Get();
        // One placed Work_Vending and two characters produce the counts, happiness and income
        // checked below.
        manager.AddPlaceItem(manager.GenerateItem(new Vector3(5, 0, 5), Quaternion.identity, "Work_Vending").GetComponent<RiumAttribute>());
        manager.GenerateCharacter(new Vector3(-5, 0, 0), Quaternion.identity, 0);
        manager.GenerateCharacter(new Vector3(-6, 0, 0), Quaternion.identity, 1);
        Play.Run("press F2");
        var gui = Gui;
        Assert.Equal("2", gui.text_shishiCount.text);
        Assert.Equal("幸せ度　（10/200）", gui.text_happy.text);
        Assert.Equal("お仕事　（収入：2）", gui.text_work.text);
        Assert.StartsWith("★お仕事が余っている", gui.text_hintWork.text);

        // The income of 2 must be paid within 50 frames, which are 1 s of game time at 0.02 s per
        // frame.
        int money = Controller.resource.money;
        Play.Run("frames 50");
        Assert.Equal(money + 2, Controller.resource.money);
    }

    [Fact]
    public void ConfigPanel_CameraModeAndWidgetsReachTheMixer()
    {
        Play.Load("NewFreeMode");
        var gui = Gui;
        // Toggling the camera mode must switch the main camera to orthographic and swap the config
        // icon.
        Play.Run("click ItemSelectGUI.Show_ConfigScreen", "click ItemSelectGUI.Config_ToggleCameraMode");
        Assert.Equal(FreeModeController.CameraMode.ORTHOGRAPHIC, Controller.config_cameraMode);
        Assert.True(Camera.main.orthographic);
        Assert.Same(gui.sprite_config_cameraMode_2, gui.image_config_cameraMode.sprite);

        // Widget values set through Play must reach the config, the audio mixer's Volume_Master
        // and the shadow light.
        Play.Run("set ItemSelectGUI.slider_volume_master -20", "set ItemSelectGUI.toggle_castShadow 0");
        Assert.Equal(-20f, Controller.config_volume_master);
        Assert.True(MaingameSound.Get().audioMixer.GetFloat("Volume_Master", out float volume));
        Assert.Equal(-20f, volume);
        Assert.Equal(LightShadows.None, FreeModeManager.Get().config_controlCastShadowLight.shadows);
        Assert.Same(gui.sprite_config_shadowOff, gui.image_config_shadow.sprite);
    }

    [Fact]
    public void NoticesTooltipAndTime()
    {
        Play.Load("NewFreeMode");
        var gui = Gui;
        Assert.Equal("0 日目　 6 時", gui.text_time.text);
        // Selecting the poke tool shows its tooltip, and turning the tooltip toggle off must hide
        // it.
        Play.Run("press Alpha2");
        Assert.True(gui.text_tooltip.enabled);
        Assert.Equal("志士をタップでつつきます", gui.text_tooltip.text);
        Play.Run("set ItemSelectGUI.toggle_showTooltip 0");
        Assert.False(gui.text_tooltip.enabled);

        var manager = FreeModeManager.Get();
        var vending = manager.GenerateItem(new Vector3(5, 0, 5), Quaternion.identity, "Work_Vending").GetComponent<RiumTreasureLoot>();
        // A loot of 50 money found at the vending machine must show a notice and raise money from
        // 1000 to 1050.
        manager.LootItem(new RiumTreasureLoot_ItemData(RiumTreasureLoot_ItemData.LootItemType.MONEY, 50, 0, 1), vending, null);
        Assert.Equal("志士が Work_Vending から お金50 を見つけました", gui.text_playerNotice.text);
        Assert.True(gui.go_PlayerNoticePanel.activeSelf);
        Assert.Equal(1050, Controller.resource.money);
        // The notice panel must have closed after 360 frames, which are 7.2 s at 0.02 s per frame.
        Play.Run("frames 360");
        Assert.False(gui.go_PlayerNoticePanel.activeSelf);
    }
}
