// The engine's part: each scene and prefab that the game's scripts expect, built in code with their
// inspector values and blank placeholder art. No game logic lives here.
using System;
using System.Collections.Generic;
using StandIn;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;
using static Build;

/// <summary>
/// Builds every scene in code: Register ties each scene name to a builder, and each builder creates
/// the camera, ground, managers and widgets with the values the game's scripts read. Shared pieces
/// such as Character, Item, Status and Done assemble prefabs from components, and the item and
/// prefab settings gather them into assets the managers hold. Widget fields are filled through
/// Build.Widgets and then wired to one another by hand, while OnChanged records which handler each
/// configuration widget calls, for Program.Set to run. The old modes share one builder that differs
/// only in whether a boss is present.
/// </summary>
public static class Scenes
{
    /// <summary>What each widget's change event calls, as wired in the inspector.</summary>
    public static readonly Dictionary<UnityEngine.Object, Action> OnChanged = new Dictionary<UnityEngine.Object, Action>();

    public static void Register()
    {
        // Scene names map to builders; these names are what Program passes to Host.Load.
        Host.Register("NewTitle", NewTitle);
        Host.Register("NewFreeMode", NewFreeMode);
        Host.Register("Title", Title);
        // SingleMode alone gets the boss; DefendMode and the old FreeMode build the same scene
        // without one.
        Host.Register("SingleMode", () => OldMode(true));
        Host.Register("DefendMode", () => OldMode(false));
        Host.Register("FreeMode", () => OldMode(false));
    }

    // ================================================================ common
    static Camera MainCamera(Vector3 position)
    {
        var go = Obj("Main Camera", position);
        // A 45 degree downward tilt, so a camera placed above and behind the origin looks down at
        // the play area.
        go.transform.rotation = Quaternion.Euler(45, 0, 0);
        return Add<Camera>(go);
    }

    static void Ground()
    {
        // A 60 by 60 slab one unit thick, centred half a unit down, so its top face lies at y = 0
        // where objects stand.
        Box(Obj("Ground", null, LayerGround), new Vector3(60, 1, 60), new Vector3(0, -0.5f, 0));
        // The walkable layers are the same ground mask that characters and managers search.
        Host.WalkableLayers = Mask(LayerGround);
    }

    static GameObject SoundManager()
    {
        var go = Obj("SoundManager");
        var sound = Add<MaingameSound>(go);
        // The audio sources are set before Widgets, which skips filled fields, so only the
        // remaining clip and other asset fields get blank ones.
        sound.audio_se = Add<AudioSource>(Obj("SE", go.transform));
        sound.audio_bgm = Add<AudioSource>(Obj("BGM", go.transform));
        sound.audio_voice = Add<AudioSource>(Obj("Voice", go.transform));
        Widgets(sound);
        return go;
    }

    static GameObject CanvasPrefab(string name)
    {
        var go = Obj(name);
        Add<Canvas>(go);
        return Prefab(go);
    }

    /// <summary>The old modes' panel has no camera handed to it, so it faces as it stands.</summary>
    static GameObject StatusPanel(bool facesItself)
    {
        var go = Obj("StatusPanel");
        var panel = Add<GUIStatusPanel>(go);
        // The inner Under maps image_life to go_life and the outer adds image_food to go_food.
        Widgets(panel, Under(Under(new Dictionary<string, string>(), "go_life", "image_life"), "go_food", "image_food"));
        // Without facesItself, cameraTransform stays empty here.
        if (facesItself) panel.cameraTransform = go.transform;
        return Prefab(go);
    }

    static GameObject Effect(string name, Action<GameObject> add = null)
    {
        var go = Obj(name);
        // The optional callback adds components before the object becomes a prefab.
        add?.Invoke(go);
        return Prefab(go);
    }

    // ================================================================ characters
    static GameObject Model(string name)
    {
        var go = Obj(name);
        Add<Animator>(go);
        var model = Add<CharacterModelScript>(go);
        // Widgets makes a child for each model field, and the loop below hides every one, so every
        // part starts hidden.
        Widgets(model);
        // Each public field is cast to GameObject, so the model script's public fields must all
        // hold objects.
        foreach (var f in typeof(CharacterModelScript).GetFields()) ((GameObject)f.GetValue(model)).SetActive(false);
        // A separate Body child carries the skinned mesh with one material named Body.
        Add<SkinnedMeshRenderer>(Obj("Body", go.transform), r => r.materials = new[] { Material("Body") });
        return Prefab(go);
    }

