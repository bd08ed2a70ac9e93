/*
 * Abstract base that keeps a mode, a DeviceHelpers value defaulting to BloggerTab, a flag and a
 * ConvCast<NamedSecret> list that exists only after SetLastCommand.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	#region LdTokenPattern

	internal abstract class LdTokenPattern: LiftedOperator
	{
		#region Variables
		internal TStackedMode FormData;
		internal DeviceHelpers Exclamation = DeviceHelpers.BloggerTab;
		internal bool StartWord;

		internal ConvCast<NamedSecret> LoopWhile;

		#endregion

	#region Constructors

        /// <summary>
        /// Creates a new instance of LdTokenPattern.
        /// </summary>
        protected LdTokenPattern():base(TChartType.Bar)
		{
		}
	#endregion
		
	
		#region Private Methods
		public void CollectSubject(LdTokenPattern VersionMajor)
		{
			GetItems(VersionMajor);
			VersionMajor.Exclamation = Exclamation; 
			VersionMajor.FormData = FormData;
			VersionMajor.StartWord = StartWord;
			// When this list is null, the target's existing LoopWhile is left as it was rather
			// than cleared.
			if (LoopWhile != null) VersionMajor.LoopWhile = LoopWhile.SetIsRequired();
		}
		#endregion

		#region Internals

		public override int IocConstruct()
		{
			// A list that was never created counts as zero entries.
			if (LoopWhile == null) return 0;
			return LoopWhile.ADateTime;
		}

		public override void SetLastCommand()
		{
			if (LoopWhile == null) LoopWhile = new ConvCast<NamedSecret>();
			LoopWhile.SelectOverload(new NamedSecret());
		}

		public override void EscapesSpaces(int ToolBar)
		{
			// Acts only when the list is longer than ToolBar: with 5 entries and ToolBar 3 it
			// calls FakeMessages(3), with 2 entries it does nothing.
			if (LoopWhile != null && LoopWhile.ADateTime > ToolBar) LoopWhile.FakeMessages(ToolBar);
		}


		public override FakeActions GetLines1(int PresetValues)
		{
			// Unlike the other members this has no null check, so LoopWhile must already exist,
			// for example through SetLastCommand.
			return LoopWhile[PresetValues];
		}

		#endregion
	}
	#endregion
}
