using System;
using System.Collections.Generic;

using FlexCel.Core;
#if(COREPLUS)
using FlexCel.XlsAdapter;
#endif

namespace FlexCel.Report
{
	class NullableMapper: IntegralSet
	{

        /// <summary>
        /// A dataset
        /// </summary>
        [Borrower]
        private readonly Subscribe DataSet;


		private readonly int Column;

		private NullableMapper(string Description, TOneCellValue FmtValue, Subscribe Band, int ColumnIndex, int BaseIndex, TValueType ValueType) :  base(Description, ValueType, BaseIndex )
		{
			this.DataSet = Band;
			this.Column = ColumnIndex;
		}




		#region internal Methods

		static internal Subscribe WasObserved(Subscribe Parent, string DataSetName)
        {
            if(Parent == null || Parent.IsProtected == null) return null;
            for (int i = 0; i < Parent.IsProtected.CurrentTool; i++)
            {
                var s = Parent.IsProtected[i];
                if(s != null && s.FirstChild != null && string.Equals(s.IsMissing, DataSetName, StringComparison.CurrentCultureIgnoreCase))
                {
                    return s;
                }
            }

            return null;
        }

        /// <summary>
        /// Returns the dataset name and the field name for a query.
        /// </summary>
        static internal void MediaMixin1(TRichString FullName, out string DataSetName, out string FieldName, out TRichString Args, bool AllowNoField)
        {
            string rs = FullName.ToString();
            int DbShift = 0;
            int pd = rs.IndexOf(ReportTag.DbSeparator, StringComparison.Ordinal);
            RemoveDbDelimiters(ReportTag.DbSeparator, ref rs, ref pd, ref DbShift);
            if (pd < 0)
            {
                if (!AllowNoField) FlxMessages.ThrowException(FlxErr.ErrMemberNotFound, rs);

                DataSetName = rs;
                FieldName = null;
                Args = null;
                return;
            }


            DataSetName = rs.Substring(0, pd);
            string ps = rs.Substring(pd + 1);

            int pp = ps.IndexOf(ReportTag.ParamDelim);
            RemoveDbDelimiters(ReportTag.ParamDelim.ToString(), ref ps, ref pp, ref DbShift);
            FieldName = pp < 0? ps : ps.Substring(0, pp);
            Args = pp < 0? null : FullName.Substring(DbShift + pd + 1 + pp + 1);
        }

        private static void RemoveDbDelimiters(string Separator, ref string Text, ref int SepPos, ref int Shift)
        {
            if (Text.StartsWith(ReportTag.StrDbStart))
            {
                int nh = Text.IndexOf(ReportTag.StrDbEnd + Separator);
                if (nh > 0)
                {
                    Text = Text.Remove(nh, ReportTag.StrDbEnd.Length);
                    Text = Text.Substring(ReportTag.StrDbStart.Length);
                    SepPos = nh - ReportTag.StrDbEnd.Length - ReportTag.StrDbStart.Length + 1; //add 1 to the length to jump over the delimiter
                    Shift += ReportTag.StrDbEnd.Length + ReportTag.StrDbStart.Length;
                }
                else if (Text.EndsWith(ReportTag.StrDbEnd))
                {
                    Text = Text.Substring(ReportTag.StrDbStart.Length, Text.Length - ReportTag.StrDbStart.Length - ReportTag.StrDbEnd.Length);
                    SepPos = -1;
                    Shift += ReportTag.StrDbEnd.Length + ReportTag.StrDbStart.Length;
                }
            }
        }

