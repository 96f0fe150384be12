using System;

namespace daldelor.HAL
{
    /// <summary>
    /// event args delivers gpsData
    /// </summary>
    public class GPSEventArgs : EventArgs
    {
        /// <summary>
        /// Each value has its own Valid flag, so a consumer must check that flag before trusting
        /// the value; an unset value keeps its default of 0 or false.
        /// </summary>
        private bool _valid;
        private DateTime _captureTime;
        private bool _yearValid;
        private bool _monthValid;
        private bool _dayValid;
        private bool _hoursValid;
        private bool _minutesValid;
        private bool _secondsValid;
        private float _longitude;
        private bool _longitudeValid;
        private float _latitude;
        private bool _latitudeValid;
        /// <summary>
        /// North and East default to true, so a reading with no hemisphere data reads as
        /// north-east; check NorthValid and EastValid.
        /// </summary>
        private bool _north = true;
        private bool _northValid;
        private bool _east = true;
        private bool _eastValid;
        private float _speed;
        private bool _speedValid;
        private float _course;
        private bool _courseValid;
        private float _altitude;
        private bool _altitudeValid;
        /// <summary>
        /// Starts empty rather than null, so callers can read it without a null check.
        /// </summary>
        private string _rawNMEALine = string.Empty;

        /// <summary>
        /// constructor
        /// </summary>
        public GPSEventArgs()
            : base()
        {
        }

        /// <summary>
        /// if set to true, only valid (changed) data were fired by this class.
        /// </summary>
        public bool Valid
        {
            // The class only stores this flag; whatever fills in the event decides its meaning.
            get
            {
                return _valid;
            }
            set
            {
                _valid = value;
            }
        }

        /// <summary>
        /// capture time from GPS
        /// </summary>
        public DateTime CaptureTime
        {
            // Year, month, day and time parts may be invalid on their own; check each *Valid flag
            // before using this value.
            get { return _captureTime; }
            set { _captureTime = value; }
        }

        /// <summary>
        /// if set to true, year was captured correctly
        /// </summary>
        public bool YearValid
        {
            get { return _yearValid; }
            set { _yearValid = value; }
        }

        /// <summary>
        /// if set to true, month was captured correctly
        /// </summary>
        public bool MonthValid
        {
            get { return _monthValid; }
            set { _monthValid = value; }
        }


        /// <summary>
        /// if set to true, day was captured correctly
        /// </summary>
        public bool DayValid
        {
            get { return _dayValid; }
            set { _dayValid = value; }
        }

        /// <summary>
        /// if set to true, hours were captured correctly
        /// </summary>
        public bool HoursValid
        {
            get { return _hoursValid; }
            set { _hoursValid = value; }
        }

        /// <summary>
        /// if set to true, minutes were captured correctly
        /// </summary>
        public bool MinutesValid
        {
            get { return _minutesValid; }
            set { _minutesValid = value; }
        }

        /// <summary>
        /// if set to true, seconds were captured correctly
        /// </summary>
        public bool SecondsValid
        {
            get { return _secondsValid; }
            set { _secondsValid = value; }
        }

        /// <summary>
        /// longitude (geographische Länge)
        /// </summary>
        public float Longitude
        {
            // The sign convention is not enforced here; the hemisphere is carried separately in
            // East.
            get { return _longitude; }
            set { _longitude = value; }
        }

        /// <summary>
        /// if set to true, longitude was captured correctly
        /// </summary>
        public bool LongitudeValid
        {
            get { return _longitudeValid; }
            set { _longitudeValid = value; }
        }

        /// <summary>
        /// latitude (geographische Breite)
        /// </summary>
        public float Latitude
        {
            // The hemisphere is carried separately in North, not in the sign of this value.
            get { return _latitude; }
            set { _latitude = value; }
        }

        /// <summary>
        /// if set to true, latitude was captured correctly
        /// </summary>
        public bool LatitudeValid
        {
            get { return _latitudeValid; }
            set { _latitudeValid = value; }
        }

        /// <summary>
        /// if set to true, the position is north
        /// </summary>
        public bool North
        {
            get { return _north; }
            set { _north = value; }
        }

        /// <summary>
        /// if set to true, north was captured correctly
        /// </summary>
        public bool NorthValid
        {
            get { return _northValid; }
            set { _northValid = value; }
        }

        /// <summary>
        /// if set to true, the position is east
        /// </summary>
        public bool East
        {
            get { return _east; }
            set { _east = value; }
        }

        /// <summary>
        /// if set to true, geo East coordinate was captured correctly
        /// </summary>
        public bool EastValid
        {
            get { return _eastValid; }
            set { _eastValid = value; }
        }

        /// <summary>
        /// speed (Geschwindigkeit) in knonts
        /// </summary>
        public float Speed
        {
            // The unit is knots, so the value must be converted for km/h; for example, 10 knots is
            // 18.52 km/h.
            get { return _speed; }
            set { _speed = value; }
        }

        /// <summary>
        /// if set to true, speed was captured correctly
        /// </summary>
        public bool SpeedValid
        {
            get { return _speedValid; }
            set { _speedValid = value; }
        }

        /// <summary>
        /// course (Kurs) in degrees (°)
        /// </summary>
        public float Course
        {
            get { return _course; }
            set { _course = value; }
        }

        /// <summary>
        /// if set to true, course was captured correctly
        /// </summary>
        public bool CourseValid
        {
            get { return _courseValid; }
            set { _courseValid = value; }
        }

        /// <summary>
        /// altitude (Hoehengewinn = Meter Seehöhe)
        /// </summary>
        public float Altitude
        {
            // The altitude is only meaningful when AltitudeValid is true; otherwise it holds its
            // default of 0.
            get { return _altitude; }
            set { _altitude = value; }
        }

        /// <summary>
        /// if set to true, altitude was captured correctly
        /// </summary>
        public bool AltitudeValid
        {
            get { return _altitudeValid; }
            set { _altitudeValid = value; }
        }

        /// <summary>
        /// the raw NMEA line for this object
        /// </summary>
        public string RawNMEALine
        {
            get { return _rawNMEALine; }
            set { _rawNMEALine = value; }
        }

    } //EOC
}
