/*
 * Checks start-up: the game waits in Init until Enter finds the controller, then loads the
 * settings and opens the main menu once the background is ready.
 */
using Microsoft.Xna.Framework.Input;
using Missile_Escape___x86;
using Xunit;
using static MissileEscape.Tests.Driver;

namespace MissileEscape.Tests
{
	public class StartTests
	{
		[Fact]
		public void EnterFindsTheControllerLoadsTheSettingsAndShowsTheMainMenu()
		{
			Fresh();
			Run(3);
			Assert.Equal(GameState.State.Init, State.Current);
			Assert.False(Callbacks.PadIndexFound);
			Press(Keys.Enter);
			Assert.True(Callbacks.PadIndexFound);
			Run(2);
			WaitForBackground();
			Run(2);
			Assert.Equal(GameState.State.InMenu, State.Current);
			Assert.True(Settings.IsLoaded);
			Assert.True(Menus.IsActive_MainMenu);
		}
	}
}
