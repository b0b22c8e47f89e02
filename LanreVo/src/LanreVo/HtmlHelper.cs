using System.Web; 
using System.Text; 

namespace LanreVo
{
	public class HtmlHelper
	{
		private HtmlHelper()
		{
		}

		public static string UnescapeHtmlString(string str)
		{
			return System.Web.HttpUtility.HtmlDecode(str);
		}

		public static string EscapeHtmlString(string str)
		{
			return EscapeHtmlString(str, false); 
		}
		/// <summary>
		/// Encodes &lt;, &gt; and &amp;, drops carriage returns, and turns each newline into a br
		/// tag; quotes are encoded only when bEscapeQuotes is set.
		/// </summary>
		public static string EscapeHtmlString(string str, bool bEscapeQuotes)
		{
			if (str == null) return null; 

			// first see if this requires any change  
			bool bRequiresChange = false; 
			// The first pass only checks whether anything needs encoding, so the common case
			// returns the same string without allocating.
			for (int i = 0; i < str.Length; i++)
			{
				char strChar = str[i]; 
				switch (strChar)
				{
					case '\r':
					case '\n':						
					case '<':
					case '>':
					case '&':
						bRequiresChange = true; 
						break; 
					case '=':
						break; 
					case '\"':
					case '\'':
						// some people are considering this a change requirement - others don't. 
						// to be conservative, only make this change when told to do so 
						if (bEscapeQuotes) bRequiresChange = true; 
						break; 							
				}
				if (bRequiresChange) break;					
			}
			// if we don't have to make a change, just return the original string
			if (! bRequiresChange) return str; 

			StringBuilder sb = new StringBuilder(str.Length); 
			for (int iStrPos = 0; iStrPos < str.Length; iStrPos++)
			{			
				char strChar = str[iStrPos]; 

				switch (strChar)
				{
					case '<':
						sb.Append("&lt;"); 
						break;
					case '>':
						sb.Append("&gt;"); 
						break;
					case '&':
						sb.Append("&amp;"); 
						break;
					case '\"':
						if (bEscapeQuotes) sb.Append("&quot;"); 
						else sb.Append('\"'); 
						break; 
					case '\'':
						if (bEscapeQuotes) sb.Append("&apos;"); 
						else sb.Append('\''); 
						break; 
					// Dropping \r means both "\r\n" and "\n" give a single break.
					case '\r':
						// ignore - the following "\n" produces the line break
						break; 
					case '\n':
						// html break 
						sb.Append("<br>"); 
						break; 
					case '=':
					default:
						sb.Append(strChar); 
						break;
				}														
			}

			return sb.ToString();  
		}
		public static string EscapeAbsoluteUrl(string url)
		{
			if (url == null) return null; 

			if (! StringHelper.StartsWithIgnoreCase(url, "http"))
			{
				// add "http://" 
				url = "http://" + url; 
			}

			return EscapeHtmlString(url); 
		}

		/// <summary>
		/// Only ampersands are encoded, as %26, so a value cannot split a query string; other
		/// reserved characters pass through.
		/// </summary>
		public static string EscapeQueryStringValue(string str)
		{			
			if (str == null) return null; 

			// first see if this requires any change  
			bool bRequiresChange = false; 
			for (int i = 0; i < str.Length; i++)
			{
				char strChar = str[i]; 
				switch (strChar)
				{
					case '&':
						bRequiresChange = true; 
						break; 
				}
				if (bRequiresChange) break;
			}

			if (! bRequiresChange) return str; 
			StringBuilder sb = new StringBuilder(str.Length); 
			for (int iStrPos = 0; iStrPos < str.Length; iStrPos++)
			{			
				char strChar = str[iStrPos]; 

				switch (strChar)
				{
					case '&':
						sb.Append("%26"); 
						break;
					default:
						sb.Append(strChar); 
						break;
				}														
			}

			return sb.ToString();  

		}

	}
}
