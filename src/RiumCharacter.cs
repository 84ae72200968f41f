/*
 * Runs one character's behaviour every physics tick as a state machine. FixedUpdate hands control
 * to one Movement method chosen by the movement enum, and that method advances its own
 * movementState and movementCount; a behaviour changes through SetMovement, which resets both
 * counters. The Search methods each run on their own tick counter, ask FreeModeManager for food,
 * enemies, partners, items, action points or treasure loot, and switch movement themselves when
 * they find a usable target, so callers only test the target field afterwards. Paired behaviours
 * (unison and riding) write fields on both characters, and the matching End methods undo both
 * sides and set cooldowns. A separate rigidbody mode, entered through Violence_Attack, hands the
 * body to physics until it settles or, once dead, until further hits drain rigid_deadLife.
 * SetCharacterModel must run before any SetMovement call, because _model and _renderer are
 * assigned only there.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

/// <summary>
/// Expects a NavMeshAgent, Rigidbody and RiumStatus on the same object and an Animator in its
/// children, all fetched in Awake; the visible model is spawned separately by SetCharacterModel.
/// </summary>
public class RiumCharacter : MonoBehaviour
{
    /// <summary>
    /// Model index: only 0 and 1 are handled, both for the prefab in SetCharacterModel and for
    /// every model-specific voice branch.
    /// </summary>
    [Header("=== State Save ===")]
    public int modelNumber = 0;
    /// <summary>
    /// Holds the int of a RiumWeapon.WeaponType; any value other than NONE makes EquipWeapon ignore
    /// later calls, and SWORD makes the weapon mesh visible.
    /// </summary>
    public int equipWeapon = 0;
    /// <summary>
    /// Holds the int of the RiumAccessory.AccsessoyType last passed to EquipAccessory.
    /// </summary>
    public int equipAccessory = 0;
    public int status_specialSkill = 0;
    /// <summary>
    /// Ticks left before SearchTreasureLoot looks again. Awake seeds it at 1500..2999; it is set to
    /// 500 after every look and re-rolled to 1500..2999 after a successful loot.
    /// </summary>
    public int status_treasureLootCooldown = 0;
    public int status_sizeScaleUp = 0;

    [Header("=== State ===")]
    public bool isPickUp = false;
    public Transform pickupPlayer;
    /// <summary>
    /// True while physics moves the body (agent off, rigidbody non-kinematic); FixedUpdate then
    /// runs only the scale update and Process_Rigid.
    /// </summary>
    public bool isRigidbodyMode = false;

    [Header("=== Target ===")]
    public RiumStatus targetEnemy;
    public RiumStatus targetItem;
    public RiumFood targetFood;

    /// <summary>
    /// Set on both characters of a pairing: the initiator runs UNISON and drives the timing, the
    /// other runs UNISON_PERTNER.
    /// </summary>
    public RiumCharacter targetUnison;
    public GameObject targetFollow;
    /// <summary>
    /// Ride links: targetRide_Sita is the character this one sits on, and targetRide_Ue is the one
    /// sitting on this. Each side stores the other, and EndRide_Ue / EndRide_Sita clear both.
    /// </summary>
    public RiumCharacter targetRide_Sita;
    public RiumCharacter targetRide_Ue;
    public RiumCharacterActionPoint targetActionPoint;
    public RiumTreasureLoot targetTreasureLoot;
    /// <summary>
    /// Foods and action points whose path test failed. Searches pass this list so those targets are
    /// skipped until it is cleared: after a search that finds nothing, on eating, at the end of an
    /// action point stay, or on pickup.
    /// </summary>
    public List<GameObject> avoidTargetList;

    [Header("=== Movement ===")]
    public Movement movement = Movement.NONE;
    /// <summary>
    /// Step inside the current behaviour's switch; SetMovementState resets movementCount together
    /// with it.
    /// </summary>
    public int movementState = 0;
    /// <summary>
    /// Ticks spent in the current step. CountUpMoveCount advances it, or a few states set it by
    /// hand.
    /// </summary>
    public int movementCount = 0;
    public Vector3 moveVelocity = Vector3.zero;
    public float moveSpeedBase;

    /// <summary>
    /// Roam timers in ticks, rolled fresh each time ROAM restarts at step 0.
    /// </summary>
    int roamStartCount = 0;
    int roamEndCount = 0;
    int idleMotionStartCount = 0;
    int idleMotionEndCount = 0;
    int roamStateLength = 0;    //What state is long time
    /// <summary>
    /// At most one of these three roam variants is set per roam cycle, each with a 1-in-10 chance.
    /// </summary>
    bool roamSpecial_Korobu = false;
    bool roamSpecial_KorogariMove = false;
    bool roamSpecial_SyakusakaMove = false;
    /// <summary>
    /// Set after one meal in three, so the next roam cycle opens with Idle_Tumayouji instead of
    /// Idle_00; step 0 clears it right after use.
    /// </summary>
    bool roamStartSpecial_Tumayouji = false;

    /// <summary>
    /// Kind of item that targetItem is, decided in SearchItemAnim from the components the item
    /// carries; MovementItemAnim uses it to choose the radius, the animation and the cooldown.
    /// </summary>
    public ItemAnimType itemAnimType;

    /// <summary>
    /// Random ground point that the current roam walk heads for.
    /// </summary>
    public Vector3 roamTarget;
    /// <summary>
    /// Destination and tick count for MOVETO; the walk gives up after about 250 ticks even when the
    /// destination is not reached.
    /// </summary>
    public Vector3 moveToTarget;
    int moveToCount;

    [Header("=== Prefab ===")]
    public GameObject prefab_modelTeam_0;
    public GameObject prefab_modelTeam_1;

    /// <summary>
    /// Each value maps to one Movement method in FixedUpdate's switch; NONE does nothing each tick.
    /// </summary>
    public enum Movement
    {
        NONE,
        ROAM,
        EAT_FOOD,
        ATTACK_ENEMY,
        MOVETO,
        BIRTH,
        UNISON,
        UNISON_PERTNER,
        ITEM_ANIM,
        FOLLOW_TARGET,
        RIDE_UE,
        RIDE_SITA,
        ACTION_POINT,
        TREASURE_LOOT,
    }

    /// <summary>
    /// A search runs on the call where its counter has reached its wait, then resets, so food is
    /// checked every 26th call and enemies every 21st.
    /// </summary>
    const int searchFoodWait = 25;
    int searchFoodCount = 0;
    const int searchEnemyWait = 20;
    int searchEnemyCount = 0;
    int unisonEndCount = 0;
    /// <summary>
    /// Partner searches run every 201st call, and only after unisonCooldownCount has run down.
    /// </summary>
    const int searchUnisonWait = 200;
    int searchUnisonCount = 0;

    /// <summary>
    /// Set on both characters when a pairing or ride ends. SearchUnisonCharacter counts it down,
    /// one per call, while the character is otherwise free, so it blocks new pairings for 750 of
    /// those calls.
    /// </summary>
    const int unisonCooldownWait = 750;//750
    public int unisonCooldownCount = 0;

    /// <summary>
    /// Length of the current item animation: 350 at a JIHANKI item, 450 at a CAMPFIRE.
    /// </summary>
    int itemAnimEndCount = 0;
    const int searchItemWait = 200;
    int searchItemCount = 0;

    /// <summary>
    /// Per-type cooldowns set by EndCharacterItemAnim. While either one is above zero,
    /// SearchItemAnim looks for neither type.
    /// </summary>
    const int jihankiCooldownWait = 750;
    public int jihankiCooldownCount = 0;
    const int takibiCooldownWait = 750;
    public int takibiCooldownCount = 0;

    /// <summary>
    /// Ticks spent walking toward an enemy. Once this reaches 120, every walking tick also lets
    /// SearchNearEnemy run on its timer, and that search may retarget or drop the enemy.
    /// </summary>
    const int targetEnemyAkirameWait = 120;
    int targetEnemyAkirameCount = 0;

    /// <summary>
    /// Wait before the next action point search. While GetCount() is above zero the search only
    /// calls CountDown; SetRandomWait re-arms it after a claim or after a search that found
    /// nothing.
    /// </summary>
    RiumCharacter_Count targetActionPoint_Count = new RiumCharacter_Count(200, 1500);
    /// <summary>
    /// Remaining ticks at the current action point. GetRandomActionLength rolls it, and it counts
    /// down only while the character is inside actionStartRadius.
    /// </summary>
    int actionPoint_EndCount = 0;

    /// <summary>
    /// Treasure timings in ticks: 1500..2999 after a successful loot and 500 after any look. The
    /// 500 also bounds the butterfly watch and the ride length.
    /// </summary>
    const int treasureLootCooldown_minWait = 1500;
    const int treasureLootCooldown_maxWait = 3000;
    const int treasureLootCooldown_retry = 500;
    /// <summary>
    /// Ticks spent approaching the current treasure; at 1000 the approach is dropped and the
    /// character roams again.
    /// </summary>
    int treasureLoot_akirameCount = 0;
    int treasureLoot_akirameWait = 1000;

    /// <summary>
    /// Set once the character dies while in rigidbody mode. From then on it stays a physics body
    /// until rigid_deadLife runs out, and it can no longer be paired or recover.
    /// </summary>
    bool rigid_deadByPlayerViolence = false;
    /// <summary>
    /// Drained by power * 10 per hit after such a death; for example, hits of power 50 take 500
    /// each, so 8 hits bring 4000 to 0.
    /// </summary>
    float rigid_deadLife = 4000f;
    /// <summary>
    /// Ticks after a hit before Process_Rigid starts checking whether the body has come to rest.
    /// </summary>
    int rigid_cannotRecoverCount = 0;

    public enum ItemAnimType
    {
        NONE,
        JIHANKI,
        CAMPFIRE,
    }

    /// <summary>
    /// NavMeshAgent speed captured in Awake. SetMovement restores it, which undoes the half and
    /// quarter speeds that some behaviours set.
    /// </summary>
    private float origin_navMeshAgentSpeed;

    // Animation
    private Animator _animator;
    /// <summary>
    /// Last state sent to the Animator. SetAnim skips a request for this same state, and
    /// MovementActionPoint reads it to choose a voice.
    /// </summary>
    private string anim_currentState;
    /// <summary>
    /// Level last applied to the model scale; a change triggers a rescale in FixedUpdate.
    /// </summary>
    int prevLevel;

    /// <summary>
    /// Layers that GetRandomSurface's downward ray can hit.
    /// </summary>
    public LayerMask groundLayerMask;

    // Components
    private NavMeshAgent _agent;
    private Rigidbody _rigid;
    private RiumStatus _status;
    private CharacterModelScript _model;
    /// <summary>
    /// Skinned meshes of the spawned model, collected in SetCharacterModel and used to tint or
    /// destroy their materials.
    /// </summary>
    SkinnedMeshRenderer[] _renderer;

    // NavMesh path status
    NavMeshPath nav_pathCalculated;


    /// <summary>
    /// Caches the components and the agent's base speed. Each character's first treasure search
    /// comes after its own random 1500..2999 ticks.
    /// </summary>
    void Awake()
    {
        _animator = GetComponentInChildren<Animator>();
        _agent = GetComponent<NavMeshAgent>();
        _status = GetComponent<RiumStatus>();
        _rigid = GetComponent<Rigidbody>();

        origin_navMeshAgentSpeed = _agent.speed;

        nav_pathCalculated = new NavMeshPath();

        targetActionPoint_Count.SetRandomWait();
        status_treasureLootCooldown = UnityEngine.Random.Range(treasureLootCooldown_minWait, treasureLootCooldown_maxWait);

        EquipWeapon((RiumWeapon.WeaponType)equipWeapon);
    }

    void OnDrawGizmos()
    {
        M.Util.Nav.DrawPath(_agent.path, 1f);   //目的地までの最短ルートを描 
    }

    /// <summary>
    /// Runs once per physics tick, and every count in this class is measured in these ticks (50 per
    /// second at Unity's default 0.02 s fixed step). The scale update runs even in rigidbody mode,
    /// while rigidbody mode skips all behaviour and the isDead check below.
    /// </summary>
    void FixedUpdate()
    {
        // The scale goes on the Animator's transform, not on the root that carries the agent; for
        // example, level 3 gives 1.3 on every axis.
        if (prevLevel != _status.level)
        {
            prevLevel = _status.level;
            float modelSize = GetCurrentModelSizeByLevel();
            _animator.transform.localScale = new Vector3(modelSize, modelSize, modelSize);
        }

        if (isRigidbodyMode)
        {
            Process_Rigid();
            return;
        }

        // PickUp_Begin made the holder this object's parent, so a zero local position keeps it at
        // the holder's origin every tick.
        if (isPickUp)
        {
            this.transform.localPosition = Vector3.zero;
        }
        else
        {
            switch (movement)
            {
                case Movement.NONE:
                    break;
                case Movement.ROAM:
                    MovementRoam();
                    break;
                case Movement.EAT_FOOD:
                    MovementEatFood();
                    break;
                case Movement.ATTACK_ENEMY:
                    MovementAttackEnemy();
                    break;
                case Movement.MOVETO:
                    MovementMoveTo();
                    break;
                case Movement.BIRTH:
                    MovementBirth();
                    break;
                case Movement.UNISON:
                    MovementUnison();
                    break;
                case Movement.UNISON_PERTNER:
                    MovementUnisonPertner();
                    break;
                case Movement.ITEM_ANIM:
                    MovementItemAnim();
                    break;
                case Movement.FOLLOW_TARGET:
                    MovementFollowTarget();
                    break;
                case Movement.RIDE_UE:
                    MovementRide_Ue();
                    break;
                case Movement.RIDE_SITA:
                    MovementRide_Sita();
                    break;
                case Movement.ACTION_POINT:
                    MovementActionPoint();
                    break;
                case Movement.TREASURE_LOOT:
                    MovementTreasureLoot();
                    break;
            }
        }

        // Outside rigidbody mode, death removes the character at once and leaves a tombstone;
        // deaths in rigidbody mode go through Process_Rigid instead.
        if (_status.isDead)
        {
            Kill(false);
        }
    }

    /// <summary>
    /// For model 0 or 1, always plays one of two model-specific lines, picked 50/50 (chance 0
    /// passes the gate every time).
    /// </summary>
    public void Play_DeadVoice()
    {
        if (modelNumber == 0)
        {
            PlayVoiceRandom2(
                MaingameSound.VoiceType.SAKAMOTO_PAARA,
                MaingameSound.VoiceType.SAKAMOTO_AA,
                0);
        }
        else if (modelNumber == 1)
        {
            PlayVoiceRandom2(
                MaingameSound.VoiceType.SAIGOU_PEE,
                MaingameSound.VoiceType.SAIGOU_BAGIIN,
                0);
        }
    }

    /// <summary>
    /// A player kill only destroys the material objects. Any other death plays the death voice and
    /// sound and places a Prop_Tombstone of the same team where the character stood. Either way,
    /// the character is taken off FreeModeManager's list, and off MaingameManager's when one
    /// exists, before the object is destroyed.
    /// </summary>
    public void Kill(bool killedByPlayer = false)
    {
        if (killedByPlayer)
        {
            Destroy_AllMeshMaterial();
        }
        else
        {
            Play_DeadVoice();

            // Sound
            MaingameSound.Get().PlaySE(
                MaingameSound.SEType.CHARACTER_DEATH);

            // effect
            FreeModeManager.Get().GenerateAndAddPlaceItem(
                this.transform.position,
                this.transform.rotation,
                "Prop_Tombstone",
                _status.team);
        }

        FreeModeManager.Get().CharacterRemoveList(this);
        if (MaingameManager.Get()) { MaingameManager.Get().CharacterRemoveList(this); }
        Destroy(this.gameObject);
    }

    /// <summary>
    /// Size grows by 0.1 per level: level 0 gives 1.0 and level 5 gives 1.5. MovementRide_Ue also
    /// uses it to seat a rider at the right height.
    /// </summary>
    public float GetCurrentModelSizeByLevel()
    {
        return 1f + _status.level * 0.1f;
    }

    /// <summary>
    /// False once the status reports death, or once the character has died from violence in
    /// rigidbody mode.
    /// </summary>
    public bool Get_IsAlive()
    {
        if (_status.isDead) return false;
        if (rigid_deadByPlayerViolence) return false;

        return true;
    }

    /// <summary>
    /// Entering the mode turns the agent off and lets physics move and spin the body. Leaving it
    /// turns the agent back on and makes the body kinematic again.
    /// </summary>
    public void Set_RigidbodyMode(bool flag)
    {
        isRigidbodyMode = flag;

        if (isRigidbodyMode)
        {
            _agent.enabled = false;
            _rigid.isKinematic = false;
            _rigid.freezeRotation = false;
        }
        else
        {
            _agent.enabled = true;
            _rigid.isKinematic = true;
        }
    }

    /// <summary>
    /// Throws the character into rigidbody mode with an impulse of forceDirection * power and plays
    /// Violence_Dead. A living target loses round(power * 10) food, so power 2.34 costs 23; a body
    /// already dead from violence loses power * 10 of rigid_deadLife instead. One of two pain
    /// voices always plays.
    /// </summary>
    public void Violence_Attack(Vector3 forceDirection, float power)
    {
        Set_RigidbodyMode(true);

        _rigid.AddForce(forceDirection * power, ForceMode.Impulse);

        // Process_Rigid waits out these ticks before testing velocity, so the body is not judged
        // at rest before the impulse has moved it.
        rigid_cannotRecoverCount = 49;
        SetAnim("Violence_Dead");

        if (this.rigid_deadByPlayerViolence)
        {
            rigid_deadLife -= power * 10f;
        }
        else
        {
            _status.DamageFood(Mathf.RoundToInt(power * 10f));
        }

        PlayVoiceRandom2(
            MaingameSound.VoiceType.ITTAI,
            MaingameSound.VoiceType.YAMETEYA,
            0);

        Debug.Log("Hit _rigid.velocity : " + _rigid.velocity);
        Debug.Log("Hit Violence_Attack : " + _rigid.velocity.sqrMagnitude + "/" + _rigid.angularVelocity);
    }

    /// <summary>
    /// Rigidbody-mode tick. After death, the body is tinted magenta and voiced once, then stays
    /// until rigid_deadLife is spent. While alive, it waits out rigid_cannotRecoverCount; once its
    /// speed is 0.02 or less (squared speed 0.0004), it returns to agent control, plays Idle and
    /// roams.
    /// </summary>
    public void Process_Rigid()
    {
        if (_status.isDead)
        {
            // The flag makes the tint and the voice happen only on the first dead tick.
            if (!rigid_deadByPlayerViolence)
            {
                rigid_deadByPlayerViolence = true;

                Set_AllMeshMaterialColor(Color.magenta);

                Play_DeadVoice();
            }

            if (rigid_deadLife <= 0f)
            {
                // Kill(true) leaves no tombstone and destroys the material objects.
                this.Kill(true);
            }
        }
        else
        {
            if (rigid_cannotRecoverCount <= 0)
            {
                if (_rigid.velocity.sqrMagnitude <= 0.0004f)
                {
                    Set_RigidbodyMode(false);

                    SetAnim("Idle");
                    SetMovement(Movement.ROAM);
                }
            }
            else
            {
                rigid_cannotRecoverCount--;
            }
        }
    }

    /// <summary>
    /// Tints every material of every skinned mesh. _renderer is filled by SetCharacterModel, so
    /// that method must have run first.
    /// </summary>
    public void Set_AllMeshMaterialColor(Color c)
    {
        for(int i=0; i<_renderer.Length; i++)
        {
            for(int j=0; j<_renderer[i].materials.Length; j++)
            {
                _renderer[i].materials[j].color = c;
            }
        }
    }

    /// <summary>
    /// Destroys the material objects of every skinned mesh; Kill(true) calls this just before
    /// destroying the character.
    /// </summary>
    public void Destroy_AllMeshMaterial()
    {
        for(int i=0; i<_renderer.Length; i++)
        {
            for(int j=0; j<_renderer[i].materials.Length; j++)
            {
                Destroy(_renderer[i].materials[j]);
            }
        }
    }

    /// <summary>
    /// Warp updates the NavMeshAgent's own position as well, which setting the transform alone does
    /// not do.
    /// </summary>
    public void SetPosition(Vector3 pos)
    {
        this.transform.position = pos;
        _agent.Warp(pos);
    }

    /// <summary>
    /// Turns the agent on before pausing it, because Unity reports an error when isStopped is set
    /// on a disabled agent; the agent pauses on its current path.
    /// </summary>
    public void WalkStop()
    {
        _agent.enabled = true;
        _agent.isStopped = true;
    }

    /// <summary>
    /// Turns the agent on and lets it continue along its path.
    /// </summary>
    public void WalkResume()
    {
        _agent.enabled = true;
        _agent.isStopped = false;
    }

    /// <summary>
    /// Sets a destination only when the agent has no path, so calling this every tick does not
    /// re-plan; while a path exists, a new pos is ignored.
    /// </summary>
    public void WalkTo(Vector3 pos)
    {
        if (_agent.hasPath == false)
        {
            _agent.SetDestination(pos);
        }
    }

    /// <summary>
    /// Every behaviour switch goes through here: the step and the count restart at 0, weapon
    /// visibility is reset from equipWeapon, all held props are hidden, and the agent speed returns
    /// to its base value. Calling it with the current movement still restarts that behaviour from
    /// step 0.
    /// </summary>
    public void SetMovement(Movement m)
    {
        movement = m;
        movementState = 0;
        movementCount = 0;

        UpdateShowCharacterWeaponModel();
        _model.HideAllKomono();

        _agent.speed = origin_navMeshAgentSpeed;
    }

    /// <summary>
    /// Moves to another step of the same behaviour, leaving props and speed as they are.
    /// </summary>
    public void SetMovementState(int s)
    {
        movementState = s;
        movementCount = 0;
    }

    /// <summary>
    /// Returns true and resets the count on the call where movementCount already equals or exceeds
    /// countMax. Starting from 0 this takes countMax + 1 calls, so CountUpMoveCount(49) first
    /// returns true on the 50th call.
    /// </summary>
    public bool CountUpMoveCount(int countMax)
    {
        if (movementCount >= countMax)
        {
            movementCount = 0;
            return true;
        }

        movementCount++;
        return false;
    }

    /// <summary>
    /// Player-ordered walk: ends any pairing, ride or item animation first, then starts MOVETO.
    /// Each End call only clears its field when that link is empty.
    /// </summary>
    public void SetMovementMoveTo(Vector3 pos)
    {
        moveToCount = 0;
        moveToTarget = pos;
        EndCharacterUnison();
        EndRide_Ue();
        EndRide_Sita();
        EndCharacterItemAnim();
        SetMovement(Movement.MOVETO);
    }

    public void SetMovementEatFood(RiumFood food)
    {
        // A character pulled to food leaves its pairing, ride and item first, as its own states do.
        EndCharacterUnison();
        EndRide_Ue();
        EndRide_Sita();
        EndCharacterItemAnim();
        targetFood = food;
        SetMovement(Movement.EAT_FOOD);
    }

    /// <summary>
    /// True only when path computation has finished and the result stops short of the destination;
    /// a pending path counts as not partial.
    /// </summary>
    public bool Agent_PathPartial()
    {
        if (_agent.pathPending == false)
        {
            if (_agent.pathStatus == NavMeshPathStatus.PathPartial)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Before the roam cycle, checks for something better in a fixed priority: food, enemy,
    /// treasure, partner, item, action point. Each search acts only on its own timer, so most ticks
    /// fall through to the switch. Steps: 0 rolls a target and timers, 1 waits, 2 walks, 3 waits, 4
    /// picks an idle motion, 5 holds it, and then ROAM restarts at step 0.
    /// </summary>
    void MovementRoam()
    {
        // Search near food
        SearchNearFood();
        if (targetFood)
        {
            SetMovement(Movement.EAT_FOOD);
            return;
        }

        SearchNearEnemy();
        if (targetEnemy)
        {
            SetMovement(Movement.ATTACK_ENEMY);
            return;
        }

        SearchTreasureLoot();
        if (targetTreasureLoot)
        {
            SetMovement(Movement.TREASURE_LOOT);
            return;
        }

        // SearchUnisonCharacter has already started the pairing through SetCharacterUnison, so
        // here the roam tick only needs to stop.
        SearchUnisonCharacter();
        if (targetUnison)
        {
            return;
        }

        SearchItemAnim();
        if (targetItem)
        {
            SetMovement(Movement.ITEM_ANIM);
            return;
        }

        SearchActionPoint();
        if (targetActionPoint)
        {
            SetMovement(Movement.ACTION_POINT);
            return;
        }

        switch (movementState)
        {
            case 0:
                UpdateShowCharacterWeaponModel();

                // Picks a point within 10 units on ground found by a downward ray; if the ray
                // misses, GetRandomSurface returns Vector3.zero.
                this.roamTarget = GetRandomSurface(this.transform.position, 10f);
                // Stopping first keeps the character standing while step 1 waits roamStartCount
                // ticks.
                WalkStop();
                WalkTo(this.roamTarget);
                // Integer Random.Range excludes its upper bound, so this gives 50..299 ticks of
                // waiting, 150..399 of walking and 50..149 of standing.
                roamStartCount = UnityEngine.Random.Range(50, 300);
                roamEndCount = UnityEngine.Random.Range(150, 400);
                idleMotionStartCount = UnityEngine.Random.Range(50, 150);
                roamSpecial_Korobu = false;
                roamSpecial_KorogariMove = false;
                roamSpecial_SyakusakaMove = false;
                // Rolls 0, 1 and 2 each select one special variant (1 in 10 each); rolls 3..9 keep
                // the plain walk.
                int roamSpecial = UnityEngine.Random.Range(0, 10);
                if (roamSpecial == 0) roamSpecial_Korobu = true;
                else if (roamSpecial == 1) roamSpecial_KorogariMove = true;
                else if (roamSpecial == 2) roamSpecial_SyakusakaMove = true;

                if (roamStartSpecial_Tumayouji)
                {
                    SetAnim("Idle_Tumayouji");
                }
                else
                {
                    SetAnim("Idle_00");
                }
                roamStartSpecial_Tumayouji = false;

                SetMovementState(1);

                break;
            case 1:
                // When no path could be found, the walk is skipped and the character goes straight
                // to picking an idle motion.
                if (CountUpMoveCount(roamStartCount))
                {
                    if (_agent.pathStatus == NavMeshPathStatus.PathInvalid)
                    {
                        SetMovementState(4);
                        break;
                    }

                    if (roamSpecial_KorogariMove)
                    {
                        // Speeds set here last until the next SetMovement restores the base speed.
                        _agent.speed = origin_navMeshAgentSpeed * 0.5f;
                        SetAnim("Walk_01");

                        PlayVoiceRandom2(
                            MaingameSound.VoiceType.WAAI,
                            MaingameSound.VoiceType.TANOSII,
                            1);
                    }
                    else if(roamSpecial_SyakusakaMove)
                    {
                        _agent.speed = origin_navMeshAgentSpeed * 0.25f;
                        SetAnim("Idle_Syakusaka");
                    }
                    else
                    {
                        SetAnim("Walk");
                    }

                    WalkResume();
                    SetMovementState(2);
                }
                break;
            case 2:
                // This variant counts by hand so it can act on exact ticks. With roamEndCount 200,
                // Idle_05 starts when the count reaches 100, and at 150 the character stops and
                // holds that motion in step 5 for about 280 ticks.
                if (roamSpecial_Korobu)
                {
                    if (movementCount == (int)(roamEndCount * 0.50f))
                    {
                        idleMotionEndCount = 280;
                        roamStateLength = 0;

                        SetAnim("Idle_05");
                    }

                    if (movementCount == (int)(roamEndCount * 0.50f) + 50)
                    {
                        WalkStop();
                        SetMovementState(5);
                    }
                    else
                    {
                        movementCount++;
                    }
                }
                else
                {
                    // The walk ends when its time runs out or when the agent arrives, whichever
                    // comes first.
                    if (CountUpMoveCount(roamEndCount) || GetReachedDestination())
                    {
                        WalkStop();
                        SetAnim("Idle_00");

                        SetMovementState(3);
                    }
                }
                break;
            case 3:
                if (CountUpMoveCount(idleMotionStartCount))
                {
                    SetMovementState(4);
                }
                break;
            case 4:
                // Random.Range(0, 13) yields 0..12, one case each; most cases set how long step 5
                // holds the motion.
                switch (Random.Range(0, 13))
                {
                    case 0:
                        // ニュートラル
                        idleMotionEndCount = 200;
                        roamStateLength = 0;

                        SetAnim("Idle_00");

                        break;
                    case 1:
                        // 立ち止まって寝る
                        idleMotionEndCount = Random.Range(300,600);
                        roamStateLength = 0;

                        SetAnim("Idle_01");

                        PlayVoice(MaingameSound.VoiceType.NEMUI, 1);

                        break;
                    case 2:
                        // 立ち止まって寝る
                        idleMotionEndCount = Random.Range(300, 600);
                        roamStateLength = 0;

                        SetAnim("Idle_02");

                        PlayVoice(MaingameSound.VoiceType.NEMUI, 1);

                        break;
                    case 3:
                        // お酒を飲んで座る
                        idleMotionEndCount = 350;
                        roamStateLength = 1;

                        SetAnim("Idle_Sake");
                        // Motions with a held prop hide the weapon; the SetMovement at the end of
                        // the cycle hides the prop and shows the weapon again.
                        HideCharacterWeaponModel();
                        _model.ShowSake(true);

                        PlayVoice(MaingameSound.VoiceType.TYAAN, 1);

                        break;
                    case 4:
                        // 立ち止まって座る
                        idleMotionEndCount = Random.Range(300, 600);
                        roamStateLength = 0;

                        SetAnim("Idle_04");

                        PlayVoice(MaingameSound.VoiceType.TANOSII, 1);

                        break;
                    case 5:
                        // 新聞を読んで座る
                        idleMotionEndCount = Random.Range(300, 600);
                        roamStateLength = 0;

                        SetAnim("Idle_Sinbun_01");

                        HideCharacterWeaponModel();
                        _model.ShowSinbun_01(true);

                        break;
                    case 6:
                        // 新聞を読んで座る
                        idleMotionEndCount = Random.Range(300, 600);
                        roamStateLength = 0;

                        SetAnim("Idle_Sinbun_02");

                        HideCharacterWeaponModel();
                        _model.ShowSinbun_02(true);

                        break;
                    case 7:
                        // ゲームボーイをして座る
                        idleMotionEndCount = Random.Range(300, 600);
                        roamStateLength = 0;

                        SetAnim("Idle_GameBoy_01");
                        HideCharacterWeaponModel();
                        _model.ShowGameBoy_01(true);

                        PlayVoice(MaingameSound.VoiceType.WAAI, 1);

                        break;
                    case 8:
                        // ゲームボーイをして座る
                        idleMotionEndCount = Random.Range(300, 600);
                        roamStateLength = 0;

                        SetAnim("Idle_GameBoy_02");

                        HideCharacterWeaponModel();
                        _model.ShowGameBoy_02(true);

                        PlayVoice(MaingameSound.VoiceType.WAAI, 1);

                        break;
                    case 9:
                        // ちょうちょを追う
                        GameObject butterly = FreeModeManager.Get().GeneratePrefab(
                            this.transform.position,
                            this.transform.rotation,
                            "Prefab_Butterfly",
                            _status.team);
                        // The spawned butterfly becomes the follow target, and the character
                        // leaves ROAM entirely, skipping step 5.
                        this.targetFollow = butterly;
                        SetMovement(Movement.FOLLOW_TARGET);

                        return;
                    case 10:
                        // くしゃみをする
                        idleMotionEndCount = Random.Range(200, 200);
                        roamStateLength = 0;

                        SetAnim("Idle_Kusyami");

                        break;
                    case 11:
                        idleMotionEndCount = Random.Range(200, 600);
                        roamStateLength = 0;

                        SetAnim("Idle_Nobi");

                        break;
                    case 12:
                        // ラジオ
                        idleMotionEndCount = Random.Range(600, 600);
                        roamStateLength = 0;

                        SetAnim("Idle_Radio");

                        break;
                }
                SetMovementState(5);

                break;
            case 5:
                // Uses SetMovement rather than SetMovementState, so props are hidden and the cycle
                // restarts from step 0.
                if (CountUpMoveCount(idleMotionEndCount))
                {
                    SetMovement(Movement.ROAM);
                }
                break;
        }
    }

    /// <summary>
    /// Ends any pairing or item animation first; those End calls reset movement to ROAM, but
    /// targetEnemy stays set, so MovementRoam sends the character back here on a later tick. Step 0
    /// chases until within 2 units. Step 1 is a 50-tick swing that turns toward the enemy and lands
    /// its damage, sound and hit effect on the 30th tick.
    /// </summary>
    void MovementAttackEnemy()
    {
        if (targetUnison)
        {
            EndCharacterUnison();
        }

        if (targetItem)
        {
            EndCharacterItemAnim();
        }

        // A destroyed enemy reads as false; the field is cleared of that reference before roaming,
        // and for model 0 or 1 a victory voice always plays.
        if (!targetEnemy)
        {
            this.targetEnemy = null;
            SetMovement(Movement.ROAM);

            if (modelNumber == 0)
            {
                PlayVoice(MaingameSound.VoiceType.SAKAMOTO_YATTAYO, 0);
            }
            else if (modelNumber == 1)
            {
                PlayVoice(MaingameSound.VoiceType.SAIGOU_YOSSYA, 0);
            }

            return;
        }

        switch (movementState)
        {
            case 0:
                float d = Vector3.Distance(this.transform.position, targetEnemy.transform.position);

                if (d <= 2f)
                {
                    SetAnim("Attack");

                    WalkStop();
                    SetMovementState(1);

                    targetEnemyAkirameCount = 0;

                    // 攻撃開始!
                    if (modelNumber == 0)
                    {
                        PlayVoiceRandom2(
                            MaingameSound.VoiceType.SAKAMOTO_SAKATYAN,
                            MaingameSound.VoiceType.SAKAMOTO_ABUNAI,
                            2);
                    }
                    else if (modelNumber == 1)
                    {
                        PlayVoiceRandom2(
                            MaingameSound.VoiceType.SAIGOU_BAGIIN,
                            MaingameSound.VoiceType.SAIGOU_SYOUBUDA,
                            2);
                    }
                }
                else
                {
                    SetAnim("Walk");

                    WalkResume();
                    WalkTo(this.targetEnemy.transform.position);

                    // After 120 walking ticks, SearchNearEnemy gets its turn every tick. It may
                    // switch to another enemy within 4 units, or overwrite targetEnemy with an
                    // empty result, in which case the next tick roams.
                    if (targetEnemyAkirameCount >= targetEnemyAkirameWait)
                    {
                        SearchNearEnemy();
                    }
                    else
                    {
                        targetEnemyAkirameCount++;
                    }
                }

                break;
            case 1:
                RotateTowards(this.targetEnemy.transform.position);

                // Switching to Idle before returning to step 0 matters: SetAnim ignores a repeat
                // of the current state, so the next Attack replays only because another state came
                // in between.
                if (CountUpMoveCount(49))
                {
                    SetAnim("Idle");

                    SetMovementState(0);
                }
                else if (movementCount == 30)
                {
                    // Sound
                    MaingameSound.Get().PlaySE(
                        MaingameSound.SEType.HIT_LIGHT);

                    // Hit
                    targetEnemy.Damage(_status.GetAttackPower());

                    // effect
                    Vector3 effectEnemyCenter = this.targetEnemy.transform.position;
                    effectEnemyCenter.y += 0.5f;
                    FreeModeManager.Get().GeneratePrefab(
                        effectEnemyCenter,
                        Quaternion.identity,
                        "Effect_Hit",
                        _status.team);
                }
                break;
        }
    }

    /// <summary>
    /// Walks to targetFood and, once within 1.25 units, eats on every tick: each tick adds the
    /// food's lifeGain and foodGain and deals 1 damage to the food's status. Eating stops when the
    /// food rate reaches 0.99 or when the food is gone.
    /// </summary>
    void MovementEatFood()
    {
        if (!targetFood)
        {
            targetFood = null;
            SetMovement(Movement.ROAM);
            return;
        }

        float distance = Vector3.Distance(this.transform.position, targetFood.transform.position);
        if (distance <= 1.25f)
        {
            // Eat
            RotateTowards(this.targetFood.transform.position);

            SetAnim("EatFood");

            WalkStop();
            _status.RecoverLife(targetFood.lifeGain);
            _status.GainFood(targetFood.foodGain);
            targetFood.GetStatus().Damage(1);

            // A successful bite forgets all previously unreachable foods.
            avoidTargetList.Clear();

            if (_status.GetFood_CurrentRate() >= 0.99f)
            {
                WalkResume();
                // Replacing the path with one to the current spot keeps the resumed agent from
                // walking on toward the food.
                _agent.SetDestination(this.transform.position);
                this.targetFood = null;
                SetMovement(Movement.ROAM);

                // One meal in three makes the next roam cycle open with Idle_Tumayouji.
                if (Random.Range(0, 3) == 0)
                {
                    roamStartSpecial_Tumayouji = true;
                }
            }
        }
        else
        {
            SetAnim("Walk");

            WalkResume();
            WalkTo(this.targetFood.transform.position);

            // With a partial path, the avoid list is cleared and SearchNearFood runs on its timer;
            // it may retarget, or reject the food and remember it.
            if (targetFood && Agent_PathPartial())
            {
                Debug.Log("Agent_PathPartial");
                avoidTargetList.Clear();
                SearchNearFood();
            }
        }
    }

    /// <summary>
    /// Walks to moveToTarget, but yields to any enemy within 4 units (SearchNearEnemy has already
    /// switched to ATTACK_ENEMY) and gives up on a partial path.
    /// </summary>
    void MovementMoveTo()
    {
        SearchNearEnemy();
        if (targetEnemy)
        {
            return;
        }

        if (Agent_PathPartial())
        {
            targetFood = null;
            SetMovement(Movement.ROAM);
            return;
        }

        switch (movementState)
        {
            case 0:
                SetAnim("Walk");

                WalkResume();
                _agent.SetDestination(this.moveToTarget);
                SetMovementState(1);
                break;
            case 1:
                // Ends on arrival or after about 250 ticks in this step, whichever comes first.
                if (GetReachedDestination() || moveToCount >= 250)
                {
                    SetAnim("Idle");

                    SetMovement(Movement.ROAM);
                }
                moveToCount++;
                break;
        }
    }

    /// <summary>
    /// Spawn intro: on the first tick the character turns to a random yaw of 0..358 degrees and
    /// starts Jump, then roams after 60 ticks.
    /// </summary>
    void MovementBirth()
    {
        switch (movementState)
        {
            case 0:
                if (movementCount == 0)
                {
                    this.transform.rotation = Quaternion.Euler(0f, UnityEngine.Random.Range(0, 359), 0f);

                    // SetAnim passes the 0.3 to CrossFadeInFixedTime as its time offset in
                    // seconds, so the jump starts partway into its clip.
                    SetAnim("Jump", 0.3f);
                }

                if (CountUpMoveCount(59))
                {
                    SetMovement(Movement.ROAM);
                }
                break;
        }
    }

    /// <summary>
    /// Initiator side of a pairing. It ends the pairing if the partner is gone, is 4 or more units
    /// away, or an enemy appears. On the first tick it stops, faces the partner and rolls one of
    /// five joint actions (0..4), starting the same animation on both; only the initiator counts
    /// the duration, and it ends the pairing for both.
    /// </summary>
    void MovementUnison()
    {
        if (!targetUnison)
        {
            EndCharacterUnison();
            return;
        }

        if (Vector3.Distance(this.transform.position, targetUnison.transform.position) >= 4f)
        {
            EndCharacterUnison();
            return;
        }

        SearchNearEnemy();
        if (targetEnemy)
        {
            EndCharacterUnison();
            return;
        }

        switch (movementState)
        {
            case 0:
                RotateTowards(targetUnison.transform.position);

                if (movementCount == 0)
                {
                    WalkStop();

                    int unisonType = Random.Range(0, 5);
                    if (unisonType == 0)
                    {
                        // 困ってるアニメーション
                        unisonEndCount = 199;

                        SetAnim("Unison_00");
                        targetUnison.SetAnim("Unison_00");

                        PlayVoice(MaingameSound.VoiceType.KONNITIHA, 1);
                    }
                    else if (unisonType == 1)
                    {
                        // 体操アニメーション
                        unisonEndCount = 380;

                        SetAnim("Unison_01");
                        targetUnison.SetAnim("Unison_01");

                        // A roll of 2 plays no voice, so a third of these starts are silent.
                        int vType = Random.Range(0, 3);
                        if (vType == 0)
                        {
                            PlayVoice(MaingameSound.VoiceType.YAHHO, 0);
                        }
                        else if (vType == 1)
                        {
                            PlayVoice(MaingameSound.VoiceType.TANOSII, 0);
                        }
                    }
                    else if (unisonType == 2)
                    {
                        // 喧嘩
                        unisonEndCount = 350;

                        SetAnim("Unison_Kenka");
                        targetUnison.SetAnim("Unison_Kenka");

                        // エフェクト
                        EffectKenkaHit ekh = FreeModeManager.Get().GeneratePrefab(
                            this.transform.position,
                            Quaternion.identity,
                            "Effect_KenkaHit",
                            _status.team).GetComponent<EffectKenkaHit>();
                        // The spawned effect is given both characters of this pairing.
                        ekh.kenkaCharacter_1 = this;
                        ekh.kenkaCharacter_2 = targetUnison;

                        if (modelNumber == 0)
                        {
                            PlayVoice(MaingameSound.VoiceType.SAKAMOTO_ABUNAI, 0);
                        }
                        else if (modelNumber == 1)
                        {
                            PlayVoice(MaingameSound.VoiceType.SAIGOU_SYOUBUDA, 0);
                        }
                    }
                    else if (unisonType == 3)
                    {
                        // 騎乗
                        targetRide_Sita = targetUnison;
                        // Turns the pairing into a ride: this character becomes the rider
                        // (RIDE_UE) and its partner the mount (RIDE_SITA). targetUnison stays set
                        // on both until an EndRide call clears it.
                        targetUnison.targetRide_Ue = this;

                        SetMovement(Movement.RIDE_UE);
                        targetUnison.SetMovement(Movement.RIDE_SITA);

                        if (modelNumber == 0)
                        {
                            PlayVoice(MaingameSound.VoiceType.SAKAMOTO_YATTAYO, 0);
                        }
                        else if (modelNumber == 1)
                        {
                            PlayVoice(MaingameSound.VoiceType.SAIGOU_YOSSYA, 0);
                        }

                        // The ride now runs in MovementRide_Ue, so the unison countdown below must
                        // not apply to it.
                        return;
                    }
                    else if (unisonType == 4)
                    {
                        // 踊り
                        unisonEndCount = 300;

                        SetAnim("Dance_00");
                        targetUnison.SetAnim("Dance_00");

                        int vType = Random.Range(0, 3);
                        if (vType == 0)
                        {
                            PlayVoice(MaingameSound.VoiceType.YAHHO, 0);
                        }
                        else if (vType == 1)
                        {
                            PlayVoice(MaingameSound.VoiceType.TANOSII, 0);
                        }
                    }
                }

                // The count starts on the same tick as the action, so the action lasts
                // unisonEndCount + 1 ticks. EndCharacterUnison then resets both sides and gives
                // both a 750-tick pairing cooldown.
                if (CountUpMoveCount(unisonEndCount))
                {
                    EndCharacterUnison();
                }

                break;
        }
    }

    /// <summary>
    /// Partner side: it only faces the initiator and stands still, while the initiator controls
    /// timing and animation. An enemy found here ends the pairing for both.
    /// </summary>
    void MovementUnisonPertner()
    {
        if (!targetUnison)
        {
            EndCharacterUnison();
            return;
        }

        SearchNearEnemy();
        if (targetEnemy)
        {
            EndCharacterUnison();
            return;
        }

        RotateTowards(targetUnison.transform.position);
        WalkStop();
    }

    /// <summary>
    /// Uses a vending-machine or campfire item: the character walks until within 2 or 3 units, then
    /// plays the item's animation for about 350 or 450 ticks. Food and enemies found meanwhile take
    /// priority.
    /// </summary>
    void MovementItemAnim()
    {
        if (!targetItem)
        {
            EndCharacterItemAnim();
            SetMovement(Movement.ROAM);
            return;
        }

        SearchNearFood();
        if (targetFood)
        {
            EndCharacterItemAnim();
            SetMovement(Movement.EAT_FOOD);
            return;
        }

        SearchNearEnemy();
        if (targetEnemy)
        {
            EndCharacterItemAnim();
            return;
        }

        float itemAnimRadius = 2f;
        if (itemAnimType == ItemAnimType.JIHANKI)
        {
            itemAnimRadius = 2f;
        }
        else if (itemAnimType == ItemAnimType.CAMPFIRE)
        {
            itemAnimRadius = 3f;
        }

        float d = Vector3.Distance(this.transform.position, targetItem.transform.position);

        if (d <= itemAnimRadius)
        {
            RotateTowards(this.targetItem.transform.position);

            // movementCount is 0 only on the first in-range tick, so the stop, the animation and
            // the voice happen once.
            if (movementCount == 0)
            {
                WalkStop();

                if (itemAnimType == ItemAnimType.JIHANKI)
                {
                    itemAnimEndCount = 350;

                    SetAnim("Idle_Jihanki");

                    if (modelNumber == 0)
                    {
                        PlayVoice(MaingameSound.VoiceType.SAKAMOTO_YATTAYO, 1);
                    }
                    else if (modelNumber == 1)
                    {
                        PlayVoice(MaingameSound.VoiceType.SAIGOU_YOSSYA, 1);
                    }
                }
                else if (itemAnimType == ItemAnimType.CAMPFIRE)
                {
                    itemAnimEndCount = 450;

                    SetAnim("Idle_Takibi");

                    PlayVoice(MaingameSound.VoiceType.SAMU, 1);
                }
            }

            // EndCharacterItemAnim sets the 750-tick cooldown for this item type and resets
            // movement to ROAM.
            if (CountUpMoveCount(itemAnimEndCount))
            {
                EndCharacterItemAnim();
            }
        }
        else
        {
            SetAnim("Walk");

            WalkResume();
            WalkTo(targetItem.transform.position);
        }
    }

    /// <summary>
    /// Follows targetFollow at half speed; within 1.5 units it stops and watches, and after 501
    /// watching ticks it returns to roaming. Walking ticks do not reset the count, so watching time
    /// accumulates across separate close spells.
    /// </summary>
    void MovementFollowTarget()
    {
        if (!targetFollow)
        {
            EndFollowTarget();
            return;
        }

        SearchNearEnemy();
        if (targetEnemy)
        {
            EndFollowTarget();
            return;
        }

        switch (movementState)
        {
            case 0:
                float d = Vector3.Distance(this.transform.position, targetFollow.transform.position);

                if (d <= 1.5f)
                {
                    // 目的地に到着したので、見続ける
                    RotateTowards(targetFollow.transform.position);

                    WalkStop();
                    SetAnim("Follow_Look");

                    if (CountUpMoveCount(treasureLootCooldown_retry))
                    {
                        EndFollowTarget();
                    }
                }
                else
                {
                    SetAnim("Follow_Walk");

                    _agent.speed = origin_navMeshAgentSpeed * 0.5f;

                    WalkResume();
                    WalkTo(targetFollow.transform.position);
                }
                break;
        }
    }

    /// <summary>
    /// Rider side: step 0 makes this character a child of the mount and turns off its agent, so
    /// only the parent moves it. Step 1 eases 10% per tick toward a seat offset and ends the ride
    /// after 501 ticks.
    /// </summary>
    void MovementRide_Ue()
    {
        if (!targetRide_Sita)
        {
            EndRide_Ue();
            return;
        }

        switch (movementState)
        {
            case 0:
                // Set Sita and Ue model parent
                this.transform.parent = targetRide_Sita.transform;
                WalkStop();
                _agent.enabled = false;

                // Set Ue and Sita anim
                SetAnim("Idle_UmaUe");
                targetRide_Sita.SetAnim("Idle_UmaSita");

                SetMovementState(1);
                break;
            case 1:
                this.transform.localRotation = Quaternion.Lerp(
                    this.transform.localRotation,
                    Quaternion.identity,
                    0.1f);

                // Seat height follows the mount's size: a level 0 mount gives y = 1.0 - 0.85 =
                // 0.15, and level 5 gives 0.65.
                this.transform.localPosition = Vector3.Lerp(
                    this.transform.localPosition,
                    new Vector3(
                        0,
                        targetRide_Sita.GetCurrentModelSizeByLevel() - 0.85f,
                        -0.1f),
                    0.1f);

                if (CountUpMoveCount(treasureLootCooldown_retry))
                {
                    EndRide_Ue();
                }
                break;
        }
    }

    /// <summary>
    /// Mount side: wanders between random ground points within 10 units, carrying the rider as its
    /// child, and picks a new point on arrival or once 201 not-yet-arrived ticks have passed. An
    /// enemy ends the ride for both.
    /// </summary>
    void MovementRide_Sita()
    {
        if (!targetRide_Ue)
        {
            EndRide_Sita();
            return;
        }

        SearchNearEnemy();
        if (targetEnemy)
        {
            EndRide_Sita();
            return;
        }

        switch (movementState)
        {
            case 0:
                _agent.SetDestination(
                    GetRandomSurface(this.transform.position, 10f));

                WalkResume();

                SetMovementState(1);
                break;
            case 1:
                if (GetReachedDestination() || CountUpMoveCount(200))
                {
                    _agent.SetDestination(
                    GetRandomSurface(this.transform.position, 10f));
                }
                break;
        }
    }

    /// <summary>
    /// Walks to a claimed action point. Inside actionStartRadius it spends actionPoint_EndCount
    /// ticks, using movementCount as a sub-step: 1 sets up props, animation and voice once, and 2
    /// holds and, for isMoveToPoint points, eases onto the point's pose with the agent off. Leaving
    /// the radius resets movementCount to 0, so the setup runs again on return.
    /// </summary>
    void MovementActionPoint()
    {
        if (!targetActionPoint)
        {
            EndActionPoint();
            SetMovement(Movement.ROAM);
            return;
        }

        SearchNearFood();
        if (targetFood)
        {
            EndActionPoint();
            SetMovement(Movement.EAT_FOOD);
            return;
        }

        SearchNearEnemy();
        if (targetEnemy)
        {
            EndActionPoint();
            return;
        }

        float d = Vector3.Distance(this.transform.position, targetActionPoint.transform.position);

        switch (movementState)
        {
            case 0:
                if (d <= targetActionPoint.actionStartRadius)
                {
                    // The stay countdown runs only while the character is inside the radius.
                    if (actionPoint_EndCount <= 0)
                    {
                        // MovementがROAMに戻るときに、無限ループしないように
                        avoidTargetList.Clear();

                        EndActionPoint();
                        SetMovement(Movement.ROAM);
                    }
                    else
                    {
                        actionPoint_EndCount--;

                        if (movementCount == 0)
                        {
                            movementCount = 1;
                        }

                        if (movementCount == 1)
                        {
                            WalkStop();

                            if (targetActionPoint.isPlayCharacterAnim)
                            {
                                if (targetActionPoint.komonoFamicom)
                                {
                                    _model.ShowFamicom(true);
                                }

                                if (targetActionPoint.komonoGuitar)
                                {
                                    if (modelNumber == 0)
                                    {
                                        _model.Show_Pillow_AirGuitar(true);

                                        PlayVoiceRandom2(
                                            MaingameSound.VoiceType.SAKAMOTO_TWOHAND,
                                            MaingameSound.VoiceType.SAKAMOTO_BOWLING,
                                            0);
                                    }
                                    else if (modelNumber == 1)
                                    {
                                        _model.Show_Guitar(true);

                                        PlayVoiceRandom2(
                                            MaingameSound.VoiceType.SAIGOU_EZONO,
                                            MaingameSound.VoiceType.SAIGOU_BOKUNOPURUTABU,
                                            0);
                                    }
                                }

                                SetAnim(targetActionPoint.GetRandomAnimState());

                                // The voice follows whichever animation GetRandomAnimState picked;
                                // this holds even when SetAnim skipped a repeat, because
                                // anim_currentState already matches.
                                if (anim_currentState == "Idle_01" ||
                                    anim_currentState == "Idle_02")
                                {
                                    PlayVoice(MaingameSound.VoiceType.NEMUI, 1);
                                }

                                if (anim_currentState == "Idle_Jump_02" ||
                                    anim_currentState == "Idle_Jump_03")
                                {
                                    PlayVoiceRandom2(
                                        MaingameSound.VoiceType.WAAI,
                                        MaingameSound.VoiceType.TANOSII,
                                        1);
                                }

                                if (anim_currentState == "Action_Heater")
                                {
                                    PlayVoice(MaingameSound.VoiceType.SAMU, 1);
                                }

                                if (anim_currentState == "Action_PC")
                                {
                                    PlayVoiceRandom2(
                                        MaingameSound.VoiceType.WAAI,
                                        MaingameSound.VoiceType.TANOSII,
                                        1);
                                }
                            }

                            movementCount = 2;
                        }

                        if (movementCount == 2)
                        {
                            if (targetActionPoint.isMoveToPoint)
                            {
                                // EndActionPoint turns the agent back on when the stay ends.
                                _agent.enabled = false;

                                this.transform.localRotation = Quaternion.Lerp(
                                    this.transform.localRotation,
                                    targetActionPoint.transform.rotation,
                                    0.1f);

                                this.transform.localPosition = Vector3.Lerp(
                                    this.transform.localPosition,
                                    targetActionPoint.transform.position,
                                    0.1f);
                            }
                        }
                    }
                }
                else
                {
                    movementCount = 0;

                    SetAnim("Walk");

                    WalkResume();
                    WalkTo(this.targetActionPoint.transform.position);

                    if (targetActionPoint && Agent_PathPartial())
                    {
                        Debug.Log("Agent_PathPartial");
                        avoidTargetList.Clear();
                        SearchActionPoint();
                    }
                }
                break;
        }
    }

    /// <summary>
    /// Approaches targetTreasureLoot and gives up after 1000 approach ticks. Within startLootRadius
    /// it plays the loot's animation and turns toward the loot's rotation for 301 ticks, then calls
    /// LootItem once. A non-null result goes to FreeModeManager.LootItem and the cooldown is
    /// re-rolled to 1500..2999; in every case the character then roams.
    /// </summary>
    void MovementTreasureLoot()
    {
        if (!targetTreasureLoot)
        {
            EndTreasureLoot();
            SetMovement(Movement.ROAM);
            return;
        }

        SearchNearFood();
        if (targetFood)
        {
            EndTreasureLoot();
            SetMovement(Movement.EAT_FOOD);
            return;
        }

        SearchNearEnemy();
        if (targetEnemy)
        {
            // EndTreasureLoot only clears the target, because SearchNearEnemy has already switched
            // movement to ATTACK_ENEMY.
            EndTreasureLoot();
            return;
        }

        float d = Vector3.Distance(this.transform.position, targetTreasureLoot.transform.position);

        switch (movementState)
        {
            case 0:
                // この状態が永く続いてしまうとき、ほかのお宝をもう一度探す
                if (treasureLoot_akirameCount >= treasureLoot_akirameWait)
                {
                    EndTreasureLoot();
                    SetMovement(Movement.ROAM);
                    return;
                }
                else
                {
                    treasureLoot_akirameCount++;
                }

                if (d <= targetTreasureLoot.startLootRadius)
                {
                    SetMovementState(1);
                    SetAnim(targetTreasureLoot.GetAnimStateName());
                }
                else
                {
                    movementCount = 0;

                    SetAnim("Walk");
                    WalkResume();
                    WalkTo(this.targetTreasureLoot.transform.position);
                }
                break;
            case 1:
                this.transform.localRotation = Quaternion.Lerp(
                    this.transform.localRotation,
                    targetTreasureLoot.transform.rotation,
                    0.1f);

                if (CountUpMoveCount(300))
                {
                    SetMovementState(2);
                }
                break;
            case 2:
                RiumTreasureLoot_ItemData addLootItemData =
                    this.targetTreasureLoot.LootItem();

                if (addLootItemData != null)
                {
                    FreeModeManager.Get().LootItem(addLootItemData, this.targetTreasureLoot, this);

                    this.status_treasureLootCooldown =
                    Random.Range(
                            treasureLootCooldown_minWait,
                            treasureLootCooldown_maxWait);
                }

                EndTreasureLoot();
                SetMovement(Movement.ROAM);
                break;
        }
    }

    /// <summary>
    /// Runs on every 26th call, and only when the food level is at or below 90%. The search radius
    /// grows with hunger as 30 * (1 - rate): food 40 of 100 gives rate 0.4 and radius 18, and rate
    /// 0.9 gives 3. A food is kept only if a complete NavMesh path reaches it; that path goes to
    /// the agent and EAT_FOOD starts.
    /// </summary>
    void SearchNearFood()
    {
        if (this.searchFoodCount >= searchFoodWait)
        {
            this.searchFoodCount = 0;

            // InverseLerp clamps to 0..1, so food above the maximum still reads as 1.
            float foodRate = Mathf.InverseLerp(0, _status.GetFoodMax(), _status.food);
            float hungryRate = (1f - (foodRate));

            if (foodRate <= 0.9f)
            {
                float foodFind = (30f * hungryRate);

                this.targetFood = FreeModeManager.Get().GetNearestFood(
                    this.transform.position, foodFind, _status.team, this.avoidTargetList);

                if (this.targetFood)
                {
                    NavMesh.CalculatePath(
                        this.transform.position,
                        this.targetFood.transform.position,
                        NavMesh.AllAreas,
                        this.nav_pathCalculated);

                    if (this.nav_pathCalculated.status == NavMeshPathStatus.PathComplete)
                    {
                        WalkResume();
                        _agent.SetPath(this.nav_pathCalculated);

                        SetMovement(Movement.EAT_FOOD);
                    }
                    else
                    {
                        // Unreachable food is remembered, so the next search skips it.
                        avoidTargetList.Add(this.targetFood.gameObject);
                        this.targetFood = null;
                    }
                }
                else
                {
                    // 一度探してだめだったら、探索リストをきれいにする(Foodが復活しているかもしれない)
                    avoidTargetList.Clear();
                }
            }
        }
        else
        {
            this.searchFoodCount++;
        }
    }

    /// <summary>
    /// Every 21st call looks for the nearest enemy within 4 units and stores whatever
    /// GetNearestEnemy returns in targetEnemy. A found enemy switches the character to ATTACK_ENEMY
    /// at once, whatever it was doing.
    /// </summary>
    void SearchNearEnemy()
    {
        if (this.searchEnemyCount >= searchEnemyWait)
        {
            this.searchEnemyCount = 0;

            float enemyFind = 4f;

            this.targetEnemy = FreeModeManager.Get().GetNearestEnemy(
                this.transform.position, enemyFind, _status.team);   //最も近くにいる敵

            if (this.targetEnemy)
            {
                SetMovement(Movement.ATTACK_ENEMY);
            }
        }
        else
        {
            this.searchEnemyCount++;
        }
    }

    /// <summary>
    /// Looks for a partner only while the character is free: not held, not paired and not riding.
    /// The 750-tick cooldown is spent first, one per call, and only then does the 201-call search
    /// timer run. A partner within 2 units goes to SetCharacterUnison, which applies the same
    /// checks to both sides.
    /// </summary>
    void SearchUnisonCharacter()
    {
        if (this.isPickUp)
        {
            return;
        }

        if (this.targetUnison)
        {
            return;
        }

        if (this.targetRide_Ue)
        {
            return;
        }

        if (this.targetRide_Sita)
        {
            return;
        }

        if (this.unisonCooldownCount > 0)
        {
            unisonCooldownCount--;
            return;
        }

        if (this.searchUnisonCount >= searchUnisonWait)
        {
            this.searchUnisonCount = 0;

            float unisonFind = 2f;

            RiumCharacter unison = FreeModeManager.Get().GetNearestAllyCharacter(
                this.transform.position, unisonFind, _status.team, this);

            if (unison)
            {
                SetCharacterUnison(unison);
            }
        }
        else
        {
            this.searchUnisonCount++;
        }
    }

    /// <summary>
    /// Both item cooldowns tick down on every call, and either one above zero blocks the whole
    /// search. Every 201st call takes the nearest same-team status within 4 units, excluding its
    /// own, and targets it only if it carries a RiumVendingMachine (JIHANKI) or a RiumCampFire
    /// (CAMPFIRE).
    /// </summary>
    void SearchItemAnim()
    {
        bool cannotSearchItem = false;
        if (jihankiCooldownCount > 0)
        {
            jihankiCooldownCount--;
            cannotSearchItem = true;
        }

        if (takibiCooldownCount > 0)
        {
            takibiCooldownCount--;
            cannotSearchItem = true;
        }

        if (cannotSearchItem)
        {
            return;
        }

        if (targetItem)
        {
            return;
        }

        if (this.searchItemCount >= searchItemWait)
        {
            this.searchItemCount = 0;

            float itemAnimFind = 4f;

            RiumStatus item = FreeModeManager.Get().GetNearestAllyStatus(
                this.transform.position, itemAnimFind, _status.team, _status);

            if (item)
            {
                RiumVendingMachine vm = item.GetComponent<RiumVendingMachine>();
                RiumCampFire cf = item.GetComponent<RiumCampFire>();

                // A status carrying both components is treated as a vending machine.
                if (vm)
                {
                    this.targetItem = item;
                    this.itemAnimType = ItemAnimType.JIHANKI;
                    SetMovement(Movement.ITEM_ANIM);
                }
                else if (cf)
                {
                    this.targetItem = item;
                    this.itemAnimType = ItemAnimType.CAMPFIRE;
                    SetMovement(Movement.ITEM_ANIM);
                }
            }
        }
        else
        {
            this.searchItemCount++;
        }
    }

    /// <summary>
    /// At zero count, picks a random action point within 5 units, skipping avoided ones. A point
    /// with a complete path is claimed, marked full when it allows only one character, given a
    /// random stay length and entered; a point without one goes on the avoid list.
    /// </summary>
    void SearchActionPoint()
    {
        if (targetActionPoint)
        {
            return;
        }

        if (targetActionPoint_Count.GetCount() <= 0)
        {
            float findRadius = 5f;

            RiumCharacterActionPoint ap =
                FreeModeManager.Get().GetRandomActionPoint(
                    this.transform.position,
                    findRadius,
                    _status.team, avoidTargetList);

            if (ap)
            {
                NavMesh.CalculatePath(
                    this.transform.position,
                    ap.transform.position,
                    NavMesh.AllAreas,
                    this.nav_pathCalculated);

                if (this.nav_pathCalculated.status == NavMeshPathStatus.PathComplete)
                {
                    // ActionPointに設定可能
                    WalkResume();
                    _agent.SetPath(this.nav_pathCalculated);

                    targetActionPoint = ap;

                    // 一人しか設定できないに設定する
                    if (targetActionPoint.isAllowOnlyOneCharacter)
                    {
                        targetActionPoint.SetIsFull(true);
                    }

                    // The next search waits a new random interval.
                    targetActionPoint_Count.SetRandomWait();

                    // Idleの長さを決める
                    actionPoint_EndCount = targetActionPoint.GetRandomActionLength();

                    SetMovement(Movement.ACTION_POINT);
                }
                else
                {
                    avoidTargetList.Add(ap.gameObject);
                    this.targetFood = null;
                }
            }
            else
            {
                // 一度探してだめだったら、探索リストをきれいにする(Foodが復活しているかもしれない)
                avoidTargetList.Clear();
                targetActionPoint_Count.SetRandomWait();
            }
        }
        else
        {
            targetActionPoint_Count.CountDown();
        }
    }

    /// <summary>
    /// Counts status_treasureLootCooldown down by one per call. At zero it looks for a random
    /// treasure loot within 10 units and, whether or not it finds one, waits 500 ticks before the
    /// next look.
    /// </summary>
    void SearchTreasureLoot()
    {
        if (targetTreasureLoot)
        {
            return;
        }

        if (status_treasureLootCooldown <= 0)
        {
            float findRadius = 10f;

            RiumTreasureLoot loot =
                FreeModeManager.Get().GetRandomTreasureLoot(
                    this.transform.position,
                    findRadius,
                    _status.team);

            if (loot)
            {
                targetTreasureLoot = loot;
                // Restarts the give-up counter for the new target.
                treasureLoot_akirameCount = 0;

                SetMovement(Movement.TREASURE_LOOT);
            }

            status_treasureLootCooldown = treasureLootCooldown_retry;
        }
        else
        {
            status_treasureLootCooldown--;
        }
    }

    /// <summary>
    /// Casts a 55-unit ray straight down from 50 units above a random point within radius on the XZ
    /// plane, so ground up to 5 units below pos.y is found; for example, pos.y = 2 scans from y 52
    /// down to y -3. Returns the hit point on groundLayerMask, or Vector3.zero when the ray hits
    /// nothing.
    /// </summary>
    public Vector3 GetRandomSurface(Vector3 pos, float radius)
    {
        RaycastHit hit;
        float rayLength = 50f;
        Vector2 randomCircle = UnityEngine.Random.insideUnitCircle * radius;
        Vector3 rayBegin = new Vector3(pos.x + randomCircle.x, pos.y + rayLength, pos.z + randomCircle.y);

        // Raycast( Sita, LayerMask )
        if (Physics.Raycast(rayBegin, Vector3.down, out hit, rayLength + 5f, groundLayerMask))
        {
            return hit.point;
        }
        return Vector3.zero;
    }

    public bool Get_Agent_CanReachDestination()
    {
        return false;
    }

    /// <summary>
    /// True when the agent is within its stoppingDistance of its destination and either has no path
    /// or has stopped moving.
    /// </summary>
    public bool GetReachedDestination()
    {
        if (Vector3.Distance(_agent.destination, _agent.transform.position) <= _agent.stoppingDistance)
        {
            if (!_agent.hasPath || _agent.velocity.sqrMagnitude == 0f)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// A living character leaves rigidbody mode, drops its food, pairing, ride, item and action
    /// point targets, stops its agent and plays PickUp with the model raised 1 unit. A body dead
    /// from violence only turns kinematic. In both cases it becomes a child of player at that
    /// player's origin.
    /// </summary>
    public void PickUp_Begin(Transform player)
    {
        if (!rigid_deadByPlayerViolence)
        {
            Set_RigidbodyMode(false);

            avoidTargetList.Clear();
            targetFood = null;
            EndCharacterUnison();
            EndRide_Ue();
            EndRide_Sita();
            EndCharacterItemAnim();
            EndActionPoint();

            isPickUp = true;
            WalkStop();
            _agent.enabled = false;

            SetAnim("PickUp");
            // The model is raised only while held; PickUp_End puts it back at zero.
            _animator.transform.localPosition = new Vector3(0f, 1f, 0f);
        }
        else
        {
            _rigid.isKinematic = true;
        }

        this.transform.SetParent(player);
        this.transform.localPosition = Vector3.zero;
        pickupPlayer = player;
    }

    /// <summary>
    /// Reverses PickUp_Begin: unparents the character and lowers the model. A living character gets
    /// its agent back, is warped to endPos and roams, while a body dead from violence becomes
    /// non-kinematic and returns to physics.
    /// </summary>
    public void PickUp_End(Vector3 endPos)
    {
        isPickUp = false;
        this.transform.SetParent(null);

        _animator.transform.localPosition = Vector3.zero;

        if (!rigid_deadByPlayerViolence)
        {
            _agent.enabled = true;

            SetPosition(endPos);
            SetMovement(Movement.ROAM);
        }
        else
        {
            _rigid.isKinematic = false;
        }
    }

    /// <summary>
    /// Pairs this character with riumCharacter only when neither is held, paired or riding and the
    /// other is not dead from violence. This side becomes UNISON and drives the pairing, and the
    /// other becomes UNISON_PERTNER.
    /// </summary>
    public void SetCharacterUnison(RiumCharacter riumCharacter)
    {
        if (this.isPickUp)
        {
            return;
        }

        if (this.targetUnison)
        {
            return;
        }

        if (this.targetRide_Ue)
        {
            return;
        }

        if (this.targetRide_Sita)
        {
            return;
        }

        if (riumCharacter.isPickUp)
        {
            return;
        }

        if (riumCharacter.targetUnison)
        {
            return;
        }

        if (riumCharacter.targetRide_Ue)
        {
            return;
        }

        if (riumCharacter.targetRide_Sita)
        {
            return;
        }

        if (riumCharacter.rigid_deadByPlayerViolence)
        {
            return;
        }

        targetUnison = riumCharacter;
        riumCharacter.targetUnison = this;

        SetMovement(Movement.UNISON);
        riumCharacter.SetMovement(Movement.UNISON_PERTNER);
    }

    public void SetCharacterUnisonCooldown()
    {
        unisonCooldownCount = unisonCooldownWait;
    }

    /// <summary>
    /// Ends a pairing on both sides: both return to ROAM with a 750-tick pairing cooldown. This
    /// side switches to ROAM and gets the cooldown even when it has no partner.
    /// </summary>
    public void EndCharacterUnison()
    {
        if (targetUnison)
        {
            targetUnison.SetCharacterUnisonCooldown();

            targetUnison.SetMovement(Movement.ROAM);
            targetUnison.targetUnison = null;
        }

        SetCharacterUnisonCooldown();

        SetMovement(Movement.ROAM);
        targetUnison = null;
    }

    /// <summary>
    /// Rider-side end. When mounted, it puts both characters back on their own agents, unparents
    /// both, moves the rider to the mount's position, sets both to roam and gives both the pairing
    /// cooldown; with no mount it only clears the field.
    /// </summary>
    public void EndRide_Ue()
    {
        if (targetRide_Sita)
        {
            _agent.enabled = true;
            SetPosition(targetRide_Sita.transform.position);
            SetMovement(Movement.ROAM);
            targetUnison = null;
            this.transform.SetParent(null);
            SetCharacterUnisonCooldown();

            targetRide_Sita._agent.enabled = true;
            targetRide_Sita.SetMovement(Movement.ROAM);
            targetRide_Sita.targetRide_Ue = null;
            targetRide_Sita.targetUnison = null;
            targetRide_Sita.transform.SetParent(null);
            targetRide_Sita.SetCharacterUnisonCooldown();
        }

        targetRide_Sita = null;
    }

    /// <summary>
    /// Mount-side mirror of EndRide_Ue, clearing the same links from the other end and moving the
    /// rider to the mount's position.
    /// </summary>
    public void EndRide_Sita()
    {
        if (targetRide_Ue)
        {
            _agent.enabled = true;
            SetMovement(Movement.ROAM);
            targetUnison = null;
            this.transform.SetParent(null);
            SetCharacterUnisonCooldown();

            targetRide_Ue._agent.enabled = true;
            targetRide_Ue.SetPosition(this.transform.position);
            targetRide_Ue.SetMovement(Movement.ROAM);
            targetRide_Ue.targetUnison = null;
            targetRide_Ue.targetRide_Sita = null;
            targetRide_Ue.transform.SetParent(null);
            targetRide_Ue.SetCharacterUnisonCooldown();
        }

        targetRide_Ue = null;
    }

    /// <summary>
    /// Sets the cooldown for the item type in use and roams, but only when a target item exists;
    /// the target is cleared in every case.
    /// </summary>
    public void EndCharacterItemAnim()
    {
        if (targetItem)
        {
            if (itemAnimType == ItemAnimType.JIHANKI)
            {
                jihankiCooldownCount = jihankiCooldownWait;
            }

            if (itemAnimType == ItemAnimType.CAMPFIRE)
            {
                takibiCooldownCount = takibiCooldownWait;
            }

            SetMovement(Movement.ROAM);
        }

        targetItem = null;
    }

    public void EndFollowTarget()
    {
        SetMovement(Movement.ROAM);

        targetFollow = null;
    }

    /// <summary>
    /// Releases the point's occupancy so another character can claim it, and turns back on the
    /// agent that an isMoveToPoint stay turned off.
    /// </summary>
    public void EndActionPoint()
    {
        if (targetActionPoint)
        {
            targetActionPoint.SetIsFull(false);
        }

        _agent.enabled = true;

        targetActionPoint = null;
    }

    public void EndTreasureLoot()
    {
        targetTreasureLoot = null;
    }

    /// <summary>
    /// For modelnum 0 or 1, instantiates that team's model prefab under this object at its origin
    /// and takes the Animator and CharacterModelScript from it; SetMovement and the prop and weapon
    /// methods read _model, so this must run before them. It then resets weapon and prop visibility
    /// and collects the skinned meshes for later tinting.
    /// </summary>
    public void SetCharacterModel(int modelnum)
    {
        GameObject model = null;
        this.modelNumber = modelnum;

        if (modelnum == 0)
        {
            model = GameObject.Instantiate(prefab_modelTeam_0);
        }

        if (modelnum == 1)
        {
            model = GameObject.Instantiate(prefab_modelTeam_1);
        }

        if (model)
        {
            model.transform.SetParent(transform);
            model.transform.localRotation = Quaternion.identity;
            model.transform.localPosition = Vector3.zero;

            _animator = model.GetComponentInChildren<Animator>();
            _model = model.GetComponentInChildren<CharacterModelScript>();

            // Modelを更新する
            UpdateShowCharacterWeaponModel();

            _model.HideAllKomono();
        }

        _renderer = model.GetComponentsInChildren<SkinnedMeshRenderer>();
        Debug.Log("_renderer : " + _renderer);
    }

    // 指定方向に徐々に向き変える
    public void RotateTowards(Vector3 targetPos)
    {
        // Only the horizontal direction is used, and each call turns 10% of the remaining angle.
        Vector3 target = (targetPos - this.transform.position).normalized;

        Vector3 dis = new Vector3(target.x, 0f, target.z);

        // A target directly above, below or at the same spot gives no horizontal direction, so the
        // method returns instead of calling LookRotation on a zero vector.
        if (dis == Vector3.zero)
            return;

        Quaternion q = Quaternion.LookRotation(dis);
        this.transform.rotation = Quaternion.Slerp(
            this.transform.rotation, q, 0.1f);
    }

    /// <summary>
    /// Only the first weapon counts: once equipWeapon is not NONE, the call is ignored. SWORD is
    /// the only type handled; it sets weapon power to 100 and shows the weapon mesh.
    /// </summary>
    public void EquipWeapon(RiumWeapon.WeaponType weaponType)
    {
        if (equipWeapon != (int)RiumWeapon.WeaponType.NONE)
        {
            return;
        }

        if (weaponType == RiumWeapon.WeaponType.SWORD)
        {
            equipWeapon = (int)weaponType;

            _status.SetWeaponPower(100);

            UpdateShowCharacterWeaponModel();
        }
    }

    /// <summary>
    /// Records the type and turns on the matching mesh; each of the six handled types maps to one
    /// CharacterModelScript toggle.
    /// </summary>
    public void EquipAccessory(RiumAccessory.AccsessoyType accessoryType)
    {
        equipAccessory = (int)accessoryType;

        if (accessoryType == RiumAccessory.AccsessoyType.RIBBON_RED)
        {
            _model.ShowRibbon_Red(true);
        }
        else if (accessoryType == RiumAccessory.AccsessoyType.RIBBON_GREEN)
        {
            _model.ShowRibbon_Green(true);
        }
        else if (accessoryType == RiumAccessory.AccsessoyType.GYAKU_ZUBON)
        {
            _model.ShowRibbon_GyakuZubon(true);
        }
        else if (accessoryType == RiumAccessory.AccsessoyType.PAPPY_CHAN)
        {
            _model.ShowRibbon_Pappy(true);
        }
        else if (accessoryType == RiumAccessory.AccsessoyType.KINOKO_RED)
        {
            _model.ShowRibbon_KinokoRed(true);
        }
        else if (accessoryType == RiumAccessory.AccsessoyType.KINOKO_GREEN)
        {
            _model.ShowRibbon_KinokoGreen(true);
        }
    }

    /// <summary>
    /// Shows the weapon only for SWORD; SetMovement calls this, so the weapon comes back after a
    /// prop motion has hidden it.
    /// </summary>
    public void UpdateShowCharacterWeaponModel()
    {
        if (equipWeapon == (int)RiumWeapon.WeaponType.SWORD)
        {
            _model.ShowWeapon(true);
        }
        else
        {
            _model.ShowWeapon(false);
        }
    }

    public void HideCharacterWeaponModel()
    {
        _model.ShowWeapon(false);
    }

    /// <summary>
    /// Cross-fades over 0.1 seconds on the default layer, passing normalizedTime as the fixed time
    /// offset in seconds. A request for the current state is dropped, so calling this every tick is
    /// cheap, but replaying the same state needs another state in between. Does nothing before an
    /// Animator exists.
    /// </summary>
    public void SetAnim(string state, float normalizedTime = 0f)
    {
        if (_animator == null)
            return;

        if (this.anim_currentState == state)
            return;

        _animator.CrossFadeInFixedTime(state, 0.1f, -1, normalizedTime);
        this.anim_currentState = state;
    }

    /// <summary>
    /// Plays with probability 1 / (chance + 1): chance 0 plays every time, chance 1 half the time,
    /// and chance 2 a third of the time.
    /// </summary>
    public void PlayVoice(MaingameSound.VoiceType type, int chance, float volume = 0.6f)
    {
        int r = Random.Range(0, chance + 1);
        if (r == 0)
            MaingameSound.Get().PlayVoice(type, volume);
    }

    /// <summary>
    /// Same gate as PlayVoice, then picks one of the two voices 50/50.
    /// </summary>
    public void PlayVoiceRandom2(MaingameSound.VoiceType type, MaingameSound.VoiceType type2, int chance, float volume = 0.6f)
    {
        int r = Random.Range(0, chance + 1);
        int r2 = Random.Range(0, 2);
        if (r == 0)
        {
            if (r2 == 0)
            {
                MaingameSound.Get().PlayVoice(type, volume);
            }
            else
            {
                MaingameSound.Get().PlayVoice(type2, volume);
            }
        }
    }

    /// <summary>
    /// Same gate as PlayVoice, then picks one of the three voices, each with a third of the chance.
    /// </summary>
    public void PlayVoiceRandom3(MaingameSound.VoiceType type, MaingameSound.VoiceType type2, MaingameSound.VoiceType type3, int chance, float volume = 0.6f)
    {
        int r = Random.Range(0, chance + 1);
        int r2 = Random.Range(0, 3);
        if (r == 0)
        {
            if (r2 == 0)
            {
                MaingameSound.Get().PlayVoice(type, volume);
            }
            else if (r2 == 1)
            {
                MaingameSound.Get().PlayVoice(type2, volume);
            }
            else if (r2 == 2)
            {
                MaingameSound.Get().PlayVoice(type3, volume);
            }
        }
    }

    public RiumStatus GetStatus()
    {
        return _status;
    }
}
