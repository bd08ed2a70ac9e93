/*
 * Rounds a number to a given count of decimal digits, taking the direction from the abstract
 * CheckType that subclasses supply. Slot [0] holds the digit count and slot [1] the number; a
 * digit count that SpecTestSub rejects returns its error.
 */
using System;
using System.Web;

namespace FlexCel.Core
{
	#region UInt16
	internal abstract class FlagsHandle: EntityProperty
	{
		protected abstract double CheckType(double Unvalidated);

		internal FlagsHandle(TParsedTokenKind OpenFiles,  TFunctionAndCache Stmt):base(2, OpenFiles, Stmt){}

		#region Methods
		protected override object CommitAll(double[] MeetingBlock,  bool AttachLogger)
		{
			int round;
			TFlxFormulaErrorValue ErrVal;
			if (!TParsedToken.SpecTestSub(MeetingBlock[0], out round, out ErrVal))
				return ErrVal;

			double ParentDisplayMode = MeetingBlock[1];

			double Retorno = ParentDisplayMode;
			double Template = 1;

			// Positive digits scale the value by 10 per digit, but the loop stops and returns the
			// untouched input once CheckType leaves the value unchanged. With MemberSpec, 3.14159
			// and 2 digits give 314 times 0.01, which is 3.14.
			if (round >= 0)
			{
                checked
                {
                    double UnifiedList = CheckType(Retorno);
                    for (int Ogn = 0; Ogn < round; Ogn++)
                    {
                        if (UnifiedList == Retorno) return ParentDisplayMode;
                        Retorno = Retorno * 10;
                        Template = Template / 10;
                        UnifiedList = CheckType(Retorno);
                    }

                    return UnifiedList * Template;
                }
			}
			else
			{
				for (int Ogn = 0; Ogn > round; Ogn--)
				{
					Retorno = Retorno / 10;
					Template = Template * 10;
				}

				return CheckType(Retorno)*Template;
			}
		}
		#endregion
	}
	#endregion
}
