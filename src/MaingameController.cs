/*
 * Runs one player's cursor. It reads that player's keys and Player1_/Player2_ input axes, moves
 * the cursor over the field and turns and zooms the camera. It also buys and places items and
 * picks up or drops characters and items. Each frame Update first asks MaingameManager for the
 * surface point under the cursor and stores it in surfacePos; picking up, dropping and item use
 * all act at that point. FixedUpdate pays income into money every 50 physics steps and counts down
 * the two cooldowns, which block item use and pick-up while they are above zero. Item prices and
 * spawning go through MaingameManager, split by teamNumber.
 */
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;

public class MaingameController : MonoBehaviour
{
    /// <summary>
    /// The order of the values sets the order in which items are cycled; _MAX is the item count and
    /// is used to wrap the index.
    /// </summary>
    public enum SelectItem
    {
        EGG,
        FOOD,
        FOOD_2,
        VENDING_MACHINE,
        MERUKARI,
        CAMPFIRE,
        WEAPON_SWORD,
        FLAMETHROWER,
        MOVETO,
        EGG_SAKAMOTO,
        EGG_SAIGOU,
        _MAX
    }

    [Header("=== Using Camera ===")]
    public Camera controlCamera;

    [Header("=== Camera ===")]
    public Camera singlePlayCamera;
    public Camera multiPlayCamera;

    [Header("===  ===")]
    public MaingameGUI gui;

    /// <summary>
    /// Start sets this to 200, which replaces any value set in the Inspector.
    /// </summary>
    public int money = 0;

    public int teamNumber = 0;

    /// <summary>
    /// This holds a SelectItem value as an int, kept in 0.._MAX-1 by ClampCurrentItemTypeNumber.
    /// </summary>
    public int currentItemTypeNumber;

    public RiumStatus pickUp_status;
    public RiumCharacter pickUp_character;
    public GameObject pickUp_item;

    /// <summary>
    /// 0 selects the Player1_ input axes; any other value selects the Player2_ axes.
    /// </summary>
    public int axisNumber;
    
    public KeyCode control_up;
    public KeyCode control_down;
    public KeyCode control_left;
    public KeyCode control_right;
    public KeyCode control_pickUp;
    public KeyCode control_useItem;
    public KeyCode control_nextItem;
    public KeyCode control_prevItem;
    public KeyCode control_camera;
    public KeyCode control_cameraReset;
    public KeyCode control_zoomIn;
    public KeyCode control_zoomOut;

    [Header("=== Cursor ===")]
    public MeshRenderer rendere_cursor;
    public Texture tex_cursor;
    public Texture tex_cursorDisabled;

    [Header("=== Status ===")]
    public int cannotUseItemCount;
    public int cannotPickUpCount;

    [Header("=== LayerMask ===")]
    public bool useOldAreaLimit = false;
    public float minLimitX = 20;
    public float maxLimitX = 80;
    public float minLimitY = 40;
    public float maxLimitY = 60;

    NavMeshAgent _agent;

    const int cameraZoomSpeed = 40;
    const int cameraRotateSpeed = 60;

    /// <summary>
    /// This is refreshed at the start of each Update and is where items are spawned, picked up and
    /// dropped.
    /// </summary>
    Vector3 surfacePos;

    const float moveSpeed = 7.5f;

    int moneyGainCount = 0;
    /// <summary>
    /// CountUpMoneyGainCount returns true once the counter has reached this value, so income is
    /// paid every 50th FixedUpdate. With Unity's default 0.02 s fixed step, that is once per
    /// second.
    /// </summary>
    const int moneyGainWait = 49;

    private void Awake()
    {
        _agent = GetComponent<NavMeshAgent>();
    }

