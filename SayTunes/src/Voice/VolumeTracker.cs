/*
 * Keeps the loudest reported volume for each of a fixed number of periods in a ring buffer. A
 * timer started by the constructor moves to the next slot each interval and zeroes it,
 * ReportVolumeChange raises the current slot's peak, and readers look back from the current slot.
 */
using System;

namespace SayTunes.Voice
{
	public class VolumeTracker
	{
		int[] volumeLevels;
		int currentIndex;
		System.Timers.Timer timer;

		public VolumeTracker(int periodCount, double intervalMilliseconds)
		{
			volumeLevels = new int[periodCount];
			
			currentIndex = 0;

			timer = new System.Timers.Timer(intervalMilliseconds);
			timer.Elapsed += new System.Timers.ElapsedEventHandler(timer_Elapsed);
			timer.Enabled = true;
		}

		void timer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
		{
			// Wraps to slot 0 after the last; the slot zeroed is the oldest period's.
			int nextIndex = (currentIndex + 1) % Count;
			volumeLevels[nextIndex] = 0;
			currentIndex = nextIndex;
		}

		private int IndexPeriodsAgo(int baseIndex, int periodsAgo)
		{
			// Valid for periodsAgo from 0 to Count: with Count 5, current slot 1 and 3 periods
			// ago, -2 becomes slot 3.
			int index = baseIndex - periodsAgo;

			if (index < 0)
			{
				index += this.Count;
			}

			return index;
		}

		public int Count
		{
			get
			{
				return volumeLevels.Length;
			}
		}

		public void ReportVolumeChange(int volume)
		{
			int index = currentIndex;

			int formerVolume = volumeLevels[index];

			if (volume > formerVolume)
			{
				volumeLevels[index] = volume;
			}
		}

		public int VolumeLevel(int periodsAgo)
		{
			int index = IndexPeriodsAgo(currentIndex, periodsAgo);
			return volumeLevels[index];
		}

		public int MaxVolumeOverLastNPeriods(int periods)
		{
			// Clamped so no slot is read twice; 0 or 1 period returns the current slot alone.
			if (this.Count < periods)
			{
				periods = this.Count;
			}

			int index = currentIndex;
			int maxValue = volumeLevels[index];

			for (int i = 1; i < periods; i++)
			{
				int nextElementIndex = IndexPeriodsAgo(index, i);
				int element = volumeLevels[nextElementIndex];

				if (element > maxValue)
				{
					maxValue = element;
				}
			}

			return maxValue;
		}
	}
}
