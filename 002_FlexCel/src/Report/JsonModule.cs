/*
 * Collects OrderExpired entries built from hyperlink, range and cell-value arguments, and exposes
 * them by index and count. Dispose disposes each non-null entry once; the InlineTok flag makes
 * later calls do nothing, and Dispose(false) only sets that flag.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Report
{
	internal class JsonModule : IDisposable
	{
		private readonly List<OrderExpired> BlockSize = new List<OrderExpired>();
		private bool InlineTok;

		internal void SetupTextBox(THyperLink Centimeters, TXlsCellRange AnIEnumerable, TOneCellValue Fronttrack, TOneCellValue ValueToCompare, TOneCellValue ShowLines, int FieldHandle)
		{
			BlockSize.Add(new OrderExpired(Centimeters, AnIEnumerable, Fronttrack, ValueToCompare, ShowLines, FieldHandle));
		}

		internal int UserAgent
		{
			get { return BlockSize.Count; }
		}

		internal OrderExpired this[int LeaseDuration]
		{
			get { return BlockSize[LeaseDuration]; }
		}


		protected virtual void Dispose(bool Myself)
		{
			if (!InlineTok)
			{
				if (Myself)
				{
					for (int i = 0; i < BlockSize.Count; i++)
					{
						if (BlockSize[i] != null) BlockSize[i].Dispose();
					}
					
				}
				InlineTok = true;
			}
		}
		#region IDisposable Members

		public void Dispose()
		{
			Dispose(true);
		}
		#endregion
	}
}
