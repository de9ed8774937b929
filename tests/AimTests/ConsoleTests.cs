/*
 * End-to-end tests of the Aim console program. Each test builds a fresh SampleProjects folder,
 * runs Aim.exe under mono with command-line arguments, and checks both the console or log output
 * and the version files on disk. The path tests update every project under a folder or a single
 * project. The selection test saves a VersionChangerMappings with SaveToSettings for Aim to load.
 * The theory checks that bad arguments print a message plus the usage text and leave the files'
 * text unchanged.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using AlbeFen;
using MilaVia.Classes;
using MilaVia.Dialogs;
using MilaVia.Types;
using Xunit;

namespace AimTests
{
    /// <summary>
    /// A folder holding a C#, a VB and a C++ project, each with its version file.
    /// </summary>
    public class SampleProjects
    {
        /// <summary>
        /// A new GUID per instance. xUnit creates a new test class instance for each test, so tests
        /// do not share files.
        /// </summary>
        public readonly string Root = Path.Combine(Path.GetTempPath(), "aim-" + Guid.NewGuid().ToString("N"));
        public string CsProject { get { return Path.Combine(Root, "cs", "x.csproj"); } }
        public string VbProject { get { return Path.Combine(Root, "vb", "x.vbproj"); } }
        public string CppProject { get { return Path.Combine(Root, "cpp", "x.vcxproj"); } }
        public string CsInfo { get { return Path.Combine(Root, "cs", "Properties", "AssemblyInfo.cs"); } }
        public string VbInfo { get { return Path.Combine(Root, "vb", "My Project", "AssemblyInfo.vb"); } }
        public string Rc { get { return Path.Combine(Root, "cpp", "x.rc"); } }

        public SampleProjects()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(CsInfo));
            Directory.CreateDirectory(Path.GetDirectoryName(VbInfo));
            Directory.CreateDirectory(Path.GetDirectoryName(Rc));
            foreach (string project in new[] { CsProject, VbProject, CppProject })
                File.WriteAllText(project, "<Project></Project>");
            // The C# file has both version attributes but no AssemblyCompany. The VB file lacks
            // AssemblyFileVersion, so the path test's check on it needs Aim to add that attribute.
            File.WriteAllText(CsInfo, "using System.Reflection;\n[assembly: AssemblyTitle(\"x\")]\n[assembly: AssemblyVersion(\"1.0.0.0\")]\n[assembly: AssemblyFileVersion(\"1.0.0.0\")]\n");
            File.WriteAllText(VbInfo, "Imports System.Reflection\n<Assembly: AssemblyTitle(\"x\")>\n<Assembly: AssemblyVersion(\"1.0.0.0\")>\n");
            // The .rc file carries each version twice: as numeric FILEVERSION and PRODUCTVERSION
            // lines with commas, and as quoted StringFileInfo values with dots.
            File.WriteAllText(Rc, "VS_VERSION_INFO VERSIONINFO\n FILEVERSION 1,0,0,1\n PRODUCTVERSION 1,0,0,1\nBEGIN\n    BLOCK \"StringFileInfo\"\n    BEGIN\n        BLOCK \"040904b0\"\n        BEGIN\n"
                + "            VALUE \"FileVersion\", \"1.0.0.1\"\n            VALUE \"ProductVersion\", \"1.0.0.1\"\n        END\n    END\nEND\n");
        }

        public string Snapshot()
        {
            // Concatenated text of the three version files, compared before and after a run to
            // show that nothing changed.
            return File.ReadAllText(CsInfo) + File.ReadAllText(VbInfo) + File.ReadAllText(Rc);
        }
    }

    public class ConsoleTests
    {
        readonly SampleProjects projects = new SampleProjects();

        static string RunAim(params string[] args)
        {
            // Each argument is wrapped in double quotes so that paths with spaces stay one
            // argument.
            ProcessStartInfo start = new ProcessStartInfo("mono", "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Aim.exe") + "\" \"" + string.Join("\" \"", args) + "\"");
            start.UseShellExecute = false;
            start.RedirectStandardOutput = true;
            start.RedirectStandardInput = true;
            start.RedirectStandardError = true;
            // MONO_IOMAP=all makes Mono match file paths without regard to case and accept
            // backslashes as separators.
            start.EnvironmentVariables["MONO_IOMAP"] = "all";
            using (Process process = Process.Start(start))
            {
                // Closing standard input makes any console read see end of input instead of
                // waiting.
                process.StandardInput.Close();
                string output = process.StandardOutput.ReadToEnd() + process.StandardError.ReadToEnd();
                // Fails the test if Aim runs longer than 60 seconds.
                Assert.True(process.WaitForExit(60000));
                return output;
            }
        }

        [Fact]
        public void PathUpdatesCsharpVbAndCppProjects()
        {
            // A .rc file saved as UTF-16 stays UTF-16.
            File.WriteAllText(projects.Rc, File.ReadAllText(projects.Rc), System.Text.Encoding.Unicode);
            string output = RunAim("-path", projects.Root, "-FileVersion", "1.2.3.4", "-ProductVersion", "1.2.0.0", "-log", "console");
            Assert.Contains("Successfully updated file '" + projects.Rc + "'", output);
            // The count includes the C++ project, so all three projects under Root were found.
            Assert.Contains("3 projects updated.", output);
            Assert.Contains("[assembly: AssemblyFileVersion(\"1.2.3.4\")]", File.ReadAllText(projects.CsInfo));
            Assert.Contains("[assembly: AssemblyVersion(\"1.2.0.0\")]", File.ReadAllText(projects.CsInfo));
            Assert.Contains("<Assembly: AssemblyFileVersion(\"1.2.3.4\")>", File.ReadAllText(projects.VbInfo));
            string rc = File.ReadAllText(projects.Rc);
            Assert.Contains("FILEVERSION 1,2,3,4", rc);
            Assert.Contains("PRODUCTVERSION 1,2,0,0", rc);
            Assert.Contains("VALUE \"FileVersion\", \"1.2.3.4\"", rc);
            Assert.Contains("VALUE \"ProductVersion\", \"1.2.0.0\"", rc);
            Assert.Equal(new byte[] { 0xFF, 0xFE }, File.ReadAllBytes(projects.Rc).Take(2));
        }

        [Fact]
        public void PathToOneProjectUpdatesThatProjectAlone()
        {
            string vbBefore = File.ReadAllText(projects.VbInfo);
            string output = RunAim("-path", projects.CsProject, "-FileVersion", "5.0.0.0", "-log", "console");
            // Only the C# project is counted, and the VB file is compared unchanged below.
            Assert.Contains("1 projects updated.", output);
            Assert.Contains("AssemblyFileVersion(\"5.0.0.0\")", File.ReadAllText(projects.CsInfo));
            Assert.Equal(vbBefore, File.ReadAllText(projects.VbInfo));
        }

        [Fact]
        public void SelectionUpdatesItsProjectsWithSavedValuesAndCommandLineOverrides()
        {
            VersionChangerMappings mappings = new VersionChangerMappings();
            mappings.CreateDefaultMappings();
            mappings.Find("FileVersion").Enabled = true;
            mappings.Find("FileVersion").Value = "7.0.0.0";
            mappings.Find("Company").Enabled = true;
            mappings.Find("Company").Value = "ACME";
            // The C# file has no Company attribute yet, so CreateNonExistingEntries must be saved
            // for Aim to add one.
            mappings.CreateNonExistingEntries = true;
            mappings.VersionChangerSelectedFiles.Add(projects.CsProject);
            string selection = Path.Combine(projects.Root, "x.aimsel");
            mappings.SaveToSettings(new MMSettingsHolder(selection));
            string vbBefore = File.ReadAllText(projects.VbInfo);

            RunAim("-selection", selection, "-FileVersion", "8.0.0.0");

            string cs = File.ReadAllText(projects.CsInfo);
            Assert.Contains("AssemblyFileVersion(\"8.0.0.0\")", cs);
            Assert.Contains("[assembly: AssemblyCompany(\"ACME\")]", cs);
            // The VB project is not in VersionChangerSelectedFiles, so it stays as it was.
            Assert.Equal(vbBefore, File.ReadAllText(projects.VbInfo));
        }

        [Fact]
        public void LogFileReceivesTheRunsMessages()
        {
            string log = Path.Combine(projects.Root, "out.txt");
            RunAim("-path", projects.Root, "-FileVersion", "1.2.3.4", "-log", log);
            Assert.Contains("3 projects updated.", File.ReadAllText(log));
            // A message after the log file is closed neither throws nor lands in it.
            MMApplication.OpenLogFile(log);
            MMApplication.CloseLogFile();
            MMApplication.DoAddLogMessage("Late", "after close", MMLogMessageType.Info);
            Assert.DoesNotContain("after close", File.ReadAllText(log));
        }

        [Theory]
        [InlineData("Unknown argument BOGUS", "-path", "{root}", "-Bogus", "1")]
        [InlineData("Please specify value for 'FILEVERSION' argument.", "-path", "{root}", "-FileVersion")]
        [InlineData("Duplicated argument FILEVERSION", "-path", "{root}", "-FileVersion", "1.0.0.0", "-FileVersion", "2.0.0.0")]
        [InlineData("Unable to locate project file or directory", "-path", "{root}/missing", "-FileVersion", "1.0.0.0")]
        [InlineData("Unable to locate selection file", "-selection", "{root}/missing.aimsel", "-FileVersion", "1.0.0.0")]
        [InlineData("Please specify path or selection argument", "-FileVersion", "1.0.0.0", "-Company", "x")]
        [InlineData("Please specify at least one application information argument", "-path", "{root}", "-log", "console")]
        public void WrongArgumentsPrintMessageAndUsageAndChangeNothing(string message, params string[] args)
        {
            string before = projects.Snapshot();
            // Each {root} is replaced with the sample folder, so the cases can name paths under
            // it.
            string output = RunAim(Array.ConvertAll(args, a => a.Replace("{root}", projects.Root)));
            Assert.Contains(message, output);
            Assert.Contains("Valid parameter names are:", output);
            // Every case must be rejected before any file is written.
            Assert.Equal(before, projects.Snapshot());
        }
    }
}
