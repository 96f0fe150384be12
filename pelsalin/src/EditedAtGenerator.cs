using System;

namespace pelsalin
{
    /// <summary>
    /// Gives the EditedAt order of the result data (registered by App): DateTime.Now.ToBinary(),
    /// one tick past the last value where the clock has not moved on, so values strictly increase.
    /// </summary>
    public class EditedAtGenerator
    {
        private readonly object _guard = new object();
        private long _last = long.MinValue;

        public long Next()
        {
            lock (_guard)
            {
                long now = DateTime.Now.ToBinary();
                _last = now > _last ? now : _last + 1;
                return _last;
            }
        }
    }
}
