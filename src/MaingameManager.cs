/*
 * Runs one match scene. Awake registers the component as the static instance, empties the per-team
 * tracking lists and instantiates the GUI, sound, listener and both player prefabs. Start then
 * uses the static gameMode to pick the music, cameras and spawn positions, and to decide which
 * scene objects are kept. FixedUpdate advances the mode's state machine, and every mode except
 * FREE waits 250 steps after the end before loading the Title scene. Generate spawns objects,
 * assigns their team and records them in lists where team 0 maps to player1_* and team 1 to
 * player2_*; the *RemoveList methods remove entries again, and the GetNearest queries share one
 * collider buffer.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;
using System;
using System.Collections.Generic; //C#のジェネリックを利用可能にする
public class MaingameManager : MonoBehaviour {
    /// <summary>
    /// Set in Awake and returned by Get, so it refers to the most recently awakened manager.
    /// </summary>
    public static MaingameManager _maingameManager;
    [Header("=== Maingame Prefab ===")]
    public GameObject prefab_SoundManager;
    public GameObject prefab_Listener;
    public GameObject prefab_StatusPanelCanvas;
    public GameObject prefab_MaingameGUI;
    public GameObject prefab_Player_1;
    public GameObject prefab_Player_2;
    [Header("=== Maingame Setting ===")]
    public static GameMode gameMode = GameMode.SINGLE_DEFEND;
    public Transform target_Player1_Spawn;
    public Transform target_Player2_Spawn;
    /// <summary>
    /// Build-phase length in seconds for VERSUS, copied into gameTimerSec in Start. The countdown
    /// drops one unit every 50 FixedUpdate steps, so with Unity's default 0.02 s fixed timestep 300
    /// lasts about five minutes before combat begins.
    /// </summary>
    public static int config_versusTimeLimit = 300;
    [Header("=== Auto ===")]
    public MaingameGUI _gui;
    public Camera singlePlay_camera;
    public Camera player1_camera;
    public Camera player2_camera;
    public GameObject player1_go;
    public GameObject player2_go;
    [Header("=== Single Play ===")]
    public GameObject combatWall;
    /// <summary>
    /// Destroyed in VERSUS, while multiPlay_go is destroyed in SINGLE and SINGLE_DEFEND. FREE keeps
    /// both sets.
    /// </summary>
    public GameObject[] singlePlay_go;
    /// <summary>
    /// SINGLE ends once this reference compares equal to null, which Unity reports for a destroyed
    /// object as well as for an unassigned field.
    /// </summary>
    public GameObject singlePlay_Boss;
    [Header("=== Multi Play ===")]
    public GameObject[] multiPlay_go;
    [Header("=== State ===")]
    public bool isBeginCombat = false;
    public bool isCombatMode = false;
    public bool isEndGame = false;
    /// <summary>
    /// Both win flags can become true on the same step, and the ending then shows the draw text.
    /// </summary>
    public bool winPlayer1 = false;
    public bool winPlayer2 = false;
    /// <summary>
    /// Per-team registries filled by Generate and reduced by the *RemoveList methods. The defend
    /// loss check and the VERSUS elimination check read the character and egg counts.
    /// </summary>
    public List<RiumCharacter> player1_character;
    public List<RiumCharacter> player2_character;
    public List<RiumEgg> player1_egg;
    public List<RiumEgg> player2_egg;
    public List<RiumStatus> player1_vending;
    public List<RiumStatus> player2_vending;
    public List<RiumStatus> player1_merukari;
    public List<RiumStatus> player2_merukari;
    public List<RiumStatus> player1_campFire;
    public List<RiumStatus> player2_campFire;
    public List<RiumStatus> player1_levelLimit;
    public List<RiumStatus> player2_levelLimit;
    [Header("=== Timer ===")]
    public bool isTimeOver = false;
    public int gameTimerSec;
    /// <summary>
    /// Counts FixedUpdate steps from 0 to 49. The countdown ticks when it passes 49 and it is reset
    /// to 0, so gameTimerSec drops once every 50 steps.
    /// </summary>
    public int gameTimerFrame;
    [Header("=== DefendMode ===")]
    public bool isDefendEnd = false;
    public bool isDefendProgress = false;
    /// <summary>
    /// Index of the current wave, from 0 to 3. A value of 4 means every wave has been cleared.
    /// </summary>
    public int defendMode_Wave = 0;
    /// <summary>
    /// Countdown in seconds before each defend wave. Start sets it for the first wave and the
    /// wave-clear branch sets it again.
    /// </summary>
    const int defendMode_WaveTime = 60;
    public GameObject prefab_EnemyRabbit;
    public GameObject prefab_EnemyPurpleSlime;
    public Transform defendEnemySpawnPoint;
    /// <summary>
    /// Cleared and refilled at each wave spawn. Destroyed enemies stay in the list but test false,
    /// and the all-killed check relies on that.
    /// </summary>
    public List<RiumEnemy> defendWaveEnemy;
    [Header("=== LayerMask ===")]
    public LayerMask groundLayerMask;
    public LayerMask itemLayerMask;
    public LayerMask enemyLayerMask;
    public LayerMask characterLayerMask;
    public LayerMask searchStatusLayerMask;
    public LayerMask pickUpItemLayerMask;
    /// <summary>
    /// One buffer of 100 colliders shared by every GetNearest query. OverlapSphereNonAlloc fills at
    /// most that many, so colliders beyond the first 100 are not considered.
    /// </summary>
    Collider[] raycastBuffer;
    [Header("=== Prefab ===")]
    public GameObject prefab_Character;
    public GameObject prefab_Egg;
    public GameObject prefab_Food;
    public GameObject prefab_Food_2;
    public GameObject prefab_VendingMachine;
    public GameObject prefab_Merukari;
    public GameObject prefab_CampFire;
    public GameObject prefab_WeaponSword;
    public GameObject prefab_FlameThrower;
    public GameObject prefab_LevelLimit;
    public GameObject prefab_Deco_Tomb;
    public GameObject prefab_Butterfly;
    public GameObject prefab_Effect_MoveTo;
    public GameObject prefab_Effect_LevelUp;
    public GameObject prefab_Effect_Hit;
    public GameObject prefab_Effect_KenkaHit;
    public GameObject prefab_Effect_EnemyDeath;
    public GameObject prefab_Effect_Egg;
    /// <summary>
    /// Step counters for the 250-step fanfare delay and the 250-step ending delay.
    /// </summary>
    int beginCombatCount = 0;
    int endGameCount = 0;
    /// <summary>
    /// Ring buffer of the most recent tomb decorations. tombStoneCount is the next slot to write
    /// and wraps at tombStoneMax.
    /// </summary>
    GameObject[] go_tombStone;
    int tombStoneCount;
    int tombStoneMax = 30;
    //Create
    void Awake()
    {
        // The buffers are allocated before anything else so that queries and tomb spawns work from
        // the first frame.
        raycastBuffer = new Collider[100];
        go_tombStone = new GameObject[tombStoneMax];
        _maingameManager = this;
        // Public lists are serialized with the scene. Clearing them drops any stored entries so
        // the counts start at zero for the elimination and defend checks.
        player1_character.Clear();
        player2_character.Clear();
        player1_egg.Clear();
        player2_egg.Clear();
        player1_vending.Clear();
        player2_vending.Clear();
        player1_merukari.Clear();
        player2_merukari.Clear();
        player1_campFire.Clear();
        player2_campFire.Clear();
        player1_levelLimit.Clear();
        player2_levelLimit.Clear();
        //Gui Prefab
        GameObject statusPanelCanvas = Instantiate(prefab_StatusPanelCanvas);
        GameObject maingameGui = Instantiate(prefab_MaingameGUI);     
        //SoundManager
        Instantiate(prefab_SoundManager);
        Instantiate(prefab_Listener);
        //Player
        player1_go = Instantiate(prefab_Player_1);
        player2_go = Instantiate(prefab_Player_2);
        _gui = maingameGui.GetComponent<MaingameGUI>();
        _gui.statusPanelCanavs = statusPanelCanvas.GetComponent<Canvas>();
        // SINGLE_DEFEND shares the SINGLE panel layout, VERSUS uses MULTI and FREE its own. These
        // checks run after _gui is assigned above, as they depend on it.
        if (gameMode == GameMode.SINGLE)
        {
            _gui.SetPlayerPanelMode(MaingameGUI.PlayerPanelMode.SINGLE);
        }
        if(gameMode == GameMode.SINGLE_DEFEND)
        {
            _gui.SetPlayerPanelMode(MaingameGUI.PlayerPanelMode.SINGLE);
        }
        if (gameMode == GameMode.VERSUS)
        {
            _gui.SetPlayerPanelMode(MaingameGUI.PlayerPanelMode.MULTI);
        }
        if (gameMode == GameMode.FREE)
        {
            _gui.SetPlayerPanelMode(MaingameGUI.PlayerPanelMode.FREE);
        }
    }
    //Start
    void Start()
    {
        //Sound
        if (gameMode == GameMode.SINGLE)
        {
            // SINGLE and VERSUS use the NORMAL track and SINGLE_DEFEND uses DEFEND. FREE passes
            // 0.65 rather than 1 as the second argument.
            MaingameSound.Get().PlayBGM(MaingameSound.BGMType.NORMAL, 1);
        }
        if (gameMode == GameMode.SINGLE_DEFEND)
        {
            MaingameSound.Get().PlayBGM(MaingameSound.BGMType.DEFEND, 1);
        }
        if (gameMode == GameMode.VERSUS)
        {
            MaingameSound.Get().PlayBGM(MaingameSound.BGMType.NORMAL, 1);
        }
        if (gameMode == GameMode.FREE)
        {
            MaingameSound.Get().PlayBGM(MaingameSound.BGMType.FREE, 0.65f);
        }
        // Both player objects exist at this point because Awake instantiated them. The GUI gets
        // both controllers even in modes where player 2 is disabled.
        MaingameController player1_ctrl = player1_go.GetComponent<MaingameController>();
        MaingameController player2_ctrl = player2_go.GetComponent<MaingameController>();
        _gui.player_1 = player1_ctrl;
        _gui.player_2 = player2_ctrl;
        // Spawn targets are optional. A missing Transform tests false, and the player then keeps
        // its prefab position.
        if(target_Player1_Spawn)
        {
            player1_ctrl.SetPosition(target_Player1_Spawn.position);
        }
        if(target_Player2_Spawn)
        {
            player2_ctrl.SetPosition(target_Player2_Spawn.position);
        }
        // Single-player setup: multiplayer-only scene objects are destroyed and player 1 switches
        // to its single-play camera.
        if (gameMode == GameMode.SINGLE || gameMode == GameMode.SINGLE_DEFEND)
        {
            for (int i=0;i< multiPlay_go.Length;i++)
            {
                Destroy(multiPlay_go[i].gameObject);
            }
            player1_ctrl.singlePlayCamera.gameObject.SetActive(true);
            player1_ctrl.multiPlayCamera.gameObject.SetActive(false);
            // Player 1 is moved onto player 2's position, which is player 2's spawn point if one
            // was set, before player 2 is deactivated. This overrides the SetPosition call made
            // above.
            player1_go.transform.position = player2_go.transform.position;
            player2_go.SetActive(false);
            if (combatWall)
            {
                combatWall.SetActive(false);
            }
            // SINGLE_DEFEND shows the countdown for the first wave. SINGLE hides the timer because
            // its end depends only on the boss.
            if (gameMode == GameMode.SINGLE_DEFEND)
            {
                gameTimerSec = MaingameManager.defendMode_WaveTime;
                _gui.ShowTimer(true);
            }
            else
            {
                _gui.ShowTimer(false);
            }
            player1_ctrl.controlCamera = player1_ctrl.singlePlayCamera;
        }
        else if(gameMode == GameMode.FREE)
        {
            player1_ctrl.singlePlayCamera.gameObject.SetActive(true);
            player1_ctrl.multiPlayCamera.gameObject.SetActive(false);
            player2_go.SetActive(false);
            _gui.ShowTimer(false);
            player1_ctrl.controlCamera = player1_ctrl.singlePlayCamera;
        }
        else if (gameMode == GameMode.VERSUS)
        {
            // VERSUS setup destroys the single-player objects, raises combatWall for the build
            // phase and gives each player its own multiplayer camera.
            for (int i = 0; i < singlePlay_go.Length; i++)
            {
                Destroy(singlePlay_go[i].gameObject);
            }
            player1_ctrl.singlePlayCamera.gameObject.SetActive(false);
            if (combatWall)
            {
                combatWall.SetActive(true);
            }
            gameTimerSec = config_versusTimeLimit;
            _gui.ShowTimer(true);
            player1_ctrl.multiPlayCamera.gameObject.SetActive(true);
            player2_ctrl.multiPlayCamera.gameObject.SetActive(true);
            player1_ctrl.controlCamera = player1_ctrl.multiPlayCamera;
            player2_ctrl.controlCamera = player2_ctrl.multiPlayCamera;
        }
        // The defend state is reset in every mode. The GUI then shows the initial timer value,
        // which for SINGLE and FREE is whatever gameTimerSec already holds.
        isDefendEnd = false;
        isDefendProgress = false;
        defendMode_Wave = 0;
        _gui.UpdateTimer(gameTimerSec);
    }
    //Update
    private void FixedUpdate()
    {
        // GetKey is true while Escape is held, so the scene reloads Title on any step of any mode.
        if (Input.GetKey(KeyCode.Escape))
        {
            SceneManager.LoadScene("Title");
        }
        if (gameMode == GameMode.SINGLE)
        {
            // The win sound and text play only on the step where endGameCount is 0. The counter
            // then rises by one per step, and Title loads on the step that finds it at 250, which
            // is the 251st step after the boss is gone.
            if (singlePlay_Boss == null)
            {
                if (endGameCount == 0)
                {
                    MaingameSound.Get().StopBGM();
                    MaingameSound.Get().PlaySE(MaingameSound.SEType.END_GAME, 1);
                    _gui.ShowWinText(MaingameGUI.WinTextType.PLAYER_1);
                }
                if (endGameCount >= 250)
                {
                    endGameCount = 0;
                    SceneManager.LoadScene("Title");
                }
                else
                {
                    endGameCount++;
                }
            }
        }
        else if(gameMode == GameMode.SINGLE_DEFEND)
        {
            // Ending sequence with the same 250-step delay as SINGLE. The win or loss text was
            // already shown where isDefendEnd was set.
            if(isDefendEnd)
            {
                if (endGameCount == 0)
                {
                    MaingameSound.Get().StopBGM();
                    MaingameSound.Get().PlaySE(MaingameSound.SEType.END_GAME, 1);
                }
                if (endGameCount >= 250)
                {
                    endGameCount = 0;
                    SceneManager.LoadScene("Title");
                }
                else
                {
                    endGameCount++;
                }
            }
            else if(!isDefendProgress)
            {
                // Countdown before a wave. Starting at 60, the timer reaches 0 after 60 ticks of
                // 50 steps each, and the following tick sees 0 and spawns the wave. The wave
                // therefore appears on the 61st tick, and that tick still refreshes the GUI.
                if (gameTimerFrame >= 49)
                {
                    gameTimerFrame = 0;
                    if (gameTimerSec <= 0)
                    {
                        isDefendProgress = true;
                        DefendMode_WaveEnemySpawn();
                    }
                    else
                    {
                        gameTimerSec--;
                    }
                    _gui.UpdateTimer(gameTimerSec);
                }
                else
                {
                    gameTimerFrame++;
                }
            }
            else
            {
                // The all-killed test comes first, so clearing the last enemy on the same step the
                // last character dies counts as a cleared wave.
                if(DefendMode_CheckAllEnemyKilled())
                {
                    defendMode_Wave++;
                    // Waves 0 to 3 are spawned. Clearing wave 3 raises the counter to 4 and wins,
                    // and any earlier clear restarts the 60-second countdown. gameTimerFrame is
                    // not reset, so the first tick can arrive early.
                    if(defendMode_Wave >= 4)
                    {
                        isDefendEnd = true;
                        _gui.ShowWinText(MaingameGUI.WinTextType.PLAYER_1);
                    }
                    else
                    {
                        isDefendProgress = false;
                        gameTimerSec = MaingameManager.defendMode_WaveTime;
                    }
                }
                else if(DefendMode_CheckAllCharacterKilled())
                {
                    isDefendEnd = true;
                    _gui.ShowWinText(MaingameGUI.WinTextType.PLAYER_TIMEOVER);
                }
            }
        }
        else if(gameMode == GameMode.FREE)
        {

        }
        else if (gameMode == GameMode.VERSUS)
        {
            // Ending sequence for VERSUS. The win text is chosen from the two flags on the step
            // where endGameCount is 0, and Title loads 250 steps later.
            if(isEndGame)
            {
                if (endGameCount == 0)
                {
                    MaingameSound.Get().StopBGM();
                    MaingameSound.Get().PlaySE(MaingameSound.SEType.END_GAME, 1);
                    if (winPlayer1 && winPlayer2)
                    {
                        _gui.ShowWinText(MaingameGUI.WinTextType.DOROWU);
                    }
                    else if (winPlayer1)
                    {
                        _gui.ShowWinText(MaingameGUI.WinTextType.PLAYER_1);
                    }
                    else if(winPlayer2)
                    {
                        _gui.ShowWinText(MaingameGUI.WinTextType.PLAYER_2);
                    }
                }
                if(endGameCount >= 250)
                {
                    endGameCount = 0;
                    SceneManager.LoadScene("Title");
                }
                else
                {
                    endGameCount++;
                }
            }
            else
            {
                if (isCombatMode)
                {
                    // Both checks run independently, so two empty teams on the same step set both
                    // win flags and produce the draw text.
                    if (player1_character.Count == 0)
                    {
                        winPlayer2 = true;
                        isEndGame = true;
                    }
                    if (player2_character.Count == 0)
                    {
                        winPlayer1 = true;
                        isEndGame = true;
                    }
                }
                // Waits 250 steps after BeginCombatMode before combat music and elimination checks
                // start. SetToCombatMode clears isBeginCombat, so this runs only once.
                if (isBeginCombat)
                {
                    if (beginCombatCount >= 250)
                    {
                        SetToCombatMode();
                    }
                    else
                    {
                        beginCombatCount++;
                    }
                }
                if (!isTimeOver)
                {
                    // Same 50-step tick as the defend countdown. With 300 seconds, the 301st tick
                    // finds 0, stops the countdown through isTimeOver and starts the combat
                    // fanfare.
                    if (gameTimerFrame >= 49)
                    {
                        gameTimerFrame = 0;
                        if (gameTimerSec <= 0)
                        {
                            isTimeOver = true;
                            BeginCombatMode();
                        }
                        else
                        {
                            gameTimerSec--;
                        }
                        _gui.UpdateTimer(gameTimerSec);
                    }
                    else
                    {
                        gameTimerFrame++;
                    }
                }
            }
        }
    }

    public void DefendMode_WaveEnemySpawn()
    {
        // Clearing first stops destroyed entries from the previous wave counting toward this one.
        defendWaveEnemy.Clear();
        // Wave sizes: wave 0 has 4 rabbits, wave 1 has 8, wave 2 has 8 rabbits and 2 slimes (10),
        // and wave 3 has 8 rabbits and 6 slimes (14). Any other wave value spawns nothing, which
        // leaves the list empty.
        if (defendMode_Wave == 0)
        {
            for (int i = 0; i < 4; i++)
            {
                DefendMode_EnemySpawn(EnemyType.RABBIT);
            }
        }
        if (defendMode_Wave == 1)
        {
            for (int i = 0; i < 8; i++)
            {
                DefendMode_EnemySpawn(EnemyType.RABBIT);
            }
        }
        if (defendMode_Wave == 2)
        {
            for (int i = 0; i < 8; i++)
            {
                DefendMode_EnemySpawn(EnemyType.RABBIT);
            }
            for (int i = 0; i < 2; i++)
            {
                DefendMode_EnemySpawn(EnemyType.PURPLE_SLIME);
            }
        }
        if (defendMode_Wave == 3)
        {
            for (int i = 0; i < 8; i++)
            {
                DefendMode_EnemySpawn(EnemyType.RABBIT);
            }
            for (int i = 0; i < 6; i++)
            {
                DefendMode_EnemySpawn(EnemyType.PURPLE_SLIME);
            }
        }
    }
    /// <summary>
    /// True when every tracked enemy tests false, meaning it is destroyed or missing. An empty list
    /// also returns true, so a wave that spawned nothing counts as cleared on the next step.
    /// </summary>
    public bool DefendMode_CheckAllEnemyKilled()
    {
        for (int i = 0; i < defendWaveEnemy.Count; i++)
        {
            if (defendWaveEnemy[i])
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Looks only at team 0's lists, because defend mode has a single player. Counting eggs means a
    /// team with only eggs left has not lost.
    /// </summary>
    public bool DefendMode_CheckAllCharacterKilled()
    {
        if (player1_character.Count + player1_egg.Count == 0)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Every enemy starts at the same spawn point with searchRadius 50, and it is added to
    /// defendWaveEnemy so the wave-clear check can see it.
    /// </summary>
    public RiumEnemy DefendMode_EnemySpawn(EnemyType type)
    {
        Vector3 pos = defendEnemySpawnPoint.position;
        GameObject g = null;
        if (type == EnemyType.RABBIT)
        {
            g = Instantiate(prefab_EnemyRabbit, pos, Quaternion.identity);
        }
        else if (type == EnemyType.PURPLE_SLIME)
        {
            g = Instantiate(prefab_EnemyPurpleSlime, pos, Quaternion.identity);
        }
        RiumEnemy e = g.GetComponent<RiumEnemy>();
        e.SetPosition(pos);
        e.searchRadius = 50;
        defendWaveEnemy.Add(e);
        return e;
    }

    /// <summary>
    /// Called when the VERSUS timer runs out. It lowers the wall, swaps the music for the trumpet
    /// and starts the 250-step fanfare counter that leads to SetToCombatMode.
    /// </summary>
    public void BeginCombatMode()
    {
        combatWall.SetActive(false);
        MaingameSound.Get().StopBGM();
        MaingameSound.Get().PlaySE(MaingameSound.SEType.COMBAT_TRUMPET, 1);
        isBeginCombat = true;
        beginCombatCount = 0;
    }

    /// <summary>
    /// Final step of the transition. After this, FixedUpdate's elimination check can end the match.
    /// </summary>
    public void SetToCombatMode()
    {
        MaingameSound.Get().PlayBGM(MaingameSound.BGMType.COMBAT, 1);
        isBeginCombat = false;
        isCombatMode = true;
    }
    /// <summary>
    /// Casts straight down from 50 units above pos for 55 units, so it only finds ground between 50
    /// above and 5 below pos. For example, pos.y = 2 casts from 52 down to -3. On a miss it returns
    /// false with hitPos set to Vector3.zero.
    /// </summary>
    public bool GetSurface(Vector3 pos, out Vector3 hitPos)
    {
        RaycastHit hitInfo;
        float cameraHigh = 50;
        float cameraFieldMax = 5;
        Vector3 raycastSource = new Vector3(pos.x, pos.y + cameraHigh, pos.z);
        bool isHit = Physics.Raycast(raycastSource, Vector3.down, out hitInfo, cameraHigh + cameraFieldMax, groundLayerMask);
        if (isHit)
        {
            hitPos = hitInfo.point;
            return true;
        }
        hitPos = Vector3.zero;
        return false;
    }
    /// <summary>
    /// Returns the closest RiumStatus on characterLayerMask whose team equals team, or null if
    /// there is none. Because the comparison uses &gt;=, a tie goes to the collider found later in
    /// the buffer.
    /// </summary>
    public RiumStatus GetNearestCharacter(Vector3 pos, float radius, int team)
    {
        float nearestDistance = float.PositiveInfinity;
        RiumStatus nearest = null;
        int size = Physics.OverlapSphereNonAlloc(pos, radius, raycastBuffer, characterLayerMask);
        for (int i = 0; i < size; i++)
        {
            RiumStatus status = raycastBuffer[i].transform.GetComponent<RiumStatus>();
            if (status && status.team == team)
            {
                var distance = Vector3.Distance(pos, raycastBuffer[i].transform.position);
                if (nearestDistance >= distance)
                {
                    nearestDistance = distance;
                    nearest = status;
                }
            }
        }
        return nearest;
    }
    /// <summary>
    /// Same search as GetNearestCharacter, but for RiumCharacter components on myTeam, and it skips
    /// the caller passed as me.
    /// </summary>
    public RiumCharacter GetNearestAllyCharacter(Vector3 pos, float radius, int myTeam, RiumCharacter me)
    {
        float nearestDistance = float.PositiveInfinity;
        RiumCharacter nearest = null;
        int size = Physics.OverlapSphereNonAlloc(pos, radius, raycastBuffer, characterLayerMask);
        for (int i = 0; i < size; i++)
        {
            RiumCharacter character = raycastBuffer[i].transform.GetComponent<RiumCharacter>();
            if (character && character != me && character.GetStatus().team == myTeam)
            {
                var distance = Vector3.Distance(pos, raycastBuffer[i].transform.position);
                if (nearestDistance >= distance)
                {
                    nearestDistance = distance;
                    nearest = character;
                }
            }
        }
        return nearest;
    }

    /// <summary>
    /// Uses searchStatusLayerMask instead of the character mask, so any same-team RiumStatus on
    /// those layers can match, except me.
    /// </summary>
    public RiumStatus GetNearestAllyStatus(Vector3 pos, float radius, int myTeam, RiumStatus me)
    {
        float nearestDistance = float.PositiveInfinity;
        RiumStatus nearest = null;
        int size = Physics.OverlapSphereNonAlloc(pos, radius, raycastBuffer, searchStatusLayerMask);
        for (int i = 0; i < size; i++)
        {
            RiumStatus status = raycastBuffer[i].transform.GetComponent<RiumStatus>();
            if (status && status != me && status.team == myTeam)
            {
                var distance = Vector3.Distance(pos, raycastBuffer[i].transform.position);
                if (nearestDistance >= distance)
                {
                    nearestDistance = distance;
                    nearest = status;
                }
            }
        }
        return nearest;
    }
    /// <summary>
    /// Only food whose status team equals myTeam qualifies, which means food belongs to a team
    /// rather than being shared.
    /// </summary>
    public RiumFood GetNearestFood(Vector3 pos, float radius, int myTeam)
    {
        float nearestDistance = float.PositiveInfinity;
        RiumFood nearest = null;
        int size = Physics.OverlapSphereNonAlloc(pos, radius, raycastBuffer, itemLayerMask);
        for (int i = 0; i < size; i++)
        {
            RiumFood food = raycastBuffer[i].transform.GetComponent<RiumFood>();
            if (food && food.GetStatus().team == myTeam)
            {
                var distance = Vector3.Distance(pos, raycastBuffer[i].transform.position);
                if (nearestDistance >= distance)
                {
                    nearestDistance = distance;
                    nearest = food;
                }
            }
        }
        return nearest;
    }
    /// <summary>
    /// Matches any RiumStatus on enemyLayerMask whose team differs from myTeam. This includes wave
    /// enemies, whose team comes from their prefab because DefendMode_EnemySpawn never sets one.
    /// </summary>
    public RiumStatus GetNearestEnemy(Vector3 pos, float radius, int myTeam)
    {
        float nearestDistance = float.PositiveInfinity;
        RiumStatus nearest = null;
        int size = Physics.OverlapSphereNonAlloc(pos, radius, raycastBuffer, enemyLayerMask);
        for (int i = 0; i < size; i++)
        {
            RiumStatus status = raycastBuffer[i].transform.GetComponent<RiumStatus>();
            if (status && status.team != myTeam)
            {
                var distance = Vector3.Distance(pos, raycastBuffer[i].transform.position);
                if (nearestDistance >= distance)
                {
                    nearestDistance = distance;
                    nearest = status;
                }
            }
        }
        return nearest;
    }
    /// <summary>
    /// Picks the nearest RiumAttribute on pickUpItemLayerMask that has either allyCanPickUp or
    /// everyPlayerCanPickUp set. Neither flag is compared with the team argument.
    /// </summary>
    public RiumAttribute GetNearestAllayCanPickUp(Vector3 pos, float radius, int team)
    {
        float nearestDistance = float.PositiveInfinity;
        RiumAttribute nearest = null;
        int size = Physics.OverlapSphereNonAlloc(pos, radius, raycastBuffer, pickUpItemLayerMask);
        for (int i = 0; i < size; i++)
        {
            RiumAttribute attribute = raycastBuffer[i].transform.GetComponent<RiumAttribute>();
            if (attribute)
            {
                if (attribute.allyCanPickUp || attribute.everyPlayerCanPickUp)
                {
                    var distance = Vector3.Distance(pos, raycastBuffer[i].transform.position);
                    if (nearestDistance >= distance)
                    {
                        nearestDistance = distance;
                        nearest = attribute;
                    }
                }
            }
        }
        return nearest;
    }
    //prefabGenerate
    public GameObject Generate(Vector3 pos, ObjectType type, int team, Transform reference = null)
    {
        GameObject newObj = null;
        RiumStatus newObj_status = null;
        Quaternion rotate;
        if (reference)
        {
            rotate = reference.rotation;
        }
        else
        {
            rotate = Quaternion.identity;
        }
        //Create Object
        if (type == ObjectType.CHARACTER || type == ObjectType.CHARACTER_SAKAMOTO || type == ObjectType.CHARACTER_SAIGOU)
        {
            newObj = Instantiate(prefab_Character);
        }
        if (type == ObjectType.EGG || type == ObjectType.EGG_SAKAMOTO || type == ObjectType.EGG_SAIGOU)
        {
            newObj = Instantiate(prefab_Egg, pos, rotate);
        }
        if (type == ObjectType.FOOD)
        {
            newObj = Instantiate(prefab_Food, pos, rotate);
        }
        else if (type == ObjectType.FOOD_2)
        {
            newObj = Instantiate(prefab_Food_2, pos, rotate);
        }
        else if (type == ObjectType.VENDING_MACHINE)
        {
            newObj = Instantiate(prefab_VendingMachine, pos, rotate);
        }
        else if (type == ObjectType.MERUKARI)
        {
            newObj = Instantiate(prefab_Merukari, pos, rotate);
        }
        else if (type == ObjectType.CAMPFIRE)
        {
            newObj = Instantiate(prefab_CampFire, pos, rotate);
        }
        else if (type == ObjectType.WEAPON_SWORD)
        {
            newObj = Instantiate(prefab_WeaponSword, pos, rotate);
        }
        else if (type == ObjectType.FLAMETHROWER)
        {
            newObj = Instantiate(prefab_FlameThrower, pos, rotate);
        }
        else if (type == ObjectType.LEVEL_LIMIT)
        {
            newObj = Instantiate(prefab_LevelLimit, pos, rotate);
        }
        else if (type == ObjectType.DECO_TOMB)
        {
            newObj = Instantiate(prefab_Deco_Tomb, pos, rotate);
        }
        else if (type == ObjectType.BUTTERFLY)
        {
            // The butterfly is also created at its prefab pose and positioned through its own
            // script rather than Instantiate.
            newObj = Instantiate(prefab_Butterfly);
            newObj.GetComponent<ButterflyScript>().SetPosition(pos);
        }
        else if (type == ObjectType.EFFECT_MOVETO)
        {
            newObj = Instantiate(prefab_Effect_MoveTo, pos, rotate);
        }
        else if (type == ObjectType.EFFECT_LEVELUP)
        {
            newObj = Instantiate(prefab_Effect_LevelUp, pos, rotate);
        }
        else if (type == ObjectType.EFFECT_HIT)
        {
            newObj = Instantiate(prefab_Effect_Hit, pos, rotate);
        }
        else if (type == ObjectType.EFFECT_KENKA_HIT)
        {
            newObj = Instantiate(prefab_Effect_KenkaHit, pos, rotate);
        }
        else if(type == ObjectType.EFFECT_ENEMY_DEATH)
        {
            newObj = Instantiate(prefab_Effect_EnemyDeath, pos, rotate);
        }
        else if (type == ObjectType.EFFECT_EGG)
        {
            newObj = Instantiate(prefab_Effect_Egg, pos, rotate);
        }
        //Create Variable
        if (newObj)
        {
            newObj_status = newObj.GetComponent<RiumStatus>();
            if (newObj_status)
            {
                newObj_status.team = team;
            }
        }
        // These lookups run for every type and return null where the component is missing. Only
        // the branches for the matching types below use them.
        RiumCharacter character = newObj.GetComponent<RiumCharacter>();
        RiumEgg egg = newObj.GetComponent<RiumEgg>();
        RiumFlameThrower flame = newObj.GetComponent<RiumFlameThrower>();

        //Add List
        if (type == ObjectType.CHARACTER || type == ObjectType.CHARACTER_SAKAMOTO || type == ObjectType.CHARACTER_SAIGOU)
        {
            // A team other than 0 or 1 still gets a character, but it is not added to either list,
            // so the counts and elimination checks ignore it.
            character.SetPosition(pos);
            if (team == 0)
            {
                player1_character.Add(character);
            }
            if (team == 1)
            {
                player2_character.Add(character);
            }
            _gui.SetNewStatusPanel(newObj.GetComponent<RiumStatus>(), 2.5f);
            // A plain CHARACTER takes its model index from its team, for example team 1 gives
            // model 1. The two named types always use model 0 or model 1 whatever the team.
            if (type == ObjectType.CHARACTER)
            {
                character.SetCharacterModel(team);
            }
            else if (type == ObjectType.CHARACTER_SAKAMOTO)
            {
                character.SetCharacterModel(0);
            }
            else if (type == ObjectType.CHARACTER_SAIGOU)
            {
                character.SetCharacterModel(1);
                
            }
            character.SetMovement(RiumCharacter.Movement.BIRTH);
        }
        // All three egg types go into the same per-team egg list and differ only in the
        // characterType recorded on the egg.
        if(type == ObjectType.EGG)
        {
            egg.characterType = RiumEgg.GenerateCharacterType.TEAM_CHARACTER;
            if (team == 0)
            {
                player1_egg.Add(egg);
            }
            if (team == 1)
            {
                player2_egg.Add(egg);
            }
        }
        else if (type == ObjectType.EGG_SAKAMOTO)
        {
            egg.characterType = RiumEgg.GenerateCharacterType.SAKAMOTO;
            if (team == 0)
            {
                player1_egg.Add(egg);
            }
            if (team == 1)
            {
                player2_egg.Add(egg);
            }
        }
        else if (type == ObjectType.EGG_SAIGOU)
        {
            egg.characterType = RiumEgg.GenerateCharacterType.SAIGOU;
            if (team == 0)
            {
                player1_egg.Add(egg);
            }
            if (team == 1)
            {
                player2_egg.Add(egg);
            }
        }
        else if (type == ObjectType.VENDING_MACHINE)
        {
            if (team == 0)
            {
                player1_vending.Add(newObj_status);
            }
            if (team == 1)
            {
                player2_vending.Add(newObj_status);
            }
            _gui.SetNewStatusPanel(newObj_status, 4.5f);
        }
        else if (type == ObjectType.MERUKARI)
        {
            if (team == 0)
            {
                player1_merukari.Add(newObj_status);
            }
            if (team == 1)
            {
                player2_merukari.Add(newObj_status);
            }
            _gui.SetNewStatusPanel(newObj_status, 4);
        }
        else if (type == ObjectType.CAMPFIRE)
        {
            if (team == 0)
            {
                player1_campFire.Add(newObj_status);
            }
            if (team == 1)
            {
                player2_campFire.Add(newObj_status);
            }
            _gui.SetNewStatusPanel(newObj_status, 2);
        } 
        else if (type == ObjectType.FLAMETHROWER)
        {
            _gui.SetNewStatusPanel(newObj_status, 2);
            flame.Activate();
        }
        else if (type == ObjectType.LEVEL_LIMIT)
        {
            if (team == 0)
            {
                player1_levelLimit.Add(newObj_status);
            }
            if (team == 1)
            {
                player2_levelLimit.Add(newObj_status);
            }
            _gui.SetNewStatusPanel(newObj_status, 2);
        }
        else if (type == ObjectType.DECO_TOMB)
        {
            // Ring buffer of 30 tombs. The slot about to be reused is destroyed first, so at most
            // 30 tombs exist. For example, with tombStoneCount at 29 the tomb fills slot 29 and
            // the count wraps to 0, so the 31st tomb destroys the one in slot 0.
            if(go_tombStone[tombStoneCount])
            {
                Destroy(go_tombStone[tombStoneCount]);
            }
            go_tombStone[tombStoneCount] = newObj;
            tombStoneCount++;
            if(tombStoneCount >= tombStoneMax)
            {
                tombStoneCount = 0;
            }
        }
        return newObj;
    }
    /// <summary>
    /// The team on the character's status picks which list is searched. A team other than 0 or 1
    /// changes nothing. Every matching entry found in the scan is removed.
    /// </summary>
    public void CharacterRemoveList(RiumCharacter character)
    {
        if (character.GetStatus().team == 0)
        {
            for (int i = 0; i < player1_character.Count; i++)
            {
                if (player1_character[i] == character)
                {
                    player1_character.RemoveAt(i);
                }
            }
        }
        if (character.GetStatus().team == 1)
        {
            for (int i = 0; i < player2_character.Count; i++)
            {
                if (player2_character[i] == character)
                {
                    player2_character.RemoveAt(i);
                }
            }
        }
    }
    /// <summary>
    /// Returns -1 for a team other than 0 or 1. The Get*Count methods below follow the same rule.
    /// </summary>
    public int GetCharacterCount(int team)
    {
        if (team == 0)
        {
            return player1_character.Count;
        }
        if (team == 1)
        {
            return player2_character.Count;
        }
        return -1;
    }
    /// <summary>
    /// Removes the egg from its team's list, so the defend loss check stops counting it.
    /// </summary>
    public void EggRemoveList(RiumEgg egg)
    {
        if (egg.GetStatus().team == 0)
        {
            for (int i = 0; i < player1_egg.Count; i++)
            {
                if (player1_egg[i] == egg)
                {
                    player1_egg.RemoveAt(i);
                }
            }
        }
        if (egg.GetStatus().team == 1)
        {
            for (int i = 0; i < player2_egg.Count; i++)
            {
                if (player2_egg[i] == egg)
                {
                    player2_egg.RemoveAt(i);
                }
            }
        }
    }
    public int GetEggCount(int team)
    {
        if (team == 0)
        {
            return player1_egg.Count;
        }
        if (team == 1)
        {
            return player2_egg.Count;
        }
        return -1;
    }
    /// <summary>
    /// The team field on the status passed in chooses the list, so it must still hold the team used
    /// at Generate time.
    /// </summary>
    public void VendingMachineRemoveList(RiumStatus vending)
    {
        if (vending.team == 0)
        {
            for (int i = 0; i < player1_vending.Count; i++)
            {
                if (player1_vending[i] == vending)
                {
                    player1_vending.RemoveAt(i);
                }
            }
        }
        if (vending.team == 1)
        {
            for (int i = 0; i < player2_vending.Count; i++)
            {
                if (player2_vending[i] == vending)
                {
                    player2_vending.RemoveAt(i);
                }
            }
        }
    }
    public int GetVendingMachineCount(int team)
    {
        if (team == 0)
        {
            return player1_vending.Count;
        }
        if (team == 1)
        {
            return player2_vending.Count;
        }
        return -1;
    }
    public void MerukariRemoveList(RiumStatus marukari)
    {
        if (marukari.team == 0)
        {
            for (int i = 0; i < player1_merukari.Count; i++)
            {
                if (player1_merukari[i] == marukari)
                {
                    player1_merukari.RemoveAt(i);
                }
            }
        }
        if (marukari.team == 1)
        {
            for (int i = 0; i < player2_merukari.Count; i++)
            {
                if (player2_merukari[i] == marukari)
                {
                    player2_merukari.RemoveAt(i);
                }
            }
        }
    }
    public int GetMerukariCount(int team)
    {
        if (team == 0)
        {
            return player1_merukari.Count;
        }
        if (team == 1)
        {
            return player2_merukari.Count;
        }
        return -1;
    }
    public void CampFireRemoveList(RiumStatus camp)
    {
        if (camp.team == 0)
        {
            for (int i = 0; i < player1_campFire.Count; i++)
            {
                if (player1_campFire[i] == camp)
                {
                    player1_campFire.RemoveAt(i);
                }
            }
        }
        if (camp.team == 1)
        {
            for (int i = 0; i < player2_campFire.Count; i++)
            {
                if (player2_campFire[i] == camp)
                {
                    player2_campFire.RemoveAt(i);
                }
            }
        }
    }
    public int GetCampFireCount(int team)
    {
        if (team == 0)
        {
            return player1_campFire.Count;
        }
        if (team == 1)
        {
            return player2_campFire.Count;
        }
        return -1;
    }
    public void LevelLimitRemoveList(RiumStatus camp)
    {
        if (camp.team == 0)
        {
            for (int i = 0; i < player1_levelLimit.Count; i++)
            {
                if (player1_levelLimit[i] == camp)
                {
                    player1_levelLimit.RemoveAt(i);
                }
            }
        }
        if (camp.team == 1)
        {
            for (int i = 0; i < player2_levelLimit.Count; i++)
            {
                if (player2_levelLimit[i] == camp)
                {
                    player2_levelLimit.RemoveAt(i);
                }
            }
        }
    }
    public int GetLevelLimitCount(int team)
    {
        if (team == 0)
        {
            return player1_levelLimit.Count;
        }
        if (team == 1)
        {
            return player2_levelLimit.Count;
        }
        return -1;
    }
    /// <summary>
    /// Sends a move order to every character listed for the team. Characters that were never
    /// listed, or were already removed, are not moved.
    /// </summary>
    public void TeamAllMoveTo(Vector3 pos, int team)
    {
        if(team == 0)
        {
            for(int i=0;i< player1_character.Count;i++)
            {
                player1_character[i].SetMovementMoveTo(pos);
            }
        }
        if (team == 1)
        {
            for (int i = 0; i < player2_character.Count; i++)
            {
                player2_character[i].SetMovementMoveTo(pos);
            }
        }
    }
    /// <summary>
    /// Returns the instance set in Awake, or null before any manager has awakened.
    /// </summary>
    public static MaingameManager Get()
    {
        return _maingameManager;
    }
    public enum EnemyType
    {
        RABBIT = 0,
        PURPLE_SLIME = 1,
    }
    /// <summary>
    /// The explicit values fix the integer each mode maps to.
    /// </summary>
    public enum GameMode
    {
        SINGLE = 0,
        SINGLE_DEFEND = 1,
        FREE = 2,
        VERSUS = 3,
    }
    /// <summary>
    /// Generate's branches decide which prefab and which list each value uses. A value with no
    /// branch there creates nothing.
    /// </summary>
    public enum ObjectType
    {
        CHARACTER = 0,
        CHARACTER_SAKAMOTO = 1,
        CHARACTER_SAIGOU = 2,
        EGG = 3,
        FOOD = 4,
        FOOD_2 = 5,
        VENDING_MACHINE = 6,
        MERUKARI = 7,
        CAMPFIRE = 8,
        WEAPON_SWORD = 9,
        FLAMETHROWER = 10,
        LEVEL_LIMIT = 11,
        EGG_SAKAMOTO = 12,
        EGG_SAIGOU = 13,
        BUTTERFLY = 14,
        DECO_TOMB = 15,
        EFFECT_MOVETO = 16,
        EFFECT_LEVELUP = 17,
        EFFECT_HIT = 18,
        EFFECT_KENKA_HIT = 19,
        EFFECT_ENEMY_DEATH = 20,
        EFFECT_EGG = 21,
    }
}