    static GameObject Character()
    {
        var go = Obj("Character", null, LayerCharacter);
        // Speed 1.5 with a 0.1 stopping distance; enemies move at 2.
        Add<NavMeshAgent>(go, a => { a.speed = 1.5f; a.stoppingDistance = 0.1f; });
        // Kinematic with rotation frozen, so physics does not push or tip the character.
        Add<Rigidbody>(go, r => { r.isKinematic = true; r.freezeRotation = true; });
        // A 0.6 by 1 by 0.6 box centred half a unit up, so its base rests on the ground's top
        // face.
        Box(go, new Vector3(0.6f, 1, 0.6f), new Vector3(0, 0.5f, 0));
        Add<RiumStatus>(go, s =>
        {
            // Chained assignments set each group together, so lifeMax and life both start at 300
            // and foodMax and food both at 1000.
            s.showStatusPanel = s.showLevel = s.showPower = s.showLife = s.showFood = s.showAge = true;
            s.lifeMax = s.life = 300;
            s.foodMax = s.food = 1000;
            s.power = 50;
            s.regenerateLife = 1;
            s.isLevelUpEnabled = s.isAutoGainlUp = true;
        });
        Add<RiumCharacter>(go, c =>
        {
            // One model per team, each its own prefab from Model.
            c.prefab_modelTeam_0 = Model("Model_Sakamoto");
            c.prefab_modelTeam_1 = Model("Model_Saigou");
            c.groundLayerMask = Mask(LayerGround);
        });
        Add<RiumAttribute>(go);
        return Prefab(go);
    }

    static GameObject Enemy(GameObject go, int team, int life, int power)
    {
        // Works on an existing object and makes no prefab: the boss stays in the scene, while the
        // caller turns rabbits and slimes into prefabs.
        go.layer = LayerEnemy;
        Add<NavMeshAgent>(go, a => a.speed = 2);
        Box(go, new Vector3(0.6f, 0.8f, 0.6f), new Vector3(0, 0.4f, 0));
        // foodMax -1 keeps food out of Screen's output, which shows it only for a positive
        // foodMax.
        Add<RiumStatus>(go, s => { s.team = team; s.lifeMax = s.life = life; s.foodMax = -1; s.power = power; s.showLife = true; });
        Add<RiumEnemy>(go, e =>
        {
            e.searchRadius = 6;
            e.outOfCombatType = RiumEnemy.OutOfCombatType.FREE;
            e.movement = RiumEnemy.Movement.ROAM;
            e.groundLayerMask = Mask(LayerGround);
        });
        // A Model child carries the Animator instead of a model prefab.
        Add<Animator>(Obj("Model", go.transform));
        Add<RiumAttribute>(go);
        return go;
    }

    // ================================================================ items
    static GameObject Item(string name, Vector3 size)
    {
        var go = Obj(name, null, LayerItem);
        // The box is centred at half its height, so an item of any size sits on the ground.
        Box(go, size, new Vector3(0, size.y / 2, 0));
        // Placement size holds half extents: a 1 by 2 by 1 vending machine gets (0.5, 1, 0.5) with
        // offset (0, 1, 0).
        Add<RiumItemPlacement>(go, p => { p.size = size * 0.5f; p.offset = new Vector3(0, size.y / 2, 0); });
        Renderer(go);
        return go;
    }

    static GameObject Done(GameObject go)
    {
        // RiumAttribute is added last on every item, and Carried later looks it up, so an item
        // must pass through Done before Carried.
        Add<RiumAttribute>(go);
        return Prefab(go);
    }

    /// <summary>
    /// Every status built here has foodMax -1 and its panel offset 1.5 units up; panel false turns
    /// off both the panel and the life display.
    /// </summary>
    static RiumStatus Status(GameObject go, int life, bool panel = true)
        => Add<RiumStatus>(go, s => { s.lifeMax = s.life = life; s.foodMax = -1; s.showStatusPanel = s.showLife = panel; s.showOffsetY = 1.5f; });

    static void Loot(GameObject go, RiumTreasureLoot.LootType type)
        => Add<RiumTreasureLoot>(go, t => { t.lootType = type; t.animStateName = new[] { "Action_Loot" }; });

    static GameObject Egg(string name, RiumEgg.GenerateCharacterType type)
    {
        var go = Item(name, Vector3.one * 0.5f);
        // Eggs get 100 life and no status panel.
        Status(go, 100, false);
        Add<RiumEgg>(go, e => e.characterType = type);
        return Done(go);
    }

    static GameObject Food(string name, int life, int foodGain)
    {
        var go = Item(name, Vector3.one * 0.5f);
        Status(go, life);
        // The food's player mask is the Character layer; foodGain comes from the caller, such as 6
        // for Food_Dagashi and 12 for Food_Kinoko.
        Add<RiumFood>(go, f => { f.playerLayerMask = Mask(LayerCharacter); f.foodGain = foodGain; });
        return Done(go);
    }

    static GameObject Exploder(GameObject go)
    {
        // The explosion's mask covers characters, items and enemies, 1024 + 512 + 2048 = 3584,
        // with Effect_Explode as prefab_dead.
        Add<RiumExploder>(go, x => { x.hitLayerMask = Mask(LayerCharacter, LayerItem, LayerEnemy); x.prefab_dead = Effect("Effect_Explode"); });
        return go;
    }

    /// <summary>A vending machine or merukari; the old modes' ones hold no treasure.</summary>
    static GameObject WorkDesk<T>(string name, Vector3 size, RiumTreasureLoot.LootType loot, bool hasLoot) where T : Component
    {
        var go = Item(name, size);
        Status(go, 2000);
        // The work component goes on before the exploder and the optional loot, after the status.
        Add<T>(go);
        Exploder(go);
        if (hasLoot) Loot(go, loot);
        return Done(go);
    }

