using System;

namespace daldelor.HAL
{
    /// <summary>
    /// used to pass a key event.
    /// ex. used by NativeRFID
    /// </summary>
    public class KeysEventArgs : EventArgs
    {
        /// <summary>
        /// Holds the key's function name as a plain string; it is passed through without checks.
        /// </summary>
        private string _function;

        /// <summary>
        /// function
        /// </summary>
        public string Function
        {
            get { return _function; }
            set { _function = value; }
        }

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="function">function</param>
        public KeysEventArgs(string function)
        {
            this.Function = function;
        }
    }
}
