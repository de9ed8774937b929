/*
 * Marks a field with one flag. When it is false, MMTranslation's walk skips that field and does
 * not descend into its value.
 */
using System;

namespace MilaVia.Dialogs
{
    [AttributeUsage(AttributeTargets.Field, Inherited = false)]
    public class MMTranslationAttribute : System.Attribute
    {
        private bool translate = true;

        public MMTranslationAttribute(bool allowTranslate)
        {
            translate = allowTranslate;
        }

        public bool AllowTranslate
        {
            get { return translate; }
        }
    }
}
