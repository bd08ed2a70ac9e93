using System;
using System.Linq;
using FlexCel.Core;
using System.Drawing.Imaging;

using FlexCel.XlsAdapter;

namespace FlexCel.Core
{
    /// <summary>
    /// Character test helper.
    /// </summary>
    internal static class Router3
    {
		/// <summary>
		/// Test if a string contains a char.
		/// </summary>
		/// <param name="s">Full string.</param>
		/// <param name="c">Char to be tested.</param>
		/// <returns>True if the string contains the char. False otherwise.</returns>
		public static bool TestSizeAndAll([Keep]string s, [Keep] char c)
		{
			// Uses the string overload of Contains; s must not be null.
			return s.Contains(c.ToString() );
		}
    }
}
