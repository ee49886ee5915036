/*
 * Adds nothing to UISimpleButton; it gives the conversation minigame a distinct button type.
 */
using UnityEngine;



namespace Levels.Minigames.Conversation
{
	public class ConversationMinigameButton : UISimpleButton
	{
	}
}
