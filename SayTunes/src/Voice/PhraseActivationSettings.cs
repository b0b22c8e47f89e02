/*
 * Keeps per-phrase activation thresholds in a table whose phrase keys ignore case, and saves or
 * loads them through PhraseActivationSettingsList, whose array is the stored form. Loading never
 * throws over a missing or unreadable file; it returns an empty manager instead.
 */
using System;
using System.Collections.Generic;
using System.IO;
using SayTunes;
using System.Collections;
using LanreVo;

namespace SayTunes.Voice
{
	/// <summary>
	/// Represents a collection of phrase activation settings.
	/// </summary>
	public class PhraseActivationManager
	{
		private Hashtable phraseToSettingsTable = new CaseInsensitiveHashtable();

		public void Set(PhraseActivationSettings pas)
		{
			// Replaces any entry whose phrase matches ignoring case, so setting "play" after
			// "Play" leaves one entry holding the newer settings.
			phraseToSettingsTable[pas.Phrase] = pas;
		}

		public PhraseActivationSettings Get(string phrase)
		{
			// Returns null when the phrase has no entry.
			return (PhraseActivationSettings) phraseToSettingsTable[phrase];
		}

		public void Delete(PhraseActivationSettings pas)
		{
			lock (phraseToSettingsTable) // Prevent collection changes before Remove
			{
				if (phraseToSettingsTable.ContainsKey(pas.Phrase))
				{
					phraseToSettingsTable.Remove(pas.Phrase);
				}
			}
		}

		public PhraseActivationSettings[] GetAllSettings()
		{
			// A snapshot in hashtable order, not insertion order; later changes to the table don't
			// alter it.
			ICollection values = phraseToSettingsTable.Values;
			PhraseActivationSettings[] results = new PhraseActivationSettings[values.Count];
			values.CopyTo(results, 0);

			return results;
		}

		public void SaveToFile(string filePath)
		{
			PhraseActivationSettingsList list = new PhraseActivationSettingsList();
			list.phrase = this.GetAllSettings();

			XmlSerializationHelper.SerializeToFile(list, filePath, true);
		}

		public static PhraseActivationManager LoadFromFile(string filePath)
		{
			if (!File.Exists(filePath)) { return new PhraseActivationManager(); }

			try
			{
				PhraseActivationSettingsList list = (PhraseActivationSettingsList) XmlSerializationHelper.DeserializeFromFile(typeof(PhraseActivationSettingsList), filePath);
				PhraseActivationManager newInstance = new PhraseActivationManager();

				if (list.phrase != null)
				{
					// Goes through Set, so entries in the file whose phrases differ only in case
					// collapse to the last one read.
					foreach (PhraseActivationSettings settings in list.phrase)
					{
						newInstance.Set(settings);
					}
				}

				return newInstance;
			}
			catch
			{
				// Any read or parse failure yields an empty set rather than an error.
				return new PhraseActivationManager();
			}
		}
	}

	/// <summary>
	/// The least volume (SAPI's audio level, 0 to 100) and engine confidence at which a phrase
	/// runs its commands.
	/// </summary>
	public class PhraseActivationSettings
	{
		private string phrase;
		private int minVolumeLevel;
		private float minConfidenceLevel;

		public string Phrase
		{
			get { return phrase; }
			set { phrase = value; }
		}

		public int MinVolumeLevel
		{
			get { return minVolumeLevel; }
			set { minVolumeLevel = value; }
		}

		public float MinConfidenceLevel
		{
			get { return minConfidenceLevel; }
			set { minConfidenceLevel = value; }
		}
	}

	/// <summary>
	/// Wrapper type for storage; LoadFromFile reads back the same type SaveToFile writes, so the
	/// two must stay in step.
	/// </summary>
	public class PhraseActivationSettingsList
	{
		public PhraseActivationSettings[] phrase;
	}
}
