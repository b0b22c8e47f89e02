using SpeechLib;

namespace SayTunes
{
    /// <summary>
    /// Interface that defines a command for execution.
    /// </summary>
    public interface IVoiceCommand
    {
        /// <summary>
        /// Get a description of the voice command.
        /// </summary>
        string Description { get; }

        /// <summary>
        /// Execute command.  Assumes command is already prepared with all input data specified.
        /// </summary>
        void Execute();
    }
}