    // Start is called before the first frame update
    void Start()
    {
        rendere_cursor.material.mainTexture = tex_cursor;
        money = 200;
        // Selection starts one step before the wanted item so that ChangeItemType(1) applies the
        // game-mode skipping. In SINGLE mode the index goes from MOVETO to EGG_SAKAMOTO (skipped)
        // to EGG_SAIGOU (skipped), then to 11, which wraps to EGG. In FREE mode the selection
        // stays on EGG_SAKAMOTO.
        currentItemTypeNumber = (int)SelectItem.MOVETO;
        ChangeItemType(1);
    }

    // Update is called once per frame
    void Update()
    {
        float axis_horizontal = GetAxisHorizontal();
        float axis_vertical = GetAxisVertical();
        float axis_camera_horizontal = GetAxisCameraHorizontal();
        float axis_camera_vertical = GetAxisCameraVertical();

        // This must happen before the pick-up and use-item handling below, which read surfacePos.
        MaingameManager.Get().GetSurface(transform.position, out surfacePos);

        // Reset camera
        if (Input.GetKeyDown(control_cameraReset)){
            ResetCamera();
        }

        // Camera axis
        if (axis_camera_horizontal != 0)
        {
            // On the camera axes, horizontal input zooms and vertical input rotates. A negative
            // value narrows the field of view, which zooms in.
            ZoomCamera(-cameraZoomSpeed * axis_camera_horizontal * Time.deltaTime);
        }
        if (axis_camera_vertical != 0)
        {
            RotateCamera(axis_camera_vertical * cameraRotateSpeed * Time.deltaTime);
        }

        // Camera / Move
        if (Input.GetKey(control_camera)){
            // While the camera key is held, the movement input drives the camera instead of the
            // cursor. An analog axis takes priority, and the keys are read only when that axis is
            // exactly zero.
            if (axis_vertical != 0)
            {
                ZoomCamera(-axis_vertical * cameraZoomSpeed * Time.deltaTime);
            }
            else {
                if (Input.GetKey(control_up))
                {
                    ZoomCamera(-cameraZoomSpeed * Time.deltaTime);
                }
                if (Input.GetKey(control_down))
                {
                    ZoomCamera(cameraZoomSpeed * Time.deltaTime);
                }
            }

            if (axis_horizontal != 0)
            {
                RotateCamera(-axis_horizontal * cameraRotateSpeed * Time.deltaTime);
            }
            else {
                if (Input.GetKey(control_left))
                {
                    RotateCamera(cameraRotateSpeed * Time.deltaTime);
                }
                if (Input.GetKey(control_right))
                {
                    RotateCamera(-cameraRotateSpeed * Time.deltaTime);
                }
            }
        }
        else
        {
            // Holding opposite keys calls MoveForUpdate twice with opposite speeds, so the two
            // moves cancel out. moveSpeed is in units per second because MoveForUpdate multiplies
            // by deltaTime.
            if (axis_vertical != 0)
            {
                MoveForUpdate(0, axis_vertical * moveSpeed);   //変更後の移動速度
            }
            else {
                if (Input.GetKey(control_up)) {
                    MoveForUpdate(0, moveSpeed);   //変更後の移動速度
                }
                if (Input.GetKey(control_down)) {
                    MoveForUpdate(0, -moveSpeed);   //変更後の移動速度
                }
            }

            if (axis_horizontal != 0)
            {
                MoveForUpdate(axis_horizontal * moveSpeed, 0);   //変更後の移動速度
            }
            else {
                if (Input.GetKey(control_left))
                {
                    MoveForUpdate(-moveSpeed, 0);   //変更後の移動速度
                }
                if (Input.GetKey(control_right))
                {
                    MoveForUpdate(moveSpeed, 0);   //変更後の移動速度
                }
            }
             
        }

        // These steps are 0.5 degrees of field of view per frame and are not scaled by deltaTime.
        // Going from 40 down to the 10 minimum takes 60 frames.
        if (Input.GetKey(control_zoomIn)){
            ZoomCamera(-0.5f);
        } 
        if (Input.GetKey(control_zoomOut)){
            ZoomCamera(0.5f);
        }

        // Pick up character or item
        if (Input.GetKeyDown(control_pickUp))
        {
            // Release character
            if (pickUp_character)
            {
                // One key toggles holding. If a character or item is held it is dropped; otherwise
                // the code tries a character first and only tries an item when no character was
                // taken.
                Pickup_ReleaseCharacter();
            }
            // Release item
            else if (pickUp_item)
            {
                Pickup_ReleaseItem(surfacePos);
            }
            // No pick up yet
            else
            {
                // Pick up character first
                if (!Pickup_PickUpCharacter(surfacePos))
                {
                    // Pick up item second
                    Pickup_PickUpItem(surfacePos);
                }
            }
        }

        // Use item
        if (Input.GetKeyDown(control_useItem))
        {
            // Use item
            if (BuyItem(currentItemTypeNumber) )
            {
                // BuyItem has already taken the money and checked the cooldown, so the sound plays
                // and the item spawns only after a successful purchase.
                MaingameSound.Get().PlaySE(MaingameSound.SEType.BUY_ITEM, 1);
                UseItem(currentItemTypeNumber);
            } 

        }

        // Cycle types of items
        if (Input.GetKeyDown(control_nextItem))
        {
            // Both directions go through the same wrapping and game-mode skipping in
            // ChangeItemType.
            ChangeItemType(1);
        }
        if (Input.GetKeyDown(control_prevItem))
        {
            ChangeItemType(-1);
        }
    }