    static GameObject Vending(bool loot) => WorkDesk<RiumVendingMachine>("Work_Vending", new Vector3(1, 2, 1), RiumTreasureLoot.LootType.VENDING_MACHINE, loot);
    static GameObject Merukari(bool loot) => WorkDesk<RiumMerukari>("Work_Merukari", new Vector3(1.5f, 1, 1), RiumTreasureLoot.LootType.MERUKARI, loot);

    static GameObject CampFire()
    {
        var go = Item("Prop_CampFire", new Vector3(1, 0.5f, 1));
        Status(go, 3000);
        Add<RiumCampFire>(go, c =>
        {
            // The particle system lives on a child object named Particle.
            c.particle_recoverEffect = Add<ParticleSystem>(Obj("Particle", go.transform));
            c.hitLayerMask = Mask(LayerCharacter, LayerItem, LayerEnemy);
            // The heal radius of 3 is five times the burn radius of 0.6.
            c.radiusHeal = 3;
            c.radiusBurn = 0.6f;
            c.healValue = 10;
        });
        return Done(go);
    }

    static GameObject Sword()
    {
        var go = Item("Weapon_Sword", Vector3.one * 0.5f);
        Status(go, 100, false);
        Add<RiumWeapon>(go, w => w.characterLayerMask = Mask(LayerCharacter));
        return Done(go);
    }

    static GameObject Accessory(string name, RiumAccessory.AccsessoyType type)
    {
        var go = Item(name, Vector3.one * 0.5f);
        Status(go, 100, false);
        Add<RiumAccessory>(go, a => { a.accessoryType = type; a.characterLayerMask = Mask(LayerCharacter); });
        return Done(go);
    }

    static GameObject ActionProp(string name, string anim, bool famicom, bool guitar)
    {
        var go = Item(name, Vector3.one);
        // Unlike other items, action props get a mesh filter with an empty named mesh and a
        // NavMeshSourceTag.
        Add<MeshFilter>(go, m => m.sharedMesh = new Mesh { name = name });
        Add<NavMeshSourceTag>(go);
        var point = Obj("ActionPoint", go.transform, LayerActionPoint);
        // The action point sits one unit away along -z, on the ActionPoint layer that
        // FreeModeManager's playerActionPointLayerMask is set to.
        point.transform.localPosition = new Vector3(0, 0, -1);
        Add<SphereCollider>(point, s => { s.radius = 0.3f; s.isTrigger = true; });
        // The two flags come from the caller: Prop_Famicom sets komonoFamicom and Prop_Guitar sets
        // komonoGuitar.
        Add<RiumCharacterActionPoint>(point, a => { a.animStateName = new[] { anim }; a.komonoFamicom = famicom; a.komonoGuitar = guitar; });
        return Done(go);
    }

    static GameObject LootProp(string name, RiumTreasureLoot.LootType type)
    {
        var go = Item(name, Vector3.one);
        Loot(go, type);
        return Done(go);
    }

    static GameObject RigidProp()
    {
        var go = Item("Prop_Ball", Vector3.one * 0.5f);
        // A non-kinematic Rigidbody, unlike the character's, so physics moves the ball.
        Add<Rigidbody>(go);
        Status(go, 500, false);
        Add<RigidObject>(go);
        return Done(go);
    }

    static _ItemData Data(GameObject prefab, ItemSelectGUI.Tab tab, int cost, Action<_ItemData> set = null)
    {
        // Each entry is a new ScriptableObject instance named after its prefab.
        var d = ScriptableObject.CreateInstance<_ItemData>();
        d.name = prefab.name;
        d.prefab_gameObject = prefab;
        d.itemTab = tab;
        d.baseCost = cost;
        d.itemSpace = 1;
        d.itemGUIName = prefab.name;
        d.itemInfo1 = prefab.name + " info";
        d.itemInfo2 = "";
        // The icon is a blank sprite named icon_ plus the prefab name, for example
        // icon_Food_Dagashi.
        d.sprite_icon = Sprite("icon_" + prefab.name);
        // set runs after the defaults, so a caller's value such as allowBuy5 = false or an EGG tag
        // wins.
        set?.Invoke(d);
        return d;
    }

