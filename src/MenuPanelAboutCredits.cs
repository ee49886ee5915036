/*
 * Scrollable credits panel with no selectable items; it sizes its scroll content after a layout
 * rebuild and scrolls from the controller stick or the mouse wheel.
 */
using System;
using RektTransform;
using UnityEngine;
using UnityEngine.UI;

public class MenuPanelAboutCredits : AbstractMenuPanel
{
	private const float CONTROLLER_SCROLL_SPEED = 0.05f;
	private const float MOUSE_WHEEL_SCROLL_SPEED = 0.15f;

	private const float BOTTOM_SPACE = 200f;

	[Header("UI Elements")]
	[SerializeField] private RectTransform _contentPanel;
	[SerializeField] private RectTransform _creditsPanel;
	[SerializeField] private CreditsPrefab _credits;

	[SerializeField] private ScrollRect _scrollRect;
	[SerializeField] private RectTransform _scrollViewContentRect;

	private bool _lastControllerInputDown;


	protected override void OnShow()
	{
		base.OnShow();

		// Content height is refreshed on every show; the scroll area is sized two frames later,
		// after the credits layout rebuild, plus 200 units of space at the bottom.
		_contentPanel.SetHeight(_creditsPanel.GetHeight());

		FrameDelayedCallback(1, () => 
		{
			_credits.ForceRebuildLayout();

			FrameDelayedCallback(1, () => 
			{
				_scrollViewContentRect.SetHeight(_credits.rectTransform.GetHeight() + BOTTOM_SPACE);
			});
		});
	}

	protected override void SetItemHoverState(int index, bool isHovered)
	{
	}

	protected override void LateUpdate()
	{
		base.LateUpdate();

		// GetItemsCount is 0 here, so the base LateUpdate returns before its back check; this is
		// the only back handling for the panel.
		if (!ControllerInputEnabled)
			return;

		if (ControllerUtils.ButtonBack)
		{
			OnBackButtonClicked();
			return;
		}

		// The stick takes priority; the wheel is read only while the stick is inside its 0.1 dead
		// zone.
		if (Math.Abs(ControllerUtils.LeftAxis.y) > 0.1f)
		{
			UpdatePosition(ControllerUtils.LeftAxis.y, CONTROLLER_SCROLL_SPEED);
		}
		else if (Math.Abs(Input.mouseScrollDelta.y) > 0.001f)
		{
			UpdatePosition(Input.mouseScrollDelta.y, MOUSE_WHEEL_SCROLL_SPEED);
		}
	}


	private void UpdatePosition(float positionChange, float speed)
	{
		_lastControllerInputDown = positionChange < 0f;
		// With stick input 1, LocalDeltaTime 0.02 and speed 0.05, the position rises by 0.001 per
		// frame; only the upper end is clamped.
		float newPosition = _scrollRect.verticalNormalizedPosition + positionChange * LocalDeltaTime * speed;
		_scrollRect.verticalNormalizedPosition = Mathf.Min(newPosition, 1f);
		_scrollRect.velocity = (Vector2.up * LocalDeltaTime) * (_lastControllerInputDown ? 30000 : -30000);
	}
}
