/*
 * Resolves a data-set field reference in a tag and reads the current value from that data set.
 * IsKeyWord splits the tag into data-set and field names. It looks the data set up along the
 * ReservedSeats chain and then among the NextTableName children, and may create it through the
 * report when it is missing. It returns either a MongoCursor holding a column code or, when the
 * name only starts a longer expression, a compiled BaseObject. EmitGetVar reads the value at that
 * code, replaces carriage returns in text, and records the value type in the log.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Report
{
	internal class MongoCursor : ExplicitBlock
	{

	    private MethodSpec DataSource;
	    private int ColumnIndex;

		private MongoCursor(string tagText, TOneCellValue parentValue, MethodSpec dataSource, int columnIndex,
			int level, TValueType valueType)
            : base(tagText, valueType, level)
		{
		    DataSource = dataSource;
		    ColumnIndex = columnIndex;
		}


        
        /// <summary>
        /// Searches only the direct children in NextTableName, skipping any with no InStandbyMode.
        /// InternalHttpIp is matched case-insensitively using the current culture. Returns null
        /// when nothing matches or there is no child list.
        /// </summary>
        internal static MethodSpec GetDebug(MethodSpec dataSources, string dataSetName)
        {
            if (dataSources == null || dataSources.NextTableName == null) return null;

            for (int i = 0; i < dataSources.NextTableName.Endpoints; i++)
            {
                MethodSpec child = dataSources.NextTableName[i];
                if (child == null || child.InStandbyMode == null) continue;
                if (string.Equals(child.InternalHttpIp, dataSetName, StringComparison.CurrentCultureIgnoreCase))
                    return child;
            }
            return null;
        }

		/// <summary>
		/// For text P, DbSeparator, M, ParamDelim, R: aParent is P, aMembers is M, and aRest is R,
		/// cut from the rich text so its formatting is kept. Without ParamDelim, aRest is null.
		/// Without DbSeparator, the whole text becomes the parent, unless allowNoMember is false,
		/// in which case ErrMemberNotFound is thrown.
		/// </summary>
		internal static void ToEnumerable(TRichString initParams, out string aParent, out string aMembers, out TRichString aRest, 
			bool allowNoMember)
		{
			string genParams = initParams.ToString();

			int index = genParams.IndexOf(ReportTag.DbSeparator, StringComparison.Ordinal);
			if (index < 0) 
			{
				if (!allowNoMember) FlxMessages.ThrowException(FlxErr.ErrMemberNotFound, genParams);
				aParent = genParams;
				aMembers = null;
				aRest = null;
				return;
			}
			aParent = genParams.Substring(0, index);
			string rest = genParams.Substring(index + 1);

			int index1 = rest.IndexOf(ReportTag.ParamDelim);
			aMembers = index1 < 0 ? rest : rest.Substring(0, index1);
			aRest = index1 < 0 ? null : initParams.Substring(index + 1 + index1 + 1);
		}

		internal static ExplicitBlock IsKeyWord(ExcelFile xls, LeafOEM2 globals, int position, TOneCellValue parentValue, TRichString tagText, MethodSpec dataSources, 
			int level, FlexCelReport report, bool createMissingDataSet)
		{

            TRichString trimmedTag = DirtyFlagMap.GetContexts(tagText, ReportTag.StrQuote); 

			string fullTag = trimmedTag.ToString();
            string dataSetName, fieldName;
            TRichString restText;

            ToEnumerable(trimmedTag, out dataSetName, out fieldName, out restText, false);

            // The captions field returns before any data-set lookup, so it needs no resolved data
            // set.
            if (string.Equals(fieldName, ReportTag.StrFullDsCaptions, StringComparison.OrdinalIgnoreCase)) return new NewTypeContext(fullTag, parentValue, dataSetName, level, report);

            MethodSpec primary = ConvertNum(dataSources, dataSetName);

            // For StrRowCountColumn the child list is searched as well. A data set missing from
            // both places is created and added through NextTableName.InferWithType, whatever
            // createMissingDataSet says.
            if (string.Equals(fieldName, ReportTag.StrRowCountColumn, StringComparison.OrdinalIgnoreCase))
            {
                if (primary == null || primary.InStandbyMode == null)
                    primary = GetDebug(dataSources, dataSetName);

                if (primary == null || primary.InStandbyMode == null)
                {
                    TargetWithISet ds = report.ImportAssembly(dataSetName, fullTag);
                    primary = new MethodSpec(MapObservable.GetDouble(report), ds.NestedGenerics(dataSources, report.MD5Hash, report.MinErrDist), dataSources, new TXlsCellRange(1,1,1,1), dataSetName, FakeEndpoint.FailOnLoad, false, dataSetName, false);
                    dataSources.NextTableName.InferWithType(primary);
                }
                return new MongoCursor(fullTag, parentValue, primary, -1, level, TValueType.DataSet);
            }

			// Here a missing data set is created only when createMissingDataSet is set. It is
			// added to the list only when dataSources is not null.
			if (primary == null || primary.InStandbyMode == null)
			{
                if (createMissingDataSet)
                {
                    TargetWithISet ds = report.ImportAssembly(dataSetName, fullTag);
                    primary = new MethodSpec(MapObservable.GetDouble(report), ds.NestedGenerics(dataSources, report.MD5Hash, report.MinErrDist), dataSources, new TXlsCellRange(1, 1, 1, 1), dataSetName, FakeEndpoint.FailOnLoad, false, dataSetName, false);
                    if (dataSources != null) dataSources.NextTableName.InferWithType(primary);
                }
			}

            bool IsRow = string.Equals(fieldName, ReportTag.StrRowPosColumn, StringComparison.OrdinalIgnoreCase);
            bool IsFullDataSet = string.Equals(fieldName, ReportTag.StrFullDs, StringComparison.OrdinalIgnoreCase);
            int Index = -1;
            // A negative Index is treated below as an unknown field.
            if (primary != null && primary.InStandbyMode != null) Index = primary.InStandbyMode.ExcludeMethods(fieldName);

			// An unresolved data set or field is an error only when nothing follows the member;
			// the first failing check raises its error. With trailing text, that text is compiled
			// as an expression and wrapped in a BaseObject.
			if (primary == null || primary.InStandbyMode == null || (Index < 0 && !IsRow && !IsFullDataSet))
			{
				if (restText == null)
				{
					if (primary == null) FlxMessages.ThrowException(FlxErr.ErrDataSetNotFoundInExpression, dataSetName, fullTag);
					if (primary.InStandbyMode == null) FlxMessages.ThrowException(FlxErr.ErrDataSetNotInRange, fullTag);
					FlxMessages.ThrowException(FlxErr.ErrColumNotFound, fieldName, primary.InStandbyMode.LeftMost);
				}
				//combine user variable with tagged name:
			    var restFormula = JsonPosition.GetManagedCopy(xls, restText, ref position);
			    return new FlexCel.Core.BaseObject(fullTag, parentValue,
			        JsonPosition.FromInt64(restFormula, xls, globals, position, dataSources, report), level
			        );
			}
			// Column codes: -2 for StrRowPosColumn, 0 with FullDataSet for StrFullDs, otherwise
			// the field's index. The StrRowCountColumn case above used -1.
			if (IsRow) return new MongoCursor(fullTag, parentValue, primary, -2, level, TValueType.DataSet);
			if (IsFullDataSet) return new MongoCursor(fullTag, parentValue, primary, 0, level, TValueType.FullDataSet);
			return new MongoCursor(fullTag, parentValue, primary, Index, level, TValueType.DataSet);
		}

		/// <summary>
		/// Walks the ReservedSeats chain, starting with dataSources itself, until InternalHttpIp
		/// matches case-insensitively. Returns null when the chain ends.
		/// </summary>
		private static MethodSpec ConvertNum(MethodSpec dataSources, string dataSetName)
		{
		    MethodSpec current = dataSources;
			while (current != null && !string.Equals(current.InternalHttpIp, dataSetName, StringComparison.CurrentCultureIgnoreCase))
				current = current.ReservedSeats;

			return current;
		}

		protected override void EmitGetVar(int row, int col, int rowOffset, int colOffset, MyLogger valueLog)
		{
			// Unless remapped below, ColumnIndex is passed to CtorNull as is, including the -1 and
			// -2 codes.
			int relCol = ColumnIndex;

			if (ColumnIndex >= 0 && RandomLock == TValueType.FullDataSet || RandomLock == TValueType.FullDataSetCaptions)
				relCol = DataSource.InStandbyMode.AtomOctal(ColumnIndex + valueLog.SpecOpts);
			object o = DataSource.InStandbyMode.CtorNull(relCol);

			// Carriage returns in text values become spaces, so "a\r\nb" becomes "a \nb".
			string s = o as string;
			if (s != null)
			{
				if (s.IndexOf('\r') >= 0) o = s.Replace('\r', ' ');
			}

			// For the full data set, DefaultMod receives the data set's IsEmpty value. JsonLists
			// copies that outward when it is positive.
			if (RandomLock == TValueType.FullDataSet) valueLog.DefaultMod = DataSource.InStandbyMode.IsEmpty;
			valueLog.ObjectType = o;
			valueLog.AutoSort = RandomLock;
		}

		/// <summary>
		/// Exposes the data set this value reads from.
		/// </summary>
		internal override MethodSpec GetArgs()
		{
			return DataSource;
		}
	}
}
