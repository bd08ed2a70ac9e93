/*
 * Base for aggregators that fold whole numbers into one result through a subclass's EnumParamProps
 * step: Process floors each value, keeps the first as the running result and combines each later
 * one with it.
 */
using FlexCel.Core;
using System;

namespace FlexCel.AddinFunctions
{
	internal abstract class ChainImported : IUserDefinedFunctionAggregator
	{
		private bool CompilerErrors;

		private double Remote;

		private bool AllowContinue;

		protected abstract double EnumParamProps(double Definition, double JumpList);

		public bool Process(double Succeed, out TFlxFormulaErrorValue IsIterator)
		{
			IsIterator = TFlxFormulaErrorValue.ErrNA;
			if (Succeed < 0)
			{
				this.AllowContinue = true;
			}
			// A negative value or one above 2^53 sets a sticky flag, and every later value is then
			// ignored.
			if (Succeed < 0 || Succeed > Math.Pow(2, 53))
			{
				this.AllowContinue = true;
			}
			if (this.AllowContinue)
			{
				return true;
			}
			if (!this.CompilerErrors)
			{
				this.Remote = Math.Floor(Succeed);
				this.CompilerErrors = true;
			}
			else
			{
				this.Remote = this.EnumParamProps(this.Remote, Math.Floor(Succeed));
			}
			return true;
		}

		public object XrdElements
		{
			get
			{
				// ErrNum covers both the flag and the case where no value was ever accepted.
				if (this.AllowContinue || !this.CompilerErrors)
				{
					return TFlxFormulaErrorValue.ErrNum;
				}
				return this.Remote;
			}
		}
	}
}
