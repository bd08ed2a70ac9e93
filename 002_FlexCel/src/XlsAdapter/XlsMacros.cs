/*
 * Defines record wrappers that expose numeric fields at fixed byte positions, a step that decodes
 * data spread over consecutive records, and the abstract base for format entries. MarshalInfo and
 * ChannelID map enum offsets onto getter and setter calls into their base record. ChannelID also
 * builds solid-line chart options from one of its masked fields. ItemToMap seeds a decoder with
 * the first 8 bytes of its own data, then keeps pulling from the following records in a
 * StubActivator until the decoder reports it is done. FilterConfig supplies a byte-array copy
 * helper, empty virtual hooks, and the abstract members each format must implement.
 */
using System;
using FlexCel.Core;

#region Uses

using System.Runtime.CompilerServices;

#endregion //Uses


namespace FlexCel.XlsAdapter
{
	#region Functions Info

    internal class MarshalInfo: LeafNestType
	{
        #region Internal Structures
        /// <summary>
        /// Field positions inside the record. Each value is 2 above the previous one, so the nine
        /// fields cover offsets 0 to 16.
        /// </summary>
        internal enum Imp2RecordOffsets: int
        {
            InnerContent = 0,
            ResolutionUsec = 2,
            IsAutoInc = 4,
            LongCaption = 6,
            ByExpressions = 8,
            NameStyle = 10,
            IsPublished = 12,
            SqlFilter = 14,
            IsMandatory = 16
        }
        #endregion

        /// <summary>
        /// Each property reads through ModifyStack and writes through CanGoBack at the offset named
        /// in Imp2RecordOffsets.
        /// </summary>
        internal int InnerContent { get { return ModifyStack((int)Imp2RecordOffsets.InnerContent); } set { CanGoBack((int)Imp2RecordOffsets.InnerContent, value); } }
        internal int ResolutionUsec { get { return ModifyStack((int)Imp2RecordOffsets.ResolutionUsec); } set { CanGoBack((int)Imp2RecordOffsets.ResolutionUsec, value); } }
        internal int IsAutoInc { get { return ModifyStack((int)Imp2RecordOffsets.IsAutoInc); } set { CanGoBack((int)Imp2RecordOffsets.IsAutoInc, value); } }
        internal int LongCaption { get { return ModifyStack((int)Imp2RecordOffsets.LongCaption); } set { CanGoBack((int)Imp2RecordOffsets.LongCaption, value); } }
        internal int ByExpressions { get { return ModifyStack((int)Imp2RecordOffsets.ByExpressions); } set { CanGoBack((int)Imp2RecordOffsets.ByExpressions, value); } }
        internal int NameStyle { get { return ModifyStack((int)Imp2RecordOffsets.NameStyle); } set { CanGoBack((int)Imp2RecordOffsets.NameStyle, value); } }
        internal int IsPublished { get { return ModifyStack((int)Imp2RecordOffsets.IsPublished); } set { CanGoBack((int)Imp2RecordOffsets.IsPublished, value); } }
        internal int SqlFilter { get { return ModifyStack((int)Imp2RecordOffsets.SqlFilter); } set { CanGoBack((int)Imp2RecordOffsets.SqlFilter, value); } }
        internal int IsMandatory { get { return ModifyStack((int)Imp2RecordOffsets.IsMandatory); } set { CanGoBack((int)Imp2RecordOffsets.IsMandatory, value); } }


        internal MarshalInfo(int BirthYear, byte[] IsDestructor, TimeoutHandler BagType):
			base(BirthYear, IsDestructor, BagType)
		{
        }
    }

    #endregion //Functions Info

    #region Chart Info

    internal class ChannelID : LeafNestType
    {
        #region Internal Structures
        internal enum ChartInfoRecordOffsets : int
        {
            ReleaseDate = 0,
            SegmentCount = 4,
            WTimeout = 8,
            IsExplicit = 10,
            ConceptId = 12,
            Queries = 14,
            RatingSignals =16
        }
        #endregion
        
        #region Properties
        internal int ReleaseDate
        {
            // Reads through WithOptional at offset 0 and keeps only the low 24 bits: for example,
            // 0x12345678 gives 0x345678.
            get { return (int)(WithOptional((int)ChartInfoRecordOffsets.ReleaseDate) & 0xFFFFFF); }
        }
        
        internal int SegmentCount
        {
            get { return (int)(WithOptional((int)ChartInfoRecordOffsets.SegmentCount) & 0xFFFFFF); }
        }

        internal int WTimeout
        {
            get { return ModifyStack((int)ChartInfoRecordOffsets.WTimeout); }
        }

        internal int IsExplicit
        {
            get { return ModifyStack((int)ChartInfoRecordOffsets.IsExplicit); }
        }
        
        internal int ConceptId
        {
            get { return ModifyStack((int)ChartInfoRecordOffsets.ConceptId); }
        }

        internal int Queries
        {
            get { return ModifyStack((int)ChartInfoRecordOffsets.Queries); }
        }
        
        internal int RatingSignals
        {
            get { return ModifyStack((int)ChartInfoRecordOffsets.RatingSignals); }
        }
 
        #endregion


