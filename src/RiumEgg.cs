/*
 * Counts physics steps while active and then hatches the egg. On hatching it plays the open sound
 * and spawns the egg effect. It then creates the character through the main-game manager when one
 * exists, or through the free-mode manager otherwise. Last, it removes itself from the free-mode
 * lists and destroys its object. The team comes from the RiumStatus on the same object, fetched in
 * Awake.
 */
using UnityEngine;

public class RiumEgg : MonoBehaviour
{
	public bool isActive = true;
	public GameObject prefab_character;
	public GenerateCharacterType characterType;

	private int eggCount;
	/// <summary>
	/// Counted in FixedUpdate calls: eggCount runs from 0 to 249 over 250 steps, and the egg
	/// hatches on the 251st step, when the count equals 250.
	/// </summary>
	private const int eggTime = 250;

	private RiumStatus _status;



	private void Awake()
	{
		_status = GetComponent<RiumStatus>();
	}

	private void FixedUpdate()
	{
		if(isActive)
		{
			if(eggCount >= eggTime)
			{
				MaingameSound.Get().PlaySE(MaingameSound.SEType.EGG_OPEN, 1.0f);

				// The effect appears half a unit above the egg's position, and before the
				// character is generated.
				FreeModeManager.Get().GeneratePrefab(this.transform.position + new Vector3(0, 0.5f, 0), Quaternion.identity, "Effect_Egg", _status.team);

				// The old modes hatch through their own manager; the types line up with its
				// CHARACTER, CHARACTER_SAKAMOTO and CHARACTER_SAIGOU.
				if (MaingameManager.Get())
				{
					MaingameManager.Get().Generate(this.transform.position, (MaingameManager.ObjectType)characterType, _status.team);
					MaingameManager.Get().EggRemoveList(this);
				}
				else if(characterType == GenerateCharacterType.SAKAMOTO)
				{
					// Model 0 here matches PlayBirthVoice, where model 0 has its own voice line;
					// SAIGOU below uses model 1 the same way.
					FreeModeManager.Get().GenerateCharacter(this.transform.position, this.transform.rotation, 0, _status.team);
					PlayBirthVoice(0);
				}
				else if (characterType == GenerateCharacterType.SAIGOU)
				{
					FreeModeManager.Get().GenerateCharacter(this.transform.position, this.transform.rotation, 1, _status.team);
					PlayBirthVoice(1);
				}
				else
				{
					// A team character takes its model from the team, as in the old modes.
					FreeModeManager.Get().GenerateCharacter(this.transform.position, this.transform.rotation, _status.team, _status.team);
					PlayBirthVoice(_status.team);
				}

				// This free-mode cleanup runs on every branch, including the main-game one, which
				// has already removed the egg from that manager's own egg list.
				FreeModeManager.Get().EggRemoveList(this);
				FreeModeManager.Get().RemovePlaceItem(GetComponent<RiumAttribute>());
				Destroy(this.gameObject);
			}
			else
			{
				eggCount++;
			}
		}
	}

#region Get
	public RiumStatus GetStatus() {
		return _status;
	}
#endregion


#region Play Voice
	/// <summary>
	/// The integer Random.Range excludes its upper bound, so value is 0 to 4. Values 0, 1 and 2
	/// each pick a greeting (1 in 5 each). Values 3 and 4 (2 in 5) play a model line only for model
	/// 0 or 1; any other model plays nothing then.
	/// </summary>
	private void PlayBirthVoice(int modelNumber)
	{
		int value = Random.Range(0, 5);
		if(value == 0) { MaingameSound.Get().PlayVoice(MaingameSound.VoiceType.KONNITIHA, 1.0f); }
		if(value == 1) { MaingameSound.Get().PlayVoice(MaingameSound.VoiceType.YAHHO, 1.0f); }
		if(value == 2) { MaingameSound.Get().PlayVoice(MaingameSound.VoiceType.WAAI, 1.0f); }
		if(value >= 3) {
			if(modelNumber == 0) { MaingameSound.Get().PlayVoice(MaingameSound.VoiceType.SAKAMOTO_SAKATYAN, 1.0f); }
			if(modelNumber == 1) { MaingameSound.Get().PlayVoice(MaingameSound.VoiceType.SAIGOU_EZONO, 1.0f); }
		}
	}
#endregion




#region Type
	/// <summary>
	/// TEAM_CHARACTER falls through to the last branch in FixedUpdate, where the team number also
	/// selects the model.
	/// </summary>
	public enum GenerateCharacterType
	{
		TEAM_CHARACTER,
		SAKAMOTO,
		SAIGOU
	}
#endregion
}
