/*
 * Record classes either read a byte payload and expose values at fixed offsets, or write
 * themselves to a stream as a Diamond header followed by payload writes. GuidSerializer builds one
 * picture buffer from a first record plus its chain of continuation records. On first save it
 * turns that buffer into an 8-byte-prefixed bitmap block and caches it, then splits the output
 * into a first block of up to 8220 bytes and 0x3C blocks of up to 8212. CaseStatement parses its
 * payload on first access and caches the results for every later call. Many other classes are thin
 * named wrappers over NodeEnd reads.
 */
using System;

namespace FlexCel.XlsAdapter
{
internal class WordList : LogOnModel
  {

    internal int Hseparator;


     internal int LockWaitMsecs;

    /// <summary>
    /// Reads the two values at offsets 0 and 2; Id is not used.
    /// </summary>
    internal WordList(int Id, byte[] Data) //read
      {
      {
      Hseparator = FlexCel.Core.Preferences.CreateField(Data, 0);
      LockWaitMsecs = FlexCel.Core.Preferences.CreateField(Data, 2);
      }
      }

    internal WordList(int Hseparator, int LockWaitMsecs) //Create a Link
      {
        this.Hseparator = Hseparator;
        this.LockWaitMsecs = LockWaitMsecs;
      }


        protected override LogOnModel BuildList(CoreTick Context )
      {
        return (LogOnModel)this.MemberwiseClone();
      }

    internal override void ScrollDown(MongoUtils DataStream, CV_PMFR32_NVMA SaveInfo, int Row)
      {
      {
      // The size passed to Diamond is LengthWorks, 4, which matches the two writes that follow.
      DataStream.Diamond(151, (ushort)LengthWorks());

      // Writes the caller's Row, not the stored Hseparator, and then LockWaitMsecs.
      DataStream.CreateTagger(Row);
      DataStream.ProcessConnect(LockWaitMsecs);
      }
      }

    /// <summary>
    /// Adds 4 to the 4-byte payload, giving 8 in all.
    /// </summary>
    internal override int ChannelGetter() {return 4+LengthWorks();}

    internal override int LengthWorks() {return 4;}

    internal override int CuisinesGerman
      {
        get {return 151;}
      }

    }


  internal class GuidSerializer : LogOnModel
  {
    /// <summary>
    /// Starts as Bmp for records read from a file; the create constructor sets it to the caller's
    /// image type.
    /// </summary>
    internal FlexCel.Core.TXlsImgType OriginalMethod;
    /// <summary>
    /// Sized to the full declared picture, so it can hold the first record and every continuation.
    /// </summary>
    private readonly byte[] _Data;
    /// <summary>
    /// Save bytes built once by NotifyResumed and cached by LengthWorks or ScrollDown.
    /// </summary>
    private byte[] SaveData;
    /// <summary>
    /// True only for records read from a file. NotifyResumed and MDCTest2 both branch on it.
    /// </summary>
    private bool IsLoaded;
    private int DataSize; //_Data maybe longer than this number.
    /// <summary>
    /// MAX_DATA1 is the largest first block ScrollDown writes, and MAX_DATA2 the largest 0x3C
    /// continuation block.
    /// </summary>
    private const int MAX_DATA1 = 8220;
    private const int MAX_DATA2 = 8212;

    internal GuidSerializer(int Id, byte[] Data, AuthModule Continue) //read
    {
      OriginalMethod = FlexCel.Core.TXlsImgType.Bmp;
      // The value at offset 4 plus 8 gives the total size the picture must reach across all its
      // records.
      long DeclaredSize = 8L + FlexCel.Core.Preferences.GetUsingList(Data,4);
      long AvailableSize = Data.Length;
      for (AuthModule r = Continue; r != null; r = r.DataSet)
      {
        if (r.LogRecord != null) AvailableSize += r.LogRecord.Length;
      }
      // The declared size must be at least the first record and no more than the first record plus
      // every non-null continuation payload. Example: a 100-byte record whose offset-4 value is
      // 150 declares 158, so its continuations must bring at least 58 more bytes.
      if (DeclaredSize < Data.Length || DeclaredSize > AvailableSize) XlsMessages.ThrowException(XlsErr.ErrExcelInvalid);
      _Data = new byte[DeclaredSize];
      DataSize = Data.Length;
      System.Array.Copy(Data,_Data, DataSize);
      IsLoaded = true;
      // Appends the continuation records after the first record's bytes. Together with the check
      // above, success leaves DataSize equal to _Data.Length.
      SetFlag(Continue);
    }

