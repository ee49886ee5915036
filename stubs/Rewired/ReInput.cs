// Stand-in for Rewired (namespace Rewired): ReInput is ready with one player and no controller attached.
using System.Collections.Generic;

namespace Rewired
{
	public static class ReInput
	{
		public static bool isReady => true;
		public static PlayerHelper players { get; } = new PlayerHelper();

		public sealed class PlayerHelper
		{
			readonly List<Player> _players = new List<Player> { new Player() };

			public int playerCount => _players.Count;

			public Player GetPlayer(int playerId) => playerId >= 0 && playerId < _players.Count ? _players[playerId] : null;
		}
	}
}
