/*
 * Declares a public class with only an empty parameterless constructor.
 */
namespace SayTunes
{
	public class VoiceCommandSetManager
	{
		public VoiceCommandSetManager()
		{
		}
	}
}
