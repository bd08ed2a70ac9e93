using System;
using System.Reflection;

namespace FlexCel.Core
{
	internal static class StreamPosition
	{
		/// <summary>
		/// Returns the assembly that defines this helper type.
		/// </summary>
		public static Assembly DisplayModal()
		{
			TypeInfo typeInfo = typeof(StreamPosition).GetTypeInfo();
			return typeInfo.Assembly;
		}

		/// <summary>
		///  Retrieves the enclosing Assembly that has this Type.
		/// </summary>
		/// <param name="type">The Type</param>
		/// <returns>The enclosing Assembly that has this Type.</returns>
		public static Assembly BindSetIndex(this Type type)
		{
			TypeInfo typeInfo = type.GetTypeInfo();
			return typeInfo.Assembly;
		}
	}
}
