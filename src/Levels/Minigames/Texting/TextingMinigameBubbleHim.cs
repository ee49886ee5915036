/*
 * Chat bubble that uses the base bubble behaviour without changes.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Levels.Minigames.Texting {
	[RequireComponent(typeof(CanvasGroup))]
	public class TextingMinigameBubbleHim : TextingMinigameAbstractBubble {

	}
}
