/*
 * Carries one warning text as event data; the message passed to the constructor is kept in a
 * private field and exposed only for reading.
 */
using System;

namespace BrightAuthorZoneConverter.EventArgs
{
    public class ConverterWarningEventArgs: System.EventArgs
    {
        #region Private fields

        private string message;

        #endregion
        public ConverterWarningEventArgs(string message)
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
