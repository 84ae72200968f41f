/*
 * Each physics step, blocks pick-up and item use for controllers of targetTeam standing inside a
 * box of the given size.
 */
using UnityEngine;

public class RiumRestrictedArea : MonoBehaviour
{
	public LayerMask playerLayerMask;
	public int targetTeam;
	public Vector3 size;

	private Collider[] colliderBuffer;


	private void Awake()
	{
		colliderBuffer = new Collider[2];
	}

	private void FixedUpdate()
	{
		// The identity rotation keeps the box aligned to the world axes, matching the gizmo below.
		int length = Physics.OverlapBoxNonAlloc(transform.position, size * 0.5f, colliderBuffer, Quaternion.identity, playerLayerMask);
		for(int i=0; i<length; i++)
		{
			MaingameController hitController = colliderBuffer[i].transform.GetComponent<MaingameController>();
			if(hitController && hitController.teamNumber == targetTeam)
			{
				// These are reset to 5 every step, so the block holds while inside and runs out a
				// few steps after leaving.
				hitController.cannotPickUpCount = 5;
				hitController.cannotUseItemCount = 5;
			}
		}
	}

	private void OnDrawGizmosSelected() {
		Gizmos.DrawWireCube(transform.position, size);
	}
}
