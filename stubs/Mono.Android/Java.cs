// Stand-in for Mono.Android's Java.Lang, Java.Lang.Reflect, Java.Util and Java.Interop (Android
// cannot run here): only the members this app calls. There is no JVM, so the JNI calls of the
// generated Cooee binding throw NotSupportedException("no JVM"); nothing reachable makes them.
using System;
using System.Reflection;
using Android.Runtime;

namespace Java.Lang
{
    /// <summary>Base of every bound Java type; Handle stays zero because no Java object exists.</summary>
    public class Object : IJavaObject, Java.Interop.IJavaPeerable, IDisposable
    {
        public Object() { }
        public Object(IntPtr handle, JniHandleOwnership transfer) { Handle = handle; }

        public IntPtr Handle { get; private set; }
        protected void SetHandle(IntPtr value, JniHandleOwnership transfer) { Handle = value; }

        public virtual Java.Interop.JniPeerMembers JniPeerMembers => null;
        protected virtual IntPtr ThresholdClass => IntPtr.Zero;
        protected virtual Type ThresholdType => GetType();

        /// <summary>The object's class, answered from its .NET type.</summary>
        public Class Class => new Class(GetType());

        public void Dispose() { Dispose(true); }
        protected virtual void Dispose(bool disposing) { }
    }

    public sealed class Class : Object
    {
        readonly Type type;
        internal Class(Type type) { this.type = type; }

        /// <summary>A field declared on this class or a base, private ones included.</summary>
        public Java.Lang.Reflect.Field GetDeclaredField(string name)
        {
            for (var t = type; t != null; t = t.BaseType)
            {
                var f = t.GetField(name, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
                if (f != null)
                    return new Java.Lang.Reflect.Field(f);
            }
            throw new MissingFieldException(type.FullName, name);
        }
    }

    public interface ICharSequence : IJavaObject
    {
        int Length();
    }
}

namespace Java.Lang.Reflect
{
    public sealed class Field : Java.Lang.Object
    {
        readonly FieldInfo field;
        internal Field(FieldInfo field) { this.field = field; }

        public bool Accessible { get; set; }

        public void SetBoolean(Java.Lang.Object obj, bool value)
        {
            if (!Accessible && !field.IsPublic)
                throw new FieldAccessException(field.Name + " is not accessible");
            field.SetValue(obj, value);
        }
    }
}

namespace Java.Util
{
    public class BitSet : Java.Lang.Object
    {
        readonly System.Collections.Generic.HashSet<int> bits = new System.Collections.Generic.HashSet<int>();
        public void Clear() => bits.Clear();
        public void Set(int bitIndex) => bits.Add(bitIndex);
        public bool Get(int bitIndex) => bits.Contains(bitIndex);
    }
}

namespace Java.Interop
{
    public interface IJavaPeerable { }

    public struct JniObjectReference
    {
        public IntPtr Handle { get; }
        public JniObjectReference(IntPtr handle) { Handle = handle; }
    }

    public sealed class JniType
    {
        public JniObjectReference PeerReference => throw NoJvm.Error();
    }

    public struct JniArgumentValue
    {
        readonly long value;
        public JniArgumentValue(int value) { this.value = value; }
        public JniArgumentValue(IntPtr value) { this.value = value.ToInt64(); }
    }

    /// <summary>Per-class member cache of a binding; every call needs a JVM.</summary>
    public class JniPeerMembers
    {
        public JniPeerMembers(string jniPeerTypeName, Type managedPeerType)
        {
            JniPeerTypeName = jniPeerTypeName;
            ManagedPeerType = managedPeerType;
            InstanceMethods = new JniInstanceMethods();
            StaticMethods = new JniStaticMethods();
        }

        public string JniPeerTypeName { get; }
        public Type ManagedPeerType { get; }
        public JniType JniPeerType => throw NoJvm.Error();
        public JniInstanceMethods InstanceMethods { get; }
        public JniStaticMethods StaticMethods { get; }

        public sealed class JniInstanceMethods
        {
            public unsafe JniObjectReference StartCreateInstance(string constructorSignature, Type declaringType, JniArgumentValue* parameters) => throw NoJvm.Error();
            public unsafe void FinishCreateInstance(string constructorSignature, IJavaPeerable self, JniArgumentValue* parameters) => throw NoJvm.Error();
        }

        public sealed class JniStaticMethods
        {
            public unsafe int InvokeInt32Method(string encodedMember, JniArgumentValue* parameters) => throw NoJvm.Error();
        }
    }

    /// <summary>Java-to-managed type registrations; no Java type is ever looked up on this host.</summary>
    public static class TypeManager
    {
        public static void RegisterPackages(string[] packages, Converter<string, Type>[] lookups) { }
        public static string LookupTypeMapping(string[] mappings, string javaType) => null;
    }

    static class NoJvm
    {
        internal static NotSupportedException Error() => new NotSupportedException("no JVM");
    }
}