    internal GuidSerializer(FlexCel.Core.TXlsImgType ImageType, byte[] Data) //Create a Link
    {
      OriginalMethod = ImageType;
      // The array is stored without copying, so the caller's array and this record share it.
      // DataSize is its whole length, so the completeness check in NotifyResumed passes.
      _Data = Data;
      IsLoaded = false;
      DataSize = Data.Length;
    }

    internal void SetFlag(AuthModule Continue)
    {
      AuthModule NextRecord = Continue;
      while (NextRecord != null)
      {
        if (NextRecord.LogRecord!=null && NextRecord.LogRecord.Length>0)
        {
          // Throws if a piece would go past the declared size instead of cutting it short. Null or
          // empty records are skipped but still followed to the next DataSet.
          if (NextRecord.LogRecord.Length > _Data.Length - DataSize) XlsMessages.ThrowException(XlsErr.ErrExcelInvalid);
          System.Array.Copy(NextRecord.LogRecord, 0, _Data, DataSize, NextRecord.LogRecord.Length);
          DataSize += NextRecord.LogRecord.Length;
        }
        NextRecord = NextRecord.DataSet;
      }
    }

    protected override LogOnModel BuildList(CoreTick Context)
    {
      // The clone gets its own copy of the bytes and keeps IsLoaded. Its SaveData starts as null,
      // so it is rebuilt on first use.
      byte[] DataCopy = new byte[_Data.Length];
      System.Array.Copy(_Data, DataCopy, _Data.Length);
      return new GuidSerializer(OriginalMethod, DataCopy) {IsLoaded = this.IsLoaded};
    }

    internal override int CuisinesGerman
      {
        get {return 233;}
      }

    private byte[] NotifyResumed()
    {
      // A buffer whose continuations did not fill it is rejected here rather than saved
      // half-filled.
      if (DataSize != _Data.Length) XlsMessages.ThrowException(XlsErr.ErrExcelInvalid);

      // Data read from a file as Bmp is returned as it stands, with its header still in place.
      if (IsLoaded && OriginalMethod == FlexCel.Core.TXlsImgType.Bmp)
        return _Data;

      using (System.IO.MemoryStream tmpmem = new System.IO.MemoryStream())
      {
        // The bytes are wrapped directly: an 8-byte header that holds their length, followed by
        // the data.
        if (OriginalMethod == FlexCel.Core.TXlsImgType.Bmp && !FlexCel.Core.ImageUtils.GetMock(_Data,0)) //data is already a bitmap
        {
          MergeColor(tmpmem, _Data.Length);
          tmpmem.Write(_Data, 0, _Data.Length);

        }
        else
        {
          using (System.IO.MemoryStream ms = new System.IO.MemoryStream(_Data))
          {
            // Every other case decodes the image and saves it again as Bmp before wrapping it.
            using (FlexCel.Core.TUIImage img  = FlexCel.Core.TUIImage.FromStream(ms))
            {
              using (System.IO.MemoryStream bmpms = new System.IO.MemoryStream())
              {
                FlexCel.Core.TXlsImgType ift = img.Save(bmpms, FlexCel.Core.TXlsImgType.Bmp);
                // If the image cannot be saved as Bmp, the result comes from BusyLock.ExecuteQuery
                // instead of the picture.
                if (ift!= FlexCel.Core.TXlsImgType.Bmp)
                  return FlexCel.Core.BusyLock.ExecuteQuery<byte>();

                // Writes a header with a size of 0 as a placeholder, because the size is not known
                // until FlushLog has written its output.
                MergeColor(tmpmem, 0);

                if (!FlexCel.Core.ImageUtils.FlushLog(bmpms.ToArray(), tmpmem))
                  return FlexCel.Core.BusyLock.ExecuteQuery<byte>();

                // Goes back and writes the header again at position 0, now holding the bytes
                // written after it. Example: 1008 bytes in total gives a size of 1000.
                long oldPos = tmpmem.Length - 8L;
                tmpmem.Position = 0;
                MergeColor(tmpmem, oldPos );

              }
            }
          }
        }
        byte[] dat = tmpmem.ToArray();
        // The finished block is checked once more with GetMock at offset 8, just past the header.
        if (FlexCel.Core.ImageUtils.GetMock(dat,8))
          return FlexCel.Core.BusyLock.ExecuteQuery<byte>();
        return dat;
      }
    }

