// Stand-in for java.util (Xamarin.Android binding): UUID, the service record a Bluetooth socket connects to, and Date.
using System;

namespace Java.Util
{
    public sealed class UUID
    {
        private readonly Guid _value;

        private UUID(Guid value)
        {
            _value = value;
        }

        public static UUID FromString(string name)
        {
            return new UUID(Guid.Parse(name));
        }

        public override string ToString()
        {
            return _value.ToString();
        }
    }

    public class Date
    {
        public Date(long date)
        {
            Time = date;
        }

        /// <summary>
        /// Milliseconds since 1970-01-01 UTC.
        /// </summary>
        public long Time { get; }
    }
}
