using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.Data;
using System.IO;
using System.Drawing;
using System.Reflection;


namespace MilaVia.Classes
{
    /// <summary>
    /// This class help to save and restore user customized properites of application. 
    /// </summary>
    public class MMSettingsHolder : IMMSettingsHolder
    {
        /// <summary>
        /// Constant holds name of column that contains parameter caption.
        /// </summary>
        private const String _captionHeader = "caption";
        /// <summary>
        /// Constant holds name of column that contains parameter value.
        /// </summary>
        private const String _valueHeader = "value";
        /// <summary>
        /// Error message about wrong settings file.
        /// </summary>
        private const String _wrongFile = "Wrong settings file!";
        /// <summary>
        /// Error message about wrong able to write to settings file.
        /// </summary>
        private const String _cannotWriteToFile = "Cannot write to settings file!";
        /// <summary>
        /// Error message about cannot create settings file.
        /// </summary>
        private const String _cannotCreateFile = "Cannot create settings file!";

        /// <summary>
        /// Instance of dataset that holds settings
        /// </summary>
        private DataSet _data;
        /// <summary>
        /// Path where the settings file is stored.
        /// </summary>
        private String _settingsPath = "";
        /// <summary>
        /// Flag set when the settings file could not be written.
        /// </summary>
        private bool bReadOnly;
        /// <summary>
        /// String by which all parmeters from particular plug-in begin..
        /// </summary>
        private String _KeyPrefix = "";
        public String KeyPrefix
        {
            get { return _KeyPrefix; }
            set { _KeyPrefix = value; }
        }
        /// <summary>
        /// This function add key prefix for particular
        /// </summary>
        /// <param name="key">key</param>
        /// <returns>key</returns>
        private String GetKey(String key)
        {
            // A prefix "Plug" and key "Size" give the table name "Plug_Size"; an empty prefix
            // leaves the key unchanged.
            if (_KeyPrefix != "")
                return _KeyPrefix + "_" + key;
            else
                return key;
        }
        /// <summary>
        /// last exception
        /// </summary>
        private Exception _lastException;
        public Exception LastException
        {
            get { return _lastException; }
            set { _lastException = value; }
        }
        /// <summary>
        /// Last time the message has shown about problem with settings file. Do not 
        /// display it two often.
        /// </summary>
        private DateTime _LastTimeMessage = DateTime.MinValue;
        /// <summary>
        /// Constructor - create new settings holder.
        /// </summary>
        /// <param name="path">path where the settings have to be stored</param>
        public MMSettingsHolder(String path)
        {
            // Cleared first, so after construction LastException holds only a failure from this
            // constructor.
            _lastException = null;
            //Save settings path.
            _settingsPath = path;
            //Create new data set with settings (name it is not important).
            _data = new DataSet("MMSettingsHolder");
            //If file not exists create new one.
            try
            {
                // A missing file is created holding an empty dataset, so the ReadXml below always
                // has a file to read.
                if (!File.Exists(_settingsPath))
                {
                    // The folder is created before the file because File.Create cannot create
                    // missing directories.
                    String dirPath = Directory.GetParent(_settingsPath).FullName + "\\";
                    if (!Directory.Exists(dirPath))
                        Directory.CreateDirectory(dirPath);
                    //Create new file of 0 size 
                    File.Create(_settingsPath).Close();
                    //Save just created data to new file 
                    _data.WriteXml(_settingsPath);
                }
            }
            catch(Exception e)
            {
                _lastException = e;
                // The original exception stays in LastException; the new one adds the path to the
                // message.
                throw new Exception(_cannotCreateFile + "(" + _settingsPath + "), " + e.Message);
            }
            //And load settings data from file
            try
            {
                // Loads into the still-empty dataset. An existing file that is not dataset XML
                // throws here and is reported as a wrong settings file.
                _data.ReadXml(_settingsPath);
            }
            catch (Exception e)
            {
                _lastException = e;
                throw new Exception(_wrongFile + "(" + _settingsPath + "), " + e.Message);
            }
        }
        /// <summary>
        /// This function returs one settings table by its key.
        /// </summary>
        /// <param name="Key">Key of setting table</param>
        /// <param name="CreateIfNotExists">Should the setting table be created if not exists</param>
        /// <returns>settings DataTable or NULL if not exists settings table and CreateIfNotExists == FALSE/returns>
        private DataTable GetSettingsDataTable(String Key, Boolean CreateIfNotExists)
        {
            //Need to add key prefix - so you could group settings paramaters to one
            //root setting table
            Key = GetKey(Key);
            //Search for settings table 
            DataTable settings = _data.Tables[Key];
            //Create one if not exists
            if ((settings == null) && (CreateIfNotExists))
            {
                // Each settings table has exactly two columns in this order: caption, then value.
                // SetSettingsObject adds rows as a two-item array that depends on this order.
                settings = _data.Tables.Add(Key);
                settings.Columns.Add(_captionHeader);
                settings.Columns.Add(_valueHeader);
            }
            return settings;
        }
        /// <summary>
        /// Gets a value that indicates if there is setting(value) under particula key and caption.
        /// </summary>
        /// <param name="Key">setting table key</param>
        /// <param name="Caption">setting caption</param>
        /// <returns>value or NULL as there are not setting by keys</returns>
        private Object GetSettingsObject(String Key, String Caption)
        {
            //Find settings table
            DataTable settings = GetSettingsDataTable(Key, false);
            //If table has been found...
            if (settings != null)
                //Find the proper setting with the Caption
                foreach (DataRow row in settings.Rows)
                    if (row[_captionHeader].ToString().Equals(Caption))
                        return row[_valueHeader];
            //Nothing has been found
            return null;
        }
        /// <summary>
        /// Gets a value that indicates if there is setting(value) under particula key and caption.
        /// </summary>
        /// <param name="Key">setting table key</param>
        /// <param name="Caption">setting caption</param>
        /// <param name="Caption">value</param>
        /// <returns>value or NULL as there are not setting by keys</returns>
        private void SetSettingsObject(String Key, String Caption, Object Value)
        {
            // Reset so LastException reflects only this call; TestWrite relies on this.
            _lastException = null;
            try
            {
                //Find settings table (create if does not exists).
                DataTable settings = GetSettingsDataTable(Key, true);
                //Search for FIRST setting that has proper caption
                foreach (DataRow row in settings.Rows)
                {
                    //Compare with caption we need 
                    if (row[_captionHeader].ToString().Equals(Caption))
                    {
                        //If we could set value - do it
                        if (Value != null)
                            row[_valueHeader] = Value;
                        else
                            settings.Rows.Remove(row);
                        //We have done the job - return
                        return;
                    }
                }
                //Seems that there are no setting witht he Caption - add one if 
                //value is not null...
                if (Value != null)
                {
                    // The order must match the column order created in GetSettingsDataTable:
                    // caption first, then value.
                    Object[] items = { Caption, Value };
                    //add one
                    settings.Rows.Add(items);
                }
            }
            catch (Exception e)
            {
                _lastException = e;
                throw new Exception("Problem with settings, " + e.Message);
            }
            finally
            {
                // The whole dataset is rewritten after every set, delete or failed change, so each
                // change is saved at once. A write failure is recorded in LastException but not
                // rethrown.
                try
                {
                    //Save settings table to XML file
                    _data.WriteXml(_settingsPath);
                }
                catch (Exception e)
                {
                    _lastException = e;
                    // The error box appears at most once every 20 seconds. The first failure
                    // always shows because the last-message time starts at DateTime.MinValue.
                    TimeSpan sinceLastMessage = DateTime.Now - _LastTimeMessage;
                    if (sinceLastMessage.TotalSeconds > 20)
                    {
                        MessageBox.Show(e.Message, _cannotWriteToFile);
                        _LastTimeMessage = DateTime.Now;
                    }
                }
            }
        }
        public Boolean TestWrite(String Key, String Caption, String Value)
        {
            // Setting the last-message time to now suppresses the error box during this probe
            // write. The old time is restored afterwards.
            DateTime oldDateTime = _LastTimeMessage;
            _LastTimeMessage = DateTime.Now;
            SetStringValue(Key, Caption, Value);
            _LastTimeMessage = oldDateTime;
            //return TRUE if not ReadOnly
            bReadOnly = (_lastException != null);
            // True when neither the change nor the file write raised an exception.
            return (_lastException == null);
        }