    /// <summary>
    /// A few items in each tab, one of each kind the free mode handles, and real entries up to the
    /// last one that the treasures hand out (138), with one empty slot (130) that no treasure hands out.
    /// </summary>
    static _ItemSetting ItemSetting(GameObject character)
    {
        // The hand-written entries take indexes 0 to 20 in this order, which later becomes their
        // sortingLayer.
        var list = new List<_ItemData>
        {
            Data(Egg("Egg_Sakamoto", RiumEgg.GenerateCharacterType.SAKAMOTO), ItemSelectGUI.Tab.ITEM, 100, d => d.tag = _ItemData.DataTag.EGG),
            Data(Egg("Egg_Saigou", RiumEgg.GenerateCharacterType.SAIGOU), ItemSelectGUI.Tab.ITEM, 100, d => { d.tag = _ItemData.DataTag.EGG; d.unlockStarCost = 1; }),
            Data(Food("Food_Dagashi", 300, 6), ItemSelectGUI.Tab.FOOD, 20),
            Data(Food("Food_Kinoko", 600, 12), ItemSelectGUI.Tab.FOOD, 150, d => d.allowBuy5 = false),
            Data(Food("Food_Onigiri", 300, 8), ItemSelectGUI.Tab.FOOD, 30),
            Data(Vending(true), ItemSelectGUI.Tab.WORK, 200, d => { d.tag = _ItemData.DataTag.WORK_VENDING; d.work = 3; d.happy = 10; }),
            Data(Merukari(true), ItemSelectGUI.Tab.WORK, 500, d => { d.tag = _ItemData.DataTag.WORK_MERUKARI; d.work = 10; d.unlockHappy = 30; }),
            Data(CampFire(), ItemSelectGUI.Tab.PROP, 150, d => d.happy = 20),
            Data(Sword(), ItemSelectGUI.Tab.ITEM, 150),
            Data(Accessory("Accessory_RibbonRed", RiumAccessory.AccsessoyType.RIBBON_RED), ItemSelectGUI.Tab.ITEM, 50),
            Data(Accessory("Accessory_KinokoGreen", RiumAccessory.AccsessoyType.KINOKO_GREEN), ItemSelectGUI.Tab.ITEM, 50, d => d.unlockShishiScore = 100000),
            Data(ActionProp("Prop_Famicom", "Action_PC", true, false), ItemSelectGUI.Tab.WORK, 300, d => { d.tag = _ItemData.DataTag.WORK_FAMICOM; d.work = 2; d.happy = 15; }),
            Data(ActionProp("Prop_Guitar", "Idle_Jump_02", false, true), ItemSelectGUI.Tab.PROP, 120, d => d.happy = 10),
            Data(LootProp("Prop_Reizouko", RiumTreasureLoot.LootType.REIZOUKO), ItemSelectGUI.Tab.PROP, 250, d => d.happy = 5),
            Data(LootProp("Prop_KitchenSink", RiumTreasureLoot.LootType.KITCHEN_SINK), ItemSelectGUI.Tab.PROP, 200),
            Data(LootProp("Prop_KitchenCooktop", RiumTreasureLoot.LootType.KITCHEN_COOKTOP), ItemSelectGUI.Tab.PROP, 200),
            Data(RigidProp(), ItemSelectGUI.Tab.PROP, 40),
            Data(Done(Item("Prop_Tombstone", Vector3.one * 0.5f)), ItemSelectGUI.Tab.PROP, 0, d => d.cannotBuy = true),
            Data(Done(Item("Prop_Secret", Vector3.one)), ItemSelectGUI.Tab.PROP, 80, d => d.isHiddenItem = true),
            Data(Done(Item("Floor_Tatami", new Vector3(1, 0.1f, 1))), ItemSelectGUI.Tab.FLOOR, 30),
            Data(Done(Item("Wall_Shoji", new Vector3(1, 2, 0.1f))), ItemSelectGUI.Tab.WALL, 30),
        };
        // Indexes that treasures hand out; these decorations are hidden and cannot be bought,
        // while the other filler entries stay out of the item menu.
        var found = new HashSet<int> { 120, 121, 122, 123, 124, 125, 126, 127, 128, 133, 134, 135, 136, 137, 138 };
        // Filler runs from index 21 through 138, so the list ends with 139 entries and 138 is the
        // last index.
        for (int i = list.Count; i <= 138; i++)
        {
            // The tab cycles by index: i % 3 of 0, 1, 2 gives FLOOR, PROP, WALL, so Deco_121 is a
            // PROP costing 20 + 121 = 141.
            var tab = new[] { ItemSelectGUI.Tab.FLOOR, ItemSelectGUI.Tab.PROP, ItemSelectGUI.Tab.WALL }[i % 3];
            bool isFound = found.Contains(i);
            // set runs inside Data straight away, so each entry gets its own index's flags:
            // Deco_121 becomes hidden and unbuyable, while Deco_21, a FLOOR costing 41, is only
            // kept out of the menu.
            list.Add(Data(Done(Item("Deco_" + i, Vector3.one)), tab, 20 + i, d => { d.isNotInItemMenu = !isFound; d.isHiddenItem = isFound; d.cannotBuy = isFound; }));
        }
        // sortingLayer is set before slot 130 is cleared, so every other entry keeps its index as
        // its sorting layer.
        for (int i = 0; i < list.Count; i++) list[i].sortingLayer = i;
        // Slot 130 becomes null after its Deco_130 prefab is built, so code reading the list meets
        // one null entry.
        list[130] = null;
        var setting = ScriptableObject.CreateInstance<_ItemSetting>();
        setting.prefab_character = character;
        setting.list = list.ToArray();
        return setting;
    }

