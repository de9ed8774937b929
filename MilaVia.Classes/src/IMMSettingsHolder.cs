/*
 * Declares a typed settings store contract in which every get and set method takes a key and a
 * caption, and each getter also takes a fallback value of its own return type. The stored types
 * range from strings, numbers, dates, booleans and colors to arrays, lists, data tables, passwords
 * and plain objects. A settable KeyPrefix, a get-only ReadOnly flag and the bool-returning
 * TestWrite sit beside the accessors.
 */
using System;
using System.Collections.Generic;

namespace MilaVia.Classes
{
    public interface IMMSettingsHolder
    {
        string GetStringValue(string Key, string Caption, string DefaultValue);
        void SetStringValue(string Key, string Caption, string Value);
        DateTime GetDateTimeValue(string Key, string Caption, DateTime DefaultValue);
        void SetDateTimeValue(string Key, string Caption, DateTime Value);
        DateTime[] GetDateTimeTableValue(string Key, string Caption, DateTime[] DefaultValue);
        void SetDateTimeTableValue(string key, string caption, DateTime[] values);
        bool GetBoolValue(string Key, string Caption, bool DefaultValue);
        void SetBoolValue(string Key, string Caption, bool Value);

        /// <summary>
        /// Overload taking a nullable bool, so a caller can pass an unset value; how null is stored
        /// is left to the implementer.
        /// </summary>
        void SetBoolValue(string Key, string Caption, Nullable<bool> Value);

        int GetIntValue(string Key, string Caption, int DefaultValue);
        void SetIntValue(string Key, string Caption, int Value);


        long GetLongValue(string Key, string Caption, long DefaultValue);
        void SetLongValue(string Key, string Caption, long Value);

        string[] GetStringTableValue(string Key, string Caption, string[] DefaultValue);
        void SetStringTableValue(string key, string caption, string[] values);
        List<string> GetStringListValue(string Key, string Caption, List<string> DefaultValue);
        void SetStringListValue(string key, string caption, List<string> values);
        int[] GetIntTableValue(string Key, string Caption, int[] DefaultValue);
        void SetIntTableValue(string key, string caption, int[] values);
        System.Data.DataTable GetDataTableValue(string key, string caption, System.Data.DataTable DefaultValue);
        void SetDataTableValue(string key, string caption, System.Data.DataTable value);
        /// <summary>
        /// Passwords share the string type with GetStringValue but have their own pair of methods,
        /// keeping them distinct from plain strings.
        /// </summary>
        string GetPasswordValue(string Key, string Caption, string DefaultValue);
        void SetPasswordValue(string Key, string Caption, string Value);
        System.Drawing.Color GetColor(string Key, string Caption, System.Drawing.Color DefaultValue);
        void SetColor(string Key, string Caption, System.Drawing.Color Value);
        object GetObjectValue(string Key, string Caption, object DefaultValue);
        void SetObjectValue(string Key, string Caption, object Value);
        /// <summary>
        /// Takes only a key, with no caption, unlike the get and set methods.
        /// </summary>
        void DeleteKey(string key);

        string KeyPrefix { get; set; }
        bool TestWrite(string Key, string Caption, string Value);

        /// <summary>
        /// Get-only, unlike KeyPrefix, so callers cannot switch a holder to read-only through this
        /// interface.
        /// </summary>
        bool ReadOnly { get; }
    }
}
