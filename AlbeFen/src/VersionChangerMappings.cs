/*
 * Holds the string formatters used to fill version files. The constructor adds six date-part
 * formatters and NOW, and these stay; the VersionChangerMapping entries after them are replaced by
 * CreateDefaultMappings or LoadFromSettings. Each mapping carries a value plus optional C#, VB and
 * C++ entries, and the C++ version entries get a numeric child. SaveToSettings writes the mappings
 * under keys Mapping0, Mapping1 and so on, then the options and the selected and added project
 * lists, and LoadFromSettings reads them back into the same shape.
 */
using System;
using System.Collections.Generic;
using MilaVia.Classes;

namespace AlbeFen
{
    /// <summary>
    /// The formatters a selection uses: the built-in date formatters first, then the mappings,
    /// with the options and project lists that are saved with them.
    /// </summary>
    public class VersionChangerMappings : MMStringFormaters
    {
        public enum MappingEntryKind { unknowEntry, cppEntry, csharpEntry, vbEntry }

        private const string OPTIONS_KEY = "Options";
        private const string PROJECTS_KEY = "Projects";
        private const string MAPPING_KEY = "Mapping";
        /// <summary>
        /// Fixes which entry kinds are saved and loaded, and in what order; unknowEntry is never
        /// written.
        /// </summary>
        private static readonly MappingEntryKind[] SavedKinds = { MappingEntryKind.csharpEntry, MappingEntryKind.vbEntry, MappingEntryKind.cppEntry };
        private List<string> _selectedFiles = new List<string>();

        public bool CreateNonExistingEntries { get; set; }
        public bool MakeBackupFiles { get; set; }
        public bool ModifyReadOnlyFiles { get; set; }
        public string VersionChangerRootDir { get; set; }
        public List<string> VersionChangerAddedProjects { get; set; }

        /// <summary>
        /// Returns the live list, not a copy, so callers add to it directly. LoadFromSettings
        /// replaces the list, so a reference taken before a load no longer points at the current
        /// one.
        /// </summary>
        public List<string> VersionChangerSelectedFiles
        {
            get { return _selectedFiles; }
        }

        public VersionChangerMappings()
        {
            VersionChangerAddedProjects = new List<string>();
            // [%yyyy%] gives the year, [%NOW;dd.MM.yyyy%] the date in the given format.
            foreach (string datePart in new string[] { "yyyy", "yy", "MM", "dd", "HH", "mm" })
                Add(new MMStringFormater(datePart, "Current date part " + datePart, GetDateTimeValue));
            Add(new MMStringFormater("NOW", "Current date and time, formatted by its argument", GetFormatedDateTime));
        }

        /// <summary>
        /// Replaces the mappings by the default ones; the built-in formatters stay.
        /// </summary>
        public void CreateDefaultMappings()
        {
            // Removes mappings only; the date formatters added by the constructor are not
            // VersionChangerMapping objects and survive.
            RemoveAll(IsMapping);
            AddVersionMapping("FileVersion", "AssemblyFileVersion", "FileVersion", "FILEVERSION");
            AddVersionMapping("ProductVersion", "AssemblyVersion", "ProductVersion", "PRODUCTVERSION");
            AddStringMapping("Company", "AssemblyCompany", "CompanyName");
            AddStringMapping("Configuration", "AssemblyConfiguration", null);
            AddStringMapping("Copyright", "AssemblyCopyright", "LegalCopyright");
            AddStringMapping("Culture", "AssemblyCulture", null);
            AddStringMapping("Description", "AssemblyDescription", "FileDescription");
            AddStringMapping("Product", "AssemblyProduct", "ProductName");
            AddStringMapping("Title", "AssemblyTitle", null);
            AddStringMapping("Trademark", "AssemblyTrademark", "LegalTrademarks");
        }

