/*
 * Turns fast movement of a physics object into collision damage. Each FixedUpdate maps the
 * Rigidbody's squared linear and angular speeds onto rates from 0 to 1, and Update tints the
 * renderer red while either rate is above zero. OnCollisionEnter takes the larger rate, turns it
 * into a damage value, applies it to the hit object's RiumStatus and a scaled share to this
 * object's own, and plays a sound. A step counter spaces out the sound played when nothing with a
 * status is hit.
 */
using UnityEngine;

public class RigidObject : MonoBehaviour
{
	public MeshRenderer _renderer;
	Rigidbody _rigid;
	RiumStatus _status;

	/// <summary>
	/// Squared limits, filled in Start, let FixedUpdate compare against sqrMagnitude without square
	/// roots; changing the public limits after Start has no effect.
	/// </summary>
	float sqrDamageMinSpeed;
	float sqrDamageMaxSpeed;
	float damageSpeedRate;
	float sqrDamageMinAngular;
	float sqrDamageMaxAngular;
	float damageAngularRate;

	public float damageMinSpeed = 1.0f;
	public float damageMmaxSpeed = 4.0f;
	public float damageMinAngular = 1.0f;
	public float damageMaxAngular = 4.0f;

	public int minDamage = 1;
	public int maxDamage = 200;

    public float selfDamageMultipule = 1;

    int nohitSePlayed = 20;


	void Start ()
	{
		 _rigid = GetComponent<Rigidbody>();
		if (_renderer == null)
		{
			_renderer = GetComponent<MeshRenderer>();
		}

		_status = GetComponent<RiumStatus>();

		sqrDamageMinSpeed = damageMinSpeed * damageMinSpeed;
		sqrDamageMaxSpeed = damageMmaxSpeed * damageMmaxSpeed;
		sqrDamageMinAngular = damageMinAngular * damageMinAngular;
		sqrDamageMaxAngular = damageMaxAngular * damageMaxAngular;
	}

	void Update()
	{
		if (_renderer != null)
		{
			if (damageSpeedRate > 0 || damageAngularRate > 0)
			{
				_renderer.material.color = Color.red;
			}
			else
			{
				_renderer.material.color = Color.white;
			}
		}
	}

	void FixedUpdate ()
	{
        if (nohitSePlayed > 0)
        {
            nohitSePlayed--;
        }

		// Interpolates on squared speed: with limits 1 and 4 the range is 1 to 16, so a speed of
		// 2.5 gives (6.25 - 1) / 15 = 0.35; at or below the minimum the rate is 0, and above the
		// maximum it is clamped to 1.
		damageSpeedRate = Mathf.InverseLerp(sqrDamageMinSpeed, sqrDamageMaxSpeed, _rigid.velocity.sqrMagnitude);
		damageAngularRate = Mathf.InverseLerp(sqrDamageMinAngular, sqrDamageMaxAngular, _rigid.angularVelocity.sqrMagnitude);

	}

	void OnCollisionEnter(Collision col)
	{
		if (damageSpeedRate > 0 || damageAngularRate > 0)
		{
            bool charaHit = false;

			Debug.Log("damageSpeedRate " + damageSpeedRate);
			Debug.Log("damageAngularRate " + damageAngularRate);

			float damageRate = damageSpeedRate;
			if (damageRate < damageAngularRate)
			{
				damageRate = damageAngularRate;
			}

			RiumStatus status = col.transform.GetComponent<RiumStatus>();
			// With the defaults, a rate of 0.35 gives Lerp(1, 200, 0.35) = 70.65, rounded to 71.
			int damage = Mathf.RoundToInt(Mathf.Lerp(minDamage, maxDamage, damageRate));
			if (status != null)
            {
                charaHit = true;

                Debug.Log("Damage : " + damage);

                status.Damage(damage);
                MaingameSound.Get().PlaySE(MaingameSound.SEType.HIT_MIDDLE, 1);
            }

			if (_status != null)
			{
				Debug.Log("SelfDamage : " + damage);
				// Applied whether or not the other object has a status; the cast truncates, so 71
				// × 0.5 = 35.5 becomes 35.
				_status.Damage((int)(damage * selfDamageMultipule));
			}

            // Allows this sound at most once per 20 physics steps, counted down in FixedUpdate.
            if (!charaHit && nohitSePlayed <= 0)
            {
                nohitSePlayed = 20;
                MaingameSound.Get().PlaySE(MaingameSound.SEType.DOWN, 1);

            }

        }
	}



}
