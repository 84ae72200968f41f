/*
 * xUnit tests that load a free-mode or single-mode scene, spawn characters and items through the
 * scene's manager, advance a set number of frames with Play.Run and then check the resulting
 * state. The helpers below rely on Play.Load having run first, because Manager is looked up anew
 * on every use and so always refers to the scene that is currently loaded. Single-mode tests set
 * the static MaingameManager.gameMode before loading, and that value stays set for any test that
 * runs afterwards.
 */
using System.Linq;
using StandIn;
using UnityEngine;
using Xunit;

/// <summary>Time, the creatures and the items of the free mode.</summary>
public class WorldTests
{
    static FreeModeManager Manager => FreeModeManager.Get();

    /// <summary>
    /// Spawns a character with identity rotation and returns its riumCharacter. It then runs 61
    /// frames, so the character has already been updated when a test changes its status.
    /// </summary>
    static RiumCharacter Character(Vector3 position, int model = 0)
    {
        var character = Manager.GenerateCharacter(position, Quaternion.identity, model).riumCharacter;
        Play.Run("frames 61");
        return character;
    }

    /// <summary>
    /// Registering the item's RiumAttribute with AddPlaceItem puts it in player1_placeItemList.
    /// Later tests check that list to see items being removed.
    /// </summary>
    static GameObject Place(string prefab, Vector3 position)
    {
        var go = Manager.GenerateItem(position, Quaternion.identity, prefab);
        Manager.AddPlaceItem(go.GetComponent<RiumAttribute>());
        return go;
    }

    [Fact]
    public void Time_TurnsTheLightAgesCharactersAndGrowsTheScore()
    {
        Play.Load("NewFreeMode");
        var day = Play.Find<MaingameDayCycle>();
        var character = Character(Vector3.zero);
        Quaternion sun = day.dayLight.transform.rotation;
        // A cycle speed of 100 makes one full day pass within the next 100 frames. That day ages
        // the character by 1 and lifts the score increment to 2.
        day.cycleSpeed = 100;
        Play.Run("frames 100");
        Assert.Equal(1, day.Get_CurrentDay());
        Assert.Equal(1, character.GetStatus().age);
        Assert.NotEqual(sun, day.dayLight.transform.rotation);
        Assert.Equal(2ul, Manager.Get_CurrentShishiScoreAddValue());
        Assert.True(Manager.shishiScore > 0);
    }

    [Fact]
    public void Eggs_HatchSaigouAndATeamCharacter()
    {
        Play.Load("NewFreeMode");
        Place("Egg_Saigou", new Vector3(2, 0, 0));
        // Only the second egg is switched to TEAM_CHARACTER, and it must hatch model 1 while the
        // Saigou egg gives model 0. Both eggs are expected to leave the place list once they
        // hatch.
        Place("Egg_Sakamoto", new Vector3(-2, 0, 0)).GetComponent<RiumEgg>().characterType = RiumEgg.GenerateCharacterType.TEAM_CHARACTER;
        Play.Run("frames 255");
        Assert.Equal(new[] { 0, 1 }, Manager.player1_character.Select(c => c.modelNumber).OrderBy(m => m));
        var character = Manager.player1_character.Single(c => c.modelNumber == 1);
        Assert.NotNull(character.GetComponentInChildren<CharacterModelScript>());
        Assert.Empty(Manager.player1_placeItemList);
        Assert.True(Play.Played("seClip_EggOpen"));
        Assert.Contains(Host.SoundLog, s => s.Contains("voiceClip_"));
    }

    [Fact]
    public void Character_FightsANearbyEnemy()
    {
        // Set before Load so the SingleMode scene starts in SINGLE mode.
        MaingameManager.gameMode = MaingameManager.GameMode.SINGLE;
        Play.Load("SingleMode");
        Assert.True(Play.Played("bgmClip_Normal"));
        // Index 0 with ObjectType.CHARACTER spawns a character at z 13. Within 200 frames it must
        // be attacking, and the boss must have lost life.
        var character = MaingameManager.Get().Generate(new Vector3(0, 0, 13), MaingameManager.ObjectType.CHARACTER, 0).GetComponent<RiumCharacter>();
        var boss = MaingameManager.Get().singlePlay_Boss.GetComponent<RiumStatus>();
        Play.Run("frames 200");
        Assert.Equal(RiumCharacter.Movement.ATTACK_ENEMY, character.movement);
        Assert.True(boss.life < boss.lifeMax);
        Play.NoErrors();
    }

