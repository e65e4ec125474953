// Stand-in for Java.Lang (Mono.Android): the Java base object with the value conversions the app
// uses for view tags, plus the few java.lang classes the app names.
using System;
using System.Collections.Generic;
using Android.Runtime;

namespace Java.Lang
{
    public partial interface ICharSequence : IEnumerable<char>
    {
        int Length();
        string ToString();
    }

    /// <summary>java.lang.Object: C# values box into it as a device's binding does (int, string, bool...).</summary>
    [Register("java/lang/Object")]
    public partial class Object : IJavaObject, IDisposable
    {
        public void Dispose() { Dispose(true); }
        /// <summary>
        /// Dispose does nothing in this stub. Mono.Android releases the Java peer that backs the
        /// object.
        /// </summary>
        protected virtual void Dispose(bool disposing) { }

        internal virtual object BoxedValue => this;

        static Object Box(object value) => value == null ? null : new ValueBox(value);

        /// <summary>
        /// These operators wrap the value in a private box rather than in Java.Lang.Boolean,
        /// Integer, Long, Float or Double as Mono.Android does. Type tests against those classes
        /// therefore never match a boxed value.
        /// </summary>
        public static implicit operator Object(bool value) => Box(value);
        public static implicit operator Object(int value) => Box(value);
        public static implicit operator Object(long value) => Box(value);
        public static implicit operator Object(float value) => Box(value);
        public static implicit operator Object(double value) => Box(value);
        public static implicit operator Object(string value) => value == null ? null : new String(value);

        static T Unbox<T>(Object value)
        {
            if (value == null) throw new NullReferenceException();
            object v = value.BoxedValue;
            if (v is T t) return t;
            if (v is IConvertible && typeof(T) != typeof(bool) && !(v is bool)) return (T)Convert.ChangeType(v, typeof(T));
            throw new InvalidCastException($"{value.GetType().FullName} cannot be cast to {typeof(T).Name}");
        }

        public static explicit operator int(Object value) => Unbox<int>(value);

        /// <summary>Boxed C# value.</summary>
        sealed class ValueBox : Object
        {
            readonly object value;
            public ValueBox(object value) { this.value = value; }
            internal override object BoxedValue => value;
            public override string ToString() => Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture);
            public override bool Equals(object obj) => obj is ValueBox other && Equals(value, other.value);
            public override int GetHashCode() => value.GetHashCode();
        }
    }

    /// <summary>java.lang.String.</summary>
    [Register("java/lang/String")]
    public sealed partial class String : Object, ICharSequence
    {
        readonly string value;
        public String(string value) { this.value = value ?? string.Empty; }
        internal override object BoxedValue => value;
        public int Length() => value.Length;
        public override string ToString() => value;
        public override bool Equals(object obj) => obj is String s && s.value == value;
        public override int GetHashCode() => value.GetHashCode();
        public IEnumerator<char> GetEnumerator() => value.GetEnumerator();
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => value.GetEnumerator();
    }

    /// <summary>java.lang.Class, as far as the app asks for one.</summary>
    public sealed partial class Class : Object
    {
        public Type Type { get; }
        Class(Type type) { Type = type; }
        public static Class FromType(Type type) => new Class(type);
        public override bool Equals(object obj) => obj is Class c && c.Type == Type;
        public override int GetHashCode() => Type.GetHashCode();
    }

    public partial interface IRunnable : IJavaObject
    {
        void Run();
    }

    /// <summary>java.lang.Runnable wrapping a C# action.</summary>
    public partial class Runnable : Object, IRunnable
    {
        readonly Action action;
        public Runnable(Action handler) { action = handler; }
        public virtual void Run() => action?.Invoke();
    }

    public partial class Throwable : System.Exception
    {
        public Throwable() { }
        public Throwable(string message) : base(message) { }
        public virtual void PrintStackTrace() => Console.Error.WriteLine(this);
    }

    public partial class Exception : Throwable
    {
        public Exception() { }
        public Exception(string message) : base(message) { }
    }

    public partial class RuntimeException : Exception
    {
        public RuntimeException() { }
        public RuntimeException(string message) : base(message) { }
    }

    public partial class NullPointerException : RuntimeException
    {
        public NullPointerException() { }
        public NullPointerException(string message) : base(message) { }
    }

    public partial class IllegalStateException : RuntimeException
    {
        public IllegalStateException(string message) : base(message) { }
    }

    public static partial class JavaSystem
    {
        public static long CurrentTimeMillis() => DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
    }
}
