/*
 * Packs nine numeric values at fixed offsets into one 22-byte buffer, which is also exposed as raw
 * bytes.
 */
using System;

using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class EventsStream
	{
		/// <summary>
		/// Offsets: uint at 0, shorts at 4 to 12, ushort at 14, int at 16, ushort at 20, filling
		/// all 22 bytes.
		/// </summary>
		readonly byte[] data;

		internal EventsStream()
		{
			// Starts zeroed, so any value not yet set reads as 0.
			data = new byte[22];
		}

		internal uint ColorReference
		{
			// BitConverter uses the host's byte order, so the buffer layout depends on it.
			set {BitConverter.GetBytes(value).CopyTo(data, 0);}
			// Values with the top bit set, such as 0x80000000, read back as the same unsigned
			// value.
			get {return BitConverter.ToUInt32(data, 0);}
		}

		internal short NotAString
		{
			set {BitConverter.GetBytes(value).CopyTo(data, 4);}
			get {return BitConverter.ToInt16(data, 4);}
		}

		internal short RequestLimit
		{
			set {BitConverter.GetBytes(value).CopyTo(data, 6);}
			get {return BitConverter.ToInt16(data, 6);}
		}

		internal short ResolutionUsec
		{
			set {BitConverter.GetBytes(value).CopyTo(data, 8);}
			get {return BitConverter.ToInt16(data, 8);}
		}

		internal short OhlohProject
		{
			set {BitConverter.GetBytes(value).CopyTo(data, 10);}
			get {return BitConverter.ToInt16(data, 10);}
		}

		internal short AbsoluteUrl
		{
			set {BitConverter.GetBytes(value).CopyTo(data, 12);}
			get {return BitConverter.ToInt16(data, 12);}
		}

		internal ushort ParsedOperator
		{
			set {BitConverter.GetBytes(value).CopyTo(data, 14);}
			get {return BitConverter.ToUInt16(data, 14);}
		}

		internal int TextLength
		{
			set {BitConverter.GetBytes(value).CopyTo(data, 16);}
			get {return BitConverter.ToInt32(data, 16);}
		}

		internal ushort NumberOfYields
		{
			set {BitConverter.GetBytes(value).CopyTo(data, 20);}
			get {return BitConverter.ToUInt16(data, 20);}
		}

		internal byte[] HRefType
		{
			// Returns the live buffer, not a copy, so writes to it change what the properties
			// read.
			get {return data;}
		}


	}
	
}
