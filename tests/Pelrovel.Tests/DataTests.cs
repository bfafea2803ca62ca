/*
 * Checks that the entity classes of RalviniaEntity, the embedded CSDL, SSDL and MSL resources and
 * the SQL creation script agree column for column, and tests date helpers and the task box rules.
 * EntitySets reflects each ObjectSet<> property into a list of Column records, and both schema
 * tests compare against it. EdmTypes turns each column's CLR type into the type names allowed on
 * each side. The tests share no mutable state.
 */
using System;
using System.Collections.Generic;
using System.Data.Objects;
using System.Data.Objects.DataClasses;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Pelrovel.DataAccess;
using Pelrovel.DataAccess.Common;
using Pelrovel.DataAccess.Util;
using Xunit;

namespace Pelrovel.Tests
{
    public class DataTests
    {
        /// <summary>
        /// Keys are non-nullable CLR types. A mapped property of any other type, such as DateTime,
        /// makes the lookups in both schema tests throw KeyNotFoundException.
        /// </summary>
        private static readonly Dictionary<Type, string[]> EdmTypes = new Dictionary<Type, string[]>
        {
            // CLR type of a mapped property -> { CSDL type, store types allowed in the SSDL and the SQL script }
            { typeof(string), new[] { "String", "nvarchar", "ntext" } },
            { typeof(long), new[] { "Int64", "bigint" } },
            { typeof(int), new[] { "Int32", "int" } },
            { typeof(bool), new[] { "Boolean", "bit" } },
            { typeof(Guid), new[] { "Guid", "uniqueidentifier" } },
            { typeof(decimal), new[] { "Decimal", "numeric" } },
        };

        /// <summary>
        /// One scalar property of an entity class. Nullable comes from the EDM attribute, not from
        /// whether the CLR type is Nullable&lt;T&gt;.
        /// </summary>
        private class Column
        {
            public string Name;
            public Type ClrType;
            public bool Nullable;
            public bool Key;
        }

        // Every entity set of RalviniaEntity with the mapped properties of its class.
        private static Dictionary<string, List<Column>> EntitySets()
        {
            // Keyed by property name, so two ObjectSet properties can't share a name; 705 also
            // requires each set to be named after its entity type.
            return typeof(RalviniaEntity).GetProperties()
                .Where(p => p.PropertyType.IsGenericType && p.PropertyType.GetGenericTypeDefinition() == typeof(ObjectSet<>))
                .ToDictionary(p => p.Name, p =>
                {
                    Type entity = p.PropertyType.GetGenericArguments()[0];
                    // Single fails the test if an entity class has no EdmEntityType attribute.
                    var type = (EdmEntityTypeAttribute)entity.GetCustomAttributes(typeof(EdmEntityTypeAttribute), false).Single();
                    Assert.Equal("RalviniaModel", type.NamespaceName);
                    Assert.Equal(p.Name, type.Name);
                    // Only properties with EdmScalarPropertyAttribute count, so navigation
                    // properties are left out of every comparison.
                    return entity.GetProperties()
                        .Select(prop => new { prop, attr = (EdmScalarPropertyAttribute)prop.GetCustomAttributes(typeof(EdmScalarPropertyAttribute), false).SingleOrDefault() })
                        .Where(x => x.attr != null)
                        .Select(x => new Column
                        {
                            Name = x.prop.Name,
                            ClrType = Nullable.GetUnderlyingType(x.prop.PropertyType) ?? x.prop.PropertyType,
                            Nullable = x.attr.IsNullable,
                            Key = x.attr.EntityKeyProperty
                        })
                        .ToList();
                });
        }

        private static XElement ModelResource(string name)
        {
            using (Stream stream = typeof(RalviniaEntity).Assembly.GetManifestResourceStream(name))
            {
                // A wrong resource name gives a null stream and fails here, before XDocument.Load.
                Assert.NotNull(stream);
                return XDocument.Load(stream).Root;
            }
        }

        private static bool IsNullable(XElement property)
        {
            // Only the exact value "false" means not nullable; a missing attribute counts as
            // nullable.
            return (string)property.Attribute("Nullable") != "false";
        }

