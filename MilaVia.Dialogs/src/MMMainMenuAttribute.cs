/*
 * Marks a method with a caption, an image name and an update-method name, all passed unchanged to
 * MMUIAttribute.
 */
using System;

namespace MilaVia.Dialogs
{
    [AttributeUsage(AttributeTargets.Method, Inherited = true)]
    public class MMMainMenuAttribute : MMUIAttribute
    {
        public MMMainMenuAttribute(string caption, string imageName, string updateCommandMethod)
            : base(caption, imageName, updateCommandMethod)
        {
        }
    }
}
