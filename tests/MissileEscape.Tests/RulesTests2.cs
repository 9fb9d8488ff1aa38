/*
 * Checks the completion record and the user settings without running the game. Completion keeps
 * one flag per mode, difficulty and level, loaded from and saved as a bool array of
 * Completion.valueLength. FinishLevel sets a flag and reports any plane it newly unlocks,
 * Percentage sums up one mode and difficulty, and IsPlaneUnlocked reads the unlock rules back.
 * Completion is static, so the constructor and Dispose both load an all-false array, keeping tests
 * from seeing each other's finished levels.
 */
using System;
using System.Linq;
using Maximinus;
using Missile_Escape___x86;
using Xunit;

namespace MissileEscape.Tests
{
	public class CompletionRulesTests : IDisposable
	{
		/// <summary>
		/// Indices as Completion takes them: mode 0 or 1, difficulty 0 to 2.
		/// </summary>
		const int Missions = 0, Survival = 1, Easy = 0, Medium = 1, Hard = 2;

		public CompletionRulesTests()
		{
			Completion.Load(new bool[Completion.valueLength]);
		}

		public void Dispose()
		{
			Completion.Load(new bool[Completion.valueLength]);
		}

		static int[] Unlocked()
		{
			// Goes through every plane index below the number of textures and keeps the unlocked
			// ones; plane 0 is expected to be unlocked from the start.
			return Enumerable.Range(0, Missile_Escape___x86.Plane.Textures.Length).Where(Completion.IsPlaneUnlocked).ToArray();
		}

		/// <summary>
		/// Each way to unlock a plane, alone: the level before it unlocks nothing, the level
		/// unlocks that plane and reports it once.
		/// </summary>
		[Theory]
		[InlineData(1, Missions, Easy, 5)]
		[InlineData(1, Missions, Medium, 3)]
		[InlineData(2, Survival, Easy, 5)]
		[InlineData(2, Survival, Medium, 3)]
		[InlineData(3, Missions, Easy, 20)]
		[InlineData(3, Missions, Medium, 20)]
		[InlineData(4, Survival, Easy, 12)]
		[InlineData(4, Survival, Medium, 10)]
		[InlineData(4, Survival, Hard, 10)]
		[InlineData(5, Missions, Hard, 20)]
		public void PlaneUnlocksAtItsLevelAndIsReportedOnce(int plane, int mode, int difficulty, int level)
		{
			// Finishing level - 1 first shows that the unlock needs that exact level; for example,
			// plane 1 stays locked after Missions Easy level 4 and opens at level 5.
			Completion.FinishLevel(mode, difficulty, level - 1, out bool reported, out int number);
			Assert.False(reported);
			Assert.Equal(-1, number);
			Assert.Equal(new[] { 0 }, Unlocked());
			Completion.FinishLevel(mode, difficulty, level, out reported, out number);
			Assert.True(reported);
			Assert.Equal(plane, number);
			Assert.Equal(new[] { 0, plane }, Unlocked());
			// Finishing the same level again must not report the plane a second time.
			Completion.FinishLevel(mode, difficulty, level, out reported, out number);
			Assert.False(reported);
		}

		[Fact]
		public void PercentageCountsTheFinishedLevelsOfOneModeAndDifficulty()
		{
			// Missions Hard gets all 20 levels and Survival Medium gets levels 1 to 7; 7 of 20 is
			// 35%, and a mode and difficulty with no finished levels shows two digits, 00%.
			for (int level = 1; level <= 20; level++)
			{
				Completion.FinishLevel(Missions, Hard, level, out _, out _);
				if (level <= 7)
				{
					Completion.FinishLevel(Survival, Medium, level, out _, out _);
				}
			}
			Assert.Equal("00%", Completion.Percentage(Missions, Easy));
			Assert.Equal("35%", Completion.Percentage(Survival, Medium));
			Assert.Equal("100%", Completion.Percentage(Missions, Hard));
		}

		[Fact]
		public void SaveDataKeepsTheFileLayoutAndLoadsBack()
		{
			Completion.FinishLevel(Survival, Medium, 3, out _, out _);
			Completion.FinishLevel(Missions, Hard, 20, out _, out _);
			bool[] data = Completion.SaveData;
			// Saved files hold mode, then difficulty, then level: mode * 60 + difficulty * 20 + level - 1.
			Assert.Equal(new[] { 59, 82 }, Enumerable.Range(0, data.Length).Where(i => data[i]));
			Completion.Load(new bool[Completion.valueLength]);
			Assert.False(Completion.Value(Survival, Medium, 3));
			Completion.Load(data);
			Assert.True(Completion.Value(Survival, Medium, 3));
			Assert.True(Completion.Value(Missions, Hard, 20));
			// Saving again after a load must give back the same array.
			Assert.Equal(data, Completion.SaveData);
		}
	}

	public class SettingsRulesTests
	{
		[Fact]
		public void SettingsNeedSavingOnlyWhenAValueChanges()
		{
			// Change -1 passes every value back unchanged and must not need saving; changes 0 to 6
			// each alter exactly one value.
			for (int change = -1; change < 7; change++)
			{
				UserData.Settings settings = new UserData.Settings(new LoadSave(Missile_Escape___x86.MissileEscape.GameName));
				int difficulty = settings.Difficulty, steering = settings.Steering, plane = settings.Plane;
				bool[] completion = settings.CompletionData;
				bool music = settings.EnableMusic, warning = settings.EnableSoundWarning, planeSound = settings.EnableSoundPlane;
				switch (change)
				{
					// Adding 1 and taking the result modulo 3 keeps the difficulty in range, so
					// this case tests a change and not a refusal.
					case 0: difficulty = (difficulty + 1) % 3; break;
					case 1: steering = 1 - steering; break;
					case 2: plane++; break;
					case 3: completion[0] = true; break;
					case 4: music = !music; break;
					case 5: warning = !warning; break;
					case 6: planeSound = !planeSound; break;
				}
				settings.Update(difficulty, steering, plane, completion, music, warning, planeSound);
				Assert.True(settings.RequireSaving == change >= 0, "change " + change);
			}
		}

		[Fact]
		public void UnsupportedDifficultyOrSteeringIsRefused()
		{
			UserData.Settings settings = new UserData.Settings(new LoadSave(Missile_Escape___x86.MissileEscape.GameName));
			bool[] completion = settings.CompletionData;
			// Difficulty 3 and steering 2 are one step past the ranges used above, 0 to 2 and 0 to
			// 1.
			Assert.Throws<Exception>(() => settings.Update(3, 0, 0, completion, true, true, true));
			Assert.Throws<Exception>(() => settings.Update(0, 2, 0, completion, true, true, true));
		}
	}
}
