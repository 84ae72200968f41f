/*
 * Describes an item's placement box as an offset and a half-size, and switches its
 * NavMeshSourceTag components on or off. CheckHitCollider reports whether anything else on the
 * given layers overlaps that box.
 */
using UnityEngine;

public class RiumItemPlacement : MonoBehaviour {
	public bool canPlaceEveryhere;
	public Vector3 offset;
	public Vector3 size;
	public NavMeshSourceTag[] navMeshSourceTag;
	
	//-------------------------------------------------------------
	void Awake () {
		// An empty inspector array is filled from this object and its children.
		if (navMeshSourceTag.Length <= 0) {
			navMeshSourceTag = GetComponentsInChildren<NavMeshSourceTag> ();
		}
	}

	public void SetActive_NavMeshSourceTag (bool flag) {
		for (int i = 0; i < navMeshSourceTag.Length; i++) {
			navMeshSourceTag [i].enabled = flag;
		}
	}

	public bool CheckHitCollider (Collider[] buffer, LayerMask layerMask) {
		// size is used as half extents, shrunk by 1% so that boxes which only touch are not
		// counted. The number of hits is capped at the buffer's length.
		int hitNum = Physics.OverlapBoxNonAlloc (transform.position+offset, size*0.99f, 
			buffer, 
			transform.rotation, 
			layerMask);
		for (int i = 0; i < hitNum; i++) {
			// Only a collider on this exact transform is skipped; colliders on child objects still
			// count as hits.
			if (buffer [i].transform != transform) {
				return true;
			}
		}

		return false;
	}

	void OnDrawGizmosSelected () {
		// DrawWireCube takes a full size, so size is doubled here to match the half extents tested
		// above.
		Gizmos.DrawWireCube (transform.position+offset, size*2);
	}
}
