/*
 * Applies a two-key table of ColorsFixture rules. TestInitialize uses VisitAggregate to find a
 * second position, then looks up the item there and the item at position 0. Each lookup goes
 * through its own FadeInFunction, and the two results select a cell whose rule then runs. FindAs,
 * SetCurrentTool, RunCommand and Detect must fill the tables before any lookup.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Pdf
{
	internal class DynamicTable : MvxWpfSetup
	{
		#region Static Members
		#endregion

		#region Variables
		public bool IsInitialized;
		public FadeInFunction MethodDefSig;
		public FadeInFunction ImageType;

		private SentinelType[] AfterStop;

		private ColorsFixture[][] LoggedInPanel;
		#endregion

		#region Constructors
		internal DynamicTable(bool CacheFilename)
		{
			IsInitialized = CacheFilename;
		}
		#endregion

		#region Properties
		#endregion

		#region Methods
		internal void FindAs(int BodyEnd)
		{
			LoggedInPanel = new ColorsFixture[BodyEnd][];
		}

		internal void SetCurrentTool(int Sharded, int ExecutablePath)
		{
			LoggedInPanel[Sharded] = new ColorsFixture[ExecutablePath];
		}

		internal void RunCommand(int CancelAdjust, int NavigateBack, ColorsFixture YieldToken)
		{
			LoggedInPanel[CancelAdjust][NavigateBack] = YieldToken;
		}

		internal void Detect(SentinelType[] BaseIdentifier)
		{
			AfterStop = BaseIdentifier;
		}
		#endregion

		#region Object Methods
		public override bool TestInitialize(ZoomTool NavPage2, PartialFilter CompleteCalled, int SymbolStream, int[] NeedDuration, int AnotherThing, NewLineFinder TileHeight, ushort ListType)
		{
			// When VisitAggregate fails there is no second item to pair with, so the rule cannot
			// apply.
			if (!NavPage2.VisitAggregate(TileHeight, ListType, out int OptionsHash))
			{
				return false;
			}

			// The lookup of the item at OptionsHash picks the row of LoggedInPanel.
			int BalloonName = ImageType.EvenPow(NavPage2.WriteDateTime(OptionsHash));
			if (BalloonName < 0 || BalloonName >= LoggedInPanel.Length) return false;

			// The lookup of the item at position 0 picks an AfterStop entry. That entry's
			// Deserialized value is the column, and its GmailEventData is the second rule passed
			// to DateOf.
			int QueueName = MethodDefSig.EvenPow(NavPage2.WriteDateTime(0));
			if (QueueName < 0 || QueueName >= AfterStop.Length) return false;

			ushort mtch = AfterStop[QueueName].Deserialized;
			if (mtch >= LoggedInPanel[BalloonName].Length) return false;

			ColorsFixture _capRules = LoggedInPanel[BalloonName][mtch];
			ColorsFixture _capRulesNot = AfterStop[QueueName].GmailEventData;

			// DateOf gets the value that AttributesBag.DispatchAction derives from the item at
			// OptionsHash and NeedDuration, together with AnotherThing and the second position.
			_capRules.DateOf(_capRulesNot, NavPage2, AttributesBag.DispatchAction(NavPage2.WriteDateTime(OptionsHash), NeedDuration), AnotherThing, OptionsHash);
			return true;
		}

		#endregion
	}
}
