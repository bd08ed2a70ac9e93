/*
 * Extension methods for reflection on Type and Delegate, going through TypeInfo and runtime
 * properties: whether a type is generic or a value type, its public readable instance properties,
 * one such property by name, and a delegate's method name.
 */
using System;
using System.Reflection;
using System.Linq;
namespace FlexCel.Core
{
	static class NancyContext
	{
		public static bool NotReachable([Keep] this Type t)
		{
			return t.GetTypeInfo().IsGenericType;
		}
			
		public static bool AsWriteAll([Keep] this Type t)
		{
			return t.GetTypeInfo().IsValueType;
		}

		public static PropertyInfo[] CreateTables([Keep] this Type t)
		{
			return (from PropertyInfo p in t.GetRuntimeProperties() where p.GetMethod != null && p.GetMethod.IsPublic && !p.GetMethod.IsStatic select p).ToArray<PropertyInfo>();
		}

		public static PropertyInfo SetMaxAge([Keep] this Type t, [Keep] string name)
		{
			// The name match ignores case; null is returned when no property matches.
			return (from PropertyInfo p in t.GetRuntimeProperties() where p.GetMethod != null && p.GetMethod.IsPublic && !p.GetMethod.IsStatic && String.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase) select p).FirstOrDefault<PropertyInfo>();
		}

		public static string RedrawText([Keep] this Delegate d)
		{
			MethodInfo uc = d.GetMethodInfo();
			return uc.Name;
		}
	}
}
