using System;

namespace FlexCel.Core

{
	/// <summary>
	/// Constant error-value token. Both evaluation paths return the stored error unchanged.
	/// </summary>
	sealed internal class Parameter : CSharpParser
	{
		private TFlxFormulaErrorValue VariantBool;

		internal Parameter(TFlxFormulaErrorValue SmallThumbnail)
		{
			VariantBool = SmallThumbnail;
        }

		internal override Object CompileStub(MemberBookmark CurrentPC, Comparison Replies, ActionGroups Features, WithContainer ShowBaseTypes, ToDoSkill NameSpecified)
		{
			return VariantBool;
		}

		internal override Object BadCodec(MemberBookmark KeyUpdates, Comparison IsListCreated, WithContainer Nonces, ToDoSkill INCREASING)
		{
			return VariantBool;
		}

		/// <summary>
		/// Equal only if the base check passes, both are Parameter, and they hold the same error
		/// value.
		/// </summary>
		internal override bool AddHorzJoin(LeafUOct RequiredArity)
		{
			if (!base.AddHorzJoin(RequiredArity)) return false;

			Parameter castObj = RequiredArity as Parameter;
			if (castObj == null) return false;

			return (castObj.VariantBool == VariantBool);
		}

		internal override ExitKind Optimization
		{
			get
			{
				return ExitKind.SystemStats;

			}

		}

        internal TFlxFormulaErrorValue DeleteDefault()
        {
            return VariantBool;
        }

		/// <summary>
		/// Returns a new token carrying the same error value.
		/// </summary>
		internal override LeafUOct IsLiteralMatch()
		{
			return new Parameter(VariantBool);
		}
	}
}
