// Stand-in for ListPositionCtrl (LanKuDot's "Circular Scrolling List" controller), with the members this game calls.
using System.Collections.Generic;
using UnityEngine;

// Sits on the panel that holds the list's boxes (its children). Dragging moves the boxes;
// ResetPositions puts every box back where it stood when the list was first set up.
public class ListPositionCtrl : MonoBehaviour
{
	private readonly Dictionary<Transform, Vector3> _startPositions = new Dictionary<Transform, Vector3>();

	public void ResetPositions()
	{
		foreach (Transform box in transform)
		{
			if (_startPositions.TryGetValue(box, out var start))
				box.localPosition = start;
			else
				_startPositions[box] = box.localPosition;
		}
	}
}
