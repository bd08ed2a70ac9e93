/*
 * Evaluates a tag that asks whether a name or a table field is defined, producing true or false.
 * The constructor checks that one or two arguments were given and reads the optional scope word.
 * It then resolves the answer once, through Test3x1 for plain names and SaveAs for table-qualified
 * fields. ResizeImage only copies that stored answer into the holder, so the result is fixed when
 * the tag is parsed.
 */
using System;
using System.Collections.Generic;

namespace FlexCel.Report
{
    internal class AdoAdapter : PlaceGeoJson
    {
        /// <summary>
        /// The answer is computed once in the constructor and never recomputed.
        /// </summary>
        private bool TrueExpr;

        //Always assume that CurExcelFunction is correct here. We will not detect if a function is not defined
        //when parsing the FlxReportExpression, but will wait until it is assigned
        internal AdoAdapter(TOneCellValue ElementMethod, FlexCel.Core.TRichString CompareToValue, FlexCel.Core.TRichString Claims, MongoUser TablePrefix,
            FlexCelReport Employee, TRelationshipList NullOne)
            : base(CompareToValue.ToString(), TValueType.Defined, -1)
        {
            List<FlexCel.Core.TRichString> Args = new List<FlexCel.Core.TRichString>();
            string Name = CompareToValue.ToString();

            ProjectionTask.DeleteJobs(CompareToValue, Claims, Args);

            if (Args.Count < 1) FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrMissingArgs, Name);
            if (Args.Count > 2) FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrTooMuchArgs, Name);

            // Scope defaults to global when the second argument is absent.
            bool Global = true;

            if (Args.Count >= 2)
            {
                string GlobalStr = FlexCel.Core.FooWriter.DefaultFor(Args[1]);

                // The comparison ignores case. Any word other than the local or global keyword
                // raises ErrInvalidDefinedGlobal, naming both accepted words.
                if (String.Equals(GlobalStr, ReportTag.StrDefinedGlobal, StringComparison.OrdinalIgnoreCase))
                {
                    Global = true;
                }
                else if (String.Equals(GlobalStr, ReportTag.StrDefinedLocal, StringComparison.OrdinalIgnoreCase))
                {
                    Global = false;
                }
                else FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrInvalidDefinedGlobal, GlobalStr, ReportTag.StrDefinedLocal, ReportTag.StrDefinedGlobal);
            }

            string Expression = FlexCel.Core.FooWriter.DefaultFor(Args[0]);

            TrueExpr = Test3x1(Expression, Global, TablePrefix, Employee, NullOne);
        }

        private static bool Test3x1(string SupportsMeta, bool RequestOptions, MongoUser IsSetter, FlexCelReport BlobName, TRelationshipList RemovedText)
        {
            // Without a DbSeparator the text is a bare name; everything from the first ParamDelim
            // onward is dropped before the lookup.
            if (SupportsMeta.IndexOf(ReportTag.DbSeparator, StringComparison.Ordinal) < 0)
            {
                string FullArg = SupportsMeta;
                int Par = FullArg.IndexOf(ReportTag.ParamDelim);
                string FieldName = Par < 0 ? FullArg : FullArg.Substring(0, Par);

                StatusForDto Whitespace = null;
                if (BlobName != null) Whitespace = BlobName.Whitespace;
                PingProcessor EndpointOrder = null;
                if (BlobName != null) EndpointOrder = BlobName.EndpointOrder;
                MethodPattern ZoomOut = null;
                if (BlobName != null) ZoomOut = BlobName.ZoomOut;

                // The name counts as defined if any of the four collections holds it. The three
                // report collections are skipped when BlobName is null; IsSetter itself must not
                // be null.
                if ((IsSetter.MonthMap != null && IsSetter.MonthMap.ContainsKey(FieldName))
                    || (EndpointOrder != null && EndpointOrder.ContainsKey(FieldName))
                    || (Whitespace != null && Whitespace.ContainsKey(FieldName))
                    || (ZoomOut != null && ZoomOut.ContainsKey(FieldName)))
                    return true;

                return false;
            }
            return SaveAs(SupportsMeta, RequestOptions, RemovedText, BlobName);
        }

        private static bool SaveAs(string ShortValue, bool StickyVisible, TRelationshipList TimeDefault, FlexCelReport ForeachToken)
        {
            TRelationshipList MasterTableInformation = TimeDefault;
            // The last separator splits table from field. For text P<sep>F followed by ParamDelim
            // and arguments, Prefix is P and FieldName is F; P may itself contain separators.
            int Proc = ShortValue.LastIndexOf(ReportTag.DbSeparator, StringComparison.Ordinal);
            if (Proc < 0) return false;
            string Prefix = ShortValue.Substring(0, Proc);
            string Suffix = ShortValue.Substring(Proc + 1);
            int Par = Suffix.IndexOf(ReportTag.ParamDelim);
            string FieldName = Par < 0 ? Suffix : Suffix.Substring(0, Par);

            int GottenColumn = -1;
            // Global scope asks the report for the named chunk. Local scope walks outward through
            // JoinExpression links until it reaches a relation whose BaseClassMap matches Prefix,
            // ignoring case under the current culture.
            if (StickyVisible)
            {
                ReliefData GetValueFromColumn = Logout(Prefix, ForeachToken);
                if (GetValueFromColumn == null) return false;
                GottenColumn = GetValueFromColumn.IsEmbeded.GetColumn(FieldName);
            }
            else
            {
                while (MasterTableInformation != null && !string.Equals(MasterTableInformation.BaseClassMap, Prefix, StringComparison.CurrentCultureIgnoreCase))
                    MasterTableInformation = MasterTableInformation.JoinExpression;
                // A missing relation, or one without an OpenWindows chunk, means undefined.
                if (MasterTableInformation == null || MasterTableInformation.OpenWindows == null) return false;

                GottenColumn = MasterTableInformation.OpenWindows.MakeRegion(FieldName);
            }
            // The four special field names count as defined whenever the table was found, even
            // though they have no real column. They are checked only after the table lookup, so an
            // unknown table still yields false.
            if (String.Equals(FieldName, ReportTag.StrFullDsCaptions, StringComparison.OrdinalIgnoreCase)) return true;
            if (String.Equals(FieldName, ReportTag.StrRowCountColumn, StringComparison.OrdinalIgnoreCase)) return true;
            if (String.Equals(FieldName, ReportTag.StrRowPosColumn, StringComparison.OrdinalIgnoreCase)) return true;
            if (String.Equals(FieldName, ReportTag.StrFullDs, StringComparison.OrdinalIgnoreCase)) return true;
            return GottenColumn >= 0;
        }

        /// <summary>
        /// Returns null when there is no report, which SaveAs treats as undefined.
        /// </summary>
        private static ReliefData Logout(string Prefix, FlexCelReport AnotherId)
        {
            if (AnotherId == null) return null;
            return AnotherId.AcquireChunk(Prefix);
        }

        protected override void ResizeImage(int DbTransaction, int ParentControls, int Component1, int Configuration, StubAdapter Polygons)
        {
            Polygons.CommitCount = ClassMeta;
            Polygons.TransStart = TrueExpr;
        }
    }
}
