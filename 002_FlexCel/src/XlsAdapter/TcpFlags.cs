/*
 * Holds three record wrappers over raw bytes. TcpFlags exposes nine readable and writable values
 * at even offsets 0 to 16. TypeOfMember reads five doubles at offsets 0 to 32 and a writable value
 * at offset 40. SecondEnum reads a signed value at offset 0 and two flags at offset 2, and builds
 * legend entry options, taking text options from a FixedStatement child only when the second flag
 * is set.
 */
using System;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class TcpFlags:FlexCel.Core.ButtonMixin
	{
        internal TcpFlags(int UniqueId, byte[] StartEvent, DebuggerObject EntityType)
            : base(UniqueId, StartEvent, EntityType)
        {
		}

		/// <summary>
		/// Each setter writes back through BuildTextMap at the same offset its getter reads.
		/// </summary>
		internal int InXmlMode
		{
			get{return GetThisValue(0);}
			set{BuildTextMap(0, value);}
		}


		internal int FirstInWins
		{
			get{return GetThisValue(2);}
			set{BuildTextMap(2, value);}
		}


		internal int EndpointFilter
		{
			get{return GetThisValue(4);}
			set{BuildTextMap(4, value);}
		}

		internal int Assert
		{
			get{return GetThisValue(6);}
			set{BuildTextMap(6, value);}
		}


		internal int ReadMode
		{
			get{return GetThisValue(8);}
			set{BuildTextMap(8, value);}
		}


        internal int AsBsonNull
        {
            get { return GetThisValue(10); }
            set { BuildTextMap(10, value); }
        }

        internal int BaseAddress
        {
            get { return GetThisValue(12); }
            set { BuildTextMap(12, value); }
        }


        internal int SourceValue
        {
            get { return GetThisValue(14); }
            set { BuildTextMap(14, value); }
        }

        internal int Profile
        {
            get { return GetThisValue(16); }
            set { BuildTextMap(16, value); }
        }
	}

    internal class TypeOfMember : FlexCel.Core.ButtonMixin
    {
        internal TypeOfMember(int byteLen, byte[] EVENT_NAME_GITHUB, DebuggerObject EntityType)
            : base(byteLen, EVENT_NAME_GITHUB, EntityType)
        {
        }


        internal double EventEntryHTML
        {
            // Each double takes 8 bytes, so the offsets advance by 8; BitConverter reads them in
            // the host's byte order.
            get { return BitConverter.ToDouble(DirtyBaseText, 0); }
        }

        internal double CommentUri
        {
            get { return BitConverter.ToDouble(DirtyBaseText, 8); }
        }

        internal double FSNormalize
        {
            get { return BitConverter.ToDouble(DirtyBaseText, 16); }
        }

        internal double ToStringHelper
        {
            get { return BitConverter.ToDouble(DirtyBaseText, 24); }
        }

        internal double MatchLength
        {
            get { return BitConverter.ToDouble(DirtyBaseText, 32); }
        }

        internal int WhenEmpty
        {
            get { return GetThisValue(40); }
            set { BuildTextMap(40, value); }
        }
    }
    
    internal class SecondEnum : FlexCel.Core.ButtonMixin
    {
        internal SecondEnum(int scf, byte[] toStringTryCatch, DebuggerObject scriptText)
            : base(scf, toStringTryCatch, scriptText)
        {
        }

        internal bool CommitStampEnd
        {
            get { return (GetThisValue(2) & 0x0001) != 0; }
        }

        internal bool AfterMap
        {
            get { return (GetThisValue(2) & 0x0002) != 0; }
        }

        internal int SkillEvents
        {
            // The cast to short reinterprets the value as signed, so a stored 0xFFFE reads as -2.
            get { return unchecked((short)GetThisValue(0)); }
        }


        /// <summary>
        /// Text options stay null unless AfterMap is set and Shield.MultipleDots returns true with
        /// a FixedStatement; CommitStampEnd is passed through as the first option.
        /// </summary>
        internal TLegendEntryOptions MapWithRemap4(ExcelFile xls, double uniqueIdGenerator)
        {
            TChartTextOptions to = null;
            FixedStatement obj;
            // The && stops MultipleDots from running when AfterMap is false.
            if (AfterMap && Shield.MultipleDots(out obj))
            {
                to = obj.CtorNullString(xls, uniqueIdGenerator);
            }

            return new TLegendEntryOptions(CommitStampEnd, to);
        }
    }
}
