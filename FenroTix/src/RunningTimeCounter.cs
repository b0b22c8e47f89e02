/*
 * Accumulates elapsed wall-clock time across calls, ignoring backward clock changes, and holds a
 * fixed product catalogue built once by a static constructor.
 */
using System;
using System.Collections;

namespace FenroTix
{
	public class RunningTimeCounter
	{
		TimeSpan timeElapsed;
		DateTime lastTime;

		public RunningTimeCounter()
		{
			timeElapsed = TimeSpan.Zero;
			lastTime = DateTime.UtcNow;
		}

		public TimeSpan GetElapsedTime()
		{
			DateTime utcNow = DateTime.UtcNow;

			// Only forward movement counts, but lastTime is still reset; after a 10-minute
			// rollback nothing is added and counting resumes from the new time.
			if (utcNow > lastTime)
			{
				timeElapsed += utcNow - lastTime;
			}

			lastTime = utcNow;

			return timeElapsed;
		}
	}

	public class ProductListings
	{
		static private ArrayList s_products;

		static ProductListings()
		{
			s_products = new ArrayList();
			s_products.Add(new ProductListing("PeerSynergy Desktop Sharing",
				"A812C94D-2F0A-434d-B707-C5062AB1DD61"));
			s_products.Add(new ProductListing("ZZ Fare",
				"8DD45067-52B2-4301-97E6-122035599239"));
		}

		private ProductListings()
		{
		}

		public static ProductListing[] GetProductListings()
		{
			return (ProductListing[])s_products.ToArray(
				typeof(ProductListing));
		}
	}
}