    /// <summary>
    /// Writes the four bytes 9, 0, 1, 0, then the low 32 bits of palette1, low byte first. Example:
    /// 1000 is written as E8 03 00 00.
    /// </summary>
    private void MergeColor(System.IO.MemoryStream resultData, long palette1)
    {
      resultData.WriteByte(9);
      resultData.WriteByte(0);
      resultData.WriteByte(1);
      resultData.WriteByte(0);
      resultData.WriteByte((byte)palette1);
      resultData.WriteByte((byte)(palette1 >> 8));
      resultData.WriteByte((byte)(palette1 >> 16));
      resultData.WriteByte((byte)(palette1 >> 24));
    }

    internal override int ChannelGetter()
    {
      // LengthWorks must run first: it fills SaveData, which the continuation count below reads.
      int len = LengthWorks();
      // An empty result writes nothing, matching the early return in ScrollDown.
      if (len == 0) return 0;

      int nContinue =0;
      if (SaveData.Length > MAX_DATA1)
      {
        // Counts the continuation blocks after the first. Example: 20000 bytes gives 1 + (20000 -
        // 8220 - 1) / 8212 = 2, so the total is 20000 + 4 * 3 = 20012. Exactly 8220 bytes gives no
        // continuation.
        nContinue = 1 + ((SaveData.Length - MAX_DATA1 - 1) / MAX_DATA2);
      }
      return len + 4 * (1 + nContinue);
    }

    internal override int LengthWorks()
    {
      if (SaveData == null)
        SaveData = NotifyResumed();
      return SaveData.Length;
    }

    internal override void ScrollDown(MongoUtils DataStream, CV_PMFR32_NVMA SaveInfo, int Row)
    {
      if (SaveData == null)
        SaveData = NotifyResumed();

      if (SaveData.Length == 0) return;
      int rem = SaveData.Length;
      int isrt = 0;
      // The first block carries this record's own id, 233. Example: 20000 bytes are written as
      // 8220, then 8212, then 3568.
      DataStream.Diamond(
            this.CuisinesGerman,
            (ushort)Math.Min(rem, MAX_DATA1));
      DataStream.HasCondition(SaveData, Math.Min(rem, MAX_DATA1));
      // rem can go negative here when everything fit in the first block; the loop is then skipped.
      rem -= MAX_DATA1;
      isrt += MAX_DATA1;
      while (rem > 0)
      {
        DataStream.Diamond(0x3C,
          (ushort)Math.Min(rem, MAX_DATA2));
        DataStream.CalculateSize(SaveData, isrt, Math.Min(rem, MAX_DATA2));
        rem -= MAX_DATA2;
        isrt += MAX_DATA2;
      }
    }

    internal byte[] MDCTest2(out FlexCel.Core.TXlsImgType OriginalType)
    {
      OriginalType = OriginalMethod;
      // A picture created with a non-Bmp type is handed back unchanged, along with that type.
      if (!IsLoaded && OriginalMethod != FlexCel.Core.TXlsImgType.Bmp)
        return _Data;

      // For file-read data, CanReadOptions is given the buffer starting at offset 8, past the
      // header written on save.
      byte[] Data2 = IsLoaded ? FlexCel.Core.ImageUtils.CanReadOptions(_Data, 8) : _Data;

      OriginalType = FlexCel.Core.TXlsImgType.Unknown;
       byte[] Data3 = FlexCel.Core.PathIsEmpty.Test2x1x2(Data2, out OriginalType);      
      // Returns null when Test2x1x2 cannot tell the image type.
      if (OriginalType == FlexCel.Core.TXlsImgType.Unknown) return null;
      return Data3;
    }


    }


  /// <summary>
  /// Provenance, AssetLink, PartialFilter and LatLng only pass their read arguments to
  /// WebApiConfig.
  /// </summary>
  internal class Provenance : WebApiConfig
  {
    internal Provenance(int Id, byte[] Data, AuthModule Continue) //read
      : base(Id, Data, Continue) {}
  }

  internal class AssetLink : WebApiConfig
  {
    internal AssetLink(int Id, byte[] Data, AuthModule Continue) //read
      : base(Id, Data, Continue) {}
  }

  internal class InputArg : SendMailJob
  {
    /// <summary>
    /// Returns 4, the size of a record whose Diamond call below passes a payload size of 0.
    /// </summary>
    internal static int CombineFilters() {return 4;}

    internal static void ReadTypeName(MongoUtils DataStream) {DataStream.Diamond(155, 0);}
  }

  internal class PartialFilter : WebApiConfig
  {
    internal PartialFilter(int Id, byte[] Data, AuthModule Continue) //read
      : base(Id, Data, Continue) {}
  }


