/*
 * Produces the captions of a dataset's fields. The constructor looks up the dataset by name and
 * raises an error if it or its table is missing. It then wraps the table in a SettingsEvents and
 * resolves the field index once. On each call MarkAsChanged stores a count from that table and
 * looks up a caption only when the count is positive. This node owns CaptionTable and disposes it.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Report
{
    internal class NewFolding: NodeList
    {
        private readonly SettingsEvents CaptionTable;
        private readonly int FieldIndex;

        internal NewFolding(string name, TOneCellValue valueList, string dataSetName, int column, FlexCelReport reportObj, string fieldName)
            : base(name, TValueType.FullDataSetCaptions, column)
        {
            RuntimeOS virtualTable = reportObj.EmitCode(dataSetName);
            if (virtualTable == null)
                FlxMessages.ThrowException(FlxErr.ErrDataSetNotFoundInExpression, dataSetName, String.Empty);

			VirtualDataTable vdt = virtualTable.LastSendTime;
			if (vdt == null)
				FlxMessages.ThrowException(FlxErr.ErrDataSetNotFoundInExpression, dataSetName, String.Empty);

            this.CaptionTable = new SettingsEvents(dataSetName, vdt, reportObj.EmptyRecords, reportObj.DwMajor, null, String.Empty, reportObj);
            FieldIndex = this.CaptionTable.TryMasterJoin(fieldName);
        }

        protected override void MarkAsChanged(int row, int col, int rowOffset, int colOffset, IndexedNode result)
        {
            base.MarkAsChanged(row, col, rowOffset, colOffset, result);
            result.PopReceipt = CaptionTable.StubFile(FieldIndex);
            // With a zero or negative count no lookup is done and the value is cleared to null.
            if (result.PopReceipt > 0)
                result.HTTOPRIGHT = CaptionTable.InfoException(CaptionTable.EmptyComment(result.GreenLevels, FieldIndex));
            else
                result.HTTOPRIGHT = null;
        }

        protected override void Dispose(bool disposing)
        {
            // The finally block ensures base disposal runs even when disposing CaptionTable
            // throws.
            try
            {
                if (disposing && CaptionTable != null)
                    CaptionTable.Dispose();
            }
            finally
            {
                base.Dispose(disposing);
            }   
        }    
    }
}
