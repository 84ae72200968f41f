/*
 * When its status dies, it removes itself from the free-mode placement and lists, and from the
 * main-game list if that manager exists. It then starts the exploder; the exploder's isActive flag
 * stops this from repeating.
 */
using UnityEngine;

public class RiumVendingMachine : MonoBehaviour
{
	private RiumStatus _status;
	private RiumExploder _exploder;



	private void Awake()
	{
		_status = GetComponent<RiumStatus>();
		_exploder = GetComponent<RiumExploder>();
	}

	private void FixedUpdate()
	{
		if (_status.isDead)
		{
			if(!_exploder.isActive)
			{
				FreeModeManager.Get().RemovePlaceItem(GetComponent<RiumAttribute>());
				FreeModeManager.Get().VendingMachineRemoveList(_status);
				if (MaingameManager.Get()) { MaingameManager.Get().VendingMachineRemoveList(_status); }
				_exploder.isActive = true;
			}
		}
	}
}
