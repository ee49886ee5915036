using UnityEngine;

using Core;


namespace Levels.Minigames.Conversation
{
	public class ConversationMinigameButton : UISimpleButton
	{
	}
}
