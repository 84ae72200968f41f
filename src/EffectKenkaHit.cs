using UnityEngine;

/// <summary>
/// The fight effect between two characters: keeps to their midpoint, plays the hit sound now and
/// then, and goes once either fighter is gone or out of the fight.
/// </summary>
public class EffectKenkaHit : MonoBehaviour
{
	public RiumCharacter kenkaCharacter_1;
	public RiumCharacter kenkaCharacter_2;

	public int minHitWait = 10;
	public int maxHitWait = 40;
	int hitCount;

	void FixedUpdate()
	{
		if (!IsKenka(kenkaCharacter_1) || !IsKenka(kenkaCharacter_2))
		{
			Destroy(gameObject);
			return;
		}

		transform.position = (kenkaCharacter_1.transform.position + kenkaCharacter_2.transform.position) * 0.5f;

		if (hitCount <= 0)
		{
			hitCount = Random.Range(minHitWait, maxHitWait);
			MaingameSound.Get().PlaySE(MaingameSound.SEType.KENKA_HIT, 0.5f);
		}
		else
		{
			hitCount--;
		}
	}

	bool IsKenka(RiumCharacter character)
	{
		return character && (character.movement == RiumCharacter.Movement.UNISON || character.movement == RiumCharacter.Movement.UNISON_PERTNER);
	}
}
