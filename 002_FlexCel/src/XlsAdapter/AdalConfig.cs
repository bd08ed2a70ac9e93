/*
 * Holds a sheet's split and freeze-pane settings as five 16-bit values: a column split, a row
 * split, two values tied to them and an active-pane code. The values are read from a ten-byte body
 * and written back in the same order by both save paths. TestBsonString, ReadCustomMods and
 * MakeRegion each derive pane facts from which splits are above zero. ConvertCharset moves the
 * splits when whole rows or columns are inserted or deleted before them.
 */
using System;

using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class AdalConfig: TBaseRecord
	{
        #region Variables
        internal int Todoist;
        internal int FlushLocker;
        internal int DisplayOrder;
        internal int DeleteToDo;
        internal int MongoDefault;
        internal int ContentBox;

        private const int PaneLowerRight = 0;
        private const int PaneUpperRight = 1;
        private const int PaneLowerLeft = 2;
        private const int PaneUpperLeft = 3;
        #endregion

        #region Public
        #region Constructors

        internal AdalConfig()
		{
			// A new empty record gets id 65, the same tag byte SaveToPxl writes.
			Todoist = 65;
		}

		internal AdalConfig(int id, byte[] data) 
		{
			Todoist = id;
			// Byte layout: offset 0 column split, 2 row split, 4 and 6 the values ConvertCharset
			// keeps equal to the splits, 8 the active pane, so data needs at least ten bytes.
			DisplayOrder = data.GetUInt16(0);
			FlushLocker = data.GetUInt16(2);
			DeleteToDo = data.GetUInt16(4);
			MongoDefault = data.GetUInt16(6);
			ContentBox = data.GetUInt16(8);
		}
        #endregion

        #region Properties
        #endregion

        #region Methods

        /// <summary>
        /// Moves the active pane to one that exists; e.g. pane 0 with DisplayOrder 3 and
        /// FlushLocker 0 has no lower half, so it becomes 1. Pane 3, or any other code, is left as
        /// it is.
        /// </summary>
        internal void TestBsonString()
		{
			switch (ContentBox)
			{
				case PaneLowerRight:
					if (DisplayOrder > 0)
					{
						if (FlushLocker <= 0)
						{
							ContentBox = PaneUpperRight;
						}
					}
					else
					{
						if (FlushLocker > 0)
						{
							ContentBox = PaneLowerLeft;
						}
						else
						{
							ContentBox = PaneUpperLeft;
						}
					}
					break;

				case PaneLowerLeft:
					if (FlushLocker <= 0)
					{
						ContentBox = PaneUpperLeft;
					}
					break;

				case PaneUpperRight:
					if (DisplayOrder <= 0)
					{
						ContentBox = PaneUpperLeft;
					}
					break;
			}
		}

		/// <summary>
		/// Picks the lowest and rightmost pane the splits allow: a row split gives a lower pane, a
		/// column split a right one.
		/// </summary>
		internal TPanePosition ReadCustomMods()
		{
			if (FlushLocker > 0)
			{
				if (DisplayOrder > 0)
				{
					return TPanePosition.LowerRight;
				}
				else
				{
					return TPanePosition.LowerLeft;
				}
			}
			else
			{
				if (DisplayOrder > 0)
				{
					return TPanePosition.UpperRight;
				}
				else
				{
					return TPanePosition.UpperLeft;
				}
			}
		}

        /// <summary>
        /// E.g. FlushLocker 5 and DisplayOrder 0 give only UpperLeft and LowerLeft.
        /// </summary>
        internal bool MakeRegion(TPanePosition position)
		{
			if (FlushLocker > 0)
			{
				if (DisplayOrder > 0)
					return true;
				else
					return position == TPanePosition.UpperLeft || position == TPanePosition.LowerLeft;
			}
			else
			{
				if (DisplayOrder > 0)
					return position == TPanePosition.UpperLeft || position == TPanePosition.UpperRight;
				else
					return position == TPanePosition.UpperLeft;
			}
		}

        #endregion
        #endregion

        #region Internal
        internal override int RecordId
		{
			get
			{
				return Todoist;
			}

		}
		/// <summary>
		/// Rows count only when the shifted range spans every column and starts above the row
		/// split; e.g. split 10, rows 3-4 shifted once gives 12, and Math.Max stops deletes moving
		/// it above the range top.
		/// </summary>
		internal void ConvertCharset(TXlsCellRange shiftRange, int numRows, int numCols, bool updateFreeze)
		{
			if (!updateFreeze) return;

            int numRows2 = this.FlushLocker;
			if (numRows != 0 && shiftRange.Left <= 0 && shiftRange.Right >= FlxConsts.Max_Columns && shiftRange.Top < numRows2)
			{
				this.FlushLocker = Math.Max(checked(numRows2 + shiftRange.RowCount * numRows), shiftRange.Top);
				DeleteToDo = FlushLocker;
			}
			int numCols2 = this.DisplayOrder;
			if (numCols != 0 && shiftRange.Top <= 0 && shiftRange.Bottom >= FlxConsts.Max_Rows && shiftRange.Left < numCols2)
			{
				this.DisplayOrder = Math.Max(checked(numCols2 + shiftRange.ColCount * numCols), shiftRange.Left);
				MongoDefault = DisplayOrder;
			}
		}

		internal override void SaveToPxl(TPxlStream output, int version, TPxlSaveData encoding)
		{
			base.SaveToPxl(output, version, encoding);

			// The PXL body stores the active pane as one byte, not two.
			output.WriteByte(65);

			output.WriteUInt16((ushort)DisplayOrder);
			output.WriteUInt16((ushort)FlushLocker);
			output.WriteUInt16((ushort)DeleteToDo);
			output.WriteUInt16((ushort)MongoDefault);
			output.WriteByte((byte)ContentBox);
		}
		
		internal override void SaveToStream(IXlsStreamWriter wb, TSaveData funcs, int dxfsIndex)
		{
			TIndexChecks.ToLinkedList(DeleteToDo);
			TIndexChecks.BuildPartial(MongoDefault);

			 // Body is five 16-bit values, ten bytes, matching TotalDataSize.
			 wb.MakeVariable((ushort)Todoist, (ushort)TotalDataSize());
			wb.ExpandNodes((ushort)DisplayOrder);
			wb.ExpandNodes((ushort)FlushLocker);
			wb.ExpandNodes((ushort)DeleteToDo);
			wb.ExpandNodes((ushort)MongoDefault);
			wb.ExpandNodes((ushort)ContentBox);
		}
		
		internal override int TotalStreamSize()
		{
			// The extra 4 bytes are the id and length MakeVariable writes before the body.
			return TotalDataSize() + 4;
		}

		internal override int TotalDataSize()
		{
			return 10;
		}

        #region ICloneable Members
        protected override TBaseRecord DoCopy(TCopyContext evaluator)
        {
            // A member-wise copy is enough because every field is an int.
            return (TBaseRecord)this.MemberwiseClone();
        }
        #endregion

        #endregion

    }
}
