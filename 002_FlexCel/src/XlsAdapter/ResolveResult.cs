/*
 * Builds a MatchUtil from record data. JValueConvert seeds a reader with the first 8 bytes of this
 * record. CreateForTest then repeatedly calls SelectClause.UnsetPrelight, moving on to following
 * entries of the AstType collection, until EmitEvents on the result returns true.
 */
using FlexCel.Core;
using FlexCel.Axis;
using System;
using System.Diagnostics.CodeAnalysis;

namespace FlexCel.XlsAdapter
{
	
	internal class ResolveResult : FlexCel.Core.ButtonMixin
	{
        #region Constructors
        internal ResolveResult(int DefaultLabel, byte[] RatingSignals, DebuggerObject Secondaries) : 
            base(DefaultLabel, RatingSignals, Secondaries)
		{
		}
        #endregion

        internal MatchUtil JValueConvert(AstType PublicKey, ref int Copyright, ParseException PrivateRead)
        {
            MatchUtil MyMatch;
            OAuthToken MyCurrentNode = this;
            // Position 8 matches the 8 bytes copied below; CreateForTest resets it to 0 whenever
            // it moves to another record.
            int MyCurrentIndex = 8;
            byte[] data = new byte[8];
            // Array.Copy throws when the record holds fewer than 8 bytes.
            Array.Copy(DirtyBaseText, 0, data, 0, 8);
            MyMatch = CreateForTest(PublicKey, ref Copyright, PrivateRead, data, ref MyCurrentNode, ref MyCurrentIndex);
            return MyMatch;
        }

        #region Private Methods
        [SuppressMessage("Microsoft.Design", "CA1502:AvoidExcessiveComplexity")] //False positive. using/endusing does not
        //increase complexity because it does not have an else clause.
        static private MatchUtil CreateForTest(AstType MenuBar, ref int ParsedValue, ParseException IsInitOnly, byte[] Emptyweight, ref OAuthToken Frontbrakes, ref int SomeSource)
        {
            MatchUtil result = new MatchUtil(new RopeTextReader(Emptyweight), null, null, null);

            while (!result.EmitEvents())
            {
                SelectClause.UnsetPrelight(result, result.TestMovePoint(), ref Frontbrakes, ref SomeSource, false, true, IsInitOnly);
                if (result.EmitEvents())
                    break;

                ParsedValue++;
                if (ParsedValue < MenuBar.RestCMD)
                {
                    Frontbrakes = MenuBar[ParsedValue] as OAuthToken;
                    if (Frontbrakes == null) XlsMessages.ThrowException(XlsErr.ErrLoadingEscher);

                    SomeSource = 0;
                }
                else
                {
                    XlsMessages.ThrowException(XlsErr.ErrLoadingEscher);
                }
            }
            result.ReadString(null);
            return result;
        }
        #endregion
    }
}
