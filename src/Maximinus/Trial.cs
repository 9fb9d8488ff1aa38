using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;

namespace Maximinus
{
	/// <summary>
	/// Whether the game is the trial, and whether a player may buy the full version.
	/// </summary>
	public static class Trial
	{
		public static bool IsTrial
		{
			get { return Guide.IsTrialMode; }
		}

		/// <summary>
		/// Only a signed-in player can buy.
		/// </summary>
		public static bool UserCanPurchase(PlayerIndex playerIndex)
		{
			return Gamer.SignedInGamers[playerIndex] != null;
		}

		public static bool IsTrialAndCanPurchase(PlayerIndex playerIndex)
		{
			return IsTrial && UserCanPurchase(playerIndex);
		}
	}
}