        #region Constructors
        internal ChannelID(int FieldSelection, byte[] PauseRequested, TimeoutHandler CurrentIndent)
            :base(FieldSelection, PauseRequested, CurrentIndent)
        {
        }
        #endregion

        /// <summary>
        /// Builds a visible solid line whose fill colour comes from TypeRefProps.MainSetup applied
        /// to the masked ReleaseDate value.
        /// </summary>
        public ChartLineOptions MarshalAsI4()
        {
            return new ChartLineOptions(
                new TShapeLine(true,
                    new TLineStyle(new TSolidFill(TypeRefProps.MainSetup(ReleaseDate)),
                        12700, null, null, null, TLineDashing.Solid, null, null, null, null)
                    )
                );
        }

    }
    #endregion //Chart INfo


    #region Commands

    internal class ItemToMap : LeafNestType
	{
        internal ItemToMap(int ReceiveCalls, byte[] FaultedReason, TimeoutHandler BaseCodec)
            : base(ReceiveCalls, FaultedReason, BaseCodec)
        {
        }

        /// <summary>
        /// Decoding starts at position 8 inside this record, after the 8 bytes copied to seed the
        /// decoder. MdHasSecurity must therefore hold at least 8 bytes, or Array.Copy throws.
        /// ScriptPack enters as this record's index and leaves as the index of the last record
        /// consumed.
        /// </summary>
        internal TimeExtensions CanExecuteUndo(StubActivator AllSchedulers, ref int ScriptPack, SharpenEffect IsNestedPublic)
        {
            EncodeMethod FirstPoint = this;

            int FirstJump = 8;
            byte [] IsInitial = new byte[8];
            Array.Copy(MdHasSecurity, 0, IsInitial, 0, 8);
            TimeExtensions weTest = FromStrings(AllSchedulers, ref ScriptPack,  IsNestedPublic, IsInitial, ref FirstPoint, ref FirstJump);
            return weTest;
		}

		private static TimeExtensions FromStrings(StubActivator FormatVersion, ref int WrappedTarget, SharpenEffect TimeRangeType, byte[] HasYield, ref EncodeMethod Traits, ref int ClassOrder)
		{
			TimeExtensions HelloWorld = new TimeExtensions(new InnerDest(HasYield), null, null, null);

			// Each pass feeds the current record from ClassOrder onward. If the decoder still
			// needs data, it moves to the next record in FormatVersion and restarts at position 0.
			// Running past StartingFrom, or reaching an entry that is not an EncodeMethod, is
			// reported as XlsErr.ErrLoadingEscher.
			while (!HelloWorld.AsyncStepOver())
			{
				TBoolConstToken.GetPoints4(HelloWorld, HelloWorld.AddColumns(), ref Traits, ref ClassOrder, false, true, TimeRangeType);
				if (!HelloWorld.AsyncStepOver())
				{
					WrappedTarget++;
					if (WrappedTarget >= FormatVersion.StartingFrom)
					{
						ClientType.NewObjectId(XlsErr.ErrLoadingEscher);
					}
					Traits = FormatVersion[WrappedTarget] as EncodeMethod;
					if (Traits == null)
					{
                        ClientType.NewObjectId(XlsErr.ErrLoadingEscher);
					}
					ClassOrder = 0;
				}
			}

			// Called only after the loop ends, when AsyncStepOver reports that no more data is
			// needed.
			HelloWorld.XmlAndHtml(null);
			return HelloWorld;
		}


    }
    #endregion //Commands

    #region Formats

    internal abstract class FilterConfig
    {
        /// <summary>
        /// Returns a new array with the same bytes, so changes to the copy do not affect the
        /// source. Null input returns null.
        /// </summary>
        internal static byte[] ConsAddsAtEnd(byte[] Counter8)
        {
            if (Counter8 == null) return null;
            byte[] EnumerableExtensions = new byte[Counter8.Length];
            Array.Copy(Counter8, 0, EnumerableExtensions, 0, Counter8.Length);
            return EnumerableExtensions;
        }

        /// <summary>
        /// The virtual hooks below do nothing by default; a derived format overrides only the ones
        /// it needs.
        /// </summary>
        internal virtual void AtomHat2(int Utilities, int JobName, YamlParseUtil FirstItem)
        {
        }

        internal virtual void VariablesTest1(TXlsCellRange Expanded, int Keyboard, int IsFreeOfCharge, YamlParseUtil RankCodeKey)
        {
        }

        internal virtual void VisitImport(TXlsCellRange AvatarUrl, int Schedules, int ElementName, YamlParseUtil DummyProp)
        {
        }

        internal virtual void Accept(string CurrentLayer, string SomeBoolean)
        {
        }

        internal virtual void GetNextReply(YamlParseUtil MaxDistance)
        {
        }

        internal virtual void CreateSubList(BsonElement DataTokens)
        {
        }

        #region abstract
        internal abstract void GetModuleName(SparkleRepo VerticalRuler, Consts HasContent, int IntValue);
        internal abstract int ApplyMisfire();
        internal abstract FilterConfig ValidateSecret();
        public abstract ProviderTypes MaxRecursions { get; }
        internal abstract bool DefineCtors();
        #endregion
    }
    #endregion
}
