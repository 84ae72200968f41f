/*
 * A dropped sword. Every fifth step it finds the nearest same-team character within 1.5 units,
 * equips that character with a sword, and destroys itself. The team comes from its own RiumStatus.
 */
using UnityEngine;

public class RiumWeapon : MonoBehaviour
{
	public LayerMask characterLayerMask;
	private RiumStatus _status;
	private int checkCount;
	private const int checkWait = 4;
	private Collider[] raycastBuffer;

	public enum WeaponType
	{
		NONE,
		SWORD
	}



	private void Awake()
	{
		_status = GetComponent<RiumStatus>();
	}
	private void Start()
	{
		// Up to 20 colliders are checked; the buffer exists before the first check, which runs on
		// the fifth step.
		raycastBuffer = new Collider[20];
	}
	private void FixedUpdate()
	{
		// チェックカウント
		if(checkCount >= checkWait)
		{
			checkCount = 0;
			Vector3 pos = this.transform.position;
			float minDistance = Mathf.Infinity;
			RiumCharacter minCharacter = null;

			// 一番距離が近い自分と同じ同じチームを探して装備を拾わせる
			int length = Physics.OverlapSphereNonAlloc(pos, 1.5f, raycastBuffer, characterLayerMask);
			for(int i=0; i<length; i++) {
				RiumCharacter targetCharacter = raycastBuffer[i].transform.GetComponent<RiumCharacter>();
				if(targetCharacter && targetCharacter.GetStatus().team == _status.team) {
					float hitDistance = Vector3.Distance(pos, raycastBuffer[i].transform.position);
					// Because this uses >=, a later character at an equal distance wins the tie.
					if(minDistance >= hitDistance) {
						minDistance = hitDistance;
						minCharacter = targetCharacter;
					}
				}
			}
			if(minCharacter)
			{
				minCharacter.EquipWeapon(WeaponType.SWORD);
				Destroy(this.gameObject);
			}
		}
		else
		{
			checkCount++;
		}
	}
}
