// Stand-in for java.text (Xamarin.Android binding): DateFormat and SimpleDateFormat (the patterns' letters y M d H m s).
namespace Java.Text
{
    public abstract class DateFormat
    {
        public abstract string Format(Java.Util.Date date);
    }

    /// <summary>
    /// The pattern's letters mean what they mean in .NET's custom date formats for y, M, d, H, m
    /// and s; local time.
    /// </summary>
    public class SimpleDateFormat : DateFormat
    {
        private readonly string _pattern;

        public SimpleDateFormat(string pattern)
        {
            _pattern = pattern;
        }

        public override string Format(Java.Util.Date date)
        {
            return System.DateTimeOffset.FromUnixTimeMilliseconds(date.Time).LocalDateTime.ToString(_pattern, System.Globalization.CultureInfo.InvariantCulture);
        }
    }
}