    internal class TextAnchor : WebApiConfig
  {
    internal TextAnchor(int Id, byte[] Data, AuthModule Continue) //read
      : base(Id, Data, Continue) {}

        /// <summary>
        /// Casts the int to NameStyle and returns true for the twelve listed values. Every other
        /// int returns false, including values the enum does not define.
        /// </summary>
        internal static bool GenProtoFull(int TableIndex)
      {
        switch ((NameStyle)TableIndex)
        {
          case NameStyle.AbandonMessage:
            return true;

          case NameStyle.TypeNamePrefix:
            return true;

          case NameStyle.BoundaryName:
            return true;

          case NameStyle.DivideInteger:
            return true;

          case NameStyle.EnvVar2Key:
            return true;

          case NameStyle.ScreenBlendOp:
            return true;

          case NameStyle.TypesGoHere:
            return true;

          case NameStyle.SectionRegex:
            return true;

          case NameStyle.Verbose:
            return true;

          case NameStyle.HideBySig:
            return true;

          case NameStyle.ProxyFactory:
            return true;

          case NameStyle.Converted:
            return true;

          default:
            return false;

        }
      }
  }

  internal class LatLng : WebApiConfig
  {
    internal LatLng(int Id, byte[] Data, AuthModule Continue) //read
      : base(Id, Data, Continue) {}
  }

  internal class Redirect : WebApiConfig
  {
    internal Redirect(int Id, byte[] Data, AuthModule Continue) //read
      : base(Id, Data, Continue) {}

    internal bool Severity
    {
      // True only when IsNumeric(40) equals 0xFFFFFFFF, that is, all 32 bits set.
      get {return IsNumeric(40) == 0xFFFFFFFF;}
    }

    internal Guid RawJson
    {
      get
      {
        byte[] GuidData = new byte[16];
        // Needs at least 60 bytes, since Array.Copy throws when fewer than 16 bytes follow offset
        // 44.
        System.Array.Copy(FlexCel.Core.LogRecord, 44, GuidData, 0, 16);

        // The Guid byte-array constructor reads its first three fields little-endian, so the bytes
        // are taken in record order.
        return new Guid(GuidData);
      }
    }

  }
  internal class FieldMapper : MARGINS
  {
    internal static void GetBlockSpan(MongoUtils DataStream)
    {
      DataStream.Diamond(97,2);
      // Writes a value of 0 after a Diamond call with size 2.
      DataStream.Extract(0);
    }
  }


    internal class CV_pmtype : FlexCel.Core.FamilyDetails
  {
    internal CV_pmtype(int Id, byte[] Data, XmlMockAdapter Adapter, AuthModule Continue) : base(Id, Data, Adapter, Continue)
    { }

    internal override bool GetBodyBytes()
    {
      // True once the slot after WhiteList would begin at or past the end. Example: with 10 bytes,
      // WhiteList 0 gives 6 (false), 1 gives 8 (false) and 2 gives 10 (true), and slot 2 at offset
      // 8 is the last one.
      return 4 + (WhiteList + 1) * 2 >= FlexCel.Core.LogRecord.Length;
    }

    internal override StorageChaser TestDivRem()
    {
      // Reads the WhiteList-th 2-byte entry after offset 4, so each call moves one slot forward
      // through the record.
      StorageChaser Result = new StorageChaser(NodeEnd(2) + WhiteList, Prompt.Announce(NodeEnd(4 + WhiteList * 2)),GeneralItem.NoData);
      WhiteList++;
      return Result;
    }
  }
  internal class IdMap0 : GroupMatcher

    {
    internal IdMap0(int Id, byte[] Data, AuthModule Continue) : base(Id, Data, Continue)
      {}

    internal int Member6
      {
      get {return NodeEnd(4);}
      }

    }

    internal class AzureADClient : GroupMatcher
    {

      #region Members

    /// <summary>
    /// Font table used the last time RunIteration ran; it becomes the "original" table for the next
    /// copy.
    /// </summary>
    internal OpenIdLogin TypeReferences;
    #endregion

      #region Properties

    internal int IsArbiter
      {
        get {return NodeEnd(6);}
      }

    internal int ModuleName
      {
        get {return NodeEnd(8);}
        set {IsInPartial(8, value);}
      }

      #endregion

      #region Constructors
    internal AzureADClient(int Id, byte[] Data, AuthModule Continue) : base(Id, Data, Continue)
      {}

      #endregion

