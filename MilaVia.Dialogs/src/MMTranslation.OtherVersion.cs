/*
 * Translates user interface text, using a table read from an XML string resource. The table's
 * first column holds the original strings and each further column one language. Translate walks an
 * object's fields by reflection and replaces each Text and ToolTipText property with the
 * translation of its original value. The original is recorded in a static history keyed by hash
 * code, so translating again, or into another language, starts from the original text and not from
 * an earlier translation. The chosen language index is stored in the current user's registry.
 * MMTranslationForm lets a user edit the table in a grid, saves it to an XML file and rewrites the
 * "Translation" entry of a resources file with the rows marked as included.
 * MMTranslationHistoryItem maps names to original values and adds unseen ones to such a table.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using System.Reflection;
using System.Collections;
using System.Resources;
using System.Windows.Forms;
using MilaVia.Classes;
using System.Drawing;
using System.Data;
using Microsoft.Win32;
using System.Xml.Serialization;
using System.IO;
using MilaVia.Types;

namespace MilaVia.Dialogs
{
    #region MMTranslationAttribute
    /// <summary>
    /// Placed on a field with false to make TranslateObject skip that field and everything reached
    /// through it.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, Inherited = false)]
    public class MMTranslationAttribute : Attribute
    {
        private bool translate = true;

        public MMTranslationAttribute(bool allowTranslate)
        {
            translate = allowTranslate;
        }

        public bool AllowTranslate
        {
            get
            {
                return translate;
            }
        }
    }
    #endregion

    #region MMTranslation
    public class MMTranslation
    {
        readonly string _translationResourceID;
        DataSet _translationSet = null;
        /// <summary>
        /// Zero-based index among the language columns, so column language + 1 holds the
        /// translation. -1 means it has not yet been read from the registry.
        /// </summary>
        private int language = -1;
        /// <summary>
        /// Static, so the recorded originals are shared by every MMTranslation instance.
        /// </summary>
        private static MMTranslationHistory translationHistory = new MMTranslationHistory();
        private static String[] propertyToTranslate = new String[] { "Text", "ToolTipText" };
        private static List<String> classesNotTranslate = new List<String>(new String[] { "Pointer", "RichTextBox" });
        /// <summary>
        /// Hash codes of the objects already visited during the current Translate call. These stop
        /// reference cycles and repeated visits.
        /// </summary>
        ArrayList al = new ArrayList();
        private StreamWriter sw = null;
        /// <summary>
        /// Matches the two characters backslash and 'n' written in a translation, not a real line
        /// break.
        /// </summary>
        private static readonly string[] newLineStr = new string[] { "\\n" };
        /// <summary>
        /// Loads the table only when the resource string is not empty. A result with no table, or
        /// with a first table that has no columns, is dropped, which leaves every translation
        /// lookup returning null.
        /// </summary>
        public MMTranslation(String translationResourceID)
        {
            _translationResourceID = translationResourceID;
            if (!String.IsNullOrEmpty(translationResourceID))
            {
                string reader = MMApplication.DoGetString(_translationResourceID); ;
                if (!String.IsNullOrEmpty(reader))
                {
                    TextReader tr = new StringReader(MMApplication.DoGetString(_translationResourceID));
                    _translationSet = new DataSet();
                    _translationSet.ReadXml(tr);
                    if (_translationSet.Tables.Count < 1)
                    {
                        _translationSet = null;
                        return;
                    }
                    if (_translationSet.Tables[0].Columns.Count < 1)
                    {
                        _translationSet = null;
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// The getter loads the language index from the registry once, defaulting to 0, and returns
        /// the matching column name. For example, with columns Value, English and Polski and an
        /// index of 1, it returns "Polski". It returns null when there is no table or the index is
        /// past the last column.
        /// </summary>
        public String Language
        {
            get 
            {
                if (this.language == -1)
                {
                    this.language = MMUtils.GetAsInt(MMUtils.ReadFromRegistry(Registry.CurrentUser, MMApplication.GetApplicationName(), "Language"), 0);
                }
                if ((_translationSet != null) && (_translationSet.Tables.Count > 0) && (_translationSet.Tables[0].Columns.Count > language + 1))
                {
                    return _translationSet.Tables[0].Columns[language + 1].ColumnName;
                }
                return null;
            }
            // Matching is done only on the language columns, from index 1 onward. A match is saved
            // to the registry. An unknown name resets the index to 0 without saving it. Without a
            // table, nothing changes.
            set 
            {

                if ((_translationSet != null) && (_translationSet.Tables.Count > 0))
                {
                    for (int i = 1; i < _translationSet.Tables[0].Columns.Count; i++)
                    {
                        if (_translationSet.Tables[0].Columns[i].ColumnName == value)
                        {
                            language = i - 1;
                            MMUtils.SaveToRegistry(language, Registry.CurrentUser, MMApplication.GetApplicationName(), "Language");
                            return;
                        }
                    }
                    language = 0;
                }
            }
        }

        /// <summary>
        /// Returns the language column names, leaving out the first column, or null when the table
        /// has no language column.
        /// </summary>
        public String[] Languages 
        {
            get
            {
                if ((_translationSet != null) && (_translationSet.Tables.Count > 0) && (_translationSet.Tables[0].Columns.Count > 1))
                {
                    String[] s = new String[_translationSet.Tables[0].Columns.Count - 1];
                    for (int i = 1; i < _translationSet.Tables[0].Columns.Count; i++)
                    {
                        s[i - 1] = _translationSet.Tables[0].Columns[i].ColumnName;
                    }
                    return s;
                }
                return null;
            }
        }

        /// <summary>
        /// A found translation has each backslash-n pair replaced with a real line break. A string
        /// with no translation is returned unchanged.
        /// </summary>
        private String TranslateString(String stringToTranslate)
        {
            String newStr = GetString(stringToTranslate);
            if (newStr != null)
            {
                string[] ss = newStr.Split(newLineStr, StringSplitOptions.None);
                StringBuilder sb = new StringBuilder();
                foreach (string s in ss)
                {
                    if (sb.Length > 0) sb.AppendLine("");
                    sb.Append(s);
                }
                return sb.ToString();
            }
            return stringToTranslate;
        }

        /// <summary>
        ///  translation using reflection
        /// </summary>
        public Object Translate(Object sender)
        {
            if (sender is String)
            {
                return TranslateString((String)sender);
            }
            else
            {
                // Opens a file in the temporary folder in append mode for every object translation.
                // The file is not written to in the code shown.
                sw = new StreamWriter(Path.Combine(Path.GetTempPath(), "Translate.txt"), true);
                al.Clear();
                TranslateObject(sender);
                sw.Close();
                return sender;
            }
        }

        /// <summary>
        /// Works up the type chain from the object's own type to Object. At each level it
        /// translates the named properties, then visits every field except IntPtr fields and fields
        /// marked off with MMTranslationAttribute. Reaching an abstract type ends the walk, so
        /// fields declared there and higher up are not visited.
        /// </summary>
        private void TranslateObject(Object sender)
        {
            if (sender == null)
            {
                return;
            }
            Type type = sender.GetType();

            // Types are matched by their short name only, so any class called Pointer or
            // RichTextBox is skipped.
            if (classesNotTranslate.IndexOf(type.Name) >= 0)
            {
                return;
            }

            // Objects are recognised by hash code. Two different objects with the same hash code
            // are treated as one, and the second one is skipped.
            int hc = sender.GetHashCode();
            if (al.IndexOf(hc) >= 0)
            {
                return;
            }

            al.Add(hc);
            while (type != typeof(Object))
            {
                if (type.IsAbstract)
                {
                    return;
                }
                else
                {
                    foreach(string s in propertyToTranslate)
                    {
                        PropertyInfo pi1 = type.GetProperty(s);
                        if (pi1 != null)
                        {
                            // The first value read for an object and property is kept as its
                            // original. Every later translation starts from it, so switching
                            // languages does not translate an already translated text.
                            String o = translationHistory.GetOrginalValue(hc, s);
                            if (o == null)
                            {
                                o = MMUtils.GetAsString(pi1.GetValue(sender, null));
                                translationHistory.SetOrginalValue(hc, s, o);
                            }

                            String v = TranslateString(o);
                            try
                            {
                                if (v != null)
                                {
                                    pi1.SetValue(sender, v, null);
                                }
                            }
                            catch (Exception e)
                            {
                                MMApplication.DoAddLogMessage("MMTranslation", e.Message, MMLogMessageType.DEBUG);
                            }
                        }
                    }

                    /* przeskanuj pola */
                    FieldInfo[] fi = type.GetFields(BindingFlags.Public | BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Instance);
                    // Covers public, non-public, static and instance fields declared at this level
                    // of the chain. Each value is visited, and the elements of a collection value
                    // are visited one by one before the collection itself.
                    foreach (FieldInfo f in fi)
                    {
                        if (f.FieldType != typeof(IntPtr))
                        {
                            bool bInclude = true;
                            object[] attribute = f.GetCustomAttributes(typeof(MMTranslationAttribute),true);
                            if (attribute != null)
                            {
                                foreach (Object o in attribute)
                                {
                                    if (!((MMTranslationAttribute)o).AllowTranslate)
                                    {
                                        bInclude = false;
                                        break;
                                    }
                                }
                            }
                            if (bInclude)
                            {
                                try
                                {
                                    object v = f.GetValue(sender);
                                    if (v is IEnumerable)
                                    {
                                        IEnumerable ie = v as IEnumerable;
                                        foreach (Object o in ie)
                                        {
                                            TranslateObject(o);
                                        }
                                    }

                                    TranslateObject(v);
                                }
                                catch (Exception e)
                                {
                                    MMApplication.DoAddLogMessage("MMTranslation", e.Message, MMLogMessageType.DEBUG);
                                }
                            }
                        }
                    }

                }
                type = type.BaseType;
            }

        }

        /// <summary>
        /// Opens the editing form modally for this translation and disposes it once it is closed.
        /// </summary>
        public void ShowTranslationForm()
        {
            // shows translation window
            MMTranslationForm dlg = new MMTranslationForm(this);
            dlg.ShowDialog();
            dlg.Dispose();
        }

        public void FillDataTable(ref System.Data.DataTable dt)
        {
            translationHistory.FillDataTable(ref dt);
        }      

        /// <summary>
        /// Looks up the first row whose first column equals StringID. Quotes are doubled for the
        /// filter syntax, so "Don't" becomes the filter Value = 'Don''t' when the first column is
        /// Value. Any exception, such as a missing language column, results in null.
        /// </summary>
        private String GetString(String StringID)
        {
            try
            {
                if (_translationSet != null)
                {
                    string desc = _translationSet.Tables[0].Columns[0].ColumnName;
                    DataRow[] strs = _translationSet.Tables[0].Select(desc + " = '" + (StringID ?? string.Empty).Replace("'", "''") + "'");
                    if (strs.Length > 0)
                    {
                        // Reading Language first loads the language index from the registry.
                        if (language == -1 && Language == null)
                            return null;
                        return MMUtils.GetAsString(strs[0][language + 1]);
                    }
                }
            }
            catch (Exception)
            {
            }
            return null;
        }

    }
    #endregion

    #region MMTranslationForm
    public class MMTranslationForm : MMDialog
    {
        private readonly MMTranslation translation;
        private System.ComponentModel.IContainer components;

        protected MMTranslationForm()
        {
            this.InitializeComponent();
        }

        public MMTranslationForm(MMTranslation translation)
        {
            this.InitializeComponent();
            this.translation = translation;
        }

        #region get files parameters

        /// <summary>
        /// The data file and resources file paths are fixed and include the application name. The
        /// OK handler reads and writes both of them.
        /// </summary>
        private string GetDataSetLocation()
        {
            string dataLocation = @"C:\MilaVia\Sources\MM" + MMApplication.GetApplicationName() + @"\Translation.xml";
            return dataLocation;
        }

        private string GetResourceLocation()
        {
            string resourceLocation = @"C:\MilaVia\Sources\MM" + MMApplication.GetApplicationName() + @"\Resources\Resources.resources";
            return resourceLocation;
        }
        #endregion

        DataSet ds = null;
        /// <summary>
        /// Built once per form. If the XML file exists, its first table is loaded and unseen
        /// originals from the history are added. Otherwise a new table is made with Value, English,
        /// Polski and a bool Include column, and filled from the history.
        /// </summary>
        public DataTable Translation
        {
            get 
            {
                if (ds == null)
                {
                    ds = new DataSet();
                    if (File.Exists(GetDataSetLocation()))
                    {
                        ds.ReadXml(GetDataSetLocation());
                        if (ds.Tables.Count > 0)
                        {
                            DataTable dt = ds.Tables[0];
                            translation.FillDataTable(ref dt);
                        }
                    }
                    else
                    {
                        DataTable dt = ds.Tables.Add("Translation");
                        dt.Columns.Add("Value");
                        dt.Columns.Add("English");
                        dt.Columns.Add("Polski");
                        dt.Columns.Add("Include", typeof(bool));

                        translation.FillDataTable(ref dt);
                    }
                }
                return ds.Tables["Translation"]; 
            }
        }        

        DataGridView gridView = new DataGridView();

        /// <summary>
        /// Hides the dialog's client panel and fills the form with a grid bound to the translation
        /// table. The title shows the path the table will be saved to.
        /// </summary>
        [EditorBrowsable]
        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);

            this.FormBorderStyle = FormBorderStyle.SizableToolWindow;

            this.ClientPanel.Visible = false;

            gridView.Dock = DockStyle.Fill;
            this.Controls.Add(gridView);
            gridView.BringToFront();

            this.Text = GetDataSetLocation();

            gridView.DataSource = Translation;
        }

        // saves the changes if any
        private void ButtonOkClick(object sender, EventArgs e)
        {
            /* persist the table, with the schema, so a column with no value is read back */
            ds.WriteXml(GetDataSetLocation(), XmlWriteMode.WriteSchema);

            /* fill resource*/
            DataSet ds1 = new DataSet();
            // The new table copies every column except the last one, which is taken to be the
            // Include flag.
            DataTable dt1 = ds1.Tables.Add("Translation");
            for (int j = 0; j < ds.Tables[0].Columns.Count - 1; j++)
            {
                dt1.Columns.Add(ds.Tables[0].Columns[j].ColumnName);
            }

            string ls = ds.Tables[0].Columns[ds.Tables[0].Columns.Count-1].ColumnName;

            foreach (DataRow dr in ds.Tables[0].Rows)
            {
                bool bInclude = false;
                // A row with no Include value is left out, the same as one set to false.
                if (!dr.IsNull(ls))
                {
                    bInclude = Convert.ToBoolean(dr[ls]);
                }
                if (bInclude)
                {
                    object[] objar = new object[ds.Tables[0].Columns.Count-1];
                    for (int i = 0; i < ds.Tables[0].Columns.Count - 1; i++)
                    {
                        objar[i] = dr[i];
                    }

                    dt1.Rows.Add(objar);
                }
            }

            // The included rows are turned into an XML string, the same form MMTranslation's
            // constructor reads back from the "Translation" resource.
            TextWriter tw = new StringWriter();
            ds1.WriteXml(tw);
            string newTranslation = tw.ToString();

            ResourceReader rr = new ResourceReader(GetResourceLocation());
            IDictionaryEnumerator de = rr.GetEnumerator();
            // The rebuilt resources are written to a separate ".new" file while the original is
            // still open for reading. The file is copied over the original only after both are
            // closed.
            string resourceLocation = (GetResourceLocation() + ".new");
            ResourceWriter rw = new ResourceWriter(resourceLocation);
            while (de.MoveNext())
            {
                // Every resource is copied unchanged except the "Translation" entry, which gets
                // the new XML.
                string sTemp = (string)de.Key;
                object value = de.Value;
                if (sTemp == "Translation")
                {
                    value = newTranslation;
                }
                rw.AddResource(sTemp, value);
            }
            rw.Close();
            rr.Close();
            File.Copy(resourceLocation, GetResourceLocation(), true);
            File.Delete(resourceLocation);
        }
        
        /// <summary>
        /// Closing with a Cancel result asks for confirmation. Button2 is the default, and any
        /// answer but OK keeps the form open.
        /// </summary>
        private void MMTranslationFormFormClosing(object sender, FormClosingEventArgs e)
        {
            if(this.DialogResult == DialogResult.Cancel)
            {
                if (MessageBox.Show("Close and lose changes?", "Confirm cancel", MessageBoxButtons.OKCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) != DialogResult.OK)
                {
                    e.Cancel = true;
                }
            }
        }
        
        #region Windows Forms Designer generated code

        protected override void Dispose( bool disposing )
        {
            if( disposing ) {
                if(components != null) {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }
        
        /// <summary>
        /// Connects the OK button to ButtonOkClick and closing to the confirmation handler, and
        /// sets the panel and form sizes.
        /// </summary>
        void InitializeComponent()
        {
            this.bottomPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // buttonOk
            // 
            this.buttonOk.Click += new System.EventHandler(this.ButtonOkClick);
            // 
            // bottomPanel
            // 
            this.bottomPanel.Location = new System.Drawing.Point(0, 370);
            this.bottomPanel.Size = new System.Drawing.Size(640, 41);
            // 
            // clientPanel
            // 
            this.clientPanel.Size = new System.Drawing.Size(640, 411);
            // 
            // MMTranslationForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(640, 411);
            this.Controls.Add(this.clientPanel);
            this.Name = "MMTranslationForm";
            this.Text = "MMTranslationForm";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MMTranslationFormFormClosing);
            this.bottomPanel.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

    }
    #endregion

    #region MMTranslationHistory
    /// <summary>
    /// A name-to-value dictionary in which setting a value replaces any earlier one, and reading a
    /// missing name gives null instead of throwing.
    /// </summary>
    public class MMTranslationHistoryItem : Dictionary<string, string>
    {
        public MMTranslationHistoryItem()
        {
        }

        public MMTranslationHistoryItem(String name, String value)
        {
            SetOrginalValue(name, value);
        }

        public bool HasOrginalValue(String name)
        {
            return ContainsKey(name);
        }

        /// <summary>
        /// sets the value
        /// </summary>
        /// <param name="name">translated string</param>
        /// <param name="value">string</param>
        public void SetOrginalValue(String name, String value)
        {
            if (ContainsKey(name))
            {
                Remove(name);
            }

            Add(name, value);
        }

        public string GetOrginalValue(String name)
        {
            if (ContainsKey(name))
            {
                return this[name];
            }
            return null;
        }

        /// <summary>
        /// Adds a row for each non-empty stored value that is not already in the table's first
        /// column. The value fills the first two columns and the third column gets an empty string.
        /// For example, "Open" adds the row Open, Open and "", and any further column, such as
        /// Include, is left empty.
        /// </summary>
        public void FillDataTable(ref System.Data.DataTable dt)
        {
            string columnname1 = dt.Columns[0].ColumnName;

            foreach (string value in Keys)
            {
                string s = this[value];
                if (!string.IsNullOrEmpty(s))
                {
                    DataRow[] rows = dt.Select(columnname1 + " = '" + s.Replace("'", "''") + "'");
                    if (rows.Length == 0)
                    {
                        dt.Rows.Add(s, s, "");
                    }
                }
            }
        }


    }
    #endregion
}