        private void AddVersionMapping(string id, string assemblyMask, string cppMask, string cppNumericMask)
        {
            // The C++ version entry gets a numeric child for the comma-separated resource
            // statement, such as FILEVERSION 1,0,0,1, beside the quoted string value.
            VersionEntry cppEntry = new CppStringVersionEntry(cppMask);
            cppEntry.childEntry = new CppNumericEntry(cppNumericMask);
            Add(new VersionChangerMapping(id, new csharpStringEntry(assemblyMask), new vbStringEntry(assemblyMask), cppEntry));
        }

        private void AddStringMapping(string id, string assemblyMask, string cppMask)
        {
            // A null C++ mask leaves the mapping without a C++ entry, as for Configuration,
            // Culture and Title.
            Add(new VersionChangerMapping(id, new csharpStringEntry(assemblyMask), new vbStringEntry(assemblyMask),
                cppMask == null ? null : new CppStringEntry(cppMask)));
        }

        private static bool IsMapping(MMStringFormater formater)
        {
            return formater is VersionChangerMapping;
        }

        public VersionChangerMapping Find(string name)
        {
            // FindFormater also sees the built-in formatters; the cast turns a match on one of
            // them, such as NOW, into null.
            return FindFormater(name) as VersionChangerMapping;
        }

        public VersionChangerMapping FindNoCaseSensitive(string name)
        {
            foreach (MMStringFormater m in this)
            {
                // Skips built-in formatters even when their name matches, and returns the first
                // mapping in list order.
                if (m is VersionChangerMapping && string.Equals(m.Name, name, StringComparison.OrdinalIgnoreCase))
                    return m as VersionChangerMapping;
            }
            return null;
        }

        /// <summary>
        /// The index-th mapping, the built-in formatters not counted; null past the end.
        /// </summary>
        public VersionChangerMapping GetMappingAt(int index)
        {
            foreach (MMStringFormater m in this)
            {
                VersionChangerMapping mapping = m as VersionChangerMapping;
                // The index counts down only on mappings, because for built-ins the null check
                // fails first. For index 1, the first mapping compares 1 and leaves 0, and the
                // second mapping compares 0 and is returned.
                if (mapping != null && index-- == 0)
                    return mapping;
            }
            return null;
        }

        public VersionEntry GetEntry(MappingEntryKind kind, string id)
        {
            VersionChangerMapping mapping = Find(id);
            // Null when no mapping has this id.
            return mapping == null ? null : mapping.GetEntry(kind);
        }

        public void SaveToSettings(IMMSettingsHolder settings)
        {
            int count = 0;
            foreach (VersionChangerMapping mapping in FindAll(IsMapping))
            {
                // Mappings are numbered from 0 in list order, giving keys Mapping0, Mapping1 and
                // so on; count ends as the number written.
                string key = MAPPING_KEY + count++;
                settings.SetStringValue(key, "Id", mapping.Name);
                settings.SetBoolValue(key, "Activated", mapping.Activated);
                settings.SetBoolValue(key, "Enabled", mapping.Enabled);
                settings.SetStringValue(key, "Value", mapping.Value);
                settings.SetBoolValue(key, "ReadOnly", mapping.ReadOnly);
                foreach (MappingEntryKind kind in SavedKinds)
                {
                    VersionEntry entry = mapping.GetEntry(kind);
                    SaveEntry(settings, key, kind.ToString(), entry);
                    // The child is stored under a caption such as csharpEntry.child. A missing
                    // parent writes null for the child as well.
                    SaveEntry(settings, key, kind + ".child", entry == null ? null : entry.childEntry);
                }
            }
            // The count sits under the bare Mapping key. LoadFromSettings reads it first and
            // treats its absence as no saved selection.
            settings.SetIntValue(MAPPING_KEY, "Count", count);
            settings.SetBoolValue(OPTIONS_KEY, "MakeBackupFiles", MakeBackupFiles);
            settings.SetBoolValue(OPTIONS_KEY, "ModifyReadOnlyFiles", ModifyReadOnlyFiles);
            settings.SetBoolValue(OPTIONS_KEY, "CreateNonExistingEntries", CreateNonExistingEntries);
            settings.SetStringValue(OPTIONS_KEY, "VersionChangerRootDir", VersionChangerRootDir);
            settings.SetStringListValue(PROJECTS_KEY, "Selected", VersionChangerSelectedFiles);
            settings.SetStringListValue(PROJECTS_KEY, "Added", VersionChangerAddedProjects);
        }

