namespace FlexCel.Core
{
	/// <summary>
	/// Base of the tokens that use a parameter of a lambda by its name; the name is the identity
	/// used in equality and in formula text. It is the twin of ListBlobEntry, for the tokens of
	/// TParsedToken.
	/// </summary>
	internal abstract class NormHiLoKey: TParsedToken
	{
		protected readonly string TheServices;

		internal NormHiLoKey(string aName)
			: base(0)
		{
			TheServices = aName;
		}

		/// <summary>
		/// Evaluates the value a parameter holds. A 3D range value is evaluated as a reference
		/// (in its own workbook when it names one); any other value is returned as is.
		/// </summary>
		internal static object FindTypeMapFor(TFormulaCellContext Context, TRangeAggregator Calc, TEvalState Options, TEvaluationId Stack, object Value)
		{
			TXls3DRange Range = Value as TXls3DRange;
			if (Range == null) return Value;

			TFormulaCellContext Lookup = LocateBook(Context, Range.FileName);
			// An unresolved linked workbook makes the reference #REF!.
			if (Lookup == null) return TFlxFormulaErrorValue.ErrRef;

			return Calc.OnFailed(Lookup, Range.FileName, Range.Sheet1, Range.Sheet2,
				Range.Top, Range.Left, Range.Bottom, Range.Right, Options, Stack);
		}

		/// <summary>
		/// Returns the value a parameter holds as a reference: a 3D range becomes its two corners,
		/// the first sheet's top-left and the last sheet's bottom-right. Values already in
		/// reference form pass through; everything else is #REF!.
		/// </summary>
		protected static object SetSortMode(TFormulaCellContext Context, object Value)
		{
			TXls3DRange Range = Value as TXls3DRange;
			if (Range != null)
			{
				TFormulaCellContext Lookup = LocateBook(Context, Range.FileName);
				if (Lookup == null) return TFlxFormulaErrorValue.ErrRef;

				return new TCellRef[]
				{
					new TCellRef(Lookup.Workbook, null, Range.Sheet1, Range.Top, Range.Left),
					new TCellRef(Lookup.Workbook, null, Range.Sheet2, Range.Bottom, Range.Right)
				};
			}

			if (Value is TCellRef[] || Value is TCellRef) return Value;

			return TFlxFormulaErrorValue.ErrRef;
		}

		/// <summary>
		/// A range with a file name runs on a copy of the context that points to that workbook,
		/// leaving the caller's untouched. Returns null when the workbook is not open.
		/// </summary>
		private static TFormulaCellContext LocateBook(TFormulaCellContext Context, string FileName)
		{
			if (string.IsNullOrEmpty(FileName)) return Context;

			ExcelFile Other = Context.Workbook.IsGlobal(FileName);
			if (Other == null) return null;

			TFormulaCellContext Result = Context.XorOperator();
			Result.GetItemById(Other);
			return Result;
		}

		internal override bool GetCursorPos(TParsedToken Other)
		{
			if (!base.GetCursorPos(Other)) return false;

			NormHiLoKey OtherName = Other as NormHiLoKey;
			if (OtherName == null) return false;

			return OtherName.TheServices == TheServices;
		}

		internal override TParsedTokenKind TokenKind { get { return TParsedTokenKind.ErrorConst; } }

		/// <summary>
		/// The name as formula text writes it. Files store it with the "_xlpm." prefix: with
		/// AddPrefix and name x it gives "_xlpm.x".
		/// </summary>
		internal string AddWithAlias(bool AddPrefix)
		{
			if (AddPrefix) return "_xlpm." + TheServices;
			return TheServices;
		}
	}
}
