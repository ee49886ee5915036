/*
 * Tracks which dot the player must drag from next, drawing an outline through the dots completed
 * so far and a live line from the current dot to the finger. Update moves the index on one step
 * once the dot at that index reports solved, then redraws the outline. StartDrag, Drag and EndDrag
 * must be called with the same touch and dot. Only the dot at the current index can start a drag,
 * and only one drag runs at a time. NewDot and RemoveDot edit the ordered dot list both in play
 * mode and in the editor.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Puzzles.Dots
{
	public class DotsPuzzleInteractionLayer : AbstractDotsPuzzleLayer
	{
		[Header("Line Renderers")]
		[SerializeField] LineRenderer _outlineRenderer;
		[SerializeField] LineRenderer _dragRenderer;

		[Header("Dots")]
		[SerializeField] internal List<DotsPuzzleDot> _dots;

		public bool Dragging => _currentTouch != null;

		/// <summary>
		/// Index into _dots of the dot the next drag must start from; Update advances it by one in
		/// each frame where that dot is solved.
		/// </summary>
		private int _currentIndex; public int CurrentIndex => _currentIndex;
		private TouchInfo _currentTouch;
		private DotsPuzzleDot _currentDot;

		[SerializeField] float outlineWidth = .2f;
		protected override void Awake()
		{
			base.Awake();
			// Passing 0 leaves the outline with no points, and the zero drag line collapses to a
			// single point at the origin.
			UpdateOutline(0);
			UpdateDragLine(Vector2.zero, Vector2.zero);
		}

		protected override void Update()
		{
			base.Update();
			if (_dots[_currentIndex].IsSolved) { _currentIndex++; }
			// Passing one more than the index draws dots 0 through the current one; with
			// _currentIndex 2 the outline joins dots 0, 1 and 2, while at index 0 the count of 1
			// draws nothing.
			UpdateOutline(_currentIndex + 1);
		}

		/// <summary>
		/// Reference search in list order, giving -1 when the dot is not in the list.
		/// </summary>
		public int GetDotIndex(DotsPuzzleDot dot)
		{
			for (int i = 0; i < _dots.Count; i++)
			{
				if (_dots[i] == dot) { return i; }
			}
			return -1;
		}

		internal int GetPreviousDotIndex(DotsPuzzleDot dot) => GetDotIndex(dot) - 1;
		internal int GetNextDotIndex(DotsPuzzleDot dot)
		{
			int index = GetDotIndex(dot) + 1;
			// Past the last dot there is no next one, so -1 is returned instead of an out-of-range
			// index.
			if (index >= _dots.Count) { index = -1; }
			return index;
		}

		internal DotsPuzzleDot NewDot()
		{
			float position = 0f;
			// Each new dot sits one unit to the right of the last dot's local x, or at the origin
			// when the list is empty.
			if (_dots.Count > 0) { position = _dots[_dots.Count - 1].transform.localPosition.x + 1f; }
			DotsPuzzleDot dot = DotsPuzzleDot.CreateNew(this);
			dot.transform.SetLocalPosition(position, 0f, 0f);
			_dots.Add(dot);
			return dot;
		}

		internal void RemoveDot(int index)
		{
			DotsPuzzleDot dot = _dots[index];
			_dots.Remove(dot);
			// Destroy is deferred and meant for play mode; editing the list from the editor needs
			// DestroyImmediate.
			if (Application.isPlaying) { Destroy(dot.gameObject); }
			else { DestroyImmediate(dot.gameObject); }
		}

		internal void UpdateDragLine(Vector2 start, Vector2 end)
		{
			_dragRenderer.positionCount = 2;
			_dragRenderer.SetPosition(0, start);
			_dragRenderer.SetPosition(1, end);
		}

		internal void ClearDragLine()
		{
			// Parks both ends far off-screen at (-5000, -5000) instead of removing the points, so
			// positionCount stays at 2.
			UpdateDragLine(new Vector3(-5000f, -5000f), new Vector3(-5000f, -5000f));
		}

		internal void UpdateOutline(int index)
		{
			Vector3[] points = new Vector3[0];
			_outlineRenderer.positionCount = 0;
			// A line needs at least two points, so a count of 0 or 1 assigns the empty array.
			if (index > 1)
			{
				_outlineRenderer.positionCount = index;
				points = new Vector3[index];
				for (int i = 0; i < index; i++)
				{
					points[i] = _dots[i].transform.localPosition;
				}
			}
			_outlineRenderer.SetPositions(points);
		}

		internal void StartDrag(TouchInfo touch, DotsPuzzleDot dot)
		{
			if (Dragging) { return; }
			// Drags may only start from the dot at the current index; touches on any other dot are
			// ignored.
			if (GetDotIndex(dot) != _currentIndex) { return; }
			_currentTouch = touch;
			_currentDot = dot;
		}

		internal void Drag(TouchInfo touch, DotsPuzzleDot dot)
		{
			// Events from another finger or another dot are dropped, so only the touch that
			// started the drag moves the line.
			if (_currentTouch != touch || _currentDot != dot) { return; }
			Vector3 point = GetDragPoint(touch.position);
			UpdateDragLine(_dots[_currentIndex].transform.localPosition, point);
		}

		internal void EndDrag(TouchInfo touch, DotsPuzzleDot dot)
		{
			if (_currentTouch != touch || _currentDot != dot) { return; }
			_currentTouch = null;
			_currentDot = null;
			ClearDragLine();
		}

		/// <summary>
		/// Casts from the main camera onto the layer's Plane and subtracts this transform's world
		/// position, giving a point relative to the layer; if the ray misses, the screen point is
		/// returned as is.
		/// </summary>
		private Vector2 GetDragPoint(Vector2 screenPoint)
		{
			float distance = 0;
			Ray ray = Camera.main.ScreenPointToRay(screenPoint);
			if (Plane.Raycast(ray, out distance))
			{
				return ray.GetPoint(distance) - (Vector3)transform.position;
			}
			return new Vector3(screenPoint.x, screenPoint.y, transform.position.z - Camera.main.transform.position.z);
		}
	}
}
