/*
 * Exception for a bad file format. It keeps a copy of its message in CustomMessage and a
 * DisplayMessage flag, which stays true unless the bool constructor sets it otherwise.
 */
using System;

namespace DataLogger
{
    public class FileFormatException : Exception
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

        public FileFormatException()
        {
            customMessage = string.Empty;
        }

        public FileFormatException(string msg)
            : base(msg)
        {
            customMessage = msg;
        }

        /// <summary>
        /// Leaves CustomMessage empty and the base message at its default.
        /// </summary>
        public FileFormatException(bool displayMessage)
        {
            this.displayMessage = displayMessage;
        }
    }
}