        public String GetPasswordValue(String Key, String Caption, String DefaultValue)
        {
            //Get password as a crupted form..
            String password = GetStringValue(Key, Caption, DefaultValue);
            // An empty stored value is returned as is, because empty passwords are never
            // encrypted.
            if (MMUtils.IsEmptyString(password))
                return password;
            else
                return MMCryptology.Decrypt(password);
        }

        public void SetPasswordValue(String Key, String Caption, String Value)
        {
            String cryptedValue = null;
            // An empty password becomes null, and a null value deletes the stored row instead of
            // saving an encrypted empty string.
            if (!MMUtils.IsEmptyString(Value))
                cryptedValue = MMCryptology.Encrypt(Value);
            //Save password crypted
            SetStringValue(Key, Caption, cryptedValue);
        }

        public String GetStringValue(String Key, String Caption, String defaultValue)
        {
            // Any lookup failure is swallowed and the default returned; the cause stays in
            // LastException.
            _lastException = null;
            try
            {
                //Find the setting object
                Object setting = GetSettingsObject(Key, Caption);
                //If found return the value
                if (setting != null)
                    return setting.ToString();
                else
                    //return default if none
                    return defaultValue;
            }
            catch (Exception e)
            {
                _lastException = e;
                //in case of any exception return default
                return defaultValue;
            }
        }

