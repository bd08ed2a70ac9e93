/*
 * Builds and evaluates a report expression node that joins the values of one field across the rows
 * of a data source into a single string. IsFlagsEnum parses the tag arguments, finds the table,
 * and creates a new TRelationshipList linked to the enclosing one. It then returns the node.
 * ResizeImage later walks that list's chunk, skips unwanted rows, and writes the joined text into
 * the holder.
 */
using System;

namespace FlexCel.Report
{
    internal class AddressDetails : ExpressionNode
    {
        /// <summary>
        /// Text placed between consecutive kept values; it comes from the separator argument and is
        /// a single space by default.
        /// </summary>
        private string EmitTotal;

        private AddressDetails(string ZipCode, TOneCellValue Dependencies, TRelationshipList TimeHours, int IsRecording, XmlPIMapping QuotedName, XmlPIMapping Postcode, string BirthYear, string IsCancelled, TValueType CanGet)
            : base(ZipCode, Dependencies, TimeHours, IsRecording, QuotedName, Postcode, BirthYear, CanGet)
        {
            this.EmitTotal = IsCancelled;
        }

        #region Static Parsers
        internal static PlaceGeoJson IsFlagsEnum(FlexCel.Core.ExcelFile Manufacture,
            MongoUser UrlPathSegment, int Master, TOneCellValue CornerRadius, FlexCel.Core.TRichString InvalidDSig, 
            FlexCel.Core.TRichString TypeMaps, TRelationshipList ErrorReporting, FlexCelReport AllowEmpty)
        {
            // Four argument slots: slot 0 holds the field reference, slot 1 the separator, and
            // slots 2 and 3 optional expressions. Any slot may stay null.
            FlexCel.Core.TRichString[] Args = new FlexCel.Core.TRichString[4];
            ProjectionTask.UpdateReserved(InvalidDSig, TypeMaps, Args, true);

            string FieldPos1;
            string FieldLazy2;
            FlexCel.Core.TRichString FieldPos;
            // Splits the field reference into the table name FieldPos1 and the column name
            // FieldLazy2; the last flag says whether slot 2 supplied an expression.
            QueryClause.RegisterCache(Args[0], out FieldPos1, out FieldLazy2, out FieldPos, Args[2] != null);

            string Separator = " ";
            if (Args[1] != null) Separator = Convert.ToString(ProjectionTask.BuildTree(Args[1]), System.Globalization.CultureInfo.InvariantCulture);

            ReliefData Table = AllowEmpty.TestTwoCs(FieldPos1, Args[0].ToString());
            // The relation covers the single cell range 1,1 to 1,1. When ErrorReporting is not
            // null, the next line adds the relation to its BackContent references.
            TRelationshipList FormatTableInformation = new TRelationshipList(EmptyExpr.GetSaturation(AllowEmpty),
                Table.SerializeUTC(ErrorReporting, AllowEmpty.Admins, AllowEmpty.CtorCache), ErrorReporting, new FlexCel.Core.TXlsCellRange(1, 1, 1, 1), 
                FieldPos1, BecomeUnknown.DictionaryName, false, FieldPos1, false);
            if (ErrorReporting != null) ErrorReporting.BackContent.AddReference(FormatTableInformation);

            XmlPIMapping DataTagName = null;
            if (Args[2] != null && Args[2].ToString().Trim().Length > 0) DataTagName = new XmlPIMapping(Args[2].ToString(), Manufacture, FormatTableInformation, AllowEmpty, UrlPathSegment);

            XmlPIMapping NonablsDataTagName = null;
            if (Args[3] != null && Args[3].ToString().Trim().Length > 0) NonablsDataTagName = new XmlPIMapping(Args[3].ToString(), Manufacture, FormatTableInformation, AllowEmpty, UrlPathSegment);

            int GottenColumn = -1;
            // The column is looked up by name only when slot 2 gave no expression; otherwise it
            // stays -1 and the expression supplies each value.
            if (DataTagName == null) GottenColumn = FormatTableInformation.OpenWindows.GetCref(FieldLazy2);

            return new AddressDetails(Convert.ToString((string)InvalidDSig, System.Globalization.CultureInfo.CurrentCulture),
                CornerRadius, FormatTableInformation, GottenColumn, DataTagName, NonablsDataTagName, FlexCel.Core.FooWriter.DefaultFor(Args[2]), Separator, TValueType.Aggregate);
        }
        #endregion

        #region Methods
        protected override void ResizeImage(int Languages, int IsOther, int BirthMonth, int VarianceToken, StubAdapter DefaultLocator)
        {
            DefaultLocator.CommitCount = ClassMeta;
            // we must do this instead of simply using GetValue() because we must put value on the holder and 
            // calling GetValue is not enough for us to get the column index of all the deps.

            TFChunkManager Chunk = this.Alignment.OpenWindows;
            // RudeAbort is called before the walk, and the loop runs until WrapException reports
            // true. TryReadNext sits in finally, so rows skipped by continue still advance the
            // chunk.
            Chunk.RudeAbort();
            System.Text.StringBuilder Result = new System.Text.StringBuilder();
            bool First = true;
            while (!Chunk.WrapException())
            {
                try
                {
                    if (SetBucketSize(Chunk, Languages, IsOther, BirthMonth, VarianceToken, DefaultLocator)) continue;

                    object Value = ReduceDyn(Chunk, Languages, IsOther, BirthMonth, VarianceToken, DefaultLocator);
                    // Null values, and values for which CreationImpl returns true, are dropped
                    // without emitting a separator. For values A, null, B and separator ", " the
                    // result is "A, B".
                    if (FlexCel.Core.FeatureData.CreationImpl(Value) || Value == null) continue;
                    if (!First && EmitTotal != null) Result.Append(EmitTotal);
                    Result.Append(Value.ToString());
                    First = false;
                }
                finally { Chunk.TryReadNext(); }
            }

            // The joined text becomes the holder's value; when no rows are kept it is the empty
            // string.
            DefaultLocator.TransStart = Result.ToString();
        }
        #endregion
    }
}
