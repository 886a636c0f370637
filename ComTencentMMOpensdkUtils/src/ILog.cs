/*
 * Exposes a Java interface to .NET so managed code can call it through the Android runtime; the
 * Register attributes tie the interface and each member to its Java name and JNI signature.
 */
using Android.Runtime;

namespace Com.Tencent.MM.Opensdk.Utils {
	/// <summary>
	/// The third argument names the invoker class the runtime uses to wrap a Java object
	/// implementing this interface when it reaches managed code.
	/// </summary>
	[global::Android.Runtime.Register ("com/tencent/mm/opensdk/utils/ILog", "", "Com.Tencent.MM.Opensdk.Utils.ILogInvoker")]
	public interface ILog : global::Android.Runtime.IJavaObject, global::System.IDisposable {

		/// <summary>
		/// The signature means two Java String parameters and a void return; the connector string
		/// names the handler method in the invoker class and the assembly holding it.
		/// </summary>
		[global::Android.Runtime.Register ("d", "(Ljava/lang/String;Ljava/lang/String;)V", "GetD_Ljava_lang_String_Ljava_lang_String_Handler:Com.Tencent.MM.Opensdk.Utils.ILogInvoker, WeixinPay.Droid")]
		void D (string p0, string p1);

		[global::Android.Runtime.Register ("e", "(Ljava/lang/String;Ljava/lang/String;)V", "GetE_Ljava_lang_String_Ljava_lang_String_Handler:Com.Tencent.MM.Opensdk.Utils.ILogInvoker, WeixinPay.Droid")]
		void E (string p0, string p1);

		[global::Android.Runtime.Register ("i", "(Ljava/lang/String;Ljava/lang/String;)V", "GetI_Ljava_lang_String_Ljava_lang_String_Handler:Com.Tencent.MM.Opensdk.Utils.ILogInvoker, WeixinPay.Droid")]
		void I (string p0, string p1);

		[global::Android.Runtime.Register ("v", "(Ljava/lang/String;Ljava/lang/String;)V", "GetV_Ljava_lang_String_Ljava_lang_String_Handler:Com.Tencent.MM.Opensdk.Utils.ILogInvoker, WeixinPay.Droid")]
		void V (string p0, string p1);

		/// <summary>
		/// As with the members above, the Java name and signature must match the Java interface
		/// exactly for the runtime to resolve the method.
		/// </summary>
		[global::Android.Runtime.Register ("w", "(Ljava/lang/String;Ljava/lang/String;)V", "GetW_Ljava_lang_String_Ljava_lang_String_Handler:Com.Tencent.MM.Opensdk.Utils.ILogInvoker, WeixinPay.Droid")]
		void W (string p0, string p1);
	}
}