    static _PrefabSetting PrefabSetting()
    {
        var setting = ScriptableObject.CreateInstance<_PrefabSetting>();
        setting.prefabList = new[]
        {
            Effect("Effect_Egg"),
            Effect("Effect_Hit"),
            Effect("Effect_KenkaHit", go => Add<EffectKenkaHit>(go)),
            Effect("Prefab_Butterfly", go => Add<ButterflyScript>(go)),
        };
        return setting;
    }

    static FreeModeManager FreeModeManager(GameObject character)
    {
        return Add<FreeModeManager>(Obj("FreeModeManager"), m =>
        {
            // ItemSetting receives the Character prefab and stores it as prefab_character.
            m.itemSetting = ItemSetting(character);
            m.prefabSetting = PrefabSetting();
            m.prefab_SoundManager = Prefab(SoundManager());
            m.prefab_Listener = Prefab(Obj("Listener"));
            // The free mode's status panel is built without facing itself, unlike the old modes'
            // panel from MaingameGUI.
            m.prefab_StatusPanel = StatusPanel(false);
            m.prefab_StatusPanelCanvas = CanvasPrefab("StatusPanelCanvas");
            m.groundLayerMask = Mask(LayerGround);
            m.itemLayerMask = Mask(LayerItem);
            // The enemy mask spans both the Enemy and Character layers, 2048 + 1024 = 3072.
            m.enemyLayerMask = Mask(LayerEnemy, LayerCharacter);
            m.characterLayerMask = Mask(LayerCharacter);
            m.searchStatusLayerMask = Mask(LayerItem);
            m.pickUpItemLayerMask = Mask(LayerItem);
            m.playerActionPointLayerMask = Mask(LayerActionPoint);
        });
    }

    // ================================================================ new title
    static void NewTitle()
    {
        MainCamera(new Vector3(0, 2, -6));
        SoundManager();
        var save = Add<SaveFileManager>(Obj("SaveFileManager"));
        var title = Add<NewTitleScreenScript>(Obj("NewTitleScreen"), t => t.saveFileManager = save);
        Widgets(title);
        // go_menu and go_loading exist only after Widgets, so the texts are added after it; they
        // give Screen something to print.
        Add<Text>(Obj("text_menu", title.go_menu.transform), t => t.text = "Stage 0 / Stage 1 / Delete save / Open save folder / Quit");
        Add<Text>(Obj("text_loading", title.go_loading.transform), t => t.text = "Loading...");
    }

