/*
 * Holds only the grid type enum that the free-mode config stores.
 */
using UnityEngine;

public class GridManager : MonoBehaviour
{
	public enum Type
	{
		GRID_50,
		GRID_100,
		GRID_200,
	}
}
