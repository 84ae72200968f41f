/*
 * Runs a flame weapon. After Activate, a start-up counter lights the particles at step 30, and
 * from step 39 it burns a capsule between fireStart and fireEnd once every burnWait+1 steps. Stop
 * halts the burning and the particles. When the status dies, it starts the RiumExploder on the
 * same object once.
 */
using UnityEngine;

public class RiumFlameThrower : MonoBehaviour
{
	public LayerMask hitLayerMask;
	public bool isActive;
	public ParticleSystem partcle_flame;
	public Transform fireStart;
	public Transform fireEnd;
	public float radiusBurn;
	public int burnDamage = 100;
	public int burnWait = 24;
	public int startingCount;

	private RiumStatus _status;
	private RiumExploder _exploder;
	public int burnCount;
	private Collider[] colliderBuffer;



	private void Awake()
	{
		_status = GetComponent<RiumStatus>();
		_exploder = GetComponent<RiumExploder>();
		colliderBuffer = new Collider[100];
	}

	private void FixedUpdate()
	{
		if(isActive)
		{
			// This is an equality test, so the particles start only once per Activate.
			if(startingCount == 30)
			{
				partcle_flame.Play();
			}
			// startingCount stops at 39, so burning continues until Stop is called.
			if(startingCount >= 39)
			{
				if(burnCount >= burnWait)
				{
					burnCount = 0;
					Burn();
				}
				else
				{
					burnCount++;
				}
			}
			else
			{
				startingCount++;
			}
		}

		if(_status.isDead)
		{
			if(!_exploder.isActive)
			{
				MaingameManager.Get().VendingMachineRemoveList(_status);
				_exploder.isActive = true;
			}
		}
	}

	public void Stop() {
		burnCount = 0;
		isActive = false;
		partcle_flame.Stop();
	}

	public void Activate() {
		startingCount = 0;
		isActive = true;
	}

	private void Burn()
	{
		bool isPlaySE = false;
		// At most 100 colliders are checked per burn, the size of the buffer.
		int length = Physics.OverlapCapsuleNonAlloc(fireStart.position, fireEnd.position, radiusBurn, colliderBuffer, hitLayerMask);
		for(int i=0; i<length; i++)
		{
			RiumStatus hitStatus = colliderBuffer[i].transform.GetComponent<RiumStatus>();
			if (hitStatus)
			{
				hitStatus.Damage(burnDamage);
				isPlaySE = true;
			}
		}
		// The fire sound plays once per burn, however many targets were hit.
		if(isPlaySE) {
			MaingameSound.Get().PlaySE(MaingameSound.SEType.HIT_FIRE, 1.0f);
		}
	}
}
