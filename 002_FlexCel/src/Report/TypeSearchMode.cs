/*
 * Reads one field from a named dataset at two computed positions. GenTypedArg parses a dataset
 * name, an optional first position, a required second position and an optional fallback value. It
 * then finds or creates the matching dataset entry in the lStep chain and builds expressions for
 * the two positions. FindPreferred evaluates both positions, returns the fallback when either is
 * out of range and a fallback was given, and otherwise reads GetFieldType at those positions.
 */
using System;
using FlexCel.Core;
using System.Data.Common;
using System.Globalization;

namespace FlexCel.Report
{
	/// <summary>
	/// Implements Aggregate and Aggregate with group. 
	/// </summary>
	internal class TypeSearchMode: ThemeManager
	{
        protected MsfDirectory mArrayArity;
        protected BsonTypeMapper NotUndefinedNodes;
        protected BsonTypeMapper VisibleImageQuality;

        private TRichString mTypeName;
		
		/// <summary>
		/// Use Create
		/// </summary>
        protected TypeSearchMode(string AArrayBuilder, TOneCellValue OOpNames, MsfDirectory PewTable, BsonTypeMapper AsInt32, BsonTypeMapper ContextContainer, TRichString SystemType, TValueType UserName) : base(AArrayBuilder, UserName, -1)
		{
            mArrayArity = PewTable;
            NotUndefinedNodes = ContextContainer;
            VisibleImageQuality = AsInt32;
			mTypeName = SystemType;
		}

        internal static ThemeManager GenTypedArg(ExcelFile MarkValue, MisfireHandler EmitGuid, int MaxPreamble, TOneCellValue args, TRichString wsColKey, TRichString mValue, MsfDirectory lStep, FlexCelReport FlexCelReport)
		{
            TRichString[] Sink = new TRichString[4];
			ErrorDialog.InsertUser(wsColKey, mValue, Sink, true);
            // All three slots must exist, though the second may be blank; the dataset name and
            // third argument must also be non-empty after trimming.
            if (Sink[0] == (TRichString)null || Sink[1] == (TRichString)null || Sink[2] == (TRichString)null) FlxMessages.ThrowException(FlxErr.ErrMissingArgs, new object[]{wsColKey.ToString()});

			string EventName = Sink[0].ToString().Trim();
            string FromDate = Sink[1].ToString().Trim();
            string ToDate = Sink[2].ToString().Trim();
			if (EventName.Length == 0 || ToDate.Length == 0) FlxMessages.ThrowException(FlxErr.ErrMissingArgs, new object[]{wsColKey.ToString()});

            MsfDirectory dtable = lStep;
            // Walks the FillText chain looking for an entry whose UseRegexText equals the name,
            // ignoring case under the current culture.
            for (; dtable != null && !string.Equals(dtable.UseRegexText, EventName, StringComparison.CurrentCultureIgnoreCase); dtable = dtable.FillText) { }

            if (dtable == null || dtable.Between == null)
            {
                // A missing entry, or one without Between, is created by WillFireOn and registered
                // through lStep.BodyExpression.
                dtable = FlexCelReport.WillFireOn(lStep, EventName, (string)wsColKey);
                lStep.BodyExpression.GetNodeByIndex(dtable);
            }

            BsonTypeMapper initialVal = string.IsNullOrEmpty(FromDate) ? null : new BsonTypeMapper(FromDate, MarkValue, lStep, FlexCelReport, EmitGuid);
            BsonTypeMapper vField = new BsonTypeMapper(ToDate, MarkValue, lStep, FlexCelReport, EmitGuid);

            // initialVal becomes VisibleImageQuality and vField becomes NotUndefinedNodes; the
            // fourth argument becomes the fallback value.
            return new TypeSearchMode(Convert.ToString((string)wsColKey, CultureInfo.CurrentCulture), args, dtable, initialVal, vField, Sink[3], TValueType.Aggregate);
		}

        protected override void FindPreferred(int mAppDomainConstructionMask, int ColCount, int mColKey2, int ColKey2, ReaderStrategy mDColKey2)
		{
            mDColKey2.LeaveImport = ORDERBY;

			JsonMode navCol = mArrayArity.Between;
            // Without a first-position expression Between.GotDefault is used; either way the value
            // must be a double, and Convert.ToInt32 rounds it, so 3.7 gives 4.
            object tmp = VisibleImageQuality == null ? (object)(double)mArrayArity.Between.GotDefault : VisibleImageQuality.ModifyStack(mAppDomainConstructionMask, ColCount, mColKey2, ColKey2, mDColKey2.Tooltip, mDColKey2.RegexCache);
            if (!(tmp is double)) FlxMessages.ThrowException(FlxErr.ErrInvalidRow, new object[]{ColorJob.AssetPaths(tmp)});
            int row1 = Convert.ToInt32(tmp, CultureInfo.CurrentCulture);
			
			int row2 = -1;
            tmp = NotUndefinedNodes.ModifyStack(mAppDomainConstructionMask, ColCount, mColKey2, ColKey2, mDColKey2.Tooltip, mDColKey2.RegexCache);
            // A numeric second position is rounded the same way; any other value is turned to text
            // and translated to a number by BadCodec.
            if (tmp is double) row2 = Convert.ToInt32(tmp, CultureInfo.CurrentCulture);
            else row2 = navCol.BadCodec(ColorJob.AssetPaths(tmp));
            
			// row1 is checked against InvalidXri and row2 against AuthorName; an out-of-range
			// value returns the fallback when one was given.
			if (row1 < 0 || row1 >= navCol.InvalidXri || row2 < 0 || row2 >= navCol.AuthorName)
			{
				if (mTypeName != (TRichString)null)
				{
                    mDColKey2.ExternalHttp = mTypeName;
                    return;
				}
			}

			//if the above fails, it is true that aggregates return number.NaN, but that would suppose a particular implementation when Field is not a number.
			//Also if that field should not happen (i.e. it is smaller than 0) it should be an error, not a nan.
            mDColKey2.ExternalHttp = navCol.GetFieldType(row1, row2);
        }
	}
}
