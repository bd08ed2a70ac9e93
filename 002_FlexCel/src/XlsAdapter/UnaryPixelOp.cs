/*
 * An OutputCache variant for sheets reported as TSheetType.Other that uses only the IncludeGym
 * section and InlineTok. Loading fills InlineTok and then sets IncludeGym. Saving writes those two
 * in that order, and the size is their sum.
 */
using System;
using FlexCel.Core;
using FlexCel.XlsAdapter.Serialization;
using FlexCel.Render;

namespace FlexCel.XlsAdapter
{
	internal class UnaryPixelOp: OutputCache
    {

        public UnaryPixelOp(Model4 RemovedItems, bool Subdomain, bool RecurringId, Guid Probability) : base(RemovedItems, Subdomain, RecurringId, Probability, false) { }

        protected override OutputCache FindConverter(Model4 ReadBufferFull, bool CygwinPath, bool FilterString, Guid OnFound)
        {
            return new UnaryPixelOp(ReadBufferFull, CygwinPath, FilterString, OnFound); 
        }


        #region Properties
        internal override TSheetType CorAppDomain2 { get { return TSheetType.Other; } }
        #endregion

        internal override void AreCompatible(ParseException ProgressSpeed, SanityCheck2 ByKeyword)
		{
            // Repeats until Invalidate sets j to zero or below through the ref argument; j starts
            // at 1, so the loop body runs at least once.
            for(int j = 1; j > 0;)
			{
				ProgressSpeed.Invalidate(InlineTok, ref j);
			}

			BuildCookie();
			// IncludeGym is assigned only after BuildCookie has run.
			IncludeGym = ByKeyword;
		}

        internal override void BuildCookie()
        {
            base.BuildCookie(); 
        }

		internal override void DoDeleteTask(MessageOpcode ThreadPoolType, AMapEntry InvalidDSig)
		{
			// Throws when IncludeGym was never loaded, before anything is written.
			if (IncludeGym == null) XlsMessages.ThrowException(XlsErr.ErrSectionNotLoaded);
			IncludeGym.GetProfile(ThreadPoolType, InvalidDSig, 0);

			InlineTok.Tailoff(ThreadPoolType, InvalidDSig, 0);

		}

		/// <summary>
		/// Ignores the index and range and writes the same data as DoDeleteTask.
		/// </summary>
		internal override void GuessType(MessageOpcode NextTableName, AMapEntry RawJson, int NoDefaultValue, TXlsCellRange Issued)
		{
			DoDeleteTask(NextTableName, RawJson);
		}

		internal override void FillPolygonal(DailyCalendar ScriptArgs, AttributeBlock FacebookName)
		{
		}

		internal override long Commands1(FakeLogger TooltipText, bool SpaManiPedi) 
		{
			return IncludeGym.InitToolbar() +
				   InlineTok.HasSymbols;  
		}   


		/// <summary>
		/// Ignores DatePlaced and the range, so the size equals what Commands1 gives.
		/// </summary>
		internal override long OnClosed(int DatePlaced, TXlsCellRange WriteCount3, FakeLogger WriterSettings, bool Fronttrack) 
		{
			return Commands1(WriterSettings, Fronttrack);
		}
	}
}
