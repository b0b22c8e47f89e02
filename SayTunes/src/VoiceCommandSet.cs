/*
 * Maps each spoken phrase to the commands it runs, matching phrases without regard to case through
 * CaseInsensitiveHashtable. AddCommand creates a phrase's list on first use and appends under a
 * lock, and GetCommands returns a copy taken under the same lock, so callers never hold the live
 * list.
 */
using System;
using System.Collections.Generic;
using System.Collections;

namespace SayTunes
{
	class CaseInsensitiveHashtable : System.Collections.Hashtable
	{
		public CaseInsensitiveHashtable() : base()
		{
			// Both the hash code provider and the comparer ignore case, so keys differing only in
			// case land on one entry.
			this.hcp = new System.Collections.CaseInsensitiveHashCodeProvider();

			this.comparer = new System.Collections.CaseInsensitiveComparer();
		}

		public CaseInsensitiveHashtable(int capacity) : base(capacity)
		{
			this.hcp = new System.Collections.CaseInsensitiveHashCodeProvider();

			this.comparer = new System.Collections.CaseInsensitiveComparer();
		}
	}

	/// <summary>
	/// Represents a set of associated voice commands and phrase sets.
	/// </summary>
	public class VoiceCommandSet
	{
		Hashtable phraseToCommandTable = new CaseInsensitiveHashtable();

		public VoiceCommandSet()
		{
		}

		public void AddCommand(string phrase, IVoiceCommand command)
		{
			List<IVoiceCommand> commandList = (List<IVoiceCommand>) phraseToCommandTable[phrase];

			if (commandList == null)
			{
				lock (phraseToCommandTable)
				{
					// Rechecked inside the lock so two first adds for the same phrase share a
					// single list.
					commandList = (List<IVoiceCommand>) phraseToCommandTable[phrase];
					if (commandList == null)
					{
						commandList = new List<IVoiceCommand>();
						phraseToCommandTable[phrase] = commandList;
					}
				}
			}

			lock (phraseToCommandTable)
			{
				commandList.Add(command);
			}
		}

		public string[] GetPhrases()
		{
			// Keys keep the case of their first add: AddCommand("Play", a) then AddCommand("play",
			// b) gives the one key "Play", and GetCommands("PLAY") returns a then b.
			string[] phraseKeys = new string[phraseToCommandTable.Count];
			phraseToCommandTable.Keys.CopyTo(phraseKeys, 0);
			return phraseKeys;
		}

		public IVoiceCommand[] GetCommands(string phrase)
		{
			IVoiceCommand[] aryCommands;
			List<IVoiceCommand> commandList = (List<IVoiceCommand>) phraseToCommandTable[phrase];
			if (commandList != null)
			{
				lock (phraseToCommandTable)
				{
					aryCommands = commandList.ToArray();
				}
			}
			else
			{
				// An unknown phrase gives an empty array, not null.
				return new IVoiceCommand[0];
			}

			return aryCommands;
		}
	}
}