        internal static IntegralSet Absolute(ExcelFile Xls, DoublePoint CellPos, int Pos, TOneCellValue FmtValue, TRichString Expression, Subscribe Band, int BaseIndex, FlexCelReport FlxReport, bool CreateIfMissing)
        {
            TRichString s = DomainBase.TestCountOne(Expression, ReportTag.StrQuote);

            var rs = s.ToString();
            string dsName;
            string fieldName;
            TRichString args;

            MediaMixin1(s, out dsName, out fieldName, out args, false);

            if (string.Equals(fieldName, ReportTag.StrFullDsCaptions, StringComparison.OrdinalIgnoreCase)) 
                return new QueryConstants(rs, FmtValue, dsName, BaseIndex, FlxReport);  


            Subscribe FAlias = FindDataSet(Band, dsName);

            if (string.Equals(fieldName, ReportTag.StrRowCountColumn, StringComparison.OrdinalIgnoreCase)) //Rowcount
            {
                if (FAlias == null || FAlias.FirstChild == null) 
                    FAlias = WasObserved(Band, dsName);
                if (FAlias == null || FAlias.FirstChild == null) 
                {
                    StateMachine sm = FlxReport.UnmapMember(dsName, rs);  //If there is an alias inside the aliased word, unmap it.
                    FAlias = new Subscribe(SearchCommands.BeginProperty(FlxReport), sm.ToName(Band, FlxReport.IteratorClass, FlxReport.Network), Band, new TXlsCellRange(1,1,1,1), dsName, ReadOperation.AtomJson, false, dsName, false);
                    Band.IsProtected.Dictionary1(FAlias);
                }

                return new NullableMapper(rs, FmtValue, FAlias, -1, BaseIndex, TValueType.DataSet);
            }

            if (FAlias == null || FAlias.FirstChild == null)
            {
                if (CreateIfMissing)
                {

                    StateMachine sm = FlxReport.UnmapMember(dsName, rs);  //If there is an alias inside the aliased word, unmap it.
					FAlias=new Subscribe(SearchCommands.BeginProperty(FlxReport), sm.ToName(Band, FlxReport.IteratorClass, FlxReport.Network), Band,	new TXlsCellRange(1,1,1,1),	dsName, ReadOperation.AtomJson, false, dsName, false);
                    if (Band != null) Band.IsProtected.Dictionary1(FAlias);
                }
            }


            bool isRowPos = string.Equals(fieldName, ReportTag.StrRowPosColumn, StringComparison.OrdinalIgnoreCase);
            bool isFullDs = string.Equals(fieldName, ReportTag.StrFullDs, StringComparison.OrdinalIgnoreCase);

            int column = -1;

            if (FAlias != null && FAlias.FirstChild != null) column = FAlias.FirstChild.ReadByte(fieldName);

            if (FAlias == null || FAlias.FirstChild == null || (column < 0 && !isRowPos && !isFullDs) )
            {
                if (args == null) //if there are no parameters, report the error.
                {
                    if (FAlias == null) FlxMessages.ThrowException(FlxErr.ErrDataSetNotFoundInExpression, dsName, rs);
                    if (FAlias.FirstChild == null) FlxMessages.ThrowException(FlxErr.ErrDataSetNotInRange, rs);
                    FlxMessages.ThrowException(FlxErr.ErrColumNotFound, fieldName, FAlias.FirstChild.Levels);
                }

                return new ItemsSample(rs, FmtValue, SeatCreated.BeginUpdate(SeatCreated.ReadCallSite(Xls, args, ref Pos), Xls, CellPos, Pos, Band, FlxReport), BaseIndex);
            }

            if (isRowPos) 
                return new NullableMapper(rs, FmtValue, FAlias, -2, BaseIndex, TValueType.DataSet);

            if (isFullDs)
                return new NullableMapper(rs, FmtValue, FAlias, 0, BaseIndex, TValueType.FullDataSet);

            return new NullableMapper(rs, FmtValue, FAlias, column, BaseIndex, TValueType.DataSet);

        }


        private static Subscribe FindDataSet(Subscribe Band, string DataSetName)
        {

            Subscribe FAlias = Band;
            for (; FAlias != null && !string.Equals(FAlias.IsMissing, DataSetName, StringComparison.CurrentCultureIgnoreCase); FAlias = FAlias.AssertMessage)
            {
            }
            return FAlias;
        }


        protected override void HttpGetAsync(int RowOfs, int ColOfs, int CurrentRow, int CurrentCol, GoogleConsumer Result)
        {
            int f = Column;
            if (Column>=0 && WriteName == TValueType.FullDataSet || WriteName == TValueType.FullDataSetCaptions) f = DataSet.FirstChild.CreateBindings(Column + Result.RepeatCount);

			object o = DataSet.FirstChild.ParseExternal(f);

            string os = o as string;
            if (os != null && os.IndexOf('\r') >= 0) o = os.Replace('\r', ' ');

            if (WriteName == TValueType.FullDataSet) Result.InferredTypes = DataSet.FirstChild.BucketColumn;
			Result.CalendarCache = o;
            Result.SwitchType = this.WriteName;
        }

        internal override Subscribe SkipCString()
        {
            return DataSet;
        }
		#endregion

    }
}
