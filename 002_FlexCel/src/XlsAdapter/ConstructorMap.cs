/*
 * Makes one instance at a time the registered EventXml.Counters, both on construction and on
 * clone, and throws ErrSolverDuplicated if another is already registered; TestApply clears that
 * registration before the base call. It keeps a running CbParams counter and forwards batch
 * operations to every Instruction entry. It also drops matching entries and finds a LeafCobol1 by
 * its Jobname.ContinueToken.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class ConstructorMap : HeapBuffer
	{
		#region Properties

		/// <summary>
		/// Only grows here: TryFocusImpl adds 2 and PushAll raises it to a larger value.
		/// </summary>
		internal long CbParams;

		#endregion

		#region Constructors

		internal ConstructorMap(BundleObject AssyPath, SanityCheck2 XlsFile, WindowsNewLine col, HeapBuffer HalBaseAddress)
			: base(AssyPath, XlsFile, col, HalBaseAddress)
		{
			LowestSetBit();
		}

		private void LowestSetBit()
		{
			if (EventXml.Counters == null) EventXml.Counters = this;
			else XlsMessages.ThrowException(XlsErr.ErrSolverDuplicated);
		}
		#endregion

		internal override void TestApply()
		{
			EventXml.Counters = null;
			base.TestApply();
		}

		protected override Scanline FillPolygonal(int RemoteName, int Plus, WindowsNewLine ParmOffsets, SanityCheck2 Doc, TConditionalFormatList SessionObjectsConfigurationName)
		{
			ConstructorMap Result = (ConstructorMap)base.FillPolygonal(RemoteName, Plus, ParmOffsets, Doc, SessionObjectsConfigurationName);
			// The copy registers itself too, so this throws if EventXml.Counters still holds
			// another instance.
			Result.LowestSetBit();
			return Result;

		}

		internal override void GetJson(OemSymbol CheckDelegates, LogEnabler AssignedKKK, JsonSerializer VerifySignature)
		{
			// Packs 15 into the low 4 bits and the entry count above them, e.g. 3 entries give 15
			// | 48 = 63.
			MemberContext = 15 | Instruction.FloatGlobalId << 4;
			base.GetJson(CheckDelegates, AssignedKKK, VerifySignature);
		}

		internal long TryFocusImpl()
		{
			CbParams +=2;
			return CbParams;
		}

		internal void PushAll(long HasPrereleaseVersion)
		{
			// Keeps the maximum seen, e.g. 10 then 6 leaves 10.
			if (CbParams < HasPrereleaseVersion) CbParams = HasPrereleaseVersion;
		}
		internal void WithUsingScope(Twitter RegimeCode)
		{ 
			// Walks backwards so removing index i doesn't shift entries not yet visited.
			for (int i = Instruction.FloatGlobalId -1; i >= 0; i--)
			{
				if (Instruction[i].AppendVDir(RegimeCode))

				{
					Instruction.RemoveBuffer1(i);
				}
			}
		}

		internal void FillEllipse()
		{
			for (int i = 0; i < Instruction.FloatGlobalId; i++) Instruction[i].BindOrderBy();
		}

		internal void AddChild(MongoCursor ClassSize)
		{
			for (int i = 0; i < Instruction.FloatGlobalId; i++) Instruction[i].Askpass(ClassSize);
		}
		internal void AddAsDetail(int gentypes, int SchemeId, TConditionalFormatList PrintingSettingChanged)
		{
			for (int i = 0; i < Instruction.FloatGlobalId; i++) Instruction[i].OnTimerElapsed(gentypes, SchemeId, PrintingSettingChanged);
		}

		internal LeafCobol1 MsgtryRef(long UserLogUtil)
		{
			// Negative keys return null without scanning.
			if (UserLogUtil < 0) return null;
			for (int i = 0; i < Instruction.FloatGlobalId; i++) 
			{
				LeafCobol1 ChartResult = Instruction[i] as LeafCobol1;
				if (ChartResult != null && ChartResult.Jobname != null && ChartResult.Jobname.ContinueToken == UserLogUtil) return ChartResult;
			}
			return null;
		}
	}
}