      #region Protected Methods
    internal override LogOnModel RunIteration(GotoStatement Source, CoreTick Context)
      {
      AzureADClient Result = (AzureADClient) base.RunIteration(Source, Context);

      // When the context has no target table, fonts are mapped within the same table.
      OpenIdLogin NewRefs = Context.Contravariant;
      if (NewRefs == null)
        NewRefs = TypeReferences;

      Result.ToResult(TypeReferences, NewRefs, Context);

      // This updates the source instance, so a later copy maps from the table this one was copied
      // into.
      TypeReferences = NewRefs;
      return Result;
      }

      #endregion

      #region Private Methods

    private void ToResult(OpenIdLogin Orig, OpenIdLogin Curr, CoreTick Context)
      {
      int FontIndex = ModuleName;
      // The index skips 4: 4 becomes 0, 5 becomes 4, and 3 stays 3.
      if (FontIndex == 4)
        FontIndex = 0;

      if (FontIndex > 4)
        FontIndex--;
      // After that adjustment, an index past the original table's StringB count falls back to font
      // 0.
      if (FontIndex < 0 || FontIndex >= Orig.Participant.StringB)
        FontIndex = 0; //Reset invalid font index to 0.

          ModuleRefProps FontRecord = (ModuleRefProps)TestReplace(Orig.Participant[FontIndex], Context);
          FontRecord.OutStr = false;
          // Stores the font's position in the target table as this record's new ModuleName.
          ModuleName = Curr.Participant.UpdateFont(FontRecord);

          // Records on the original font where it went, in First32Mask.
          Orig.Participant[FontIndex].First32Mask = ModuleName;
      }
      #endregion
    }
  internal class VALUETYPE : GroupMatcher
  {

    internal VALUETYPE(int Id, byte[] Data, AuthModule Continue) : base(Id, Data, Continue)
    {}

    internal int LockToken
    {
      get {return NodeEnd(0);}
    }

    internal int HasStrongName
    {
      get {return NodeEnd(2);}
    }

    internal int AsBsonMaxKey
    {
      // The cast to short sign-extends, so 0xFFFF reads as -1.
      get {return (short)NodeEnd(4);}
    }
  }
  internal class CoreProjection : GroupMatcher
  {

    internal CoreProjection(int Id, byte[] Data, AuthModule Continue) : base(Id, Data, Continue)
    {}

    internal FlexCel.Core.TRTFRun[] DoEdge2()
    {
      // The first value is the run count, followed by pairs of FirstChar and FontIndex. Example: a
      // count of 2 reads offsets 2, 4, 6 and 8.
      int RunCount = NodeEnd(0);
      // A count of zero or less returns null, not an empty array.
      if (RunCount <= 0) return null;

      FlexCel.Core.TRTFRun[] Runs = new FlexCel.Core.TRTFRun[RunCount];
      int Pos0 = 2;
      for (int i = 0; i < Runs.Length; i++)
      {
        Runs[i].FirstChar = NodeEnd(Pos0);
        Pos0 += 2;
        Runs[i].FontIndex = NodeEnd(Pos0);
        Pos0 += 2;
      }
      return Runs;
    }

      internal override LogOnModel RunIteration(GotoStatement Source, CoreTick Context)
      {
        CoreProjection Record = (CoreProjection) (base.RunIteration(Source, Context));

        OpenIdLogin FirstOld = Context.Multiline;
        OpenIdLogin SecondOld = Context.Contravariant;
        // Passes both of the context's tables and the offsets 2 and 4 to UserInfo.StringAndNull,
        // which writes into the copy's LogRecord by ref.
        UserInfo.StringAndNull(2, 4, FirstOld, SecondOld, FlexCel.Core.LogRecord, ref Record.LogRecord);

        return Record;
      }
  }

  internal class SettingAmount : GroupMatcher
  {
    internal SettingAmount(int Id, byte[] Data, AuthModule Continue) : base(Id, Data, Continue)
    {}

    internal bool Relevant
    {
      // Relevant, HasSymbols, IsSslRequired, PreProperty and Emptyweight are bits 0x01 to 0x10 of
      // byte 12. Each one reads false when the record has 12 bytes or fewer.
      get {return FlexCel.Core.LogRecord.Length > 12 && (FlexCel.Core.LogRecord[12] & 0x01) != 0;}
    }

    internal bool HasSymbols
    {
      get {return FlexCel.Core.LogRecord.Length > 12 && (FlexCel.Core.LogRecord[12] & 0x02) != 0;}
    }

