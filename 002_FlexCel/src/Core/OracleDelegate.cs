namespace FlexCel.Core
{
	/// <summary>
	/// An answer can be a range, a reference or a value. This is useful for formulas that need different strategies
	/// to evaluate when working with ranges, refs or values.
	/// For example SUM can evaluate array formulas inside a cell (like =Sum({1,2;3,4})),
	/// while this is not the case with VLOOKUP.
	/// 
	/// </summary>
	internal abstract class OracleDelegate
	{
		#region Abstract		
		/// <summary>
		/// Evaluates over a 3D block, sheets and rows and columns, and returns either a partial
		/// result or an error value.
		/// </summary>
		internal abstract object AddCookie(TFormulaCellContext IsGetter, int IsDisposed, int CapturedScopes, int IsPrivate, int SpaRoom7, int IsMandatory, int HttpPrefixes, TEvalState TheCookie, TEvaluationId IndexName);

        /// <summary>
        /// Merges two partial results. It is used when an argument list holds several ranges.
        /// </summary>
        internal abstract object IsBranch(object IsBsonSymbol, object AppGuid, bool OtherIds);
        internal abstract object StubCompiler(object[,] Fulltrack);
		internal virtual void GetJsonPadding(TValueAndCount IsCheckable, double FirstInWins)
		{}
		#endregion

		#region Protected
		/// <summary>
		/// Puts the bounds into a standard order before they are iterated.
		/// </summary>
		protected static void SendRunnerPage(ref int Sensitive, ref int ShellVersion, ref int Browser, ref int Checkout, ref int EmailLink, ref int ClassOrder)
		{
			TParsedToken.ValidateDate(ref Sensitive, ref ShellVersion, ref Browser, ref Checkout, ref EmailLink, ref ClassOrder);
		}

		protected static object AsPost(object EntityId, bool OptionType)
		{
			return TExcelTypes.ConvertToAllowedObject(EntityId, OptionType);
		}


		#endregion

		#region Properties
		internal virtual bool CurrentBlock => false;
		#endregion
	}
}
