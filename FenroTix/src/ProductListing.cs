/*
 * Pairs a product name with an application unique ID, both fixed at construction and exposed
 * read-only.
 */
namespace FenroTix
{
	public class ProductListing
	{
		private string name;
		private string applicationUniqueID;
		/// <summary>
		/// Arguments are stored unchecked, so null passes through to the getters.
		/// </summary>
		public ProductListing(string name, string applicationUniqueID)
		{
			this.name = name;
			this.applicationUniqueID = applicationUniqueID;
		}
		public string Name 
		{
			get 
			{
				return name;
			}
		}
		public string ApplicationUniqueID 
		{
			get 
			{
				return applicationUniqueID;
			}
		}
	}
}