    private void FixedUpdate()
    {
        // Gain money
        if (CountUpMoneyGainCount(moneyGainWait))
        {
            // GetIncome is worked out again at each payout, so new vending machines and characters
            // count from the next payout onward.
            GainMoney( GetIncome() );
        }

        // cd
        if (cannotUseItemCount >= 1)
        {
            cannotUseItemCount--;
        }
        if (cannotPickUpCount >= 1)
        {
            cannotPickUpCount--;
        }

        // Update item region
        if (cannotUseItemCount <= 0 && cannotPickUpCount <= 0)
        {
            // The cursor texture shows the enabled state only when both cooldowns have run out.
            rendere_cursor.material.mainTexture = tex_cursor;
        }
        else
        {
            rendere_cursor.material.mainTexture = tex_cursorDisabled;
        }
    }

    /// <summary>
    /// The four axis getters follow the same rule: axisNumber 0 reads the Player1_ axis, and any
    /// other value reads the Player2_ axis.
    /// </summary>
    float GetAxisHorizontal()
    {
        if (axisNumber == 0)
        {
            return Input.GetAxis("Player1_Horizontal");
        }
        else
        {
            return Input.GetAxis("Player2_Horizontal");
        }
    }
    float GetAxisCameraVertical()
    {
        if (axisNumber == 0)
        {
            return Input.GetAxis("Player1_CameraVertical");
        }
        else
        {
            return Input.GetAxis("Player2_CameraVertical");
        }
    }
    float GetAxisCameraHorizontal()
    {
        if (axisNumber == 0)
        {
            return Input.GetAxis("Player1_CameraHorizontal");
        }
        else
        {
            return Input.GetAxis("Player2_CameraHorizontal");
        }
    }
    float GetAxisVertical()
    {
        if (axisNumber == 0)
        {
            return Input.GetAxis("Player1_Vertical");
        }
        else
        {
            return Input.GetAxis("Player2_Vertical");
        }
    }

    void ZoomCamera(float value)
    {
        float fov = controlCamera.fieldOfView;
        // The field of view is held between 10 and 40 degrees. 40 is also the value ResetCamera
        // restores, so zooming out can never go past the reset view.
        fov = Mathf.Clamp(fov + value, 10f, 40f);
        controlCamera.fieldOfView = fov;
    }
    void RotateCamera(float value)
    {
        // This turns this object around Y. MoveForUpdate uses transform.forward and
        // transform.right, so turning also changes the direction of movement.
        transform.Rotate(0, value, 0);
    }

