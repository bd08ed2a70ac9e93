/*
 * Shared base for AuthorityType and EntryThisSym. When there are at least two parameters,
 * ReadSection writes 1 into the second-to-last one, the slot their CommitAll reads as the
 * multiple.
 */
using System;

namespace FlexCel.Core
{
	#region UInt16
	internal abstract class SelectionLayer: EntityProperty
	{
		internal SelectionLayer(int ParamCount,  TParsedTokenKind FunctionKey,  TFunctionAndCache Extensions):base (ParamCount, FunctionKey, Extensions){}

		#region Methods
		protected override void ReadSection(ref double[] Params)
		{
			if (Params == null) return;
			if (Params.Length > 1)
				Params[Params.Length - 2] = 1;
		}
		#endregion
	}
	#endregion
}
