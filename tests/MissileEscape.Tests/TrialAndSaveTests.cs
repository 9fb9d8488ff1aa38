/*
 * Drives the whole game through key presses and saved files to check the trial time limit and the
 * saving of settings and finished levels. ToMainMenu brings the game to the menu, and RunUntil
 * runs frames until its condition holds. Player.StartWith starts the game again with given bytes
 * as its settings file, so a test can change settings through the menus, read the written file
 * back and restart from it.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using Maximinus.Menus;
using Microsoft.Xna.Framework.Input;
using Missile_Escape___x86;
using Xunit;
using static MissileEscape.Tests.Driver;

namespace MissileEscape.Tests
{
	public class TrialAndSaveTests
	{
		[Fact]
		public void TrialEndsOnTheQuitTrialScreenAfterFourMinutes()
		{
			ToMainMenu();
			// Just short of four minutes the game must still be in the menu, and the QuitTrial
			// screen must follow soon after.
			RunUntil(() => Now.TotalGameTime.TotalMinutes > 3.99, 240, 0.1);
			Assert.Equal(GameState.State.InMenu, State.Current);
			RunUntil(() => State.Current == GameState.State.QuitTrial, 1, 0.1);
		}

		[Fact]
		public void FullVersionHasNoTimeLimit()
		{
			ToMainMenu(trial: false);
			// Half a minute past the trial's limit, the full version is still in the menu.
			RunUntil(() => Now.TotalGameTime.TotalMinutes > 4.5, 300, 0.1);
			Assert.Equal(GameState.State.InMenu, State.Current);
		}

		[Fact]
		public void SettingsAndFinishedLevelsAreSavedAndLoadedAtTheNextStart()
		{
			ToMainMenu();
			Press(Keys.Enter, Keys.Enter);
			Player.ClearTheLevel();
			WaitForBackground();
			Assert.True(Player.Saved().completion[0]);
			Press(Keys.P, Keys.Down, Keys.Enter);
			// Settings: Hard, Left/Right, Music Off.
			Press(Keys.Down, Keys.Down, Keys.Down, Keys.Down, Keys.Enter);
			Press(Keys.Right, Keys.Right, Keys.Down, Keys.Right, Keys.Down, Keys.Right, Keys.Escape);
			WaitForBackground();
			Player.StartWith(File.ReadAllBytes(Player.SettingsFile));
			Assert.Equal(2, State.difficulty);
			Assert.Equal(Input.SteeringScheme.LeftRight, State.steeringScheme);
			Assert.False(GameState.Sounds.Music);
			Assert.True(Completion.Value((int)GameMode.ID.Campaign, (int)UserData.Settings.DifficultyValues.Easy, 1));
			Press(Keys.Down, Keys.Down, Keys.Down, Keys.Down, Keys.Enter);
			// After the restart the settings entries read 2, 1, 0, 1, 1: Hard, the changed
			// steering and music off, with the other two entries left unchanged.
			Assert.Equal(new[] { 2, 1, 0, 1, 1 }, ((MenuScreen)Field(Menus, "settings")).entries.Select(e => e.choiceValue));
		}

		[Fact]
		public void DamagedSettingsFileGivesTheFactorySettings()
		{
			ToMainMenu();
			Press(Keys.Down, Keys.Down, Keys.Down, Keys.Down, Keys.Enter, Keys.Right, Keys.Right, Keys.Escape);
			WaitForBackground();
			byte[] saved = File.ReadAllBytes(Player.SettingsFile);
			// A file cut to half its bytes is read as damaged, and the game must still reach the
			// menu, with Easy difficulty and the first settings entry at 0.
			Player.StartWith(saved.Take(saved.Length / 2).ToArray());
			Assert.Equal(GameState.State.InMenu, State.Current);
			Assert.Equal((int)UserData.Settings.DifficultyValues.Easy, State.difficulty);
			Press(Keys.Down, Keys.Down, Keys.Down, Keys.Down, Keys.Enter);
			Assert.Equal(0, ((MenuScreen)Field(Menus, "settings")).entries[0].choiceValue);
		}
	}
}
