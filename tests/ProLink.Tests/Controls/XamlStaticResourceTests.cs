/*
 * One test reads ProLink.sln for its project files, keeps the WPF projects, and lists each
 * project's .xaml files on disk. It skips bin and obj, files that lie inside another WPF project's
 * folder, and Page or ApplicationDefinition Remove entries that are not included again. For each
 * file it gathers the keys the file asks for, through StaticResource markup in any attribute or
 * through StaticResource elements. A key counts as missing when neither the file's own keys,
 * merged dictionaries included, nor App.xaml's keys define it. All misses go into one failure
 * message, so a single run lists every one.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Xunit;

namespace ProLink.Tests.Controls
{
    /// <summary>
    /// The XAML the solution compiles (each WPF project's .xaml files less its Page Remove entries), read as XML:
    /// every key a file asks for by StaticResource is defined in that file (or a dictionary it merges) or in the
    /// application dictionary the start's App.xaml merges, so no screen throws on load for want of a resource.
    /// </summary>
    public class XamlStaticResourceTests
    {
        private static readonly XNamespace X = "http://schemas.microsoft.com/winfx/2006/xaml";
        /// <summary>
        /// Captures the key of {StaticResource Key} or {StaticResource ResourceKey=Key}; for
        /// {StaticResource ResourceKey=Foo} the capture is Foo. The key ends at whitespace, a comma
        /// or a brace, so a key containing spaces or a nested markup extension does not match.
        /// </summary>
        private static readonly Regex StaticResource = new Regex(@"\{StaticResource\s+(?:ResourceKey=)?([^{}\s,]+)\s*\}");

        private static string RepositoryPath([CallerFilePath] string thisFile = "")
        {
            return Path.GetFullPath(Path.Combine(Path.GetDirectoryName(thisFile), "..", "..", ".."));
        }

        /// <summary>
        /// Maps each assembly name to its .csproj path. It takes every quoted .csproj path in the
        /// solution file, turns backslashes into slashes, and keys the path by the project's
        /// AssemblyName, or by the file name when there is none. Two projects with the same key
        /// make ToDictionary throw.
        /// </summary>
        private static Dictionary<string, string> ProjectsByAssembly()
        {
            string root = RepositoryPath();
            return File.ReadAllLines(Path.Combine(root, "ProLink.sln"))
                .Select(line => Regex.Match(line, "\"([^\"]+\\.csproj)\"")).Where(m => m.Success)
                .Select(m => Path.Combine(root, m.Groups[1].Value.Replace('\\', '/')))
                .ToDictionary(p => (string)XDocument.Load(p).Descendants("AssemblyName").FirstOrDefault() ?? Path.GetFileNameWithoutExtension(p));
        }

        /// <summary>The keys a dictionary file defines, with those of the dictionaries it merges by Source.</summary>
        private static IEnumerable<string> Keys(string file, Dictionary<string, string> projects)
        {
            XDocument xaml = XDocument.Load(file);
            // Every x:Key anywhere in the file counts, not only those at the top level of its
            // resources.
            var keys = xaml.Descendants().Select(e => (string)e.Attribute(X + "Key")).Where(k => k != null).ToList();
            foreach (string source in xaml.Descendants().Where(e => e.Name.LocalName == "ResourceDictionary")
                         .Select(e => (string)e.Attribute("Source")).Where(s => s != null))
            {
                // A source of the form /Assembly;component/path resolves against the folder of
                // that assembly's project; any other source is taken relative to this file. For
                // example, /ProLink.Controls;component/Themes/X.xaml joins Themes/X.xaml to the
                // folder of the project mapped to ProLink.Controls.
                Match m = Regex.Match(source, "^/([^;]+);component/(.+)$");
                keys.AddRange(Keys(m.Success ? Path.Combine(Path.GetDirectoryName(projects[m.Groups[1].Value]), m.Groups[2].Value)
                                             : Path.Combine(Path.GetDirectoryName(file), source), projects));
            }
            return keys;
        }

        private static IEnumerable<string> CompiledXaml(Dictionary<string, string> projects)
        {
            // A project counts as WPF only when its first UseWPF element reads exactly true.
            var wpfProjects = projects.Values.Where(p => (string)XDocument.Load(p).Descendants("UseWPF").FirstOrDefault() == "true").ToList();
            foreach (string project in wpfProjects)
            {
                string dir = Path.GetDirectoryName(project);
                XDocument csproj = XDocument.Load(project);
                // Collects the paths in the given attribute of Page and ApplicationDefinition
                // items, splitting semicolon lists and rooting each path at the project folder.
                Func<string, IEnumerable<string>> items = (attribute) => csproj.Descendants().Where(e => e.Name.LocalName == "Page" || e.Name.LocalName == "ApplicationDefinition")
                    .Select(e => (string)e.Attribute(attribute)).Where(v => v != null)
                    .SelectMany(v => v.Split(';')).Select(v => Path.Combine(dir, v.Replace('\\', '/')));
                // A path that is removed and then included again is still compiled, so it is
                // dropped from the removal list.
                var removed = items("Remove").Except(items("Include")).ToList();
                foreach (string file in Directory.GetFiles(dir, "*.xaml", SearchOption.AllDirectories))
                {
                    string relative = Path.GetRelativePath(dir, file);
                    // A file under another WPF project's folder belongs to that project and is
                    // checked there, so it is skipped here.
                    bool nested = wpfProjects.Any(p => p != project && file.StartsWith(Path.GetDirectoryName(p) + Path.DirectorySeparatorChar));
                    if (nested || relative.StartsWith("bin" + Path.DirectorySeparatorChar) || relative.StartsWith("obj" + Path.DirectorySeparatorChar)
                        || removed.Any(r => r == file || (r.EndsWith("**") && file.StartsWith(r.TrimEnd('*')))))
                    {
                        continue;
                    }
                    yield return file;
                }
            }
        }

        [Fact]
        public void EveryStaticResourceKey_IsDefinedInItsFileOrTheApplicationDictionary()
        {
            Dictionary<string, string> projects = ProjectsByAssembly();
            // App.xaml's keys, merged dictionaries included, form the application-wide set that
            // every file may use.
            var application = new HashSet<string>(Keys(Path.Combine(RepositoryPath(), "ProLink", "src", "App.xaml"), projects));

            var missing = new List<string>();
            foreach (string file in CompiledXaml(projects))
            {
                XDocument xaml = XDocument.Load(file);
                var own = new HashSet<string>(Keys(file, projects));
                var asked = xaml.Descendants().SelectMany(e => e.Attributes()).SelectMany(a => StaticResource.Matches(a.Value).Select(m => m.Groups[1].Value))
                    .Concat(xaml.Descendants().Where(e => e.Name.LocalName == "StaticResource").Select(e => (string)e.Attribute("ResourceKey")));
                // Distinct within each file, so a key asked for several times in one file is
                // reported once, as its repository-relative path and the key.
                missing.AddRange(asked.Where(k => !own.Contains(k) && !application.Contains(k))
                    .Select(k => Path.GetRelativePath(RepositoryPath(), file) + ": " + k).Distinct());
            }
            Assert.True(missing.Count == 0, string.Join("\n", missing));
        }
    }
}
