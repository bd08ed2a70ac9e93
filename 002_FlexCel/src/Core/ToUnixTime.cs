/*
 * Evaluates double-declining-balance depreciation. ToInt16 reads an optional factor that defaults
 * to 2, then fetches four numbers through Substitute10 and validates them. CommitMany then applies
 * the rate (life - factor) / life and never returns less than zero.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Core
{
	/// <summary>
	/// Implements ddb function.
	/// </summary>
	internal sealed class ToUnixTime: SubSubSource
	{
        internal ToUnixTime(int HasExited, StubAdapter WrittenEvents, PrepareInfo ConventionPack)
            : base(HasExited, WrittenEvents, ConventionPack)
		{
		}

		internal override object ToInt16(DoubleConstant HasNamed, FooConnection Inline, LeafTypeServer CurrentLayout, WhenFooFilter WholeWords, FakePolicy4 ReportedError)
		{
			double Accumulate = 2; //default factor.

			// A factor is read only when Hashcode exceeds 4; it must convert to a number and be
			// positive.
			if (Hashcode > 4)
			{
				object AccumulateObj = HasNamed.SourceFor(Inline, WholeWords, ReportedError);
				if (AccumulateObj is TFlxFormulaErrorValue) return AccumulateObj;

				if (!BlobAttributes.ToFullPath(AccumulateObj, out Accumulate)) return TFlxFormulaErrorValue.ErrValue;
				if (Accumulate <= 0) return TFlxFormulaErrorValue.ErrNum;
			}

			double CurrentToken, UniqueKey, ValueUser, Description;

			object RogueProperty = Substitute10(HasNamed, Inline, WholeWords, ReportedError, true, out CurrentToken, out UniqueKey, out ValueUser, out Description);
			if (RogueProperty != null) return RogueProperty;

			if (Description < 0) return TFlxFormulaErrorValue.ErrNum;

			if (CurrentToken > UniqueKey) return TFlxFormulaErrorValue.ErrNum;
            if (Description == 0) return 0;

			// The arguments here do not line up with CommitMany's parameter names: Description
			// arrives as ValueUser, ValueUser as VerticalOffset, and Accumulate as Description.
			return CommitMany(Description, ValueUser, UniqueKey, CurrentToken, Accumulate);
		}

        private static object CommitMany(double ValueUser, double VerticalOffset, double UniqueKey, double CurrentToken, double Description)
        {
            if (UniqueKey < 2)
            {
                return ValueUser - VerticalOffset;
            }
            if (UniqueKey == 2)
            {
                if (CurrentToken > 1) return 0;
                return ValueUser - VerticalOffset;
            }

            if (CurrentToken <= 1)
            {
                return Math.Min(ValueUser * Description / UniqueKey, ValueUser - VerticalOffset);
            }

            // Example: ValueUser 1000, VerticalOffset 100, life 5, period 2, factor 2 give a rate
            // of 0.6 and a result of 400*0.6 = 240. The correction -1000*0.36 + 100 is negative,
            // so 240 is returned unchanged.
            double MasterAttributeque = (UniqueKey - Description) / UniqueKey;
            double Result = Description * ValueUser / UniqueKey * Math.Pow(MasterAttributeque, CurrentToken - 1);

            double ResultVentaPos = -ValueUser * Math.Pow(MasterAttributeque, CurrentToken) + VerticalOffset;

            if (ResultVentaPos > 0) Result -= ResultVentaPos;
            if (Result >= 0) return Result;
            return 0;
        }
	}
}
