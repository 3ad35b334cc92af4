/*
 * Tests the metadata layer against a throwaway configuration tree. The first test writes
 * definition, UI and grid XML files under a unique temp folder and registers a path manager,
 * finder, configuration manager and capturing log in RC. It then checks that a loaded grid merges
 * names and captions from the definition and UI files. It also checks that the validator logs the
 * definition that has no primary key and ends with a report. The second test calls the internal
 * PropertyHelper through reflection to check method segments in value paths.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Torsalin.Common.Querying.Filters;
using Torsalin.Environment;
using Torsalin.Interfaces.Logging;
using Torsalin.MetaData.Configuration;
using Torsalin.MetaData.Configuration.Grid;
using Torsalin.MetaData.Configuration.UI.Visualizers;
using Torsalin.MetaData.Helpers;
using Torsalin.MetaData.Interfaces;
using Torsalin.MetaData.Readers;
using Torsalin.ReferenceCollector;
using Xunit;

namespace ObleNix.Tests.Torsalin
{
    public class MetadataTests
    {
        /// <summary>
        /// Target type for both tests: its assembly-qualified name is written into the definition
        /// files, and its Name carries the path-helper test values.
        /// </summary>
        public class Person { public int Id { get; set; } public string Name { get; set; } }

        /// <summary>
        /// Resolves the configuration folders under Root: DOD and Default are subfolders, the
        /// custom and permission folders are null, and every other path is Root itself.
        /// </summary>
        private class Paths : IPathManager
        {
            public string Root;
            public string ConfigurationDOD { get { return Path.Combine(Root, "DOD"); } }
            public string ConfigurationDefault { get { return Path.Combine(Root, "Default"); } }
            public string ConfigurationCustom { get { return null; } }
            public string ConfigurationPermission { get { return null; } }
            public string TempPath { get { return Root; } }
            public string Templates { get { return Root; } }
            public string ReportTempPath { get { return Root; } }
            public string MyDocuments { get { return Root; } }
            public string GetPath(string name) { return Root; }
        }

        /// <summary>
        /// Keeps Error and Debug texts for assertions and drops Info and Warn; exception overloads
        /// store ToString, with the prefix prepended when one is given. The WCF tests register it
        /// too, so their logging lands in these lists.
        /// </summary>
        internal class CapturingLog : ILog
        {
            public readonly List<string> Errors = new List<string>();
            public readonly List<string> Debugs = new List<string>();
            public void Error(string message) { Errors.Add(message); }
            public void Error(Exception exception) { Errors.Add(exception.ToString()); }
            public void Error(string prefix, Exception exception) { Errors.Add(prefix + exception); }
            public void Error(Exception exception, LogOptions logOptions) { Errors.Add(exception.ToString()); }
            public void Info(string message) { }
            public void Info(string message, params object[] args) { }
            public void Debug(string message) { Debugs.Add(message); }
            /// <summary>
            /// The formatted text is stored, so args must match the placeholders or string.Format
            /// throws.
            /// </summary>
            public void Debug(string message, params object[] args) { Debugs.Add(string.Format(message, args)); }
            public void Warn(string message) { }
            public void Warn(string message, params object[] args) { }
        }

        [Fact]
        public void ConfigurationManagerLoadsGridFromXmlAndValidatorReportsBadDod()
        {
            // A fresh GUID in N format per run keeps this tree apart from every other run.
            var paths = new Paths { Root = Path.Combine(Path.GetTempPath(), "torsalin-md-" + Guid.NewGuid().ToString("N")) };
            Directory.CreateDirectory(paths.ConfigurationDOD);
            // Each consumer folder is created, although only Grid receives a file.
            foreach (var consumer in new[] { "Grid", "Card", "Arrangement" })
                Directory.CreateDirectory(Path.Combine(paths.ConfigurationDefault, consumer));
            File.WriteAllText(Path.Combine(paths.ConfigurationDOD, "person.xml"), @"<DOD Name='Person' NativeName='Человек' Type='" + typeof(Person).AssemblyQualifiedName + @"'>
  <Properties><Property Name='Id' PrimaryKey='true' NativeName='Код'/><Property Name='Name' NativeName='Имя'/></Properties>
</DOD>");
            // Supplies the caption and TextBox visualizer that the grid column and filter are
            // expected to inherit.
            File.WriteAllText(Path.Combine(paths.ConfigurationDOD, "person.UI.xml"), @"<UI Dod='Person'>
  <Properties><Property Name='Id'/><Property Name='Name' Caption='ФИО' IsPreferredForDisplay='true'><Visualizer Name='TextBox'/></Property></Properties>
</UI>");
            // Has no PrimaryKey property, which the validator must report.
            File.WriteAllText(Path.Combine(paths.ConfigurationDOD, "nokey.xml"), @"<DOD Name='NoKey' Type='" + typeof(Person).AssemblyQualifiedName + @"'>
  <Properties><Property Name='Name'/></Properties>
</DOD>");
            // Names only the column and filter property; caption, visualizer and native name are
            // checked against the other two files.
            File.WriteAllText(Path.Combine(paths.ConfigurationDefault, "Grid", "person.xml"), @"<Grids>
  <Grid Dod='Person' Name='Default'><Columns><Column Name='Name'/></Columns><UIFilters><UIFilter Property='Name' Condition='StartsWith'/></UIFilters></Grid>
</Grids>");

            // The previous ILog is saved before the capturing one is registered and is restored in
            // finally, so later tests get it back even when an assertion fails.
            var oldLog = RC.Get<ILog>();
            var log = new CapturingLog();
            RC.Register<ILog>(log);
            RC.Register<IPathManager>(paths);
            RC.Register<IGenUIConfigurationFinder>(new ConfigurationFinder());
            var manager = new ConfigurationManager();
            RC.Register<IGenUIConfigurationManager>(manager);
            try
            {
                // NativeName comes from the definition file and the column caption from the UI
                // file, though neither appears in the grid XML.
                var grid = (GridDefinition)manager.GetConfiguration(ConfigurationConsumerType.Grid, "Person", "Default");
                Assert.Equal("Человек", grid.NativeName);
                Assert.Equal("ФИО", grid.Columns[0].Caption);
                Assert.IsType<TextBoxVisualizer>(grid.Columns[0].Visualizer);
                Assert.Equal(FilterCondition.StartsWith, grid.UIFilters[0].Condition);
                // The filter takes the UI caption of its property, not the raw property name.
                Assert.Equal("ФИО", grid.UIFilters[0].Caption);
                Assert.True(manager.GetDOD("Person").GetPrimaryKeyProperty().Name == "Id");
                // The names match the file names rather than the Name attributes; they are sorted
                // ordinally so the check doesn't depend on the order GetDODs returns, and 'n'
                // sorts before 'p'.
                Assert.Equal(new[] { "nokey", "person" }, Sorted(manager.GetDODs()));

                ConfigurationValidator.Validate();
                // Either spelling of the keyless definition is accepted.
                Assert.Contains(log.Errors, e => e.Contains("NoKey") || e.Contains("nokey"));
                Assert.Contains(log.Errors, e => e.Contains("не указан первичный ключ"));
                // The test relies on the summary report being the last Debug message written
                // during Validate.
                string report = log.Debugs[log.Debugs.Count - 1];
                Assert.Contains("DOD: person", report);
                Assert.Contains("Grid: Person.Default", report);
            }
            finally
            {
                RC.Register<ILog>(oldLog);
            }
        }

        /// <summary>
        /// A path's method segment is called on the object it follows, as GetPropertyTypeByPath
        /// takes its return type; First() still takes a list's first item.
        /// </summary>
        [Fact]
        public void AValuePathCallsAMethodOnAnObjectAndTakesFirstOfAList()
        {
            // PropertyHelper isn't public, so it is found by full name in the metadata assembly
            // and its static non-public methods are invoked by reflection; the trailing true
            // passed to GetValueByPath is the same for every call here.
            var helper = typeof(ConfigurationManager).Assembly.GetType("Torsalin.MetaData.Helpers.PropertyHelper");
            Func<object, Type, string, object> value = (obj, type, path) => helper.GetMethod("GetValueByPath", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static)
                .Invoke(null, new object[] { obj, type, path, true });
            var person = new Person { Id = 7, Name = "  Иванов " };
            // For Name.Trim() the path type is the return type of the final method call.
            Assert.Equal(typeof(string), helper.GetMethod("GetPropertyTypeByPath", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static)
                .Invoke(null, new object[] { typeof(Person), "Name.Trim()" }));
            // Trim is called on the value, so the surrounding spaces are gone; with Id 7,
            // Id.ToString() below gives "7".
            Assert.Equal("Иванов", value(person, typeof(Person), "Name.Trim()"));
            Assert.Equal("7", value(person, typeof(Person), "Id.ToString()"));
            // On a list, First() picks the first person, so its Name keeps the surrounding spaces
            // because no Trim is applied.
            Assert.Equal("  Иванов ", value(new List<Person> { person, new Person() }, typeof(List<Person>), "First().Name"));
        }

        /// <summary>
        /// Sorts the given list in place with ordinal comparison and returns it as an array for
        /// element-wise comparison with a string array.
        /// </summary>
        private static string[] Sorted(List<string> names)
        {
            names.Sort(StringComparer.Ordinal);
            return names.ToArray();
        }
    }
}
