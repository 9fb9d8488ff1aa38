using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;

namespace Maximinus
{
	/// <summary>
	/// Keeps the player's settings in one XML file, in a folder named after the game under the
	/// user's application-data folder.
	/// </summary>
	public class LoadSave
	{
		public enum State
		{
			FirstLoading,
			InitializingDevice,
			InitializingDeviceFinished_PrepareLoading,
			ReadingInLaunchTrial
		}

		/// <summary>
		/// No storage has been chosen yet.
		/// </summary>
		public class DeviceNotAvailableException : Exception
		{
		}

		const string settingsFileName = "settings.xml";

		public State state = State.FirstLoading;

		string gameName;
		string folder;

		public LoadSave(string gameName)
		{
			this.gameName = gameName;
		}

		/// <summary>
		/// On a PC every player shares the user's folder.
		/// </summary>
		public void ChooseDevice(PlayerIndex playerIndex)
		{
			state = State.InitializingDevice;
			folder = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData, System.Environment.SpecialFolderOption.Create), gameName);
			Directory.CreateDirectory(folder);
			state = State.InitializingDeviceFinished_PrepareLoading;
		}

		string SettingsPath
		{
			get
			{
				if (folder == null)
				{
					throw new DeviceNotAvailableException();
				}
				return Path.Combine(folder, settingsFileName);
			}
		}

		public void SaveSettings<T>(T settings)
		{
			using (FileStream file = File.Create(SettingsPath))
			{
				new XmlSerializer(typeof(T)).Serialize(file, settings);
			}
		}

		/// <summary>
		/// Throws FileNotFoundException when nothing was saved yet, and XmlException when the file
		/// is damaged.
		/// </summary>
		public T LoadSettings<T>()
		{
			using (FileStream file = File.OpenRead(SettingsPath))
			{
				try
				{
					return (T)new XmlSerializer(typeof(T)).Deserialize(file);
				}
				catch (InvalidOperationException exception) when (exception.InnerException is XmlException)
				{
					throw exception.InnerException;
				}
			}
		}
	}
}
