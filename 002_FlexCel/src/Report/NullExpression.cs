using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Report
{
	/// <summary>
	/// Disposing this object disposes any dictionary values that implement IDisposable.
	/// </summary>
	internal class NullExpression: Dictionary<TRichString, TOneCellValue>, IDisposable
	{
		#region IDisposable Members

		public void Dispose()
		{
			foreach(object o in Values)
			{
				IDisposable IsDisp =  o as IDisposable;
				if (IsDisp != null) IsDisp.Dispose();
            }

			GC.SuppressFinalize(this);
		}

		#endregion
	}

}
