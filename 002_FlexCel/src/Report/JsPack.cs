/*
 * Holds two arrays of TOneCellValue plus an integer; disposing it disposes every non-null entry in
 * both arrays.
 */
using FlexCel.Core;

namespace FlexCel.Report
{
	internal  class JsPack: System.IDisposable
	{
		internal TOneCellValue[] NoMatches; 
		internal int Prepare1; 
		internal TOneCellValue[] ContinuePrompt;
		#region IDisposable Members

		public void Dispose()
		{
			if (NoMatches != null)
			{
				foreach (TOneCellValue exp in NoMatches)
				{
					if (exp != null) exp.Dispose();
				}
			}
			if (ContinuePrompt != null)
			{
				foreach (TOneCellValue exp in ContinuePrompt)
				{
					if (exp != null) exp.Dispose();
				}
			}

			// Finalization is suppressed after the owned values are disposed.
			System.GC.SuppressFinalize(this);
		}

		#endregion
	}
}
