/*
 * Shelf that lays items along a line running from this object's position to that position plus
 * _end, and assigns sorting orders along it. Start builds a helper transform that faces along the
 * line, then shelves any unshelved scene item already within 0.05 units of the line. Dragged items
 * go through the base class's preview callbacks and then OnShelveItem, which places them on the
 * line and sets their order. Each Update pushes apart shelved items whose normalized ranges
 * overlap another shelved or previewed item. Forward, Back and every line property are set only in
 * Start, so they must not be read before it runs.
 */
using UnityEngine;

namespace Levels.Minigames.Shelf {
	[RequireComponent(typeof(Touchable))]
	public class ShelfMinigame : ShelfMinigameAbstractShelf {
		public enum SortingDirection {
			Right,
			Left
		}
		public const string ID_DEFAULT = "DEFAULT";
		public const string ID_TRAY = "TRAY";
		public const string ID_STORAGE = "STORAGE";

		#region Exposed Fields
		[SerializeField] private string _shelfID = ID_DEFAULT;
		[Space(10)]
		[SerializeField] private Vector2 _end = new Vector2(0.5f,0);
		[SerializeField] private int _sortingOrder = 0;
		[SerializeField] private SortingDirection _sortingDirection = SortingDirection.Right;
		#endregion
		#region Fields
		private Transform _forwardHelper = null;
		#endregion

		#region Static
		/// <summary>
		/// Uses the absolute z of the main camera's local position as the depth for
		/// ScreenToWorldPoint, so the result lies that far in front of the camera.
		/// </summary>
		public static Vector2 ScreenToWorldPosition(Vector2 screenPosition) {
			float zPosition = Mathf.Abs(Camera.main.transform.localPosition.z);
			return Camera.main.ScreenToWorldPoint(new Vector3(screenPosition.x,screenPosition.y,zPosition));
		}
		#endregion
		#region Properties
		public override string ShelfID { get { return _shelfID; } }

		public Vector3 StartPosition { get; private set; }
		public Vector3 EndPosition { get; private set; }
		public float LineDistance { get; private set; }
		/// <summary>
		/// Right counts up from _sortingOrder + 1 at the start of the line to + 101 at the end;
		/// Left swaps the two, so the end nearer the start draws on top instead.
		/// </summary>
		public int SortingOrderMin { get { return (_sortingDirection == SortingDirection.Right ? _sortingOrder + 1 : _sortingOrder + 101); } }
		public int SortingOrderMax { get { return (_sortingDirection == SortingDirection.Right ? _sortingOrder + 101 : _sortingOrder + 1); } }
		/// <summary>
		/// Forward and Back read the helper made in Start; before Start the helper is null.
		/// </summary>
		public Vector3 Forward { get { return _forwardHelper.forward; } }
		public Vector3 Back { get { return -_forwardHelper.forward; } }
		/// <summary>
		/// Same length as LineDistance when _end has no z, but measured from the serialized offset,
		/// so it is usable before Start.
		/// </summary>
		public float Width { get { return Vector2.Distance(Vector2.zero,_end); } }
		#endregion