    [Fact]
    public void Character_RoamsAndEatsFoodItFinds()
    {
        Play.Load("NewFreeMode");
        var character = Character(Vector3.zero);
        // Food starts at 300. After 400 frames the character must have more than 800 food and the
        // dagashi less than 300 life, which shows it actually ate.
        character.GetStatus().food = 300;
        var food = Place("Food_Dagashi", new Vector3(4, 0, 0)).GetComponent<RiumStatus>();
        Play.Run("frames 400");
        Assert.True(food.life < 300);
        Assert.True(character.GetStatus().food > 800);
    }

    [Fact]
    public void Character_LootsTheFirstStarWithANotice()
    {
        Play.Load("NewFreeMode");
        Place("Work_Vending", new Vector3(3, 0, 0));
        Place("Prop_CampFire", new Vector3(-8, 0, 0));
        var character = Character(Vector3.zero);
        // A zero cooldown lets looting begin at once instead of waiting. In 1200 frames exactly
        // one star is found and the first-star event flag is raised.
        character.status_treasureLootCooldown = 0;
        Play.Run("frames 1200");
        Assert.Equal(1, Play.Find<FreeModeController>().resource.star);
        Assert.True(Play.Find<FreeModeController>().event_LootFirstStar);
        // The notice must match this text exactly, including the looted item's prefab name.
        Assert.Equal("志士が Work_Vending から ★ を見つけました", Play.Find<ItemSelectGUI>().text_playerNotice.text);
        Assert.True(Play.Played("seClip_LootTreasure"));
    }

    [Fact]
    public void Character_GivesUpATreasureItCannotReach()
    {
        Play.Load("NewFreeMode");
        // A start radius of -1 means no distance is ever close enough, so looting can never begin.
        // After 1010 frames the target is dropped, and one frame later the movement has left
        // TREASURE_LOOT.
        Place("Work_Vending", new Vector3(3, 0, 0)).GetComponent<RiumTreasureLoot>().startLootRadius = -1;
        var character = Character(Vector3.zero);
        character.status_treasureLootCooldown = 0;
        Play.Run("frames 1010");
        Assert.Null(character.targetTreasureLoot);
        Play.Run("frames 1");
        Assert.NotEqual(RiumCharacter.Movement.TREASURE_LOOT, character.movement);
        Play.NoErrors();
    }

    [Fact]
    public void Characters_PairUp_TheFightEffectEndsWithTheFight()
    {
        Play.Load("NewFreeMode");
        var a = Character(Vector3.zero);
        var b = Character(new Vector3(1, 0, 0));
        Play.Run("frames 210");
        // Two characters placed 1 apart may pair up as a unison or as a ride in either direction,
        // so the chain accepts b in any of the three fields.
        Assert.Same(b, a.targetUnison ?? a.targetRide_Sita ?? a.targetRide_Ue);

        var effect = Manager.GeneratePrefab(Vector3.zero, Quaternion.identity, "Effect_KenkaHit").GetComponent<EffectKenkaHit>();
        effect.kenkaCharacter_1 = a;
        effect.kenkaCharacter_2 = b;
        // Ending and then setting the pair again must not destroy the effect while the fight goes
        // on. Only the final EndCharacterUnison should remove it. Assert.True(effect) relies on
        // Unity's bool conversion, which is false for a destroyed object.
        a.SetCharacterUnison(b);
        a.EndCharacterUnison();
        a.SetCharacterUnison(b);
        Play.Run("frames 2");
        Assert.True(effect);
        a.EndCharacterUnison();
        Play.Run("frames 2");
        Assert.False(effect);
    }

