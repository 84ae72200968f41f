using UnityEngine;

/// <summary>
/// A butterfly that flutters about one point and goes after a while, which ends a character's
/// follow.
/// </summary>
public class ButterflyScript : MonoBehaviour
{
	public float flutterRadius = 1.0f;
	public float flutterHeight = 1.0f;
	public int lifeTime = 600;

	Vector3 centerPosition;
	int lifeCount;

	void Awake()
	{
		centerPosition = transform.position;
	}

	public void SetPosition(Vector3 pos)
	{
		centerPosition = pos;
		transform.position = pos;
	}

	void FixedUpdate()
	{
		lifeCount++;

		float t = lifeCount * 0.05f;
		transform.position = centerPosition + new Vector3(Mathf.Cos(t) * flutterRadius, flutterHeight + Mathf.Sin(t * 3f) * 0.2f, Mathf.Sin(t) * flutterRadius);

		if (lifeCount >= lifeTime)
		{
			Destroy(gameObject);
		}
	}
}
