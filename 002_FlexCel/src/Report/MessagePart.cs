/*
 * Wraps a data table used by a report band. The constructor reduces the source to a renamed view,
 * a DISTINCT-style view or a filtered view, and records whether this object owns the result.
 * TestVersion123 lets any SkipAttribute in the chain substitute the table. StripXriScheme disposes
 * the table only when it is owned.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Report
{
	internal class MessagePart
	{
		private VirtualDataTable Data;
		private readonly string DefaultDataName;
		private readonly bool GrowLimit;
		private readonly bool RowCountChanged;

		private readonly FindsEntity Direction;

		/// <summary>
		/// WasExpression says whether the incoming table must be disposed. GetFreeMem turns it true
		/// whenever it creates a new table, and that ownership is kept in GrowLimit. For a distinct
		/// view the default name is Schema; otherwise it is Swatch.
		/// </summary>
		internal MessagePart(string Adjuster, VirtualDataTable RemoteTable, string WithoutTags, string Swatch, string Schema, bool WasExpression, bool WasSet, FindsEntity WithPath)
		{
			bool OnlyFor;
			GetFreeMem(ref RemoteTable, WithoutTags, ref WasExpression, Adjuster, out OnlyFor);
			Data = RemoteTable;
			DefaultDataName = OnlyFor ? Schema : Swatch;
			GrowLimit = WasExpression;
			RowCountChanged = WasSet;
			Direction = WithPath;
		}

		/// <summary>
		/// Resolves the table through the SkipAttribute chain under its own name before building
		/// the Service2.
		/// </summary>
		internal Service2 TestVersion123(SkipAttribute GreatValues, DerivedType AndModel, DerivedType MinSize)
		{
			VirtualDataTable Convert = GetAvatar(GreatValues, SelectAll, Data);
			return new Service2(Convert.TableName, Convert, AndModel, MinSize, GreatValues, DefaultDataName, Direction);
		}

		/// <summary>
		/// Walks the SkipAttribute chain through FileSummaries, and the first HasStackTrace that
		/// returns a non-null table wins. If none does, the given table is returned unchanged.
		/// </summary>
		internal static VirtualDataTable GetAvatar(SkipAttribute ForAddress, string WithKeyName, VirtualDataTable BezierSegment)
		{
			for (SkipAttribute Current = ForAddress; Current != null; Current = Current.FileSummaries)
			{
				if (Current.HasStackTrace != null)
				{
					VirtualDataTable Ret = Current.HasStackTrace.IsStale(WithKeyName, BezierSegment);
					if (Ret != null) return Ret;
				}
			}

			return BezierSegment;
		}

		internal string SortFly => DefaultDataName;

		public string SelectAll => Data.TableName;

		public VirtualDataTable IsMandatory
		{
			get => Data; set => Data = value;
		}

		/// <summary>
		/// Each branch replaces Source with a new view named Schema, disposes the old one if it was
		/// owned, and marks the new one as owned.
		/// </summary>
		private static void GetFreeMem(ref VirtualDataTable Source, string Expression, ref bool NeedsDisposing, string Schema, out bool DistinctView)
		{
			DistinctView = false;
			if (Expression != null) Expression = Expression.Trim();
			// With no expression, a view is created only when the name differs, so an already
			// correctly named table is kept as is.
			if (string.IsNullOrEmpty(Expression))
			{
				if (Source.TableName != Schema)
				{
					VirtualDataTable NewSource = Source.FilterData(Schema, null);
					if (Source != null && NeedsDisposing) Source.Dispose();
					Source = NewSource;
					NeedsDisposing = true;
				}
				return;
			}

			int ParenPos = Expression.IndexOf(ReportTag.StrOpenParen);
			// Taken only when at least three characters come before the first open parenthesis and
			// they match the Distinct tag, ignoring case. The text must end with a close
			// parenthesis, and the part inside is passed on as the column list.
			if (ParenPos > 2 && string.Equals(Expression.Substring(0,ParenPos).Trim(), ReportTag.ConfigTag(ConfigTagEnum.Distinct), StringComparison.OrdinalIgnoreCase))
			{
				if (Expression[Expression.Length - 1] != ReportTag.StrCloseParen) FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrInvalidFilterParen, Expression);
				VirtualDataTable DistinctData = Source.GetDistinct(Schema, ElemToIndex(Source, Expression.Substring(ParenPos + 1, Expression.Length - ParenPos - 2)));
				if (Source != null && NeedsDisposing) Source.Dispose();
				Source = DistinctData;
				NeedsDisposing = true;

				DistinctView = true;
				return;
			}

			VirtualDataTable FilteredData = Source.FilterData(Schema, Expression);
			if (Source != null && NeedsDisposing) Source.Dispose();
			Source = FilteredData;
			NeedsDisposing = true;
		}

		/// <summary>
		/// Converts a delimiter-separated list of column names into column indexes, throwing when
		/// the list is blank or a name is not in Source.
		/// </summary>
		private static int[] ElemToIndex(VirtualDataTable Source, string Fields)
		{
			if (Fields.Trim().Length == 0) FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrInvalidDistinctParams);

			int i = 0, Count = 0;
			do
			{
				i = Fields.IndexOf(ReportTag.ParamDelim, i);
				if (i > 0) {Count++; i++;}
			} while(i > 0);


			i = 0;
			int LastStart = 0;
			// With two delimiters Count is 2, so there are three slots: the loop fills the first
			// two, and the last comes from the text after the final delimiter.
			int[] Cols = new int[Count + 1];
			for (int Delim = 0; Delim < Count; Delim++)
			{
				i = Fields.IndexOf(ReportTag.ParamDelim, LastStart);
				Cols[Delim] = Source.GetColumn(Fields.Substring(LastStart, i - LastStart).Trim());
				if (Cols[Delim] < 0) FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrColumNotFound, Fields.Substring(LastStart, i - LastStart).Trim(), Source.TableName);
				if (Delim < Count) LastStart = i + 1;
			}
			Cols[Count] = Source.GetColumn(Fields.Substring(LastStart).Trim());
			if (Cols[Count] < 0) FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrColumNotFound, Fields.Substring(LastStart).Trim(), Source.TableName);

			return Cols;
		}

		/// <summary>
		/// Leaves Data null, so later reads through SelectAll or IsMandatory need a new table set
		/// first.
		/// </summary>
		public void StripXriScheme()
		{
			if (Data != null && GrowLimit) Data.Dispose();
			Data = null;
		}

		public bool ErrorReporting => RowCountChanged;
		public bool WaitingForLock => GrowLimit;
	}
}