    [Fact]
    public void Food_PullsAPairAndARideApart_TheyCanPairAgain()
    {
        Play.Load("NewFreeMode");
        var a = Character(Vector3.zero);
        var b = Character(new Vector3(0.5f, 0, 0));
        var rider = Character(new Vector3(0, 0, 0.5f));
        var mount = Character(new Vector3(0.5f, 0, 0.5f));
        a.SetCharacterUnison(b);
        rider.SetCharacterUnison(mount);
        // The ride is set up by hand: both ride fields plus matching movements. After 2 frames the
        // rider's transform must be parented to the mount.
        rider.targetRide_Sita = mount;
        mount.targetRide_Ue = rider;
        rider.SetMovement(RiumCharacter.Movement.RIDE_UE);
        mount.SetMovement(RiumCharacter.Movement.RIDE_SITA);
        Play.Run("frames 2");
        Assert.Same(mount.transform, rider.transform.parent);

        // Food at 100 makes all four characters hungry. Within 22 frames each one must switch to
        // EAT_FOOD, the rider must be unparented, and both pairs must still be able to pair again
        // afterwards.
        foreach (var c in new[] { a, b, rider, mount }) c.GetStatus().food = 100;
        Place("Food_Dagashi", new Vector3(1, 0, 1));
        Play.Run("frames 22");
        Assert.All(new[] { a, b, rider, mount }, c => Assert.Equal(RiumCharacter.Movement.EAT_FOOD, c.movement));
        Assert.Null(rider.transform.parent);
        a.SetCharacterUnison(b);
        rider.SetCharacterUnison(mount);
        Assert.Same(b, a.targetUnison);
        Assert.Same(mount, rider.targetUnison);
    }

    [Fact]
    public void Character_FollowsAButterflyUntilItGoes()
    {
        Play.Load("NewFreeMode");
        var character = Character(Vector3.zero);
        var butterfly = Manager.GeneratePrefab(new Vector3(3, 0, 0), Quaternion.identity, "Prefab_Butterfly");
        // The butterfly is still alive at frame 300. By frame 620 it has been destroyed, and the
        // character must have dropped FOLLOW_TARGET.
        character.targetFollow = butterfly;
        character.SetMovement(RiumCharacter.Movement.FOLLOW_TARGET);
        Play.Run("frames 300");
        Assert.Equal(RiumCharacter.Movement.FOLLOW_TARGET, character.movement);
        Play.Run("frames 320");
        Assert.False(butterfly);
        Assert.NotEqual(RiumCharacter.Movement.FOLLOW_TARGET, character.movement);
    }

    [Fact]
    public void Character_LevelsUpAndDiesOfHungerLeavingATombstone()
    {
        Play.Load("NewFreeMode");
        var character = Character(Vector3.zero);
        // With exp at 1499 the character reaches level 1 within two frames, and the level-up sound
        // plays.
        character.GetStatus().exp = 1499;
        Play.Run("frames 2");
        Assert.Equal(1, character.GetStatus().level);
        Assert.True(Play.Played("seClip_LevelUp"));

        // Food at 1 starves the character within 5 frames. It is destroyed and removed from
        // player1_character, and the only placed item left is a tombstone, found through
        // mySettingNumber.
        character.GetStatus().food = 1;
        Play.Run("frames 5");
        Assert.False(character);
        Assert.Empty(Manager.player1_character);
        Assert.Equal("Prop_Tombstone", Manager.GetItemData(Manager.player1_placeItemList.Single().mySettingNumber).prefab_gameObject.name);
        Assert.True(Play.Played("seClip_CharacterDeath"));
        Play.NoErrors();
    }

    [Fact]
    public void CampFire_HealsNearAndBurnsClose()
    {
        Play.Load("NewFreeMode");
        var healed = Character(new Vector3(2, 0, 0)).GetStatus();
        // This character stands 0.3 from the fire, close enough to burn. isNoRecoverLife keeps
        // healing from hiding the damage, while the character at distance 2 starts at 100 life and
        // must be healed.
        var burned = Character(new Vector3(0.3f, 0, 0)).GetStatus();
        healed.life = 100;
        burned.isNoRecoverLife = true;
        Place("Prop_CampFire", Vector3.zero);
        Play.Run("frames 60");
        Assert.True(healed.life > 100);
        Assert.True(burned.life < burned.GetLifeMax());
        Assert.True(Play.Played("seClip_HitFire"));
    }

