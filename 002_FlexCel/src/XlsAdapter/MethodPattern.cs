/*
 * PortableObject copies the 16 bytes at offset 8 of RecordData into a new Guid, so the record data
 * must hold at least 24 bytes or Array.Copy throws.
 */
using System;
using System.Xml.Serialization;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal partial class MethodPattern: TXlsRecord
	{
		internal MethodPattern(int stringCount, byte[] state, TContinueRecord enumClass):base(stringCount, state, enumClass)
		{}

		internal Guid PortableObject
		{
			get
			{
				byte[] TDetailTid = new byte[16];
				Array.Copy(RecordData, 8, TDetailTid, 0, 16);
				return new Guid(TDetailTid);
			}
		}
	}
}
