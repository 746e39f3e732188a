using System.Collections.Generic;
using UnityEngine;

namespace TalreLin.Algebra.Core.Player
{
	/// <summary>
	/// A ribbon mesh of width m_Width along a path of standard-space points, such as the map menu's path from
	/// one level to the next.
	/// </summary>
	public class FxTrail : MonoBehaviour
	{
		public float m_Width = 0.05f;

		private List<Vector2> m_LPnt = new List<Vector2>();

		public void SetLPnt(List<Vector2> _LPnt)
		{
			m_LPnt = _LPnt;
		}

		public void CreateRibbonMesh()
		{
			Mesh mesh = ((MeshFilter)GetComponent("MeshFilter")).mesh;
			mesh.Clear();
			int count = m_LPnt.Count;
			if (count < 2)
				return;
			Vector3[] vertices = new Vector3[count * 2];
			Vector2[] uv = new Vector2[count * 2];
			int[] triangles = new int[(count - 1) * 6];
			Matrix4x4 toLocal = transform.worldToLocalMatrix;
			for (int i = 0; i < count; i++)
			{
				Vector3 p = MthDrawX.ParticuleV2ToV3(m_LPnt[i]);
				Vector3 dir = MthDrawX.ParticuleV2ToV3(m_LPnt[Mathf.Min(i + 1, count - 1)]) - MthDrawX.ParticuleV2ToV3(m_LPnt[Mathf.Max(i - 1, 0)]);
				// Widened across the path, in the plane of the screen.
				Vector3 side = new Vector3(-dir.y, dir.x, 0f).normalized * (m_Width / 2f);
				vertices[i * 2] = toLocal.MultiplyPoint(p - side);
				vertices[i * 2 + 1] = toLocal.MultiplyPoint(p + side);
				uv[i * 2] = new Vector2(i / (count - 1f), 0f);
				uv[i * 2 + 1] = new Vector2(i / (count - 1f), 1f);
			}
			for (int i = 0; i < count - 1; i++)
			{
				triangles[i * 6] = i * 2;
				triangles[i * 6 + 1] = i * 2 + 1;
				triangles[i * 6 + 2] = i * 2 + 2;
				triangles[i * 6 + 3] = i * 2 + 2;
				triangles[i * 6 + 4] = i * 2 + 1;
				triangles[i * 6 + 5] = i * 2 + 3;
			}
			mesh.vertices = vertices;
			mesh.uv = uv;
			mesh.triangles = triangles;
		}
	}
}
