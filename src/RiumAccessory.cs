/*
 * Lets a placed accessory attach itself to a nearby character. Every few physics ticks it finds
 * the closest character on its own team that has no accessory, and equips that character with it.
 * It then removes itself from FreeModeManager's placed items and destroys its own GameObject.
 */
using UnityEngine;

public class RiumAccessory : MonoBehaviour {
	public enum AccsessoyType {
		NONE,
		RIBBON_RED,
		RIBBON_GREEN,
		GYAKU_ZUBON,
		PAPPY_CHAN,
		KINOKO_RED,
		KINOKO_GREEN
	}
	public AccsessoyType accessoryType;

	//==============================================
	public LayerMask characterLayerMask;

	RiumAttribute _attribute;
	RiumStatus _status;


	//==============================================
	private int checkCount;
	/// <summary>
	/// checkCount climbs to this value and the next tick runs the scan, so a scan happens on every
	/// 11th FixedUpdate.
	/// </summary>
	private const int checkWait = 10;


	//==============================================
	public float hitCheckRadius = 1.0f;



	//==============================================
	void Awake () {
		_attribute = GetComponent<RiumAttribute> ();
		_status = GetComponent<RiumStatus> ();
	}

	Collider[] raycastBuffer;
	void Start () {
		// OverlapSphereNonAlloc fills at most the buffer's length, so any overlaps beyond 20 are
		// not seen.
		raycastBuffer = new Collider[20];
	}

	//==============================================
	void FixedUpdate () {
		if (checkCount >= checkWait) {
			checkCount = 0;

			Vector3 startPosition = transform.position;
			float minDist = Mathf.Infinity;
			RiumCharacter result = null;

			int hitCount = Physics.OverlapSphereNonAlloc (startPosition, hitCheckRadius, raycastBuffer, characterLayerMask);
			for (int i = 0; i < hitCount; i++) {
				RiumCharacter hitCharacter = raycastBuffer [i].transform.GetComponent<RiumCharacter> ();
				if (hitCharacter && hitCharacter.GetStatus().team == _status.team && hitCharacter.equipAccessory == (int)AccsessoyType.NONE) {
					float length = Vector3.Distance (startPosition, raycastBuffer [i].transform.position);

					// Distance is measured to each collider's transform position. Because the test
					// uses >=, a later hit at an equal distance replaces an earlier one.
					if (minDist >= length) {
						minDist = length;
						result = hitCharacter;
					}
				}
			}

			if (result) {
				result.EquipAccessory (accessoryType);
				// Removal from the placed-item list and Destroy happen only when a matching
				// character was found; otherwise the accessory waits for the next scan.
				FreeModeManager.Get ().RemovePlaceItem (_attribute);
				
				Destroy (gameObject);
			}

		} else {
			checkCount++;
		}
	}


}
