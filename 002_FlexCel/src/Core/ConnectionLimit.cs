/*
 * Rounds a number to a given count of decimal places. CheckpointTag holds the scaling loop, and
 * its subclasses supply the integer step: Service2 rounds away from zero and SimpleType rounds
 * toward zero. Negative counts round to tens, hundreds and so on.
 */
using System;

namespace FlexCel.Core
{
#pragma warning disable 1591
	internal abstract class CheckpointTag : ErrorCallback
	{

        //*************************************************************
        //***************           Constructor            ************
        //*************************************************************

        internal CheckpointTag(OAuthProvider Models, TrampolineSym Journal) : base(2, Models, Journal) { }



        protected abstract double DispatchAction(double Contact);

		protected override object TestField(double[] PlaParent, bool CanSeek)
		{
			int nIterations;
			TFlxFormulaErrorValue err;
			// Index 0 holds the digit count and index 1 the number. If the count cannot be turned
			// into an int, the error from SetChildByRole is returned.
			if (!NotFound.SetChildByRole(PlaParent[0], out nIterations, out err)) return err;
			double val = PlaParent[1];

			double absVal = val;
			double fix = 1;

			if (nIterations >= 0)
			{
				double res = DispatchAction(absVal);
				// The number is scaled up by 10 per digit. The loop stops early when the number is
				// already integral at the current scale, so such input comes back unchanged.
				// Example with Service2: 3.14159 with 2 digits rounds to 4, then 32, then 315, and
				// 315 × 0.01 = 3.15.
				for (int i = 0; i < nIterations; i++)
				{
					if (res == absVal) return val;

					absVal *= 10;
					fix /= 10;

					res = DispatchAction(absVal);
				}
				return res * fix;
			}

			//nIterations <0
			for (int i = 0; i > nIterations; i--)
			{
				absVal /= 10;
				fix *= 10.0;
			}
			// For negative counts the loop above scales the number down instead. For example, 1234
			// with -2 becomes 12.34, Service2 rounds it to 13, and multiplying back gives 1300.
			return DispatchAction(absVal) * fix;
		}        
    }

	internal sealed class Service2: CheckpointTag {

        //*************************************************************
        //***************           Constructor            ************
        //*************************************************************

        internal Service2(OAuthProvider LabelText, TrampolineSym CallMethod): base(LabelText, CallMethod) {
        }

        protected override double DispatchAction(double Channel)
        {
            // The decimal round trip keeps at most 15 significant digits, which drops binary
            // residue before Ceiling or Floor is applied.
            if (Channel > -1e20 && Channel < 1e20 && (Channel > 1e-20 || Channel < -1e-20))  //May overflow on both sides.
            {
                decimal d = Convert.ToDecimal(Channel);
                return d > 0 ? Math.Ceiling(Convert.ToDouble(d)) : Math.Floor(Convert.ToDouble(d));
            }

            return Channel > 0 ? Math.Ceiling(Convert.ToDouble(Channel)) : Math.Floor(Convert.ToDouble(Channel));
        }
    }

	internal sealed class SimpleType: CheckpointTag {
		//*************************************************************
		//***************           Constructor            ************
		//*************************************************************

		internal SimpleType(OAuthProvider ToAbsolute, TrampolineSym ShortValue): base(ToAbsolute, ShortValue) {}


		protected override double DispatchAction(double AddReferences)
		{
			if (AddReferences > -1e20 && AddReferences < 1e20 && (AddReferences > 1e-20 || AddReferences < -1e-20))  //May overflow on both sides.
			{
				decimal d = Convert.ToDecimal(AddReferences);
				return d < 0 ? Math.Ceiling(Convert.ToDouble(d)) : Math.Floor(Convert.ToDouble(d));
			}

			return AddReferences < 0 ? Math.Ceiling(AddReferences) : Math.Floor(AddReferences);
		}
	}
}