    [Fact]
    public void VendingMachine_ExplodesWhenItDies()
    {
        Play.Load("NewFreeMode");
        var vending = Place("Work_Vending", Vector3.zero);
        var food = Place("Food_Dagashi", new Vector3(1, 0, 0)).GetComponent<RiumStatus>();
        // Killing the machine and running 105 frames must remove it from the scene and the place
        // list. The blast must also hurt the food placed 1 away.
        vending.GetComponent<RiumStatus>().Kill();
        Play.Run("frames 105");
        Assert.False(vending);
        Assert.DoesNotContain(vending.GetComponent<RiumAttribute>(), Manager.player1_placeItemList);
        Assert.True(food.life < 300);
        Assert.True(Play.Played("seClip_Explode"));
    }

    [Fact]
    public void SwordAndAccessory_AreTakenByTheNearestCharacter()
    {
        Play.Load("NewFreeMode");
        var character = Character(Vector3.zero);
        var sword = Place("Weapon_Sword", new Vector3(0.5f, 0, 0));
        var ribbon = Place("Accessory_RibbonRed", new Vector3(-0.5f, 0, 0));
        // Attack power is read before the pickup so the gain from the sword can be checked. The
        // sword and ribbon lie 0.5 away on either side, and both must be picked up within 15
        // frames.
        int power = character.GetStatus().GetAttackPower();
        Play.Run("frames 15");
        Assert.False(sword);
        Assert.False(ribbon);
        Assert.Equal(1, character.equipWeapon);
        Assert.True(character.GetStatus().GetAttackPower() > power);
        Assert.Equal((int)RiumAccessory.AccsessoyType.RIBBON_RED, character.equipAccessory);
        Assert.True(character.GetComponentInChildren<CharacterModelScript>().go_ribbon_red.activeSelf);
    }

    [Fact]
    public void RigidProp_HitHardDamagesWhatItHits_LivesWithoutFood_DiesOnce()
    {
        Play.Load("NewFreeMode");
        var character = Character(new Vector3(1.1f, 0, 0));
        var ball = Place("Prop_Ball", Vector3.zero);
        Play.Run("frames 5");
        // The ball settles for 5 frames first and is then pushed at speed 8 toward the character
        // at x 1.1, hard enough to cause a middle hit.
        ball.GetComponent<Rigidbody>().velocity = new Vector3(8, 0, 0);
        Play.Run("frames 5");
        Assert.True(character.GetStatus().life < character.GetStatus().GetLifeMax());
        Assert.True(Play.Played("seClip_HitMiddle"));

        var status = ball.GetComponent<RiumStatus>();
        // With foodMax at 0 the ball must not die of hunger. Swapping prefab_dead makes Kill leave
        // exactly one tombstone.
        status.foodMax = 0;
        status.prefab_dead = Manager.GetItemData("Prop_Tombstone").prefab_gameObject;
        Play.Run("frames 5");
        Assert.False(status.isDead);
        status.Kill();
        Play.Run("frames 105");
        Assert.Single(Host.Objects(), o => o.name.StartsWith("Prop_Tombstone"));
    }

    [Fact]
    public void RestrictedArea_StopsThePlayersPickUpAndUse()
    {
        MaingameManager.gameMode = MaingameManager.GameMode.SINGLE;
        Play.Load("SingleMode");
        var player = Host.FindAll<MaingameController>().Single(p => p.teamNumber == 0);
        // At z 15 the player is inside the restricted area. Pressing Space must be blocked, so no
        // egg is bought and money stays at 200.
        player.SetPosition(new Vector3(0, 0, 15));
        Play.Run("frames 2", "press Space");
        Assert.True(player.cannotUseItemCount > 0);
        Assert.Empty(MaingameManager.Get().player1_egg);
        Assert.Equal(200, player.money);
    }
}
