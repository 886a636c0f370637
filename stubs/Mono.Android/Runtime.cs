// Stand-in for Mono.Android's Android.Runtime (Android cannot run here): only the members this
// app calls. JNIEnv calls that would need a JVM throw NotSupportedException("no JVM").
using System;

namespace Android.Runtime
{
    public interface IJavaObject : IDisposable
    {
        IntPtr Handle { get; }
    }

    public enum JniHandleOwnership { DoNotTransfer = 0, TransferLocalRef = 1, TransferGlobalRef = 2 }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = false)]
    public sealed class RegisterAttribute : Attribute
    {
        public RegisterAttribute(string name) { Name = name; }
        public RegisterAttribute(string name, string signature, string connector) { Name = name; Signature = signature; Connector = connector; }
        public string Name { get; }
        public string Signature { get; }
        public string Connector { get; }
        public bool DoNotGenerateAcw { get; set; }
    }

    public class XAPeerMembers : Java.Interop.JniPeerMembers
    {
        public XAPeerMembers(string jniPeerTypeName, Type managedPeerType) : base(jniPeerTypeName, managedPeerType) { }
    }

    public static class JNIEnv
    {
        public static IntPtr NewArray(byte[] array) => throw new NotSupportedException("no JVM");
        public static IntPtr NewString(string text) => throw new NotSupportedException("no JVM");
        public static void CopyArray(IntPtr src, byte[] dest) => throw new NotSupportedException("no JVM");
        /// <summary>
        /// Does nothing in this stub; in Xamarin.Android it deletes the JNI local reference, after
        /// which the handle is no longer valid.
        /// </summary>
        public static void DeleteLocalRef(IntPtr handle) { }
    }

    public static class ResourceIdManager
    {
        /// <summary>
        /// Empty here; in Xamarin.Android it updates the resource ids that the app's referenced
        /// libraries use.
        /// </summary>
        public static void UpdateIdValues() { }
    }

    public static class Extensions
    {
        /// <summary>Without a JVM a cast is a .NET cast; a wrong type throws InvalidCastException.</summary>
        public static TResult JavaCast<TResult>(this IJavaObject instance) where TResult : class, IJavaObject
        {
            if (instance == null)
                return null;
            return instance as TResult ?? throw new InvalidCastException(instance.GetType().FullName + " is not " + typeof(TResult).FullName);
        }
    }
}
