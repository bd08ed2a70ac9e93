/*
 * Extends MethodSymbols, which this class indexes as Immortal items. When CheckNext or
 * PrepareRequest runs, it passes each item's IsProcessed member to a borrowed IconBarMargin.
 * CreateMetaData walks one row of items within a cell range. With a null RenderStatus it only
 * counts, which is how BasicAuth and NeedDuration get sizes; PrintFloat and ReducedFrom also
 * write. ReducedFrom and NeedDuration use the full sheet range.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class RoundFixture: MethodSymbols
	{
		[FlexCel.Core.Borrower]
		private readonly IconBarMargin RequestBodyKey;

		internal RoundFixture(IconBarMargin FontColor, int RequiredInput)
			: base(RequiredInput)
		{
			RequestBodyKey = FontColor;
		}

		public override void CheckNext(Immortal SubProperty1, int OptionKeyword)
		{
			base.CheckNext(SubProperty1, OptionKeyword);
			StatusForDto Member = SubProperty1.IsProcessed;
			if (Member != null)
			{
				RequestBodyKey.AddImport(Member);
			}
		}

		public override void PrepareRequest(Immortal XriResolver, int IsStarted)
		{
			base.PrepareRequest(XriResolver, IsStarted);
			StatusForDto Member = XriResolver.IsProcessed;
            if (Member != null)
            {
                RequestBodyKey.NestedLambda2(Member);
            }
		}

		public void ParseArgs()
		{
			TrimExcess();
		}

		internal virtual bool UpdateMillis { get { return false; } }

		private bool ParseGateCall(ref int IndentLevel, int ActiveText, out Immortal IsDeferred, ref Immortal Abstract)
		{
			// Advances a one-item lookahead. Afterwards IsDeferred is the item at IndentLevel - 1
			// and Abstract is the item after it; at the last item Abstract is left unchanged and
			// so equals IsDeferred.
			IsDeferred = Abstract;
			IndentLevel++;
			if (IndentLevel < ActiveText) Abstract = this[IndentLevel];
			return IndentLevel <= ActiveText;
		}

		private int CreateMetaData(RenderStatus ModelValidator, BsonInfo ExecuteId, int Hierarchical, FlexCel.Core.TXlsCellRange GrantType)
		{
			int NCells = 0;

			// A row outside Top..Bottom contributes no cells.
			if (Hierarchical < GrantType.Top || Hierarchical > GrantType.Bottom) return NCells;

			int Cnt = Count;
			if (Cnt <= 0) return NCells;

			Immortal PrevItem = this[0];
			Immortal Item = PrevItem;

			int b = 0;
			while (b < Cnt)
			{
				if (!ParseGateCall(ref b, Cnt, out Item, ref PrevItem)) break;

				// Items whose FirstItem lies outside Left..Right are skipped.
				if (Item.FirstItem < GrantType.Left || Item.FirstItem > GrantType.Right) continue;

				// When an item joins the one after it and UpdateMillis allows grouping, the run is
				// measured with copied cursors. ClearContent sizes the first item, UpdateMessage
				// each middle one and RunTask the last.
				if (Item.InvokeDispose(PrevItem, GrantType.Right) && UpdateMillis)
				{
					int t = b;
					Immortal it = Item;
					Immortal pit = PrevItem;

					int r = it.ClearContent();

					ParseGateCall(ref t, Cnt, out it, ref pit);
					while (it.InvokeDispose(pit, GrantType.Right))
					{
						r += it.UpdateMessage();
						ParseGateCall(ref t, Cnt, out it, ref pit);
					}
					r += it.RunTask();
					NCells += r;

					if (ModelValidator != null)
					{
						// IsPluginLoaded receives the run total r. The real cursors then re-walk
						// the same items, writing each middle one with AsClose and the last with
						// AddTest.
						Item.IsPluginLoaded(ModelValidator, ExecuteId, Hierarchical, r);

						ParseGateCall(ref b, Cnt, out Item, ref PrevItem);
						while (Item.InvokeDispose(PrevItem, GrantType.Right))
						{
							Item.AsClose(ModelValidator, ExecuteId);
							ParseGateCall(ref b, Cnt, out Item, ref PrevItem);
						}
						Item.AddTest(ModelValidator, ExecuteId);
					}
					else
					{
						// When only counting, the real cursors jump to where the measuring walk
						// stopped, so the run is not visited again.
						Item = it;
						b = t;
						PrevItem = pit;
					}
				}
				else
				{
					if (ModelValidator != null)
					{
						Item.StaticMembers(ModelValidator, ExecuteId, Hierarchical, StartColor);
					}
					// An item outside a run is written on its own and counted with ShowNodes.
					NCells += Item.ShowNodes();
				}
			}
			return NCells;
		}

		internal override void PrintFloat(RenderStatus ControllerName, BsonInfo Information, int BTreeMatches, FlexCel.Core.TXlsCellRange RatingSignals)
		{
			CreateMetaData(ControllerName, Information, BTreeMatches, RatingSignals);
		}


		internal override long BasicAuth(FlexCel.Core.TXlsCellRange Sharing)
		{
			return CreateMetaData(null, default(BsonInfo), Sharing.Top, Sharing);
		}	

		public override void ReducedFrom(RenderStatus Assistant, BsonInfo CallCount, int VolumeInfo)
		{
			PrintFloat(Assistant, CallCount, VolumeInfo, new TXlsCellRange(0, 0, FlxConsts.Max_Rows, FlxConsts.Max_Columns));
		}

		internal override long NeedDuration
		{
			get
			{
				return BasicAuth(new TXlsCellRange(0, 0, FlxConsts.Max_Rows, FlxConsts.Max_Columns));
			}
		}

	}


}
