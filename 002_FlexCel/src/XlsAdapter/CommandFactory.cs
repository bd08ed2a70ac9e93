/*
 * Holds the parts of one formula's records and writes, counts and copies them together.
 * RangeHeader is called without a null check, so ListAllGitAcls or GenLocal must set it before
 * GenerateName, HandleSubCount or GetDimensions run. VOLATILE, HttpForwarder and DumpRequest are
 * checked for null each time. GenerateName and HandleSubCount cover the same parts under matching
 * flags, so a change to one needs the same change in the other.
 */
using System.IO;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	//Inside File, the extra information about the records that make a formula is kept in Commands structures, so we can decide how each type of record should be generated and so minimize work when copying formulas.
	#region CommandFactory

	using aTT=CV_PMFR32_NVMA;

	internal class CommandFactory
	{
		internal BranchesSample RangeHeader;
		internal CodeBlockEntry VOLATILE;
		internal FirstEnum HttpForwarder;
		internal MvxTypeCache DumpRequest;

		internal WeirdType Direction;

		internal bool AzureDirectory;

		internal InputMessage StepRanges;

		/// <summary>
		/// Direction is the only member set here, which is why it is later used without a null
		/// check.
		/// </summary>
		public CommandFactory()
		{
			Direction = new WeirdType();
		}

		/// <summary>
		/// Each part is passed through LogOnModel.TestReplace with the same UseCheckpoints.
		/// Direction and StepRanges go through their own helpers instead.
		/// </summary>
		public CommandFactory WrapNotHandled(CoreTick UseCheckpoints)
		{
			CommandFactory result = new CommandFactory();

			result.RangeHeader = (BranchesSample) LogOnModel.TestReplace(RangeHeader, UseCheckpoints);
			result.VOLATILE = (CodeBlockEntry) LogOnModel.TestReplace(VOLATILE, UseCheckpoints);
			result.HttpForwarder = (FirstEnum) LogOnModel.TestReplace(HttpForwarder, UseCheckpoints);
			result.DumpRequest = (MvxTypeCache) LogOnModel.TestReplace(DumpRequest, UseCheckpoints);
			result.Direction = WeirdType.GetLastEpoch(Direction);
			result.AzureDirectory = AzureDirectory;
			result.StepRanges = InputMessage.TestDecimal(StepRanges);
		
			return result;
		}

		internal void GenerateName(MongoUtils ImplicitAuth, aTT FindNextText, bool TabStrip)
		{
			RangeHeader.ScrollDown(ImplicitAuth, FindNextText, 0);
			// When TabStrip is true, VOLATILE and HttpForwarder are not written.
			if (!TabStrip)
			{
				if (VOLATILE != null) VOLATILE.ScrollDown(ImplicitAuth, FindNextText, 0);
				if (HttpForwarder != null) HttpForwarder.ScrollDown(ImplicitAuth, FindNextText, 0);
			}
			if (DumpRequest != null) DumpRequest.ScrollDown(ImplicitAuth, FindNextText, 0);

			Direction.ReadConstant(ImplicitAuth, FindNextText, this);
		}

		internal int HandleSubCount(bool IsEventBus)
		{
			int Count = (VOLATILE != null? VOLATILE.ChannelGetter(): 0) + (HttpForwarder != null? HttpForwarder.ChannelGetter() : 0);
			// For example, if VOLATILE counts 3 and HttpForwarder counts 5, Count is 8, or 0 when
			// IsEventBus is true.
			if (IsEventBus) Count = 0;
			return RangeHeader.ChannelGetter() + Count + (DumpRequest != null? DumpRequest.ChannelGetter(): 0) + (int) Direction.Dereference(this);
		}
	
		internal void ListAllGitAcls(TSheetType FriendId)
		{
			// A later call does nothing if RangeHeader exists, even for another sheet type.
			if (RangeHeader == null) RangeHeader = new BranchesSample(FriendId == TSheetType.Chart);
		}

		internal void GetDimensions(MedianData IncludeLength, Router1 ConditionType)
		{
			RangeHeader.ParseDecimal(IncludeLength, 0, ConditionType);
			if (DumpRequest != null) DumpRequest.ParseDecimal(IncludeLength, 0, ConditionType);
		}

		internal void GenLocal(CommandFactory CompileUnits)
		{
			// Only these two members are taken from the other factory.
			RangeHeader = CompileUnits.RangeHeader;
			DumpRequest = CompileUnits.DumpRequest;
		}

		internal void TestOneMinKey(WhereChildA ExpiresColumn)
		{
			// StepRanges is passed by ref, so AddStatement can replace it.
			InputMessage.AddStatement(ref StepRanges, ExpiresColumn);
		}
	}

	#endregion

//End of file
}
