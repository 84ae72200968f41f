/*
 * Drives an enemy as a per-step state machine. FixedUpdate dispatches on movement, and each mode
 * steps through movementState, using movementCount as its timer; SetMovement and SetMovementState
 * reset both. The idle, roam and return modes search for the nearest enemy every 21 steps and
 * switch to attacking when they find one. Attacking walks up to the target, swings once within 2
 * units, and lands damage on a set frame. When the target is gone, the enemy returns to its origin
 * or roams, as outOfCombatType says.
 */
using UnityEngine;
using UnityEngine.AI;

public class RiumEnemy : MonoBehaviour
{
	[Header("=== Target ===")]
	public RiumStatus targetStatus;
	public float searchRadius;

	public MaingameGUI _gui;
	[Header("=== Movement ===")]
	public OutOfCombatType outOfCombatType;
	public Movement movement;
	public int movementState;
	public int movementCount;
	private int roamStartCount;
	private int roamEndCount;
	public Vector3 roamTarget;
	private int searchEnemyCount;
	/// <summary>
	/// SearchNearEnemy queries on the call after its counter reaches 20, so once every 21 calls.
	/// </summary>
	private const int searchEnemyWait = 20;
	private int targetEnemyAkirameCount;
	/// <summary>
	/// After 120 chase steps without reaching attack range, the chase also re-searches for a nearer
	/// target; the counter resets only when a swing starts.
	/// </summary>
	private const int targetEnemyAkirameWait = 120;
	public LayerMask groundLayerMask;
	private string anim_currentState;

	private Animator _animator;
	private NavMeshAgent _agent;
	private RiumStatus _status;
	private Vector3 originPosition;

	[Header("=== Attack ===")]
	public int attackHitFrame = 30;
	public int attackEndFrame = 49;

	private void Awake()
	{
		_animator = GetComponentInChildren<Animator>();
		_agent = GetComponent<NavMeshAgent>();
		_status = GetComponent<RiumStatus>();
	}
	private void Start()
	{
		// Recorded at spawn so BACK_TO_ORIGIN has a point to return to.
		originPosition = this.transform.position;
		// With no GUI assigned this reads it from MaingameManager, so that manager must then
		// exist.
		if(!_gui) { _gui = MaingameManager.Get()._gui; }
		if(_gui) { _gui.SetNewStatusPanel(_status, 2.0f); }
	}

	private void FixedUpdate()
	{
		// MOVETO has no case, so in that mode a step does only the death check.
		switch (movement)
		{
			case Movement.NONE:
				MovementNone();
				break;

			case Movement.ROAM:
				MovementRoam();
				break;

			case Movement.BACK_TO_ORIGIN:
				MovementBackToOrigin();
				break;

			case Movement.ATTACK_ENEMY:
				MovementAttackEnemy();
				break;
		}

		// Checked after movement each step; the death effect is spawned half a unit above the
		// enemy's position.
		if (_status.isDead)
		{
			Vector3 pos = this.transform.position;
			pos.y += 0.5f;
			MaingameManager.Get().Generate(pos, MaingameManager.ObjectType.EFFECT_ENEMY_DEATH, _status.team, null);
			Destroy(this.gameObject);
		}
	}


#region Movement
	private void MovementNone()
	{
		SearchNearEnemy();
	}

	private void MovementRoam()
	{
		SearchNearEnemy();
		// A successful search has already switched movement to ATTACK_ENEMY, so the rest of the
		// roam step is skipped.
		if(targetStatus) { return; }

		switch (movementState)
		{
			case 0:
				SetAnim("Idle");
				// If the downward ray misses the ground, GetRandomSurface returns the world origin
				// and the enemy walks there.
				roamTarget = GetRandomSurface(this.transform.position, 10.0f);
				// The agent gets its destination but stays stopped, so it waits roamStartCount
				// steps (150 to 399) before walking.
				WalkStop();
				WalkTo(roamTarget);
				roamStartCount = Random.Range(150, 400);
				roamEndCount = Random.Range(150, 400);
				SetMovementState(1);
				break;

			case 1:
				if (CountUpMoveCount(roamStartCount))
				{
					SetAnim("Walk");
					WalkResume();
					SetMovementState(2);
				}
				break;

			case 2:
				// A walk ends on its timer or on arrival, and either way state 0 picks a new
				// point.
				if (CountUpMoveCount(roamEndCount))
				{
					SetMovementState(0);
				}
				else
				{
					if(GetReachedDestination()) { SetMovementState(0); }
				}
				break;
		}
	}

	private void MovementBackToOrigin()
	{
		SearchNearEnemy();
		if(targetStatus) { return; }

		switch (movementState)
		{
			case 0:
				SetAnim("Walk");
				WalkResume();
				WalkTo(originPosition);
				SetMovementState(1);
				break;

			case 1:
				if (GetReachedDestination())
				{
					SetAnim("Idle");
					SetMovement(Movement.NONE);
				}
				break;
		}
	}