    void ResetCamera()
    {
        transform.rotation = Quaternion.identity;
        controlCamera.fieldOfView = 40;
    }

    public int GetIncome()
    {
        // Every team starts from a base of 1. Outside combat mode, team 0 or 1 adds its character
        // count, 3 per vending machine and 10 per merukari. For example, 4 characters, 2 vending
        // machines and 1 merukari give 1+4+6+10 = 21 per payout. A team number other than 0 or 1
        // gets only the base 1.
        int val = 1;

        // In single defend game mode
        if (!MaingameManager.Get().isCombatMode)
        {
            if (teamNumber == 0)
            {
                // Get income by components
                val += MaingameManager.Get().player1_character.Count;
                val += MaingameManager.Get().player1_vending.Count * 3;
                val += MaingameManager.Get().player1_merukari.Count * 10;

            }
            if (teamNumber == 1)
            {
                // Get income by components
                val += MaingameManager.Get().player2_character.Count;
                val += MaingameManager.Get().player2_vending.Count * 3;
                val += MaingameManager.Get().player2_merukari.Count * 10;
            }
        }
        // In versus game mode
        else
        {
            // In combat mode no income is paid at all.
            val = 0;
        }

        return val;
    }

    /// <summary>
    /// This adds the value with no cap or check, so a negative value lowers money.
    /// </summary>
    public void GainMoney(int value)
    {
        money += value;
    }

    /// <summary>
    /// This deducts the cost only when it is affordable, so money never drops below zero here; it
    /// returns whether the payment was made.
    /// </summary>
    bool UseMoneyForItemCost(int cost)
    {
        bool result = false;
        
        if ( money >= cost)
        {
            money -= cost;
            result = true;
        }

        return result;
    }

    bool CountUpMoneyGainCount(int countMax)
    {
        bool result = false;

        // The counter goes 0, 1, … up to countMax over countMax calls, and the next call resets it
        // and returns true. That is one true result every countMax+1 calls.
        if (moneyGainCount >= countMax)
        {
            moneyGainCount = 0;
            result = true;
        }
        else
        {
            moneyGainCount++;
        }

        return result;
    }

    void UseItem(int itemTypeNumber)
    {
        // This repeats BuyItem's cooldown check, so the call from Update after a successful
        // purchase always passes it.
        if (cannotUseItemCount >= 1)
        {
            return;
        }

        // Each case spawns its object at surfacePos for this team. Values with no case here, such
        // as _MAX, do nothing.
        switch ((SelectItem)itemTypeNumber)
        {
            case SelectItem.EGG:
                MaingameManager.Get().Generate(surfacePos, MaingameManager.ObjectType.EGG, teamNumber);
                break;
            case SelectItem.FOOD:
                // FOOD, FOOD_2, VENDING_MACHINE, MERUKARI and FLAMETHROWER also pass this
                // controller's transform to Generate.
                MaingameManager.Get().Generate(surfacePos, MaingameManager.ObjectType.FOOD, teamNumber, transform);
                break;
            case SelectItem.FOOD_2:
                MaingameManager.Get().Generate(surfacePos, MaingameManager.ObjectType.FOOD_2, teamNumber, transform);
                break;
            case SelectItem.VENDING_MACHINE:
                MaingameManager.Get().Generate(surfacePos + new Vector3(0, 0, 0), MaingameManager.ObjectType.VENDING_MACHINE, teamNumber, transform);
                break;
            case SelectItem.MERUKARI:
                MaingameManager.Get().Generate(surfacePos + new Vector3(0, 0, 0), MaingameManager.ObjectType.MERUKARI, teamNumber, transform);
                break;
            case SelectItem.CAMPFIRE:
                MaingameManager.Get().Generate(surfacePos, MaingameManager.ObjectType.CAMPFIRE, teamNumber);
                break;
            case SelectItem.WEAPON_SWORD:
            MaingameManager.Get().Generate(surfacePos, MaingameManager.ObjectType.WEAPON_SWORD, teamNumber);
                break;
            case SelectItem.FLAMETHROWER:
                MaingameManager.Get().Generate(surfacePos, MaingameManager.ObjectType.FLAMETHROWER, teamNumber,transform);
                break;
            case SelectItem.MOVETO:
                // MOVETO spawns a marker effect and also orders the whole team to move to the same
                // point.
                MaingameManager.Get().Generate(surfacePos, MaingameManager.ObjectType.EFFECT_MOVETO, teamNumber);
                MaingameManager.Get().TeamAllMoveTo(surfacePos, teamNumber);
                break;
            case SelectItem.EGG_SAKAMOTO:
                MaingameManager.Get().Generate(surfacePos, MaingameManager.ObjectType.EGG_SAKAMOTO, teamNumber);
                break;
            case SelectItem.EGG_SAIGOU:
                MaingameManager.Get().Generate(surfacePos, MaingameManager.ObjectType.EGG_SAIGOU, teamNumber);
                break;
        }
    }

