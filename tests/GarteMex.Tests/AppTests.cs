using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Resources;
using System.Xml.Linq;
using GarteMex.Logic.Controls;
using Xunit;

namespace GarteMex.Tests
{
    public class AppTests
    {
        /// <summary>
        /// WPF resolves App.xaml's StartupUri and merged dictionary Sources against the place App.xaml
        /// is compiled to, so each must name BAML that the build holds, or the program does not start.
        /// </summary>
        [Fact]
        public void AppXamlUrisNameCompiledBamlFromWhereAppXamlIsCompiled()
        {
            var names = new List<string>();
            using (var stream = typeof(ControlType).Assembly.GetManifestResourceStream("GarteMex.g.resources"))
            using (var reader = new ResourceReader(stream))
            {
                var entry = reader.GetEnumerator();
                while (entry.MoveNext()) names.Add((string)entry.Key);
            }
            var app = new Uri("pack://app/" + names.Single(n => Path.GetFileName(n) == "app.baml"));

            var dir = new DirectoryInfo(AppContext.BaseDirectory);
            while (!File.Exists(Path.Combine(dir.FullName, "GarteMex.sln"))) dir = dir.Parent;
            var xaml = XDocument.Load(Path.Combine(dir.FullName, "001_GarteMex", "src", "App.xaml"));
            var sources = xaml.Descendants().Select(e => (string)e.Attribute("Source")).Where(s => s != null);

            foreach (var uri in sources.Prepend(xaml.Root.Attribute("StartupUri").Value))
                Assert.Contains(Path.ChangeExtension(new Uri(app, uri).AbsolutePath.TrimStart('/').ToLowerInvariant(), ".baml"), names);
        }
    }
}
