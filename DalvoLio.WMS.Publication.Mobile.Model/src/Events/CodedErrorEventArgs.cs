using System;

namespace DalvoLio.WMS.Publication.Mobile.Model.Events
{
    /// <summary>
    /// Carries the numeric code of an error (see ErrorConstants).
    /// </summary>
    public class CodedErrorEventArgs : EventArgs
    {
        public CodedErrorEventArgs(int errorCode)
        {
            ErrorCode = errorCode;
        }

        public int ErrorCode { get; private set; }
    }
}
