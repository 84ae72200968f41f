/*
 * Exercises loot drawing, model props, egg hatching, hungry characters, key rebinding, hidden item
 * icons and a single-mode win by driving scenes through the StandIn Play and Host helpers. Each
 * test loads a scene, steps frames or feeds key presses as script strings, then checks object
 * state. Static values such as MaingameManager.gameMode and the ConfigurableInput bindings outlive
 * a scene, so a test sets them before loading or restores them in a finally block.
 */
using System.Linq;
using StandIn;
using UnityEngine;
using Xunit;

/// <summary>The classes and joins that the first commit lacked, through the scenes that use them.</summary>
public class JoinTests
{
    [Fact]
    public void LootTable_DrawsByWeight()
    {
        // With weights 1 and 3, MONEY's expected share is 3/4, so 4000 draws average 3000; the
        // range allows 200 either way.
        var table = new RiumTreasureLoot_LootTable();
        table.Set(1, RiumTreasureLoot_ItemData.LootItemType.NOTHING, 0);
        table.Set(3, RiumTreasureLoot_ItemData.LootItemType.MONEY, 50);
        // Seeding Unity's generator fixes the sequence of draws, so the count comes out the same
        // on every run.
        UnityEngine.Random.InitState(7);
        int money = Enumerable.Range(0, 4000).Count(_ => table.GetRandom().type == RiumTreasureLoot_ItemData.LootItemType.MONEY);
        Assert.InRange(money, 2800, 3200);
    }

    [Fact]
    public void CharacterModel_HidesHandPropsOnly()
    {
        Play.Load("NewFreeMode");
        var character = FreeModeManager.Get().GenerateCharacter(Vector3.zero, Quaternion.identity, 0).riumCharacter;
        var model = character.GetComponentInChildren<CharacterModelScript>();
        character.EquipWeapon(RiumWeapon.WeaponType.SWORD);
        character.EquipAccessory(RiumAccessory.AccsessoyType.RIBBON_RED);
        // The sake prop is shown first so that the assertions can prove ROAM hides it while the
        // equipped weapon and red ribbon stay visible and the green ribbon stays hidden.
        model.ShowSake(true);

        character.SetMovement(RiumCharacter.Movement.ROAM);

        Assert.False(model.go_sake.activeSelf);
        Assert.True(model.go_weapon.activeSelf);
        Assert.True(model.go_ribbon_red.activeSelf);
        Assert.False(model.go_ribbon_green.activeSelf);
    }

    [Fact]
    public void OldMode_TeamEggHatchesIntoTheModesLists()
    {
        // gameMode is static and is read when the scene loads, so it must be set before Play.Load;
        // Space then places one egg for player 1.
        MaingameManager.gameMode = MaingameManager.GameMode.SINGLE;
        Play.Load("SingleMode");
        Play.Run("frames 2", "press Space");
        Assert.Single(MaingameManager.Get().player1_egg);

        // 260 frames is enough for hatching: the egg must leave player1_egg and appear once in
        // player1_character.
        Play.Run("frames 260");

        Assert.Empty(MaingameManager.Get().player1_egg);
        Assert.Single(MaingameManager.Get().player1_character);
        Play.NoErrors();
    }

    [Fact]
    public void Food_DrawsAHungryCharacter()
    {
        Play.Load("NewFreeMode");
        var character = FreeModeManager.Get().GenerateCharacter(Vector3.zero, Quaternion.identity, 0).riumCharacter;
        // With food at 100 and movement NONE, the character must switch to EAT_FOOD within 22
        // frames and target the dagashi placed three units away.
        character.GetStatus().food = 100;
        character.SetMovement(RiumCharacter.Movement.NONE);
        var food = FreeModeManager.Get().GenerateItem(new Vector3(3, 0, 0), Quaternion.identity, "Food_Dagashi").GetComponent<RiumFood>();

        Play.Run("frames 22");

        Assert.Equal(RiumCharacter.Movement.EAT_FOOD, character.movement);
        Assert.Same(food, character.targetFood);
    }

