/*
 * Covers the new title screen and the free-mode save. PlayAndQuit builds a small world on a stage
 * and quits, which writes the save, and a later Play.Load with keepSave true reads it back;
 * without keepSave a load starts fresh. The static stage number picks which world a load restores,
 * while the volume config is shared.
 */
using System;
using System.IO;
using System.Linq;
using StandIn;
using UnityEngine;
using Xunit;

/// <summary>The new title and the save and config files.</summary>
public class SaveTests
{
    /// <summary>
    /// This is looked up on every use because each load replaces the scene's controller.
    /// </summary>
    static FreeModeController Controller => Play.Find<FreeModeController>();

    /// <summary>Plays a little on the stage: buys eggs and food, places one egg and quits.</summary>
    static void PlayAndQuit(int stage)
    {
        FreeModeManager.stageNumber = stage;
        Play.Load("NewFreeMode", keepSave: true);
        var manager = FreeModeManager.Get();
        // Buys five of the first item, places two at screen x 640 and 800, and waits 300 frames
        // for them to hatch, which leaves 5 - 2 = 3 in stock.
        Play.Run("press F1", "click ItemSelect_Node#0.Button_OnClick", "click ItemSelectGUI.Buy_CurrentItem 5", "press F1",
            "mouse 640 360", "frames 1", "press Mouse0", "mouse 800 360", "frames 1", "press Mouse0", "frames 300");
        // A vending machine turned 90 degrees is added directly, so the save must keep its
        // rotation as well.
        manager.AddPlaceItem(manager.GenerateItem(new Vector3(3, 0, 4), Quaternion.Euler(0, 90, 0), "Work_Vending").GetComponent<RiumAttribute>());
        Play.Find<MaingameDayCycle>().Set_CurrentDay(3);
        // Sets the BGM slider to -30 and quits, which writes both the save and the config.
        Play.Run("set ItemSelectGUI.slider_volume_bgm -30", "quit");
    }

    [Fact]
    public void Title_StartsFreeModeOnTheStage()
    {
        Play.Load("NewTitle");
        var title = Play.Find<NewTitleScreenScript>();
        Play.Run("click NewTitleScreenScript.Start_FreeMode 1");
        // In the same frame the loading panel shows, the menu hides and the sound plays; the scene
        // switches on the next frame with stage 1 stored.
        Assert.True(title.go_loading.activeSelf);
        Assert.False(title.go_menu.activeSelf);
        Assert.True(Play.Played("seClip_PlaceItem"));

        Play.Run("frames 1");
        Assert.Equal("NewFreeMode", Host.CurrentScene);
        Assert.Equal(1, FreeModeManager.stageNumber);
    }

    [Fact]
    public void Title_AppliesTheStoredVolumes()
    {
        Play.Load("NewTitle");
        PlayAndQuit(0);
        // With keepSave, the title reads the stored config and applies -30 to the mixer's
        // Volume_BGM.
        Play.Load("NewTitle", keepSave: true);
        Assert.True(MaingameSound.Get().audioMixer.GetFloat("Volume_BGM", out float bgm));
        Assert.Equal(-30f, bgm);
    }

    [Fact]
    public void Title_DeletesTheSave_ANewGameFollows()
    {
        Play.Load("NewTitle");
        PlayAndQuit(0);
        Play.Load("NewTitle", keepSave: true);
        // Deleting the save clears the world, so money returns to 1000 and nothing is placed, but
        // the BGM config stays at -30.
        Play.Run("click NewTitleScreenScript.DeleteSaveFile");
        Play.Load("NewFreeMode", keepSave: true);
        Assert.Equal(1000, Controller.resource.money);
        Assert.Empty(FreeModeManager.Get().player1_placeItemList);
        Assert.Equal(-30f, Controller.config_volume_bgm);
    }

    [Fact]
    public void Title_OpensTheSaveFolderAndQuitsWhileTheLogoTurns()
    {
        Play.Load("NewTitle");
        var title = Play.Find<NewTitleScreenScript>();
        var output = new StringWriter();
        var console = Console.Out;
        Console.SetOut(output);
        try { Play.Run("click NewTitleScreenScript.OpenSaveFileDirectory"); }
        finally { Console.SetOut(console); }
        Assert.Contains("OpenInFileBrowser : ", output.ToString());
        Assert.Contains(Application.persistentDataPath, output.ToString());

        Play.Run("frames 49");
        // After 49 frames the logo must have turned to 340 degrees, to within 1.
        Assert.Equal(340f, title.go_rotate.transform.rotation.eulerAngles.y, 1);
        Play.Run("click NewTitleScreenScript.Quit_Application");
        Assert.True(Host.HasQuit);
        Play.NoErrors();
    }

    [Fact]
    public void FreeMode_SavesOnQuit_TheSameWorldComesBack()
    {
        Play.Load("NewTitle");
        PlayAndQuit(2);
        var before = FreeModeManager.Get();
        var money = Controller.resource.money;
        // Where(a => a) drops destroyed entries through Unity's object-to-bool check before
        // pairing each setting number with its position.
        var placed = before.player1_placeItemList.Where(a => a).Select(a => (a.mySettingNumber, a.transform.position)).ToArray();
        var characters = before.player1_character.Select(c => (c.modelNumber, c.transform.position, c.GetStatus().food)).ToArray();
        ulong score = before.shishiScore;
        Assert.NotEmpty(characters);

        FreeModeManager.stageNumber = 2;
        Play.Load("NewFreeMode", keepSave: true);
        var after = FreeModeManager.Get();
        Assert.Equal(money, Controller.resource.money);
        Assert.Equal(3, Controller.GetItemCount(0));
        Assert.Equal(placed, after.player1_placeItemList.Select(a => (a.mySettingNumber, a.transform.position)).ToArray());
        // The last placed item is the vending machine, which must come back turned 90 degrees.
        Assert.Equal(90f, after.player1_placeItemList.Last().transform.rotation.eulerAngles.y, 1);
        Assert.Equal(characters, after.player1_character.Select(c => (c.modelNumber, c.transform.position, c.GetStatus().food)).ToArray());
        // The score is checked only as not lower than before, rather than equal.
        Assert.True(after.shishiScore >= score);
        Assert.Equal(3, Play.Find<MaingameDayCycle>().Get_CurrentDay());
        Assert.Equal(-30f, Controller.config_volume_bgm);

        FreeModeManager.stageNumber = 1;
        // Stage 1 was never saved, so it starts at the default 1000.
        Play.Load("NewFreeMode", keepSave: true);
        Assert.Equal(1000, Controller.resource.money);
        Play.NoErrors();
    }

    [Fact]
    public void FreeMode_ExitButtonQuitsWithTheSave_MusicFollowsTheConfig()
    {
        Play.Load("NewFreeMode");
        Assert.True(Play.Played("bgmClip_Free"));
        Controller.resource.money = 700;
        Controller.config_playMusic = false;
        // Music is turned off and money set to 700 before quitting with the exit button; the
        // reload must keep 700 and not play bgmClip_Free.
        Play.Run("click ItemSelectGUI.Toggle_ExitGameScreen", "click ItemSelectGUI.Exit_Game");
        Assert.True(Host.HasQuit);

        Play.Load("NewFreeMode", keepSave: true);
        Assert.Equal(700, Controller.resource.money);
        Assert.False(Play.Played("bgmClip_Free"));
        Play.NoErrors();
    }
}
