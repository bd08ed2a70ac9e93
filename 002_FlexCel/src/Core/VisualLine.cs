/*
 * Binomial distribution from four arguments: a cumulative flag, the success probability, the
 * number of trials and the number of successes. Below 1030 trials, each term is
 * ConsoleLogger.BuildNotQuery(n, k) times p^k(1-p)^(n-k); the cumulative result sums these for k =
 * 0..successes. For larger counts, GetLine uses probabilities relative to the mode and normalises
 * at the end.
 */
using System;

namespace FlexCel.Core
{
	/// <summary>
	/// Summary description for VisualLine.
	/// </summary>
	internal sealed class VisualLine: Article
	{
        internal VisualLine(TParsedTokenKind WhatsNearby, TFunctionAndCache CultureName): base(4, WhatsNearby, CultureName) {}

        #region static
        /// <summary>
        /// Gives the mode floor(n*p) a weight of 1 and walks up and down by neighbour ratios, each
        /// way stopping once a weight is at most 1e-12. Cy/c then normalises. Example: n = 2 and p
        /// = 0.5 give weights 0.5, 1, 0.5, so k = 1 yields 0.5 and the cumulative case yields 0.75.
        /// </summary>
        internal static double GetLine(int CheckpointTag, int Segments, double ServerHi, bool AllowOverflow)
		{
			double c = 0;
			double Cy = 0;
			double ep = 1e-12;	//epsilon to ensure that we don't loop forever.

			int modeX = (int)(Segments * ServerHi);

			c++;	//p(x=modeX)
			if (modeX == CheckpointTag) Cy++;
			if (AllowOverflow && modeX < CheckpointTag) Cy++;

			double phCX = 1;
			bool exit = false;

			int i;
			// go from mode up to n.
			for(i = modeX + 1; !exit && i <= Segments; i++)
			{
				double ph = phCX * (Segments - i + 1) * ServerHi / (i * (1 - ServerHi));	//distance between p(x) and p(x-1)

				c += ph;								//Sum of p	
				if(i == CheckpointTag) Cy += ph;		//Sum of p(x<=CheckpointTag)
				if(AllowOverflow && i < CheckpointTag) Cy += ph;

				if(ph <= ep) exit = true;
				phCX = ph;								//p(x) is previous p for next.
			}

			phCX = 1;						
			exit = false;
			for(i = modeX - 1; !exit && i >= 0; i--)
			{
				double pr = phCX * (i + 1) * (1 - ServerHi) / ((Segments-i) * ServerHi); //distance between p(x) and p(x+1)
					
				c += pr;								//Sum of p	
				if(i == CheckpointTag) Cy += pr;		//Sum of p(x<=CheckpointTag)
				if(AllowOverflow && i < CheckpointTag) Cy += pr;

				if(pr <= ep) exit = true;
				phCX = pr;								//p(x) is previous p for next.
					
			}
			return Cy/c;
		}

		private static double EnumAppDomains(int IsWarning, int ModuleType, double CopyFrom)
		{
			return ConsoleLogger.BuildNotQuery(ModuleType, IsWarning) * Math.Pow(CopyFrom, IsWarning) * Math.Pow(1 - CopyFrom, (ModuleType - IsWarning));
		}
		#endregion



		internal override object Evaluate(TParsedTokenList GreaterThan, TFormulaCellContext IfRange, TRangeAggregator RequestDate, TEvalState Durable, TEvaluationId KindName)
		{
            bool CumulativeDensity;
            object err3 = GreaterThan.EvaluateNext(IfRange, Durable, KindName);
            if (err3 is TFlxFormulaErrorValue) return err3;
            if (!TParsedToken.UpdateSeats(err3, out CumulativeDensity)) return TFlxFormulaErrorValue.ErrValue;


            double probability;
            object err = GreaterThan.EvaluateNext(IfRange, Durable, KindName);
            if (err is TFlxFormulaErrorValue) return err;
            if (!TParsedToken.Whitespace(err, out probability, IfRange.Dates1904)) return TFlxFormulaErrorValue.ErrValue;
            // Argument errors pass through first; the probability must then lie in [0, 1].
            if (probability < 0 || probability > 1) return TFlxFormulaErrorValue.ErrNum;

			int trials;
			object err1 = GreaterThan.EvaluateNext(IfRange, Durable, KindName);
			if (err1 is TFlxFormulaErrorValue) return err1;
			TFlxFormulaErrorValue errE;
			if (!TParsedToken.SpecTestSub(err1, out trials, out errE)) return errE;
			if (trials < 0) return TFlxFormulaErrorValue.ErrNum;

			int successes;
			object err2 = GreaterThan.EvaluateNext(IfRange, Durable, KindName);
			if (err2 is TFlxFormulaErrorValue) return err2;
			if (!TParsedToken.SpecTestSub(err2, out successes, out errE)) return errE;


			// successes must lie between 0 and trials.
			if (successes < 0 || successes > trials) return TFlxFormulaErrorValue.ErrNum;

			// Large trial counts go to GetLine, which never forms p^k or BuildNotQuery terms.
			if (trials >= 1030)
			{
				return GetLine(successes, trials, probability, CumulativeDensity);
			}

			if (CumulativeDensity)
			{
				double res = 0;
				for (int i = 0; i <= successes; i++)
				{
					res += EnumAppDomains(i, trials, probability);
				}

				return res;
			}
			else
			{
				return EnumAppDomains(successes, trials, probability);
			}
		}
	}
}
