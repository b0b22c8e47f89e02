/*
 * Provides IVoiceCommand objects whose actions are not tied to iTunes: running subscribed
 * callbacks, opening a URL, or starting a program. Each pairs a fixed description with the action
 * that Execute performs.
 */
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Threading;
using iTunesLib;
using PriroRix;
using SayTunes;

namespace SayTunes
{
    public class WaitCallbackVoiceCommand : IVoiceCommand
    {
        private string description;
        private WaitCallback cb;
        private object state;

        public WaitCallbackVoiceCommand(string description, object state)
        {
            this.description = description;
            this.state = state;
        }

        /// <summary>
        /// Subscribers are added and removed through synchronized accessors, which lock on the
        /// instance, so concurrent changes to the delegate chain do not lose handlers.
        /// </summary>
        public event WaitCallback Callback
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { cb += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { cb -= value; }
        }

        #region IVoiceCommand Members

        public string Description
        {
            get { return description; }
        }

        /// <summary>
        /// Copying cb to a local first means that a handler removed on another thread after the
        /// null test cannot leave a null delegate to invoke. Every subscriber receives the state
        /// given to the constructor, and with no subscribers the call does nothing.
        /// </summary>
        public void Execute()
        {
            WaitCallback ourCallback = cb;
            if (ourCallback != null)
                ourCallback(state);
        }

        #endregion
    }

    public class LaunchBrowserVoiceCommand : IVoiceCommand
    {
        string description;
        string url;

        public LaunchBrowserVoiceCommand(string description, string url)
        {
            this.description = description;
            this.url = url;
        }

        #region IVoiceCommand Members

        public string Description
        {
            get { return description; }
        }

        public void Execute()
        {
            BrowserLauncher.LaunchDefaultBrowser(url);
        }

        #endregion
    }

    public class LaunchProgramVoiceCommand : IVoiceCommand
    {
        string description;
        string path;

        public LaunchProgramVoiceCommand(string description, string path)
        {
            this.description = description;
            this.path = path;
        }

        #region IVoiceCommand Members

        public string Description
        {
            get { return description; }
        }

        public void Execute()
        {
            // The stored path is the file to start, with no arguments.
            ProcessStartInfo startInfo = new ProcessStartInfo(path);
            Process.Start(startInfo);
        }

        #endregion
    }
}
