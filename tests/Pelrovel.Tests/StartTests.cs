using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Xml.Linq;
using Pelrovel.DataAccess.Common;
using Pelrovel.im.Utility;
using Xunit;

namespace Pelrovel.Tests
{
    public class StartTests
    {
        private static string RepoRoot()
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            while (dir != null && !File.Exists(Path.Combine(dir, "Pelrovel.sln")))
            {
                dir = Path.GetDirectoryName(dir);
            }
            Assert.NotNull(dir);
            return dir;
        }

        // App.Message, ResourceHandler.GetMessage and FindResource throw or show the bare key when a
        // key is missing, so every key the code names must be in the English dictionary that App.xaml
        // merges and every other culture falls back to.
        [Fact]
        public void EveryKeyTheCodeLooksUpIsInTheEnglishDictionary()
        {
            string root = RepoRoot();
            XNamespace x = "http://schemas.microsoft.com/winfx/2006/xaml";
            var dictionary = XDocument.Load(Path.Combine(root, "Pelrovel", "src", "im", "Presentation", "Resource", "StringResource.en-US.xaml"));
            var keys = new HashSet<string>(dictionary.Root.Elements().Select(e => (string)e.Attribute(x + "Key")));

            var wanted = new HashSet<string>();
            var lookup = new Regex("(?:\\bMessage|GetMessage|[^y]FindResource)\\(\\s*\"([^\"]+)\"");
            var groupTitle = new Regex("\"(GroupTitle\\w+)\"");
            foreach (string dir in new[] { "Pelrovel", "Ralvinia.Resources" })
            {
                foreach (string file in Directory.GetFiles(Path.Combine(root, dir, "src"), "*.cs", SearchOption.AllDirectories))
                {
                    string code = File.ReadAllText(file);
                    foreach (Match m in lookup.Matches(code))
                    {
                        wanted.Add(m.Groups[1].Value);
                    }
                    foreach (Match m in groupTitle.Matches(code))
                    {
                        wanted.Add(m.Groups[1].Value);
                    }
                }
            }
            // Keys handed to App.Message from arrays and enum names.
            wanted.UnionWith(AdvancedFilterCommonData.Options_Language);
            wanted.UnionWith(AdvancedFilterCommonData.InOrExclude_Language);
            wanted.UnionWith(AdvancedFilterCommonData.FinderTime_Language);
            wanted.UnionWith(AdvancedFilterCommonData.GroupOptions_Language);
            wanted.UnionWith(AdvancedFilterCommonData.OrderOptions_language);
            wanted.UnionWith(AdvancedFilterCommonData.Order2Options_language);
            wanted.UnionWith(Enum.GetNames(typeof(PriorityEnum)));
            wanted.UnionWith(new[] { BoxTypes.Inbox, BoxTypes.Today, BoxTypes.Tomorrow, BoxTypes.Next, BoxTypes.Scheduled, BoxTypes.Someday, BoxTypes.Waiting, BoxTypes.Completed, BoxTypes.Trash }.Select(b => b.ToString()));
            wanted.Add("Theme_" + "End");

            Assert.Empty(wanted.Where(k => !keys.Contains(k)).OrderBy(k => k));
        }

        // The hotkeys are stored as "Ctrl+Shift+M" (the defaults MainWindow writes and the form the
        // setting view records) and turned into the Keys that MainWindow registers.
        [Fact]
        public void StoredHotKeysTurnIntoTheirKeys()
        {
            Assert.Equal(new[] { Keys.Control, Keys.Shift, Keys.M }, UtilityMethods.GetKeys("Ctrl+Shift+M").ToArray());
            Assert.Equal(new[] { Keys.Control, Keys.Alt, Keys.Shift, Keys.D1 }, UtilityMethods.GetKeys("Ctrl+Alt+Shift+D1").ToArray());
        }
    }
}