    public int GetItemCost(int itemNumber)
    {
        var type = (SelectItem)itemNumber;

        int cost = 0;
        // Some prices go up with what the team already owns. For eggs, 3 characters and 1 egg give
        // 20+30+10 = 60.
        if (type == SelectItem.EGG || type == SelectItem.EGG_SAKAMOTO || type == SelectItem.EGG_SAIGOU )
        {
            cost = 20 + 10 * MaingameManager.Get().GetCharacterCount(teamNumber) + 10 * MaingameManager.Get().GetEggCount(teamNumber);
        }
        else if (type == SelectItem.FOOD)
        {
            cost = 20;
        }
        else if (type == SelectItem.FOOD_2)
        {
            cost = 150;
        }
        else if (type == SelectItem.VENDING_MACHINE)
        {
            // With 2 machines already owned, the next one costs 40+40 = 80.
            cost = 40 + 20 * MaingameManager.Get().GetVendingMachineCount(teamNumber);
        }
        else if (type == SelectItem.MERUKARI)
        {
            cost = 300 + 100 * MaingameManager.Get().GetMerukariCount(teamNumber);
        }
        else if (type == SelectItem.CAMPFIRE)
        {
            cost = 100 + 100 * MaingameManager.Get().GetCampFireCount(teamNumber);
        }
        else if (type == SelectItem.WEAPON_SWORD)
        {
            cost = 150;
        }
        else if (type == SelectItem.FLAMETHROWER)
        {
            cost = 400;
        }
        else if (type == SelectItem.MOVETO)
        {
            // With 3 characters and 1 egg, a move order costs 10+15+5 = 30.
            cost = 10 + 5 * MaingameManager.Get().GetCharacterCount(teamNumber) + 5 * MaingameManager.Get().GetEggCount(teamNumber);
        }

        // Any item type not listed above costs 0.
        return cost;
    }
    /// <summary>
    /// This refuses during the cooldown. Otherwise it deducts the current price from GetItemCost
    /// and returns true only if money covered it, so money never goes negative here.
    /// </summary>
    public bool BuyItem(int itemTypeNumber) {

        if (cannotUseItemCount >= 1)
        {
            return false;
        }

        int cost = GetItemCost(itemTypeNumber);

        // Use item
        if (money >= cost)
        {
            money -= cost;
            return true;
        }

        return false;
    }

