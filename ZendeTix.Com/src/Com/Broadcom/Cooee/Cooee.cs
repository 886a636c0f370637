/*
 * Exposes the constructor and static methods of the Java class named in the Register attribute to
 * C# through the Xamarin.Android JNI runtime. One shared peer-member table, built from that JNI
 * class name, resolves every call by a method-name-plus-signature key. Each static wrapper turns
 * managed arguments into JNI local references, invokes a Java method that returns an int, and
 * releases those references in a finally block. The int result is passed to the caller unchanged.
 */
using System;
using Android.Runtime;
using Java.Interop;

#pragma warning disable 1591

namespace Com.Broadcom.Cooee {

	[global::Android.Runtime.Register ("com/broadcom/cooee/Cooee", DoNotGenerateAcw=true)]
	public class Cooee : global::Java.Lang.Object {
		/// <summary>
		/// Must use the same JNI class name as the Register attribute, because every constructor
		/// and method lookup below goes through this table.
		/// </summary>
		internal new static readonly global::Java.Interop.JniPeerMembers _members = new global::Android.Runtime.XAPeerMembers ("com/broadcom/cooee/Cooee", typeof (Cooee));

		internal static new IntPtr class_ref {
			get {
				return _members.JniPeerType.PeerReference.Handle;
			}
		}

		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		protected override IntPtr ThresholdClass {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		/// <summary>
		/// The runtime uses this to wrap an existing Java object, and transfer decides whether this
		/// wrapper takes ownership of the handle.
		/// </summary>
		protected Cooee (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

		[global::Android.Runtime.Register (".ctor", "()V", "")]
		public unsafe Cooee () : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// Handle is already set when the Java side created the object and is now binding its
			// managed peer, so no second Java instance is made.
			if (Handle != IntPtr.Zero)
				return;

			const string __id = "()V";
			// SetHandle sits between the Start and Finish calls, so the wrapper holds the new
			// local reference before the Java constructor completes.
			var __r = _members.InstanceMethods.StartCreateInstance (__id, ((object) this).GetType (), null);
			SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
			_members.InstanceMethods.FinishCreateInstance (__id, this, null);
		}

		[global::Android.Runtime.Register ("SetPacketInterval", "(I)I", "")]
		public static unsafe int SetPacketInterval (int p0)
		{
			const string __id = "SetPacketInterval.(I)I";
			var __args = stackalloc JniArgumentValue [1];
			__args [0] = new JniArgumentValue (p0);
			var __rm = _members.StaticMethods.InvokeInt32Method (__id, __args);
			return __rm;
		}

		[global::Android.Runtime.Register ("nativeSend", "([B[B[BI)I", "")]
		public static unsafe int NativeSend (byte[] p0, byte[] p1, byte[] p2, int p3)
		{
			const string __id = "nativeSend.([B[B[BI)I";
			// Each managed array is copied into a new Java byte[] before the call.
			IntPtr native_p0 = JNIEnv.NewArray (p0);
			IntPtr native_p1 = JNIEnv.NewArray (p1);
			IntPtr native_p2 = JNIEnv.NewArray (p2);
			try {
				var __args = stackalloc JniArgumentValue [4];
				__args [0] = new JniArgumentValue (native_p0);
				__args [1] = new JniArgumentValue (native_p1);
				__args [2] = new JniArgumentValue (native_p2);
				__args [3] = new JniArgumentValue (p3);
				var __rm = _members.StaticMethods.InvokeInt32Method (__id, __args);
				return __rm;
			} finally {
				// This copies the Java array back so that writes made by the Java method reach the
				// caller's array, then frees the reference. Null inputs are skipped, and it also
				// runs when the call throws.
				if (p0 != null) {
					JNIEnv.CopyArray (native_p0, p0);
					JNIEnv.DeleteLocalRef (native_p0);
				}
				if (p1 != null) {
					JNIEnv.CopyArray (native_p1, p1);
					JNIEnv.DeleteLocalRef (native_p1);
				}
				if (p2 != null) {
					JNIEnv.CopyArray (native_p2, p2);
					JNIEnv.DeleteLocalRef (native_p2);
				}
			}
		}

		[global::Android.Runtime.Register ("send", "(Ljava/lang/String;Ljava/lang/String;)I", "")]
		public static unsafe int Send (string ssid, string password)
		{
			const string __id = "send.(Ljava/lang/String;Ljava/lang/String;)I";
			// Both strings become java.lang.String local references that the finally block must
			// free.
			IntPtr native_ssid = JNIEnv.NewString (ssid);
			IntPtr native_password = JNIEnv.NewString (password);
			try {
				var __args = stackalloc JniArgumentValue [2];
				__args [0] = new JniArgumentValue (native_ssid);
				__args [1] = new JniArgumentValue (native_password);
				var __rm = _members.StaticMethods.InvokeInt32Method (__id, __args);
				return __rm;
			} finally {
				// The finally block frees the references even if the Java method throws, so
				// repeated calls do not build up local references.
				JNIEnv.DeleteLocalRef (native_ssid);
				JNIEnv.DeleteLocalRef (native_password);
			}
		}

		[global::Android.Runtime.Register ("send", "(Ljava/lang/String;Ljava/lang/String;I)I", "")]
		public static unsafe int Send (string ssid, string password, int ip)
		{
			// The int is passed by value as the third Java parameter, so it needs no conversion or
			// cleanup.
			const string __id = "send.(Ljava/lang/String;Ljava/lang/String;I)I";
			IntPtr native_ssid = JNIEnv.NewString (ssid);
			IntPtr native_password = JNIEnv.NewString (password);
			try {
				var __args = stackalloc JniArgumentValue [3];
				__args [0] = new JniArgumentValue (native_ssid);
				__args [1] = new JniArgumentValue (native_password);
				__args [2] = new JniArgumentValue (ip);
				var __rm = _members.StaticMethods.InvokeInt32Method (__id, __args);
				return __rm;
			} finally {
				JNIEnv.DeleteLocalRef (native_ssid);
				JNIEnv.DeleteLocalRef (native_password);
			}
		}

		[global::Android.Runtime.Register ("send", "(Ljava/lang/String;Ljava/lang/String;ILjava/lang/String;)I", "")]
		public static unsafe int Send (string ssid, string password, int ip, string encryptionKey)
		{
			const string __id = "send.(Ljava/lang/String;Ljava/lang/String;ILjava/lang/String;)I";
			IntPtr native_ssid = JNIEnv.NewString (ssid);
			IntPtr native_password = JNIEnv.NewString (password);
			IntPtr native_encryptionKey = JNIEnv.NewString (encryptionKey);
			try {
				var __args = stackalloc JniArgumentValue [4];
				__args [0] = new JniArgumentValue (native_ssid);
				__args [1] = new JniArgumentValue (native_password);
				__args [2] = new JniArgumentValue (ip);
				__args [3] = new JniArgumentValue (native_encryptionKey);
				// The slot order must follow the signature in the key, with the int before the
				// last string, or the call resolves to the wrong arguments.
				var __rm = _members.StaticMethods.InvokeInt32Method (__id, __args);
				return __rm;
			} finally {
				JNIEnv.DeleteLocalRef (native_ssid);
				JNIEnv.DeleteLocalRef (native_password);
				JNIEnv.DeleteLocalRef (native_encryptionKey);
			}
		}

	}
}
