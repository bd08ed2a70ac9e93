using FlexCel.Core;
using FlexCel.XlsAdapter;

namespace FlexCel.Core
{
	/// <summary>
	/// Range token whose channel is resolved once at construction from the stack position given.
	/// </summary>
	internal class DropTarget
	{
		private readonly TParsedTokenList channel;

		/// <summary>
		/// Creates a new range (can be used for structured references).
		/// </summary>
		public DropTarget(TParsedTokenList source, int stackPos, FieldSpec parameters)
		{
			this.channel = ReadNull(source, parameters, stackPos);
		}

        #region Evaluation functions

		/// <summary>
		/// A null or RetryPolicy source yields an empty channel.
		/// </summary>
		private TParsedTokenList ReadNull(TParsedTokenList source, FieldSpec parameters, int stackPos)
		{
			if (source == null || source.RetryPolicy )
				return new TParsedTokenList(Tracer.PhaseOne<TParsedToken>());

			// Saves the stack head so the finally block can restore it even when the lookup
			// throws.
			int codeActivePeek = source.AssignTest();
			try
			{
				source.FillProperties(stackPos);
				CsvLayout t = source.GetShared() as CsvLayout;
				if (t == null) return new TParsedTokenList(Tracer.PhaseOne<TParsedToken>());
				return new TParsedTokenList(t.AddMenuItem(source, parameters));
			}
			finally
			{
				source.FillProperties(codeActivePeek);	//restore the stack for this etoken.
			}
		}
		
		/// <summary>
		/// Calculates the value of this range.
		/// </summary>
		public object ResolvePrefix(TFormulaCellContext info, TRangeAggregator master, TEvalState command, TEvaluationId simple)
		{
			// The same save-and-restore is done here so evaluation leaves the channel stack
			// unchanged.
			int codeActivePeek = this.channel.AssignTest();
			try
			{
				// An empty channel evaluates to #N/A.
				if (this.channel.TokenNotFound == 0) return TFlxFormulaErrorValue.ErrNA;
				this.channel.BlockCopyChars();
				CsvLayout t = this.channel.GetShared() as CsvLayout;
				if (t == null) return TFlxFormulaErrorValue.ErrNA;
				return t.DisableAsync(this.channel, info, master, command, simple);
			}
			finally
			{
				this.channel.FillProperties(codeActivePeek);	//restore the stack for this etoken.
			}
		}
        #endregion
	}
}
