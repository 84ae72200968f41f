/*
 * Marks a spot where a character can perform an action. It holds an occupancy flag, options for
 * moving and animating, the animation states to pick from, and a range for how long the action
 * lasts.
 */
using UnityEngine;

public class RiumCharacterActionPoint : MonoBehaviour {
	//==================================================================
	public bool isFull;

	//==================================================================
	public bool isAllowOnlyOneCharacter = true;
	public bool isMoveToPoint = true;
	public bool isPlayCharacterAnim = true;
	public float actionStartRadius = 0.5f;

	public int minActionLength = 250;
	public int maxActionLength = 500;

	//==================================================================
	public string[] animStateName;

	//------------------------------------------------------------------
	public bool komonoFamicom;
	public bool komonoGuitar;

	//------------------------------------------------------------------
	void Awake () {
		// isFull always starts false when the object loads, whatever value was saved in the scene.
		isFull = false;
	}
		
	public void SetIsFull (bool flag) {
		isFull = flag;
	}

	public string GetRandomAnimState () {
		
		// animStateName must not be empty: with zero entries Random.Range returns 0, and indexing
		// the array throws.
		int indexChoice = Random.Range (0, animStateName.Length);
		return animStateName [indexChoice];
	}

	public int GetRandomActionLength () {
		// Integer Random.Range excludes its maximum, so the defaults give a length from 250 to
		// 499.
		return Random.Range (minActionLength, maxActionLength);
	}
}