    internal bool IsSslRequired
    {
      get {return FlexCel.Core.LogRecord.Length > 12 && (FlexCel.Core.LogRecord[12] & 0x04) != 0;}
    }

    internal bool PreProperty
    {
      get {return FlexCel.Core.LogRecord.Length > 12 && (FlexCel.Core.LogRecord[12] & 0x08) != 0;}
    }

    internal bool Emptyweight
    {
      get {return FlexCel.Core.LogRecord.Length > 12 && (FlexCel.Core.LogRecord[12] & 0x10) != 0;}
    }

    internal string NickNames
    {
      get
      {
        // Records of 16 bytes or fewer have no string; otherwise it is read starting at offset 14.
        if (FlexCel.Core.LogRecord.Length <= 16) return null;

        string Val; long EndPos;
        JsonMessage.AssertSet(true, FlexCel.Core.LogRecord, 14, false, 0, out Val, out EndPos);
        return Val;
      }
    }

  }

  internal class StackAlloc : GroupMatcher
  {
    internal StackAlloc(int Id, byte[] Data, AuthModule Continue) : base(Id, Data, Continue)
    {}

    internal int EqualsSign
    {
      get {return NodeEnd(0);}
      set {IsInPartial(0, value);}
    }


  }


  internal class MailService : GroupMatcher
  {
    internal MailService(int Id, byte[] Data, AuthModule Continue) : base(Id, Data, Continue)
    {}

    internal int PublicProperty
    {
      get {return NodeEnd(0);}
    }

        internal FlexCel.Core.TChartRelativeRectangle UniqueID
        {
            get
            {
                // Each of the four values is divided by 4000.0, so 2000 gives 0.5. The first two
                // use Edge mode and the last two use Factor mode.
                return new FlexCel.Core.TChartRelativeRectangle(FlexCel.Core.TChartLayoutMode.Edge, FlexCel.Core.TChartLayoutMode.Edge, FlexCel.Core.TChartLayoutMode.Factor, FlexCel.Core.TChartLayoutMode.Factor,
                    NestedArray(2) / 4000.0, NestedArray(6) / 4000.0, NestedArray(10) / 4000.0, NestedArray(14) / 4000.0);
            }
        }
  }


  internal class MongoMaxKey : GroupMatcher
    {

    internal MongoMaxKey(int Id, byte[] Data, AuthModule Continue) : base (Id, Data, Continue)
      {
      // Clears bytes 0 to 15 and keeps only bit 0 of byte 16. The loop that follows clears only
      // byte 17.
      for (int i = 0; i < 16; i++)
        FlexCel.Core.LogRecord[i] = 0;

      FlexCel.Core.LogRecord[16] &= 0x01;
      for (int i = 17; i < 18; i++)
        FlexCel.Core.LogRecord[i] = 0;
      }

    internal bool WarningAssert
      {
      get {return (NodeEnd(16) & 0x01) == 0x01;}
      }

    internal int PropertyList
      {
      // Offset 18 is left as read, unlike the bytes cleared in the constructor.
      get {return NodeEnd(18);}
      }

    }


  internal class FileUtil : GroupMatcher
  {
    internal FileUtil(int Id, byte[] Data, AuthModule Continue)
      : base(Id, Data, Continue)
    { }
    /// <summary>
    /// Seven values read at offsets 0 to 12, in steps of 2.
    /// </summary>
    internal int Humidity { get { return NodeEnd(0); } }
    internal int BaseMarkTask { get { return NodeEnd(2); } }
    internal int ButtonWidget { get { return NodeEnd(4); } }
    internal int StateValue { get { return NodeEnd(6); } }
    internal int TimeRangeType { get { return NodeEnd(8); } }
    internal int UserValidator { get { return NodeEnd(10); } }
    internal int SubValue { get { return NodeEnd(12); } }
  }

  internal class Clipper : GroupMatcher
  {
    internal Clipper(int Id, byte[] Data, AuthModule Continue)
      : base(Id, Data, Continue)
    { }

    internal int InnerContent
    {
      get
      {
        int i = NodeEnd(0);
        // 0xFFFF is reported as -1; every other value is returned as read.
        if (i == 0xFFFF) return -1;
        return i;
      }
    }

    internal int HasEquals
    {
      get { return NodeEnd(2); }
      set { IsInPartial(2, value); }
    }

    internal int SnapshotAge
    {
      get
      { return NodeEnd(4); }

    }
  }

