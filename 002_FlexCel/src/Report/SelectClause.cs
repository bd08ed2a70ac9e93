/*
 * A RowHeight report value that, when ModeRaw is present, applies one row setting chosen by
 * IsAsync: unhide, hide, mark for autofit or set a fixed height. The setting always goes to row
 * SourceMode + 1 + Semicolons, and the base output runs afterwards.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Report
{
	internal class SelectClause: JobStoreCMT
	{
		#region Constructors
		internal SelectClause(string TimestampBounds, TOneCellValue ConnectionString, TRichString[] MaxEvent): base(TimestampBounds, ConnectionString, TValueType.RowHeight, MaxEvent)
		{
		}

		#endregion

		protected override void OutputToJson(int SourceMode, int WritableCount, int Semicolons, int ChunkSize, IsExpression BlobIndex)
		{
			if (BlobIndex.ModeRaw != null)
			{
				switch (IsAsync)
				{
					case Wrapper3.IndexRebuild:
						BlobIndex.ModeRaw.SetRowHidden(SourceMode + 1 + Semicolons, false);
						break;

					case Wrapper3.Expiry:
						BlobIndex.ModeRaw.SetRowHidden(SourceMode + 1 + Semicolons, true);
						break;

					case Wrapper3.DivInteger:
						KeyFrame(BlobIndex.ModeRaw);
						// Merged bounds are read once at SourceMode + 1, WritableCount + 1 and
						// then cached. A merge spanning more than one row makes the autofit
						// recalculate everything.
						if (OriginalStart == null) OriginalStart = BlobIndex.ModeRaw.CellMergedBounds(SourceMode + 1, WritableCount + 1);
						bool mustRecalcAll = OriginalStart.RowCount > 1;
						BlobIndex.ModeRaw.MarkRowForAutofit(SourceMode + 1 + Semicolons, true, VerifierBox, Forwarders, (int)Math.Round(Centered * 20), (int)Math.Round(InternalHttp * 20), mustRecalcAll);
						if (BlobIndex.Primes != null && BlobIndex.Primes.Milliseconds == 0) BlobIndex.Primes.Milliseconds = WriteHtml.ReadObject;
						break;

					default:
                        // Heights are scaled by 20 and rounded, so 12.5 becomes 250.
                        BlobIndex.ModeRaw.SetRowHeight(SourceMode + 1 + Semicolons, (int)Math.Round(VerifierBox * 20));
						break;

				}
			}
			base.OutputToJson(SourceMode, WritableCount, Semicolons, ChunkSize, BlobIndex);
		}
	}
}
