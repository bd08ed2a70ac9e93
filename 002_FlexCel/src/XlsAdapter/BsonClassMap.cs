/*
 * Gives typed views over a record's raw byte buffer. A pane position is stored as a byte at offset
 * 0, and bounded row and column values are read by CreateMatch at offsets 1 and 3. A further value
 * is read at 5, and a list of cell ranges comes from a count at 7 followed by 6-byte entries from
 * offset 9.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class BsonClassMap: HexFixture
	{
        internal BsonClassMap(int Regular, byte[] NewItems, BindingInit ParentId)
         : base(Regular, NewItems, ParentId)
        {
		}

		#region Public Properties
		

		internal TPanePosition HasSet
		{
			get
			{
				return (TPanePosition)GrfStateBits[0];
			}
			set
			{
				// Out-of-range values are stored as 3 instead of being rejected.
				if ((int)value < 0 || (int)value > 3) {GrfStateBits[0] = 3; return;}
				GrfStateBits[0] = (byte)value;
			}
		}

		internal int UnixEpoch 
		{
			get
			{
                return CreateMatch(1);
			}
			set
			{
				// A value outside 0..Max_Rows is ignored and leaves the stored value unchanged;
				// LastExtent does the same with Max_Columns.
				if (value >= 0 && value <= FlxConsts.Max_Rows) TestDistinctId(1, value);
			}
		}

		internal int LastExtent 
		{
			get
			{
				return CreateMatch(3);
			}
			set
			{
				if (value >= 0 && value <= FlxConsts.Max_Columns) TestDistinctId(3, value);
			}
		}

		internal int NumericValue
		{
			get
			{
				return CreateMatch(5);
			}
		}

        internal TXlsCellRange[] IsDefaultPort
		{
			get
			{
				// Entry i starts at 9 + i*6, so entry 1 reads offsets 15 and 17 through
				// CreateMatch and single bytes at 19 and 20.
				TXlsCellRange[] res = new TXlsCellRange[CreateMatch(7)];
				for (int i = 0; i < res.Length; i ++)
				{
					res[i] = new TXlsCellRange(CreateMatch(9 + i*6), GrfStateBits[13 + i*6], 
						CreateMatch(11 + i*6), GrfStateBits[14 + i*6]);
				}

				return res;
			}
		}

		#endregion

	}

}