    // ================================================================ free mode
    static void NewFreeMode()
    {
        // Cleared first so handlers from an earlier free mode load do not stay keyed by old
        // widgets.
        OnChanged.Clear();
        var camera = MainCamera(new Vector3(0, 12, -12));
        var cameraController = Add<com.ootii.Cameras.CameraController>(camera.gameObject);
        var light = Add<Light>(Obj("Directional Light"));
        Ground();
        // The character comes before the manager because FreeModeManager passes it on to
        // ItemSetting.
        var character = Character();
        var manager = FreeModeManager(character);

        var player = Obj("FreeModeController");
        var resource = Add<FreeModePlayerResource>(player, r => r.money = 1000);
        var save = Add<SaveFileManager>(player);
        // The controller shares the player object's resource and save manager, and gets a bare
        // Cursor object.
        var controller = Add<FreeModeController>(player, c => { c.cameraGo = camera.gameObject; c.cursor = Obj("Cursor").transform; c.resource = resource; c.saveFileManager = save; });

        var dayCycle = Add<MaingameDayCycle>(Obj("DayCycle"), d => { d.dayLight = light; d.mat_skybox = Material("Skybox"); });

        var canvas = Obj("Canvas");
        Add<Canvas>(canvas);
        var gui = Add<ItemSelectGUI>(Obj("ItemSelectGUI", canvas.transform), g =>
        {
            g.controller = controller;
            g.resource = resource;
            g.itemSetting = manager.itemSetting;
            g.dayCycle = dayCycle;
            g.prefab_itemNode = ItemNode();
        });
        var parents = new Dictionary<string, string>();
        // The map nests panels two deep: text_itemCostX1 sits under go_Buy1_Button, which sits
        // under go_itemPanel.
        Under(parents, "go_itemPanel", "go_itemIconPanel", "image_itemIconLarge", "text_itemCountLarge", "text_itemName", "text_itemInfo1", "text_itemInfo2",
            "go_Buy1_Button", "go_Buy5_Button", "go_ItemLockedPanel", "go_ItemLockedByScorePanel");
        Under(parents, "go_Buy1_Button", "text_itemCostX1");
        Under(parents, "go_Buy5_Button", "text_itemCostX5");
        Under(parents, "go_ItemLockedPanel", "text_unlockStarCost");
        Under(parents, "go_ItemLockedByScorePanel", "text_unlockByScore");
        Under(parents, "go_currentItemPanel", "image_currentItemIcon", "text_currentItemCount");
        Under(parents, "go_toolPanel", "image_toolPickUp", "image_toolViolence", "image_toolAdd", "image_toolRemove");
        Under(parents, "go_gameStatusPanel", "text_shishiCount", "text_score", "text_happy", "image_happyGauge", "text_work", "image_workGauge", "text_hintWork");
        Under(parents, "go_PlayerNoticePanel", "text_playerNotice");
        Under(parents, "go_ConfigPanel", "go_gridButton", "go_gridEnabledButton", "image_config_bgm", "image_config_shadow", "image_config_cameraMode",
            "image_config_grid", "image_config_gridEnabled", "toggle_useEasyPlaceGrid", "toggle_showGrid", "toggle_showTooltip", "toggle_castShadow",
            "slider_volume_master", "slider_volume_bgm", "slider_volume_se", "slider_volume_voice", "slider_cameraMoveSpeed", "slider_cameraRotationSpeed",
            "toggle_cameraInverse_vertical", "toggle_cameraInverse_horizon");
        // Texts and images go under their panels in Widgets' second pass; a button nests under
        // go_itemPanel only if go_itemPanel was made before it in field order.
        Widgets(gui, parents);
        // Each configuration toggle and slider calls Config_OnValueChanged when Program.Set moves
        // it.
        foreach (var widget in new Component[] { gui.toggle_useEasyPlaceGrid, gui.toggle_showGrid, gui.toggle_showTooltip, gui.toggle_castShadow,
            gui.slider_volume_master, gui.slider_volume_bgm, gui.slider_volume_se, gui.slider_volume_voice, gui.slider_cameraMoveSpeed,
            gui.slider_cameraRotationSpeed, gui.toggle_cameraInverse_vertical, gui.toggle_cameraInverse_horizon })
            OnChanged[widget] = gui.Config_OnValueChanged;

        // Cross links are set after Widgets so the GUI and controller each hold the other.
        controller.guiItem = gui;
        manager.itemSelectGUI = gui;
        manager.controller = controller;
        manager.config_controlCastShadowLight = light;

        // Key configuration sits under the config panel that Widgets made.
        var keyConfig = Add<ConfigurableInput_GUI>(Obj("KeyConfig", gui.go_ConfigPanel.transform));
        var nodes = new List<ConfigurableInput_GUI_ControlNode>();
        // One node per action in ConfigurableInput.controlTable, each filled by Widgets and
        // gathered into controlNode in table order.
        foreach (var action in ConfigurableInput.controlTable.Keys)
        {
            var node = Add<ConfigurableInput_GUI_ControlNode>(Obj("Key_" + action, keyConfig.transform), n => n.action = action);
            Widgets(node);
            nodes.Add(node);
        }
        keyConfig.controlNode = nodes.ToArray();

        var mobileOnly = Obj("MobileOnly", canvas.transform);
        var pcOnly = Obj("PCOnly", canvas.transform);
        Add<MobileManager>(Obj("MobileManager"), m =>
        {
            m.go_mobileOnly = new[] { mobileOnly };
            m.go_PCOnly = new[] { pcOnly };
            m.cameraController = cameraController;
            m.inputSource_Mobile = Obj("InputSource_Mobile");
            m.inputSource_PC = Obj("InputSource_PC");
            // go_currentItemPanel was made by Widgets, so it exists here when a RectTransform is
            // added to it.
            m.rect_currentItemPanel = Add<RectTransform>(gui.go_currentItemPanel);
            m.rect_rightIconPanel = Add<RectTransform>(Obj("RightIconPanel", canvas.transform));
            m.unityInputSource_custom = Add<com.ootii.Input.UnityInputSource_Custom>(camera.gameObject);
        });
        Add<MouseInputManager>(Obj("MouseInputManager"), m =>
        {
            m.prefab_Cursor = Prefab(Obj("MouseCursor"));
            m.camera = camera;
            // The mouse hit mask is the ground layer alone, 1 << 8 = 256.
            m.hitLayerMask = Mask(LayerGround);
        });
        Add<AdMob>(Obj("AdMob"));
    }

    static GameObject ItemNode()
    {
        var go = Obj("ItemNode");
        var node = Add<ItemSelect_Node>(go, n => n.number = -1);
        Widgets(node);
        // The GuiHidden child made by Widgets starts hidden.
        node.go_GuiHidden.SetActive(false);
        return Prefab(go);
    }

    // ================================================================ old title
    static void Title()
    {
        MainCamera(new Vector3(0, 2, -6));
        var title = Add<TitleScreenScript>(Obj("Title"), t => t.go_rotate = Obj("Logo"));
        var texts = new List<Text>();
        // The four mode labels become text_mode_0 to text_mode_3, each numbered by how many were
        // added before it.
        foreach (var mode in new[] { "シングル", "防衛", "フリー", "対戦" })
            texts.Add(Add<Text>(Obj("text_mode_" + texts.Count, title.transform), t => t.text = mode));
        title.text_mode = texts.ToArray();
    }

