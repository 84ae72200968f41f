/*
 * Runs two timers each physics step: one heals same-team statuses within radiusHeal, the other
 * damages every status within radiusBurn that has no RiumCampFire, whatever its team. Both sphere
 * queries share one preallocated collider buffer. Once its own status reports death, the object
 * removes itself from the managers' lists and destroys its GameObject.
 */
using UnityEngine;

public class RiumCampFire : MonoBehaviour
{
	public ParticleSystem particle_recoverEffect;
	public LayerMask hitLayerMask;

	public float healRate = 0.1f;
	public float radiusHeal;
	public int healWait = 49;
	public float radiusBurn;
	public int burnDamage = 100;
	public int burnWait = 19;
	public int healValue;

	public int healCount;
	public int burnCount;

	RiumStatus _status;
	Collider[] colliderBuffer;

    void Awake()
    {
        particle_recoverEffect.Stop();
        _status = GetComponent<RiumStatus>();
        // Holds at most 100 hits; any further colliders in one query are ignored.
        colliderBuffer = new Collider[100];
    }

	void FixedUpdate()
	{
		// Fires on every (healWait + 1)th step: with 49 the count runs 0 to 49, so healing happens
		// once every 50 steps; burning follows the same rule.
		if (healCount >= healWait)
		{
			healCount=0;
			Heal();
		}
		else
		{
			healCount++;
		}

		if (burnCount >= burnWait)
		{
			burnCount = 0;
			Burn();
		}
		else
		{
			burnCount++;

		}

		// Checked after heal and burn, so that step's effects still apply before removal.
		if (_status.isDead)
		{
			FreeModeManager.Get().CampFireRemoveList(_status);
			if (MaingameManager.Get()) { MaingameManager.Get().CampFireRemoveList(_status); }
			FreeModeManager.Get().RemovePlaceItem(GetComponent<RiumAttribute>());
			Destroy(gameObject);
		}

	}

	void Heal()
	{
		int num = Physics.OverlapSphereNonAlloc(transform.position, radiusHeal, colliderBuffer, hitLayerMask);		
		for (int i = 0; i < num; i++)
		{
			// Each collider in range is handled on its own, so an object with several colliders
			// inside the sphere is healed once per collider.
			var st = colliderBuffer[i].transform.GetComponent<RiumStatus>();
			if (st != null)
			{
				if (st.team == _status.team)
				{
					st.RecoverLife(healValue);
					st.RecoverLifeRate(healRate);

				}
			}
		}


	}

	void Burn()
	{

		bool flag = false;

		int num = Physics.OverlapSphereNonAlloc(transform.position, radiusBurn, colliderBuffer, hitLayerMask);		
		for (int i = 0; i < num; i++)
		{
			var st = colliderBuffer[i].transform.GetComponent<RiumStatus>();
			var ca = colliderBuffer[i].transform.GetComponent<RiumCampFire>();
			if (st != null && ca == null )
			{
				st.Damage(burnDamage);
				flag = true;
			}
		}

		if (flag)
		{
			// Plays one sound per burn tick, however many targets were hit.
			MaingameSound.Get().PlaySE(MaingameSound.SEType.HIT_FIRE, 1);
		}

	}

  }
