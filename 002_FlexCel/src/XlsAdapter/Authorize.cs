/*
 * Reads a compound file held in a stream and can also rewrite it. The constructor parses the
 * header, the sector table (FAT), the mini sector table and the root directory entry. Callers
 * select one entry by bare name or by a '\0'-separated path and read it sequentially through
 * SwapSides. OpenIfClosed switches to write mode: it copies every other sector into a new stream,
 * rebuilds the FAT in write order and leaves the selected entry empty. The write methods then
 * append to that entry, and Dispose pads it, patches its directory record and writes the header,
 * DIFAT and FAT. GetCref instead copies one storage subtree into a new standalone file. Most
 * members throw ObjectDisposedException once Dispose has run.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using FlexCel.Core;
using System.Diagnostics.CodeAnalysis;

namespace FlexCel.XlsAdapter
{
    /// <summary>
    /// Holds one parsed compound file and a cursor on one selected entry; after OpenIfClosed the
    /// same object owns the output stream instead of the input one.
    /// </summary>
    internal class Authorize : IDisposable, OemSymbol
    {
	    /// <summary>
	    /// Set when the header parser reports DestWithList; then nothing else is loaded and the
	    /// stream is rewound to where it started, so callers must check it before using any other
	    /// member.
	    /// </summary>
	    internal bool ShortInlineI;
	    /// <summary>
	    /// Object name reported by each ObjectDisposedException thrown here.
	    /// </summary>
	    private readonly string CloudAnonSync = "TOle2File";
	    /// <summary>
	    /// Stream that all sector reads and writes go to; OpenIfClosed replaces it with the output
	    /// stream.
	    /// </summary>
	    private Stream DirtyBaseText;
	    /// <summary>
	    /// Parsed header. As used below, Signed is the sector size, StateExpandUp the sector shift,
	    /// EnumProperty and OpenMethods the mini sector size and shift, IsConvertable the size
	    /// below which entries are read through mini sectors, and ServerCount and TypeElements the
	    /// first directory and mini table sectors.
	    /// </summary>
	    private readonly SnippetType FdPublic;

    /// <summary>
    /// Sector chain table: ReadInt32(n) gives the sector after n, GetMessageImpl(start, k) walks k
    /// steps. After OpenIfClosed its Count is the number of sectors copied, which is also where the
    /// selected entry's data begins.
    /// </summary>
    private UshortParser ZipCodePrompt;
    /// <summary>
    /// Mini sector chain table, read once by the constructor; CreateTextRun maps a chain start and
    /// an ordinal to a mini sector number, GetMotion gives the next one.
    /// </summary>
    private readonly FetchResponse IdName;

    /// <summary>
    /// Sector reader bound to FdPublic and DirtyBaseText; rebuilt whenever DirtyBaseText is
    /// replaced.
    /// </summary>
    private StopReader ColumnWidths;
    /// <summary>
    /// Root directory record (entry 0); its DataPath starts the chain that holds every mini sector.
    /// Set to null in write mode, where mini sector reads no longer apply.
    /// </summary>
    private JsonScanner CustomId;
    /// <summary>
    /// Optional write transform: when ClientCorrId is set, the write methods pass data through it
    /// with the current written size and the last record length in EmSize.
    /// </summary>
    private readonly BindingAuto TopicPrompt;
    private bool Spinner;										// Object has been disposed.
    private JsonScanner IoIncomplete;				//The entry we are dealing with now.
    /// <summary>
    /// Only used in read mode; in write mode the entry's own size field tracks the offset instead.
    /// </summary>
    private long NNumberOfLinks;						//The position we are in inside this entry...
    /// <summary>
    /// True once OpenIfClosed has switched to writing; read members then throw and write members
    /// start to work.
    /// </summary>
    private bool IsParameter;

	//Reads the OLE file and gets a stream that you can read from.
    internal Authorize(Stream BlockStack): this(BlockStack, false)
    {        
    }
    /// <summary>
    /// Absolute offset in the output stream of the selected entry's 128-byte directory record,
    /// found by OpenIfClosed and used by Dispose to patch the final size and start; -1 until then.
    /// </summary>
    private long UsingCounts = -1;
    /// <summary>
    /// Parses in a fixed order: the chain tables are located through the header, and the root
    /// record read by ForceAbort must exist before any mini sector read. IsAlive is passed straight
    /// to the header parser.
    /// </summary>
    internal Authorize(Stream MyCookie, bool IsAlive)
    {
	    DirtyBaseText = MyCookie;
	    // Remembered so the stream can be rewound when the header check rejects it.
	    var MyAgent = MyCookie.Position;

	    FdPublic = new SnippetType(DirtyBaseText, IsAlive);
	    if (FdPublic.DestWithList) 
	    {
	    	ShortInlineI = true;
	    	DirtyBaseText.Position = MyAgent;
	    	return;
	    }
	    ZipCodePrompt = UshortParser.ReadDocument(FdPublic, DirtyBaseText);
	    IdName = FetchResponse.DeclineEvent(FdPublic, DirtyBaseText, ZipCodePrompt);
	    CustomId = ForceAbort();
	    ColumnWidths = new StopReader(FdPublic, DirtyBaseText);
	    TopicPrompt = new BindingAuto(null);
    }


    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Finalises a written entry at most once; Spinner is set after AnalyzeMethod so that
    /// AnalyzeMethod's own disposed check still passes. With disposing false nothing happens.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
        if (disposing && !Spinner)
        {
            AnalyzeMethod();
            Spinner = true;
        }
    }

    /// <summary>
    /// Exposes the write transform so callers can set its ClientCorrId and EmSize.
    /// </summary>
    public BindingAuto IsInstance {get {return TopicPrompt;}}

    /// <summary>
    /// Flat lookup that ignores the tree: scans every 128-byte record of every directory sector in
    /// chain order and returns a copy of the first whose name matches ignoring case, or null at the
    /// end of the chain. With 512-byte sectors each sector holds records at offsets 0, 128, 256 and
    /// 384.
    /// </summary>
    internal JsonScanner InSearch3(string KeysPerIndex)
    {
	    if (Spinner) throw new ObjectDisposedException(CloudAnonSync);
    	
	    byte[] HistId = new byte[FdPublic.Signed];
	    long NodeName = FdPublic.ServerCount;

	    // 0xFFFFFFFE ends a sector chain, here and in every chain loop below.
	    while (NodeName != 0xFFFFFFFE)
	    {
	    	DirtyBaseText.Seek(FdPublic.OnPreRender(NodeName), SeekOrigin.Begin);
	    	DirtyBaseText.OpenScope(HistId, 0, HistId.Length, false);
	    	
	    	for (int i = 0; i < (int)FdPublic.Signed; i += 128)
		    {
			    if (string.Equals(JsonScanner.RunWithTimeout(HistId, i), KeysPerIndex, StringComparison.OrdinalIgnoreCase))
			    {
				    byte[] Finally = new byte[128];
				    Array.Copy(HistId, i, Finally, 0, Finally.Length);
				    return new JsonScanner(Finally);
			    }
		    }
		    NodeName = ZipCodePrompt.ReadInt32(NodeName);
	    }
	    return null;
    }

	/// <summary>
	/// Path lookup: returns the record of the entry TestMapReduce finds, or null; the tree it
	/// builds is discarded.
	/// </summary>
	internal JsonScanner ToInt32(string IsRuntime)
	{
		LiftedNull Vendors;
		ReplyMessage FilterName = TestMapReduce(IsRuntime, out Vendors);
		if (FilterName == null) return null;
		return FilterName.DayOfMonth0;
	}

	/// <summary>
	/// Resolves a path like "\0A\0B": the first character is skipped and the rest split on '\0', so
	/// the first component must name the root entry (index 0) and each later one a child of the
	/// previous. It also hands back the whole tree for callers that walk or rewrite it. An empty
	/// path returns null and leaves the tree null.
	/// </summary>
	internal ReplyMessage TestMapReduce(string Secondaries, out LiftedNull RawUrl)
	{
	   RawUrl = null;

	   if (Spinner) throw new ObjectDisposedException(CloudAnonSync);
       if (Secondaries.Length < 1) return null;


	   // True makes every node keep its own copy of its 128-byte record, which GetCref later
	   // modifies and writes out.
	   RawUrl = ShowInTopPane(true);

	   string[] Directory = Secondaries.Substring(1).Split('\0');

	   return LShiftLong(RawUrl, RawUrl[0], Directory, 0);
	}

	/// <summary>
	/// Depth-first search for component Bodychassis at Existing and through its two same-level
	/// links (CursorNotFound, BottomFlag). On a name match it returns the node if this was the last
	/// component, else continues into the child link (TimeProvider) with the next component.
	/// Same-level links are searched exhaustively, not by name order. A match with no child ends
	/// with null instead of trying other nodes.
	/// </summary>
	private ReplyMessage LShiftLong(LiftedNull IsOver9000, ReplyMessage Existing, string[] IsBsonNull, int Bodychassis)
	{
	   if (Bodychassis >= IsBsonNull.Length) return null;

       if (string.Equals(Existing.SizeOf, IsBsonNull[Bodychassis], StringComparison.OrdinalIgnoreCase))
	   {
	   	  if (Bodychassis == IsBsonNull.Length - 1)
		  {
		  	return Existing;
		  }
		  if (Existing.TimeProvider < 0) return null;
		  return LShiftLong(IsOver9000, IsOver9000[Existing.TimeProvider], IsBsonNull, Bodychassis + 1);
	   }

	   if (Existing.CursorNotFound >= 0)
	   {
	   	  ReplyMessage ItemsInvolved = LShiftLong(IsOver9000, IsOver9000[Existing.CursorNotFound], IsBsonNull, Bodychassis);
	   	  if (ItemsInvolved != null) return ItemsInvolved;
	   }

	   if (Existing.BottomFlag >= 0)
	   {
	   	  ReplyMessage PreviousInstance = LShiftLong(IsOver9000, IsOver9000[Existing.BottomFlag], IsBsonNull, Bodychassis);
	   	  if (PreviousInstance != null) return PreviousInstance;
	   }
	   return null;
	}

	/// <summary>
	/// Pre-order walk that collects the path of every entry of type RedBranch.FindLoops. Following
	/// the child link extends the prefix with the current name, while same-level links keep it. The
	/// results therefore have the shape TestMapReduce accepts, e.g. a stream "S" under root "R"
	/// gives "\0R\0S". Out-of-range indexes are ignored.
	/// </summary>
	private void SendChange(LiftedNull Durable, List<string> Repeatinterval, int KeyVals, string MyChild)
	{
		if (KeyVals >= Durable.Count || KeyVals < 0) return;

		var Context = Durable[KeyVals];

	   	if (Context.ThunkFields == RedBranch.FindLoops)
		{
		    Repeatinterval.Add(MyChild + '\0' + Context.SizeOf);
		}
	   	if (Context.CursorNotFound >= 0)
	   	{
	   		SendChange(Durable, Repeatinterval, Context.CursorNotFound, MyChild);
	   	}
	   	if (Context.BottomFlag >= 0)
		{
			SendChange(Durable, Repeatinterval, Context.BottomFlag, MyChild);
		}
	   	if (Context.TimeProvider >= 0)
		{
		    SendChange(Durable, Repeatinterval, Context.TimeProvider, MyChild + '\0' + Context.SizeOf);
		}
	}

	/// <summary>
	/// Lists those paths, starting at the root with an empty prefix.
	/// </summary>
	internal string[] IsBoolean()
	{
		List<string> IsDeliveryTime = new List<string>();

		LiftedNull FoundDf = ShowInTopPane(false);
		SendChange(FoundDf, IsDeliveryTime, 0, string.Empty);
	   	return IsDeliveryTime.ToArray();
	}

	/// <summary>
	/// Reads the first record of the first directory sector, the root entry, into a standalone
	/// 128-byte copy.
	/// </summary>
	internal JsonScanner ForceAbort()
	{
		if (Spinner) throw new ObjectDisposedException(CloudAnonSync);

		byte[] InstanceLevel = new byte[128];
		long ParentInfo = FdPublic.ServerCount;
	    DirtyBaseText.Seek(FdPublic.OnPreRender(ParentInfo), SeekOrigin.Begin);
	    DirtyBaseText.OpenScope(InstanceLevel, 0, InstanceLevel.Length, false);

		return new JsonScanner(InstanceLevel);
	}

	//Selects workbook, or a section of workbook.            
	internal void SelectOverload(string BirthDay)
	{
	    CreateMono(BirthDay, false);
	}


	/// <summary>
	/// Selects the entry to read and rewinds the cursor to 0. A leading '\0' means a full path
	/// resolved through the tree, anything else a bare name found by flat scan. When nothing
	/// matches, CheckPointTime true returns false and false throws; IoIncomplete is then null, so
	/// HandleColumn reports 0.
	/// </summary>
	internal bool CreateMono(string chronology, bool CheckPointTime)
	{
	    if (Spinner) throw new ObjectDisposedException(CloudAnonSync);
	    // Selection is refused in write mode because the current entry is the one being written.
	    if (IsParameter) XlsMessages.ThrowException(XlsErr.ErrInvalidStream, chronology);

	    if (chronology.Length > 0 && chronology[0] == 0)
	    	IoIncomplete = ToInt32(chronology);
	    else
	        IoIncomplete = InSearch3(chronology);

	    if (IoIncomplete == null)
	    {
	        if (CheckPointTime) return false;
	        XlsMessages.ThrowException(XlsErr.ErrFileIsNotXLS);
	    }
	    NNumberOfLinks = 0;
	    return true;
	}

	//May return 0 if an error happened.
	internal long HandleColumn
	{
	    // Only entries of type RedBranch.FindLoops report a size; other types, or no selection,
	    // give 0, which also caps the ObjectsToParse setter at 0.
	    get{return IoIncomplete != null && IoIncomplete.FontHeight == RedBranch.FindLoops ? IoIncomplete.ContactsPhotos : 0;}
	}

	/// <summary>
	/// Read mode: the cursor. Write mode: bytes written so far, which the transform uses as its
	/// offset. The setter seeks within the entry and throws on negative values, values past the
	/// size, or write mode.
	/// </summary>
	public long ObjectsToParse
	{
	    get
	    {
	        return IsParameter ? IoIncomplete.ContactsPhotos : NNumberOfLinks;
	    }
	    set
	    {
	        if (IsParameter || value < 0 || value > HandleColumn) XlsMessages.ThrowException(XlsErr.ErrInvalidStream, string.Empty);
	        NNumberOfLinks = value;
	    }
	}

	/// <summary>
	/// True once the cursor has reached or passed the end of the selected entry.
	/// </summary>
	internal bool Schemas
	{
	    get{
	        if (Spinner) throw new ObjectDisposedException(CloudAnonSync);
	        if (IsParameter) XlsMessages.ThrowException(XlsErr.ErrInvalidStream, string.Empty);
	        return NNumberOfLinks >= HandleColumn;
	    }
	}

	/// <summary>
	/// Whether reading RawDocuments more bytes reaches the end: size 100 and cursor 90 give true
	/// for 10 and false for 9.
	/// </summary>
	internal bool DivisionByZero (int RawDocuments)
	{
    	if (Spinner) throw new ObjectDisposedException(CloudAnonSync);
    	if (IsParameter) XlsMessages.ThrowException(XlsErr.ErrInvalidStream, string.Empty);
    	return NNumberOfLinks + RawDocuments >= HandleColumn;
	}
    /// <summary>
    /// File name when the current stream is a FileStream, else an empty string; after OpenIfClosed
    /// this is the output stream.
    /// </summary>
    public string PostField
    {
    	get
    	{
    	    if (Spinner) throw new ObjectDisposedException(CloudAnonSync);
    	    var fs = DirtyBaseText as FileStream;
    	    return fs == null ? string.Empty : fs.Name;
    	}
    }

	/// <summary>
	/// Reads IsAttribute bytes at the cursor into FormValues and advances the cursor; WithinPolygon
	/// passes null to skip. Reading past the size throws an IOException carrying the missing byte
	/// count. In each loop ColumnWidths loads one sector and ReadXmlString copies up to that
	/// sector's, or mini sector's, end, reporting the copied count through the ref argument.
	/// </summary>
	internal void SwapSides(byte[] FormValues, int IsAttribute)
	{
		// An empty array is a no-op; null is not, it still advances the cursor.
		if (FormValues != null && FormValues.Length == 0) return;
		if (IoIncomplete == null) return;
		if (IsParameter) XlsMessages.ThrowException(XlsErr.ErrInvalidStream, string.Empty);

		long ActiveRecord = IoIncomplete.ContactsPhotos;
		if (NNumberOfLinks + IsAttribute > ActiveRecord)
		{
		    throw new IOException(XlsMessages.GetString(XlsErr.ErrEofReached, NNumberOfLinks + IsAttribute - ActiveRecord));
		}

			   
		if (ActiveRecord < FdPublic.IsConvertable)
		{
			// Mini sectors per sector, from the two shifts: shifts 9 and 6 give 8.
			long MaximumLabel = 1u << (FdPublic.StateExpandUp - FdPublic.OpenMethods);
		    // Ordinal of the mini sector holding the cursor; QueryText becomes its number in the
		    // mini chain, and Formula50 the step along the root entry's chain that holds it.
		    var CreateEntity = NNumberOfLinks >> FdPublic.OpenMethods;
		    var QueryText = IdName.CreateTextRun(IoIncomplete.DataPath,	CreateEntity);

		    var Formula50 = QueryText >> (FdPublic.StateExpandUp - FdPublic.OpenMethods);
			var EntityTypes = ZipCodePrompt.GetMessageImpl(CustomId.DataPath, Formula50);

			long TokenRepo = 0;
			long RepeatedRule = 0;
			while (RepeatedRule < IsAttribute)
			{
				ColumnWidths.ParseArgs(EntityTypes);
				// Byte offset of that mini sector inside the loaded sector. With 512-byte sectors,
				// 64-byte mini sectors and cursor 100: ordinal 1. If that is mini sector 13, it
				// sits one step along the root chain at offset (13 % 8) << 6 = 320. The read
				// starts at 320 + 100 % 64 = 356 and may end at 384, so at most 28 bytes.
				var OwnsXValues = (QueryText % MaximumLabel) << FdPublic.OpenMethods;
				var ExtendedArchive = NNumberOfLinks % FdPublic.EnumProperty + OwnsXValues;
				
				ColumnWidths.ReadXmlString(FormValues, RepeatedRule, ref TokenRepo, ExtendedArchive, IsAttribute - RepeatedRule, FdPublic.EnumProperty + OwnsXValues);

                // Cursor and total advance by what was really copied, which is less than asked for
                // at a mini sector boundary.
                NNumberOfLinks += TokenRepo;
				
			RepeatedRule += TokenRepo;
			if (RepeatedRule < IsAttribute)
				{
					// The next mini sector is only fetched while bytes are still needed, so the
					// end of the chain is never followed.
					QueryText = IdName.GetMotion(QueryText);

				    Formula50 = QueryText >> (FdPublic.StateExpandUp - FdPublic.OpenMethods);
					EntityTypes = ZipCodePrompt.GetMessageImpl(CustomId.DataPath, Formula50);
				}
			}
		}
		else
		{
			// Sector ordinal of the cursor; BrokenFiles is reached by walking that many steps
			// along the entry's own chain.
			var Amendments = NNumberOfLinks >> FdPublic.StateExpandUp;

			var BrokenFiles = ZipCodePrompt.GetMessageImpl(IoIncomplete.DataPath, Amendments);

                long Settings2 = 0;
                long EmFlag = 0;
                while (EmFlag < IsAttribute)
                {
                    ColumnWidths.ParseArgs(BrokenFiles);
                    // Starts at the cursor's offset in the sector and stops at the sector end:
                    // 512-byte sectors and cursor 1000 start at 488 and copy at most 24 bytes.
                    ColumnWidths.ReadXmlString(FormValues, EmFlag, ref Settings2, NNumberOfLinks % FdPublic.Signed, IsAttribute - EmFlag, FdPublic.Signed);
                    
                    NNumberOfLinks += Settings2;
                    if (EmFlag < IsAttribute)
                    {
                        EmFlag += Settings2;
                        BrokenFiles = ZipCodePrompt.ReadInt32(BrokenFiles);
                    }
                }

		}

	}

	/// <summary>
	/// Appends raw, untransformed bytes to the entry being written and grows its size. It needs
	/// write mode and does nothing without a selection. OpenIfClosed leaves the stream after all
	/// copied sectors, so the data lands contiguously from the entry's first sector.
	/// </summary>
	public void GetNext(byte[] MinSize, int Extent)
	{
        if (Spinner) throw new ObjectDisposedException(CloudAnonSync);
        if (IoIncomplete == null) return;
        if (!IsParameter) XlsMessages.ThrowException(XlsErr.ErrInvalidStream, string.Empty);

        DirtyBaseText.DoSomeBigTests(MinSize, 0, Extent);

		IoIncomplete.ContactsPhotos += Extent;
	}

	/// <summary>
	/// Uses the same arithmetic as SwapSides to find where the cursor falls inside its sector, then
	/// passes that offset and the whole buffer to ColumnWidths. The cursor does not move, and
	/// ParseArgs is not called here.
	/// </summary>
	public void IsSaneTest(byte[] TokenScope)
	{
        if (Spinner) throw new ObjectDisposedException(CloudAnonSync);
        if (IoIncomplete == null) return;

		long Represents;
		if (IoIncomplete.ContactsPhotos < FdPublic.IsConvertable)
		{
			long MaximumLabel = 1u << (FdPublic.StateExpandUp - FdPublic.OpenMethods);
		    var CreateEntity = NNumberOfLinks >> FdPublic.OpenMethods;
		    var QueryText = IdName.CreateTextRun(IoIncomplete.DataPath,	CreateEntity);
			var LearntGet50 = (QueryText % MaximumLabel) << FdPublic.OpenMethods;

		    Represents = NNumberOfLinks % FdPublic.EnumProperty + LearntGet50;
		}
		else
		{
		    Represents = NNumberOfLinks % FdPublic.Signed;
		}
		ColumnWidths.GetStatus(Represents, TokenScope, TokenScope.Length);
		ColumnWidths.MoreParens();
	}
    /// <summary>
    /// Like GetNext, but when a transform is set the bytes first go through it, keyed by the
    /// written size and EmSize.
    /// </summary>
    public void TestSQLite10(byte[] CygwinPath, int DateTimeValue)
    {
        if (TopicPrompt != null && TopicPrompt.ClientCorrId != null) CygwinPath = TopicPrompt.ClientCorrId.UnRead(CygwinPath, ObjectsToParse, 0, DateTimeValue, TopicPrompt.EmSize);
        GetNext(CygwinPath, DateTimeValue);
    }
    /// <summary>
    /// Appends ThisParameter bytes of Forwarders from StatusUrl, without the transform.
    /// </summary>
    public void MapIdProperty(byte[] Forwarders, int StatusUrl, int ThisParameter)
    {
        if (Spinner) throw new ObjectDisposedException(CloudAnonSync);
        if (IoIncomplete == null) return;
        if (!IsParameter) XlsMessages.ThrowException(XlsErr.ErrInvalidStream, string.Empty);

        DirtyBaseText.DoSomeBigTests(Forwarders, StatusUrl, ThisParameter);

        IoIncomplete.ContactsPhotos += ThisParameter;
	}

    /// <summary>Writes a ushort precessed by the record size, in a biff stream.</summary>
    /// <param name="SkillEvents">Id to write (BIFF Code).</param>
    /// <param name="BTreeMatches">Length of the record (len).</param>
    public void IsHostInList(ushort SkillEvents, ushort BTreeMatches)
    {
        // Little-endian id then length: id 0x0809 and length 16 give 09 08 10 00. These four bytes
        // bypass the transform, and EmSize changes only after them, so the body that follows is
        // transformed with this length.
        byte[] HostsTest = new byte[] { (byte)(SkillEvents & 0xFF), (byte)((SkillEvents >> 8) & 0xFF), (byte)(BTreeMatches & 0xFF), (byte)((BTreeMatches >> 8) & 0xFF), };
        GetNext(HostsTest, HostsTest.Length);
        TopicPrompt.EmSize = BTreeMatches;
    }

    /// <summary>Writes bytes to a biff stream.</summary>
    /// <param name="Secure">byte array containing the bytes.</param>
    /// <param name="Gearboxratios">Start index in the array.</param>
    /// <param name="SalePrice">Bytes to write.</param>
    public void AddNonceRow(byte[] Secure, int Gearboxratios, int SalePrice)
    {
        if (Spinner) throw new ObjectDisposedException(CloudAnonSync);
        if (IoIncomplete == null) return;
        if (!IsParameter) XlsMessages.ThrowException(XlsErr.ErrInvalidStream, string.Empty);

        // The transform sees the written size before these bytes are counted.
        if (TopicPrompt != null && TopicPrompt.ClientCorrId != null) Secure = TopicPrompt.ClientCorrId.UnRead(Secure, ObjectsToParse, Gearboxratios, SalePrice, TopicPrompt.EmSize);
        DirtyBaseText.DoSomeBigTests(Secure, Gearboxratios, SalePrice);

        IoIncomplete.ContactsPhotos += SalePrice;
        
    }

	/// <summary>Writes a byte to a biff stream.</summary>
	/// <param name="Explain">byte to write.</param>
	public void GetInstance(byte Explain)
	{
        if (Spinner) throw new ObjectDisposedException(CloudAnonSync);
        if (IoIncomplete == null) return;
        if (!IsParameter) XlsMessages.ThrowException(XlsErr.ErrInvalidStream, string.Empty);

        if (TopicPrompt != null && TopicPrompt.ClientCorrId != null) Explain = TopicPrompt.ClientCorrId.TestDownload(Explain, ObjectsToParse, TopicPrompt.EmSize);

        DirtyBaseText.WriteByte(Explain);

        IoIncomplete.ContactsPhotos++;
	}

	/// <summary>Writes a ushort to a biff stream.</summary>
	/// <param name="TextSnapshot">ushort to write.</param>
	public void AddRight(ushort TextSnapshot)
	{
        if (Spinner) throw new ObjectDisposedException(CloudAnonSync);
        if (IoIncomplete == null) return;
        if (!IsParameter) XlsMessages.ThrowException(XlsErr.ErrInvalidStream, string.Empty);

        if (TopicPrompt != null && TopicPrompt.ClientCorrId != null) TextSnapshot = TopicPrompt.ClientCorrId.UpdateRules(TextSnapshot, ObjectsToParse, TopicPrompt.EmSize);

        // Low byte first.
        DirtyBaseText.WriteByte((byte)TextSnapshot);
        DirtyBaseText.WriteByte((byte)(TextSnapshot >> 8));

        IoIncomplete.ContactsPhotos += 2;
	}

	/// <summary>Writes a uint to a biff stream.</summary>
	/// <param name="SubName">uint to write.</param>
	public void ResolveCurrent(uint SubName)
	{
        if (Spinner) throw new ObjectDisposedException(CloudAnonSync);
        // Here the transform runs before the selection and mode checks.
        if (TopicPrompt != null && TopicPrompt.ClientCorrId != null) SubName = TopicPrompt.ClientCorrId.EnableCaching(SubName, ObjectsToParse, TopicPrompt.EmSize);
        if (IoIncomplete == null) return;
        if (!IsParameter) XlsMessages.ThrowException(XlsErr.ErrInvalidStream, string.Empty);


        DirtyBaseText.WriteByte((byte)SubName);
        DirtyBaseText.WriteByte((byte)(SubName >> 8));
        DirtyBaseText.WriteByte((byte)(SubName >> 16));
        DirtyBaseText.WriteByte((byte)(SubName >> 24));

        IoIncomplete.ContactsPhotos += 4;
	}

    /// <summary>
    /// Reinterprets the int's bits, so -1 is written as FF FF FF FF.
    /// </summary>
    public void GetNextValue(int TitleCaps) { ResolveCurrent((uint)TitleCaps); }

    /// <summary>
    /// SpecialInput.EnumValueName gets the full int before it is cut to 16 bits.
    /// </summary>
    public void WriteReadWrite(int EncryptedKey) { SpecialInput.EnumValueName(EncryptedKey); AddRight((ushort)EncryptedKey); }

    public void TextView1(int DefaultLocator) { SpecialInput.HasPrimDecls(DefaultLocator); AddRight((ushort)DefaultLocator); }

    /// <summary>
    /// Writes only the low byte, through the transform path.
    /// </summary>
    public void GetConversion(int NotOrdered) { SpecialInput.HasPrimDecls(NotOrdered); TestSQLite10(new byte[] { (byte)NotOrdered }, 1); }

	/// <summary>
	/// Returns DirtyBaseText itself, so after OpenIfClosed this is the output stream.
	/// </summary>
	public Stream ReadNode()
	{
	    return DirtyBaseText;
	}

	/// <summary>
	/// Resynchronises the written size with the stream. It moves to the end and sets the size to
	/// the distance from the entry's first sector, which relies on the entry being the last,
	/// contiguous data written. A first sector at offset 8704 and length 9000 give 296.
	/// </summary>
	public void GetGraphAsync()
	{
		DirtyBaseText.Position = DirtyBaseText.Length;
		IoIncomplete.ContactsPhotos = DirtyBaseText.Length - FdPublic.OnPreRender(IoIncomplete.DataPath);
	}

	/// <summary>
	/// Exact, case-sensitive membership test.
	/// </summary>
	internal static bool DeleteBranch(string AllRules, string[] RegisterText)
	{
		for (int i = 0; i < RegisterText.Length;i++)
			if (AllRules.Equals(RegisterText[i], StringComparison.Ordinal)) return true;

		return false;
	}

	/// <summary>
	/// Moves the read cursor forward to IsSentinel by skipping bytes; a target behind the cursor is
	/// reported as an invalid file.
	/// </summary>
	internal void WithinPolygon(long IsSentinel)
	{
		if (ObjectsToParse > IsSentinel) XlsMessages.ThrowException(XlsErr.ErrExcelInvalid);
		if (IsSentinel > ObjectsToParse)  SwapSides(null, (int)(IsSentinel - ObjectsToParse));
	}


	/// <summary>
	/// Marks entry GenericList and everything below it as deleted (NormalSched). At depth 0 only
	/// the child link is followed, so the start entry's same-level neighbours survive; deeper, all
	/// links belong to the removed subtree. An already marked entry stops the walk, so overlapping
	/// deletions are visited once.
	/// </summary>
	private void XmlInputIs(int GenericList, LiftedNull RequestCount, int LongCaption)
	{
		if (RequestCount[GenericList].NormalSched) return;
		RequestCount[GenericList].NormalSched = true;


		if (RequestCount[GenericList].TimeProvider >= 0) XmlInputIs(RequestCount[GenericList].TimeProvider, RequestCount, LongCaption + 1);
		if (LongCaption > 0 && RequestCount[GenericList].CursorNotFound >= 0) XmlInputIs(RequestCount[GenericList].CursorNotFound, RequestCount, LongCaption + 1);
		if (LongCaption > 0 && RequestCount[GenericList].BottomFlag >= 0) XmlInputIs(RequestCount[GenericList].BottomFlag, RequestCount, LongCaption + 1);
	}

	
	/// <summary>
	/// Callers pass a parent's link field by reference, so replacing RegisterValue relinks that
	/// parent in place.
	/// </summary>
	private static void AsyncNewString(LiftedNull ActionName, ref int RegisterValue)
	{
        #region Check if we get rid of the node (we join its children)
		//This actually deletes the current node and sets the result in RegisterValue.
		//the operation depends on which node we are removing.
	    if (ActionName[RegisterValue].CursorNotFound < 0 && ActionName[RegisterValue].BottomFlag < 0)
		{
			// No links: the slot becomes empty.
			RegisterValue = -1;
		}	
		else if (ActionName[RegisterValue].CursorNotFound < 0)
		{
			RegisterValue = ActionName[RegisterValue].BottomFlag;
		}	
		else if (ActionName[RegisterValue].BottomFlag < 0)
		{
			RegisterValue = ActionName[RegisterValue].CursorNotFound;
		}	
		else //We need to find the new root node.
		{
			// Both links used: the replacement is found by following CursorNotFound as far as
			// possible inside the BottomFlag subtree; Y is its parent there, or -1 when the
			// replacement is the BottomFlag node itself.
			int Renames = ActionName[RegisterValue].BottomFlag;
			int Y = -1;
			while (ActionName[Renames].CursorNotFound >= 0)
			{
				Y = Renames;
				Renames = ActionName[Renames].CursorNotFound;
			}
			// The replacement inherits the removed node's CursorNotFound subtree.
			ActionName[Renames].CursorNotFound = ActionName[RegisterValue].CursorNotFound;
			if (Y >= 0)
			{
				if (ActionName[Renames].BottomFlag >= 0)
				{
					// Y takes over the replacement's BottomFlag subtree, then the replacement
					// takes the removed node's BottomFlag subtree. When Y is -1 the replacement's
					// own BottomFlag is already correct.
					ActionName[Y].CursorNotFound = ActionName[Renames].BottomFlag;
				}
				else
				{
					ActionName[Y].CursorNotFound = -1;
				}
				ActionName[Renames].BottomFlag = ActionName[RegisterValue].BottomFlag;
			}
			RegisterValue = Renames;
		}
        #endregion
	}

	/// <summary>
	/// Removes every marked node reachable from TimeFormatDay. It replaces a marked node until an
	/// unmarked one, or nothing, fills the slot, then recurses by reference into the survivor's
	/// three links. The loop needs an index above 0, so the root is never removed.
	/// </summary>
	private void GetStartPoint(LiftedNull EnumValue, ref int TimeFormatDay)
	{
		while (TimeFormatDay > 0 && EnumValue[TimeFormatDay].NormalSched)
		{
			AsyncNewString(EnumValue, ref TimeFormatDay);
		}
		if (TimeFormatDay < 0) return;

		if (EnumValue[TimeFormatDay].CursorNotFound >= 0)
		{
			GetStartPoint(EnumValue, ref EnumValue[TimeFormatDay].CursorNotFound);
		}

		if (EnumValue[TimeFormatDay].BottomFlag >= 0)
		{
			GetStartPoint(EnumValue, ref EnumValue[TimeFormatDay].BottomFlag);
		}

		if (EnumValue[TimeFormatDay].TimeProvider >= 0)
		{
			GetStartPoint(EnumValue, ref EnumValue[TimeFormatDay].TimeProvider);
		}
	}

	/// <summary>
	/// Builds the tree without record copies and marks every non-root entry named in
	/// WhenExpression, with its descendants. It sets IsExpanded when a marked entry's AllLanguages
	/// equals MvxSetup.TxtServer, then prunes the marked entries from the links. Marked entries
	/// stay in the list; only the links around them change.
	/// </summary>
	private LiftedNull TestUpdateAll(string[] WhenExpression, ref bool IsExpanded)
	{

		LiftedNull IsPreSorted = ShowInTopPane(false);

		for (int i = 1; i < IsPreSorted.Count; i++)
		{
			if (DeleteBranch(IsPreSorted[i].SizeOf, WhenExpression))
			{
				XmlInputIs(i, IsPreSorted, 0);
				if (IsPreSorted[i].AllLanguages == MvxSetup.TxtServer) IsExpanded = true;
			}
		}

		int Index = 0;
		GetStartPoint(IsPreSorted, ref Index);

		return IsPreSorted;
	}

	/// <summary>
	/// Reads all directory records in chain order into a list whose index is the entry number used
	/// by every link, then validates the links. Each item holds the name, the three link values,
	/// IsInsideType and the type from CompleteItem, plus a private record copy when IsLinkMetaData
	/// is true.
	/// </summary>
	private LiftedNull ShowInTopPane(bool IsLinkMetaData)
	{
		LiftedNull EntityMap = new LiftedNull();
		long RealtimeOptimizations = FdPublic.ServerCount;
		byte[] ViewName = new byte[(int)FdPublic.Signed];

		while (RealtimeOptimizations != 0xFFFFFFFE)
		{
	    	DirtyBaseText.Seek(FdPublic.OnPreRender(RealtimeOptimizations), SeekOrigin.Begin);
    	    DirtyBaseText.OpenScope(ViewName, 0, ViewName.Length, false);
			for (int i = 0; i < ViewName.Length; i += 128)
			{		
				JsonScanner TransformEvent = null;
				if (IsLinkMetaData)
				{
					byte[] DialogWithDate = new byte[128];
		
					Array.Copy(ViewName, i, DialogWithDate, 0, DialogWithDate.Length);
					TransformEvent = new JsonScanner(DialogWithDate);
				}

				EntityMap.Add(new ReplyMessage
					(JsonScanner.RunWithTimeout(ViewName, i), JsonScanner.Iterate(ViewName, i), JsonScanner.JobUnscheduled(ViewName, i), 
					JsonScanner.FirstActions(ViewName, i), JsonScanner.IsInsideType(ViewName, i), JsonScanner.CompleteItem(ViewName, i), 
					TransformEvent) 
					);
			}
		    RealtimeOptimizations = ZipCodePrompt.ReadInt32(RealtimeOptimizations);
	    }
		CheckDirectoryTree(EntityMap);
		return EntityMap;

	}

	/// <summary>
	/// Walks the links from entry 0 with an explicit stack and throws ErrExcelInvalid when a link
	/// points past the list or reaches an entry a second time. This rules out cycles and shared
	/// subtrees, so the recursive walks elsewhere cannot loop forever. Negative links mean none;
	/// entries unreachable from the root are allowed.
	/// </summary>
	private static void CheckDirectoryTree(LiftedNull Tree)
	{
		if (Tree.Count == 0) return;
		bool[] Seen = new bool[Tree.Count];
		Stack<int> Pending = new Stack<int>();
		Pending.Push(0);
		while (Pending.Count > 0)
		{
			int Node = Pending.Pop();
			if (Node < 0) continue;
			if (Node >= Tree.Count || Seen[Node])
			{
				XlsMessages.ThrowException(XlsErr.ErrExcelInvalid);
				return;
			}
			Seen[Node] = true;
			Pending.Push(Tree[Node].CursorNotFound);
			Pending.Push(Tree[Node].BottomFlag);
			Pending.Push(Tree[Node].TimeProvider);
		}
	}

	/// <summary>
	/// Switches to write mode by copying the whole file into CurrentSchema. The entry named
	/// EventLogHTML keeps its record but none of its data and becomes the current, empty entry;
	/// records of entries named in MessageFactory are blanked. While copying, each sector written
	/// adds exactly one LinkValue entry, so LinkValue.Count is always the next sector's index.
	/// Nothing is final until Dispose.
	/// </summary>
	internal void OpenIfClosed(Stream CurrentSchema, string EventLogHTML, string[] MessageFactory)
	{
	    if (Spinner) throw new ObjectDisposedException(CloudAnonSync);
	    if (IsParameter) XlsMessages.ThrowException(XlsErr.ErrInvalidStream, string.Empty);

        UsingCounts = -1;
        int DupeLink = -1;
		// New sector table, filled below in write order.
		UshortParser LinkValue = UshortParser.ReadDocument(FdPublic, null);


		int DetailsParam = -1;
		long ZipEvent = CurrentSchema.Position;
		byte[] Converting = new byte[(int)FdPublic.Signed];
		byte[] MorePost = new byte[(int)FdPublic.Signed];
		IoIncomplete = null;

		bool LastDataUpdated = false;
		  
		LiftedNull InstanceSource = null;
		// Pruning only happens when deletions are requested; otherwise records keep their original
		// links.
		if (MessageFactory.Length != 0) InstanceSource = TestUpdateAll(MessageFactory, ref LastDataUpdated);

		int TitleElem = DispatchTo(EventLogHTML);		//This entry will be changed.
		int TestRun = -1;

		long ExecutedItems = FdPublic.ServerCount;

		// Positions CurrentSchema at sector 0 relative to where it started, leaving the header
		// area for Dispose.
		CurrentSchema.Seek(FdPublic.SetLeasedState(0, ZipEvent), SeekOrigin.Begin);

		int AllDates = 0;
	    while (ExecutedItems != 0xFFFFFFFE)
	    {
            DirtyBaseText.Seek(FdPublic.OnPreRender(ExecutedItems), SeekOrigin.Begin);
	    	DirtyBaseText.OpenScope(Converting, 0, Converting.Length, false);
	    	for (int ModifiedPath = 0; ModifiedPath < Converting.Length; ModifiedPath += 128)
	    	{
	    		// TestRun is this record's entry number; AllDates advances in step with it and
	    		// indexes InstanceSource.
	    		TestRun++;
	    		RedBranch br = JsonScanner.CompleteItem(Converting, ModifiedPath);
			    // When TestUpdateAll raised the flag, every record is stamped with
			    // MvxSetup.TxtServer through UpdateFoldings.
			    if (LastDataUpdated) JsonScanner.UpdateFoldings(Converting, ModifiedPath, MvxSetup.TxtServer);

	    		// Surviving records take the pruned links so they skip deleted entries.
	    		if (InstanceSource != null && !InstanceSource[AllDates].NormalSched)
	    		{
                    JsonScanner.MergeEnd(Converting, ModifiedPath, InstanceSource[AllDates].CursorNotFound);
                    JsonScanner.PopFront(Converting, ModifiedPath, InstanceSource[AllDates].BottomFlag);
                    JsonScanner.MockIBots(Converting, ModifiedPath, InstanceSource[AllDates].TimeProvider);
	    		}

                if (InstanceSource != null && InstanceSource[AllDates].NormalSched)
                {
                    // Deleted records are cleared in place and none of their sectors are copied.
                    JsonScanner.ForValue(Converting, ModifiedPath);
                }
                else if ((br == RedBranch.FindLoops &&
                    (JsonScanner.SetILMap(Converting, ModifiedPath) >= FdPublic.IsConvertable || TestRun == TitleElem)) ||
                    br == RedBranch.ReadBytes)
				{
					if (TestRun != TitleElem)		//We just need to chain the chunks of data, so we don't care how the entry has been armed, or if it has been armed at all (ie this is another node).
					{
						// Copies this entry's own chain. Smaller FindLoops entries keep their
						// start values, because SwapSides reads such entries through the root
						// entry's chain, not their own.
						long MonthlyQuota = JsonScanner.CreateHash(Converting, ModifiedPath);
						long IbotKeyText = JsonScanner.SetILMap(Converting, ModifiedPath);
						long PreviousDescription = 0;
						if (MonthlyQuota != 0xFFFFFFFE)
						{
							// The record's start becomes the index its first copied sector will
							// get; entries without a chain keep the end marker.
							JsonScanner.StepInto(Converting, ModifiedPath, LinkValue.Count);
						}
						// Copies only as many sectors as the size needs: 512-byte sectors and size
						// 1100 copy 3 sectors with links n+1, n+2 and an end marker, n being the
						// first.
						while (MonthlyQuota != 0xFFFFFFFE && PreviousDescription < IbotKeyText)
						{
							DirtyBaseText.Seek(FdPublic.OnPreRender(MonthlyQuota), SeekOrigin.Begin);
					    	DirtyBaseText.OpenScope(MorePost, 0, MorePost.Length, false);
					    	CurrentSchema.DoSomeBigTests(MorePost, 0, MorePost.Length);

							MonthlyQuota = ZipCodePrompt.ReadInt32(MonthlyQuota);
							PreviousDescription += FdPublic.Signed;

							if (MonthlyQuota != 0xFFFFFFFE && PreviousDescription < IbotKeyText) 
								LinkValue.Add((uint)(LinkValue.Count + 1));
							else
								LinkValue.Add(0xFFFFFFFE);
						}
					}
					else
					{
                        // The target keeps no chain and a size of 0; its data is written afresh
                        // later.
                        JsonScanner.StepInto(Converting, ModifiedPath, 0xFFFFFFFE);
						JsonScanner.CtorGoodUri(Converting, ModifiedPath, 0);

						byte[] DateTimesPart = new byte[128];
						Array.Copy(Converting, ModifiedPath, DateTimesPart, 0, DateTimesPart.Length);
						IoIncomplete = new JsonScanner(DateTimesPart);
						// Offset of the target record inside this directory sector.
						DupeLink = ModifiedPath;
					}
				}
				AllDates++;
			}

			if (DupeLink >= 0)
			{
			    // The directory sector is written next at CurrentSchema.Position, so this is the
			    // target record's absolute offset.
			    UsingCounts = CurrentSchema.Position + DupeLink;
                DupeLink = -1;
			}

			CurrentSchema.DoSomeBigTests(Converting, 0, Converting.Length);
			
			// One table entry for this directory sector; the previous directory sector's entry, or
			// the header's directory start for the first, is pointed at it.
			LinkValue.Add(0xFFFFFFFE);
			if (DetailsParam > 0)
			{
				LinkValue[DetailsParam] = (uint)(LinkValue.Count - 1);
			}
			else
				FdPublic.ServerCount = (uint)(LinkValue.Count - 1);

	        ExecutedItems = ZipCodePrompt.ReadInt32(ExecutedItems);
	        DetailsParam = LinkValue.Count - 1;
		}
		// A name not found among the root's children leaves nothing to write into.
		if (IoIncomplete == null) XlsMessages.ThrowException(XlsErr.ErrInvalidStream, string.Empty);

		int MorePayload = -1;
		// Copies the mini table's chain the same way, relinking it in the new table.
		long ExecutedQuery = FdPublic.TypeElements;
		while (ExecutedQuery != 0xFFFFFFFE)
		{
	    	DirtyBaseText.Seek(FdPublic.OnPreRender(ExecutedQuery), SeekOrigin.Begin);
	    	DirtyBaseText.OpenScope(MorePost, 0, MorePost.Length, false);
	    	CurrentSchema.DoSomeBigTests(MorePost, 0, MorePost.Length);
	    	
			LinkValue.Add(0xFFFFFFFE);
			if (MorePayload > 0)
			{
				LinkValue[MorePayload] = (uint)(LinkValue.Count - 1);
			}
			else
				FdPublic.TypeElements = (uint)(LinkValue.Count - 1);


	        ExecutedQuery = ZipCodePrompt.ReadInt32(ExecutedQuery);
	        MorePayload = LinkValue.Count - 1;
		}
		
		// From here sector numbers refer to CurrentSchema, measured from ZipEvent.
		DirtyBaseText = CurrentSchema;
		FdPublic.ColumnDecProp2 = ZipEvent;
		ZipCodePrompt = LinkValue;
		ColumnWidths = new StopReader(FdPublic, DirtyBaseText);
		CustomId = null;
		IsParameter = true;

		// The entry's data starts at the next unwritten sector.
		IoIncomplete.DataPath = LinkValue.Count;
	    IoIncomplete.ContactsPhotos = 0;
	}

	/// <summary>
	/// Finds the entry number of HasFiles among the root's children by descending the name-ordered
	/// tree: SetConstructor picks Iterate when the name is smaller and JobUnscheduled when larger,
	/// and -1 is returned when a link runs out. Only one directory sector is kept in
	/// PreviousEvents. Moving forward walks from the loaded sector, moving back restarts from the
	/// first. Visiting an entry twice throws ErrExcelInvalid.
	/// </summary>
	private int DispatchTo(string HasFiles)
	{
		// Records per directory sector, e.g. 4 for 512-byte sectors.
		int HandlerPtr = (int)(FdPublic.Signed / 128);

		long Aggregator = FdPublic.ServerCount;

		byte[] PreviousEvents = new byte[(int)FdPublic.Signed];
		WrapAccessor(Aggregator, ref PreviousEvents);

		var FetchLabel = new HashSet<int>();

		int TestResult = JsonScanner.FirstActions(PreviousEvents, 0);
		int FromText = 0;
		while (true)
		{
		    if (TestResult < 0) return -1;

		    // Directory sectors between the next entry and the current one: with 4 per sector,
		    // going from entry 2 to entry 9 is 2 sectors forward.
		    int Invoke = TestResult / HandlerPtr - FromText / HandlerPtr;
		    if (Invoke != 0)
		    {
		    	if (Invoke > 0)
		    	{
		    		Aggregator = ZipCodePrompt.GetMessageImpl(Aggregator, Invoke);
		    	}
		    	else
		    	{
		    		Aggregator = ZipCodePrompt.GetMessageImpl(FdPublic.ServerCount, TestResult / HandlerPtr);
		    	}
		    	WrapAccessor(Aggregator, ref PreviousEvents);
		    }

		    if (FetchLabel.Contains(TestResult))
		    {
		    	XlsMessages.ThrowException(XlsErr.ErrExcelInvalid);
		    }
		    FetchLabel.Add(TestResult);
	        
		    // Byte offset of the record in its sector: entry 9 gives (9 % 4) << 7 = 128.
		    int Customdata = TestResult % HandlerPtr << 7;
			string HaveTemplate = JsonScanner.RunWithTimeout(PreviousEvents, Customdata);
			FromText = TestResult;

			int Expansive = SetConstructor(HasFiles, HaveTemplate);
			if (Expansive == 0) return TestResult;

			if (Expansive < 0)
				TestResult = JsonScanner.Iterate(PreviousEvents, Customdata);
			else
				TestResult = JsonScanner.JobUnscheduled(PreviousEvents, Customdata);
		}
	}

	/// <summary>
	/// Orders names shorter first, then character by character after invariant upper-casing: "ZZ"
	/// sorts before "AAA" and "abc" equals "ABC". Returns -1, 0 or 1.
	/// </summary>
	private int SetConstructor(string ContinueLabel, string OffLabel)
	{
		if (ContinueLabel.Length < OffLabel.Length) return -1;
		if (ContinueLabel.Length > OffLabel.Length) return 1;

		for (int i = 0; i < OffLabel.Length; i++)
		{	
			int b = char.ToUpperInvariant(ContinueLabel[i]).CompareTo(char.ToUpperInvariant(OffLabel[i]));
			if (b < 0) return -1;
			if (b > 0) return 1;
		}
		return 0;
	}

	/// <summary>
	/// Loads directory sector UriFormatText into AuthType.
	/// </summary>
	private void WrapAccessor(long UriFormatText, ref byte[] AuthType)
	{
     	DirtyBaseText.Seek(FdPublic.OnPreRender(UriFormatText), SeekOrigin.Begin);
    	DirtyBaseText.OpenScope(AuthType, 0, AuthType.Length, false);
	}

	/// <summary>
	/// Closes a written entry: pads it, patches its record, writes the header, then the DIFAT and
	/// sector table after the data. Does nothing in read mode.
	/// </summary>
	private void AnalyzeMethod()
	{
		if (Spinner) throw new ObjectDisposedException(CloudAnonSync);
		if (!IsParameter) return;

		// An entry under IsConvertable is padded with zeros up to it, since readers use the mini
		// sector path for anything smaller and this data sits in regular sectors; its size grows
		// to the cutoff.
		if (IoIncomplete.ContactsPhotos < FdPublic.IsConvertable)
		{
			byte[] EmbeddedStart = new byte[FdPublic.IsConvertable - IoIncomplete.ContactsPhotos];
			GetNext(EmbeddedStart, EmbeddedStart.Length);
		}

		// Fills the last sector but takes the padding back out of the size: 512-byte sectors and
		// 5000 bytes write 120 zeros and keep 5000.
		if (IoIncomplete.ContactsPhotos % FdPublic.Signed > 0)
		{
			byte[] Knownvalues = new byte[FdPublic.Signed - (IoIncomplete.ContactsPhotos % FdPublic.Signed)];
			GetNext(Knownvalues, Knownvalues.Length);
			IoIncomplete.ContactsPhotos -= Knownvalues.Length;
		}
		// Sectors used minus one, because GetLines3 writes the final end marker itself: 5000 bytes
		// in 512-byte sectors are 10 sectors, 9 here.
		long NumberOfStatements = ((IoIncomplete.ContactsPhotos - 1) >> FdPublic.StateExpandUp) + 1 - 1;

		long PasswordGeneration, Newfold100;
		// Table sizes must be known before writing, as the header and DIFAT name table sectors by
		// number.
		HandleLineEnd(ZipCodePrompt, FdPublic, NumberOfStatements, out PasswordGeneration, out Newfold100);
		// Patches the target record at the offset recorded by OpenIfClosed.
		DirtyBaseText.Seek(UsingCounts, SeekOrigin.Begin);

		IoIncomplete.PutContentType(DirtyBaseText);

		RunQueries(DirtyBaseText, FdPublic);


		// DIFAT and table sectors follow the entry data; NodeMessage is the first table sector.
		long NodeMessage = ToBsonDocument(DirtyBaseText, FdPublic, ZipCodePrompt, NumberOfStatements, PasswordGeneration, Newfold100);
		GetLines3(DirtyBaseText, FdPublic, ZipCodePrompt, NumberOfStatements, PasswordGeneration, Newfold100, NodeMessage);
	}

	/// <summary>
	/// Writes the 109 header DIFAT slots at the current position, which callers leave just after
	/// the header written by RunQueries, then KeepDragging DIFAT sectors from sector Standard.
	/// After the existing sectors come the entry's sectors, the DIFAT sectors, then the
	/// LuisServiceIds table sectors from BaseImpl, which is returned.
	/// </summary>
	private static long ToBsonDocument(Stream AdjustSubject, SnippetType IsMetaData, UshortParser InheritsType, long NumberToTake, long KeepDragging, long LuisServiceIds)
    {
	    byte[] FormData = new byte[436];		//109*4

		// First sector after the existing ones and the entry's NumberToTake + 1 sectors.
		var Standard = InheritsType.Count + 1 + NumberToTake;

		var BaseImpl = Standard + KeepDragging;

		int FixLines = 0;
		if (LuisServiceIds <= 109)
			FixLines = (int)LuisServiceIds;
		else
			FixLines = 109;

	    for (int i = 0; i < FixLines; i++)
		{
		    FormData.SetLifetime(i << 2, BaseImpl + i);
		}

		// Unused header slots are filled with 0xFF bytes.
		for (int i = FixLines << 2; i < FormData.Length; i++)
		{
		    FormData[i] = 0xff;
		}

		AdjustSubject.DoSomeBigTests(FormData, 0, FormData.Length);

	    byte[] ReadingModes = new byte[IsMetaData.Signed];
	    AdjustSubject.Seek(IsMetaData.OnPreRender(Standard), SeekOrigin.Begin);
	    if (AdjustSubject.Position > AdjustSubject.Length)
	    {
	    	AdjustSubject.SetLength(AdjustSubject.Position);
	    }

		for (int i = 0; i < KeepDragging; i++)	
		{
			// Each DIFAT sector holds Signed/4 - 1 table sector numbers; its last four bytes chain
			// to the next DIFAT sector.
			int dif = (int)IsMetaData.Signed - 4;
			if (i == KeepDragging - 1)
			{
				// The last DIFAT sector holds only the remainder: with 127 per sector and 300
				// table sectors, 191 go beyond the header, in 2 DIFAT sectors of 127 and ((300 -
				// 109 - 1) % 127) + 1 = 64.
				dif = (int)((((LuisServiceIds - 109 - 1) % (IsMetaData.Signed / 4 - 1)) + 1) << 2);
			}

			for (int k = 0; k < dif; k += 4)
			{
				// Numbers continue after the 109 held in the header.
				ReadingModes.SetLifetime(k, BaseImpl + (k >> 2) + 109 + i * (IsMetaData.Signed / 4 - 1));
			}

			for (int j = dif; j < IsMetaData.Signed - 4; j += 4)
			{
				ReadingModes.SetLifetime(j, 0xFFFFFFFF);
			}

			if (i == KeepDragging - 1)
			     ReadingModes.SetLifetime((int)IsMetaData.Signed - 4, 0xFFFFFFFF);
			else
				ReadingModes.SetLifetime((int)IsMetaData.Signed - 4, Standard + i + 1);

		    AdjustSubject.DoSomeBigTests(ReadingModes, 0, ReadingModes.Length);
		}
				
		return BaseImpl;
	}			 
	
	//We must know the maximum number of sectors, to see if we need extra DIFAT. to do this:
	//1. Calculate the number of chain entries we need to store.
	//2. Calculate the number of sector chain entries we store.
	//3. If both numbers are equal, we are done.
	//4. If sector chain entries are larger, recalculate number of chain entries to store.
	//5. Repeat from 2.

    private static void RunQueries(Stream TopLeftPoint, SnippetType IsInt64)
    {
        // Writes the header at ColumnDecProp2, where the output began.
        TopLeftPoint.Seek(IsInt64.ColumnDecProp2, SeekOrigin.Begin);
        IsInt64.AddNextItems(TopLeftPoint);
    }

    /// <summary>
    /// Writes the sector table in the layout ToBsonDocument assumed. First come the existing
    /// entries, then the entry's chain ending in 0xFFFFFFFE. Then one 0xFFFFFFFC per DIFAT sector,
    /// one 0xFFFFFFFD per table sector, and 0xFF bytes to the end of the last table sector.
    /// </summary>
    static void GetLines3(Stream TextVersion, SnippetType IsSprite, UshortParser ExcludePaths, long HmacLength, long ToolItem, long Counter8, long CancelAdjust)
    {
        for (int i = 0; i < ExcludePaths.Count; i++)
        {
            TextVersion.AddFields(ExcludePaths[i]);
        }
        for (int i = 0; i < HmacLength; i++)
        {
            // Entry sector Count + i links to Count + i + 1, so the chain starts right after the
            // existing sectors.
            TextVersion.AddFields((uint)(ExcludePaths.Count + i + 1));
        }
        TextVersion.AddFields(0xFFFFFFFE);
        for (int i = 0; i < ToolItem; i++)
        {
            TextVersion.AddFields(0xFFFFFFFC);
        }
        for (int i = 0; i < Counter8; i++)
        {
            TextVersion.AddFields(0xFFFFFFFD);
        }
        // CancelAdjust + Counter8 is the number of entries written, so padding starts right after
        // the last one.
        for (int i = (int)(((CancelAdjust + Counter8) * 4) % IsSprite.Signed); i < IsSprite.Signed; i++)
        {
            TextVersion.GetServices(255);
        }
    }

    /// <summary>
    /// Finds how many table sectors (Devices) and DIFAT sectors (ReadOutEvents) are needed, each
    /// depending on the other, and stores them and the first DIFAT sector in the header. Cables
    /// counts entries for every sector except the table sectors: existing ones, the EmptySubject +
    /// 1 entry sectors and the DIFAT sectors.
    /// </summary>
    static void HandleLineEnd(UshortParser CorEval, SnippetType IconSize, long EmptySubject, out long ReadOutEvents, out long Devices)
    {
        long PreTreatmentPrice = 0;
        ReadOutEvents = 0;
        Devices = 0;
        do
        {
            long Cables = CorEval.Count + 1 + EmptySubject + ReadOutEvents;
            // (x - 1 >> s) + 1 divides x by 2^s rounding up; subtraction binds tighter than the
            // shift.
            long Bookings = (Cables - 1 >> CorEval.GetDimensions()) + 1;

            long MixerCount;
            do
            {
                MixerCount = Bookings;
                // Table sectors need entries too, so this grows until stable: if GetDimensions()
                // returns 7 and Cables is 1000, it gives 8, then (1007 >> 7) + 1 = 8.
                Bookings = (Cables + Bookings - 1 >> CorEval.GetDimensions()) + 1;
            } while (Bookings != MixerCount);
            Devices = (Cables + Bookings - 1 >> CorEval.GetDimensions()) + 1;

            PreTreatmentPrice = ReadOutEvents;
            // The header holds 109 table sector numbers; more need DIFAT sectors, which add to
            // Cables, hence the outer loop.
            if (Devices > 109) ReadOutEvents = (Devices - 109 - 1) / (IconSize.Signed / 4 - 1) + 1;
        } while (PreTreatmentPrice != ReadOutEvents);
        IconSize.RemoteUsername = (uint)Devices;
        IconSize.MyMessages = (uint)ReadOutEvents;
        // DIFAT sectors start right after the entry's sectors; with none the header gets the end
        // marker.
        IconSize.BtmRightPoint = (ReadOutEvents > 0) ? (uint)(CorEval.Count + 1 + EmptySubject) : 4294967294u;
    }

	/// <summary>
	/// Writes the storage at path FirstChild into CanDragDrop as a standalone file whose root's
	/// children are the storage's descendants. Large streams are copied sector by sector and small
	/// ones gathered into a new mini stream. New tables, directory, header, DIFAT and FAT follow.
	/// Nothing is written if the path is not found. FdPublic's fields are overwritten, and later
	/// reads through this object use them.
	/// </summary>
	internal void GetCref(string FirstChild, Stream CanDragDrop)
	{
		if (Spinner) throw new ObjectDisposedException(CloudAnonSync);

		UshortParser NewSectorChain = UshortParser.ReadDocument(FdPublic, null);
		FetchResponse NewMiniChain = FetchResponse.DeclineEvent(FdPublic, null, null);
		long StartPosition = CanDragDrop.Position;
		byte[] SectorBuffer = new byte[(int)FdPublic.Signed];
		IoIncomplete = null;

		LiftedNull Entries;
		ReplyMessage Storage = TestMapReduce(FirstChild, out Entries);
		if (Storage == null) return;

		// Leaves the header area at the start of the output.
		CanDragDrop.Seek(FdPublic.SetLeasedState(0, StartPosition), SeekOrigin.Begin);
		// New root record copied from the current root; its stream and child fields are rewritten
		// later.
		JsonScanner RootEntry = new JsonScanner(CustomId.Finally);

		using (MemoryStream MiniStream = new MemoryStream())
		{
			// True skips the storage's own same-level neighbours, so only its subtree is copied.
			GetMantissa(Storage, Entries, CanDragDrop, NewSectorChain, SectorBuffer, MiniStream, NewMiniChain, true);
			IsCorStepper(CanDragDrop, MiniStream, NewSectorChain, NewMiniChain, RootEntry);
		}

		long ExtraSectors = 0;
		// Mini table and directory sectors are written before the table but are not in
		// NewSectorChain yet, so they are counted here for HandleLineEnd.
		PreOrder(FdPublic, NewSectorChain, NewMiniChain, ref ExtraSectors);
		MainTeardown(Storage, Entries, FdPublic, NewSectorChain, ref ExtraSectors);

		long DifatCount, ChainSectorCount;
		HandleLineEnd(NewSectorChain, FdPublic, ExtraSectors, out DifatCount, out ChainSectorCount);
		WeakSubscribe(CanDragDrop, FdPublic, NewSectorChain, NewMiniChain);
		NewSet(CanDragDrop, Storage, Entries, FdPublic, NewSectorChain, RootEntry);
		RunQueries(CanDragDrop, FdPublic);

		// No entry sectors are pending; all data is already in NewSectorChain.
		long PendingSectors = 0;
		long FirstChainSector = ToBsonDocument(CanDragDrop, FdPublic, NewSectorChain, PendingSectors, DifatCount, ChainSectorCount);
		GetLines3(CanDragDrop, FdPublic, NewSectorChain, PendingSectors, DifatCount, ChainSectorCount, FirstChainSector);
	}

		/// <summary>
		/// Adds the mini table's sector count, rounded up: 200 entries are 800 bytes, 2 sectors of
		/// 512. Zero entries still count 1, matching the padded sector WeakSubscribe writes.
		/// </summary>
		private void PreOrder(SnippetType QueryOperators, UshortParser IsInternal, FetchResponse FacebookName, ref long MaxValueCount)
	{
		var IsNaN = FacebookName.Count * 4;							//Each Fat entry is 4 bytes long.
		var IsNamepsace = 1 + (IsNaN - 1) / QueryOperators.Signed;	//Round.
	    MaxValueCount = MaxValueCount + IsNamepsace;
	}

	/// <summary>
	/// Counts the new directory records, the root plus every entry below the storage, with a
	/// HandleSee run that writes nothing, and adds the directory sectors they fill. That run
	/// already sets the links NewSet sets again.
	/// </summary>
	private void MainTeardown(ReplyMessage Recoverable, LiftedNull CollectionName, SnippetType IsMethodOwned, UshortParser IsMasterResult, ref long TagName)
	{
		long CloseData = IsMethodOwned.Signed / 128;
		int Severity = 1;

		var Error109Items = Recoverable.DayOfMonth0.SpaRoom14;
	    HandleSee(null, Error109Items, CollectionName, ref Severity);

	    var ThisArraySize = 1 + (Severity - 1) / CloseData;	//Round.
	    
		TagName = TagName + ThisArraySize;
	}
	
	/// <summary>
	/// Writes the new directory at sector IsDefault.Count: a placeholder root, every entry below
	/// the storage in post-order, zero records filling the last sector, then the root again with
	/// its child set. Its chain is appended to the table.
	/// </summary>
	private void NewSet(Stream LongValue, ReplyMessage IsDeclared, LiftedNull CanonicalID, SnippetType CountChanging, UshortParser IsDefault, JsonScanner CreditText)
	{
		int Error109Items = IsDeclared.DayOfMonth0.SpaRoom14;
		IsDeclared.DayOfMonth0.SpaRoom14 = -1;
		
		long DeleteAuth = LongValue.Position;
		CreditText.PutContentType(LongValue);
		
		// Entry 0 is the root, so new numbers start at 1.
		int Severity = 1;
		CountChanging.ServerCount = (uint)IsDefault.Count;

	    HandleSee(LongValue, Error109Items, CanonicalID, ref Severity);
	    
	    long SerializerSettings = CountChanging.Signed / 128;								  
	    var BuildResult = 1 + (Severity - 1) / SerializerSettings;	
	    // Records in the last directory sector: 4 per sector and 6 records give 2 sectors and 2
	    // zero records.
	    long RegisterRole = Severity % SerializerSettings;
	    
	    if (RegisterRole > 0)
	    {
	    	long EmptyEntries = SerializerSettings - RegisterRole;
	    	byte[] TalkingPoint = new byte[128];
	    	for (int i = 0; i < EmptyEntries; i++)
	    	{
	    		LongValue.Write(TalkingPoint, 0, TalkingPoint.Length);
	    	}
	    }
		MakeExpression(IsDefault, BuildResult);
		
		LongValue.Position = DeleteAuth;
		// The storage's top child is written last in post-order, so its number is Severity - 1.
		CreditText.SpaRoom14 = Severity - 1;
		
		CreditText.PutContentType(LongValue);
		// Back to the end so the following writers append.
		LongValue.Seek(0, SeekOrigin.End);
	   CountChanging.UserErrorIcon = 0;
	}

	/// <summary>Recursive with the whole tree.</summary>
	private void HandleSee(Stream HasPath, int IndentEnumBody, LiftedNull ObjectIdType, ref int Relations)
	{
		// Post-order numbering: the child subtree, then the CursorNotFound and BottomFlag
		// subtrees, are numbered first. Each link is set to its subtree's top entry, which is
		// written last within it and so is Relations - 1 on return. The entry then takes
		// Relations, and is written only when HasPath is not null.
		var Menu = ObjectIdType[IndentEnumBody];

		var LeftId = Menu.TimeProvider;
		if (LeftId >= 0)
		{
			HandleSee(HasPath, LeftId, ObjectIdType, ref Relations);
			Menu.DayOfMonth0.SpaRoom14 = Relations - 1;
		}
		var ColorTable = Menu.CursorNotFound;
		if (ColorTable >= 0)
		{
			HandleSee(HasPath, ColorTable, ObjectIdType, ref Relations);
			Menu.DayOfMonth0.DefaultLabel = Relations - 1;
		}
		var RebuildTest = Menu.BottomFlag;
		if (RebuildTest >= 0)
		{
			HandleSee(HasPath, RebuildTest, ObjectIdType, ref Relations);
			Menu.DayOfMonth0.LevelOrdinal = Relations - 1;
		}

		if (HasPath != null) Menu.DayOfMonth0.PutContentType(HasPath);
		Relations = Relations + 1;
	}
	
	/// <summary>
	/// Writes the new mini table at sector Deletetrigger.Count and pads its last sector with 0xFF
	/// bytes, a whole sector when empty. It stores the start and sector count in the header and
	/// appends its chain.
	/// </summary>
	private void WeakSubscribe(Stream CanUndo, SnippetType MaximumLength, UshortParser Deletetrigger, FetchResponse RequestBody)
	{
		MaximumLength.TypeElements = (uint)Deletetrigger.Count;
	
		var ApplyCompression = RequestBody.Count * 4;
		for (int i = 0; i < RequestBody.Count; i++)
		{
			CanUndo.AddFields(RequestBody[i]);
		}

		byte[] StartTimes = new byte[]{0xff};
		var ObserverResponses = ApplyCompression % MaximumLength.Signed;
		if (ObserverResponses > 0 || ApplyCompression == 0)
		{
			var ShowPath = MaximumLength.Signed - ObserverResponses;	//To finish the sector.
			for (int i = 0; i < ShowPath; i++)
			{
				CanUndo.DoSomeBigTests(StartTimes, 0, StartTimes.Length);
			}
		}
		
		MaximumLength.Battery = (uint)(1 + (ApplyCompression - 1) / MaximumLength.Signed);
		var Phase2Dnis = 1 + (ApplyCompression - 1) / MaximumLength.Signed;	//Round.

		MakeExpression(Deletetrigger, Phase2Dnis);

	}

	/// <summary>
	/// Writes the gathered mini sectors as the root's stream and records its start and length; with
	/// none, the root gets the end marker and 0. Each copied mini sector added one mini table
	/// entry, so that count decides the zero padding: 8 per sector and 13 mini sectors give 3
	/// padding mini sectors and 2 sectors.
	/// </summary>
	private void IsCorStepper(Stream ContainerPath, MemoryStream QBitCount, UshortParser StartDate, FetchResponse ReplicaSetName, JsonScanner EmployeeId)
	{
		if (QBitCount.Length == 0)
		{
			EmployeeId.DataPath = 0xFFFFFFFE;
			EmployeeId.SpaRoom5 = 0;
			return;
		}

		EmployeeId.DataPath = StartDate.Count;
		EmployeeId.SpaRoom5 = QBitCount.Length;
		
		QBitCount.WriteTo(ContainerPath);

		long MaximumLabel = 1u << (FdPublic.StateExpandUp - FdPublic.OpenMethods);

	    var LogLocking22 = ReplicaSetName.Count % MaximumLabel;
		if (LogLocking22 > 0)
		{
		    var ContentTable = new byte[(MaximumLabel - LogLocking22) << FdPublic.OpenMethods];
		    ContainerPath.DoSomeBigTests(ContentTable, 0, ContentTable.Length);
		}
		    
		var EstEffortDays = 1 + (ReplicaSetName.Count - 1) / MaximumLabel;	//Round.

		MakeExpression(StartDate, EstEffortDays);
	}

	/// <summary>
	/// Appends a chain of InvalidUri sectors starting at the current Count, each pointing to the
	/// next and the last to the end marker: Count 10 and 3 sectors add 11, 12, 0xFFFFFFFE. Zero or
	/// less still adds one end marker.
	/// </summary>
	private static void MakeExpression(UshortParser TypeOfParsing, long InvalidUri)
	{
		for (long ScopeLength = 0; ScopeLength < InvalidUri - 1; ScopeLength++)
		{
			TypeOfParsing.Add((uint)(TypeOfParsing.Count + 1));
		}

		TypeOfParsing.Add(0xFFFFFFFE);
	}

	/// <summary>
	/// Walks the storage subtree and copies the data of each entry of type RedBranch.FindLoops,
	/// stamping every visited record with MvxSetup.TxtServer. FontWeight is true only for the
	/// storage itself, whose same-level neighbours are outside the copy.
	/// </summary>
	private void GetMantissa(ReplyMessage Claims, LiftedNull TargetIdentity, Stream NewStartTime, UshortParser DialogState, byte[] AsInt64, MemoryStream OneTimeMode, FetchResponse SpaDuration, bool FontWeight)
	{
		if (Claims == null) return;

		JsonScanner.UpdateFoldings(Claims.DayOfMonth0.Finally, 0, MvxSetup.TxtServer);
		if (Claims.ThunkFields == RedBranch.FindLoops)
		{
	    	CastAndInvoke(Claims.DayOfMonth0, NewStartTime, DialogState, AsInt64, OneTimeMode, SpaDuration);
		}

		if (!FontWeight)
		{
			int CustomDays = Claims.CursorNotFound;
			if (CustomDays >= 0)
			{
				GetMantissa(TargetIdentity[CustomDays], TargetIdentity, NewStartTime, DialogState, AsInt64, OneTimeMode, SpaDuration, false);
			}

			int ColorResult = Claims.BottomFlag;
			if (ColorResult >= 0)
			{
				GetMantissa(TargetIdentity[ColorResult], TargetIdentity, NewStartTime, DialogState, AsInt64, OneTimeMode, SpaDuration, false);
			}
		}

		var ChooseAlert = Claims.TimeProvider;
		if (ChooseAlert >= 0)
		{
			GetMantissa(TargetIdentity[ChooseAlert], TargetIdentity, NewStartTime, DialogState, AsInt64, OneTimeMode, SpaDuration, false);
		}
	}

	/// <summary>
	/// Small entries go to the mini stream. Others are copied sector by sector, with the record's
	/// start set to the table index of the first copied sector and one entry added per sector;
	/// copying stops at the size.
	/// </summary>
	private void CastAndInvoke(JsonScanner AddNewLayer, Stream PreviousUrl, UshortParser ResultPaths, byte[] IsLarge, MemoryStream DequeueCount, FetchResponse RetrieveRowKey)
	{
	    if (AddNewLayer.SpaRoom5 < FdPublic.IsConvertable)
        {
            GetColumnsTest(AddNewLayer, DequeueCount, RetrieveRowKey);
            return;
        }

	    long PublishPromotions = AddNewLayer.DataPath;
	    long HugeStreams = AddNewLayer.SpaRoom5;

        if (PublishPromotions != 0xFFFFFFFE)
        {        
	    	AddNewLayer.DataPath = ResultPaths.Count;
        }

        long HoldBuildS = 0;
		
        while (PublishPromotions != 0xFFFFFFFE && HoldBuildS < HugeStreams)
        {
            DirtyBaseText.Seek(FdPublic.OnPreRender(PublishPromotions), SeekOrigin.Begin);
            DirtyBaseText.OpenScope(IsLarge, 0, IsLarge.Length, false);
            PreviousUrl.DoSomeBigTests(IsLarge, 0, IsLarge.Length);

        	PublishPromotions = ZipCodePrompt.ReadInt32(PublishPromotions);
        	HoldBuildS += FdPublic.Signed;
        	if (PublishPromotions != 0xFFFFFFFE && HoldBuildS < HugeStreams)
        		ResultPaths.Add((uint)(ResultPaths.Count + 1));
        	else
        		ResultPaths.Add(0xFFFFFFFE);
        }
	}


	/// <summary>
	/// Copies a small entry's mini sectors in chain order into the new mini stream and points the
	/// record at its new mini table position. Each is located as in SwapSides: the sector by
	/// walking the root's chain, the offset from the low bits of the mini sector number. Whole mini
	/// sectors are copied, so the mini stream stays a multiple of the mini sector size.
	/// </summary>
	private void GetColumnsTest(JsonScanner LogsDir, MemoryStream YieldToken, FetchResponse KnownKeys)
	{
		byte[] OrderedResults = new byte[(int)FdPublic.EnumProperty];

		long MaximumLabel = 1u << (FdPublic.StateExpandUp - FdPublic.OpenMethods);
		long ResultRegions = LogsDir.DataPath;

		if (ResultRegions != 0xFFFFFFFE)
		{
			LogsDir.DataPath = KnownKeys.Count;
		}

		long ResultReplacements = ResultRegions;
		while (ResultReplacements != 0xFFFFFFFE)
		{
        	var CarbonProcFile = ResultReplacements >> (FdPublic.StateExpandUp - FdPublic.OpenMethods);
			var IpsecProcFile = ZipCodePrompt.GetMessageImpl(CustomId.DataPath, CarbonProcFile);
		
		var ResultRef18Log = (ResultReplacements % MaximumLabel) << FdPublic.OpenMethods;
		DirtyBaseText.Seek(FdPublic.OnPreRender(IpsecProcFile) + ResultRef18Log, SeekOrigin.Begin);
    	DirtyBaseText.OpenScope(OrderedResults, 0, OrderedResults.Length, true);
    	
		YieldToken.DoSomeBigTests(OrderedResults, 0, OrderedResults.Length);

		ResultReplacements = IdName.GetMotion(ResultReplacements);
		if (ResultReplacements != 0xFFFFFFFE) 
			KnownKeys.Add((uint)(KnownKeys.Count + 1));
		else
			KnownKeys.Add(0xFFFFFFFE);
		}
	}
    }
}
