/*
 * Exception for a failed CRC check. It keeps a copy of its message in CustomMessage and a
 * DisplayMessage flag, which stays true unless the bool constructor sets it otherwise.
 */
using System;

namespace DataLogger
{
    public class FailedCrcCheckException : Exception
    {
        public string CustomMessage
        {
            get { return customMessage; }
        }

        public bool DisplayMessage
        {
            get { return displayMessage; }
        }

        private string customMessage = string.Empty;
        private bool displayMessage = true;

        public FailedCrcCheckException()
        {
            customMessage = string.Empty;
        }

        public FailedCrcCheckException(string msg)
            : base(msg)
        {
            customMessage = msg;
        }

        /// <summary>
        /// Leaves CustomMessage empty and the base message at its default.
        /// </summary>
        public FailedCrcCheckException(bool displayMessage)
        {
            this.displayMessage = displayMessage;
        }
    }
}
