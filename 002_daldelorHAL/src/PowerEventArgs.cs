using System;

namespace daldelor.HAL
{
    /// <summary>
    /// powerchange event argument
    /// </summary>
    public class PowerEventArgs : EventArgs
    {
        private PowerStatus _status;

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="status">power status</param>
        public PowerEventArgs(PowerStatus status)
        {
            // The status is fixed at construction, since PowerStatus has no setter.
            _status = status;
        }

        /// <summary>
        /// new powerstatus
        /// </summary>
        public PowerStatus PowerStatus
        {
            get { return _status; }
        }
    }
}
