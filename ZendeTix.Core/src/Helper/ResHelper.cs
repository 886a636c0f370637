/*
 * Reads embedded resources and looks up localized strings. The string-path overloads take
 * "AssemblyName;ResourceName", load that assembly and open the named manifest resource. A path
 * without a semicolon fails on nameArr[1]. Localize builds a new ResourceManager from Constants on
 * each call and returns the key on any exception.
 */
using System;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using System.Resources;
using System.Globalization;
using ZendeTix.Core.Configuration;
using Xamarin.Forms;

namespace ZendeTix.Core.Helper
{
    public sealed class ResHelper
    {
        public static string Path
        {
            get
            {
                string platform = Xamarin.Forms.Device.RuntimePlatform;

                if (platform == Xamarin.Forms.Device.Android)
                {
                    // Android gets an "Assets\" prefix; every other platform uses none.
                    return "Assets\\";
                }
                else { 
                    return string.Empty;
                }
            }
        }

        public async static Task<string> ReadResourceAsync(Assembly assembly, string resourceFileName)
        {
            // An unknown resource name gives a null stream, and the StreamReader constructor then
            // throws ArgumentNullException.
            using (Stream stream = assembly.GetManifestResourceStream(resourceFileName))
            using (StreamReader reader = new StreamReader(stream))
            {
                return await reader.ReadToEndAsync();
            }
        }

        public async static Task<string> ReadResourceAsync(string path)
        {
            var nameArr = path.Split(';');
            var assemblyName = new AssemblyName(nameArr[0]);
            Assembly assembly = Assembly.Load(assemblyName);
            var fileName = nameArr[1];
            return await ReadResourceAsync(assembly, fileName);
        }

        /// <summary>
        /// Returns null for an unknown resource; the caller owns and disposes the stream.
        /// </summary>
        public static Stream ReadResourceStream(string path)
        {
            var nameArr = path.Split(';');
            var assemblyName = new AssemblyName(nameArr[0]);
            Assembly assembly = Assembly.Load(assemblyName);
            var fileName = nameArr[1];
            return assembly.GetManifestResourceStream(fileName);
        }

		/// <summary>
		/// 从文本资源中获取当前语言的文本
		/// </summary>
		/// <param name="key"></param>
		/// <returns></returns>
		public static string Localize(string key)
		{
			return Localize(key, Constants.Language);
		}

		public static string Localize(string key, string lang)
		{
			var source = new ResourceManager(Constants.ResourceFile, Constants.ResourceAssembly);

			try
			{
				// A missing key does not throw; GetString returns null. The key fallback only
				// covers failures such as an unknown culture name or a missing resource file.
				return source.GetString(key, new CultureInfo(lang));
			}
			catch
			{
				return key;
			}
		}
    }
}
