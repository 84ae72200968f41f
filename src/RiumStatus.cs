/*
 * Holds a unit's team, life, food, level and death state, and advances them each physics step.
 * While alive, food drains, experience may accrue, life regenerates and the post-damage cooldown
 * counts down. Once dead, a delay runs before the death prefab is spawned. Other components read
 * isDead and call Damage, RecoverLife, GainFood and the rest; Damage or an empty stomach sets
 * isDead through Kill.
 */
using UnityEngine;

public class RiumStatus : MonoBehaviour
{
	[Header("=== Team ===")]
	public int team;

	[Header("=== GUI ===")]
	public bool showStatusPanel;
	public bool showLevel;
	public bool showPower;
	public bool showLife;
	public bool showFood;
	public bool showAge;

	public float showOffsetY = 2.5f;

	[Header("=== Status ===")]
	public int lifeMax = 1000;
	public int foodMax = 1000;
	public bool isNoRecoverLife;
	public bool isAutoGainlUp;
	public bool isLevelUpEnabled;
	public int life;
	public int food;
	public int power;
	public int weaponPower;
	public int level;
	private int foodCount;
	/// <summary>
	/// Food drops by 1 on every third step.
	/// </summary>
	private const int foodCountWait = 2;
	public int exp;
	public int age;
	public int regenerateLife;
	private int regenerateCount;
	/// <summary>
	/// Regeneration applies on every tenth step, unless the cooldown or isNoRecoverLife blocks it.
	/// </summary>
	private const int regenerateCountWait = 9;
	private const int levelMax = 10;
	public int lifeRecoverCooldown;
	/// <summary>
	/// Each hit blocks all life recovery, RecoverLifeRate included, for 100 steps.
	/// </summary>
	private const int lifeRecoverCooldownMax = 100;

	[Header("=== Dead ===")]
	public GameObject prefab_dead;
	public bool isDead;
	public int deadCount;
	public int deadWait = 100;


	
	private void Awake()
	{
	}

	private void FixedUpdate()
	{
		// 死亡時処理
		if(isDead)
		{
			if(deadCount >= deadWait)
			{
				// Without prefab_dead the count stays at deadWait and the status keeps ticking.
				if(prefab_dead)
				{
					Instantiate(prefab_dead, this.transform.position, this.transform.rotation);
					// The death prefab comes once: the dead status stops ticking.
					enabled = false;
				}
			}
			else
			{
				deadCount++;
			}
		}
		else
		{
			// Food減少
			if(foodMax > 0)
			{
				if(foodCount >= foodCountWait)
				{
					foodCount = 0;
					DamageFood(1);
				}
				else
				{
					foodCount++;
				}
			}

			// 自動的に経験値を獲得
			if(isAutoGainlUp)
			{
				GainExp(1);
			}

			// Life回復
			if(regenerateLife >= 1)
			{
				if(regenerateCount >= regenerateCountWait)
				{
					regenerateCount = 0;
					RecoverLife(regenerateLife);
				}
				else
				{
					regenerateCount++;
				}
			}
			if(lifeRecoverCooldown > 0)
			{
				lifeRecoverCooldown--;
			}
		}
	}

	public void Add_Age(int value)
	{
		age += value;
		if(age >= 9999999) {
			age = 9999999;
		}
	}

	public void ResetStatus() {
		level = 0;
		exp = 0;
		life = GetLifeMax();
		food = GetFoodMax();
	}

#region Get/Set
	public int GetLifeMax() {
		// Each level adds 1000: level 3 with the default lifeMax gives 4000.
		int add = 1000 * level;
		return this.lifeMax + add;
	}

	public int GetFoodMax() {
		return this.foodMax;
	}

	public float GetFood_CurrentRate() {
		return Mathf.InverseLerp(0, GetFoodMax(), this.food);
	}

	public int GetAttackPower() {
		// The bonus uses integer division: base 15 at level 3 gives 15 + 45/2 = 15 + 22 = 37.
		return power + weaponPower + Mathf.RoundToInt( (power + weaponPower) * level / 2 );
	}

	public void RecoverLife(int value) {
		if(lifeRecoverCooldown > 0) {
			return;
		}
		if(isNoRecoverLife) {
			return;
		}
		life += value;
		if (life >= GetLifeMax())
		{
			life = GetLifeMax();
		}
	}

	public void RecoverLifeRate(float rate) {
		// Restores a fraction of max life: rate 0.25 at 2000 max restores 500, still subject to
		// RecoverLife's checks.
		int value = Mathf.RoundToInt( Mathf.Lerp(0, GetLifeMax(), rate) );
		RecoverLife(value);
	}

	public void Damage(int value) {
		lifeRecoverCooldown = lifeRecoverCooldownMax;
		life -= value;
		if(life <= 0)
		{
			life = 0;
			Kill();
		}
	}

	public void DamageFood(int value) {
		food -= value;
		if(food <= 0)
		{
			food = 0;
			Kill();
		}
	}

	public void GainFood(int value) {
		food += value;
		if (food >= GetFoodMax())
		{
			food = GetFoodMax();
		}
	}

	public void GainExp(int value) {
		// Every level costs 1500 exp; with auto gain alone that is 1500 steps, and at level 10 exp
		// is held at 0.
		int nextLevel = 150 * 10;

		if(!isLevelUpEnabled) {
			return;
		}
		if(level >= levelMax) {
			exp = 0;
			return;
		}

		exp += value;
		// At most one level is gained per call, and the surplus carries over.
		if(exp >= nextLevel) { exp -= nextLevel; LevelUp(); }
	}

	public void LevelUp() {
		level++;

		MaingameSound.Get().PlaySE(MaingameSound.SEType.LEVEL_UP, 1.0f);
	}

	public void SetWeaponPower(int value)
	{
		weaponPower = value;
	}

	public void Kill()
	{
		// Repeat kills are ignored, so isDead is set only once.
		if(isDead) { return; }
		life = 0;
		isDead = true;
	}
#endregion
}
