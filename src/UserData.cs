/*
 * Holds one user's game settings: difficulty, steering, plane, per-slot completion flags and three
 * music and sound toggles. The constructor fills them with factory defaults, and LoadFromDisk may
 * then replace them with values read through the LoadSave manager. Update takes integer-coded
 * values, converts them back to enums and sets RequireSaving whenever any value differs.
 * SaveToDrive writes only while that flag is set, then clears it. Any exception during loading
 * falls back to the defaults, so the settings are always filled in.
 */
using System;
using Maximinus;

namespace Missile_Escape___x86
{
	// data about the user
	public class UserData
	{
		// object to hold a users settings
		public Settings settings;
		
		public UserData(LoadSave loadSaveManager)
		{
			// Building Settings already fills it with factory defaults, so the settings are usable
			// before any disk load.
			settings = new Settings(loadSaveManager);
		}
		
		public class Settings
		{
			// the values we expect here
			public enum DifficultyValues{ Easy, Medium, Hard }
			public enum SteeringValues{ Radial, LeftRight }
			
			// the actual values
			DifficultyValues difficulty;
			SteeringValues steering;
			int plane;
			bool[] completion;
			bool enableMusic, enableSoundWarning, enableSoundPlane;
			
			// the data to save about this class; is kept serialized to the disk
			[Serializable]
			public struct SaveData
			{
				public DifficultyValues difficulty;
				public SteeringValues steering;
				public bool[] completion;
				public int plane;
				public bool enableMusic, enableSoundWarning, enableSoundPlane;
			}
			
			/// <summary>
			/// Enums are exposed as ints to match the int parameters Update takes, so a caller can
			/// read a value and pass it straight back.
			/// </summary>
			public int Difficulty
			{ get{ return (int)difficulty; } }
			public int Steering
			{ get{ return (int)steering; } }
			public int Plane
			{ get{ return plane; } }
			public bool[] CompletionData
			{ get{ return (bool[])completion.Clone(); } }
			public bool EnableMusic
			{ get{ return enableMusic; } }
			public bool EnableSoundWarning
			{ get{ return enableSoundWarning; } }
			public bool EnableSoundPlane
			{ get{ return enableSoundPlane; } }
			
			// class to manage dataflows into and out of this class
			public bool RequireSaving;
			bool isLoaded;
			LoadSave loadSaveManager;
			
			public bool IsLoaded
			{ get{ return isLoaded; } }
			
			// save the settings
			public void SaveToDrive()
			{
				// Update sets this flag only when a value actually changes, so calling Update with
				// the same values causes no write.
				if (!RequireSaving)
					return;
				
				Settings.SaveData saveData = new Settings.SaveData();
				saveData.difficulty = this.difficulty;
				saveData.steering = this.steering;
				// Arrays are reference types, so the struct holds the same completion array the
				// settings use.
				saveData.completion = this.completion;
				saveData.plane = this.plane;
				saveData.enableMusic = this.enableMusic;
				saveData.enableSoundWarning = this.enableSoundWarning;
				saveData.enableSoundPlane = this.enableSoundPlane;
				
				// The flag is cleared only after this call returns, so if saving throws, the
				// change stays pending.
				loadSaveManager.SaveSettings<Settings.SaveData>(saveData);
				RequireSaving = false;
			}
			
			// perform this task when no file is found
			public void LoadFactorySettings()
			{
				// Trial users get Easy instead of this Medium default.
				difficulty = DifficultyValues.Medium;
				
				// all trial users are posted on easy
				if (Maximinus.Trial.IsTrial)
					difficulty = DifficultyValues.Easy;
				
				steering = SteeringValues.Radial;
				plane = 0;
				enableMusic = true;
				enableSoundPlane = true;
				enableSoundWarning = true;
				
				// no completion data
				for (int i = 0; i < Completion.valueLength; i++)
					completion[i] = false;
				
				// Also runs from the constructor, so IsLoaded is already true before LoadFromDisk
				// is called.
				isLoaded = true;
			}
			
