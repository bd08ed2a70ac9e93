/*
 * Keeps a rectangle as four long coordinates on top of the record behavior inherited from
 * MvxSourceStep. The coordinates come either from a corner point plus width and height offsets
 * given to the constructor, or from a 16-byte block read by GetExtension. GetUnixTime writes them
 * back as four ints clamped to the int range, and Route2 adds the matching 16 bytes to the record
 * size. RemapNormal carries the bounds into the copy the base creates, and LeftBalance orders
 * records by the base comparison and then by the four coordinates.
 */
using System;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal abstract class BsonCreatorMap:MvxSourceStep
	{
		internal long Left;
		internal long Top;
		internal long Right;
		internal long Bottom;

		#region constructors
		internal BsonCreatorMap(ClassWithGuid aId, KayakRegistry aRow, DatabaseSchema aCol, OpenImagesPad contents):
			base(aId, aRow, aCol, contents)
		{
		}
		/// <summary>
		/// Builds the rectangle from a corner and offsets: with X at 100 and h at 50, Left is 100
		/// and Right is 150, and v is added to Y the same way; AccessResult is then synced to
		/// CurPos.
		/// </summary>
		internal BsonCreatorMap(KayakRegistry aRow, DatabaseSchema aCol, OpenImagesPad contents, TDrawingPoint xlsDimension, long v, long h):
			base(new ClassWithGuid(1, 0xF009, 16), aRow, aCol, contents)
		{
			this.Left = xlsDimension.X.Emu;
			this.Top = xlsDimension.Y.Emu;
			this.Right = xlsDimension.X.Emu + h; //h and v already in emu, so no need to convert.
			this.Bottom = xlsDimension.Y.Emu + v; //h and v already in emu, so no need to convert.

			AccessResult = CurPos;
		}
		#endregion

		#region IO
	    /// <summary>
	    /// Clamps a coordinate to the int range so it fits the 4-byte field written by GetUnixTime;
	    /// 3,000,000,000 becomes int.MaxValue instead of wrapping to a negative number as a plain
	    /// cast would.
	    /// </summary>
	    private static int Validate(long aValue)
		{
			if (aValue < int.MinValue) return int.MinValue;
			if (aValue > int.MaxValue) return int.MaxValue;

			return (int)aValue;
		}

		internal long[] Bounds
		{
			get
			{ 
				// A new array is built on each read, so changing its items does not change the
				// fields.
				return new long[] {Left, Top, Right, Bottom};
			}
		}
				
		internal override void GetExtension(byte[] addressBuffer)
		{
			// The four coordinates sit at offsets 0, 4, 8 and 12, the same order GetUnixTime
			// writes them in.
			Left = FlexCel.Core.Preferences.GetMimeType(addressBuffer, 0);
			Top = FlexCel.Core.Preferences.GetMimeType(addressBuffer, 4);
			Right = FlexCel.Core.Preferences.GetMimeType(addressBuffer, 8);
			Bottom = FlexCel.Core.Preferences.GetMimeType(addressBuffer, 12);
		}

		internal override void GetUnixTime(MongoUtils records, CV_PMFR32_NVMA workbookGlobals, UpdateReason localCompression)
		{			
			base.GetUnixTime(records, workbookGlobals, localCompression);
			// Written after the base content; a coordinate outside the int range is saved clamped
			// and will not read back equal.
			records.CreateMe(Validate(Left));
			records.CreateMe(Validate(Top));
			records.CreateMe(Validate(Right));
			records.CreateMe(Validate(Bottom));
		}

		internal override long Route2()
		{
			// Adds 16 bytes for the four 4-byte coordinates written by GetUnixTime, so the two
			// must change together.
			return base.Route2() + 4*4;
		}
		
		protected override MvxSourceStep RemapNormal(int dr, int dc, DatabaseSchema aRColOff, KayakRegistry aRRow, CoreTick timeToSave)
		{
			// The base creates the copy; the bounds are copied across unchanged and are not
			// shifted by dr or dc.
			BsonCreatorMap ret = (BsonCreatorMap)base.RemapNormal(dr, dc, aRColOff, aRRow, timeToSave);
			ret.Left = this.Left;
			ret.Top = this.Top;
			ret.Right = this.Right;
			ret.Bottom = this.Bottom;


   		    return ret;
        }
        #endregion

        internal override int LeftBalance(MvxSourceStep value)
		{
			// Returns -1 when value is not a BsonCreatorMap, including null; otherwise the base
			// comparison decides first, then Left, Top, Right and Bottom in that order.
			BsonCreatorMap p = value as BsonCreatorMap;
			if (p == null) return -1;

			int xResult = base.LeftBalance(value);
			if (xResult != 0) return xResult;

			xResult = this.Left.CompareTo(p.Left); 
			if (xResult != 0) return xResult;

			xResult = this.Top.CompareTo(p.Top);
			if (xResult != 0) return xResult;

			xResult = this.Right.CompareTo(p.Right);
			if (xResult != 0) return xResult;

			xResult = this.Bottom.CompareTo(p.Bottom);
			if (xResult != 0) return xResult;

            return 0;
		}

		internal override void EndRenewLease(ExcelFile xls, ref int colReturnValue, ref int rowReturnValue, ref int sectionOffset, UpdateReason obj, int fieldSize, int currentOffset)
		{
			base.EndRenewLease(xls, ref colReturnValue, ref rowReturnValue, ref sectionOffset, obj, fieldSize, currentOffset);

			MvxSourceStep.ReadContents(ref colReturnValue, CurPos, ref rowReturnValue, obj, fieldSize, currentOffset);
		}

	}
}
