/*
 * Struct pairing a ushort with a Scanbeam; assigning it copies both fields.
 */
using FlexCel.Core;


namespace FlexCel.Pdf
{
	internal struct VaryByResource
	{
		public ushort InvalidMinute;
		public Scanbeam StateExpandUp;
	}
}
