/*
 * Reads the assembly version from the IVersion implementation resolved through XLabs Resolver and,
 * for four-part versions, appends a build timestamp.
 */
using System;
using ZendeTix.Core.Interface;
using XLabs.Ioc;
namespace ZendeTix.Core.Helper
{
    public class AppVersionHelper
    {
        public static string GetVersionWithDate() {
            string version = Resolver.Resolve<IVersion>().GetAssemblyVersion();
            // Versions with other part counts come back unchanged; long.Parse throws on
            // non-numeric parts.
            if (version.Split('.').Length == 4) {
                DateTime t = new DateTime(2000, 1, 1);
                // The third part adds whole days and the fourth adds two-second steps, so 900 adds
                // 1800 seconds, shown as 00:30.
                t = t.Add(new TimeSpan(TimeSpan.TicksPerDay * long.Parse(version.Split('.')[2]) + TimeSpan.TicksPerSecond * 2 * long.Parse(version.Split('.')[3])));
                return string.Format("{0} ({1})", version, t.ToString("yyMMdd HH:mm"));
            }
            return version;
        }

        public static string GetVersion()
        {
            return Resolver.Resolve<IVersion>().GetAssemblyVersion();
        }

		public static int GetVersionCode()
		{
			return Resolver.Resolve<IVersion>().GetAssemblyVersionCode();
		}
    }
}
