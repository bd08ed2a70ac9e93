/*
 * Adds its two numbers. The private constructor leaves PageSize, which ReadStringInfo returns for
 * TOperator.Add, as the only instance.
 */
using System;

namespace FlexCel.Core

{
	sealed internal class EnumerableShim : StateMachine
	{
		private EnumerableShim() : base(2)
		{
		}

		internal override ExitKind Optimization
		{
			get
			{
				return ExitKind.SUCCESSFUL;

			}

		}

		protected override Object TestBsonString(double AcceptLanguage, double DeltaSinceLast)
		{
			return AcceptLanguage + DeltaSinceLast;
		}

		internal static readonly EnumerableShim PageSize = new EnumerableShim();

    }
}
