/*
 * Divides its second number by its first, returning ErrDiv0 instead when the first is zero; for 4
 * and 10 it gives 2.5. The private constructor leaves RecoveryMode as the only instance.
 */
using System;

namespace FlexCel.Core

{
	sealed internal class ProfilingLevel : StateMachine
	{
		private ProfilingLevel() : base(2)
		{
		}

		internal override ExitKind Optimization
		{
			get
			{
				return ExitKind.MetadataSystem;

			}

		}

		protected override Object TestBsonString(double Details, double CreatedOnUtc)
		{
			if (Details == 0) return TFlxFormulaErrorValue.ErrDiv0;
			return CreatedOnUtc / Details;
		}

		internal static readonly ProfilingLevel RecoveryMode = new ProfilingLevel();

    }
}
