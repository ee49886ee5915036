/*
 * Holds the default portrait orientation and the link colour.
 */
using UnityEngine;

public static class GameConstants {
	public const ScreenOrientation DEFAULT_ORIENTATION = ScreenOrientation.Portrait;
	public static readonly Color LINK_COLOR = new Color32(242, 125, 82, 255);
}