        [Fact]
        public void ModelResourcesMatchTheEntityClassesPropertyForProperty()
        {
            Dictionary<string, List<Column>> sets = EntitySets();
            // The entity set count is fixed, so adding or removing a set means changing 19.
            Assert.Equal(19, sets.Count);
            XElement csdl = ModelResource("RalviniaModel.csdl");
            XElement ssdl = ModelResource("RalviniaModel.ssdl");
            XElement msl = ModelResource("RalviniaModel.msl");
            // Namespaces are read from each root, so the test doesn't depend on which EDM schema
            // namespace the files use.
            XNamespace c = csdl.Name.Namespace, s = ssdl.Name.Namespace, m = msl.Name.Namespace;

            Assert.Equal("RalviniaModel", (string)csdl.Attribute("Namespace"));
            Assert.Equal("System.Data.SqlServerCe.4.0", (string)ssdl.Attribute("Provider"));
            XElement container = csdl.Element(c + "EntityContainer");
            Assert.Equal("RalviniaEntity", (string)container.Attribute("Name"));
            // Sorting both sides makes XML element order irrelevant while still requiring the very
            // same set names.
            Assert.Equal(sets.Keys.OrderBy(k => k), container.Elements(c + "EntitySet").Select(e => (string)e.Attribute("Name")).OrderBy(k => k));
            Assert.Equal(sets.Keys.OrderBy(k => k), ssdl.Element(s + "EntityContainer").Elements(s + "EntitySet").Select(e => (string)e.Attribute("Name")).OrderBy(k => k));

            foreach (var set in sets)
            {
                Assert.Equal("RalviniaModel." + set.Key, (string)container.Elements(c + "EntitySet").Single(e => (string)e.Attribute("Name") == set.Key).Attribute("EntityType"));
                XElement conceptual = csdl.Elements(c + "EntityType").Single(e => (string)e.Attribute("Name") == set.Key);
                XElement store = ssdl.Elements(s + "EntityType").Single(e => (string)e.Attribute("Name") == set.Key);
                // Single requires exactly one mapping fragment per set, so each entity maps to
                // exactly one table.
                XElement fragment = msl.Descendants(m + "EntitySetMapping").Single(e => (string)e.Attribute("Name") == set.Key)
                    .Descendants(m + "MappingFragment").Single();
                Assert.Equal(set.Key, (string)fragment.Attribute("StoreEntitySet"));

                // Single fails for an entity with a composite key or with none.
                string key = set.Value.Single(col => col.Key).Name;
                Assert.Equal(key, (string)conceptual.Element(c + "Key").Element(c + "PropertyRef").Attribute("Name"));
                Assert.Equal(key, (string)store.Element(s + "Key").Element(s + "PropertyRef").Attribute("Name"));
                // Equal counts, together with each column being found at 773, mean the names on
                // both sides match with no extras.
                Assert.Equal(set.Value.Count, conceptual.Elements(c + "Property").Count());
                Assert.Equal(set.Value.Count, store.Elements(s + "Property").Count());
                Assert.Equal(set.Value.Count, fragment.Elements(m + "ScalarProperty").Count());

                foreach (Column col in set.Value)
                {
                    string where = set.Key + "." + col.Name;
                    string[] types = EdmTypes[col.ClrType];
                    XElement cp = conceptual.Elements(c + "Property").SingleOrDefault(e => (string)e.Attribute("Name") == col.Name);
                    XElement sp = store.Elements(s + "Property").SingleOrDefault(e => (string)e.Attribute("Name") == col.Name);
                    Assert.True(cp != null && sp != null, where);
                    // The conceptual type must be the first entry exactly, and the store type any
                    // of the rest: a string column is String in the CSDL and nvarchar or ntext in
                    // the SSDL.
                    Assert.True(types[0] == (string)cp.Attribute("Type"), where);
                    Assert.True(types.Skip(1).Contains((string)sp.Attribute("Type")), where);
                    Assert.True(col.Nullable == IsNullable(cp) && col.Nullable == IsNullable(sp), where);
                    // The store column must have the same name as the property.
                    Assert.True(fragment.Elements(m + "ScalarProperty").Any(e => (string)e.Attribute("Name") == col.Name && (string)e.Attribute("ColumnName") == col.Name), where);
                }
            }
        }

