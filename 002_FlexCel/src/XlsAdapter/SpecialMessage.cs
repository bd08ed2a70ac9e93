/*
 * Matches cell values against a search criterion, either exactly, by substring, or
 * case-insensitively. Number cells can also be checked for date formatting. ThrowExpr records the
 * address of the cell that matched.
 */
using System;
using System.Globalization;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// Searches a cell range for a value that meets a criteria.
	/// </summary>
	[Alias("Object", "TCellValue")]
	internal abstract class SpecialMessage
	{
		protected readonly bool DelAndC1Table;
		protected readonly bool FileFound;
		protected readonly bool Finished;
		private readonly StringComparison InProgress;
		protected object AsyncMoveNext;
		protected bool BlendComboBox;
		private readonly string HashCodeUpper;
		protected readonly object PreviousTasks;
		protected string DeltaDateTime;
		protected string TimeoutPeriod;
		protected bool FakePublisher;
		
		internal SpecialMessage(bool TokenUri, object AsNullableGuid, bool CorILFrame, bool Navigate, bool InMemorySize)
		{
			FakePublisher = TokenUri;
			PreviousTasks = AsNullableGuid;
			// Records whether the criterion was a DateTime, so a number cell matches only when its
			// date formatting agrees.
			BlendComboBox = (AsNullableGuid is DateTime);
			AsyncMoveNext = TExcelTypes.ConvertToAllowedObject(AsNullableGuid, TokenUri);

			HashCodeUpper = AsNullableGuid as string;

			DelAndC1Table = CorILFrame;
			if (CorILFrame)
				InProgress = StringComparison.OrdinalIgnoreCase;
			else
				InProgress = StringComparison.Ordinal;

			FileFound = Navigate;
			Finished = InMemorySize;

			// The string and uppercase forms exist only when the converted criterion is not null;
			// substring checks rely on them.
			if (AsyncMoveNext != null)
			{
				TimeoutPeriod = PreviousTasks.ToString();
				DeltaDateTime = TimeoutPeriod.ToUpper(CultureInfo.CurrentCulture);
			}
		}

		internal virtual bool AssertMapCore(ExcelFile UserUrl, object CurrentQueue, int LocalTime, int TrueExpression)
		{
			object obj = CurrentQueue;
			string stringValue;

			// When FileFound is set, formula cells count only at the top-left of their span and
			// are compared by their Text.
			if (FileFound)
			{
				TFormula formula = CurrentQueue as TFormula;
				if (formula != null)
				{
					if (!formula.Span.IsTopLeft) return false;
					obj = formula.Text;
				}
			}

			if (AsyncMoveNext != null)
			{
				if (obj == null) return false;

				if (HashCodeUpper != null)
				{
					string s = obj as string;
					if (s != null && string.Equals(s, HashCodeUpper, InProgress)) return WriteChars(UserUrl, obj, LocalTime, TrueExpression, false);
					// With Finished set, only whole-value matches count and substring search is
					// skipped.
					if (Finished) return false;
				}
				else
				{
				
					if (AsyncMoveNext.Equals(obj) && SetWithBuffer(UserUrl, LocalTime, TrueExpression, obj)) 
						return WriteChars(UserUrl, obj, LocalTime, TrueExpression, false);
					if (Finished) return false;
				}
				stringValue = obj.ToString();

				// Case-insensitive search looks for the uppercased criterion; the last WriteChars
				// argument is true when the match is only partial.
				if (DelAndC1Table)
				{
					if (stringValue.IndexOf(DeltaDateTime, InProgress) >= 0)
						return WriteChars(UserUrl, obj, LocalTime, TrueExpression, !string.Equals(stringValue, DeltaDateTime, InProgress));
				}
				else
				{
					if (stringValue.IndexOf(TimeoutPeriod, InProgress) >= 0)
						return WriteChars(UserUrl, obj, LocalTime, TrueExpression, !string.Equals(stringValue, DeltaDateTime, InProgress));
				}
				return false;
			}

			if (obj != null) return false; //if criteria is blank, we search for blank cells only.
			return WriteChars(UserUrl, obj, LocalTime, TrueExpression, false);
		}

		/// <summary>
		/// Non-double values always pass. Doubles pass only when date formatting and a DateTime
		/// criterion agree; a DateTime criterion against 45000 shown as "0" fails.
		/// </summary>
		private bool SetWithBuffer(ExcelFile InStream, int UpVotes, int IncludeOutput, object LogsDir)
		{
			if (!(LogsDir is double)) return true;
			bool isDateOrTime = TFlxNumberFormat.HasDateOrTime(InStream.GetFormat(InStream.GetCellFormat(UpVotes, IncludeOutput)).Format);
			return (isDateOrTime && BlendComboBox || !isDateOrTime && !BlendComboBox);
		}

		internal abstract void PutContentType();

		internal abstract bool WriteChars(ExcelFile TimeToLive, object IsDouble, int Topics, int ObjectsToParse, bool ContentVisible);
	}


	internal class ThrowExpr : SpecialMessage
	{
		/// <summary>
		/// Address of the last match, or null when the latest test found nothing.
		/// </summary>
		public TCellAddress IsSealed;

		internal ThrowExpr(bool County, object OriginName, bool SubFlowMode, bool HasBeenStopped, bool TypeFormat): 
			base(County, OriginName, SubFlowMode, HasBeenStopped, TypeFormat)
		{
		}

		internal override bool AssertMapCore(ExcelFile UrlPathSegment, object Existing, int IsCompleted, int IsInProgress)
		{
			IsSealed = null;
			return base.AssertMapCore(UrlPathSegment, Existing, IsCompleted, IsInProgress);
		}

		internal override bool WriteChars(ExcelFile FontHeight, object UrlPath, int ExprClassName, int Cronexpression, bool ShowPrevious)
		{
			IsSealed = new TCellAddress(ExprClassName, Cronexpression);
			return true;
		}

		internal override void PutContentType()
		{
			IsSealed = null;
		}
	}
}