			// load the settings
			public void LoadFromDisk()
			{				
				// try to load the file from drive
				try
				{
					Settings.SaveData saveData = loadSaveManager.LoadSettings<Settings.SaveData>();
					this.difficulty = saveData.difficulty;
					this.steering = saveData.steering;
					// This replaces the array the constructor allocated, so its length is whatever
					// was stored.
					this.completion = saveData.completion;
					this.plane = saveData.plane;
					this.enableMusic = saveData.enableMusic;
					this.enableSoundWarning = saveData.enableSoundWarning;
					this.enableSoundPlane = saveData.enableSoundPlane;
				}
				catch (System.IO.FileNotFoundException)
				{ LoadFactorySettings(); }
				catch (LoadSave.DeviceNotAvailableException)
				{ LoadFactorySettings(); }
				catch (System.Xml.XmlException)
				{ LoadFactorySettings(); }
				catch (Exception exception)
				{ System.Console.WriteLine(exception.ToString()); LoadFactorySettings(); }
				
				isLoaded = true;
			}
			
			public Settings(LoadSave loadSaveManager)
			{
				// Must be allocated before LoadFactorySettings, which writes into each slot.
				completion = new bool[Completion.valueLength];
				
				LoadFactorySettings();
				// This is assigned after the defaults load, which is fine because
				// LoadFactorySettings doesn't use the manager.
				this.loadSaveManager = loadSaveManager;
				RequireSaving = false;
			}
			
			public void Update(int difficulty, int steering, int plane, bool[] completion, bool enableMusic, bool enableSoundWarning, bool enableSoundPlane)
			{
				// now we need to map the integer-based names to their proper counterparts
				if (this.enableMusic != enableMusic)
					RequireSaving = true;
				this.enableMusic = enableMusic;
				
				if (this.enableSoundWarning != enableSoundWarning)
					RequireSaving = true;
				this.enableSoundWarning= enableSoundWarning;
				
				if (this.enableSoundPlane != enableSoundPlane)
					RequireSaving = true;
				this.enableSoundPlane = enableSoundPlane;
				
				// Compared by content; CompletionData hands out a copy, so an edited copy counts as
				// changed.
				if (!System.Linq.Enumerable.SequenceEqual(this.completion, completion))
					RequireSaving = true;
				// The caller's array is kept by reference, not copied.
				this.completion = completion;
				
				if (this.plane != plane)
					RequireSaving = true;
				this.plane = plane;
				
				DifficultyValues newDifficulty;
				// The enums use default numbering, so Easy is 0, Medium 1 and Hard 2. For example,
				// 2 maps to Hard and 3 throws. The sound, completion and plane values above are
				// already stored before such a throw.
				if (difficulty == (int)UserData.Settings.DifficultyValues.Easy) {
					newDifficulty = UserData.Settings.DifficultyValues.Easy;
				} else if (difficulty == (int)UserData.Settings.DifficultyValues.Medium) {
					newDifficulty = UserData.Settings.DifficultyValues.Medium;
				} else if (difficulty == (int)UserData.Settings.DifficultyValues.Hard) {
					newDifficulty = UserData.Settings.DifficultyValues.Hard;
				} else {
					throw new Exception("difficulty unsupported : " + difficulty);
				}
				
				if (this.difficulty != newDifficulty)
					RequireSaving = true;
				this.difficulty = newDifficulty;
				
				SteeringValues newSteering;
				// Radial is 0 and LeftRight is 1. Any other value throws after difficulty has
				// already been updated.
				if (steering == (int)Settings.SteeringValues.Radial) {
					newSteering = UserData.Settings.SteeringValues.Radial;
				} else if (steering == (int)Settings.SteeringValues.LeftRight) {
					newSteering = UserData.Settings.SteeringValues.LeftRight;
				} else {
					throw new Exception("steering unsupported : " + steering);
				}
				
				if (this.steering != newSteering)
					RequireSaving = true;
				this.steering = newSteering;
			}
		}
	}
}
