/*
 * Supplies the concrete version file types and the C# attribute format. cpp_res_file confines work
 * to a resource script's VERSIONINFO block, from the line starting with VS_VERSION_INFO
 * VERSIONINFO to the first END line. The .NET file types scan the whole file, accept any file as
 * valid, and differ only in their entry kind.
 */
using System;
using MilaVia.Dialogs;
using System.IO;

namespace AlbeFen
{
    public class cpp_res_file : VersionFile
    {
        protected override VersionChangerMappings.MappingEntryKind Entry
        {
            get { return VersionChangerMappings.MappingEntryKind.cppEntry; }
        }
        public cpp_res_file(VersionChangerInterface vci) : base(vci) { }
        static string VS_VERSION_INFO_VERSIONINFO = @"VS_VERSION_INFO VERSIONINFO";

        /// <summary>
        /// Consumes lines up to and including the start marker, leaving the reader on the block's
        /// first line; false means the stream ended without one.
        /// </summary>
        protected override bool FindVersionInfo(ref StreamReader sr)
        {
            while (!sr.EndOfStream)
            {
                string line = sr.ReadLine();
                if (IsBeginOfVersionInfo(line))
                    return true;
            }
            return false;
        }

        protected override bool IsBeginOfVersionInfo(string line)
        {
            if (string.IsNullOrEmpty(line)) return false;
            line = line.Trim();
            if (line.StartsWith(VS_VERSION_INFO_VERSIONINFO))
                return true;
            return false;
        }

        /// <summary>
        /// Only a line that is exactly END after trimming counts; SetFileInfo inserts missing
        /// entries before the first such line.
        /// </summary>
        protected override bool IsEndOfVersionInfo(string line)
        {
            if (string.IsNullOrEmpty(line)) return false;
            line = line.Trim();
            if (line == "END")
                return true;
            return false;
        }
    }
    #region NetStringEntry

    
    public class csharpStringEntry : NetStringEntry
    {
        public csharpStringEntry(String Mask) : base(Mask) { }
        protected override string assemblyOpeningString { get { return "[assembly: "; } }
        protected override string assemblyClosingString { get { return "]"; } }
    }
    #endregion

    
    public abstract class net_assembly_file : VersionFile
    {
        public net_assembly_file(VersionChangerInterface vci) : base(vci) { }
        /// <summary>
        /// Accepted without opening the file, so CreateVersionFile returns a .NET file whenever its
        /// AssemblyInfo file was found.
        /// </summary>
        public override bool VerifyCorrectVersionFile(string fileToVerify)
        {
            return true;
        }
    }


    public class csharp_assembly_file : net_assembly_file
    {
        protected override VersionChangerMappings.MappingEntryKind Entry { get { return VersionChangerMappings.MappingEntryKind.csharpEntry; } }
        public csharp_assembly_file(VersionChangerInterface vci) : base(vci) { }
    }

}
