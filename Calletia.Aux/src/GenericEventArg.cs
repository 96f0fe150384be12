/*
 * Carries one value of any type as event arguments.
 */
using System;

namespace Calletia.Aux
{
    public class GenericEventArg<T> : EventArgs
    {
        public GenericEventArg(T value)
        {
            Value = value;
        }
        /// <summary>
        /// Settable after construction, so handlers can replace the value.
        /// </summary>
        public T Value { get; set; }
    }
}
