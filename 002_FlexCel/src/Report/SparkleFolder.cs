/*
 * Holds two TOneCellValue arrays and an int; Dispose disposes every non-null element of both
 * arrays, skipping null arrays, then suppresses finalization.
 */
using System.Diagnostics.CodeAnalysis;
using FlexCel.Core;
using System;

namespace FlexCel.Report
{
	internal class SparkleFolder: IDisposable
	{
		internal TOneCellValue[] TargetChain;
		internal int IdPropertyName;
		internal TOneCellValue[] ResponseID;

		public void Dispose()
		{
			if (TargetChain != null)
			{
				foreach (var d in TargetChain)
				{
					if (d != null) d.Dispose();
				}
			}

			if (ResponseID != null)
			{
				foreach (var bt in ResponseID)
				{
					if (bt != null) bt.Dispose();
				}
			}
			GC.SuppressFinalize(this);
		}
	}
}
