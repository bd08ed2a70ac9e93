/*
 * Pairs a numeric tag with an array of 16-bit values that MetadataSystem looks up by tag.
 */
using System;
using ExtractNum = System.UIntPtr;
using SdkDescriptorDataType = System.Int32;

namespace FlexCel.Pdf
{
	internal class MathOperator
	{
        internal uint Widget;

		internal ushort[] LocalityName;

		internal void GetOutMidColor(ushort[] Address1)
		{
			LocalityName = Address1;
		}

	}
}
