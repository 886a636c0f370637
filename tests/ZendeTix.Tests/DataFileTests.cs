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
        [Fact]
        public void EveryTextTheAppReadsHasAValue()
        {
            var missing = typeof(AppResources).GetProperties(BindingFlags.Public | BindingFlags.Static)
                .Where(p => p.PropertyType == typeof(string) && string.IsNullOrEmpty((string)p.GetValue(null)))
                .Select(p => p.Name).ToList();
            Assert.Empty(missing);
        }

        [Fact]
        public void EveryRequestTheAppMakesHasAContract()
        {
            ConstantManager.Setup();
            var root = new DirectoryInfo(AppContext.BaseDirectory);
            while (!File.Exists(Path.Combine(root.FullName, "ZendeTix.sln"))) root = root.Parent;
            var names = Directory.EnumerateFiles(Path.Combine(root.FullName, "004_ZendeTixShared", "src"), "*.cs", SearchOption.AllDirectories)
                .SelectMany(f => Regex.Matches(File.ReadAllText(f), @"BusinessService\.Request\(\s*(?:""(\w+)""|nameof\(BusinessPageEnum\.(\w+)\))").Cast<Match>())
                .Select(m => m.Groups[1].Success ? m.Groups[1].Value : m.Groups[2].Value)
                .Distinct().ToList();
            Assert.True(names.Count >= 56, $"found {names.Count} request names");
            Assert.Empty(names.Where(n => ServiceContractList.GetContract(n) == null));
        }
    }
}
