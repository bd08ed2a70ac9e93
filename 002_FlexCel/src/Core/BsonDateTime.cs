/*
 * Wraps reflection queries as extension methods on Type and Delegate: whether a type is generic or
 * a value type, its public instance properties, a case-insensitive lookup of one property by name,
 * and a delegate's method name. Each method is a single call, with no shared state.
 */
using System;
using System.Reflection;
using System.Linq;
using System.Diagnostics.CodeAnalysis;


namespace FlexCel.Core
{
    /// <summary>
    /// Reflection helper extension methods.
    /// </summary>
    internal static class BsonDateTime
    {
        public static bool OnHelp([Keep]this Type t)
        {
            return t.GetTypeInfo().IsGenericType;
        }

        public static bool GetFieldIndex([Keep] this Type t)
        {
            return t.GetTypeInfo().IsValueType;
        }

        public static PropertyInfo[] RegisterPing([Keep][DynamicallyAccessedMembers(DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties)] this Type t)
        {
            return t.GetProperties(BindingFlags.Public | BindingFlags.Instance);
        }

        public static PropertyInfo GetIntProperty([Keep][DynamicallyAccessedMembers(DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties)] this Type t, [Keep]string name)
        {
            // Returns the first property whose getter is public and non-static and whose name
            // matches ignoring case, for example "width" finding "Width"; setter-only properties
            // are skipped, and the result is null when nothing matches.
            return t.GetRuntimeProperties().Where(p => p.GetMethod != null && p.GetMethod.IsPublic && !p.GetMethod.IsStatic && string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase)).FirstOrDefault();
        }

        public static string DeleteWorkItem([Keep] this Delegate d)
        {
            return d.GetMethodInfo().Name;
        }
    }
}
