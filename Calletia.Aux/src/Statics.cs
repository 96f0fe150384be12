/*
 * Disposes an object and swallows any exception its Dispose throws; a null argument does nothing.
 */
using System;

namespace Calletia.Aux
{
    /// <summary>
    /// global statics used for encapsulate genric handlers
    /// </summary>
    public class Statics
    {
		static readonly object _lock = new object();

        public static void TryDispose(IDisposable d)
        {
			// The Disposer constructor does the work, and the object it creates is discarded.
			if (d != null) new Disposer(d);
		}
		[Obsolete]
        public static void TryDisposeSynchronized(IDisposable i)
        {
            // Behaves the same as TryDispose.
            TryDispose(i);
		}

		internal class Disposer
        {
			internal Disposer(IDisposable d)
            {
				if (d != null)
                {
					try
					{
						d.Dispose();
					}
					catch { }
				}
			}
		}
    }
}
