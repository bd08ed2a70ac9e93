using System;
using FlexCel.Core;


namespace FlexCel.Core
{
	/// <summary>
	///   Internal representation of PERCENTILE funcitons.
	/// </summary>
	internal class UrlStatus
	{
		internal long PersistLogs;
		internal double TheDisplayName;
		internal bool LineDown;
		internal long CommitCountCmd;
		internal double Modulo;
		internal bool Defined;

		/// <summary>
		/// Gets the evaluation of the percentile function using the parameters in this class.
		/// </summary>
		internal object GetEndPoint(double Value, double Sig)
		{
			// Both flags must be set; otherwise the result is #N/A.
			if (!LineDown || !Defined) return TFlxFormulaErrorValue.ErrNA;
			if (CommitCountCmd == 0 && (PersistLogs == 1)) return 1;
			if (PersistLogs < 2) return TFlxFormulaErrorValue.ErrNA;

			// Rank of the element at CommitCountCmd among PersistLogs items, e.g. 3 of 5 gives 3/4
			// = 0.75.
			double result = (double)CommitCountCmd / (PersistLogs - 1);

			double p = result;
			//ensuring the value must be between x[k] and x[k+1].
			if (Defined)
			{
				// Linear interpolation back toward the previous rank when Value sits between two
				// stored values.
				if (Modulo > TheDisplayName)
				{
					double Prv = (double)(CommitCountCmd - 1) / (PersistLogs - 1);
					p = p - (((Modulo - Value) / (Modulo - TheDisplayName)) * (result - Prv));
				}
			}

			// Truncates to Floor(Sig) decimals, e.g. Sig 3 gives pw 1000 and 0.7567 becomes 0.756.
			double pw = Math.Pow(10, Math.Floor(Sig));
			if (pw == 0 || double.IsInfinity(pw)) return TFlxFormulaErrorValue.ErrDiv0;

			return Math.Floor((p) * pw) / pw;
		}
	}
}