	private void MovementAttackEnemy()
	{
		// Unity's bool test is false for destroyed objects as well as null, so this also catches a
		// target destroyed elsewhere.
		if (!targetStatus)
		{
			targetStatus = null;
			if (outOfCombatType == OutOfCombatType.BACK_TO_ORIGIN)
			{
				SetMovement(Movement.BACK_TO_ORIGIN);
			}
			else
			{
				SetMovement(Movement.ROAM);
			}
			return;
		}

		switch (movementState)
		{
			case 0:
				float distance = Vector3.Distance(this.transform.position, targetStatus.transform.position);
				// Within 2 units the swing starts: the agent stops and the chase counter resets.
				if (distance <= 2)
				{
					SetAnim("Attack");
					WalkStop();
					SetMovementState(1);
					targetEnemyAkirameCount = 0;
				}
				else
				{
					SetAnim("Walk");
					WalkResume();
					WalkTo(targetStatus.transform.position);
					if(targetEnemyAkirameCount >= targetEnemyAkirameWait)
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
				RotateTowards(targetStatus.transform.position);
				// With the defaults, the 30th step in this state raises movementCount to 30 and
				// lands the hit, because the check below sees the incremented count. The 50th step
				// finds the count at 49 and ends the swing.
				if (CountUpMoveCount(attackEndFrame))
				{
					SetAnim("Idle");
					SetMovementState(0);
				}
				else
				{
					if (movementCount == attackHitFrame)
					{
						MaingameSound.Get().PlaySE(MaingameSound.SEType.HIT_LIGHT, 1.0f);
						targetStatus.Damage(_status.GetAttackPower());

						Vector3 pos = targetStatus.transform.position;
						pos.y += 0.5f;
						MaingameManager.Get().Generate(pos, MaingameManager.ObjectType.EFFECT_HIT, _status.team, null);
					}
				}
				break;
		}
	}
#endregion

#region Set
	public enum Movement
	{
		NONE,
		ROAM,
		BACK_TO_ORIGIN,
		ATTACK_ENEMY,
		MOVETO
	}
	public enum OutOfCombatType
	{
		BACK_TO_ORIGIN,
		FREE
	}

	public void SetMovement(Movement m) {
		movement = m;
		movementState = 0;
		movementCount = 0;
	}

	public void SetMovementState(int s) {
		movementState = s;
		movementCount = 0;
	}

	/// <summary>
	/// Returns true on the call after the counter reaches countMax and resets it to 0, so a wait of
	/// N takes N+1 calls.
	/// </summary>
	public bool CountUpMoveCount(int countMax) {
		if(movementCount >= countMax)
		{
			movementCount = 0;
			return true;
		}
		movementCount++;
		return false;
	}

	public void WalkStop() {
		_agent.isStopped = true;
	}

	public void WalkResume() {
		_agent.isStopped = false;
	}

	public void WalkTo(Vector3 pos) {
		_agent.SetDestination(pos);
	}
#endregion

#region Action
	private void SearchNearEnemy()
	{
		if(searchEnemyCount >= searchEnemyWait)
		{
			searchEnemyCount = 0;
			float radius = searchRadius;
			// In combat mode the radius is always 50, whatever searchRadius holds.
			if(MaingameManager.Get().isCombatMode) {
				radius = 50;
			}
			// A null result clears any current target, and an attacking enemy then leaves combat
			// on its next step.
			targetStatus = MaingameManager.Get().GetNearestEnemy(transform.position, radius, _status.team);
			if (targetStatus)
			{
				SetMovement(Movement.ATTACK_ENEMY);
			}
		}
		else
		{
			searchEnemyCount++;
		}
	}

	private void RotateTowards(Vector3 targetPos)
	{
		Vector3 direction = (targetPos - transform.position).normalized;
		// Y is dropped so the enemy turns only about the vertical axis; each step covers a tenth
		// of the remaining angle.
		Quaternion lookRotation = Quaternion.LookRotation(new Vector3(direction.x, 0, direction.z));
		this.transform.rotation = Quaternion.Slerp(this.transform.rotation, lookRotation, 0.1f);
	}

	public Vector3 GetRandomSurface(Vector3 pos, float radius)
	{
		RaycastHit hit;

		float rayMaxDist = 50.0f;
		Vector2 randomCircle = Random.insideUnitCircle * radius;
		Vector3 rayOrigin = new Vector3(pos.x + randomCircle.x, pos.y + rayMaxDist, pos.z + randomCircle.y);
		bool ishit = Physics.Raycast(rayOrigin, Vector3.down, out hit, rayMaxDist + 5.0f, groundLayerMask);
		if (ishit)
		{
			return hit.point;
		}
		return new Vector3(0, 0, 0);
	}

	public bool GetReachedDestination()
	{
		// Arrival needs both: being within stopping distance, and either no path left or zero
		// velocity.
		if ( Vector3.Distance(_agent.destination, _agent.transform.position) <= _agent.stoppingDistance)
		{
			if (!_agent.hasPath || _agent.velocity.sqrMagnitude == 0.0f)
			{
				return true;
			}
		}
		return false;
	}
	
	public void SetAnim(string state)
	{
		// It cross-fades only on a change of state, so calling SetAnim every step does not restart
		// the clip.
		if(_animator && anim_currentState != state)
		{
			_animator.CrossFadeInFixedTime(state, 0.1f);
			anim_currentState = state;
		}
	}

	public void SetPosition(Vector3 pos) {
		this.transform.position = pos;
		// Warp keeps the NavMeshAgent's own position in step with the moved transform.
		_agent.Warp(pos);
	}
#endregion
}
