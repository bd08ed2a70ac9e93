/*
 * Implements an include tag. The factory evaluates its first three arguments and lets the report's
 * OnGetInclude handler supply the data, loading it by file name itself only when the handler gives
 * none. It checks the static/dynamic and row/column link options and builds a HexFixture owned by
 * the new instance. When the cell is evaluated, the fixture is queued on the result's Complete
 * target with the first two coordinates shifted by one.
 */
using System;
using System.Globalization;
using FlexCel.Core;


namespace FlexCel.Report
{
	#region IncludeFct
	internal class PintaCanvas : TFormatDictionaries
	{
		internal HexFixture ThreadRand;
		private bool PicasaWeb;
		private bool SignedExpiry;

		internal PintaCanvas(string HasBeenStopped, TOneCellValue CanRemove, HexFixture CacheKey, bool ChunkSize, bool HasOutModifier) :
			base(HasBeenStopped, TValueType.Include, -1)
		{
			ThreadRand = CacheKey;
			PicasaWeb = ChunkSize;
			SignedExpiry = HasOutModifier;
		}

		internal static PintaCanvas RecenterView(ExcelFile TestProperty1, JsonTokenType RouteIterator, LayoutParser MyCollection, FlexCelReport InnerText, TOneCellValue IsInt64, TRichString ScheduledAt, TRichString CreatedOnUtc)
		{
			TRichString[] ATrips = new TRichString[5];
			// Up to five parts: the first three are required, and the last two are optional modes.
			ManualEncoding.ToHttpCall(ScheduledAt, CreatedOnUtc, ATrips, true); 
			for (int i = 0; i < 3; i++)
			{
				if (ATrips[i] == null) FlxMessages.ThrowException(FlxErr.ErrNullParameter, "<#include>[" + i.ToString(CultureInfo.InvariantCulture) + "]");

				// Each required part may be an expression; it is evaluated once with zero
				// coordinates, and its value replaces the text.
				TOneCellValue T = ManualEncoding.CreateBaseName(ATrips[i].ToString(), TestProperty1, RouteIterator, -1, MyCollection, InnerText);
				if (T != null)
				{
					SingletonCache Rs = new SingletonCache();
					T.UnclosedTest(0, 0, 0, 0, Rs); 
					if (Rs != null) ATrips[i] = new TRichString( Convert.ToString(Rs.ShouldHandle, CultureInfo.CurrentCulture));
				}
			}


			GetIncludeEventArgs f = new GetIncludeEventArgs(TestProperty1, ATrips[0].ToString(), null);
			InnerText.OnGetInclude(f);

			// When the handler supplied data, the file name in the event args is blanked before
			// the args are passed on.
			if (f.IncludeData == null) f.IncludeData = HexFixture.NestedGenerics(f, TestProperty1);
			else f.FileName = string.Empty;
		
			//Include arguments
			string StaticVal = ATrips[3] == null? string.Empty :ATrips[3].ToString(CultureInfo.InvariantCulture);
			bool IsStatic = string.Equals(StaticVal, ReportTag.StrStaticInclude, StringComparison.OrdinalIgnoreCase);
			// An empty mode counts as dynamic; any text other than the two keywords is an error.
			bool IsDynamic = StaticVal.Length == 0 || string.Equals(StaticVal, ReportTag.StrDynamicInclude, StringComparison.OrdinalIgnoreCase);
			if (!IsStatic && !IsDynamic) FlxMessages.ThrowException(FlxErr.ErrInvalidIncludeStatic, StaticVal, ReportTag.StrStaticInclude, ReportTag.StrDynamicInclude);

			string LinkRowCol = ATrips[4] == null? string.Empty :ATrips[4].ToString(CultureInfo.InvariantCulture);
			bool LinkRows = string.Equals(LinkRowCol, ReportTag.StrCopyRows, StringComparison.OrdinalIgnoreCase);
			bool LinkCols = string.Equals(LinkRowCol, ReportTag.StrCopyCols, StringComparison.OrdinalIgnoreCase);
			bool LinkAll = string.Equals(LinkRowCol, ReportTag.StrCopyRowsAndCols, StringComparison.OrdinalIgnoreCase);
			// An empty link mode links nothing, and the copy-all keyword turns on both the row and
			// column flags.
			if (LinkRowCol.Length > 0 && !LinkRows && !LinkCols && !LinkAll) FlxMessages.ThrowException(FlxErr.ErrInvalidIncludeRowCol, LinkRowCol, ReportTag.StrCopyRows, ReportTag.StrCopyCols, ReportTag.StrCopyRowsAndCols);

			return new PintaCanvas(ScheduledAt.ToString(), IsInt64, new HexFixture(f.IncludeData, ATrips[1].ToString(), ManualEncoding.IsStale(ATrips[2].ToString(), ScheduledAt.ToString()),
				MyCollection, CreatedOnUtc.ToString(), InnerText.CurrentVal + 1, InnerText.GetList(), f.FileName, IsStatic, InnerText), LinkRows || LinkAll, LinkCols || LinkAll);
		}

		protected override void Dispose(bool IsArbiterOnly)
		{
			try
			{
				if (IsArbiterOnly)
				{
					if (ThreadRand != null) ThreadRand.Dispose();
					// Clearing the field keeps a repeated Dispose from disposing the fixture
					// twice.
					ThreadRand = null;
				}
			}
			finally
			{
				base.Dispose(IsArbiterOnly);
			}
		}

		protected override void Described(int EpochNumber, int SqlServer, int OnExpression, int CairoColor, SingletonCache Splorg)
		{
			base.Described(EpochNumber, SqlServer, OnExpression, CairoColor, Splorg);
			if (Splorg.Complete != null) Splorg.Complete.GetColumnsTest(new Wrapper1(ThreadRand, EpochNumber + 1, SqlServer + 1, PicasaWeb, SignedExpiry));
		}
	}
	#endregion
}