    void ChangeItemType(int dir)
    {
        // Plus 1 indedx
        currentItemTypeNumber += dir;

        // Clamp index
        ClampCurrentItemTypeNumber();

        // Skip by game mode
        if (MaingameManager.gameMode == MaingameManager.GameMode.SINGLE)
        {
            // After a skipped item, the method calls itself again with the same direction until it
            // lands on an item this mode allows. For example, stepping back from EGG in SINGLE
            // mode goes to 10 (skip), then 9 (skip), then MOVETO.
            if (currentItemTypeNumber == (int)SelectItem.EGG_SAKAMOTO ||
                currentItemTypeNumber == (int)SelectItem.EGG_SAIGOU||
                currentItemTypeNumber == (int)SelectItem.FOOD_2 )
            {
                ChangeItemType(dir);
            }
        }
        if (MaingameManager.gameMode == MaingameManager.GameMode.SINGLE_DEFEND)
        {
            if (currentItemTypeNumber == (int)SelectItem.EGG_SAKAMOTO ||
                currentItemTypeNumber == (int)SelectItem.EGG_SAIGOU||
                currentItemTypeNumber == (int)SelectItem.FOOD_2 )
            {
                ChangeItemType(dir);
            }
        }
        if (MaingameManager.gameMode == MaingameManager.GameMode.FREE)
        {
            // FREE mode offers both named eggs but not the plain EGG or FOOD_2. Stepping back from
            // FOOD (1) skips EGG, then wraps to EGG_SAIGOU.
            if (currentItemTypeNumber == (int)SelectItem.EGG || currentItemTypeNumber == (int)SelectItem.FOOD_2 )
            {
                ChangeItemType(dir);
            }
        }
        if (MaingameManager.gameMode == MaingameManager.GameMode.VERSUS)
        {
            if (currentItemTypeNumber == (int)SelectItem.EGG_SAKAMOTO ||
                currentItemTypeNumber == (int)SelectItem.EGG_SAIGOU||
                currentItemTypeNumber == (int)SelectItem.FOOD_2)
            {
                ChangeItemType(dir);
            }
        }
    }

    /// <summary>
    /// The index wraps around rather than stopping at the ends: _MAX (11) becomes 0, and -1 becomes
    /// 10.
    /// </summary>
    void ClampCurrentItemTypeNumber()
    {
        if (currentItemTypeNumber >= (int)SelectItem._MAX)
        {
            currentItemTypeNumber = 0;
        }
        if (currentItemTypeNumber <= -1)
        {
            currentItemTypeNumber = (int)SelectItem._MAX - 1;
        }
    }

    /// <summary>
    /// Warp moves the NavMeshAgent straight to the position without pathing. Without an agent the
    /// call does nothing.
    /// </summary>
    public void SetPosition(Vector3 pos)
    {
        if (_agent)
        {
            _agent.Warp(pos);
        }
    }
    /// <summary>
    /// x moves sideways and z moves forward, both in units per second. y is used only by the older
    /// movement path.
    /// </summary>
    void MoveForUpdate(float x, float z, float y = 0)
    {
        // The NavMesh agent moves in camera-relative directions, so movement follows the rotated
        // view and stays on the mesh; the older area limit moves by itself below.
        if (!useOldAreaLimit)
        {
            _agent.Move(transform.forward * z * Time.deltaTime + transform.right * x * Time.deltaTime);
        }

        if (useOldAreaLimit)
        {
            // Translate moves in local space, so this path also follows the camera yaw. The world
            // position is then forced back inside the limit box.
            transform.Translate(x * Time.deltaTime, y * Time.deltaTime, z * Time.deltaTime);   //移動量

            // 移動範囲
            var pos2 = transform.position;
            if (transform.position.x <= minLimitX)
            {
                pos2.x = minLimitX;
            }
            if (transform.position.x >= maxLimitX)
            {
                pos2.x = maxLimitX;
            }
            if (transform.position.z <= minLimitY)
            {
                pos2.z = minLimitY;
            }
            if (transform.position.z >= maxLimitY)
            {
                pos2.z = maxLimitY;
            }
            transform.position = pos2;
        }
    }