        public void SetStringValue(String Key, String Caption, String Value)
        {
            //Save value if not null or look for setting with the 
            //Caption and delete it
            SetSettingsObject(Key, Caption, Value);
        }

        //Gets DateTime value of setting under Key and caption. 

        public DateTime GetDateTimeValue(String Key, String Caption, DateTime defaultValue)
        {
            _lastException = null;
            // The stored text is parsed with Convert.ToDateTime in the current culture. Text
            // written under another culture may fail and fall back to the default.
            try
            {
                //Find the setting object
                Object setting = GetSettingsObject(Key, Caption);
                //If found return the value
                if (setting != null)
                    return Convert.ToDateTime(setting.ToString());
                else
                    //return default if none
                    return defaultValue;
            }
            catch (Exception e)
            {
                _lastException = e;
                //in case of any exception return default
                return defaultValue;
            }
        }

        /// <summary>
        /// The DateTime itself goes into the row; the file holds whatever the dataset writes for
        /// it.
        /// </summary>
        public void SetDateTimeValue(String Key, String Caption, DateTime Value)
        {
            //Save setting DateTime value under Key, caption.
            SetSettingsObject(Key, Caption, Value);
        }

        public void SetDateTimeTableValue(String key, String caption, DateTime[] values)
        {
            List<String> strings = new List<string>();
            foreach (DateTime item in values)
                strings.Add(item.ToString());
            // Dates are stored as culture-dependent ToString text, each followed by the list
            // separator.
            SetStringTableValue(key, caption, strings.ToArray());
        }

        public DateTime[] GetDateTimeTableValue(String Key, String Caption, DateTime[] DefaultValue)
        {
            // A null default is passed so that "not stored" can be told apart from a stored list.
            String[] strings =  GetStringTableValue(Key, Caption, null);
            if (strings == null)
                return DefaultValue;
            List<DateTime> dateTimes = new List<DateTime>();
            foreach (String item in strings)
            {
                try
                {
                    dateTimes.Add(Convert.ToDateTime(item));
                }
                catch
                {
                    // One unparsable item discards the whole list and returns the default.
                    return DefaultValue;
                }
            }
            return dateTimes.ToArray();
        }

        public Boolean GetBoolValue(String Key, String Caption, Boolean defaultValue)
        {
            try
            {
                //Returns the value of setting under Key, Value. 
                return Convert.ToBoolean(GetStringValue(Key, Caption, defaultValue.ToString()));
            }
            catch
            {
                return defaultValue;
            }
        }

        public void SetBoolValue(String Key, String Caption, Boolean Value)
        {
            //Set "true" or "false" stirng value
            if (Value)
                SetStringValue(Key, Caption, "true");
            else
                SetStringValue(Key, Caption, "false");
        }

        public void SetBoolValue(String Key, String Caption, Nullable <bool> Value)
        {
            //Save setting under Key, Value, only if value is not null. 
            if (Value.HasValue)
                SetBoolValue(Key, Caption, Value.Value);
        }

        public Int32 GetIntValue(String Key, String Caption, Int32 DefaultValue)
        {
            try
            {
                //Returns the value of setting under Key, Value. 
                return Convert.ToInt32(GetStringValue(Key, Caption, DefaultValue.ToString()));
            }
            catch
            {
                return DefaultValue;
            }
        }

        public void SetIntValue(String Key, String Caption, Int32 Value)
        {
            //Save setting under Key, Value. 
            SetStringValue(Key, Caption, Value.ToString());
        }

        public Int64 GetLongValue(String Key, String Caption, Int64 DefaultValue)
        {
            try
            {
                //Returns the value of setting under Key, Value. 
                return Convert.ToInt64(GetStringValue(Key, Caption, DefaultValue.ToString()));
            }
            catch
            {
                return DefaultValue;
            }
        }

