using System;

namespace daldelor.HAL
{
    /// <summary>
    /// provides detail information about a connection error.
    /// </summary>
    public class ConnectionErrorEventArgs : EventArgs
    {
        /// <summary>
        /// ErrorMessage, ErrorCode and FatalError are set by the constructor; Handled starts false.
        /// </summary>
        private string errorMessage;
        private int errorCode;
        private bool fatalError;
        private bool handled;

        /// <summary>
        /// error message
        /// </summary>
        public string ErrorMessage
        {
            get { return errorMessage; }
            set { errorMessage = value; }
        }

        /// <summary>
        /// error code
        /// </summary>
        public int ErrorCode
        {
            get { return errorCode; }
            set { errorCode = value; }
        }

        /// <summary>
        /// if false, then the communication can be reconnected.
        /// </summary>
        public bool FatalError
        {
            get { return fatalError; }
            set { fatalError = value; }
        }

        /// <summary>
        /// determines if the error was handled by the receiver.
        /// </summary>
        public bool Handled
        {
            // The receiver sets this to true; nothing shown here reads it back.
            get { return handled; }
            set { handled = value; }
        }

        /// <summary>
        /// initializes the communication error event args
        /// </summary>
        /// <param name="errorMessage">error message</param>
        /// <param name="errorCode">error code</param>
        /// <param name="fatalError">fatal error or non fatal</param>
        public ConnectionErrorEventArgs(string errorMessage, int errorCode, bool fatalError)
        {
            this.errorMessage = errorMessage;
            this.errorCode = errorCode;
            this.fatalError = fatalError;
        }
    }
}
