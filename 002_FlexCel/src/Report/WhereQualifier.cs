/*
 * Resolves a range reference, given either as a defined name or as cell addresses, into stored
 * first and last rows, columns, sheet indexes and absolute flags, then shifts those bounds by a
 * PolyFillType's offsets. A formula holding exactly one Cell-kind item is resolved once in the
 * constructor. Any other formula is kept in Decision and resolved again on every KeyEquals call,
 * before the offsets are applied.
 */
using System;
using FlexCel.Report;

namespace FlexCel.Report
{
	internal abstract class WhereQualifier : FlexCel.Core.CastEnumerable, System.IDisposable
	{
		/// <summary>
		/// Formula evaluated again on each KeyEquals call; null when the reference was already
		/// resolved in the constructor.
		/// </summary>
		protected TOneCellValue Decision = null;

		//Parsed Range strings
		protected int Newtable, DLeftToRight, SourceVar, ILOnly;
		protected bool EnumeratorCtor, FindLoops, MainClass, WholeLine;

		internal WhereQualifier(TOneCellValue OldPlan, SeqEnumerator CommentType, int NamedProperty, int DivisibleBy)
			:
			base(CommentType, 0, 0, NamedProperty, DivisibleBy)
		{
			if (OldPlan != null)
			{
				if (OldPlan.Conferences == 1 && OldPlan[0].Backward == StructureKind.Cell)
				{
					WriteEntity(OldPlan);
				}
				else
				{
					Decision = OldPlan;
				}
			}
		}

		protected void WriteEntity(TOneCellValue HttpSource)
		{
			TextMarker marker = new TextMarker();
			marker.DefaultRadius2 = HttpSource.UpdateManager;
			// Evaluates the formula into marker, whose WriteLong is then turned into the reference
			// text.
			HttpSource.ReceiveMessage(Demand-1, Ambiguous-1, 0, 0, marker);

			FlexCel.Core.TXlsNamedRange r = marker.DefaultRadius2.GetNamedRange(FlexCel.Core.SparkleConfig.GetColumnsTest(marker.WriteLong), -1, marker.DefaultRadius2.ActiveSheet);
			// A name scoped to the active sheet is tried first, then the lookup is repeated with 0
			// as the last argument.
			if (r == null) r = marker.DefaultRadius2.GetNamedRange(FlexCel.Core.SparkleConfig.GetColumnsTest(marker.WriteLong), -1, 0);
			if (r != null)
			{
				Outgoing = r.Top;
				ParameterValue = r.Left;
				Newtable = r.Bottom;
				DLeftToRight = r.Right;
				// Sheet indexes stay -1 when the name is on the active sheet.
				if (r.SheetIndex != marker.DefaultRadius2.ActiveSheet)
				{
					SourceVar = r.SheetIndex;
					ILOnly = r.SheetIndex;
				}
				else
				{
					SourceVar = -1;
					ILOnly = -1;
				}
				EnumeratorCtor = false;
				FindLoops = false;
				MainClass = false;
				WholeLine = false;
			}
			else
			{
				string[] refs = FlexCel.Core.SparkleConfig.GetColumnsTest(marker.WriteLong).Split(FlexCel.Core.TFormulaMessages.TokenChar(FlexCel.Core.TFormulaToken.fmRangeSep));
				// Only "A1" or "A1:B2" forms are accepted; any other count of parts throws
				// ErrInvalidRef.
				if (refs == null || (refs.Length != 2 && refs.Length != 1)) FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrInvalidRef, FlexCel.Core.SparkleConfig.GetColumnsTest(marker.WriteLong));

				FlexCel.Core.TCellAddress ca = new FlexCel.Core.TCellAddress(refs[0]);
				if (ca.Sheet == null || ca.Sheet.Length == 0) SourceVar = -1;
				else SourceVar = HttpSource.UpdateManager.GetSheetIndex(ca.Sheet);

				Outgoing = ca.Row;
				ParameterValue = ca.Col;
				EnumeratorCtor = ca.RowAbsolute;
				FindLoops = ca.ColAbsolute;

				// With a single address, ca is reused, so the range is one cell.
				if (refs.Length > 1)
				ca = new FlexCel.Core.TCellAddress(refs[1]);

				// An end address without a sheet takes the start address's sheet.
				if (ca.Sheet == null || ca.Sheet.Length == 0) ILOnly = SourceVar;
				else ILOnly = HttpSource.UpdateManager.GetSheetIndex(ca.Sheet);

				Newtable = ca.Row;
				DLeftToRight = ca.Col;
				MainClass = ca.RowAbsolute;
				WholeLine = ca.ColAbsolute;

			}
		}

		protected void KeyEquals(PolyFillType DbConnection, out int Nester, out int WriteState, out int ClientUsername, out int Favicon)
		{
			// Re-resolved each call so the formula result can change between calls.
			if (Decision != null) WriteEntity(Decision);

			Nester = ExcludedDates;
			// Only relative coordinates move. For example, Newtable 5 with HtmlFallback 3 gives 8,
			// and if Breakpoints is 6, RuntimeErrorId is added on top.
			if (!EnumeratorCtor)
			{
				Nester += DbConnection.HtmlFallback;
				if (Nester > DbConnection.Breakpoints) Nester += DbConnection.RuntimeErrorId; //going outside the list, so we scroll.
			}
			ClientUsername = Newtable;
			if (!MainClass)
			{
				ClientUsername += DbConnection.HtmlFallback;
				if (ClientUsername > DbConnection.Breakpoints) ClientUsername += DbConnection.RuntimeErrorId; //going outside the list, so we scroll.
			}

			WriteState = CurrentTokens;
			if (!FindLoops)
			{
				WriteState += DbConnection.OnReadSuccess;
				if (WriteState > DbConnection.AppDomainName) WriteState += DbConnection.Triggers; //going outside the list, so we scroll.
			}
			Favicon = DLeftToRight;
			if (!WholeLine)
			{
				Favicon += DbConnection.OnReadSuccess;
				if (Favicon > DbConnection.AppDomainName) Favicon += DbConnection.Triggers; //going outside the list, so we scroll.
			}
		}

		/// <summary>
		/// Only the managed path releases Decision; with false nothing is done.
		/// </summary>
		protected virtual void Dispose(bool KeyMaker)
		{
			if (KeyMaker)
			{
				if (Decision != null) Decision.Dispose();
				Decision = null;
			}
		}

		public void Dispose()
		{
			Dispose(true);
			System.GC.SuppressFinalize(this);
		}
	}
}
