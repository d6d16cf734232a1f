/*
 * Saves mixer settings to a text file and restores them, one comma-separated line per device. The
 * constructor picks an IMixerState implementation by OS major version (6 or higher gets
 * MixerState7, lower gets MixerStateXP). LoadMixerState splits each line into fields for that
 * implementation, and SaveMixerState writes back whatever GetMixerState returns.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;


namespace TurboVUi
{
	public class MixerState
	{
		private IMixerState mixerState = null;
		private string filename = "";

		#region Constructor and Destructor

		public MixerState(string filename)
		{
			this.filename = filename;

			//If OS Vista or greater
			if (!(Environment.OSVersion.Version.Major < 6))
			{
				mixerState = new MixerState7();
			}
			else
			{
				//XP
				mixerState = new MixerStateXP();
			}
		}

		#endregion

		#region API

		public void LoadMixerState()
		{
			//Read in mixer config file.
			if (!File.Exists(filename))
			{
				throw new Exception("Mixer config file does not exist: " + filename);
			}
			string[] lines = File.ReadAllLines(filename);
			foreach (var line in lines)
			{
				var deviceLine = line.Split(',');
				try
				{
					// A line that fails is logged and skipped, so the lines after it are still
					// applied.
					mixerState.SetMixerState(deviceLine);
				}
				catch (Exception ex)
				{
                    FileLogLib.FileLog.Error("LoadMixerState(): " + line + "\n" + ex.ToString());
				}
			}
		}

		public void SaveMixerState()
		{
			var devices = mixerState.GetMixerState();

			List<string> strArray = new List<string>();
			foreach (var device in devices)
			{
				List<string> args = new List<string>();

				foreach (var obj in device)
					args.Add(obj.ToString());

				string line = string.Join(",", args.ToArray());
				strArray.Add(line);
			}

			// Replaces the whole file, one line per device.
			File.WriteAllLines(filename, strArray.ToArray());
		}

		#endregion
	}
}
