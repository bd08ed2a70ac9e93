/*
 * Holds two arrays of TOneCellValue and an integer; Dispose disposes every non-null element of
 * both arrays.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Report
{
	#region RestfulService
	internal class RestfulService: IDisposable
	{
		internal TOneCellValue[] TypeOfPattern;
		internal int PromptTags;
		internal TOneCellValue[] LBracket;

		#region IDisposable Members

		public void Dispose()
		{
			// Either array may be null, and null entries inside an array are skipped.
			if (TypeOfPattern != null)
			{
				foreach(var c in TypeOfPattern)
				{
					if (c != null) c.Dispose();
				}
			}

			if (LBracket != null)
			{
				foreach(var o in LBracket)
				{
					if (o != null) o.Dispose();
				}
			}

			GC.SuppressFinalize(this);
		}

		#endregion
	}
	#endregion //RestfulService
}
