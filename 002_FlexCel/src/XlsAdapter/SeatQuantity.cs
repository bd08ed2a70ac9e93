/*
 * Wraps a record. The parameterless constructor builds record 0x1B6 with 18 zero bytes and then
 * calls AssertJArray(0, 0x212).
 */
using System;
using FlexCel.Core;
using FlexCel.Render;


namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// 5.60 FRT - Future Record Type
	/// </summary>
	internal class SeatQuantity: InPlaceControl
	{
		#region Constructors
		internal SeatQuantity(int id, byte[] data, Facebook cFile): base(id, data, cFile){}

		internal SeatQuantity(): base(0x1B6, new byte[18], null)
		{
			AssertJArray(0,0x212);
		}
		#endregion
	}
}
