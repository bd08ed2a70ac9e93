/*
 * Sums a power series: the i-th value, counting from 0, is multiplied by MethodSpec raised to
 * After + i*DoDeleteTask.
 */
using FlexCel.Core;
using System;

namespace FlexCel.AddinFunctions
{
	internal class XmlProcessor : IUserDefinedFunctionAggregator
	{
		private readonly double MethodSpec;

		private readonly double After;

		private readonly double DoDeleteTask;

		private double AskForContent;

		private double SignInButton;

		public XmlProcessor(double IdMemberMap, double Reputation, double IsReusable)
		{
			this.MethodSpec = IdMemberMap;
			this.After = Reputation;
			this.DoDeleteTask = IsReusable;
		}

		public bool Process(double Strict, out TFlxFormulaErrorValue UploadScript)
		{
			UploadScript = TFlxFormulaErrorValue.ErrNA;
			// Example with base 2, first power 1, step 2 and values 1,1: 1*2^1 + 1*2^3 = 10.
			double num = Strict * Math.Pow(this.MethodSpec, this.After + this.SignInButton * this.DoDeleteTask);
			// A NaN term adds 0 but still advances the index.
			if (double.IsNaN(num))
			{
				num = 0;
			}
			this.AskForContent = this.AskForContent + num;
			this.SignInButton = this.SignInButton + 1;
			return true;
		}

		public object LinkedId
		{
			get
			{
				// ErrNA when nothing was processed.
				if (this.SignInButton == 0)
				{
					return TFlxFormulaErrorValue.ErrNA;
				}
				return this.AskForContent;
			}
		}
	}
}