        public void SetLongValue(String Key, String Caption, Int64 Value)
        {
            //Save setting under Key, Value. 
            SetStringValue(Key, Caption, Value.ToString());
        }
        /// <summary>
        /// Statir string splitter for string list
        /// </summary>
        private String _stringTableSelector = "\n";
        /// <summary>
        /// Saves value of setting under Key, Value. 
        /// </summary>
        /// <param name="Key"></param>
        /// <param name="Caption"></param>
        /// <param name="Value"></param>
        public void SetStringTableValue(String key, String caption, String[] values)
        {
            // Every item is followed by "\n", so {"a","b"} is stored as "a\nb\n". A null or empty
            // array stores "" as a row rather than deleting it.
            StringBuilder sb = new StringBuilder();
            if (values != null)
                for (Int32 i = 0; i < values.Length; i++)
                    sb.Append(values[i] + _stringTableSelector);
            SetStringValue(key, caption, sb.ToString());
        }
        /// <summary>
        /// Returns the value of setting under Key, Value. 
        /// </summary>
        /// <param name="key"></param>
        /// <param name="caption"></param>
        /// <param name="defaultValue"></param>
        /// <returns></returns>
        public String[] GetStringTableValue(String key, String caption, String[] defaultValue)
        {
            try
            {
                // Today's date text is used as a marker for "not stored". A stored value equal to
                // that exact text would also be read as missing.
                String testDate = DateTime.Today.ToString();
                String tbl = GetStringValue(key, caption, testDate);
                if (tbl.Equals(testDate))
                    return defaultValue;
                ArrayList ar = new ArrayList();
                // The loop reads only text that ends with "\n", so anything after the last
                // separator is dropped. An item that itself contains "\n" comes back as several
                // items.
                Int32 i = tbl.IndexOf(_stringTableSelector);
                while (i >= 0)
                {
                    String s = tbl.Substring(0, i);
                    // Skipping i + 1 characters assumes the separator is one character long.
                    tbl = tbl.Substring(i + 1);
                    ar.Add(s);
                    i = tbl.IndexOf(_stringTableSelector);
                }
                String[] res = new String[ar.Count];
                for (Int32 j = 0; j < res.Length; j++)
                    res[j] = ar[j].ToString();
                return res;
            }
            catch
            {
                return defaultValue;
            }
        }

        public List<String> GetStringListValue(String Key, String Caption, List<String> DefaultValue)
        {
            List<String> res = new List<String>();
            // DefaultValue must not be null, because ToArray is called on it. The result is always
            // a new list.
            String[] values = GetStringTableValue(Key, Caption, DefaultValue.ToArray());
            res.AddRange(values);
            return res;
        }

        public void SetStringListValue(String key, String caption, List<String> values)
        {
            // The values list must not be null.
            SetStringTableValue(key, caption, values.ToArray());
        }

        public void SetIntTableValue(String key, String caption, Int32[] values)
        {
            List<String> toSave = new List<String>();
            // The values array must not be null.
            foreach (Int32 item in values)
                toSave.Add(item.ToString());
            SetStringTableValue(key, caption, toSave.ToArray());
        }

        public Int32[] GetIntTableValue(String Key, String Caption, Int32[] DefaultValue)
        {
            String[] toResolv = GetStringTableValue(Key, Caption, null);
            if (toResolv == null)
                return DefaultValue;
            List<Int32> ints = new List<Int32>();
            foreach (String item in toResolv)
            {
                try
                {
                    ints.Add(Convert.ToInt32(item));
                }
                catch
                {
                    // One unparsable item discards the whole list and returns the default.
                    return DefaultValue;
                }
            }
            return ints.ToArray();
        }
        /// <summary>
        /// Returns the value of setting under Key, Caption. 
        /// </summary>
        /// <param name="Key"></param>
        /// <param name="Caption"></param>
        /// <param name="DefaultValue"></param>
        /// <returns></returns>
        public Color GetColor(String Key, String Caption, Color DefaultValue)
        {
            //Return saved setting DefaultValue is returned as reference
            String color = GetStringValue(Key, Caption, ColorTranslator.ToHtml(DefaultValue));
            // Stored text that is not a valid HTML colour is not caught here.
            return ColorTranslator.FromHtml(color);
            
        }
        /// <summary>
        /// Save setting under Key, Caption. 
        /// </summary>
        /// <param name="Key"></param>
        /// <param name="Caption"></param>
        /// <param name="Value"></param>
        public void SetColor(String Key, String Caption, Color Value)
        {
            //Save the parameter re
            SetStringValue(Key, Caption, ColorTranslator.ToHtml(Value));
        }

        public void SetDataTableValue(String key, String caption, DataTable value)
        {
            if (value != null)
            {
                StringWriter sw = new StringWriter();
                // The table is saved as its XML text in a single string setting.
                value.WriteXml(sw);
                SetStringValue(key, caption, sw.ToString());
            }
            else
                // A null table passes null on, which deletes the setting.
                SetStringValue(key, caption, null);
        }