		#region LifeCycle
		protected override void Start() {
			base.Start();
			//  Get the helper transform used for front and back
			_forwardHelper = new GameObject("[ForwardHelper]").transform;
			_forwardHelper.SetParent(transform);
			_forwardHelper.ResetLocalTransforms();
			// Pointing the helper at the line's end makes its forward axis the shelf direction
			// used by Forward, Back and GetItemRange.
			_forwardHelper.LookAt(transform.position + (Vector3)_end);
			//  Line range
			StartPosition = transform.position;
			EndPosition = transform.position + (Vector3)_end;
			LineDistance = Vector3.Distance(StartPosition, EndPosition);
			//  Go through SceneItems and see if they already cross the shelf
			foreach(ShelfMinigameItem item in SceneItems) {
				if(!item.IsShelved) {
					// Compared against the width-limited line, so an item hanging past either end
					// is not auto-shelved.
					Vector3 position = GetClosestPositionOnLine(item.transform.position,item,true);
					if(Vector2.Distance(position,item.transform.position) < 0.05f) {
						// Null touch info because no touch caused this shelving.
						ShelveItem(item,item.transform.position,null);
					}
				}
			}
		}
		protected override void Update() {
			base.Update();
			//  Loop through shelved items to prevent overwritting the other items for SortingOrder
			foreach(ShelfMinigameItem itemMain in ShelvedItems) {
				// A held item is left where the finger puts it and is not pushed.
				if(itemMain.IsBeingTouched) continue;
				//  Loop through SceneItems to see if it will take up space
				foreach(ShelfMinigameItem itemSecondary in SceneItems) {
					//  Check to see if it's shelved or being previewed and shelf is compatible
					if(IsItemShelved(itemSecondary) || IsItemPreviewed(itemSecondary)) {
						if(itemMain == itemSecondary) continue;
						bool isPreviewed = IsItemPreviewed(itemSecondary);
						MinMax rangeMain = GetItemRange(itemMain);
						MinMax rangeSecondary = GetItemRange(itemSecondary);
						// A previewed item has not been placed yet, so its range comes from its
						// preview position instead of its shelf position.
						if(isPreviewed) rangeSecondary = GetItemRange(itemSecondary.PreviewPosition,itemSecondary.Width);
						if(rangeMain.Contains(rangeSecondary)) {
							//  Update position and order of items
							Vector3 position = itemMain.ShelfPosition;
							// The push is in fractions of the line length. It is halved because
							// only half the overlap is taken from the center, and halved again for
							// a preview so a dragged item nudges neighbours more gently.
							float pushValue = rangeSecondary.Push(rangeMain);
							pushValue /= 2;
							if(isPreviewed) pushValue /= 2;
							// Multiplying by LineDistance turns the fraction back into world units
							// along Forward.
							position += (Forward * pushValue) * LineDistance;	//	Half width since it's from the center
							// Re-projecting keeps the pushed item's edges inside the shelf; the
							// sorting order is then recomputed from its new place.
							position = GetClosestPositionOnLine(position,itemMain,true);
							itemMain.UpdateOnShelf(position,itemMain.ShelfScale,GetSortingOrder(position));
						}
					}
				}
			}
		}
		#endregion
		#region Protected
		/// <summary>
		/// Subtracts the widths of every other shelved and previewed item from the shelf width. For
		/// example, a shelf 2 wide holding items of 0.8 and 0.7 leaves 0.5, so an item 0.5 wide
		/// still fits because the test is &gt;=.
		/// </summary>
		protected override bool CanItemFit(ShelfMinigameItem item) {
			float maxWidth = Vector2.Distance(Vector2.zero,_end);
			foreach(ShelfMinigameItem shelfItem in ShelvedItems) {
				if(shelfItem == item) continue;
				maxWidth -= shelfItem.Width;
			}
			foreach(ShelfMinigameItem shelfItem in PreviewedItems) {
				if(shelfItem == item) continue;
				maxWidth -= shelfItem.Width;
			}
			return maxWidth >= item.Width;
		}
		protected override void OnPreviewItemBegin(ShelfMinigameItem item,Vector2 worldPosition,TouchInfo touchInfo) {
			//	Callback
			item.BeginPreview(this);
		}
		/// <summary>
		/// Previews project onto the full line, with no width limit, so the dragged item can reach
		/// the ends.
		/// </summary>
		protected override void OnPreviewItem(ShelfMinigameItem item,Vector2 worldPosition,TouchInfo touchInfo) {
			//	Update to closest position on line
			Vector3 position = GetClosestPositionOnLine(worldPosition,item,false);
			//	Update to falsely scale (Since dragging makes it too large)
			float scale = 1;
			//	Get sorting order from x position
			int sortOrder = GetSortingOrder(position);
			//	Callback
			item.Preview(position,scale,sortOrder);
		}
		protected override void OnPreviewItemEnd(ShelfMinigameItem item,Vector2 worldPosition,TouchInfo touchInfo) {
			//	Callback
			item.EndPreview();
		}
		protected override void OnShelveItem(ShelfMinigameItem item,Vector2 worldPosition,TouchInfo touchInfo) {
			//	Update to closest position on line
			Vector3 position = GetClosestPositionOnLine(worldPosition,item,true);
			//	Update to falsely scale (Since dragging makes it too large)
			float scale = 1;
			//	Get sorting order from x position
			int sortOrder = GetSortingOrder(position);
			//	Callback
			item.BeginShelf(this);
			// BeginShelf is called before UpdateOnShelf, so the item knows its shelf before
			// receiving its position.
			item.UpdateOnShelf(position,scale,sortOrder);
		}
		protected override void OnUnshelveItem(ShelfMinigameItem item,Vector2 worldPosition,TouchInfo touchInfo) {
			
		}
		#endregion
		#region Private
		/// <summary>
		/// t is the distance from the shelf origin divided by the shelf width, and Mathf.Lerp
		/// clamps it to 0..1. With _sortingOrder 0 and t = 0.25, Right gives (int)26 and Left gives
		/// (int)76.
		/// </summary>
		private int GetSortingOrder(Vector3 linePosition) {
			float t = Vector2.Distance(transform.position,linePosition) / Vector2.Distance(Vector2.zero,_end);
			return (int)Mathf.Lerp(SortingOrderMin,SortingOrderMax,t);
		}
		/// <summary>
		/// With a width limit, the segment is shortened by half the item's width at each end. For
		/// example, LineDistance 2 and width 0.5 give itemHalf 0.125, so the segment runs from
		/// 12.5% to 87.5% of the line.
		/// </summary>
		private Vector3 GetClosestPositionOnLine(Vector3 worldPosition,ShelfMinigameItem item,bool limitFromWidth = true) {
			if(item != null & limitFromWidth) {
				float itemHalf = (item.Width / 2) / LineDistance;
				Vector3 startPosition = Vector3.Lerp(StartPosition,EndPosition,itemHalf);
				Vector3 endPosition = Vector3.Lerp(StartPosition,EndPosition,1 - itemHalf);
				return Line.NearestPoint(startPosition,endPosition,worldPosition);
			} else {
				return Line.NearestPoint(StartPosition,EndPosition,worldPosition);
			}
		}
		public MinMax GetItemRange(ShelfMinigameItem item) {
			return GetItemRange(item.ShelfPosition,item.Width);
		}
		/// <summary>
		/// Returns the item's back and front edges as fractions of the line length. For example,
		/// LineDistance 2, center 1 unit along and width 0.4 give edges at 0.8 and 1.2, so
		/// MinMax(0.4, 0.6).
		/// </summary>
		public MinMax GetItemRange(Vector3 position,float width) {
			float from = Vector3.Distance(transform.position,position + Back * (width / 2)) / LineDistance;
			float to = Vector3.Distance(transform.position,position + Forward * (width / 2)) / LineDistance;
			return new MinMax(from,to);
		}
		#endregion
	}
}
