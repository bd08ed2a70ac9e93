/*
 * Evaluates an expression, optionally several times over, feeding each result back in as a new
 * expression. AddNonceRow parses one required data expression and an optional count expression.
 * AppendLabel evaluates the count, re-parses the data expression's result that many times minus
 * one, and writes the final result. The workbook, report and context objects are stored because
 * each re-parse builds a new AdhocOutliner at fill time.
 */
#region Using directives

using System;
using System.Collections.Generic;
using FlexCel.Core;


#endregion

namespace FlexCel.Report
{
    internal class HardLinkCopy : EnumSerializer
    {
        #region Private
        private readonly AdhocOutliner INTERFACE;

        private readonly AdhocOutliner Reduce;

        private readonly ExcelFile SecureToken;

        private readonly Charge DaysOfWeek;

        private readonly FlexCelReport Hashtag;

        private readonly MetroImage ErrorShown;
        #endregion

        internal HardLinkCopy(string EqualValidator, TOneCellValue IsLoaded, AdhocOutliner AllFolders, AdhocOutliner BeginCount, ExcelFile UseXmlEncoding, Charge JsonConvert, FlexCelReport ObjectType, MetroImage ReaderStrategy)
            : base(EqualValidator, TValueType.Evaluate, -1)
        {
            INTERFACE = AllFolders;

            Reduce = BeginCount;

            SecureToken = UseXmlEncoding;

            DaysOfWeek = JsonConvert;

            Hashtag = ObjectType;

            ErrorShown = ReaderStrategy;
        }

        internal static HardLinkCopy AddNonceRow(string Generator, TRichString SpaRoom5, TOneCellValue TestUtterances, ExcelFile Superposition, Charge CaretDisplay, FlexCelReport ItemsRemoved, MetroImage SymMethod)
        {
            List<TRichString> testArgs = new List<TRichString>();
            PanoramaGroup.BaseTestMethod((TRichString)Generator, SpaRoom5, testArgs);

            if (testArgs.Count < 1) FlxMessages.ThrowException(FlxErr.ErrMissingArgs, Generator);
            // With one argument the data is evaluated once; a second argument supplies the repeat
            // count.
            if (testArgs.Count > 2) FlxMessages.ThrowException(FlxErr.ErrTooMuchArgs, Generator);

            AdhocOutliner rowCount = null;
            if (testArgs.Count > 1) rowCount = new AdhocOutliner(testArgs[1].ToString(), Superposition, CaretDisplay, ItemsRemoved, SymMethod);
            AdhocOutliner data = new AdhocOutliner(testArgs[0].ToString(), Superposition, CaretDisplay, ItemsRemoved, SymMethod);
            
            return new HardLinkCopy(Generator, TestUtterances, data, rowCount, Superposition, CaretDisplay, ItemsRemoved, SymMethod);
        }


        protected override void AppendLabel(int Decimal2, int EqualsKeyword, int InnerRoot, int Coffeescript, JsonScanner OnFirstWrite)
        {
            int repeatCount = 1;

            if (Reduce != null)
            {
                object res = Reduce.HasColumn(Decimal2, EqualsKeyword, InnerRoot, Coffeescript, OnFirstWrite.ReadKey, OnFirstWrite.TimerHandle);
                // The count must evaluate to a number, and the cast truncates a fraction, so 2.7
                // gives a count of 2.
                if (!(res is double)) FlxMessages.ThrowException(FlxErr.ErrInvalidValue3, "loop-count", FlexCel.Core.RavenSnapshot.AssertHelper(res));
                repeatCount = (int)(double)res;
            }

            AdhocOutliner ret = INTERFACE;
            // With a count of 3 this loop runs twice, each time turning the current result into
            // text and parsing it as the next expression. The evaluation after the loop then gives
            // the value, while a count of 1, 0 or below skips the loop.
            for (int i = 0; i < repeatCount - 1; i++)
            {
                ret = new AdhocOutliner(FlexCel.Core.RavenSnapshot.AssertHelper(ret.HasColumn(Decimal2, EqualsKeyword, InnerRoot, Coffeescript, OnFirstWrite.ReadKey, OnFirstWrite.TimerHandle)),
                    SecureToken, DaysOfWeek, Hashtag, ErrorShown);
                
            }

            OnFirstWrite.TestLogger = ret.HasColumn(Decimal2, EqualsKeyword, InnerRoot, Coffeescript, OnFirstWrite.ReadKey, OnFirstWrite.TimerHandle);
            // The base AppendLabel is not called here; the value and CurrentTable are written
            // straight into the scanner.
            OnFirstWrite.Insertion = CurrentTable;
        }

        internal override TOneCellValue GetDataForSlot()
        {
            // Comes from the data expression as first parsed, never from a re-parsed one.
            return INTERFACE.GetImageSource();
        }
    }

}
