/*
 * Hooks package-to-type mappings into the Android runtime type manager and resolves Java type
 * names to managed types.
 */
using System;
using Android.Runtime;

namespace Java.Interop {

	partial class __TypeRegistrations {

		public static void RegisterPackages ()
		{
			// Both arrays are empty, so no packages are registered.
			TypeManager.RegisterPackages (
					new string[]{
					},
					new Converter<string, Type>[]{
					});
		}

		static Type Lookup (string[] mappings, string javaType)
		{
			var managedType = TypeManager.LookupTypeMapping (mappings, javaType);
			// Returns null when no mapping exists.
			if (managedType == null)
				return null;
			return Type.GetType (managedType);
		}
	}
}
