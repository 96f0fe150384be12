/*
 * Declares an empty sealed marker attribute and an attribute that holds nullable flags in a byte
 * array.
 */
using System;

namespace Microsoft.CodeAnalysis
{
	internal sealed class EmbeddedAttribute : global::System.Attribute
	{
	}
}namespace System.Runtime.CompilerServices
{
	[AttributeUsage (AttributeTargets.Class | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Event | AttributeTargets.Parameter | AttributeTargets.ReturnValue | AttributeTargets.GenericParameter, AllowMultiple = false, Inherited = false)]
	sealed partial class NullableAttribute : Attribute
	{
		public readonly byte[] NullableFlags;
		public NullableAttribute (byte nullableFlags)
		{
			// The single-byte constructor wraps its value in a one-element array, and the other
			// constructor keeps the array it is given.
			NullableFlags = new byte[] { nullableFlags };
		}
		public NullableAttribute (byte[] nullableFlags)
		{
			NullableFlags = nullableFlags;
		}
	}
}
