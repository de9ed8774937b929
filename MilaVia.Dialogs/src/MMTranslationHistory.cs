/*
 * Remembers the text each object showed before translation. MMTranslationHistory maps an object's
 * hash code to an MMTranslationHistoryItem, which maps a property name to that first text.
 * MMTranslation stores a value only when none is stored and always translates from the stored one,
 * so translating again into another language starts from the original. FillDataTable turns the
 * stored texts into editor rows.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Data;

namespace MilaVia.Dialogs
{
    public class MMTranslationHistoryItem : Dictionary<string, string>
    {
        public MMTranslationHistoryItem() { }
        public MMTranslationHistoryItem(string name, string value)
        {
            SetOrginalValue(name, value);
        }

        public bool HasOrginalValue(string name)
        {
            return ContainsKey(name);
        }

        /// <summary>
        /// Overwrites any value already stored for the name.
        /// </summary>
        public void SetOrginalValue(string name, string value)
        {
            if (ContainsKey(name))
                Remove(name);
            Add(name, value);
        }

        public string GetOrginalValue(string name)
        {
            if (ContainsKey(name))
                return this[name];
            else
                return null;
        }

        public void FillDataTable(ref DataTable dt)
        {
            string s = dt.Columns[0].ColumnName;
            foreach (string key in Keys)
            {
                string value = this[key];
                if (!String.IsNullOrEmpty(value))
                {
                    // Quotes in the value are doubled for the filter, and the column name goes in
                    // unquoted. Values already in the first column are skipped.
                    DataRow[] dr = dt.Select(s + " = '" + value.Replace("'", "''") + "'");
                    if (dr.Length == 0)
                        dt.Rows.Add(new object[3] { value, value, "" });
                }
            }
        }
    }

    public class MMTranslationHistory : Hashtable
    {
        public MMTranslationHistory()
        {
        }

        /// <summary>
        /// Returns null when the id already exists; SetOrginalValue calls it only after its own
        /// lookup found nothing.
        /// </summary>
        public MMTranslationHistoryItem Add(int id)
        {
            if (ContainsKey(id))
                return null;

            MMTranslationHistoryItem thi = new MMTranslationHistoryItem();
            base.Add(id, thi);
            return thi;
        }

        public string GetOrginalValue(int id, string name)
        {
            if (ContainsKey(id))
            {
                MMTranslationHistoryItem thi = this[id] as MMTranslationHistoryItem;
                return thi.GetOrginalValue(name);
            }
            return null;
        }

        public void SetOrginalValue(int id, string name, string value)
        {
            // The Hashtable indexer gives null for a missing id.
            MMTranslationHistoryItem thi = this[id] as MMTranslationHistoryItem;
            if (thi == null)
                thi = Add(id);
            thi.SetOrginalValue(name, value);
        }

        public void FillDataTable(ref DataTable dt)
        {
            ICollection c = Values;
            foreach (MMTranslationHistoryItem thi in c)
                thi.FillDataTable(ref dt);
        }
    }
}
