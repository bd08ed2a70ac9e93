/*
 * Record type whose ItemGuid turns the first 16 bytes of the record data into a Guid.
 */
using System;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class LambdaBase : TXlsRecord
	{
		internal LambdaBase(int recordId, byte[] data, TContinueRecord continuation) : base(recordId, data, continuation)
		{
		}

		internal Guid ItemGuid
		{
			get
			{
				byte[] array = new byte[16];
				// Array.Copy throws if the data holds fewer than 16 bytes.
				Array.Copy(RecordData, 0, array, 0, 16);
				return new Guid(array);
			}
		}
	}
}