    // ================================================================ old modes
    static GameObject Player(string name, int team, params KeyCode[] keys)
    {
        var go = Obj(name, null, LayerPlayer);
        Add<NavMeshAgent>(go);
        // A 0.5 unit trigger box centred on the player's origin.
        Box(go, new Vector3(0.5f, 0.5f, 0.5f), Vector3.zero, true);
        Add<MaingameController>(go, c =>
        {
            c.teamNumber = c.axisNumber = team;
            // keys is read by position, 0 to 3 for moving, 4 to 7 for items and 8 to 11 for the
            // camera, so each call must pass at least twelve keys.
            c.control_up = keys[0]; c.control_down = keys[1]; c.control_left = keys[2]; c.control_right = keys[3];
            c.control_pickUp = keys[4]; c.control_useItem = keys[5]; c.control_nextItem = keys[6]; c.control_prevItem = keys[7];
            c.control_camera = keys[8]; c.control_cameraReset = keys[9]; c.control_zoomIn = keys[10]; c.control_zoomOut = keys[11];
            // A single-play and a multi-play camera both ride on the player, 12 up and 12 back at
            // a 45 degree tilt, with field of view 40.
            foreach (var cam in new[] { "SinglePlayCamera", "MultiPlayCamera" })
            {
                var camGo = Obj(cam, go.transform);
                camGo.transform.localPosition = new Vector3(0, 12, -12);
                camGo.transform.localRotation = Quaternion.Euler(45, 0, 0);
                var camera = Add<Camera>(camGo, x => x.fieldOfView = 40);
                if (cam == "SinglePlayCamera") c.singlePlayCamera = camera; else c.multiPlayCamera = camera;
            }
            // The cursor renderer sits on a child and gets a material named Cursor.
            c.rendere_cursor = Renderer(Obj("Cursor", go.transform));
            c.tex_cursor = new Texture { name = "tex_cursor" };
            c.tex_cursorDisabled = new Texture { name = "tex_cursorDisabled" };
        });
        return Prefab(go);
    }

    static GameObject MaingameGUI()
    {
        var go = Obj("MaingameGUI");
        var gui = Add<MaingameGUI>(go, g =>
        {
            g.prefab_GUIStatusPanel = StatusPanel(true);
            // One icon per SelectItem value below _MAX, each named itemIcon_ plus that value's
            // enum name.
            g.itemIcon = new Sprite[(int)MaingameController.SelectItem._MAX];
            for (int i = 0; i < g.itemIcon.Length; i++) g.itemIcon[i] = Sprite("itemIcon_" + (MaingameController.SelectItem)i);
        });
        var parents = new Dictionary<string, string>();
        // Each player's item texts and image go under that player's panel; money and timer texts
        // go under their own parents.
        Under(parents, "player1_Panel", "text_p1_itemCost", "image_p1_itemIcon", "text_p1_itemName", "text_p1_itemInfo");
        Under(parents, "player2_Panel", "text_p2_itemCost", "image_p2_itemIcon", "text_p2_itemName", "text_p2_itemInfo");
        Under(parents, "player1_money", "text_p1_money");
        Under(parents, "player2_money", "text_p2_money");
        Under(parents, "timerPanel", "text_timer");
        Widgets(gui, parents);
        // The win, draw and lose texts exist only after Widgets, so their strings are set
        // afterwards.
        gui.text_p1_win.text = "Player 1 wins";
        gui.text_p2_win.text = "Player 2 wins";
        gui.text_drawGame.text = "Draw";
        gui.text_lose.text = "You lose";
        return Prefab(go);
    }

