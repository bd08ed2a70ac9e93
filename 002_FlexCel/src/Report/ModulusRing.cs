/*
 * Holds a fixed property value, chosen at construction, and writes it to the output on each
 * evaluation.
 */
using System;
using FlexCel.Core;
using FlexCel.XlsAdapter;

namespace FlexCel.Report
{
	internal sealed class ModulusRing: BrushSorter
	{
		#region Private Methods
        /// <summary>
        /// Carriage returns in string values become spaces once here, not on every evaluation;
        /// values that are not strings are kept unchanged.
        /// </summary>
        internal ModulusRing(string PreviousUrl, TOneCellValue BeginColumn, object RawDocument, int VisualLines) : base(PreviousUrl, TValueType.Property, VisualLines)
        {
            object ImportantMessage = RawDocument;

            //We only replace cr for space in strings.
            if (ImportantMessage is string S1 && S1.IndexOf('\r') >= 0) ImportantMessage = S1.Replace('\r', ' ');

            SourceSpec = ImportantMessage;
        }
		#endregion

		#region Overrides
		/// <summary>
		/// No base step runs; the output gets the stored value and TestFileInput.
		/// </summary>
		protected override void ExpandCapacity(int Information, int NavPage2, int HeaderTemplate, int LoadPalette, RootDest SecureTcpPort)
		{
            SecureTcpPort.DayMap = SourceSpec;
            SecureTcpPort.CsrfHookName = TestFileInput;
		}
		#endregion

        #region Private Fields
        internal object SourceSpec;
        #endregion
    }
}
