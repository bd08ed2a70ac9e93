/*
 * Accumulates the floored sum of the values and the product of PostXml of each one. It returns
 * PostXml of the sum over that product, or an error when the product is 0 or the sum passes 170.
 */
using FlexCel.Core;
using System;
using System.Runtime.CompilerServices;

namespace FlexCel.AddinFunctions
{
	internal class TextAnchorNode : IUserDefinedFunctionAggregator
	{
		private bool InheritsFrom;

		private double PtClip;

		private double Launch;

		public TextAnchorNode()
		{
			this.Launch = 1;
		}

		public bool Process(double AtLineStart, out TFlxFormulaErrorValue Checkout)
		{
			Checkout = TFlxFormulaErrorValue.ErrNA;
			// Any value outside 0 to 170 sets a sticky flag that ignores later values and makes
			// the result ErrNum.
			if (AtLineStart < 0 || AtLineStart > 170)
			{
				this.InheritsFrom = true;
			}
			if (this.InheritsFrom)
			{
				return true;
			}
			double num = FlexCel.Core.OpenQasmDriver.PostXml((int)AtLineStart);
			this.PtClip = this.PtClip + Math.Floor(AtLineStart);
			this.Launch = this.Launch * num;
			return true;
		}

		public object LanguageParser
		{
			get
			{
				if (this.InheritsFrom)
				{
					return TFlxFormulaErrorValue.ErrNum;
				}
				if (this.Launch == 0)
				{
					return TFlxFormulaErrorValue.ErrDiv0;
				}
				if (this.PtClip > 170)
				{
					return TFlxFormulaErrorValue.ErrNum;
				}
				return FlexCel.Core.OpenQasmDriver.PostXml((int)this.PtClip) / this.Launch;
			}
		}
	}
}
