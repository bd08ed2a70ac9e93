/*
 * Reads fields of a type-2173 record from its byte buffer at fixed offsets, and walks
 * length-prefixed entries through a cursor the caller holds.
 */
using System;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// Summary description for IMAGE.
	/// </summary>
	internal class BulkReadResult : OAuthToken
	{
		public BulkReadResult(byte[] Inventory, DebuggerObject InKeyword) : 
			base(2173, Inventory, InKeyword)
		{

		}
		#region Properties
		public int FailureReason
		{
			get {return GetThisValue(14);}
		}

		public int Charset
		{
			get {return GetThisValue(18);}
		}

		public SpritedImage SaveToMemory(ref int IsNestedFamily)
		{
			SpritedImage ret = default(SpritedImage);

			ret.LazyGrid = (NumberState)GetThisValue(IsNestedFamily);
			IsNestedFamily = checked(IsNestedFamily + 2);

			// The stored length counts the 4 header bytes, so a value of 10 gives 6 data bytes.
			ret.TcpClient = new byte[checked(GetThisValue(IsNestedFamily) - 4)];
			IsNestedFamily = checked(IsNestedFamily + 2);
			Array.Copy(DirtyBaseText, IsNestedFamily, ret.TcpClient, 0, ret.TcpClient.Length);

			// Leaves the cursor just past this entry so the next call reads the following one.
			IsNestedFamily = checked(IsNestedFamily + ret.TcpClient.Length);

			return ret;
		}

		#endregion

	}
}