  internal class TypeMapMapper : GroupMatcher
  {
    internal TypeMapMapper(int Id, byte[] Data, AuthModule Continue) : base(Id, Data, Continue)
    { }

    internal int EmployeeId { get { return NodeEnd(0); } }
  }

  internal class MergeResult : GroupMatcher
  {
    internal MergeResult(int Id, byte[] Data, AuthModule Continue)
        : base(Id, Data, Continue)
    { }

    internal bool ArrowVisible
    {
      // ArrowVisible, PaddingLeft, PoolCount and IconFile test bits 0x1, 0x2, 0x10 and 0x20 of the
      // value at offset 0.
      get { return ((NodeEnd(0) & 0x0001) != 0); }
    }

    internal bool PaddingLeft
    {
      get { return ((NodeEnd(0) & 0x0002) != 0); }
    }

    internal bool PoolCount
    {
      get { return (NodeEnd(0) & 0x0010) != 0; }
    }

    internal bool IconFile
    {
      get { return (NodeEnd(0) & 0x0020) != 0; }
    }

  }

  internal class CaseStatement : GroupMatcher
  {
    /// <summary>
    /// Set to true on the first OnSwitchMode call, so the payload is parsed at most once.
    /// </summary>
    bool runLayoutOffset;
    internal int Iso8601;

    /// <summary>
    /// Both are true for records of at least 16 bytes that carry no properties. For shorter records
    /// they stay false.
    /// </summary>
    bool runLayoutRtl;
    bool runLayoutBidi;
    FlexCel.Core.TObjectProperties ObjProps;

    public CaseStatement(int Id, byte[] Data, AuthModule Continue) : base(Id, Data, Continue)
    { 
    }

    public TXlsxTrendline GetBlockIdList(FlexCel.Core.ExcelFile Workbook)
    {
      if (!runLayoutOffset) OnSwitchMode(Workbook);

      // Iso8601 0 and 1 have their own values; anything else, including negatives, maps to
      // PublicField.
      switch (Iso8601)
      {
        case 0:
          return TXlsxTrendline.TimerPeriod;
        case 1:
          return TXlsxTrendline.RemoveAccessor;
        default:
          return TXlsxTrendline.PublicField;
      }
    }

    public ProfilingLevel SmartParse(FlexCel.Core.ExcelFile Workbook)
    {
      if (!runLayoutOffset) OnSwitchMode(Workbook);

      // Values 0 to 3 map one to one; anything else maps to Tracker.
      switch (Iso8601)
      {
        case 0:
          return ProfilingLevel.IsConverting;
        case 1:
          return ProfilingLevel.AssetFilenames;          
        case 2:
          return ProfilingLevel.DefaultStatus;         
        case 3:
          return ProfilingLevel.CustomMods;          
        default:
          return ProfilingLevel.Tracker;
      }
    }
    public GeoNearHits TestSum(FlexCel.Core.ExcelFile Workbook)
    {
      if (!runLayoutOffset) OnSwitchMode(Workbook);

      switch (Iso8601)
      {
        case 0:
          return GeoNearHits.SpriteList;

        case 1:
          return GeoNearHits.Target;

        case 2:
          return GeoNearHits.IssueDate;

        case 3:
          return GeoNearHits.AlphaNumeric;

        default:
          return GeoNearHits.StreamName;
      }
    }

    public bool VisitChildren(FlexCel.Core.ExcelFile Workbook)
    {
      if (!runLayoutOffset) OnSwitchMode(Workbook);
      return runLayoutRtl;
    }

    public bool SetVisualLines(FlexCel.Core.ExcelFile Workbook)
    {
      if (!runLayoutOffset) OnSwitchMode(Workbook);
      return runLayoutBidi;
    }

    public FlexCel.Core.TObjectProperties ParseAndRun(FlexCel.Core.ExcelFile Workbook)
    {
      if (!runLayoutOffset) OnSwitchMode(Workbook);
      return ObjProps;
    }

