using System;
using System.IO;
using System.Windows.Forms;
using System.Reflection;
using System.Collections;
using System.Resources;
using System.Collections.Generic;
using System.Data;
using Microsoft.Win32;
using MilaVia.Classes;
using MilaVia.Types;

namespace MilaVia.Dialogs
{
    public class MMTranslation
    {
        private readonly String _translationResourceID;
        private DataSet _translationSet;
        private int language = -1;

        private ArrayList al = new ArrayList();

        private static MMTranslationHistory translationHistory = new MMTranslationHistory();
        private static string[] propertyToTranslate = new string[] { "Text", "ToolTipText" };
        private static List<string> classesNotTranslate = new List<string>(new string[] { "Pointer", "RichTextBox" });
        private static string[] newLineStr = { @"\n" };

        public MMTranslation(string translationResourceID)
        {
            _translationResourceID = translationResourceID;

            if (!string.IsNullOrEmpty(translationResourceID))
            {
                string s = MMApplication.DoGetString(_translationResourceID);
                if (!string.IsNullOrEmpty(s))
                {
                    System.IO.TextReader textReader = new System.IO.StringReader(MMApplication.DoGetString(_translationResourceID));

                    _translationSet = new DataSet();
                    _translationSet.ReadXml(textReader);
                    if (_translationSet.Tables.Count < 1)
                        _translationSet = null;
                    else if (_translationSet.Tables[0].Columns.Count < 1)
                        _translationSet = null;
                }
            }

            MMUtils.DeleteRegistry(Registry.CurrentUser, MMApplication.GetApplicationName());
            language = MMUtils.GetAsInt(MMUtils.ReadFromRegistry(Registry.CurrentUser, @"Software\" + MMApplication.GetApplicationName(), MMForm.REG_ENTRY_LANGUAGE), 0);
            int allowTranslate = MMUtils.GetAsInt(MMUtils.ReadFromRegistry(Registry.CurrentUser, @"Software\" + MMApplication.GetApplicationName(), MMForm.REG_ENTRY_ALLOW_TRANSLATE), -1);
            if (allowTranslate == 0)
                _translationSet = null;
        }

        public string Language
        {
            get
            {
                if (_translationSet != null && _translationSet.Tables.Count > 0 && _translationSet.Tables[0].Columns.Count > language + 1)
                    return _translationSet.Tables[0].Columns[language + 1].ColumnName;
                else
                    return null;
            }
            set
            {
                if (_translationSet != null && _translationSet.Tables.Count > 0)
                {
                    for (int i = 1; i < _translationSet.Tables[0].Columns.Count; i++)
                        if (_translationSet.Tables[0].Columns[i].ColumnName == value)
                        {
                            language = i - 1;
                            MMUtils.SaveToRegistry(language, Registry.CurrentUser, @"Software\" + MMApplication.GetApplicationName(), MMForm.REG_ENTRY_LANGUAGE);
                            return;
                        }
                    language = 0;
                }
            }
        }

        public string[] Languages
        {
            get
            {
                if (_translationSet != null && _translationSet.Tables.Count > 0 && _translationSet.Tables[0].Columns.Count > 1)
                {
                    string[] ret = new string[_translationSet.Tables[0].Columns.Count - 1];
                    for (int i = 1; i < _translationSet.Tables[0].Columns.Count; i++)
                        ret[i - 1] = _translationSet.Tables[0].Columns[i].ColumnName;
                    return ret;
                }
                else
                    return null;
            }
        }

        private string TranslateString(string stringToTranslate)
        {
            string s = GetString(stringToTranslate);
            if (s != null)
            {
                string[] sl = s.Split(newLineStr, StringSplitOptions.None);
                System.Text.StringBuilder sb = new System.Text.StringBuilder();
                foreach (string sln in sl)
                {
                    if (sb.Length > 0)
                        sb.AppendLine("");
                    sb.Append(sln);
                }
                return sb.ToString();
            }
            else
                return stringToTranslate;

        }

        public object Translate(object sender)
        {
            if (sender is String)
            {
                return TranslateString(sender as String);
            }

            al.Clear();//czyszczenie przy rozpoczeciu tlumaczenia
            TranslateObject(sender);
            return sender;
        }

        private void TranslateObject(object sender)
        {
            if (sender == null)
                return;

            Type t = sender.GetType();
            if (classesNotTranslate.IndexOf(t.Name) >= 0)
                return;

            int HashCodeID = sender.GetHashCode();
            if (al.IndexOf(HashCodeID) >= 0)
                return;
            al.Add(HashCodeID);

            for (; t != typeof(Object); t = t.BaseType)
            {
                if (t.IsAbstract)
                    return;

                //type properties
                foreach (string s in propertyToTranslate)
                {
                    PropertyInfo pi = t.GetProperty(s);
                    if (pi != null)
                    {
                        string orginalValue = translationHistory.GetOrginalValue(HashCodeID, s);
                        if (orginalValue == null)
                        {
                            orginalValue = MMUtils.GetAsString(pi.GetValue(sender, null));
                            translationHistory.SetOrginalValue(HashCodeID, s, orginalValue);
                        }
                        string translatedValue = TranslateString(orginalValue);
                        try
                        {
                            if (translatedValue != null)
                                pi.SetValue(sender, translatedValue, null);
                        }
                        catch (Exception ex)
                        {
                            MMApplication.DoAddLogMessage("MMTranslation", ex.Message, MMLogMessageType.Error);
                        }
                    }
                }

                //fields
                FieldInfo[] fieldInfos = t.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static);
                foreach (FieldInfo fieldInfo in fieldInfos)
                {
                    if (fieldInfo.FieldType != typeof(System.IntPtr) && !fieldInfo.FieldType.IsPointer)
                    {//nie wolno sprawdzac tego typu

                        bool translateField = true;
                        object[] attributes = fieldInfo.GetCustomAttributes(typeof(MMTranslationAttribute), true);
                        if (attributes != null)
                            foreach (MMTranslationAttribute attribute in attributes)
                                if (!attribute.AllowTranslate)
                                {
                                    translateField = false;
                                    break;
                                }

                        if (translateField)
                        {
                            try
                            {
                                object fieldValue = fieldInfo.GetValue(sender);
                                if (fieldValue is IEnumerable)
                                {
                                    IEnumerable enumerable = fieldValue as IEnumerable;
                                    foreach (object fieldEnumerableObject in enumerable)
                                        TranslateObject(fieldEnumerableObject);
                                }
                                TranslateObject(fieldValue);
                            }
                            catch (Exception ex)
                            {
                                MMApplication.DoAddLogMessage("MMTranslation", ex.Message, MMLogMessageType.Error);
                            }
                        }
                    }
                }
            }
        }

        public void ShowTranslationForm()
        {
            MMTranslationForm tf = new MMTranslationForm(this);
            tf.ShowDialog();
            tf.Dispose();
        }

        public void FillDataTable(ref DataTable dt)
        {
            translationHistory.FillDataTable(ref dt);
        }

        private string GetString(string StringID)
        {
            try
            {
                if (_translationSet != null)
                {
                    string t = _translationSet.Tables[0].Columns[0].ColumnName;
                    DataRow[] dtr = _translationSet.Tables[0].Select(t + " = '" + (StringID ?? "").Replace("'", "''") + "'");
                    if (dtr.Length > 0)
                        return MMUtils.GetAsString(dtr[0][language + 1]);
                }
            }
            catch (Exception)
            {
#if DEBUG
                throw;
#endif
            }
            return null;
        }
    }
}