        /// <summary>
        /// An entry is stored as its class name and mask; no entry stores nothing.
        /// </summary>
        private static void SaveEntry(IMMSettingsHolder settings, string key, string caption, VersionEntry entry)
        {
            // Only the short class name is stored. LoadEntry rebuilds the full name from
            // VersionEntry's namespace and assembly, so only entry types found there can be read
            // back.
            settings.SetStringValue(key, caption, entry == null ? null : entry.GetType().Name);
            settings.SetStringValue(key, caption + ".mask", entry == null ? null : entry.mask);
        }

        private static VersionEntry LoadEntry(IMMSettingsHolder settings, string key, string caption)
        {
            string typeName = settings.GetStringValue(key, caption, null);
            if (string.IsNullOrEmpty(typeName))
                return null;
            // throwOnError is true, so an unknown type name stops the load with an exception
            // instead of dropping the entry.
            Type type = typeof(VersionEntry).Assembly.GetType(typeof(VersionEntry).Namespace + "." + typeName, true);
            // Calls the entry type's constructor that takes the mask string; a missing mask
            // becomes the empty string.
            return (VersionEntry)Activator.CreateInstance(type, settings.GetStringValue(key, caption + ".mask", ""));
        }

        /// <summary>
        /// False, and nothing changed, when the settings hold no saved selection.
        /// </summary>
        public bool LoadFromSettings(IMMSettingsHolder settings)
        {
            // The -1 default marks an absent key. Any negative count returns before the current
            // mappings and options are touched.
            int count = settings.GetIntValue(MAPPING_KEY, "Count", -1);
            if (count < 0)
                return false;
            // Clearing comes only after the count check, so a load that finds nothing keeps the
            // mappings already there.
            RemoveAll(IsMapping);
            for (int i = 0; i < count; i++)
            {
                string key = MAPPING_KEY + i;
                // Entries start null and are set below, kind by kind, from the saved captions.
                VersionChangerMapping mapping = new VersionChangerMapping(settings.GetStringValue(key, "Id", ""), null, null, null);
                // A mapping saved without Activated comes back activated, while Enabled and
                // ReadOnly default to false.
                mapping.Activated = settings.GetBoolValue(key, "Activated", true);
                mapping.Enabled = settings.GetBoolValue(key, "Enabled", false);
                mapping.Value = settings.GetStringValue(key, "Value", "");
                mapping.ReadOnly = settings.GetBoolValue(key, "ReadOnly", false);
                foreach (MappingEntryKind kind in SavedKinds)
                {
                    VersionEntry entry = LoadEntry(settings, key, kind.ToString());
                    if (entry != null)
                        entry.childEntry = LoadEntry(settings, key, kind + ".child");
                    mapping.SetEntry(kind, entry);
                }
                Add(mapping);
            }
            MakeBackupFiles = settings.GetBoolValue(OPTIONS_KEY, "MakeBackupFiles", false);
            ModifyReadOnlyFiles = settings.GetBoolValue(OPTIONS_KEY, "ModifyReadOnlyFiles", false);
            CreateNonExistingEntries = settings.GetBoolValue(OPTIONS_KEY, "CreateNonExistingEntries", false);
            VersionChangerRootDir = settings.GetStringValue(OPTIONS_KEY, "VersionChangerRootDir", null);
            // Both lists are replaced by new instances, not refilled.
            _selectedFiles = settings.GetStringListValue(PROJECTS_KEY, "Selected", new List<string>());
            VersionChangerAddedProjects = settings.GetStringListValue(PROJECTS_KEY, "Added", new List<string>());
            return true;
        }
    }
}
