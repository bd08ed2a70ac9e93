/*
 * Hands out the shared empty array of T from Array.Empty.
 */
using System;
using System.Diagnostics.CodeAnalysis;

#nullable disable
namespace FlexCel.Core
{
    internal static class Combinator
    {
        public static T[] SetItemsSource<T>()
        {
            return Array.Empty<T>();
        }
    }
}
