using System;
using System.Reflection;

namespace MilaVia.Classes
{
	public class MMReflection
	{
		public delegate void LoopMethodsCallback(MethodInfo methodInfo, Attribute attribute);

		/// <summary>
		/// Calls back once for each attribute on each public method of the type; the callback
		/// keeps the attribute kinds it builds from (menu or tool items).
		/// </summary>
		public static void LoopMethods(Type type, LoopMethodsCallback callback)
		{
			foreach (MethodInfo methodInfo in type.GetMethods())
			{
				foreach (Attribute attribute in methodInfo.GetCustomAttributes(true))
				{
					callback(methodInfo, attribute);
				}
			}
		}
	}
}
