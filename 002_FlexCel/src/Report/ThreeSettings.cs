/*
 * Maps rich strings to cell values. Dispose disposes every value that implements IDisposable but
 * leaves all entries in the dictionary.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Report
{
	internal class ThreeSettings : Dictionary<TRichString, TOneCellValue>, IDisposable
	{

		public ThreeSettings()
		{

		}

		public void Dispose()
		{
			foreach (object cv in Values)
			{
				IDisposable disp = cv as IDisposable;
				if (disp != null) disp.Dispose();
			}

			GC.SuppressFinalize(this);

		}
	}
}
