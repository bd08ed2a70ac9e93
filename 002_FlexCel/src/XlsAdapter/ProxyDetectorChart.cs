/*
 * Builds and writes version header records. The three classes here all derive from BsonException
 * and pass it a code, a byte payload and a MongoGridFS. Each ProxyDetector factory clones the
 * shared JoinMeeting template, patches a few positions in the copy, and wraps it with code 0x809.
 * On output, ReadMethod splices CommentRegEx with one of two fixed byte sets, chosen by
 * MessageHandler.MemberIdString, and SendAssertion reads position 13 to pick a TExcelFileFormat.
 * FakeInput supplies a two-byte default when it gets no data, and SetterBinder adds nothing to its
 * base.
 */
using System;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
#pragma warning disable 1591

    internal class ProxyDetector : BsonException
    {
		internal ProxyDetector(int Anonymous, byte[] StatusId, MongoGridFS LeaseDuration) : base(Anonymous, StatusId, LeaseDuration)
		{
			// If ToEntry(0) returns anything other than 0x600, XlsErr.ErrInvalidVersion is passed
			// to PartialInvoker.BinaryGcd.
			if (ToEntry(0) != 0x600) PartialInvoker.BinaryGcd(XlsErr.ErrInvalidVersion);
		}

        internal static ProxyDetector ReadScope(byte[] FormName)
        {
			// When ResponseRead(FormName, 2) returns 5, TestUnaryMinus(4, -1) builds the record
			// instead. The -1 skips the write at position 4, and 4 is below both of that method's
			// thresholds, so the unpatched template is returned.
			if (TableHeap.ResponseRead(FormName, 2) == 5)
			{
                return TestUnaryMinus(4, -1);
			}
			// The clone is needed because JoinMeeting is shared static state, and writing into it
			// directly would change every later record.
			byte[] values = (byte[])JoinMeeting.Clone();
			TableHeap.ClassNameTest(values, 2, TableHeap.ResponseRead(FormName, 2));
			return new ProxyDetector(0x809, values, null);
        }

        internal static ProxyDetector IsValidXri()
        {
            byte[] values = (byte[])JoinMeeting.Clone();
            TableHeap.ClassNameTest(values, 2, 0x10);
            return new ProxyDetector(0x809, values, null);
        }

        /// <summary>
        /// Patterns picks which bytes get patched: below 5 none, 5 sets position 13 to 0x06, and 6
        /// or more splits on TimeFormatDay at 14420. For example, Patterns 6 with TimeFormatDay
        /// 15000 writes 0x08 at 13 and 0x02 at 10, and clears the top two bits of position 9. With
        /// TimeFormatDay 14000 it writes 0x07 and 0x01 and sets those bits. SendAssertion later
        /// maps 0x06 to v2010 and 0x07 to v2013.
        /// </summary>
        internal static ProxyDetector TestUnaryMinus(int Patterns, int TimeFormatDay)
        {
            byte[] values = (byte[])JoinMeeting.Clone();
            // A TimeFormatDay of zero or below leaves position 4 as it is in the template.
            if (TimeFormatDay > 0) TableHeap.ClassNameTest(values, 4, TimeFormatDay);
            if (Patterns == 5) values[13] = 0x06;
            if (Patterns >= 6)
            {
                if (TimeFormatDay >= 14420) 
                {
                    values[13] = 0x08;
                    values[10] = 0x02;
                    values[9] &= 0x3F; //clear high bits.
                }
                else 
                {
                    values[13] = 0x07;
                    values[10] = 0x01;
                    values[9] |= 0xC0; //set high bits.
                } 
            }
            return new ProxyDetector(0x809, values, null);
        }


		internal static ProxyDetector ExpandMacro(TSheetType MyList)
		{
			byte[] values = (byte[])JoinMeeting.Clone();
			// Worksheet and Dialog both get 0x10 at position 2, Chart gets 0x20 and Macro gets
			// 0x40. Any other sheet type keeps the template's value.
			switch (MyList)
			{
				case TSheetType.Worksheet:
				case TSheetType.Dialog:
					TableHeap.ClassNameTest(values, 2, 0x10);
					break;

				case TSheetType.Chart:
					TableHeap.ClassNameTest(values, 2, 0x20);
					break;

				case TSheetType.Macro:
					TableHeap.ClassNameTest(values, 2, 0x40);
					break;

				default:
					break;
			}


			return new ProxyDetector(0x809, values, null);
		}
		

		/// <summary>
		/// This 16-byte template is cloned by every factory, and only positions 2, 4, 9, 10 and 13
		/// are patched.
		/// </summary>
		private static readonly byte[] JoinMeeting = new byte[]
        {
            0x00, 0x06, 0x05, 0x00, 0xAA, 0x1F, 0xCD, 0x07, 0xC9, 0x00, 0x01, 0x00, 0x06, 0x04, 0x00, 0x00
        };


        /// <summary>
        /// ValueBacking and SampleCount are the nine-byte block and single byte that ReadMethod
        /// uses for the Excel2003 target. DisposedPool and SWITCH are used for any other target.
        /// </summary>
        private static readonly byte[] ValueBacking = new byte[] 
        {
            0x1C, 0x20, 0xCD, 0x07, 0xC9, 0xC0, 0x00, 0x00, 0x06
        };

        private static readonly byte[] SampleCount = new byte[] 
        {
            0x03
        };

        private static readonly byte[] DisposedPool = new byte[] 
        {
            0xAA, 0x1F, 0xCD, 0x07, 0xC9, 0x00, 0x01, 0x00, 0x06
        };
        private static readonly byte[] SWITCH = new byte[] 
        {
            0x04
        };
		
        internal int RestCMD
		{
			get{return ToEntry(0);}
		}

		internal int MyCollection
		{
			get{return ToEntry(2);}
		}

	    internal int IsStarted
	    {
		    get {return ToEntry(4);}
	    }

        internal TExcelFileFormat SendAssertion()
        {
            // Values 0 to 3 all map to v2003. For 0x08, ToEntry(4) decides: 16729 gives v2016 and
            // 16730 gives v2021. Unknown values fall back to v2021.
            switch (CommentRegEx[13])
            {
                case 0x00:
                case 0x01:
                case 0x02:
                case 0x03:
                    return TExcelFileFormat.v2003;
                case 0x04:
                    return TExcelFileFormat.v2007;
                case 0x06:
                    return TExcelFileFormat.v2010;
                case 0x07:
                    return TExcelFileFormat.v2013;
                case 0x08:
                    if (ToEntry(4) <= 16729)
                        return TExcelFileFormat.v2016;
                    return TExcelFileFormat.v2021;
                default:
                    return TExcelFileFormat.v2021;
            }
        }

        internal override void ReadMethod(ComponentDTO Combiner, OutputBehavior MessageHandler, int SelectColumns)
        {
            // Nothing is written when MessageHandler excludes Version records.
            if ((MessageHandler.EmptyObject & TExcludedRecords.Version) != 0) return;
            byte[] VersionBuild;
            byte[] ReadOnlyIfExists;
            if (MessageHandler.MemberIdString == TXlsBiffVersion.Excel2003)
            {
                VersionBuild = ValueBacking;
                ReadOnlyIfExists = SampleCount;
            }
            else
            {
                VersionBuild = DisposedPool;
                ReadOnlyIfExists = SWITCH;
            }

            // The counts passed below add up to 4 + 9 + 1 + (Length − 14), which equals
            // CommentRegEx.Length, the size given to NormalizeLine here. Payload positions 4 to 13
            // are not copied; the ten chosen bytes take their place.
            Combiner.NormalizeLine((ushort)NewIn20, (ushort)CommentRegEx.Length);
            Combiner.TryLoad(CommentRegEx, 0x04);
            Combiner.TryLoad(VersionBuild, VersionBuild.Length);
            Combiner.TryLoad(ReadOnlyIfExists, 1);
            Combiner.Forward3(CommentRegEx, 14, CommentRegEx.Length - 14);
        }


		internal override void IgnoreResponse(Parsers ClientMode, int Pooled, OpCodeNames ExpectedUser)
		{
			// After the base call, ClientMode receives 0x009, then 0x010F, then the MyCollection
			// value cast to ushort, in that order.
			base.IgnoreResponse(ClientMode, Pooled, ExpectedUser);

			int dt = MyCollection;
			ClientMode.RedirectAction(0x009);
			ClientMode.RunTest(0x010F);
			ClientMode.RunTest((ushort) dt);
		}
    }

    internal class FakeInput : BsonException
    {
        internal FakeInput(int LabelIndent, byte[] ViewBag, MongoGridFS ApprovedScope) : base(LabelIndent, ViewBag, ApprovedScope)
        {
            // A null or empty payload is replaced by a fixed two-byte default, so ReadMethod has
            // bytes to write.
            if (ViewBag == null || ViewBag.Length == 0)
            {
                CommentRegEx = new byte[] { 0xB0, 0x04 };
            }
        }

		internal override void ReadMethod(ComponentDTO InheritsType, OutputBehavior BindByName, int IsCharSetAuto)
		{
			// The header is followed by the whole payload unchanged.
			InheritsType.NormalizeLine((ushort)NewIn20, (ushort)CommentRegEx.Length);
			InheritsType.TryLoad(CommentRegEx, CommentRegEx.Length);
		}
	
    }

    internal class SetterBinder : BsonException
    {
		internal SetterBinder(int ShowMinButton, byte[] PrivateBinPath, MongoGridFS Jobgroup) : base(ShowMinButton, PrivateBinPath, Jobgroup)
		{
		}
    }

#pragma warning restore 1591
 
}
