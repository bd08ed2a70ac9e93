/*
 * Record over HexFixture whose byte 12 carries three flag bits and bytes 13 and 14 two single-byte
 * fields. A character count at offset 16 sizes a UTF-16 string starting at offset 18, and any
 * bytes after that string are exposed as ServiceUris.
 */
using System;
using FlexCel.Core;
using System.Text;
using System.Collections.Generic;

namespace FlexCel.XlsAdapter
{
	///<summary>
	///A Guid List Record
	///</summary>
	class GuidList: HexFixture
	{

		internal GuidList(int PipelineKey, byte[] SqlInput, BindingInit MetricsName): base(PipelineKey, SqlInput, MetricsName) 
			{
			}
		#region Properties
		internal bool ContinueLabel {get {return (GrfStateBits[12] & 0x01) != 0;}}
		internal bool NextChar {get {return (GrfStateBits[12] & 0x02) != 0;}}
		internal bool Instagram {get {return (GrfStateBits[12] & 0x04) != 0;}}
		internal byte NewEndTime{get {return GrfStateBits[13];}}
		internal byte TrackingLink{get {return GrfStateBits[14];}}
		internal byte[] ServiceUris
		{
			get
			{
				// Example: a count of 5 means 10 string bytes, so the trailing data starts at
				// offset 28.
				int CaretOffset = CreateMatch(16) * 2;
				int Start = 18 + CaretOffset;
				// Returns null when nothing follows the string or when the remainder is 7000 bytes
				// or more.
				if (Start < GrfStateBits.Length && GrfStateBits.Length - Start < 7000) //just to avoid large numbers due to a parsing error of the lenght of the objid.
				{
					byte[] RetVal = new byte[GrfStateBits.Length - Start];
					Array.Copy(GrfStateBits, Start, RetVal, 0, RetVal.Length);
					return RetVal;
				}
				return null;
			}
		}



        internal string WriteTimeout
        {
            get
            {
                // When flag bit 0 is set and Refund accepts byte 14, the text comes from Refund
                // using bytes 14 and 15 instead of the stored string.
                if (ContinueLabel && Refund.PopulatePerson(TrackingLink))
                {
                    return Refund.CreateImpl(TrackingLink, GrfStateBits[15]);
                }

                int MngrClass = CreateMatch(16);

                return Encoding.Unicode.GetString(GrfStateBits, 18, MngrClass * 2);
            }
            set
            {
                // Rebuilds the buffer at a new size. The first 16 bytes are kept, the new
                // character count goes at 16, the new string at 18, and the old tail after the
                // previous string is appended. Replacing 3 characters with 4 grows the buffer by 2
                // bytes.
                int MngrClass = CreateMatch(16) * 2;
                byte[] Sign = Encoding.Unicode.GetBytes(value);
                byte[] XfState = new byte[GrfStateBits.Length - MngrClass + Sign.Length];
                Array.Copy(GrfStateBits, 0, XfState, 0, 16);
                FlexCel.Core.ChildDto.PopLast(XfState, 16, Sign.Length / 2);
                Array.Copy(Sign, 0, XfState, 18, Sign.Length);
                Array.Copy(GrfStateBits, 18 + MngrClass, XfState, 18 + Sign.Length, GrfStateBits.Length - 18 - MngrClass);
                GrfStateBits = XfState;
            }
        }

        #endregion
    }
}