    /// <summary>
    /// This returns true only when a character was taken, which Update uses to decide whether to
    /// try an item instead. It refuses during the cooldown or while anything is already held.
    /// </summary>
    public bool Pickup_PickUpCharacter(Vector3 pos)
    {
        if (cannotPickUpCount >= 1)
        {
            return false;
        }

        // Character picked up, return false
        if (pickUp_character)
        {
            return false;
        }

        // Item picked up, return false
        if (pickUp_item)
        {
            return false;
        }

        // Search character
        pickUp_character = null;
        // This looks only within 1.0 units of pos and only at characters of this player's team.
        RiumStatus nearestStatus = MaingameManager.Get().GetNearestCharacter(pos, 1.0f, teamNumber );
        if (nearestStatus)
        {
            var nearestCharacter = nearestStatus.GetComponent<RiumCharacter>();
            if (nearestCharacter)
            {
                // The held character is set before PickUp_Begin is called with this transform, and
                // a status without a RiumCharacter component is not picked up.
                pickUp_character = nearestCharacter;

                // Start picked up process
                pickUp_character.PickUp_Begin(transform);
                MaingameSound.Get().PlaySE(MaingameSound.SEType.PICKUP, 1);
                return true;
            }
        }

        return false;
    }
    public void Pickup_ReleaseCharacter()
    {
        if (cannotPickUpCount >= 1)
        {
            return;
        }

        // While the cooldown runs, release is refused, so a held character stays held until the
        // counter reaches zero. The character is then put down at this controller's position, not
        // at surfacePos.
        if (!pickUp_character)
        {
            return;
        }

        // Start released process
        pickUp_character.PickUp_End(transform.position);
        pickUp_character = null;
        MaingameSound.Get().PlaySE(MaingameSound.SEType.RELEASE, 1);
    }

    /// <summary>
    /// This uses the same guards as picking up a character, but it searches for a pickable object
    /// of this team within 1.0 units.
    /// </summary>
    public bool Pickup_PickUpItem(Vector3 pos)
    {
        if (cannotPickUpCount >= 1)
        {
            return false;
        }

        // Character picked up, return false
        if (pickUp_character)
        {
            return false;
        }

        // Item picked up, return false
        if (pickUp_item)
        {
            return false;
        }

        // sear item
        var nearestStatus = MaingameManager.Get().GetNearestAllayCanPickUp(pos, 1.0f, teamNumber);
        if (nearestStatus)
        {
            // The item becomes a child of this controller, sitting 0.5 units above it with no
            // local rotation, so it moves with the cursor.
            pickUp_item = nearestStatus.gameObject;
            pickUp_item.transform.SetParent( transform );
            pickUp_item.transform.localPosition = new Vector3(0, 0.5f, 0);
            pickUp_item.transform.localRotation = Quaternion.identity;

            var rigid = pickUp_item.GetComponent<Rigidbody>();
            if (rigid)
            {
                // Making the body kinematic stops physics from moving the item away from its
                // parent while it is carried.
                rigid.isKinematic = true;
            }
            var flame = pickUp_item.GetComponent<RiumFlameThrower>();
            if (flame)
            {
                // A flame thrower is stopped while it is carried, and Pickup_ReleaseItem starts it
                // again.
                flame.Stop();
            }

            MaingameSound.Get().PlaySE(MaingameSound.SEType.PICKUP, 1);
            return true;
        }

        return false;
    }

    /// <summary>
    /// This undoes Pickup_PickUpItem: physics and any flame thrower start again, the item is
    /// detached and placed at pos. Clearing pickUp_item lets the next press pick something up.
    /// </summary>
    public void Pickup_ReleaseItem(Vector3 pos)
    {
        if (cannotPickUpCount >= 1)
        {

            return;
        }

        if (!pickUp_item)
        {
            return;
        }

        var rigid = pickUp_item.GetComponent<Rigidbody>();
        if (rigid)
        {
            rigid.isKinematic = false;
        }
        var flame = pickUp_item.GetComponent<RiumFlameThrower>();
        if (flame)
        {
            flame.Activate();
        }

        // The world position is set after the item is unparented, and clearing the reference
        // afterwards is what ends the hold for Update.
        pickUp_item.transform.SetParent(null);
        pickUp_item.transform.position = pos;
        pickUp_item = null;
        MaingameSound.Get().PlaySE(MaingameSound.SEType.RELEASE, 1);
    }
}
