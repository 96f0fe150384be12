// Stand-in for java.lang (Xamarin.Android binding): Object, Class and the exception types the drivers catch.
using System;

namespace Java.Lang
{
    public class Object : IDisposable
    {
        public void Dispose()
        {
            Dispose(true);
        }

        protected virtual void Dispose(bool disposing)
        {
        }
    }

    /// <summary>
    /// A .NET type's Java class; its name is the type's full name (the names the manifest uses).
    /// </summary>
    public sealed class Class
    {
        private Class(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public static Class FromType(Type type)
        {
            return new Class(type.FullName);
        }
    }

    public class Exception : System.Exception
    {
        public Exception(string message) : base(message) { }
    }

    public class SecurityException : Exception
    {
        public SecurityException(string message) : base(message) { }
    }
}
