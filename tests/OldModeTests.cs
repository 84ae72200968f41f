/*
 * Drives the old title and the single, defend, free and versus modes with key scripts, then checks
 * the MaingameController players and the MaingameManager lists they fill. LoadMode picks the scene
 * that the title would pick for the static game mode, Player finds a controller by team, and Flat
 * measures ground distance without height. Static settings such as gameMode and
 * config_versusTimeLimit survive loads, so tests that change the time limit put it back to 300.
 */
using System.Linq;
using StandIn;
using UnityEngine;
using Xunit;

/// <summary>The old title and the single, defend and versus modes.</summary>
public class OldModeTests
{
    /// <summary>
    /// Single throws unless exactly one controller has the team number.
    /// </summary>
    static MaingameController Player(int team) => Host.FindAll<MaingameController>().Single(p => p.teamNumber == team);

    /// <summary>
    /// Uses only x and z, so (0,5,0) and (3,0,4) are 5 apart.
    /// </summary>
    static float Flat(Vector3 a, Vector3 b) => Vector2.Distance(new Vector2(a.x, a.z), new Vector2(b.x, b.z));

    /// <summary>Loads the scene that the title loads for the mode.</summary>
    static void LoadMode(MaingameManager.GameMode mode)
    {
        MaingameManager.gameMode = mode;
        // SINGLE_DEFEND loads DefendMode and FREE loads FreeMode; SINGLE and VERSUS share
        // SingleMode.
        Play.Load(mode == MaingameManager.GameMode.SINGLE_DEFEND ? "DefendMode" : mode == MaingameManager.GameMode.FREE ? "FreeMode" : "SingleMode");
    }

    [Fact]
    public void Title_SelectsWithWrapAndStartsVersusWithItsTime()
    {
        Play.Load("Title");
        var title = Play.Find<TitleScreenScript>();
        // Up from the starting entry wraps to the last entry, the versus row at index 3, which
        // turns white when selected.
        Play.Run("press UpArrow");
        Assert.Equal(Color.white, title.text_mode[3].color);

        // Right raises the versus time to 320; twenty Left presses overshoot, and the time must
        // stop at 20.
        Play.Run("press RightArrow");
        Assert.Equal(320, title.versusTime);
        Assert.Contains("320", title.text_mode[3].text);
        for (int i = 0; i < 20; i++) Play.Run("press LeftArrow");
        Assert.Equal(20, title.versusTime);

        Play.Run("press Return");
        Assert.Equal(MaingameManager.GameMode.VERSUS, MaingameManager.gameMode);
        Assert.Equal(20, MaingameManager.config_versusTimeLimit);
        Assert.Equal("SingleMode", Host.CurrentScene);
        // Return copied the time into the static limit, so it is reset to 300 for the tests that
        // follow.
        MaingameManager.config_versusTimeLimit = 300;
    }

    [Fact]
    public void Player_MovesZoomsTurnsAndCarriesACharacter()
    {
        LoadMode(MaingameManager.GameMode.SINGLE);
        var player = Player(0);
        Vector3 start = player.transform.position;
        // D moves the player right, holding R for 100 frames zooms the camera to a field of view
        // of 10, and LeftShift with A turns the player, which shows as a nonzero yaw.
        Play.Run("hold D", "frames 10", "release D", "hold R", "frames 100", "release R", "hold LeftShift", "hold A", "frames 10", "release A", "release LeftShift");
        Assert.True(player.transform.position.x > start.x + 1);
        Assert.Equal(10f, player.controlCamera.fieldOfView);
        Assert.NotEqual(0f, player.transform.rotation.eulerAngles.y);

        // Space places an egg, 260 frames let it hatch, and E picks up the new character.
        Play.Run("press C", "press Space", "frames 260", "press E");
        Assert.NotNull(player.pickUp_character);
        // After walking forward with W, a second E drops the character ahead, past z = 1.
        Play.Run("hold W", "frames 20", "release W", "press E");
        Assert.Null(player.pickUp_character);
        Assert.True(MaingameManager.Get().player1_character[0].transform.position.z > 1);
        Play.NoErrors();
    }

    [Fact]
    public void Player_CarriesBoughtFoodAndPutsItDown()
    {
        LoadMode(MaingameManager.GameMode.FREE);
        // FREE mode must start with no enemies.
        Assert.Empty(Host.FindAll<RiumEnemy>());
        var player = Player(0);
        // Two X presses step the selection to the food, Space buys it, and E picks it up.
        Play.Run("press X", "press X", "press Space", "press E");
        var food = Play.Find<RiumFood>();
        Assert.Equal(food.gameObject, player.pickUp_item);
        Play.Run("hold W", "frames 30", "release W", "press E");
        Assert.Null(player.pickUp_item);
        Assert.Null(food.transform.parent);
        // Putting the food down unparents it and leaves it at the player's feet: past z = 2 after
        // the walk and within 0.5 on the ground plane.
        Assert.True(food.transform.position.z > 2);
        Assert.True(Flat(food.transform.position, player.transform.position) < 0.5f);
        Play.NoErrors();
    }