    [Fact]
    public void KeyList_StartsARebindingAndEscapeCancels()
    {
        Play.Load("NewFreeMode");
        // Opens the config screen, moves down to the Remove row, starts a rebind with Return and
        // binds K; the label is checked in the Play.Screen dump.
        Play.Run("click ItemSelectGUI.Show_ConfigScreen", "frames 1", "press DownArrow", "press Return", "press K");
        try
        {
            Assert.Equal(KeyCode.K, ConfigurableInput.GetKeyCodeSetting("Remove").keyCode);
            Assert.Contains("  Canvas/ItemSelectGUI/go_ConfigPanel/KeyConfig/Key_Remove/text_keyCode: K\n", Play.Screen());

            // A second rebind is started and then cancelled by Escape, so the later J must leave K
            // in place.
            Play.Run("press Return", "press Escape", "press J");
            Assert.Equal(KeyCode.K, ConfigurableInput.GetKeyCodeSetting("Remove").keyCode);
        }
        finally
        {
            // Bindings are static, so Remove goes back to LeftShift even when an assertion fails.
            ConfigurableInput.OverwriteActionKeyCode("Remove", KeyCode.LeftShift);
        }
    }

    [Fact]
    public void HiddenItemNode_ShowsTheHiddenIcon()
    {
        Play.Load("NewFreeMode");
        // F1 opens the item menu, tab 4 holds the secret prop, and the extra frame lets the list
        // nodes be built.
        Play.Run("press F1", "click ItemSelectGUI.Select_ItemTab 4", "frames 1");
        var gui = Play.Find<ItemSelectGUI>();
        int secret = FreeModeManager.Get().GetItemSettinNumber("Prop_Secret");

        // Single also checks that the secret setting number appears exactly once in the tab.
        var node = gui.list_node.Single(n => n.number == secret);

        Assert.Same(gui.sprite_hiddenItem, node.image_icon.sprite);
        // A non-secret node must keep its own icon, which shows that the hidden sprite is chosen
        // per item.
        Assert.NotSame(gui.sprite_hiddenItem, gui.list_node.First(n => n.number != secret).image_icon.sprite);
        Play.NoErrors();
    }

    [Fact]
    public void SingleMode_BossGone_WinTextThenTitle()
    {
        MaingameManager.gameMode = MaingameManager.GameMode.SINGLE;
        Play.Load("SingleMode");
        var gui = Play.Find<MaingameGUI>();
        Play.Run("frames 2");
        // The boss exists after two frames; killing it must show player 1's win text and play the
        // end clip within three frames, then return to Title 260 frames later.
        MaingameManager.Get().singlePlay_Boss.GetComponent<RiumStatus>().Kill();

        Play.Run("frames 3");
        Assert.True(gui.text_p1_win.enabled);
        Assert.False(gui.text_lose.enabled);
        Assert.True(Play.Played("seClip_EndGame"));

        Play.Run("frames 260");
        Assert.Equal("Title", Host.CurrentScene);
    }
}

public class SceneTests
{
    [Theory]
    [InlineData("NewTitle")]
    [InlineData("NewFreeMode")]
    [InlineData("Title")]
    [InlineData("SingleMode")]
    [InlineData("DefendMode")]
    [InlineData("FreeMode")]
    public void Scene_RunsAThousandFramesCleanly(string scene)
    {
        // Only FreeMode gets FREE; every other scene runs with SINGLE_DEFEND, because the static
        // mode carries over from earlier tests.
        MaingameManager.gameMode = scene == "FreeMode" ? MaingameManager.GameMode.FREE : MaingameManager.GameMode.SINGLE_DEFEND;
        Play.Load(scene);
        Play.Run("frames 1000");
        // The scene must still be current after 1000 frames, and no error may be logged.
        Assert.Equal(scene, Host.CurrentScene);
        Play.NoErrors();
    }
}
