/*
 * Ties each named version value to its line formats in C++, C# and VB files, and defines the VB
 * attribute format and VB file type. A VersionChangerMapping holds up to three VersionEntry
 * objects, one per MappingEntryKind, and VersionFile picks the one for its own kind through
 * GetEntry. Enabled and Value say whether to write and what to write. GetInfoEntryValue,
 * registered as the formatter's value callback, supplies that value, or reads the current value
 * from a version file when the mapping is disabled.
 */
using System;
using System.Collections.Generic;
using MilaVia.Classes;
using MilaVia.Dialogs;
using MilaVia.Types;


namespace AlbeFen
{
    /// <summary>
    /// VB attribute syntax: &lt;Assembly: Name(...)&gt;.
    /// </summary>
    public class vbStringEntry : NetStringEntry
    {
        public vbStringEntry(String Mask) : base(Mask) { }
        protected override string assemblyOpeningString { get { return "<Assembly: "; } }
        protected override string assemblyClosingString { get { return ">"; } }
    }


    #region vb_assemblyInfo
    public class vb_assembly_file : net_assembly_file
    {
        public vb_assembly_file(VersionChangerInterface vci) : base(vci) { }
        protected override VersionChangerMappings.MappingEntryKind Entry { get { return VersionChangerMappings.MappingEntryKind.vbEntry; } }
    }
    #endregion

    #region VersionChangerMapping
    public class VersionChangerMapping : MMStringFormater
    {
        
        #region ValidateVersionChangerMapping
        public delegate bool ValidateVersionChangerMapping(string value, out string explanationMessage);
        #endregion

        private VersionEntry cppEntry;
        private VersionEntry csharpEntry;
        private VersionEntry vbEntry;
        public VersionEntry CppEntry { get { return cppEntry; } set { cppEntry = value; } }
        public VersionEntry CsharpEntry { get { return csharpEntry; } set { csharpEntry = value; } }
        public VersionEntry VbEntry { get { return vbEntry; } set { vbEntry = value; } }

        /// <summary>
        /// Unknown kinds give null, which VersionFile treats as a mapping with no line in its file
        /// type.
        /// </summary>
        public VersionEntry GetEntry(VersionChangerMappings.MappingEntryKind kind)
        {
            if (kind == VersionChangerMappings.MappingEntryKind.cppEntry) return CppEntry;
            if (kind == VersionChangerMappings.MappingEntryKind.vbEntry) return VbEntry;
            if (kind == VersionChangerMappings.MappingEntryKind.csharpEntry) return CsharpEntry;
            return null;     
        }

        /// <summary>
        /// A null, empty or whitespace mask removes the entry of that kind. An existing entry keeps
        /// its class and only gets the new mask, so a CppNumericEntry stays numeric. When no entry
        /// exists, a plain string entry of that language is created: CppStringEntry, vbStringEntry
        /// or csharpStringEntry.
        /// </summary>
        public void SetEntryMask(VersionChangerMappings.MappingEntryKind kind, string mask)
        {
            bool toBeDeleted = string.IsNullOrEmpty(mask);
            if(!toBeDeleted) toBeDeleted = string.IsNullOrEmpty(mask.Trim());
            if (kind == VersionChangerMappings.MappingEntryKind.cppEntry)
            {
                if (CppEntry != null)
                {
                    if (toBeDeleted)
                    {
                        CppEntry = null;
                        return;
                    }
                    CppEntry.mask = mask;
                    return;
                }
                if(!toBeDeleted)
                    CppEntry = new CppStringEntry(mask);
                return;
            }
            if (kind == VersionChangerMappings.MappingEntryKind.vbEntry)
            {
                if (VbEntry != null)
                {
                    if (toBeDeleted)
                    {
                        VbEntry = null;
                        return;
                    }
                    VbEntry.mask = mask;
                    return;
                }
                if(!toBeDeleted)
                    VbEntry = new vbStringEntry(mask);
                return;
            }
            if (kind == VersionChangerMappings.MappingEntryKind.csharpEntry)
            {
                if (CsharpEntry != null)
                {
                    if (toBeDeleted)
                    {
                        CsharpEntry = null;
                        return;
                    }
                    CsharpEntry.mask = mask;
                    return;
                }
                if (!toBeDeleted)
                    CsharpEntry = new csharpStringEntry(mask);
                return;
            }

        }
        /// <summary>
        /// Replaces the entry of one kind, null included; unknown kinds are ignored.
        /// </summary>
        public void SetEntry(VersionChangerMappings.MappingEntryKind kind, VersionEntry entry)
        {
            if (kind == VersionChangerMappings.MappingEntryKind.cppEntry)
            {
                CppEntry = entry;
                return;
            }
            if (kind == VersionChangerMappings.MappingEntryKind.vbEntry)
            {
                VbEntry = entry;
                return;
            }
            if (kind == VersionChangerMappings.MappingEntryKind.csharpEntry)
            {
                CsharpEntry = entry;
                return;
            }
        }
        private bool _enabled=false;
        private string _value = "";
        private bool _readOnly;

        /// <summary>
        /// Entries may be null for languages that lack this field. Registering the callback here
        /// means every mapping answers formatter requests through GetInfoEntryValue.
        /// </summary>
        public VersionChangerMapping(string Id, VersionEntry csharpEntry, VersionEntry vbEntry, VersionEntry cppEntry) :
        base(Id, "Value of " + Id, null)
        {
            this.CppEntry = cppEntry;
            this.CsharpEntry = csharpEntry;
            this.VbEntry = vbEntry;
            base.OnGetFormaterValue += new MMStringFormater.GetFormaterValue(GetInfoEntryValue);
        }

        public bool Enabled
        {
            get { return _enabled; }
            set { _enabled = value; }
        }
        public string Value
        {
            get { return _value; }
            set { _value = value; }
        }
        public bool ReadOnly
        {
            get { return _readOnly; }
            set { _readOnly = value; }
        }


        public bool bFlag = false;

        public ValidateVersionChangerMapping OnValidate;

        /// <summary>
        /// An enabled mapping always answers with its configured Value. When disabled and the
        /// sender is a VersionFile, it reads the field's current value from that file by this
        /// mapping's Name, which can be an empty string or null. Any other sender gets orgValue
        /// back.
        /// </summary>
        public string GetInfoEntryValue(string orgValue, IList<object> arguments, object sender)
        {
            if (_enabled)
            {
                return _value;
            }
            else if (sender is VersionFile)
            {
                VersionFile vfile = sender as VersionFile;
                return vfile.GetValueFromVersionFile(vfile.versionFileInfo.FullName, base.Name);
            }
            return orgValue;
        }
    }
    #endregion

}