        public DataTable GetDataTableValue(String key, String caption, DataTable DefaultValue)
        {
            if (DefaultValue != null)
            {
                // Data is read into a copy, so the default keeps its content when reading fails.
                // The copy supplies the schema for ReadXml.
                DataTable res = MMUtils.CopyDataTable(DefaultValue);
                // An empty default marks "not stored"; in that case the copy of the default is
                // returned.
                String data = GetStringValue(key, caption, "");
                if (!MMUtils.IsEmptyString(data))
                {
                    try
                    {
                        StringReader sr = new StringReader(data);
                        res.ReadXml(sr);
                    }
                    catch (Exception e)
                    {
                        _lastException = e;
                        return DefaultValue;
                    }
                }
                return res;
            }
            else
                return DefaultValue;
        }
        /// <summary>
        /// Delete whole key.
        /// </summary>
        /// <param name="key"></param>
        public void DeleteKey(String key)
        {
            // The key takes KeyPrefix, as in the get and set methods, and the file is rewritten.
            DataTable settings = GetSettingsDataTable(key, false);
            if (settings != null)
            {
                _data.Tables.Remove(settings);
                _data.WriteXml(_settingsPath);
            }
        }

        #region MEMBERS TO HANDLE OBJECTS
        public Boolean ReadOnly
        {
            get { return bReadOnly; }
        }
        public Object GetObjectValue(String Key, String Caption, Object DefaultValue)
        {
            // The supported type is chosen from the default's runtime type, so a null default
            // gives null.
            if (DefaultValue == null)
                return null;
            Type tp = DefaultValue.GetType();
            if (tp == typeof(String))
                return GetStringValue(Key, Caption, MMUtils.ToString(DefaultValue));
            if (tp == typeof(Boolean))
                return GetBoolValue(Key, Caption, Convert.ToBoolean(DefaultValue));
            if (tp == typeof(Int32))
                return GetIntValue(Key, Caption, Convert.ToInt32(DefaultValue));
            if (tp == typeof(String[]))
                return GetStringTableValue(Key, Caption, (String[])DefaultValue);
            if (tp == typeof(List<String>))
            {
                List<String> res = new List<String>();
                // Nothing stored gives a copy of the default's contents.
                String[] values = GetStringTableValue(Key, Caption, ((List<String>)DefaultValue).ToArray());
                res.AddRange(values);
                return res;
            }
            // Any other type gives null, which LoadProperites then leaves unassigned.
            return null;
        }
        public void SetObjectValue(String Key, String Caption, Object Value)
        {
            // Null values are skipped, so a property that is now null keeps its earlier stored
            // value.
            if (Value == null)
                return;
            // The exact runtime type is compared, so subclasses and other types are not saved.
            Type tp = Value.GetType();
            if (tp == typeof(String))
                SetStringValue(Key, Caption, MMUtils.ToString(Value));
            else
                if (tp == typeof(Boolean))
                SetBoolValue(Key, Caption, Convert.ToBoolean(Value));
            else
                if (tp == typeof(Int32))
                SetIntValue(Key, Caption, Convert.ToInt32(Value));
            else 
                if (tp == typeof(String[]))
                SetStringTableValue(Key, Caption, (String[])Value);
            else
                if (tp == typeof(List<String>))
            {
                List<String> saveList = Value as List<String>;
                SetStringTableValue(Key, Caption, saveList.ToArray());
            }
        }
        public static void SaveProperites(String Key, Object sender, IMMSettingsHolder settings)
        {
            if (sender == null)
                return;
            Type tp = sender.GetType();
            foreach (PropertyInfo pi in tp.GetProperties())
            {
                // Every public property is read. Values of unsupported types are ignored by
                // SetObjectValue.
                settings.SetObjectValue(Key, pi.Name, pi.GetValue(sender, null));
            }
        }
        public static void LoadProperites(String Key, Object sender, IMMSettingsHolder settings)
        {
            if (sender == null)
                return;
            Type tp = sender.GetType();
            foreach (PropertyInfo pi in tp.GetProperties())
            {
                // The property's current value is both the default and the type selector for the
                // lookup.
                Object value = settings.GetObjectValue(Key, pi.Name, pi.GetValue(sender, null));
                // Only writable properties of a supported type are assigned; GetObjectValue maps
                // any other type to null.
                if (pi.CanWrite && value != null)
                    pi.SetValue(sender, value, null);
            }
        }
        #endregion
    }
}
