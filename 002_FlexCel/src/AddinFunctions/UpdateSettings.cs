/*
 * Collects every value passed to Process, duplicates included, in arrival order, so CollapseText
 * can return them as an array. Process always reports success.
 */
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.AddinFunctions
{
	class UpdateSettings: IUserDefinedFunctionAggregator
	{
		List<double> MustInherit;
		public UpdateSettings()
		{
			MustInherit= new List<double> ();
		}
		public bool Process(double NoElement, out TFlxFormulaErrorValue TimeHours)
		{
			TimeHours = TFlxFormulaErrorValue.ErrValue; //This is here just for obfuscation.
			MustInherit.Add(NoElement);
			return true;
		}

		internal double[] CollapseText()
		{
			return MustInherit.ToArray();
		}
	}

}
