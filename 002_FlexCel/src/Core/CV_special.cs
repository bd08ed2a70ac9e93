#region NET6_0 || NET8_0

using System;
using FlexCel.Render;

namespace FlexCel.Core 
{
	///<summary>This class contains helper methods to search an string for a particular char. It is designed for speed</summary>
	internal static class CV_special
	{
		/// <summary>
		/// Returns true when c appears anywhere in s; an empty s always gives false.
		/// </summary>
		public static bool Center([Keep] string s, [Keep] char c) => s.IndexOf(c) >= 0;
	}
}

#endregion NET6_0 || NET8_0
