/*
 * Holds numeric cell values in two stored forms and reads records with repeated entries into one
 * cell entry per entry. MethodExpr keeps a full 8-byte double. MapEnumerator keeps a packed 32-bit
 * form: AddInterface encodes it and GetHypothesis decodes it, so a double can use this form only
 * when AddInterface succeeds. VDirTool and Octicon step through a record's entries with the shared
 * LineUp counter: IsNotEmpty returns the next cell and advances the counter, and WithOverrides
 * reports when the last entry is reached. JsonTextWriter wraps one value record and saves it with
 * its own stream id.
 */
using System;
using System.Globalization;
using System.Text;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	sealed internal class MethodExpr : TCellValueRecord
	{
		#region Variables

		private double ResponseBody;
		#endregion

		#region Constructors

		internal MethodExpr(byte[] data)
		{
			// Reads 8 bytes from offset 6, so data must be at least 14 bytes long.
			ResponseBody = BitConverter.ToDouble(data, 6);
		}

		internal MethodExpr()
		{
			ResponseBody = 0;
		}

		internal MethodExpr(double d)
		{
			ResponseBody = d;
		}
		#endregion

		#region Properties

		internal override int RecordId => 515;

		/// <summary>
		/// True for infinity or NaN, the values that SaveToStream and CreateProvider treat apart.
		/// </summary>
		internal override bool gcccfb11f3c7843ac94b914370cb3bdf9 => double.IsInfinity(ResponseBody) || double.IsNaN(ResponseBody);

		#endregion

		#region Functions

		internal override byte AwaitResult()
		{
			return 3;
		}

		internal override object GetFakePeoples(ISharedFormulaSource rContext, ref FermionTerm pSubTotalData)
		{
			return ResponseBody;
		}

		internal override double StartEditing(out TCellType oSubTotalType, out TFlxFormulaErrorValue oErrorHook)
		{
			oSubTotalType = TCellType.Number;
			oErrorHook = (TFlxFormulaErrorValue)255;
			return ResponseBody;
		}

		protected override TBaseRecord DoCopy(TCopyContext conf)
		{
			MethodExpr n = (MethodExpr)base.DoCopy(conf);
			n.ResponseBody = ResponseBody;
			return n;
		}

		/// <summary>
		/// Infinity and NaN keep their bytes, a subnormal is written as 0.0, and all other values
		/// are written unchanged; every branch writes 8 bytes, matching the +8 in TotalDataSize.
		/// </summary>
		internal override void SaveToStream(IXlsStreamWriter la, TSaveData fs, int minChar)
		{
			if (double.IsInfinity(ResponseBody) || double.IsNaN(ResponseBody))
			{
				la.CreatePush(BitConverter.GetBytes(ResponseBody), 8);
				return;
			}

			if (FlxUtils.IsSubnormal(ResponseBody))
			{
				la.CreatePush(BitConverter.GetBytes(0.0), 8);
				return;
			}

			la.CreatePush(BitConverter.GetBytes(ResponseBody), 8);
		}

		/// <summary>
		/// Unlike SaveToStream, this does not turn subnormal values into zero.
		/// </summary>
		internal override void SaveToPxl(TPxlStream dc, int rid, TPxlSaveData comp)
		{
			dc.Write(BitConverter.GetBytes(ResponseBody), 0, 8);
		}

		internal override int TotalDataSize()
		{
			return checked(base.TotalDataSize() + 8);
		}

		/// <summary>
		/// Picks one of four forms in order: infinity or NaN becomes an error cell with the ErrNum
		/// text, a subnormal becomes 0, a value in [0, 2958466) becomes an ISO 8601 date when
		/// mt.CmapLength is set, and any other value is written as a number; for example -1 or
		/// 2958466 always take the number form.
		/// </summary>
		internal override void CreateProvider(TOpenXmlWriter dio, int startId, TCellList st, MetadataTable mt)
		{
			if (double.IsInfinity(ResponseBody) || double.IsNaN(ResponseBody))
			{
				dio.LoadBindings("t", "e");
				dio.RemoveFor("v", TFormulaMessages.ErrString(TFlxFormulaErrorValue.ErrNum));
				return;
			}

			if (FlxUtils.IsSubnormal(ResponseBody))
			{
				dio.OpenQueryScope("v", 0);
				return;
			}

			if (mt.CmapLength && ResponseBody >= 0 && ResponseBody < 2958466.0)
			{
				dio.LoadBindings("t", "d");
				dio.RemoveFor("v", FlxDateTime.ToISO8601Local(ResponseBody, mt.TypeVisibility));
				return;
			}

			dio.ConvertToShort("v", ResponseBody);
		}
		#endregion
	}
	sealed internal class MapEnumerator : TCellValueRecord
	{
		#region Variables

		/// <summary>
		/// Packed value: bit 0 means divide by 100, bit 1 selects the integer form, and the upper
		/// 30 bits hold either a signed integer or the top 30 bits of a double's high word.
		/// </summary>
		internal int EventsCreate;

		#endregion

		#region Constructors

		internal MapEnumerator(byte[] data)
		{
			// Octicon builds its 10-byte buffer with the packed value at this offset.
			EventsCreate = BitConverter.ToInt32(data, 6);
		}

		internal MapEnumerator(double d)
		{
			// Throws when AddInterface finds no packed form for d; VisitKeywords runs the same
			// test without throwing.
			if (!AddInterface(d, ref EventsCreate)) FlxMessages.ThrowException(FlxErr.ErrInvalidCellValue, d.ToString(CultureInfo.CurrentCulture));
		}

		#endregion

		#region Properties

		internal override int RecordId => 638;

		#endregion

		#region Functions

		internal override byte AwaitResult()
		{
			return 3;
		}

		internal override object GetFakePeoples(ISharedFormulaSource rContext, ref FermionTerm cMsgReceived)
		{
			return GetHypothesis();
		}

		internal override double StartEditing(out TCellType oSubTotalType, out TFlxFormulaErrorValue oErrorHook)
		{
			oSubTotalType = TCellType.Number;
			oErrorHook = (TFlxFormulaErrorValue)255;
			return GetHypothesis();
		}

		/// <summary>
		/// With bit 1 set, the arithmetic shift keeps the sign, so 0x1D6F3456 (123456789 &lt;&lt; 2
		/// plus 2) gives 123456789. Otherwise the two flag bits are cleared and the rest becomes
		/// the high word of a double whose low word is zero, so 0x3FF00001 gives 1.0, and bit 0
		/// then divides that by 100 to give 0.01.
		/// </summary>
		internal double GetHypothesis()
		{
			int mant = EventsCreate >> 2;

			double ret;
			if ((EventsCreate & 0x2) == 2)
			{
				ret = mant;
			}
			else
			{
				int val = EventsCreate & ~3;
				byte[] bt = new byte[8];
				FlexCel.Core.ByteArrayConverter.SetUInt32(bt, 4, (uint)val);
				ret = BitConverter.ToDouble(bt, 0);
			}
			if ((EventsCreate & 0x1) == 1) return ret / 100;
			return ret;
		}

		/// <summary>
		/// Tries d itself (i = 0) and then d * 100 (i = 1), and stores i in bit 0 so GetHypothesis
		/// can undo the scaling. For example, 0.01 fails both tests at i = 0. At i = 1 it becomes
		/// 1.0, which passes the first test and gives 0x3FF00001. Infinity, NaN or a value with no
		/// form returns false and leaves taskin unchanged.
		/// </summary>
		internal static bool AddInterface(double d, ref int taskin)
		{
			// Turns -0.0 into +0.0, because -0.0 == 0 is true; otherwise the sign bit would land
			// in the stored high word.
			if (d == 0) d = 0;
			for (byte i = 0; i < 2; i++)
			{
				double d2 = d * (1 + 99 * i);
				if (double.IsInfinity(d2) || double.IsNaN(d2))
					return false;

				byte[] bt = BitConverter.GetBytes(d2);
				if (bt[0] == 0 && bt[1] == 0 && bt[2] == 0 && bt[3] == 0 && (bt[4] & 0x3) == 0) //Normal number
				{
					// The low two bits are known to be zero here, so adding i sets bit 0 without a
					// carry.
					bt[4] += i;
					taskin = BitConverter.ToInt32(bt, 4);
					return true;
				}

				// 2^29 - 1 = 536870911 is the largest value that still fits a signed 30-bit field
				// after the shift by two.
				const long d2Mask = (1 << 29) - 1;
				if (Math.Floor(d2) == d2 && d2 <= d2Mask && d2 >= -d2Mask - 1) //Nice representation, we will use the 30 bits.
				{
					taskin = Convert.ToInt32(d2) << 2;
					taskin += i + 2;
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Only the success flag is kept; the encoded value is discarded.
		/// </summary>
		internal static bool VisitKeywords(double d)
		{
			int meowModule = 0;
			return AddInterface(d, ref meowModule);
		}

		protected override TBaseRecord DoCopy(TCopyContext conf)
		{
			MapEnumerator n = (MapEnumerator)base.DoCopy(conf);
			n.EventsCreate = EventsCreate;
			return n;
		}

		/// <summary>
		/// Writes only the 4 packed bytes, matching the +4 in TotalDataSize.
		/// </summary>
		internal override void SaveToStream(IXlsStreamWriter la, TSaveData fs, int minChar)
		{
			la.AddToTextView(EventsCreate);
		}

		/// <summary>
		/// Writes the decoded double as 8 bytes, not the packed form.
		/// </summary>
		internal override void SaveToPxl(TPxlStream dc, int rid, TPxlSaveData comp)
		{
			double myData = GetHypothesis();
			dc.Write(BitConverter.GetBytes(myData), 0, 8);
		}

		internal override int TotalDataSize()
		{
			return checked(base.TotalDataSize() + 4);
		}

		internal override void ReplyStatus(IXlsStreamWriter li, TSaveData f, int onChange, int fh0, int fh1, int s)
		{
			VisitNewArray(li, f, onChange, fh0, fh1, s, EventsCreate);
		}

		/// <summary>
		/// Passes id 0xBD and length s - 4 to MakeVariable. It then writes onChange in the low 16
		/// bits and fh0 in the high 16 bits of one 32-bit value, then fh1 through WriteRID, then
		/// the packed value; the ushort casts keep only the low 16 bits of each.
		/// </summary>
		internal static void VisitNewArray(IXlsStreamWriter li, TSaveData f, int onChange, int fh0, int fh1, int s, int iData)
		{
			ushort adjStart = (ushort)(s - 4);

			li.MakeVariable(0xBD, adjStart);
			li.SetReadRole((ushort)onChange + ((uint)(ushort)fh0 << 16));
			li.ExpandNodes(f.WriteRID(fh1));
			li.AddToTextView(iData);
		}

		internal override void FileCopy(IXlsStreamWriter vs, int bSt, TSaveData bdg)
		{
			AddWidgetItem(vs, bSt, bdg, EventsCreate);
		}
		internal static void AddWidgetItem(IXlsStreamWriter vs, int bSt, TSaveData bdg, int txt)
		{
			vs.ExpandNodes(bdg.WriteRID(bSt));
			vs.AddToTextView(txt);
		}

		internal override void GetObjectsSize(IXlsStreamWriter li, int createGraph, int adapted, TSaveData nullLink)
		{
			GetNullType(li, createGraph, adapted, nullLink, EventsCreate);
		}

		/// <summary>
		/// Checks createGraph with BuildPartial before writing anything. The final checked ushort
		/// cast throws OverflowException for a value outside 0 to 65535.
		/// </summary>
		internal static void GetNullType(IXlsStreamWriter li, int createGraph, int adapted, TSaveData nullLink, int iData)
		{
			TIndexChecks.BuildPartial(createGraph);
			li.ExpandNodes(nullLink.WriteRID(adapted));
			li.CreatePush(BitConverter.GetBytes(iData), 4);
			li.ExpandNodes(checked((ushort)createGraph));
		}

		internal override int AsExpando()
		{
			return TotalStreamSize();
		}

		internal override int GetStatus()
		{
			return 6;
		}

		internal override int ImportTypeBase()
		{
			return 8;
		}

		internal override void CreateProvider(TOpenXmlWriter dio, int startId, TCellList st, MetadataTable mt)
		{
			// Same date-or-number choice as MethodExpr.CreateProvider, applied to the decoded
			// value, without the error and subnormal cases.
			double d = GetHypothesis();
			if (mt.CmapLength && d >= 0 && d < 2958466.0)
			{
				dio.LoadBindings("t", "d");
				dio.RemoveFor("v", FlxDateTime.ToISO8601Local(d, mt.TypeVisibility));
				return;
			}

			dio.ConvertToShort("v", d);
		}
		#endregion
	}

	internal abstract class OutputVisitor : TXlsRecord
	{
		/// <summary>
		/// Index of the next entry to read; each IsNotEmpty call advances it by one.
		/// </summary>
		protected int LineUp;
		/// <summary>
		/// Turns each entry's format field into the value stored in the returned TCellEntry.
		/// </summary>
		[Borrower]
		protected TXFIndexMap CompleteOnEOF;

		#region Abstract Methods

		internal abstract bool WithOverrides();

		internal abstract TCellEntry IsNotEmpty();
		#endregion
		internal OutputVisitor(int vs, byte[] bu, TXFIndexMap los, TContinueRecord kp) : base(vs, bu, kp)
		{
			CompleteOnEOF = los;
		}
	}

	internal class VDirTool : OutputVisitor
	{
		internal VDirTool(int vs, byte[] bu, TXFIndexMap los, TContinueRecord kp)
			: base(vs, bu, los, kp)
		{
		}

		#region Overrides

		/// <summary>
		/// Entries are 2 bytes each from offset 4, so this becomes true once 4 + (LineUp + 1) * 2
		/// reaches the data length; a 12-byte record gives false after 2 entries and true after 3.
		/// </summary>
		internal override bool WithOverrides()
		{
			return checked(4 + (LineUp + 1) * 2) >= RecordData.Length;
		}


		internal override TCellEntry IsNotEmpty()
		{
			// The column is the field at offset 2 plus LineUp, and the format comes from offset 4
			// + LineUp * 2; every cell produced here is empty.
			TCellEntry ret = checked(new TCellEntry(GenericEnum(2) + LineUp, CompleteOnEOF.OnSourceEvent(GenericEnum(4 + LineUp * 2)), TEmptyCell.OldToNew));
			LineUp = checked(LineUp + 1);
			return ret;
		}
		#endregion
	}


	internal class Octicon : OutputVisitor
	{
		/// <summary>
		/// Each entry is 6 bytes: a 2-byte format field, then a 4-byte packed value.
		/// </summary>
		private readonly int ColumnWidths = 6;

		internal Octicon(int vs, byte[] bu, TXFIndexMap los, TContinueRecord kp)
			: base(vs, bu, los, kp)
		{
		}

		#region Overrides

		internal override bool WithOverrides()
		{
			return checked(4 + (LineUp + 1) * ColumnWidths) >= RecordData.Length;
		}

		internal override TCellEntry IsNotEmpty()
		{
			// Copies the fields into a 10-byte buffer with the 4-byte value at offset 6, where the
			// MapEnumerator byte constructor reads it; for LineUp = 1 the format comes from offset
			// 10 and the value from offset 12.
			byte[] bt = new byte[10];
			FlexCel.Core.ByteArrayConverter.SetUInt16(bt, 0, GenericEnum(0));
			FlexCel.Core.ByteArrayConverter.SetUInt16(bt, 2, checked(GenericEnum(2) + LineUp));
			FlexCel.Core.ByteArrayConverter.SetUInt16(bt, 4, GenericEnum(checked(4 + LineUp * ColumnWidths)));
			FlexCel.Core.ByteArrayConverter.SetUInt32(bt, 6, TryPeekAnyOf(checked(6 + LineUp * ColumnWidths)));

			TCellEntry ret = checked(new TCellEntry(GenericEnum(2) + LineUp, CompleteOnEOF.OnSourceEvent( GenericEnum(4 + LineUp * ColumnWidths)), new MapEnumerator(bt)));
			LineUp = checked(LineUp + 1);
			return ret;
		}
		#endregion
	}

	/// <summary>
	/// Forwards the record id and sizes to the wrapped record, but saving passes Emit2StreamId in
	/// place of the caller's minChar.
	/// </summary>
	internal class JsonTextWriter : TBaseRecord
	{
		#region Variables
		internal readonly int Emit2StreamId;
		internal readonly TCellValueRecord MockModule1;
		#endregion

		internal JsonTextWriter(TCellValueRecord innerToken, int streamId)
		{
			Emit2StreamId = streamId;
			MockModule1 = innerToken;
		}

		#region Overrides

		internal override int RecordId => MockModule1.RecordId;

		internal override int TotalStreamSize()
		{
			return MockModule1.TotalStreamSize();
		}

		internal override int TotalDataSize()
		{
			return MockModule1.TotalDataSize();
		}

		internal override void SaveToStream(IXlsStreamWriter la, TSaveData fs, int minChar)
		{
			MockModule1.SaveToStream(la, fs, Emit2StreamId);
		}

		protected override TBaseRecord DoCopy(TCopyContext conf)
		{
			// Copies the wrapped value through CopyOrNull but keeps the same stream id.
			return new JsonTextWriter((TCellValueRecord)CopyOrNull(MockModule1, conf), Emit2StreamId);
		}
		#endregion
	}
}
