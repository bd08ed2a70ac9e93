using System;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// The four bytes that start every record of a record stream: the record id in the first two
	/// bytes and the length of the data that follows in the next two, both little-endian.
	/// A loader reads the header into <see cref="j05a187f95ee3429fa928d60e82ff5015"/> and then
	/// reads as many data bytes as the length says.
	/// </summary>
	internal sealed class RecordHeader
	{
		private readonly byte[] Data = new byte[4];

		/// <summary>
		/// The header bytes, read and written in place.
		/// </summary>
		internal byte[] j05a187f95ee3429fa928d60e82ff5015 { get { return Data; } }

		/// <summary>
		/// The header bytes, the same array as <see cref="j05a187f95ee3429fa928d60e82ff5015"/>.
		/// </summary>
		internal byte[] TransformLabel { get { return Data; } }

		/// <summary>
		/// Size of the header in bytes.
		/// </summary>
		internal int b7830cd3a4bf2486d8c1d2887b05a7eeb { get { return Data.Length; } }

		/// <summary>
		/// Id of the record, from the first two bytes of the header.
		/// </summary>
		internal int x48d8f661a6bd4c6493d6fb26a7a31ec1
		{
			get { return BitConverter.ToUInt16(Data, 0); }
			set { Data[0] = (byte)value; Data[1] = (byte)(value >> 8); }
		}

		/// <summary>
		/// The record id, the same value as <see cref="x48d8f661a6bd4c6493d6fb26a7a31ec1"/>.
		/// </summary>
		internal int RecordId
		{
			get { return x48d8f661a6bd4c6493d6fb26a7a31ec1; }
			set { x48d8f661a6bd4c6493d6fb26a7a31ec1 = value; }
		}

		/// <summary>
		/// The record id, the same value as <see cref="x48d8f661a6bd4c6493d6fb26a7a31ec1"/>.
		/// </summary>
		internal int AllChildren
		{
			get { return x48d8f661a6bd4c6493d6fb26a7a31ec1; }
			set { x48d8f661a6bd4c6493d6fb26a7a31ec1 = value; }
		}

		/// <summary>
		/// Length of the record data, from bytes 2 and 3 of the header.
		/// </summary>
		internal int b7b1225bd2606487598b9e0a928813877
		{
			get { return BitConverter.ToUInt16(Data, 2); }
			set { Data[2] = (byte)value; Data[3] = (byte)(value >> 8); }
		}

		/// <summary>
		/// The data length, the same value as <see cref="b7b1225bd2606487598b9e0a928813877"/>.
		/// </summary>
		internal int InspectorType
		{
			get { return b7b1225bd2606487598b9e0a928813877; }
			set { b7b1225bd2606487598b9e0a928813877 = value; }
		}
	}
}
