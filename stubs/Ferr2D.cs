// Small working replacement for the Ferr2D path terrain (outside code, not had here): the points
// added to the path become the terrain's ground, an outline collider that raycasts and bikes hit.
// smoothPath is kept but the ground stays a polyline; nothing is drawn. Not Ferr2D's code.
using System.Collections.Generic;
using UnityEngine;

namespace Ferr
{
	public enum PointType { Sharp, Auto }
}

public class Ferr2DT_PathTerrain : MonoBehaviour
{
	public bool smoothPath;
	public Color vertexColor = Color.white;
	private List<Vector2> m_points = new List<Vector2>();

	public void ClearPoints()
	{
		m_points.Clear();
		Rebuild();
	}

	public void AddPoint(Vector2 point, int index, Ferr.PointType type)
	{
		if (index < 0 || index > m_points.Count)
			m_points.Add(point);
		else
			m_points.Insert(index, point);
		Rebuild();
	}

	private void Rebuild()
	{
		EdgeCollider2D edge = GetComponent<EdgeCollider2D>() ?? gameObject.AddComponent<EdgeCollider2D>();
		List<Vector2> closed = new List<Vector2>(m_points);
		if (closed.Count > 2)
			closed.Add(closed[0]);
		edge.points = closed.ToArray();
	}
}
