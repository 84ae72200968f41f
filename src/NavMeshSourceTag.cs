/*
 * Keeps static lists of the MeshFilter and Terrain components on enabled tagged objects, adding in
 * OnEnable and removing in OnDisable. Collect turns those lists into walkable NavMeshBuildSource
 * entries for a runtime NavMesh build. The negative execution order makes its callbacks run ahead
 * of scripts with the default order.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

/// <summary>
/// Unity Navigation向け
/// 文字タグの代わりに使える
/// 動的にAIを移動可能なガジェットで使用
/// </summary>
[DefaultExecutionOrder(-200)]
public class NavMeshSourceTag : MonoBehaviour
{
	// ソースを集める
	public static List<MeshFilter> m_Meshes = new List<MeshFilter>();
	public static List<Terrain> m_Terrains = new List<Terrain>();

	// ゲームオブジェクトを有効にしたら、ソースとして追加する
	void OnEnable()
	{
		MeshFilter meshFilter = GetComponent<MeshFilter>();
		if (meshFilter != null)
		{
			m_Meshes.Add(meshFilter);
		}

		Terrain terrain = GetComponent<Terrain>();
		if (terrain != null)
		{
			m_Terrains.Add(terrain);
		}
	}

	// ゲームオブジェクトを無効にしたら、ソースとして削除する
	void OnDisable()
	{
		MeshFilter meshFilter = GetComponent<MeshFilter>();
		if (meshFilter != null)
		{
			m_Meshes.Remove(meshFilter);
		}

		Terrain terrain = GetComponent<Terrain>();
		if (terrain != null)
		{
			m_Terrains.Remove(terrain);
		}
	}

	public static void Collect(ref List<NavMeshBuildSource> sources)
	{
		// The caller's list is cleared and refilled, so it can be reused between builds; destroyed
		// components and filters with no sharedMesh are skipped.
		sources.Clear();

		for (var i = 0; i < m_Meshes.Count; ++i)
		{
			MeshFilter mf = m_Meshes[i];
			if (mf == null) continue;

			Mesh m = mf.sharedMesh;
			if (m == null) continue;

			var s = new NavMeshBuildSource();
			s.shape = NavMeshBuildSourceShape.Mesh;
			s.sourceObject = m;
			s.transform = mf.transform.localToWorldMatrix;
			s.area = 0;  // 0 = Walkable
			sources.Add(s);
		}

		for (var i = 0; i < m_Terrains.Count; ++i)
		{
			Terrain t = m_Terrains[i];
			if (t == null) continue;
			var s = new NavMeshBuildSource();
			s.shape = NavMeshBuildSourceShape.Terrain;
			s.sourceObject = t.terrainData;
			// Only the terrain's position is used; its rotation and scale are ignored.
			s.transform = Matrix4x4.TRS(t.transform.position, Quaternion.identity, Vector3.one);
			s.area = 0;  // 0 = Walkable
			sources.Add(s);
		}
	}
}
