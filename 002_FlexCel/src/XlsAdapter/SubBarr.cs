/*
 * Stores a cell position (IsProtocol and NewPageBlob, taken from a range's Top and Left), an index
 * in XmlAttribute and a list of ranges, and writes them out as records. GetUserString cuts the
 * range list into chunks of at most 1367 and gives each chunk's record length. RadioToggle writes
 * those chunks and GetFakeContext sums the same lengths, so both walk the list the same way.
 * ForApplication appends ranges, VisitImport replaces them, and EatKeyword makes a copy with each
 * range cloned.
 */
using System;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class SubBarr
	{
		private int IsProtocol; int NewPageBlob;
		private TXlsCellRange[] VisitedFile;
		private int XmlAttribute;

		internal static SubBarr EatKeyword(SubBarr AllTasks)
		{
			if (AllTasks == null) return null;
			SubBarr Result = new SubBarr();

			Result.IsProtocol = AllTasks.IsProtocol;
			Result.NewPageBlob = AllTasks.NewPageBlob;
			if (AllTasks.VisitedFile == null) Result.VisitedFile = null;
			else
			{
				Result.VisitedFile = new TXlsCellRange[AllTasks.VisitedFile.Length];

				for (int i = 0; i < Result.VisitedFile.Length; i++)
				{
					Result.VisitedFile[i] = (TXlsCellRange)AllTasks.VisitedFile[i].Clone();
				}
			}

			return Result;
		}

        /// <summary>
        /// Advances SegmentCount past one chunk and returns 13 plus 6 bytes per range in it.
        /// Example: 3000 ranges split into 1367, 1367 and 266, giving lengths 8215, 8215 and 1609.
        /// SegmentCount must not already exceed the list length.
        /// </summary>
        private ushort GetUserString(ref int SegmentCount)
        {
            if (SegmentCount > VisitedFile.Length) FlxMessages.ThrowException(FlxErr.ErrInternal);
            int maxSegment = 1367;

            SegmentCount += maxSegment;
            int ItemsInRecord = maxSegment;
            if (SegmentCount > VisitedFile.Length)
            {
                ItemsInRecord = VisitedFile.Length - (SegmentCount - maxSegment);
                SegmentCount = VisitedFile.Length;
            }

            return (ushort)(13 + ItemsInRecord * 6);
        }

		internal void RadioToggle(OemSymbol FaqBlank, LogEnabler HasShopVerb, byte RangeStart)
		{
			if (VisitedFile == null || VisitedFile.Length == 0) return;
			// Nothing is written when the list is empty or the CellSelection records are excluded.
			if ((HasShopVerb.CtUnion & TExcludedRecords.CellSelection) != 0) return;

			byte[] Destroyed = new byte[] { RangeStart };

			int i = 0;

			do
			{
				int Last = i;
				ushort RecLen = GetUserString(ref i);

				FaqBlank.IsHostInList(0x1D, (ushort)(RecLen - 4)); //writes a header with len - 4; header is 4.

				FaqBlank.TestSQLite10(Destroyed, Destroyed.Length);
				
				FaqBlank.WriteReadWrite(IsProtocol);
				FaqBlank.TextView1(NewPageBlob);
				FaqBlank.AddRight((ushort)XmlAttribute);

				int Len = i - Last;
				FaqBlank.AddRight((ushort)Len);
				
				// Each range is written as its top and bottom rows, then its left and right
				// columns. Bottom and Right go through helper conversions first.
				for (int j = 0; j < Len; j++)
				{
					FaqBlank.WriteReadWrite(VisitedFile[Last + j].Top);
					FaqBlank.WriteReadWrite(SpecialInput.TestBlue(VisitedFile[Last + j].Bottom));

					FaqBlank.GetConversion(VisitedFile[Last + j].Left);
					FaqBlank.GetConversion(SpecialInput.WithTypeName(VisitedFile[Last + j].Right));
				}
			}
			while (i < VisitedFile.Length);
		}
        
        internal void AsyncStep(JsonFormatter SpriteList, LeafFriendFcn CurrentVal)
		{
			// Nothing is written when the cell lies past row 0x3FFF or column 0xFF. The first
			// range is used only if it fits those limits and is ordered; otherwise a one-cell
			// range at the stored cell is used.
			if (IsProtocol > 0x3FFF) return;
			if (NewPageBlob > 0xFF) return;

			TXlsCellRange CR = new TXlsCellRange(IsProtocol, NewPageBlob, IsProtocol, NewPageBlob);
			if (VisitedFile != null && VisitedFile.Length > 0)
			{
				TXlsCellRange tCR = VisitedFile[0];
				if (tCR.Left >= 0 && tCR.Right <= 255 && tCR.Left <= tCR.Right && tCR.Top >= 0 && tCR.Bottom <= 0x3FFF && tCR.Top <= tCR.Bottom) CR = tCR;
			}

			SpriteList.WriteToElement(0x1D); //selarea

			SpriteList.ParseLineRange((ushort)CR.Top);
			SpriteList.WriteToElement((byte)CR.Left);
			SpriteList.ParseLineRange((ushort)CR.Bottom);
			SpriteList.WriteToElement((byte)CR.Right);
			SpriteList.ParseLineRange((ushort)IsProtocol);
			SpriteList.WriteToElement((byte)NewPageBlob);
		}

		internal long GetFakeContext()
		{
			// An empty list contributes 0 bytes, matching RadioToggle writing nothing.
			if (VisitedFile == null || VisitedFile.Length == 0) return 0;

			long Total = 0;

			int i = 0;
			do
			{
				Total += GetUserString(ref i);
			}
			while (i < VisitedFile.Length);

			return Total;
		}

		internal void ForApplication(NullProxy MetaObject)
		{
			IsProtocol = MetaObject.ControlWorkQ;
			NewPageBlob = MetaObject.IsSslRequired;
			TXlsCellRange[] _VisitedFile = MetaObject.IsOneInteger;

			// The first call keeps the incoming array as it is, and later calls build a new
			// concatenated array. XmlAttribute is overwritten each time.
			if (VisitedFile == null)
				VisitedFile = _VisitedFile;
			else 
			{
				TXlsCellRange[] FileData = new TXlsCellRange[VisitedFile.Length + _VisitedFile.Length];
				Array.Copy(VisitedFile, 0, FileData, 0, VisitedFile.Length);
				Array.Copy(_VisitedFile, 0, FileData, VisitedFile.Length, _VisitedFile.Length);

				VisitedFile = FileData; 
			}

			XmlAttribute = MetaObject.CloseCount;

		}

		internal TXlsCellRange[] FakeContacts()
		{
			return VisitedFile;
		}

		internal TCellAddress BothWays()
		{
			return new TCellAddress(IsProtocol + 1, NewPageBlob + 1);
		}
		internal int MakePinnedType()
		{
			return XmlAttribute;
		}

        internal void VisitImport(TXlsCellRange[] BackContent, int ExtraParsers, int InterestedIn, int MarshalInfo)
        {
			// A null or empty array leaves everything unchanged. A negative row or column argument
			// means the first range's Top or Left is used instead. The array is stored by
			// reference.
			if (BackContent == null || BackContent.Length == 0) return;
			if (ExtraParsers < 0) IsProtocol = BackContent[0].Top; else IsProtocol = ExtraParsers;
			if (InterestedIn < 0) NewPageBlob = BackContent[0].Left; else NewPageBlob = InterestedIn;
			XmlAttribute = MarshalInfo;
			VisitedFile = BackContent;
        }
    }
}
