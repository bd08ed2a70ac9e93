/*
 * Holds a bundle of values passed by value to the write calls: a palette, an accessor, table style
 * data, a BIFF version, error-action flags, excluded records and some counters. The opcode
 * classes' FindTool overrides receive it this way. The seven-argument constructor chains to the
 * five-argument one, then replaces the excluded-record set and the boolean flag that the shorter
 * constructor leaves at None and false.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal struct CompletionData
	{
		internal IFlexCelPalette FirstToSecond;
		internal KeyUtil ShopVerb;
		internal AccessorFn Fsync;
		internal TCustomTableStyleData ElementNames;
		internal bool CacheResolver;
		internal TExcludedRecords IdParent;
		internal TXlsBiffVersion MethodDecl;
		private readonly TExcelFileErrorActions Patterns;
		internal double OriginalStart;
		internal bool WhereKeyword;
		internal int[] Macro;
		internal int[] BuiltInNumber;

		internal CompletionData(IFlexCelPalette AssemblyId, AccessorFn LastCallToGo, TCustomTableStyleData Inventory, TXlsBiffVersion VaryByType, TExcelFileErrorActions IsAtSafePoint)
		{
			FirstToSecond = AssemblyId;
			Fsync = LastCallToGo;
			ElementNames = Inventory;
			IdParent = TExcludedRecords.None;
			CacheResolver = false;
			MethodDecl = VaryByType;
			Patterns = IsAtSafePoint;
			Macro = null;
			// A one-element array starting at 0, so FixedStatement can always read index 0.
			BuiltInNumber = new int[1];
			OriginalStart = 0;
			WhereKeyword = false;
			ShopVerb = null;
		}

		internal CompletionData(IFlexCelPalette PreviousUrl, AccessorFn DequeueCount, TCustomTableStyleData IsMandatory, TXlsBiffVersion HasPInvokeInfo, TExcelFileErrorActions InternalTcpIp, TExcludedRecords CharacterClass, bool DoIndent)
			: this (PreviousUrl,DequeueCount, IsMandatory, HasPInvokeInfo, InternalTcpIp)
		{
			IdParent = CharacterClass;
			CacheResolver = DoIndent;
		}

		internal bool IsGenericType
		{
			get
			{
				// True only when the ErrorOnTooManyPageBreaks bit is set in the error-action flags
				// given to the constructor.
				return ((Patterns & TExcelFileErrorActions.ErrorOnTooManyPageBreaks) &  TExcelFileErrorActions.ErrorOnTooManyPageBreaks) == TExcelFileErrorActions.ErrorOnTooManyPageBreaks;
			}
		}


		/// <summary>
		/// Negative input gives 0 and zero gives 15. Otherwise it sums the input, the entry count
		/// of ElementNames.InstanceType and BuiltInNumber[0]. For example, 3 + 10 + 0 gives 13. The
		/// checked cast throws OverflowException if the sum exceeds 65535.
		/// </summary>
		internal ushort FixedStatement(int Bodies)
		{
			if (Bodies < 0) return 0;
			if (Bodies == 0) return 15;

			return checked((ushort)(Bodies + ElementNames.InstanceType.LoadedSchemas + BuiltInNumber[0]));
		}
	}
}
