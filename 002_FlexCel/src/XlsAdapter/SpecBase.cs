/*
 * Holds one group of records: a required Attempt, optional UselessOption1, Prior and TimeMinutes,
 * a BasisSet, a flag and a FloodTool. DoParse builds a copy, CountChunks writes the group and
 * FromHex sizes it. In both, a true bool argument leaves out UselessOption1 and Prior, so callers
 * must pass the same value to each for the size to match what is written. Attempt is used without
 * a null check in CountChunks, FromHex and ExecuteByWiql, so OnTextEntering must have created it
 * or it must have been assigned first.
 */
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class SpecBase
	{
        internal TBiff2To4NoteRecord Attempt;
        internal InputTarget UselessOption1;
		internal ItemsSample Prior;
        internal CV_int TimeMinutes;
        internal BasisSet WriteRes;
        internal bool Dragging;
		internal FloodTool Attempt2;

        public SpecBase()
        {
            WriteRes = new BasisSet();
        }
		public SpecBase DoParse(TConditionalFormatList CardText)
        {
            return new SpecBase
            {
                Attempt = (TBiff2To4NoteRecord)OrderDtoString.WithDefault(Attempt, CardText),
                UselessOption1 = (InputTarget)OrderDtoString.WithDefault(UselessOption1, CardText),
                Prior = (ItemsSample)OrderDtoString.WithDefault(Prior, CardText),
                TimeMinutes = (CV_int)OrderDtoString.WithDefault(TimeMinutes, CardText),
                WriteRes = BasisSet.HoldItem(WriteRes),
                Dragging = Dragging,
				Attempt2 = FloodTool.GetXmlRoot(Attempt2)
            };
        }

        internal void CountChunks(OemSymbol CreatedOn, LogEnabler Street2, bool PositionTagger)
        { 
            Attempt.AddRange(CreatedOn, Street2, 0);

            if (!PositionTagger)
            {
                if (UselessOption1 != null) UselessOption1.AddRange(CreatedOn, Street2, 0);
                if (Prior != null) Prior.AddRange(CreatedOn, Street2, 0);
            }

            if (TimeMinutes != null) TimeMinutes.AddRange(CreatedOn, Street2, 0);

            WriteRes.VerifyBlobMD5(CreatedOn, Street2, this);
		}

		internal int FromHex(bool LongValue)
        {
            int uiSize = (UselessOption1 != null ? UselessOption1.OnToolAdded(): 0) + (Prior != null ? Prior.OnToolAdded(): 0);
            if (LongValue) uiSize = 0;
			return Attempt.OnToolAdded() + 
				uiSize + 
				(TimeMinutes == null ? 0: TimeMinutes.OnToolAdded()) + 
				(int)WriteRes.PersistNull(this);
        }



        internal void OnTextEntering(TSheetType DialogType)
        {
            if (Attempt == null)
            {
                // The new record's constructor argument is true only for chart sheets.
                Attempt = new TBiff2To4NoteRecord(DialogType == TSheetType.Chart);
            }
        }

        /// <summary>
        /// Only Attempt and TimeMinutes are written here, each at offset 0.
        /// </summary>
        internal void ExecuteByWiql(JsonFormatter TcpPort, LeafFriendFcn RequestOptions)
        {
            Attempt.CreateEdge(TcpPort, 0, RequestOptions);

            if (TimeMinutes != null)
                TimeMinutes.CreateEdge(TcpPort, 0, RequestOptions);
        }


        /// <summary>
        /// Only the Attempt and TimeMinutes references are taken from DayData, so both objects
        /// become shared with it. Every other field keeps its current value.
        /// </summary>
        internal void GetGrantUrl(SpecBase DayData)
        {
            Attempt = DayData.Attempt;
            TimeMinutes = DayData.TimeMinutes;
        }

        internal void CountEnum(ChunkedSeq Frontbrakes)
        {
            FloodTool.SaveStreamHead(ref Attempt2, Frontbrakes);
        }


    }
}
