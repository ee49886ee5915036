// Stand-in for the Unity engine (UnityEngine.EventSystems): raycasters register while enabled; the physics ones cast the camera's ray through Physics and Physics2D.
using System;
using System.Collections.Generic;
using UnityEngine.Rendering;

namespace UnityEngine.EventSystems
{
	public abstract class BaseRaycaster : UIBehaviour
	{
		internal static readonly List<BaseRaycaster> All = new List<BaseRaycaster>();
		public abstract Camera eventCamera { get; }
		public virtual int sortOrderPriority => int.MinValue;
		public virtual int renderOrderPriority => int.MinValue;
		public BaseRaycaster rootRaycaster { get { BaseRaycaster[] p = GetComponentsInParent<BaseRaycaster>(); return p.Length > 0 ? p[p.Length - 1] : this; } }
		public abstract void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList);
		protected override void OnEnable() { base.OnEnable(); if (!All.Contains(this)) All.Add(this); }
		protected override void OnDisable() { All.Remove(this); base.OnDisable(); }
	}

	[RequireComponent(typeof(Camera))]
	public class PhysicsRaycaster : BaseRaycaster
	{
		[NonSerialized] private Camera _camera;
		[field: SerializeField] public LayerMask eventMask { get; set; } = -1;
		public override Camera eventCamera { get { if (_camera == null) _camera = GetComponent<Camera>(); return _camera != null ? _camera : Camera.main; } }
		public int finalEventMask => eventCamera != null ? eventCamera.cullingMask & eventMask : -1;

		protected bool ComputeRayAndDistance(PointerEventData eventData, ref Ray ray, ref float distanceToClipPlane)
		{
			Camera cam = eventCamera;
			if (cam == null || !cam.pixelRect.Contains(eventData.position)) return false;
			ray = cam.ScreenPointToRay(eventData.position);
			float z = ray.direction.z;
			distanceToClipPlane = Mathf.Approximately(0, z) ? Mathf.Infinity : Mathf.Abs((cam.farClipPlane - cam.nearClipPlane) / z);
			return true;
		}

		public override void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
		{
			Ray ray = new Ray();
			float distance = 0;
			if (!ComputeRayAndDistance(eventData, ref ray, ref distance)) return;
			// This stub always uses RaycastAll. Unity's PhysicsRaycaster does so only while
			// maxRayIntersections is 0, its default; otherwise it caps the number of hits.
			RaycastHit[] hits = Physics.RaycastAll(ray, distance, finalEventMask);
			Array.Sort(hits, (a, b) => a.distance.CompareTo(b.distance));
			foreach (RaycastHit h in hits)
				resultAppendList.Add(new RaycastResult { gameObject = h.collider.gameObject, module = this, distance = h.distance, worldPosition = h.point, worldNormal = h.normal, screenPosition = eventData.position, index = resultAppendList.Count });
		}
	}

	// Hits sort by the sprite's renderer (or its sorting group) as Unity's do.
	[RequireComponent(typeof(Camera))]
	public class Physics2DRaycaster : PhysicsRaycaster
	{
		public override void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
		{
			Ray ray = new Ray();
			float distance = 0;
			if (!ComputeRayAndDistance(eventData, ref ray, ref distance)) return;
			foreach (RaycastHit2D h in Physics2D.GetRayIntersectionAll(ray, distance, finalEventMask))
			{
				GameObject go = h.collider.gameObject;
				Renderer r = go.GetComponent<Renderer>();
				SortingGroup g = go.GetComponentInParent<SortingGroup>();
				resultAppendList.Add(new RaycastResult
				{
					gameObject = go, module = this, distance = h.distance, worldPosition = h.point, worldNormal = h.normal, screenPosition = eventData.position, index = resultAppendList.Count,
					sortingLayer = g != null ? g.sortingLayerID : r != null ? r.sortingLayerID : 0, sortingOrder = g != null ? g.sortingOrder : r != null ? r.sortingOrder : 0
				});
			}
		}
	}
}
