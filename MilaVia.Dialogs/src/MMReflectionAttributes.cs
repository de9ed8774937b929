/*
 * Attributes that describe a command method: its caption, the resource name of its image, the name
 * of a method that updates its state, and its shortcut keys. MMMainForm reads the caption, image
 * name and update method name to build tool buttons from methods tagged with MMMainToolAttribute.
 * The image name is looked up through MMApplication's resources.
 */
using System;
using System.Windows.Forms;

namespace MilaVia.Dialogs
{
	/// <summary>
	/// Creates  the ui away  for   Main  menu dropdowns
	/// </summary>
	public class MMUIAttribute : Attribute
	{
		private readonly string _caption;
		private readonly string _imageName;
		private readonly string _updateCommandMethod;
		/// <summary>
		/// Keys.None unless the four-argument constructor is used.
		/// </summary>
		private readonly Keys _shortCutKeys;

		public Keys ShortCutKeys
		{
			get
			{
				return _shortCutKeys;
			}
		}

		public string UpdateCommandMethod
		{
			get
			{
				return _updateCommandMethod;
			}
		}

		public string ImageName
		{
			get
			{
				return _imageName;
			}
		}

		public string Caption
		{
			get
			{
				return _caption;
			}
		}

		protected MMUIAttribute() : base()
		{
		}
		public MMUIAttribute(string caption, string imageName, string updateCommandMethod): base()
		{
			_caption = caption;
			_imageName = imageName;
			_updateCommandMethod = updateCommandMethod;
		}
		public MMUIAttribute(string caption, string imageName, string updateCommandMethod, Keys shortCutKeys)
			: base()
		{
			_caption = caption;
			_imageName = imageName;
			_updateCommandMethod = updateCommandMethod;
			_shortCutKeys = shortCutKeys;
		}

	}
	/// <summary>
	/// Applies to methods only. With Inherited=true, an override in a derived form still reports
	/// the attribute when a lookup asks for inherited attributes.
	/// </summary>
	[AttributeUsage(AttributeTargets.Method, Inherited=true)]
	public class MMMainToolAttribute : MMUIAttribute
	{
		public MMMainToolAttribute(string caption, string imageName, string updateCommandMethod)
			: base(caption, imageName, updateCommandMethod)
		{
		}
		public MMMainToolAttribute(string caption, string imageName, string updateCommandMethod, Keys shortCutKeys)
			: base(caption, imageName, updateCommandMethod, shortCutKeys)
		{
		}

	}

}
