/*
 * Carries one error text for an event: the constructor stores the string once and the read-only
 * Message property returns it unchanged.
 */
using System;

namespace BrightAuthorZoneConverter.EventArgs
{
    public class ConverterErrorEventArgs:System.EventArgs
    {
        #region Private fields

        private string message;

        #endregion
        public ConverterErrorEventArgs(string message)
        {
            this.message = message;
        }

        #region Public properties

        public string Message
        {
            get { return message; }
        }

        #endregion
    }
}
