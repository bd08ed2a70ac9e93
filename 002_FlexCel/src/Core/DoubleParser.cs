/*
 * Keeps a running sum and a count in an ArraySeq_ulong and returns their quotient.
 */
using System.Data.SqlTypes;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics.Schema;
using FlexCel.Core;

namespace FlexCel.Core
{
	internal class DoubleParser: FluentAdapter
	{

		internal DoubleParser(int ContentFormat, TParsedTokenKind DivisibleBy, TFunctionAndCache InputFile):base(ContentFormat, DivisibleBy, InputFile, 1)
		{}

		protected override void InitDocument(double ContextFactory, bool IntendedFiles,ref ArraySeq_ulong CopiedFiles)
		{
			// Values are added only when IntendedFiles is true.
			if (IntendedFiles)
			{
				CopiedFiles.Signatures+=ContextFactory;
				ArraySeq_ulong Arr = CopiedFiles;
				Arr.Gen0Size++;
			}
		}

		protected override void GetPrevious(long ProjectItems, long CatchClauses, ref ArraySeq_ulong DefaultMode, int ExitFlag, int Unread, IndexedNode  Indexed)
		{
		}

		protected override object HasSet(ArraySeq_ulong Caption)
		{
			// A count of zero or less gives #DIV/0!; otherwise Signatures 6 and Gen0Size 2 give 3.
			if (Caption.Gen0Size <= 0) return TFlxFormulaErrorValue.ErrDiv0;
			return Caption.Signatures/Caption.Gen0Size;
		}
	}

}