        [Fact]
        public void DatabaseScriptCreatesEveryTableAndColumnAndTheRowsTheAppReads()
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            // Walks up from the test's base directory to the one holding Pelrovel.sln. At the
            // filesystem root GetDirectoryName returns null and the loop ends.
            while (dir != null && !File.Exists(Path.Combine(dir, "Pelrovel.sln")))
            {
                dir = Path.GetDirectoryName(dir);
            }
            Assert.NotNull(dir);
            string script = File.ReadAllText(Path.Combine(dir, "Pelrovel", "db", "ralvinia.sql"));

            // Each table runs from CREATE TABLE [Name] ( to a line ")" followed by GO; the lazy
            // .*? stops at the first such end. A column line such as [Title] nvarchar(200) NOT
            // NULL, gives Title, type nvarchar and Nullable false. Lines not in that form are
            // ignored, and duplicate table or column names throw in ToDictionary.
            var tables = Regex.Matches(script, @"CREATE TABLE \[(\w+)\] \((.*?)\n\)\r?\nGO", RegexOptions.Singleline).Cast<Match>()
                .ToDictionary(t => t.Groups[1].Value, t => Regex.Matches(t.Groups[2].Value, @"^\s*\[(\w+)\] (\w+)(?:\([\d,]+\))?[^,\n]*?(NOT NULL|NULL),?$", RegexOptions.Multiline).Cast<Match>()
                    .ToDictionary(col => col.Groups[1].Value, col => new { Type = col.Groups[2].Value, Nullable = col.Groups[3].Value == "NULL" }));
            foreach (var set in EntitySets())
            {
                Assert.True(tables.ContainsKey(set.Key), set.Key);
                // Equal counts catch extra columns in the script. A column missing from the script
                // throws KeyNotFoundException at 802.
                Assert.Equal(set.Value.Count, tables[set.Key].Count);
                foreach (Column col in set.Value)
                {
                    var sqlColumn = tables[set.Key][col.Name];
                    Assert.True(EdmTypes[col.ClrType].Skip(1).Contains(sqlColumn.Type) && sqlColumn.Nullable == col.Nullable, set.Key + "." + col.Name);
                }
            }

            // DBUpgrader splits Registry.DBVersion; at 4.1.33 no upgrader alters the new database.
            Assert.Matches(@"INSERT INTO \[Registry\] \([^)]*\[DBVersion\][^)]*\) VALUES \([^)]*'4\.1\.33'", script);
            // The system boxes the services and the sidebar look up by Type.
            foreach (string type in new[] { "inbox", "today", "next", "tomorrow", "scheduled", "someday", "waiting", "completed", "trash", "doitnow" })
            {
                // The quoted type must appear on the same line as INSERT INTO [Box].
                Assert.Matches(@"INSERT INTO \[Box\] [^\n]*'" + type + "'", script);
            }
        }

        [Fact]
        public void DateUtilsConvertsBetweenDatesAndStoredMilliseconds()
        {
            var utc = new DateTime(2020, 1, 2, 3, 4, 5, DateTimeKind.Utc);
            // 2020-01-02 03:04:05 UTC is 1,577,934,245 seconds after the Unix epoch, so the stored
            // value counts milliseconds from that epoch.
            Assert.Equal(1577934245000L, utc.TotalMilliseconds());
            Assert.Equal(utc, DateUtils.ConvertToDateTime(1577934245000L).ToUniversalTime());
            // DateTime.MinValue is stored as 0, not as a negative count.
            Assert.Equal(0L, DateTime.MinValue.TotalMilliseconds());
            Assert.Equal(new DateTime(2020, 1, 2), new DateTime(2020, 1, 2, 23, 59, 59).GetYMD());
            Assert.Equal(DateUtils.TotalMilliseconds(DateTime.Today), DateUtils.StartOfTodayMills());
        }

