/*
 * Checks that VersionChangerMappings survives a round trip through a settings file, that a file
 * without a saved selection is refused, that built-in formatters sit ahead of the mappings and
 * expand inside mapping values, and that VersionFile picks a reader per project kind. Each test
 * builds its own mappings and temporary files.
 */
using System.IO;
using AlbeFen;
using MilaVia.Classes;
using Xunit;

namespace AimTests
{
    public class MappingsTests
    {
        [Fact]
        public void SavedSelectionLoadsBackTheSameMappingsOptionsAndLists()
        {
            VersionChangerMappings saved = new VersionChangerMappings();
            saved.CreateDefaultMappings();
            // Only a C# entry is given; the null VB and C++ entries must come back null after
            // loading.
            VersionChangerMapping own = new VersionChangerMapping("Own", new csharpStringEntry("AssemblyTitle"), null, null);
            own.Activated = false;
            own.Enabled = true;
            own.ReadOnly = true;
            own.Value = "[%yyyy%].1";
            saved.Add(own);
            saved.MakeBackupFiles = true;
            saved.VersionChangerRootDir = "/projects";
            saved.VersionChangerSelectedFiles.Add("/projects/a.csproj");
            saved.VersionChangerAddedProjects.Add("/projects/b.vbproj");
            // A fresh path, separate from the temporary file GetTempFileName creates.
            string file = Path.GetTempFileName() + ".aimsel";
            saved.SaveToSettings(new MMSettingsHolder(file));

            VersionChangerMappings loaded = new VersionChangerMappings();
            Assert.True(loaded.LoadFromSettings(new MMSettingsHolder(file)));
            // The empty loaded set ends up with every saved entry, built-in formatters included.
            Assert.Equal(saved.Count, loaded.Count);
            VersionChangerMapping fileVersion = loaded.Find("FileVersion");
            // FileVersion's C++ entry is rebuilt with its nested numeric child and that child's
            // FILEVERSION mask, so entry types and nesting survive saving.
            Assert.IsType<CppStringVersionEntry>(fileVersion.CppEntry);
            Assert.IsType<CppNumericEntry>(fileVersion.CppEntry.childEntry);
            Assert.Equal("FILEVERSION", fileVersion.CppEntry.childEntry.mask);
            Assert.IsType<vbStringEntry>(fileVersion.VbEntry);
            // Index 10 counts mappings only: the ten defaults fill 0 to 9, so the appended one
            // lands at 10.
            VersionChangerMapping loadedOwn = loaded.GetMappingAt(10);
            Assert.Equal("Own", loadedOwn.Name);
            Assert.False(loadedOwn.Activated);
            Assert.True(loadedOwn.Enabled && loadedOwn.ReadOnly);
            Assert.Equal("[%yyyy%].1", loadedOwn.Value);
            Assert.Null(loadedOwn.VbEntry);
            Assert.True(loaded.MakeBackupFiles);
            // Never set before saving, so it reads back false.
            Assert.False(loaded.ModifyReadOnlyFiles);
            Assert.Equal("/projects", loaded.VersionChangerRootDir);
            Assert.Equal(new[] { "/projects/a.csproj" }, loaded.VersionChangerSelectedFiles);
            Assert.Equal(new[] { "/projects/b.vbproj" }, loaded.VersionChangerAddedProjects);
        }

        [Fact]
        public void SettingsWithoutASelectionDoNotLoad()
        {
            VersionChangerMappings mappings = new VersionChangerMappings();
            mappings.CreateDefaultMappings();
            // Loading fails and returns false, and the defaults already present stay in place.
            Assert.False(mappings.LoadFromSettings(new MMSettingsHolder(Path.GetTempFileName() + ".settings")));
            Assert.NotNull(mappings.Find("FileVersion"));
        }

        [Fact]
        public void BuiltInFormatersComeFirstAndAreNotMappings()
        {
            VersionChangerMappings mappings = new VersionChangerMappings();
            mappings.CreateDefaultMappings();
            // Index 0 holds a built-in formatter, while GetMappingAt skips those, so its 0 is
            // FileVersion and 10 is past the ten defaults.
            Assert.IsNotType<VersionChangerMapping>(mappings[0]);
            Assert.Equal("FileVersion", mappings.GetMappingAt(0).Name);
            Assert.Null(mappings.GetMappingAt(10));
            // The case-insensitive lookup searches mappings only, so the built-in yyyy formatter
            // is not found.
            Assert.Null(mappings.FindNoCaseSensitive("YYYY"));
            Assert.Equal("ProductVersion", mappings.FindNoCaseSensitive("PRODUCTVERSION").Name);
            mappings.Find("FileVersion").Enabled = true;
            mappings.Find("FileVersion").Value = "[%yyyy%].2";
            // With FileVersion enabled as "[%yyyy%].2", the input expands FileVersion, then its
            // inner yyyy to the current four-digit year, giving year + ".2"; the unknown
            // placeholder is left as written.
            Assert.Equal(System.DateTime.Now.ToString("yyyy") + ".2.[%Unknown%]", mappings.FormatString("[%FileVersion%].[%Unknown%]", null));
        }

        [Fact]
        public void EachProjectKindReadsItsOwnVersionFile()
        {
            SampleProjects projects = new SampleProjects();
            VersionChangerConsole console = new VersionChangerConsole();
            console.Mappings.CreateDefaultMappings();
            // The subclass is chosen from the project file: a C# assembly reader, a VB assembly
            // reader, or a C++ resource reader.
            VersionFile cs = VersionFile.CreateVersionFile(new FileInfo(projects.CsProject), console);
            VersionFile vb = VersionFile.CreateVersionFile(new FileInfo(projects.VbProject), console);
            VersionFile cpp = VersionFile.CreateVersionFile(new FileInfo(projects.CppProject), console);
            Assert.IsType<csharp_assembly_file>(cs);
            Assert.IsType<vb_assembly_file>(vb);
            Assert.IsType<cpp_res_file>(cpp);
            Assert.Equal("1.0.0.0", cs.GetValueFromVersionFile(projects.CsInfo, "ProductVersion"));
            // The VB sample's FileVersion reads as an empty string, not null.
            Assert.Equal("", vb.GetValueFromVersionFile(projects.VbInfo, "FileVersion"));
            Assert.Equal("1.0.0.1", cpp.GetValueFromVersionFile(projects.Rc, "FileVersion"));

            // With no version block left in the .rc file, no version file is created for the C++
            // project and null is returned.
            File.WriteAllText(projects.Rc, "// no version block\n");
            Assert.Null(VersionFile.CreateVersionFile(new FileInfo(projects.CppProject), console));
        }
    }
}
