/*
 * Holds a Supplier flag set and four signed amounts, one per flag. CreateType reads the
 * ParameterType at a position, adds each amount whose flag is set to the matching field, and
 * writes the entry back. CheckToken counts two bytes for each of the low eight flag bits that is
 * set.
 */
using System;
using System.Security;
using FlexCel.Core;

namespace FlexCel.Pdf
{
	#region TextResponse
	internal struct TextResponse
	{
		internal Supplier ToDate;
		internal Int16  ResultFoo;
		internal Int16  PendingSend;
		internal Int16  XmlOpenEndTag;
		internal Int16  PriorityField;

		//returns how many bytes need to be written in the blob. The blob len is not initialized, so you need to do that on your side.
		internal static Int32 CheckToken(Supplier WorkersHandler)
		{
			// Example: flags 0x05 have two of the low eight bits set, so the size is 4. Bits above
			// the eighth are not counted.
			int size = 0;
			uint bitToTest = 1;
			for (int i = 0; i < 8; i++)
			{
				if (((uint)WorkersHandler & bitToTest) != 0) size += 2;
				bitToTest <<= 1;
			}
			return size;

		}

        public bool HasChanged
        {
            get
            {
                return (ToDate & Supplier.FdPinvokeImpl) != 0;
            }
        }

        public bool NotIgnored
        {
            get
            {
                return (ToDate & Supplier.GreenLevels) != 0;
            }
        }

        public bool IndexName
        {
            get
            {
                return (ToDate & Supplier.VerticalOffset) != 0;
            }
        }

        public bool CanSplit
        {
            get
            {
                return (ToDate & Supplier.InvalidHubMode) != 0;
            }
        }


        internal void CreateType(RestClient BirthDay, int OpenFileImpl)
        {
            ParameterType b = BirthDay.CreateIsTrue(OpenFileImpl);
            // With no flags the entry is read but not written back.
            if (ToDate == 0) return;
            if (HasChanged) b.HeaderName += ResultFoo;
            if (NotIgnored) b.FHasSetJmp += PendingSend;
            if (IndexName) b.Offset += XmlOpenEndTag;
            if (CanSplit) b.TrampType += PriorityField;
            BirthDay.AddLayoutInfo(OpenFileImpl, b);
        }
    }
	#endregion
}
