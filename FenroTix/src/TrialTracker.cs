using System;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security.Cryptography;
using Microsoft.Win32;

namespace FenroTix
{
	/// <summary>
	/// Trial settings saved to the registry.
	/// </summary>
	[Serializable]
	class TrialSettings
	{
		/// <summary>
		/// Set from DateTime.Today, so this is a local date with no time part.
		/// </summary>
		public DateTime StartDate;
		public int RevisionNumber;

		/// <summary>
		/// Only allows the trial settings type to be read back.
		/// </summary>
		private sealed class TrialSettingsBinder : SerializationBinder
		{
			/// <summary>
			/// Any type name other than TrialSettings in the stored data throws. The assembly name
			/// is ignored.
			/// </summary>
			public override Type BindToType(string assemblyName, string typeName)
			{
				if (typeName == typeof(TrialSettings).FullName)
					return typeof(TrialSettings);
				throw new SerializationException("Unexpected type in trial settings.");
			}
		}

		internal string Serialize()
		{
			MemoryStream m = new MemoryStream();
			BinaryFormatter b = new BinaryFormatter();
			b.Serialize(m, this);
			m.Position = 0;
			byte[] data = m.ToArray();
			string serData = Convert.ToBase64String(data);
			return serData;
		}

		/// <summary>
		/// Bad base64 throws FormatException and foreign types throw SerializationException;
		/// LoadSettings catches both.
		/// </summary>
		internal static TrialSettings Deserialize(string serData)
		{
			byte[] data = Convert.FromBase64String(serData);
			MemoryStream m = new MemoryStream(data);
			BinaryFormatter b = new BinaryFormatter();
			b.Binder = new TrialSettingsBinder();
			TrialSettings s = (TrialSettings)b.Deserialize(m);
			return s;
		}
	}

	/// <summary>
	/// Loads and saves the trial start date in the registry.
	/// </summary>
	public class TrialTracker
	{
		private const string c_trialDataKey = "tkx";
		private string regSoftwareKey;
		private int revisionNumber;
		private TrialSettings trialSettings;

		/// <summary>
		/// Constructs a TrialTracker object.
		/// </summary>
		/// <param name="regSoftwareKey">Unique identifier of the software (used for storing settings in the registry).</param>
		/// <param name="revisionNumber">Revision number or license ID of the application. A t
		/// rial period expiration marker for an older revision will not apply to this revision.
		/// </param>
		public TrialTracker(string regSoftwareKey, int revisionNumber)
		{
			this.regSoftwareKey = regSoftwareKey;
			this.revisionNumber = revisionNumber;

			LoadSettings();
		}

		private void LoadSettings()
		{
			bool save = false;

			try
			{
				// CreateSubKey is used even for reading so that the key exists for the save below.
				using (RegistryKey key = Registry.CurrentUser.CreateSubKey(@"Software\" + regSoftwareKey))
				{
					string serData = key.GetValue(c_trialDataKey) as string;
					if (serData != null)
					{
						this.trialSettings = TrialSettings.Deserialize(serData);
						// A different revision restarts the trial from today, so each new revision
						// gets a fresh period.
						if (this.trialSettings.RevisionNumber != this.revisionNumber)
						{
							// Update the trial settings to the current revision and save them
							this.trialSettings.StartDate = DateTime.Today;
							this.trialSettings.RevisionNumber = this.revisionNumber;
							save = true;
						}
					}
					else
					{
						this.trialSettings = new TrialSettings();
						this.trialSettings.StartDate = DateTime.Today;
						this.trialSettings.RevisionNumber = this.revisionNumber;
						save = true;
					}

					key.Close();
				}
			}
			catch
			{
				// On any read or parse failure the trial starts today but is not saved. The stored
				// value stays, and every later load restarts the trial again.
				this.trialSettings = new TrialSettings();
				this.trialSettings.StartDate = DateTime.Today;
				this.trialSettings.RevisionNumber = this.revisionNumber;
			}

			try
			{
				// Saves only new or revision-reset settings. Write failures are ignored, and
				// StartTime still returns the in-memory value.
				if (save)
				{
					using (RegistryKey key = Registry.CurrentUser.CreateSubKey(@"Software\" + regSoftwareKey))
					{
						string serData = this.trialSettings.Serialize();
						key.SetValue(c_trialDataKey, serData);
					}
				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// Time at which the trial period was started.
		/// </summary>
		public DateTime StartTime
		{
			get
			{
				// A midnight date, not the moment of first run.
				return this.trialSettings.StartDate;
			}
		}
	}
}
