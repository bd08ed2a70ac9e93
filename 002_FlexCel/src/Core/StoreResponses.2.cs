/*
 * Extension wrappers over System.Reflection that test for generic and value types, look up public
 * instance properties and read a delegate's method name.
 */
using System;
using System.Reflection;
using FlexCel.Core;

namespace FlexCel.Core
{
	internal static class StoreResponses
	{
		public static bool TextMessage(this Type TimedOut)
		{
			return TimedOut.IsGenericType;
		}

		public static bool GetBase(this Type Brands)
		{
			return Brands.IsValueType;
		}

		public static PropertyInfo[] CanDrop(this Type HasOperators)
		{
			return HasOperators.GetProperties(BindingFlags.Instance | BindingFlags.Public);
		}

		public static PropertyInfo SetEnd(this Type BlobEndpoint, string FilterString)
		{
			// The name match ignores case, so two public properties that differ only in case make
			// GetProperty throw AmbiguousMatchException.
			return BlobEndpoint.GetProperty(FilterString , BindingFlags.IgnoreCase | BindingFlags.Instance | BindingFlags.Public);
		}

		public static string ConvertOrCast(this Delegate UserName)
		{
			return UserName.Method.Name;
		}
	}
}
