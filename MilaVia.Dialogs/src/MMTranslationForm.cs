/*
 * Lets a user edit the translation table in a grid and save it. The table comes from a fixed XML
 * file, or is a new table when the file is missing, and gains a row for each original string
 * MMTranslation has recorded. OnShown binds the grid, which loads the table through Translation.
 * OK then writes the XML file and rebuilds the resources file, with its "Translation" entry
 * replaced by the rows marked Include.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Data;
using System.Resources;
using System.IO;

namespace MilaVia.Dialogs
{
    public class MMTranslationForm : MMDialog
	{
        /// <summary>
        /// Built here and added to Controls only in OnShown, above the hidden client panel.
        /// </summary>
        private readonly DataGridView gridView = new DataGridView();
        private readonly MMTranslation translation;
        /// <summary>
        /// Null until Translation is first read. ButtonOkClick uses it directly and relies on
        /// OnShown having loaded it.
        /// </summary>
        private DataSet ds;
        private System.ComponentModel.IContainer components;

        protected MMTranslationForm() 
        {
            InitializeComponent();
        }
        public MMTranslationForm(MMTranslation translation)
        {
            InitializeComponent();
            
            this.translation = translation;
        }

        private string GetDataSetLocation()
        {
            // Fixed absolute path built from the application name. Example: application "Shop"
            // gives C:\MilaVia\Sources\MMShop\Translation.xml.
            string location = @"C:\MilaVia\Sources\MM" + MMApplication.GetApplicationName() + @"\Translation.xml";
            return location;
        }

        /// <summary>
        /// The compiled resources file beside the XML. OK first writes its replacement to this path
        /// plus ".new".
        /// </summary>
        private string GetResourceLocation()
        {
            string location = @"C:\MilaVia\Sources\MM" + MMApplication.GetApplicationName() + @"\Resources\Resources.resources";
            return location;
        }

        public System.Data.DataTable Translation
        {
            get
            {
                if (ds == null)
                {
                    ds = new DataSet();

                    if (File.Exists(GetDataSetLocation()))
                    {
                        ds.ReadXml(GetDataSetLocation());

                        // A file with no tables leaves ds empty, and the getter then returns null.
                        // It also returns null when the first table is not named Translation.
                        if (ds.Tables.Count > 0)
                        {
                            DataTable dt = ds.Tables[0];
                            translation.FillDataTable(ref dt);
                        }
                    }
                    else
                    {
                        // tworzenie nowej Tabeli
                        DataTable dt = ds.Tables.Add("Translation");
                        //columns
                        dt.Columns.Add("Value");
                        dt.Columns.Add("English");
                        dt.Columns.Add("Polski");
                        // Include must stay last. ButtonOkClick treats the last column as the flag
                        // and leaves it out of the exported table. It is a true/false column, so the
                        // grid takes no other value.
                        dt.Columns.Add("Include", typeof(bool));//na koncu zawsze flaga include

                        // New rows fill only the first three columns: the key, English set to the
                        // key, and an empty Polski. Include stays null, so these rows are left out
                        // on OK until ticked.
                        translation.FillDataTable(ref dt);
                    }
                }
                return ds.Tables["Translation"];
            }
        }

        [EditorBrowsable()]
        protected override void OnShown(System.EventArgs e)
        {
            base.OnShown(e);

            FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
            ClientPanel.Visible = false;

            gridView.Dock = DockStyle.Fill;
            Controls.Add(gridView);
            gridView.BringToFront();

            Text = GetDataSetLocation();
            // This is the first read of Translation, so the table is loaded or created here.
            gridView.DataSource = Translation;
        }

        private void ButtonOkClick(object sender, EventArgs e)
        {
            // save Xml, with the schema, so a column with no value yet and the type of Include
            // are read back
            ds.WriteXml(GetDataSetLocation(), XmlWriteMode.WriteSchema);
            // przepisywanie do dataset bez deleted rows
            DataSet xmlDataSet = new DataSet();
            DataTable newDt = xmlDataSet.Tables.Add("Translation");
            // Every column except the last, Include, is copied, and columns added by name hold
            // strings.
            for (int i = 0; i < ds.Tables[0].Columns.Count - 1; i++)
                newDt.Columns.Add(ds.Tables[0].Columns[i].ColumnName);
            string includeColumnName = ds.Tables[0].Columns[ds.Tables[0].Columns.Count - 1].ColumnName;
            foreach (DataRow dr in ds.Tables[0].Rows)
            {
                bool include = false;
                // A null Include counts as not included.
                if (!dr.IsNull(includeColumnName))
                    include = Convert.ToBoolean(dr[includeColumnName]);
                if (include)
                {
                    object[] newdr = new object[ds.Tables[0].Columns.Count - 1];
                    for (int i = 0; i < ds.Tables[0].Columns.Count - 1; i++)
                        newdr[i] = dr[i];
                    newDt.Rows.Add(newdr);
                }
            }
            // jako string
            TextWriter ptr = new StringWriter();
            // Written without schema; this string replaces the Translation resource.
            xmlDataSet.WriteXml(ptr);
            string oldResourceLocation = GetResourceLocation();
            ResourceReader rr = new ResourceReader(oldResourceLocation);
            IDictionaryEnumerator de = rr.GetEnumerator();
            string newResourceLocation = GetResourceLocation() + ".new";
            ResourceWriter rw = new ResourceWriter(newResourceLocation);
            while (de.MoveNext())
            {
                string s = (string)de.Key;
                object o = de.Value;
                // Every other resource is copied unchanged. If no key is named Translation, the
                // new table is not added at all.
                if (s == "Translation")
                {
                    o = ptr.ToString();
                }
                rw.AddResource(s, o);
            }
            // Closing the writer writes the .new file, and the reader must release the old file
            // before it is overwritten below.
            rw.Close();
            rr.Close();

            File.Copy(newResourceLocation, oldResourceLocation, true);
            File.Delete(newResourceLocation);
        }

        private void MMTranslationFormFormClosing(object sender, FormClosingEventArgs e)
        {
            // Asks only when the form is closing with Cancel; any answer but OK keeps the form
            // open.
            if (DialogResult == DialogResult.Cancel)
                if (MessageBox.Show("Close and lose changes?", "Confirm cancel",
                    MessageBoxButtons.OKCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) != DialogResult.OK)
                    e.Cancel = true;
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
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
}
