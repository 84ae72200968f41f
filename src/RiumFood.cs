/*
 * Every 21 steps, finds same-team characters within attractMaxRadius and sends those not already
 * eating to eat this food. When its status dies, it leaves the free-mode placement list and is
 * destroyed. The team comes from its own RiumStatus.
 */
using UnityEngine;

public class RiumFood : MonoBehaviour
{
	public float attractMinRadius = 1.0f;
	public float attractMaxRadius = 5.0f;
	public int lifeGain = 1;
	public int foodGain = 6;
	public LayerMask playerLayerMask;

	private RiumStatus _status;
	private int attractCount;
	private const int attractWait = 20;
	private Collider[] colliderBuffer;



	private void Awake()
	{
		_status = GetComponent<RiumStatus>();
		colliderBuffer = new Collider[100];
	}

	private void Start()
	{
	}

	private void FixedUpdate()
	{
		if (_status.isDead)
		{
			FreeModeManager.Get().RemovePlaceItem(GetComponent<RiumAttribute>());
			Destroy(this.gameObject);
		}
		else if (CountUpAttractCount(attractWait))
		{
			Attract(_status.team);
		}
	}


	private void Attract(int team) {
		// Up to 100 colliders are examined per pull.
		int length = Physics.OverlapSphereNonAlloc(transform.position, attractMaxRadius, colliderBuffer, playerLayerMask);
		for(int i=0; i<length; i++)
		{
			RiumCharacter hitCharacter = colliderBuffer[i].transform.GetComponent<RiumCharacter>();

			if(hitCharacter && hitCharacter.GetStatus().team == team)
			{
				// Characters already eating are skipped, so they are not redirected away from
				// their current food.
				if(hitCharacter.movement != RiumCharacter.Movement.EAT_FOOD) {
					// Hungrier characters are pulled from farther away. An empty stomach (rate 0)
					// reaches 5 units and a full one reaches 1; half full gives 3 with the
					// defaults.
					float foodRate = Mathf.InverseLerp(0, hitCharacter.GetStatus().GetFoodMax(), hitCharacter.GetStatus().food);
					float radius = Mathf.Lerp(attractMaxRadius, attractMinRadius, foodRate);
					if (Vector3.Distance(this.transform.position, colliderBuffer[i].transform.position) <= radius)
					{
						hitCharacter.SetMovementEatFood(this);
					}
				}
			}
		}
	}

#region Get
	public RiumStatus GetStatus() {
		return _status;
	}
#endregion



#region Count
	public bool CountUpAttractCount(int countMax) {
		if(attractCount >= countMax)
		{
			attractCount = 0;
			return true;
		}
		attractCount++;
		return false;
	}
#endregion
}
