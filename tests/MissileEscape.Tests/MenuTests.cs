/*
 * Drives the menus with key presses from the main menu and checks what each screen changes. It
 * covers settings and the plane hangar saved on leaving, the trial's locks on planes and oceans,
 * the completion chart drawn on screen, the credits video, pause and exit. Player groups the
 * shared steps and reads back private menu values and the saved settings file. Each test starts
 * from ToMainMenu, which deletes the config folder, so nothing saved by one test reaches the next.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using MenuScreen = Maximinus.Menus.MenuScreen;
using TextEntry = Maximinus.Menus.MenuEntryValue<string>;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Missile_Escape___x86;
using Xunit;
using static MissileEscape.Tests.Driver;
using Id = Missile_Escape___x86.GameMenus.ScreenID;
using Ocean = Missile_Escape___x86.MissileEscape.BackgroundChoose;

namespace MissileEscape.Tests
{
	public class MenuTests
	{
		[Fact]
		public void SettingsChangeWithTheArrowsAndAreSavedOnLeaving()
		{
			ToMainMenu();
			// Four Downs reach the fifth entry, Settings.
			Press(Keys.Down, Keys.Down, Keys.Down, Keys.Down, Keys.Enter);
			Assert.Equal(Id.Settings, Screen);
			// Difficulty Easy -> Medium, Steering -> Left/Right, Music and Warning Sound -> Off.
			Press(Keys.Right, Keys.Down, Keys.Right, Keys.Down, Keys.Right, Keys.Down, Keys.Left);
			Assert.Equal(1, State.difficulty);
			Assert.Equal(Input.SteeringScheme.LeftRight, State.steeringScheme);
			Assert.False(GameState.Sounds.Music);
			Assert.False(GameState.Sounds.SoundWarning);
			Assert.True(GameState.Sounds.SoundPlane);
			WaitForBackground();
			// Nothing is written while the screen is open; the file appears only after Escape,
			// once the background save has finished.
			Assert.False(File.Exists(Player.SettingsFile));
			Press(Keys.Escape);
			Assert.Equal(Id.Main, Screen);
			WaitForBackground();
			UserData.Settings.SaveData saved = Player.Saved();
			Assert.Equal(UserData.Settings.DifficultyValues.Medium, saved.difficulty);
			Assert.Equal(UserData.Settings.SteeringValues.LeftRight, saved.steering);
			Assert.False(saved.enableMusic);
			Assert.False(saved.enableSoundWarning);
			Assert.True(saved.enableSoundPlane);
		}

		[Fact]
		public void PlaneHangarIsLockedInTheTrial()
		{
			ToMainMenu();
			// Completion unlocks plane 1, yet in the trial Right still leaves the hangar on plane
			// 0.
			Player.UnlockPlaneOne();
			Press(Keys.Down, Keys.Down, Keys.Enter);
			Assert.Equal(Id.PlaneGarage, Screen);
			Press(Keys.Right);
			Assert.Equal(0, Player.Choice("planeGarage"));
			Assert.Equal(0, State.currentTexPlane);
		}

		[Fact]
		public void PlaneHangarPicksAnUnlockedPlaneAndSavesItOnLeaving()
		{
			ToMainMenu(trial: false);
			Player.UnlockPlaneOne();
			Press(Keys.Down, Keys.Down, Keys.Enter);
			// Left from the first plane passes the locked planes 5 to 2.
			Press(Keys.Left);
			// Left from plane 0 wraps to the last plane and skips locked planes, landing on 1.
			Assert.Equal(1, Player.Choice("planeGarage"));
			Assert.Equal(1, State.currentTexPlane);
			Press(Keys.Escape);
			Assert.Equal(Id.Main, Screen);
			WaitForBackground();
			Assert.Equal(1, Player.Saved().plane);
		}

		[Fact]
		public void OceanIsLockedToTheAtlanticInTheTrialAndCancelStartsTheGame()
		{
			ToMainMenu();
			// Coral is set beforehand to show that the trial's screen moves the choice to Clouds
			// and keeps it there whatever the arrows do.
			Ocean.choice = Ocean.ID.Coral;
			Press(Keys.Enter);
			Assert.Equal(Id.ChooseBG, Screen);
			Press(Keys.Right);
			Assert.Equal((int)Ocean.ID.Clouds, Player.Choice("chooseBG"));
			// In the trial, Escape starts the game instead of going back.
			Press(Keys.Escape);
			Assert.Equal(GameState.State.StartLevel, State.Current);
			Assert.Equal(Ocean.ID.Clouds, Ocean.choice);
		}

		[Fact]
		public void OceanChosenStartsTheGameInTheFullVersionAndCancelGoesBack()
		{
			ToMainMenu(trial: false);
			Press(Keys.Enter, Keys.Escape);
			Assert.Equal(Id.Main, Screen);
			Assert.Equal(GameState.State.InMenu, State.Current);
			Press(Keys.Enter);
			Assert.Equal(Id.ChooseBG, Screen);
			Press(Keys.Right, Keys.Right, Keys.Enter);
			Assert.Equal(GameState.State.StartLevel, State.Current);
			Assert.Equal(Ocean.ID.Coral, Ocean.choice);
		}

		[Fact]
		public void CompletionScreenShowsThePercentagesAndChartsTheFinishedLevels()
		{
			ToMainMenu();
			Press(Keys.Down, Keys.Down, Keys.Down, Keys.Enter);
			Assert.Equal(Id.Completion, Screen);
			Run(20);
			// The reference image is taken before any level is cleared.
			Color[] before = Player.Render();
			// Escape, three Ups to the top, then Enter twice starts a Missions game; after it is
			// cleared, P and Down then Enter leave through the pause menu.
			Press(Keys.Escape, Keys.Up, Keys.Up, Keys.Up, Keys.Enter, Keys.Enter);
			Player.ClearTheLevel();
			WaitForBackground();
			Press(Keys.P, Keys.Down, Keys.Enter);
			Press(Keys.Down, Keys.Down, Keys.Down, Keys.Enter);
			Assert.Equal(Id.Completion, Screen);
			Run(20);
			string text = ((TextEntry)Field(Field(Menus, "completion"), "entry")).value;
			Assert.Equal(Completion.ScreenMessage1, text);
			// The third line holds the row just played; its percentage is two digits, so one
			// cleared level shows as 05%.
			Assert.EndsWith("05%", text.Split('\n')[2]);
			// What turned dark: the chart's new mark (leftmost) and the new digit of its row's
			// percentage (rightmost). The mark must stand on that row, within a quarter line.
			Color[] after = Player.Render();
			int width = Driver.Game.GraphicsDevice.PresentationParameters.BackBufferWidth;
			// Keeps pixels that went from light (red above 120) to dark (red below 40) and turns
			// each index into x = i % width, y = i / width.
			Point[] changed = Enumerable.Range(0, after.Length).Where(i => after[i].R < 40 && before[i].R > 120)
				.Select(i => new Point(i % width, i / width)).ToArray();
			Assert.NotEmpty(changed);
			int left = changed.Min(p => p.X), right = changed.Max(p => p.X);
			// The 8-pixel strips at each edge of the changed area stand for the mark and the
			// digit; their mean rows must be within 7 pixels of each other.
			double markY = changed.Where(p => p.X < left + 8).Average(p => p.Y);
			double percentY = changed.Where(p => p.X > right - 8).Average(p => p.Y);
			Assert.InRange(markY - percentY, -7, 7);
		}

		[Fact]
		public void CreditsTurnThreePagesAndPlayTheVideoOnTheSecond()
		{
			ToMainMenu();
			// Five Downs reach Credits; Enter turns the pages, and from the last one goes to the
			// main menu.
			Press(Keys.Down, Keys.Down, Keys.Down, Keys.Down, Keys.Down, Keys.Enter);
			Assert.Equal(Id.Credits1, Screen);
			Press(Keys.Enter);
			Assert.Equal(Id.Credits2, Screen);
			// Y starts and stops the video; Escape stops it but keeps the second page.
			Press(Keys.Y);
			Assert.True(Callbacks.VideoIsPlaying);
			Press(Keys.Y);
			Assert.False(Callbacks.VideoIsPlaying);
			Press(Keys.Y);
			Assert.True(Callbacks.VideoIsPlaying);
			Press(Keys.Escape);
			Assert.False(Callbacks.VideoIsPlaying);
			Assert.Equal(Id.Credits2, Screen);
			Press(Keys.Enter);
			Assert.Equal(Id.Credits3, Screen);
			Press(Keys.Enter);
			Assert.Equal(Id.Main, Screen);
		}

		[Fact]
		public void PauseHoldsTheLevelTimerAndResumesOrGoesToTheMainMenu()
		{
			ToMainMenu();
			Press(Keys.Enter, Keys.Enter);
			// A 4 s limit covers the 3 s countdown.
			RunUntil(() => State.Current == GameState.State.Playing, 4);
			Press(Keys.P);
			Assert.True(Callbacks.IsPaused);
			// The timer reading when paused; five seconds then pass, and on resuming it may have
			// moved only by the frames of the presses.
			double played = State.GameplayTimer.ValueSeconds(Now);
			Run(300);
			Press(Keys.Enter);
			Assert.Equal(GameState.State.Playing, State.Current);
			Assert.InRange(State.GameplayTimer.ValueSeconds(Now) - played, 0, 0.1);
			// P, then the second pause entry, leaves to the main menu and clears the pause.
			Press(Keys.P, Keys.Down, Keys.Enter);
			Assert.False(Callbacks.IsPaused);
			Assert.Equal(GameState.State.InMenu, State.Current);
			Assert.Equal(Id.Main, Screen);
		}

		[Fact]
		public void ExitAsksFirstAndQuitsTheTrialThroughTheQuitTrialScreen()
		{
			ToMainMenu();
			// Back asks before quitting, and Escape cancels the prompt.
			Press(Keys.Back);
			Assert.True(Callbacks.PromptingExit);
			Press(Keys.Escape);
			Assert.Equal(Id.Main, Screen);
			Press(Keys.Back, Keys.Enter);
			Assert.Equal(GameState.State.QuitTrial, State.Current);
			double quitTrialSeen = Now.TotalGameTime.TotalSeconds;
			// Just under 12 s after QuitTrial the transition is full but ReallyQuit is still off.
			RunUntil(() => Now.TotalGameTime.TotalSeconds > quitTrialSeen + 11.9, 12);
			Assert.Equal(1f, State.TransitionQuitTrial);
			Assert.False(State.ReallyQuit);
			// Stops on the frame that sets ReallyQuit: the next one would call Game.Exit.
			RunUntil(() => State.ReallyQuit, 0.2);
		}
	}

	/// <summary>
	/// What several tests do as the player, and what they read back.
	/// </summary>
	static class Player
	{
		public static string SettingsFile
		{
			// Sits under the config folder that Fresh sets as XDG_CONFIG_HOME.
			get { return Path.Combine(ConfigFolder, Missile_Escape___x86.MissileEscape.GameName, "settings.xml"); }
		}

		public static UserData.Settings.SaveData Saved()
		{
			return Driver.LoadSave.LoadSettings<UserData.Settings.SaveData>();
		}

		/// <summary>
		/// The value chosen on a GameMenus screen of one choice entry.
		/// </summary>
		public static int Choice(string screen)
		{
			// The screen's first entry holds the choice; the screen is read from GameMenus by
			// field name.
			return ((MenuScreen)Field(Menus, screen)).entries[0].choiceValue;
		}

		public static void UnlockPlaneOne()
		{
			// Per the comment in the unlock test, clearing Easy mission 5 in Missions unlocks
			// plane 1; UpdateCompletion brings the menus up to date with it.
			Completion.FinishLevel((int)GameMode.ID.Campaign, (int)UserData.Settings.DifficultyValues.Easy, 5, out _, out _);
			Menus.UpdateCompletion();
		}

		/// <summary>
		/// From the level's start, flies it again after each loss until it is cleared.
		/// </summary>
		public static void ClearTheLevel()
		{
			// Each attempt may take up to 20 s; after a loss Enter replays the level, and the loop
			// gives up once the 30th attempt is also lost.
			for (int attempt = 1; ; attempt++)
			{
				RunUntil(() => State.Current == GameState.State.EndLevel, 20);
				if (State.LevelSuccess)
				{
					return;
				}
				Assert.True(attempt < 30, "no level cleared");
				Press(Keys.Enter);
			}
		}

		/// <summary>
		/// Draws one frame with the game's own Draw and reads it back.
		/// </summary>
		public static Color[] Render()
		{
			// Draws into the back buffer with the driver's current time; pixel i lies at x = i %
			// width and y = i / width.
			typeof(Missile_Escape___x86.MissileEscape).GetMethod("Draw", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Driver.Game, new object[] { Now });
			Color[] pixels = new Color[Driver.Game.GraphicsDevice.PresentationParameters.BackBufferWidth * Driver.Game.GraphicsDevice.PresentationParameters.BackBufferHeight];
			Driver.Game.GraphicsDevice.GetBackBufferData(pixels);
			return pixels;
		}

		/// <summary>
		/// LoadContent again as at a new start, the settings file being the one given.
		/// </summary>
		public static void StartWith(byte[] settingsFile)
		{
			// Fresh deletes the config folder, so the file is written after it; EnterToMainMenu
			// then loads it as settings.
			Fresh();
			Directory.CreateDirectory(Path.GetDirectoryName(SettingsFile));
			File.WriteAllBytes(SettingsFile, settingsFile);
			EnterToMainMenu();
		}
	}
}