        [Fact]
        public void DateUtilsBoxRangesCountDaysFromToday()
        {
            DateTime today = DateTime.Today;
            Assert.Equal(today, DateUtils.GetBoxStartAt("today", DayOfWeek.Monday));
            Assert.Equal(today.AddDays(1).AddMilliseconds(-1), DateUtils.GetBoxEndAt("today", DayOfWeek.Monday));
            // "2:5" covers days 2 to 5 after today: it starts at today plus 2 and ends 1 ms before
            // today plus 6.
            Assert.Equal(today.AddDays(2), DateUtils.GetBoxStartAt("2:5", DayOfWeek.Monday));
            Assert.Equal(today.AddDays(6).AddMilliseconds(-1), DateUtils.GetBoxEndAt("2:5", DayOfWeek.Monday));
            // An empty range string gives DateTime.MinValue.
            Assert.Equal(DateTime.MinValue, DateUtils.GetBoxEndAt("", DayOfWeek.Monday));
            // A Sunday belongs to the week that began the Monday before.
            Assert.Equal(new DateTime(2021, 3, 1), DateUtils.StartOfWeek(new DateTime(2021, 3, 7, 10, 0, 0), DayOfWeek.Monday));
            // Sunday 15:00 of the current Monday-based week still counts as the same week.
            Assert.True(DateUtils.AtSameWeek(DateUtils.StartOfWeek(today, DayOfWeek.Monday).AddDays(6).AddHours(15)));
            // 2020 is a leap year, so February ends on the 29th.
            Assert.Equal(new DateTime(2020, 2, 29), DateUtils.EndOfMonth(new DateTime(2020, 2, 10)));
        }

        [Fact]
        public void SetTaskBoxMovesATaskIntoTheBoxItWasDroppedOn()
        {
            var task = Task.CreateTask(Guid.NewGuid());
            // A task whose box nobody chose is the inbox's, also by name (the language key the
            // quick-add dialog shows).
            Assert.Equal("Inbox", task.BoxType.ToString());
            task.Attribute = Attributes.inbox.ToString();
            Assert.True(task.IsInInboxBox);

            task.SetTaskBox(new Pelrovel.im.Model.Box { BoxType = BoxTypes.Today });
            // Moving a task into Today sets Attribute to "plan" and StartAt to midnight today in
            // stored milliseconds.
            Assert.Equal("plan", task.Attribute);
            Assert.Equal(DateUtils.StartOfTodayMills(), task.StartAt);
            Assert.True(task.IsInTodayBox);
            Assert.False(task.IsInTomorrowBox);

            // A task that lasts an hour still lasts an hour once moved to tomorrow.
            task.EndAt = task.StartAt + 3600000;
            task.SetTaskBox(new Pelrovel.im.Model.Box { BoxType = BoxTypes.Tomorrow });
            Assert.Equal(DateUtils.StartOfTomorrowMills(), task.StartAt);
            // 3,600,000 ms is one hour, so the duration stays the same when the start moves to
            // tomorrow.
            Assert.Equal(DateUtils.StartOfTomorrowMills() + 3600000, task.EndAt);
            Assert.True(task.IsInTomorrowBox);
            Assert.False(task.IsInTodayBox);

            task.SetTaskBox(new Pelrovel.im.Model.Box { BoxType = BoxTypes.Scheduled });
            Assert.Equal(DateUtils.StartOfDayAfterTomorrowMills(), task.StartAt);
            Assert.True(task.IsInScheduledBox);

            task.EndAt = DateUtils.StartOfTodayMills() - 1;
            task.ProjectId = "p";
            // Moving into the inbox clears the dates and the project, even when the end had
            // already passed.
            task.SetTaskBox(new Pelrovel.im.Model.Box { BoxType = BoxTypes.Inbox });
            Assert.True(task.IsInInboxBox);
            Assert.Equal(0L, task.StartAt);
            Assert.Equal(0L, task.EndAt);
            Assert.Null(task.ProjectId);

            // Dropped on a project, an inbox task joins it and moves on to Next.
            var project = Task.CreateProject(Guid.NewGuid());
            project.UUID = "project-uuid";
            project.Title = "Home";
            project.Status = Default.ACTIVE;
            task.SetTaskBox(Pelrovel.im.Model.Box.BuildBox(project));
            Assert.Equal("project-uuid", task.ProjectId);
            // Joining an active project puts an inbox task in the Next box.
            Assert.True(task.IsInNextBox);
        }

        [Fact]
        public void NuuidJoinsARepeatNumberToTheUuid()
        {
            var task = Task.CreateTask(Guid.NewGuid());
            task.UUID = "u";
            Assert.Equal("u", task.GetNUUID());
            task.RepeatNo = "3";
            // A repeat number is joined to the UUID with an underscore; without one the UUID is
            // used as it is.
            Assert.Equal("u_3", task.GetNUUID());
        }
    }
}
