using System;

namespace FlexCel.Core

{
	/// <summary>
	/// Constant true/false token. Its value is fixed at construction and returned whatever the
	/// evaluation context is.
	/// </summary>
	sealed internal class InputState : CSharpParser
	{
		private bool LogicalOr;

		internal InputState(bool StartCalled)
		{
			LogicalOr = StartCalled;
		}

		internal override ExitKind Optimization
		{
			get
			{
				return ExitKind.ArrayType;

			}

		}

		internal override Object CompileStub(MemberBookmark AlphaOnly, Comparison ScrollOffset, ActionGroups NextSibling, WithContainer Server, ToDoSkill Complex)
		{
			return LogicalOr;
		}

		/// <summary>
		/// Two tokens are equal only if the base check passes, both are InputState, and they hold
		/// the same boolean.
		/// </summary>
		internal override bool AddHorzJoin(LeafUOct Reference)
		{
			if (!base.AddHorzJoin(Reference)) return false;

			InputState castObj = Reference as InputState;
			if (castObj == null) return false;

			return (castObj.LogicalOr == LogicalOr);
		}

        internal bool OnEveryDay()
        {
            return LogicalOr;
        }

		/// <summary>
		/// Returns a new token with the same boolean rather than this instance.
		/// </summary>
		internal override LeafUOct IsLiteralMatch()
		{
			return new InputState(LogicalOr);
		}
	}
}
