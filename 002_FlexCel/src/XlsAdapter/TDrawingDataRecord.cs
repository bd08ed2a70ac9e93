using System;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// A drawing record that holds its data as bytes: records of unknown kind keep them as they were
	/// read, and the kinds derived from this class read and write their fields inside them.
	/// </summary>
	internal class TDrawingDataRecord : TDrawingRecord
	{
		/// <summary>
		/// The data of the record, without its 8-byte header. Its length is the Size of the header.
		/// </summary>
		internal byte[] Subscribed;

		internal TDrawingDataRecord(TDrawingRecordHeader header, TDrawingGroupCache owner, TDrawingContext context, TContainerRecord parent)
			: base(header, owner, context, parent)
		{
			InitSocket(); // the data of the header's size, which a record made in code fills in its constructor
		}

		/// <summary>
		/// Makes empty data of the size in the header, for a record built in code rather than read.
		/// </summary>
		internal void InitSocket()
		{
			Subscribed = new byte[OsFlavor];
		}

		/// <summary>
		/// The container of this record, as the shapes that keep a back-reference to it set it.
		/// </summary>
		internal virtual TContainerRecord LookupColors
		{
			get { return Parent; }
			set { Parent = value; }
		}

		/// <summary>
		/// The buffer the reader fills: a record is read in parts when its data crosses records, each
		/// part going at ExtensionsOnly.
		/// </summary>
		internal override byte[] ImportSpan()
		{
			if (Subscribed == null) Subscribed = new byte[OsFlavor];
			return Subscribed;
		}

		internal override void VerifyMembers(byte[] data)
		{
			Subscribed = data;
		}

		/// <summary>
		/// Writes the header and then the data. Data that does not fit the current block goes on in
		/// continuation blocks.
		/// </summary>
		internal override void TestAddGet(IXlsStreamWriter writer, TSaveData applicable, DummyTool tool)
		{
			base.TestAddGet(writer, applicable, tool);
			if (Subscribed == null) return;

			int pos = 0;
			while (pos < Subscribed.Length)
			{
				GetBaseMethod(writer, applicable, tool);
				int remaining = checked((int)(tool.ComputeWidth() - writer.yb6f990049d2e49088d77bc784cedeed5));
				int count = Math.Min(remaining, Subscribed.Length - pos);
				writer.ResetVisited(Subscribed, pos, count);
				pos += count;
			}
		}

		internal override long ToPerson()
		{
			return checked(base.ToPerson() + OsFlavor);
		}

		internal override void RunImmortal(FlexCel.Core.ExcelFile workbook, ref int position, ref int totalSize, ref int pendingId, DummyTool tool, int recordId, int headerSize)
		{
			base.RunImmortal(workbook, ref position, ref totalSize, ref pendingId, tool, recordId, headerSize);
			GetDataFields(ref position, OsFlavor, ref totalSize, tool, recordId, headerSize);
		}

		/// <summary>
		/// The copy has its own data, so changing one does not change the other.
		/// </summary>
		protected override TDrawingRecord GetTestBitmap(int firstValue, int secondValue, TDrawingContext context, TDrawingGroupCache owner, TCopyContext workflow)
		{
			TDrawingDataRecord result = (TDrawingDataRecord)base.GetTestBitmap(firstValue, secondValue, context, owner, workflow);
			if (Subscribed != null) result.Subscribed = (byte[])Subscribed.Clone();
			return result;
		}

		/// <summary>
		/// Orders as the header does, then by the data bytes.
		/// </summary>
		internal override int HasExplicit(TDrawingRecord other)
		{
			int ret = base.HasExplicit(other);
			if (ret != 0) return ret;

			byte[] otherData = ((TDrawingDataRecord)other).Subscribed;
			if (Subscribed == null || otherData == null) return (Subscribed == null ? 0 : 1) - (otherData == null ? 0 : 1);
			ret = Subscribed.Length.CompareTo(otherData.Length);
			if (ret != 0) return ret;
			for (int i = 0; i < Subscribed.Length; i++)
			{
				ret = Subscribed[i].CompareTo(otherData[i]);
				if (ret != 0) return ret;
			}
			return 0;
		}
	}
}
