using System;

namespace DalvoLio.WMS.Publication.Mobile.Model.Events
{
    /// <summary>
    /// Carries the functional message the server gave for a failure.
    /// </summary>
    public class MessagedErrorEventArgs : EventArgs
    {
        public MessagedErrorEventArgs(string functionalMessage)
        {
            FunctionalMessage = functionalMessage;
        }

        public string FunctionalMessage { get; private set; }
    }
}
