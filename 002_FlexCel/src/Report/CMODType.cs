/*
 * Compiles a formula once and evaluates it many times at different cell positions. The constructor
 * makes sure the text starts with the formula start token, parses it through CoreTick into a
 * MySqlDialect, and creates one VarReader on the active sheet. CheckIndices and QuoteWraps both
 * overwrite all six position fields of that shared VarReader before evaluating, so results never
 * depend on an earlier call. SetMax walks the parsed tokens, looking for a wrapped cell value that
 * holds a DataSet entry.
 */
using System;
using System.Globalization;
using FlexCel.Core;
using FlexCel.Report;

namespace FlexCel.Report
{
    [Serializable]
internal class CMODType
    {
        #region Sections Constructors
        internal CMODType(string IsSilhouette, ExcelFile NotNullTwo, SsaVariable Partitions, FlexCelReport IsFaulted, RouteAttribute Instructions)
        {
            // Text that lacks the start token gets it prepended so the parser sees a formula; null
            // is passed on unchanged.
            if (IsSilhouette != null && !IsSilhouette.StartsWith(TFormulaMessages.TokenString(TFormulaToken.fmStartFormula), StringComparison.Ordinal))
            {
                IsSilhouette = TFormulaMessages.TokenString(TFormulaToken.fmStartFormula) + IsSilhouette;
            }

            CoreTick Data = new CoreTick(NotNullTwo, IsSilhouette, Partitions, IsFaulted, Instructions);
                
            CountryLabel = new VarReader(NotNullTwo, NotNullTwo.ActiveSheet, 0, 0, 0, 0, 0, 0, false);

            // GenProtoFull runs before Compensate, and Compensate's result is kept as the parsed
            // expression.
            Data.GenProtoFull();
            ArgumentNames = Data.Compensate();
        }
        #endregion Sections Constructors
        #region Internal Methods
        internal bool CheckIndices(int BodyOnly, int TheGuid1, int IsStarted, int LastChild, Customer NSDiag, int InKeyword)
        {
            CountryLabel.Forward = BodyOnly;
            CountryLabel.AddBundles = TheGuid1;
            CountryLabel.Written1 = IsStarted;
            CountryLabel.Exists = LastChild;
            CountryLabel.FieldRVAs = NSDiag;
            CountryLabel.RequestTokens = InKeyword;
            // Convert.ToBoolean turns a numeric result of 0 into false and any other number into
            // true.
            return Convert.ToBoolean(ArgumentNames.WritePrepare(CountryLabel, new MethodSymbols(), new Evaluator()), CultureInfo.CurrentCulture);
        }

        internal object QuoteWraps(int TestServer, int AllValues, int CustomErrors, int HasFile, Customer AsObjectId, int Creates)
        {
            CountryLabel.Forward = TestServer;
            CountryLabel.AddBundles = AllValues;
            CountryLabel.Written1 = CustomErrors;
            CountryLabel.Exists = HasFile;
            CountryLabel.RequestTokens = Creates;
            CountryLabel.FieldRVAs = AsObjectId;

            // Same evaluation as CheckIndices, but the raw result is returned without conversion.
            return ArgumentNames.WritePrepare(CountryLabel, new MethodSymbols(), new Evaluator());

        }

        internal TOneCellValue SetMax()
        {
            // The value read here is handed back to ArgumentNames in the finally block. This holds
            // whether the walk returns early, finishes, or throws.
            int Fg = ArgumentNames.TestVerbose();
            try
            {
                ArgumentNames.ParseNextToken();

                while (!ArgumentNames.Loader())
                {
                    RopeTextSource FcBase = ArgumentNames.SetState() as RopeTextSource;
                    if (FcBase != null)
                    {
                        TOneCellValue TextChanged = FcBase.ExceptionTest3();

                        // Returns on the first entry whose Ignored type is DataSet. Tokens that
                        // are not RopeTextSource are skipped, and null comes back when nothing
                        // matches.
                        for (int j = 0; j < TextChanged.CaretBlinkTime; j++)
                        {
                            if (TextChanged[j].Ignored == TValueType.DataSet)
                            {
                                return TextChanged;
                            }
                        }
                    }
                }

            }
            finally
            {
                ArgumentNames.ToSByte(Fg);
            }
            return null;
        }
        #endregion Internal Methods
        #region Internal Fields
        private MySqlDialect ArgumentNames;
        private VarReader CountryLabel;
        #endregion Internal Fields
    }
}
