/*
 * Checks the app's data files against its own source. The first test reads every public static
 * string on AppResources and requires each to be non-empty. It then requires that any of those
 * texts the Shared sources name, from C# or XAML, differ from its key. The second test collects
 * every request name passed to BusinessService.Request and requires a contract for each. Sources
 * finds the solution root by walking up from the test binary's folder and returns the text of all
 * files of the given pattern.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Xunit;
using ZendeTix.Core.Service;
using ZendeTix.Shared.Configuration;
using ZendeTix.Shared.Resx;

namespace ZendeTix.Tests
{
    /// <summary>
    /// The two data files the app reads at run time: the screen texts and the service contracts.
    /// </summary>
    public class DataFileTests
    {
        /// <summary>The text of the app's own files (ZendeTix.Shared's src) of one kind.</summary>
        static string[] Sources(string pattern)
        {
            // Climbs parent folders until one holds ZendeTix.sln. If none does, root turns null
            // and the loop throws.
            var root = new DirectoryInfo(AppContext.BaseDirectory);
            while (!File.Exists(Path.Combine(root.FullName, "ZendeTix.sln"))) root = root.Parent;
            return Directory.EnumerateFiles(Path.Combine(root.FullName, "ZendeTix.Shared", "src"), pattern, SearchOption.AllDirectories).Select(File.ReadAllText).ToArray();
        }

        [Fact]
        public void EveryTextTheAppReadsHasAValueAndEveryShownOneMoreThanItsKey()
        {
            // Static properties are read with a null target. Only string-typed ones count, so
            // ResourceManager-style members are left out.
            var texts = typeof(AppResources).GetProperties(BindingFlags.Public | BindingFlags.Static)
                .Where(p => p.PropertyType == typeof(string)).ToDictionary(p => p.Name, p => (string)p.GetValue(null));
            Assert.Empty(texts.Where(t => string.IsNullOrEmpty(t.Value)).Select(t => t.Key));
            // The capture is the identifier after "AppResources." or after "Translate " /
            // "Translate Text=". For example, "Translate Text=Language_Save" yields Language_Save.
            // Captures that are not text keys are dropped by ContainsKey.
            var shown = Sources("*.cs").Concat(Sources("*.xaml"))
                .SelectMany(s => Regex.Matches(s, @"(?:AppResources\.|Translate (?:Text=)?)(\w+)").Cast<Match>())
                .Select(m => m.Groups[1].Value).Where(texts.ContainsKey).Distinct();
            Assert.Empty(shown.Where(k => texts[k] == k));
        }

        [Fact]
        public void EveryRequestTheAppMakesHasAContract()
        {
            ConstantManager.Setup();
            var names = Sources("*.cs")
                .SelectMany(s => Regex.Matches(s, @"BusinessService\.Request\(\s*(?:""(\w+)""|nameof\(BusinessPageEnum\.(\w+)\))").Cast<Match>())
                .Select(m => m.Groups[1].Success ? m.Groups[1].Value : m.Groups[2].Value)
                .Distinct().ToList();
            // A floor on the count stops a regex that matches nothing from passing the next
            // assertion vacuously.
            Assert.True(names.Count >= 56, $"found {names.Count} request names");
            Assert.Empty(names.Where(n => ServiceContractList.GetContract(n) == null));
        }
    }
}
