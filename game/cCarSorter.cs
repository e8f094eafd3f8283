/*
 * Keeps the race bikes' sprite sorting orders by their x, so the leading bike draws on top.
 */
using System.Collections.Generic;
using UnityEngine;

public class cCarSorter : MonoBehaviour
{
	public CarController2D[] m_cars;
	/// <summary>
	/// Orders apart between neighbouring bikes, leaving room for each bike's own parts.
	/// </summary>
	public int m_orderStep = 10;

	void Update()
	{
		if (m_cars == null)
			return;
		List<CarController2D> cars = new List<CarController2D>();
		foreach (CarController2D car in m_cars)
		{
			if (car)
				cars.Add(car);
		}
		cars.Sort((a, b) => a.transform.position.x.CompareTo(b.transform.position.x));
		for (int i = 0; i < cars.Count; i++)
		{
			foreach (SpriteRenderer sr in cars[i].GetComponentsInChildren<SpriteRenderer>())
				sr.sortingOrder = i * m_orderStep;
		}
	}
}