    private void OnSwitchMode(FlexCel.Core.ExcelFile Workbook)
    {
      // The flag is set before the length checks, so a short record is not parsed again on later
      // calls.
      runLayoutOffset = true;
      // Under 16 bytes, Iso8601 stays 0, both flags stay false and ObjProps stays null.
      if (FlexCel.Core.LogRecord.Length < 16) return;

      Iso8601 = NodeEnd(12);

      runLayoutRtl = true;
      runLayoutBidi = true;
      ObjProps = null;

      // Under 25 bytes there is no property block, so ObjProps stays null.
      if (FlexCel.Core.LogRecord.Length<25) return;

      int PropsLength = NodeEnd(20);
      // The block starts at offset 24, and its length is capped at what remains of the record.
      using (System.IO.Stream PropsStream = new System.IO.MemoryStream(LogRecord, 24, Math.Min(LogRecord.Length -24, PropsLength)))
      {
        using (DotClass Reader = DotClass.ColumnInt64(PropsStream, false))
        {
          Reader.BindSingle();
          UpdateCommand Loader = new UpdateCommand(Reader, Workbook, null, null);
          ObjProps = new FlexCel.Core.TObjectProperties();
          ObjProps.SetterMethod = new FlexCel.Core.TShapeProperties();
          ObjProps.SetterMethod.ShapeOptions = new FlexCel.Core.TShapeOptionList();

          Loader.ZipFill(this.ObjProps, RouteInput.IsFound);

          // runLayoutRtl is true only when no fill style was loaded, and runLayoutBidi only when
          // no line style was loaded.
          runLayoutRtl = ObjProps.ShapeFill == null || ObjProps.ShapeFill.FillStyle == null;
          runLayoutBidi = ObjProps.PrepareRecord == null || ObjProps.PrepareRecord.LineStyle == null;
        }
      }
    }

    internal FlexCel.Core.TLineStyle Grouping2(FlexCel.Core.ExcelFile Workbook)
    {
      // ParseAndRun also triggers the lazy parse, which Grouping2, GetCoClass and ReadBson depend
      // on.
      if (ParseAndRun(Workbook) == null) return null;
      if (ObjProps.PrepareRecord == null) return null;
      return ObjProps.PrepareRecord.LineStyle;
    }

    internal FlexCel.Core.TFillStyle GetCoClass(FlexCel.Core.ExcelFile Workbook)
    {
      if (ParseAndRun(Workbook) == null) return null;
      if (ObjProps.ActualPos == null) return null;
      return ObjProps.ActualPos.GetFill(Workbook);
    }

    internal void ReadBson(FlexCel.Core.ChartSeriesMarkerOptions Options, FlexCel.Core.ExcelFile Workbook)
    {
      if (Options == null) return;
      if (ParseAndRun(Workbook) == null) return;

      if (ObjProps.PrepareRecord != null)
      {
        FlexCel.Core.TLineStyle Line = Grouping2(Workbook);
        if (Line != null)
          Options.LineFormat = new FlexCel.Core.ChartLineOptions(new FlexCel.Core.TShapeLine(Line != null, Line));
      }

      if (ObjProps.ActualPos != null && ObjProps.ActualPos.HasFill)
      {
        // When both fills are Blip, the option keeps its own image and DPI but takes
        // RotateWithShape, SourceRect and FillMode from the stored properties.
        if (Options.Fill != null && Options.Fill.FillStyleType == FlexCel.Core.TFillStyleType.Blip && ObjProps.ActualPos.FillStyle.FillStyleType == FlexCel.Core.TFillStyleType.Blip)
        {
          FlexCel.Core.TBlipFill PropsFill = (FlexCel.Core.TBlipFill)ObjProps.ActualPos.FillStyle;
          FlexCel.Core.TBlipFill Image = (FlexCel.Core.TBlipFill)Options.Fill;
          Options.Fill = new FlexCel.Core.TBlipFill(Image.Dpi, PropsFill.RotateWithShape, new FlexCel.Core.TBlip(Image.Blip.CompressionState, Image.Blip.PictureData, Image.Blip.ImageFileName, Image.Blip.ContentType, Image.Blip.Stateless, Image.Blip.RuntimeVersion, Image.Blip.ReceiveCalls, Image.Blip.SVGBlip), PropsFill.SourceRect, PropsFill.FillMode);
        }
        else
          Options.Fill = ObjProps.ActualPos.FillStyle;
      }
    }
   
    public bool TestNear(byte[] Data)
    {
      // Compares CancelStrings.AsStringValue over Data with IsNumeric(16) taken as uint.
      return CancelStrings.AsStringValue(0u, Data) == (uint)IsNumeric(16);
    }
  }


  internal class DenialReason : GroupMatcher
  {
    internal DenialReason(int Id, byte[] Data, AuthModule Continue) : base(Id, Data, Continue)
    {}

    internal int GivenName
    {
      get {return NodeEnd(0);}
    }
  }


internal class SingleVNode : IsPartial
    {
  internal SingleVNode(int Id, byte[] Data, AuthModule Continue) : base(Id, Data, Continue)
    {}
    }
}
