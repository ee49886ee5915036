/*
 * Empty touch-pad minigame that requires a CanvasGroup; all its behaviour is inherited.
 */
using UnityEngine;
using UnityEngine.UI;
using FMODUnity;

namespace Levels.Minigames.Sexytime
{
	[RequireComponent(typeof(CanvasGroup))]
	public class SexytimeMinigame : AbstractTouchPadMinigame
	{
	}
}
