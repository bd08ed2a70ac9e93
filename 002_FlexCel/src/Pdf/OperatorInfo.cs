using System;
using AdjustParamDataType = System.UInt32;
using Address = System.Int32;


namespace FlexCel.Pdf
{
	/// <summary>
	///  This is a more flexible version of ContextMap3.
	/// </summary>
	internal class OperatorInfo: BlockStatement
	{
		public TypeNameObject TopicClient;
        public TypeNameObject Multiply;

		private RefTypeExpr[] TypeIdentity;
		private JoinClause[][][] StringTable;


		internal void ToTimeSpan(int AnyChar)
		{
			StringTable = new JoinClause[AnyChar][][];
		}

		internal void ThreadCulture(int FirstExtent, int HookFormSubmit)
		{
			StringTable[FirstExtent] = new JoinClause[HookFormSubmit][];
		}

		internal void OverrideMethod(int IsUnicodeClass, int AddressFamily, int IsEditing)
		{
			StringTable[IsUnicodeClass][AddressFamily] = new JoinClause[IsEditing];
		}

		internal void Int128Mul(int Restarted, int ClientMode, int UseCheckpoints, JoinClause StatusLine)
		{
			StringTable[Restarted][ClientMode][UseCheckpoints] = StatusLine;
		}

		internal void SetOptions(RefTypeExpr[] ControlName)
		{
			TypeIdentity = ControlName;
		}


		public override bool SetTimeRange(ModelBind Reporting, PathSegment ILRanges, int BookName, int[] MoveLayerUp, int NotFor, CloudsData IsEndTag, ushort IsSynthetic)
		{
			int RuleGlyphIdx;
			if (!Reporting.ToDouble(IsEndTag, 8, out RuleGlyphIdx)) 
				return false;

			int ClassIdx = Multiply.GetLineSpan(Reporting.GetContexts(RuleGlyphIdx));
			// Every index is bounds-checked first, so a missing class, rule set or length returns
			// false without touching the text.
			if (ClassIdx < 0 || ClassIdx >= StringTable.Length)
				return false;

			int RuleSetIdx = TopicClient.GetLineSpan(Reporting.GetContexts(0));
			if (RuleSetIdx < 0 || RuleSetIdx >= TypeIdentity.Length)
				return false;

			ushort SubstitutionRuleSetIdx = TypeIdentity[RuleSetIdx].StandAloneSig;
			
			PTableHeader Header = Reporting.Test1744(0);
			if (Header.MinLength < 0 || Header.MinLength >= StringTable[ClassIdx].Length)
				return false;

			// StandAloneSig is unsigned, so only its upper bound needs checking.
			if (SubstitutionRuleSetIdx >= StringTable[ClassIdx][Header.MinLength].Length)
				return false;

			JoinClause subtable = StringTable[ClassIdx][Header.MinLength][SubstitutionRuleSetIdx];
			JoinClause rules = TypeIdentity[RuleSetIdx].Dockable;

			// The rules come from the rule set, and the table entry chosen by class receives them
			// along with the ReadCLIHeader result for the glyph at RuleGlyphIdx.
			subtable.MoveToBlob(rules, Reporting, RouteCache.ReadCLIHeader(Reporting.GetContexts(RuleGlyphIdx), MoveLayerUp), NotFor, RuleGlyphIdx);
			return true;
		}
	}
}
