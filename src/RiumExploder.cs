/*
 * Counts steps once isActive is set, usually by another component. When deadWait is reached, it
 * plays the explosion sound and spawns the death prefab. It then damages and pushes everything
 * within radius and destroys itself.
 */
using UnityEngine;

public class RiumExploder : MonoBehaviour
{
	public bool isActive;
	public float addForce = 100f;
	public float radius = 4f;
	public int minDamage = 100;
	public int maxDamage = 800;
	public LayerMask hitLayerMask;
	public GameObject prefab_dead;
	public int deadCount;
	public int deadWait = 100;



	private void FixedUpdate()
	{
		if (isActive)
		{
			if (deadCount >= deadWait)
			{
				// With no prefab_dead the counter stays at deadWait and the object never explodes.
				if (prefab_dead)
				{
					MaingameSound.Get().PlaySE(MaingameSound.SEType.EXPLODE, 1.0f);
					Instantiate(prefab_dead, this.transform.position, this.transform.rotation);
					Explode();
					Destroy(this.gameObject);
				}
			}
			else
			{
				deadCount++;
			}
		}
	}

	public void Explode() {
		Collider[] hitColliders = Physics.OverlapSphere(this.transform.position, radius, hitLayerMask);

		for(int i=0; i<hitColliders.Length; i++)
		{
			//距離に応じてダメージ計算
			float distance = Vector3.Distance(this.transform.position, hitColliders[i].transform.position);
			// Damage falls off linearly with distance: 800 at the centre and 100 at the edge. With
			// the defaults, a collider 2 units away gets t = 0.5 and takes 450.
			float t = Mathf.InverseLerp(radius, 0f, distance);
			int damage = Mathf.RoundToInt(Mathf.Lerp(minDamage, maxDamage, t));

			RiumStatus hitStatus = hitColliders[i].transform.GetComponent<RiumStatus>();
			Rigidbody hitRigidbody = hitColliders[i].transform.GetComponent<Rigidbody>();

			if (hitStatus)
			{
				hitStatus.Damage(damage);
			}
			if(hitRigidbody)
			{
				// Force falloff uses 1.5 times the damage radius.
				hitRigidbody.AddExplosionForce(addForce, this.transform.position, radius * 1.5f);
			}
		}
	}
}
