/*
 * Reads two optional numeric arguments of a report tag as whole numbers from 0 to 100, and copies
 * them onto the output record each time the tag is applied. Upload splits the tag's argument text,
 * accepts at most two pieces, and passes their text to the constructor. The constructor validates
 * each value right away. ToLineRange runs the base logic first and then writes the two stored
 * numbers.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using FlexCel.Core;

#pragma warning disable 1591 // this is internal

namespace FlexCel.Report
{
    internal class InsertCommand : ProcSym32
    {
        private readonly int LeafFlag;
        private readonly int PackageNumber;

        internal InsertCommand(string SerializeJson, TOneCellValue DataSubtypeId, string NoConflicts, string SelectionLayer): base(SerializeJson, TValueType.AutoPageBreaks, -1)
        {
            // A missing first argument becomes 20 and a missing second becomes 95. Each argument
            // reports its own error code, so the message shows which one was wrong.
            PackageNumber = ItemStar2(NoConflicts, 20, FlxErr.ErrInvalidAutoPageBreaksPercent);
            LeafFlag = ItemStar2(SelectionLayer, 95, FlxErr.ErrInvalidAutoPageBreaksPageScale);
        }

        /// <summary>
        /// Empty or null text gives the default. Anything else must parse as a number in the
        /// invariant culture, or the error is thrown. The cast truncates, so "37.9" gives 37.
        /// </summary>
        private static int ItemStar2(string IsFolded, int FirstRecord, FlxErr KeystoreName)
        {
            int Temp = -1;
            if (IsFolded == null || IsFolded.Length == 0) Temp = FirstRecord;
            else
            {
                double TabSize = 0;
                if (FlexCel.Core.ActionCallBase.ConvertToArray(IsFolded, CultureInfo.InvariantCulture, out TabSize))
                {
                    // The checked cast throws on values outside the int range before the 0..100
                    // test is reached. Truncation toward zero turns "-0.5" into 0, which passes.
                    Temp = checked((int)TabSize);
                }
                else FlxMessages.ThrowException(KeystoreName, IsFolded);
            }
            // The range test also covers the default values, so a default outside 0..100 would
            // fail here too.
            if (Temp < 0 || Temp > 100) FlxMessages.ThrowException(KeystoreName, IsFolded);

            return Temp;
        }

        internal static InsertCommand Upload(TRichString DefaultObject, TOneCellValue MaxColor, TRichString FSyncTrue)
        {
            List<TRichString> Result = new List<TRichString>();
            ActionManager.IsAltGr(DefaultObject, FSyncTrue, Result);
            // Zero or one argument is allowed. The unused slots become null in the next two lines.
            if (Result.Count > 2) FlxMessages.ThrowException(FlxErr.ErrTooMuchArgs, DefaultObject);

            string NoConflicts = (Result.Count < 1 ? null : FlexCel.Core.ExplainPlan.ResolveForIL(Result[0]));
            string SelectionLayer = (Result.Count < 2 ? null : FlexCel.Core.ExplainPlan.ResolveForIL(Result[1]));

            // A null argument text makes ItemStar2 fall back to its default.
            return new InsertCommand(DefaultObject.ToString(), MaxColor, NoConflicts, SelectionLayer);
        }

        protected override void ToLineRange(int AccessTokenUrl, int AutoSort, int Telescope, int BestCandidate, RootModule NetworkWrites)
        {
            base.ToLineRange(AccessTokenUrl, AutoSort, Telescope, BestCandidate, NetworkWrites);
            NetworkWrites.Stacktrace = PackageNumber;
            NetworkWrites.StateClient = LeafFlag;
        }
    }
}
