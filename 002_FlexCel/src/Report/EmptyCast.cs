/*
 * Maps string names to HtmlOptions objects, using ordinal case-insensitive key comparison, so
 * names that differ only in letter case share a single entry.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;
using System.ComponentModel.Design;
using System.Drawing.Imaging;
using System.Runtime.CompilerServices;

namespace FlexCel.Report
{
	internal sealed class EmptyCast : Dictionary<string, HtmlOptions>
	{
		#region Constructors
		public EmptyCast()
			: base(StringComparer.OrdinalIgnoreCase)
		{
		}
		#endregion
	}
}
