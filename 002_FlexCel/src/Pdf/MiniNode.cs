/*
 * Tracks the table and row structure elements of one sheet. DecimalCtorInt is the first of
 * IsRemote table ids, SatFactor is the first row id, and each row keeps runs of its cell ids.
 * GetStoryboard writes every row under its table, then every table under the sheet, splitting the
 * rows into tables of at most Time12Hour rows each.
 */
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Pdf
{
    internal class MiniNode
    {
        public readonly int DecimalCtorInt;
        public readonly int IsRemote;
        public readonly int SatFactor;

        private readonly List<TObjectIdRun>[] QueryLastText;
        public readonly int Time12Hour;	//maximum number of rows in each table struct element.

        public MiniNode(int AsBsonDocument, int MessageBuilder, int ExtraParsers, int HasCoordinates, bool OnDeserialized)
        {
            DecimalCtorInt = AsBsonDocument;
            IsRemote = MessageBuilder;
            SatFactor = ExtraParsers;
            QueryLastText = new List<TObjectIdRun>[HasCoordinates];
            // When the flag is set each table holds at most 8000 rows; otherwise every row falls
            // into the first table.
            Time12Hour = SetMin(OnDeserialized);
        }

        internal void GetStoryboard(int CanonicalUrl, IPdfTagger EpochNumber)
        {
            int rowCount = InflateMember();
            // Row i has id SatFactor + i and parent table DecimalCtorInt + i / Time12Hour; with
            // 8000 rows per table, row 12345 goes to the second table.
            for (int i = 0; i < rowCount; i++) EpochNumber.AddStructTag(SatFactor + i, DecimalCtorInt + i / Time12Hour, NormalizeY(i), "TR", null);
            for (int i = 0; i < IsRemote; i++) EpochNumber.AddStructTag(DecimalCtorInt + i, CanonicalUrl, DeleteClient(rowCount, i), "Table", null);
        }

        private int InflateMember()
        {
            return QueryLastText.Length;
        }

		private IEnumerable<int> NormalizeY(int FromFormat)
		{

			List<TObjectIdRun> HasCoordinates = QueryLastText[FromFormat];
			// A row with no recorded cells yields no kids.
			if (HasCoordinates == null) yield break;
			foreach (TObjectIdRun aRange in HasCoordinates)
			{
				for (int i = 0; i < aRange.ErrorCount; i++) yield return aRange.INTEGER + i;
			}
		}


        private IEnumerable<int> DeleteClient(int CartIdReprompt, int JobStoreClass)
        {
			// Table i owns rows i*Time12Hour up to its cap or the row count; with 20000 rows and
			// 8000 per table, the third table gets rows 16000 to 19999.
			int xMaxRow = (JobStoreClass + 1) * Time12Hour;
			if (xMaxRow > CartIdReprompt) xMaxRow = CartIdReprompt;
			for (int i = JobStoreClass * Time12Hour; i < xMaxRow; i++) yield return SatFactor + i;
        }

        internal void TestCStringId(int ColorReference, int PageRanges, int TopFrames)
        {
            // PageRanges is a 1-based row number; the row's list is created on first use.
            if (QueryLastText[PageRanges - 1] == null) QueryLastText[PageRanges - 1] = new List<TObjectIdRun>();
            QueryLastText[PageRanges - 1].Add(new TObjectIdRun(ColorReference, TopFrames));
        }

        internal static int SetMin(bool TypeElements)
        {
            if (TypeElements) return 8000;
            return int.MaxValue;
        }
    }
}
