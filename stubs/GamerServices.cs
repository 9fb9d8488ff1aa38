// Stand-in for the Xbox LIVE services (Microsoft.Xna.Framework.GamerServices), which this
// machine does not have. The game is the trial, unpaid, always: only a test's own call may set
// Guide.IsTrialMode. Nobody is signed in, so nobody can purchase, and the marketplace opens
// nothing.
using Microsoft.Xna.Framework;

namespace Microsoft.Xna.Framework.GamerServices
{
	/// <summary>
	/// The component that pumps the services; there is nothing to pump.
	/// </summary>
	public class GamerServicesComponent : GameComponent
	{
		public GamerServicesComponent(Game game)
			: base(game)
		{
		}
	}

	public static class Guide
	{
		public static bool IsTrialMode { get; internal set; } = true;

		/// <summary>
		/// The system overlay never shows.
		/// </summary>
		public static bool IsVisible
		{
			get { return false; }
		}

		public static void ShowMarketplace(PlayerIndex player)
		{
		}
	}

	public class SignedInGamer
	{
	}

	public static class Gamer
	{
		public static SignedInGamerCollection SignedInGamers { get; } = new SignedInGamerCollection();
	}

	public class SignedInGamerCollection
	{
		/// <summary>
		/// Nobody signs in here.
		/// </summary>
		public SignedInGamer this[PlayerIndex index]
		{
			get { return null; }
		}
	}
}