    /// <summary>The single mode's scene (which versus also loads) holds the boss; defend and the old free mode do not.</summary>
    static void OldMode(bool hasBoss)
    {
        // The old modes place no Main Camera of their own; each player prefab carries its cameras.
        Ground();
        Add<Light>(Obj("Directional Light"));
        var character = Character();
        // The free mode's manager and its item settings are built here too.
        FreeModeManager(character);

        GameObject boss = null;
        if (hasBoss)
        {
            // The boss is team 1 with 1500 life and 60 power, fifteen units ahead, and an 8 by 4
            // by 8 restricted area shares its position.
            boss = Enemy(Obj("Boss", new Vector3(0, 0, 15)), 1, 1500, 60);
            // The area's player mask is the Player layer, 1 << 13 = 8192.
            Add<RiumRestrictedArea>(Obj("BossArea", new Vector3(0, 0, 15)), r => { r.playerLayerMask = Mask(LayerPlayer); r.targetTeam = 0; r.size = new Vector3(8, 4, 8); });
        }
        // The combat wall runs the ground's 60-unit length along z at x = 0, between the spawns at
        // x = -6 and 6; being on the ground layer, it is left out of Screen.
        var combatWall = Obj("CombatWall", Vector3.zero, LayerGround);
        Box(combatWall, new Vector3(0.5f, 3, 60), new Vector3(0, 1.5f, 0));

        Add<MaingameManager>(Obj("MaingameManager"), m =>
        {
            m.prefab_SoundManager = Prefab(SoundManager());
            m.prefab_Listener = Prefab(Obj("Listener"));
            m.prefab_StatusPanelCanvas = CanvasPrefab("StatusPanelCanvas");
            m.prefab_MaingameGUI = MaingameGUI();
            m.prefab_Player_1 = Player("Player_1", 0, KeyCode.W, KeyCode.S, KeyCode.A, KeyCode.D, KeyCode.E, KeyCode.Space, KeyCode.X, KeyCode.Z,
                KeyCode.LeftShift, KeyCode.C, KeyCode.R, KeyCode.F);
            m.prefab_Player_2 = Player("Player_2", 1, KeyCode.UpArrow, KeyCode.DownArrow, KeyCode.LeftArrow, KeyCode.RightArrow, KeyCode.Keypad0,
                KeyCode.Keypad1, KeyCode.Keypad3, KeyCode.Keypad2, KeyCode.RightShift, KeyCode.Keypad5, KeyCode.Keypad7, KeyCode.Keypad9);
            m.target_Player1_Spawn = Obj("Player1_Spawn", new Vector3(-6, 0, 0)).transform;
            m.target_Player2_Spawn = Obj("Player2_Spawn", new Vector3(6, 0, 0)).transform;
            m.combatWall = combatWall;
            // singlePlay_go is empty when there is no boss, so it never holds a null.
            m.singlePlay_go = hasBoss ? new[] { boss } : new GameObject[0];
            m.singlePlay_Boss = boss;
            m.multiPlay_go = new[] { Obj("MultiPlayOnly") };
            // Rabbits and slimes are team 2, with 100 life and 20 power against 300 and 40.
            m.prefab_EnemyRabbit = Prefab(Enemy(Obj("Enemy_Rabbit"), 2, 100, 20));
            m.prefab_EnemyPurpleSlime = Prefab(Enemy(Obj("Enemy_PurpleSlime"), 2, 300, 40));
            m.defendEnemySpawnPoint = Obj("EnemySpawnPoint", new Vector3(0, 0, 12)).transform;
            m.groundLayerMask = Mask(LayerGround);
            m.itemLayerMask = Mask(LayerItem);
            m.enemyLayerMask = Mask(LayerEnemy, LayerCharacter);
            m.characterLayerMask = Mask(LayerCharacter);
            m.searchStatusLayerMask = Mask(LayerItem);
            m.pickUpItemLayerMask = Mask(LayerItem);

            m.prefab_Character = character;
            // Carried needs RiumAttribute, which Done already added inside Egg, Food and the other
            // builders.
            m.prefab_Egg = Carried(Egg("Egg", RiumEgg.GenerateCharacterType.TEAM_CHARACTER));
            m.prefab_Food = Carried(Food("Food", 300, 6));
            m.prefab_Food_2 = Carried(Food("Food_2", 600, 12));
            m.prefab_VendingMachine = Carried(Vending(false));
            m.prefab_Merukari = Carried(Merukari(false));
            m.prefab_CampFire = Carried(CampFire());
            m.prefab_WeaponSword = Carried(Sword());
            m.prefab_FlameThrower = Carried(FlameThrower());
            // LevelLimit is an effect prefab carrying a 1000-life status with its panel.
            m.prefab_LevelLimit = Effect("LevelLimit", go => Status(go, 1000));
            m.prefab_Deco_Tomb = Effect("Deco_Tomb");
            m.prefab_Butterfly = Effect("Butterfly", go => Add<ButterflyScript>(go));
            m.prefab_Effect_MoveTo = Effect("Effect_MoveTo");
            m.prefab_Effect_LevelUp = Effect("Effect_LevelUp");
            m.prefab_Effect_Hit = Effect("Effect_Hit");
            m.prefab_Effect_KenkaHit = Effect("Effect_KenkaHit", go => Add<EffectKenkaHit>(go));
            m.prefab_Effect_EnemyDeath = Effect("Effect_EnemyDeath");
            m.prefab_Effect_Egg = Effect("Effect_Egg");
        });
    }

    /// <summary>An old mode's bought item, which its player may pick up and carry.</summary>
    static GameObject Carried(GameObject prefab)
    {
        // GetComponent finds nothing on a prefab that skipped Done.
        prefab.GetComponent<RiumAttribute>().allyCanPickUp = true;
        return prefab;
    }

    static GameObject FlameThrower()
    {
        var go = Item("FlameThrower", Vector3.one * 0.5f);
        Status(go, 1000);
        Exploder(go);
        // FireStart at the object's origin and FireEnd three units forward mark the ends of the
        // flame.
        var start = Obj("FireStart", go.transform);
        var end = Obj("FireEnd", go.transform);
        end.transform.localPosition = new Vector3(0, 0, 3);
        Add<RiumFlameThrower>(go, f =>
        {
            // Only the Enemy layer is hit, unlike the exploder on the same object, which also hits
            // characters and items.
            f.hitLayerMask = Mask(LayerEnemy);
            f.partcle_flame = Add<ParticleSystem>(start);
            f.fireStart = start.transform;
            f.fireEnd = end.transform;
            f.radiusBurn = 0.5f;
        });
        return Done(go);
    }
}
