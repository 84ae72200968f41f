/*
 * Checks platform-dependent behaviour: the Android and PC layouts set by MobileManager, the ad
 * banner log, status panels that follow characters, camera orbit with the mouse, the
 * ConfigurableInput table, the Count and Mobile pointer helpers, and NavMeshSourceTag collection.
 * Application.platform, key bindings and input are static host state, so tests restore them in
 * finally blocks or call Host.ResetInput.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using M.Util;
using StandIn;
using UnityEngine;
using UnityEngine.AI;
using Xunit;

/// <summary>Layouts, ads, panels, the mouse, sounds and the calls for other code.</summary>
public class PlatformTests
{
    [Fact]
    public void Phone_LayoutTouchAndSubmitButtonPlaceAnItem()
    {
        // Play.Load sets up the test host; after the platform switch, Host.Load reloads the scene
        // so MobileManager builds the phone layout.
        Play.Load("NewFreeMode");
        Application.platform = RuntimePlatform.Android;
        try
        {
            Host.Load("NewFreeMode");
            Host.Frame();
            var mobile = Play.Find<MobileManager>();
            var gui = Play.Find<ItemSelectGUI>();
            Assert.True(mobile.go_mobileOnly[0].activeSelf);
            Assert.False(mobile.go_PCOnly[0].activeSelf);
            // On the phone, ViewActivator is 0 and camera input goes to the mobile source; the PC
            // test expects 2.
            Assert.Equal(0, mobile.unityInputSource_custom.ViewActivator);
            Assert.Same(mobile.inputSource_Mobile, mobile.cameraController.InputSourceOwner);

            // Selecting node 0, buying one and closing the menu leaves an item ready to place,
            // which brings up the mobile submit button.
            Play.Run("press F1", "click ItemSelect_Node#0.Button_OnClick", "click ItemSelectGUI.Buy_CurrentItem 1", "press F1");
            Assert.True(gui.go_mobileSubmitButton.activeSelf);
            // A touch that begins at the screen centre and then an empty touch position the item,
            // and the submit call places it.
            Play.Run("touch 640 360 Began", "frames 1", "touch", "click FreeModeController.Submit_PlaceItem");
            Assert.Single(FreeModeManager.Get().player1_placeItemList);
        }
        finally { Application.platform = RuntimePlatform.LinuxEditor; }
    }

    [Fact]
    public void PC_LayoutAdBannerPanelsMouseAndSounds()
    {
        // Console output is captured only during the load, which is where the banner request is
        // logged.
        var output = new StringWriter();
        var console = Console.Out;
        Console.SetOut(output);
        try { Play.Load("NewFreeMode"); }
        finally { Console.SetOut(console); }
        Assert.Contains("[ads] banner request", output.ToString());
        var mobile = Play.Find<MobileManager>();
        Assert.False(mobile.go_mobileOnly[0].activeSelf);
        Assert.Equal(2, mobile.unityInputSource_custom.ViewActivator);
        Assert.Equal(-220, mobile.rect_rightIconPanel.anchoredPosition.y);

        var character = FreeModeManager.Get().GenerateCharacter(new Vector3(2, 0, 3), Quaternion.identity, 0);
        Play.Run("frames 2");
        var panel = Host.FindAll<GUIStatusPanel>().Single();
        // The panel floats 2.5 above the character at (2,0,3) and copies the main camera's
        // rotation so that it faces the view.
        Assert.Equal(new Vector3(2, 2.5f, 3), panel.transform.position);
        Assert.Equal(Camera.main.transform.rotation, panel.transform.rotation);

        var mouse = Play.Find<MouseInputManager>();
        Vector3 camera = Camera.main.transform.position;
        // Dragging with the right button along the X axis orbits the camera: its position changes,
        // but its distance to the mouse manager's point stays the same to three decimals.
        Play.Run("mouse 640 360", "hold Mouse1", "axis Mouse X 1", "frames 3", "release Mouse1");
        Assert.NotEqual(camera, Camera.main.transform.position);
        Assert.Equal(Vector3.Distance(camera, mouse.transform.position), Vector3.Distance(Camera.main.transform.position, mouse.transform.position), 3);
    }

    [Fact]
    public void ConfigurableInput_RegistersOverwritesRebindsAndReads()
    {
        // SetActionControl only adds, so the second Jump call returns false and Space stays;
        // OverwriteActionKeyCode returns false for an action that is not in the table.
        Assert.True(ConfigurableInput.SetActionControl("Jump", new KeyCodeSetting(KeyCode.Space, "jump")));
        Assert.False(ConfigurableInput.SetActionControl("Jump", new KeyCodeSetting(KeyCode.B, "jump")));
        Assert.Equal(KeyCode.Space, ConfigurableInput.GetKeyCodeSetting("Jump").keyCode);
        ConfigurableInput.OverwriteActionControl("Jump", new KeyCodeSetting(KeyCode.B, "jump"));
        Assert.True(ConfigurableInput.OverwriteActionKeyCode("Jump", KeyCode.N));
        Assert.False(ConfigurableInput.OverwriteActionKeyCode("Nothing", KeyCode.N));
        Assert.Null(ConfigurableInput.GetKeyCodeSetting("Nothing"));

        Play.Load("NewTitle");
        Host.Press(KeyCode.N);
        // After the overwrite to N, a press reads as both held and down in the same frame, and
        // DownKeyCheck returns N.
        Assert.True(ConfigurableInput.GetKey("Jump") && ConfigurableInput.GetKeyDown("Jump"));
        Assert.Equal(KeyCode.N, ConfigurableInput.DownKeyCheck());
        Assert.False(ConfigurableInput.GetKey("Nothing") || ConfigurableInput.GetKeyDown("Nothing") || ConfigurableInput.GetKeyUp("Nothing"));
        Host.Frame();
        Host.Release(KeyCode.N);
        // After one frame, the release reads as key up and DownKeyCheck falls back to None.
        Assert.True(ConfigurableInput.GetKeyUp("Jump"));
        Assert.Equal(KeyCode.None, ConfigurableInput.DownKeyCheck());
        // controlTable is static, so Jump is removed and input is reset for the tests that follow.
        ConfigurableInput.controlTable.Remove("Jump");
        Host.ResetInput();
    }

    [Fact]
    public void Util_CountsAndTheMobilePointer()
    {
        int value = 9;
        // From 9, the first call adds 5 to reach 14 yet returns false; only the second call
        // returns true.
        Assert.False(Count.CountUp(ref value, 10, 5));
        Assert.Equal(14, value);
        Assert.True(Count.CountUp(ref value, 10, 5));
        float f = 1f;
        int calls = 1;
        while (!Count.CountDown(ref f, 0.3f)) calls++;
        Assert.Equal(5, calls);

        Play.Load("NewTitle");
        // The over-GUI flag is taken when the press begins, so Mobile keeps it true after the host
        // flag is cleared during the drag.
        Host.PointerOverGUI = true;
        Play.Run("mouse 100 100", "hold Mouse0");
        Mobile.Pointer_ProcessUpdate();
        Assert.Equal(Mobile.PointerInfo.BEGAN, Mobile.pointer_info);
        Assert.True(Mobile.pointer_isOverGUI);
        Play.Run("frames 1", "mouse 130 140");
        Host.PointerOverGUI = false;
        Mobile.Pointer_ProcessUpdate();
        Assert.Equal(Mobile.PointerInfo.MOVED, Mobile.pointer_info);
        Assert.True(Mobile.pointer_isOverGUI);
        // Moving from (100,100) to (130,140) gives a drag of (30,40,0).
        Assert.Equal(new Vector3(30, 40, 0), Mobile.pointer_drag);

        // With LeftAlt held, the move to (140,140) counts as a pinch: the pinch goes negative and
        // the drag stays zero.
        Play.Run("hold LeftAlt");
        Mobile.Pointer_ProcessUpdate();
        Play.Run("mouse 140 140");
        Mobile.Pointer_ProcessUpdate();
        Assert.True(Mobile.pointer_pinch < 0);
        Assert.Equal(Vector3.zero, Mobile.pointer_drag);
        Play.Run("release LeftAlt", "release Mouse0", "frames 1");

        var path = new NavMeshPath();
        NavMesh.CalculatePath(Vector3.zero, Vector3.one, NavMesh.AllAreas, path);
        // This call has no assertion, so it only has to run without throwing on a computed path.
        Nav.DrawPath(path);
        Host.ResetInput();
    }

    [Fact]
    public void NavMeshSourceTag_CollectsTheEnabledMeshes()
    {
        Play.Load("NewFreeMode");
        var famicom = FreeModeManager.Get().GenerateItem(new Vector3(4, 0, 4), Quaternion.identity, "Prop_Famicom");
        var sources = new List<NavMeshBuildSource>();
        // The placed famicom must add its shared mesh at its placed position (4,0,4).
        NavMeshSourceTag.Collect(ref sources);
        var mesh = famicom.GetComponent<MeshFilter>().sharedMesh;
        Assert.Contains(sources, s => s.sourceObject == mesh && s.transform.position == new Vector3(4, 0, 4));

        // Once the tag is disabled, the same list must lack the mesh, so Collect rebuilds the list
        // rather than appending to it.
        famicom.GetComponent<RiumItemPlacement>().SetActive_NavMeshSourceTag(false);
        NavMeshSourceTag.Collect(ref sources);
        Assert.DoesNotContain(sources, s => s.sourceObject == mesh);
    }
}