    [Fact]
    public void MoveTo_GathersTheTeamAtTheMark()
    {
        LoadMode(MaingameManager.GameMode.SINGLE_DEFEND);
        var player = Player(0);
        // 5000 covers two egg purchases, and 300 frames let both eggs hatch into the two
        // characters.
        player.money = 5000;
        Play.Run("press Space", "press Space", "frames 300");
        var characters = MaingameManager.Get().player1_character;
        Assert.Equal(2, characters.Count);
        // After walking right, Z chooses the move-to order and Space sets the mark at the player's
        // position.
        Play.Run("hold D", "frames 40", "release D", "press Z", "press Space");
        Vector3 mark = player.transform.position;
        Assert.Equal(RiumCharacter.Movement.MOVETO, characters[0].movement);
        Play.Run("frames 250");
        // Within 250 frames every character must stand within 1.5 of the mark on the ground and go
        // back to ROAM.
        Assert.All(characters, c => Assert.True(Flat(c.transform.position, mark) < 1.5f));
        Assert.All(characters, c => Assert.Equal(RiumCharacter.Movement.ROAM, c.movement));
        Play.NoErrors();
    }

    [Fact]
    public void Player_EarnsCyclesSkippingAndBuysEachItem()
    {
        LoadMode(MaingameManager.GameMode.SINGLE);
        var player = Player(0);
        Play.Run("frames 50");
        Assert.Equal(201, player.money);
        Assert.Equal((int)MaingameController.SelectItem.EGG, player.currentItemTypeNumber);
        Play.Run("press X", "press X");
        Assert.Equal((int)MaingameController.SelectItem.VENDING_MACHINE, player.currentItemTypeNumber);

        player.money = 5000;
        // Each round buys the selected item and steps to the next, seven purchases in all; the
        // expected money is 5000 minus the seven prices, 5000 - 1020 = 3980.
        for (int i = 0; i < 7; i++) Play.Run("press Space", "press X");
        var manager = MaingameManager.Get();
        Assert.Single(manager.player1_vending);
        Assert.Single(manager.player1_merukari);
        Assert.Single(manager.player1_campFire);
        Assert.Single(Host.FindAll<RiumWeapon>());
        Assert.Single(Host.FindAll<RiumFlameThrower>());
        Assert.Equal(5000 - 40 - 300 - 100 - 150 - 400 - 10 - 20, player.money);
        Play.NoErrors();
    }

    [Fact]
    public void Defend_FourWavesWin_NoCharacterLoses()
    {
        LoadMode(MaingameManager.GameMode.SINGLE_DEFEND);
        var manager = MaingameManager.Get();
        var gui = Play.Find<MaingameGUI>();
        Play.Run("frames 50");
        // After 50 frames the defend countdown must read 59.
        Assert.Equal("59", gui.text_timer.text);

        Play.Run("press Space", "frames 300");
        // Each wave is forced by zeroing the timer, given 60 frames to start, and cleared by
        // killing its enemies; the fourth cleared wave wins.
        for (int wave = 0; wave < 4; wave++)
        {
            manager.gameTimerSec = 0;
            Play.Run("frames 60");
            Assert.True(manager.isDefendProgress);
            foreach (var enemy in manager.defendWaveEnemy) enemy.GetComponent<RiumStatus>().Kill();
            Play.Run("frames 2");
        }
        Assert.True(gui.text_p1_win.enabled);

        // A fresh load whose timer runs out with no character placed must show the lose text
        // instead.
        LoadMode(MaingameManager.GameMode.SINGLE_DEFEND);
        MaingameManager.Get().gameTimerSec = 0;
        Play.Run("frames 60");
        Assert.True(Play.Find<MaingameGUI>().text_lose.enabled);
        Play.NoErrors();
    }

    [Fact]
    public void Versus_TimerTrumpetCombatAndResult()
    {
        // The limit must be set when the scene loads; restoring 300 right after leaves this run at
        // 20 seconds.
        MaingameManager.config_versusTimeLimit = 20;
        LoadMode(MaingameManager.GameMode.VERSUS);
        MaingameManager.config_versusTimeLimit = 300;
        var manager = MaingameManager.Get();
        var gui = Play.Find<MaingameGUI>();
        Assert.True(manager.singlePlay_Boss == null);
        // D and LeftArrow move both players for 38 frames so their eggs land apart; Space places
        // player 1's egg and Keypad1 places player 2's.
        Play.Run("hold D", "hold LeftArrow", "frames 38", "release D", "release LeftArrow", "press Space", "press Keypad1");
        Assert.Single(manager.player1_egg);
        Assert.Single(manager.player2_egg);

        // 1100 frames pass the limit: the trumpet sounds, the combat wall goes inactive, and 260
        // frames later combat mode is on.
        Play.Run("frames 1100");
        Assert.True(manager.isTimeOver);
        Assert.True(Play.Played("seClip_CombatTrumpet"));
        Assert.False(manager.combatWall.activeSelf);
        Play.Run("frames 260");
        Assert.True(manager.isCombatMode);

        Play.Run("frames 1500");
        Assert.True(manager.isEndGame);
        // Any of the three results is accepted, because the fight's outcome is not fixed.
        Assert.True(gui.text_p1_win.enabled || gui.text_p2_win.enabled || gui.text_drawGame.enabled);
        Play.NoErrors();
    }

    [Fact]
    public void Escape_ReturnsToTheTitle()
    {
        LoadMode(MaingameManager.GameMode.SINGLE);
        Play.Run("press Escape");
        Assert.Equal("Title", Host.CurrentScene);
    }
}
