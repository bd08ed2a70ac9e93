/*
 * Stores a byte buffer of any int length as 64 KiB pages and offers page-aware reads, copies and
 * stream transfers over it. HttpMangler reads by absolute position, either from a whole in-memory
 * ConfigB or from a one-page window that it reloads from a seekable stream. Every range operation
 * in ConfigB goes through CommandMode1, which cuts a range at page borders and hands each piece to
 * a callback. In stream mode, ReadFileRecord must run before any read.
 */
using System;
using System.Text;
using FlexCel.Core;

namespace FlexCel.Pdf
{
	internal struct ConfigB
	{
		/// <summary>
		/// Total byte count given to the constructor. The pages together hold exactly this many
		/// bytes.
		/// </summary>
		private readonly int WhenToKill;

		public long FriendId
		{
			get
			{
				return this.WhenToKill;
			}
		}

		/// <summary>
		/// The position is split into page and offset, so 65537 reads page 1, byte 1. A position at
		/// or past the length throws from the array access.
		/// </summary>
		public byte this[long Name]
		{
			get
			{
				return this.GetPointer[Name / Persistence1][Name % Persistence1];
			}
		}

		public ConfigB(int PostDate) 
		{
			this.WhenToKill = PostDate;
			// Every page except the last is full. For 65537 bytes this gives 2 pages, with (65536
			// % 65536) + 1 = 1 byte in the last. For 0 bytes it gives one empty page, because -1 /
			// 65536 and -1 % 65536 both truncate toward zero.
			this.GetPointer = new byte[GetPage(PostDate)][];

			for (int i = 0; i < this.GetPointer.Length - 1; i++)
			{
				this.GetPointer[i] = new byte[Persistence1];
			}

			this.GetPointer[this.GetPointer.Length - 1] = new byte[(PostDate - 1) % Persistence1 + 1];
		}

		public ConfigB(byte[] HelpCommand) 
			:this(HelpCommand.Length)
		{
			for (int i = 0; i < this.GetPointer.Length - 1; i++)
			{
				Array.Copy(HelpCommand, Persistence1 * i, this.GetPointer[i], 0, Persistence1);
			}
			// The last page's own length bounds the final copy, since it is shorter than
			// Persistence1 unless the length is a multiple of it.
			Array.Copy(HelpCommand, Persistence1 * (this.GetPointer.Length - 1), this.GetPointer[this.GetPointer.Length - 1], 0, this.GetPointer[this.GetPointer.Length - 1].Length);
		}

		/// <summary>
		/// Rounds up: 65536 bytes give 1 page and 65537 give 2.
		/// </summary>
		private static int GetPage(int OnClickSeverity)
		{
			return (OnClickSeverity - 1) / Persistence1 + 1;
		}

		/// <summary>
		/// Fills only the first page, with a single Read that may return fewer bytes than asked.
		/// request must not exceed that page's length.
		/// </summary>
		internal void GetViewSource(System.IO.Stream year, int request)
		{
			year.Read(this.GetPointer[0], 0, request);
		}

		/// <summary>
		/// Only the first page is passed, so HttpMangler.GetActionGroup loads its window from
		/// position 0 before calling this.
		/// </summary>
		internal bool NameConflict2(byte[] OnNeedLoadingChildren)
		{
			return ToolManager.LogException(OnNeedLoadingChildren, this.GetPointer[0], 0);
		}

		/// <summary>
		/// IntegerId counts bytes, not characters: 6 bytes decode to 3 big-endian UTF-16
		/// characters.
		/// </summary>
		public string TestRange(int strAddress, int IntegerId)

		{
			int page = strAddress / Persistence1;
			int offset = strAddress % Persistence1;
			// This is the fast path, taken when the bytes lie in one page. With strAddress 65534
			// and IntegerId 4, 65534 + 4 > 65536, so the bytes are first gathered from pages 0 and
			// 1 into a temporary array.
			if (offset + IntegerId <= this.GetPointer[page].Length)
			{
				return System.Text.Encoding.BigEndianUnicode.GetString(this.GetPointer[page], offset, IntegerId);
			}
			else
			{			
				byte[] result = new byte[IntegerId];
				this.CreateMultiple(result, strAddress, 0, IntegerId);
				return System.Text.Encoding.BigEndianUnicode.GetString(result, 0, result.Length);
			}
		}

		/// <summary>
		/// Copies DefaultClosed bytes from store position Mimetypes into CreatingStream at
		/// Personal. Common1 is each piece's offset within the range, so the pieces land back to
		/// back.
		/// </summary>
		private void CreateMultiple(byte[] CreatingStream, int Mimetypes, int Personal, int DefaultClosed)
		{
		    this.CommandMode1(Mimetypes, DefaultClosed,
		        (InDocument, CurrentLayer, Common1, InternalTcpIp) =>
		        {
		            Array.Copy(InDocument, CurrentLayer, CreatingStream, Personal + Common1, InternalTcpIp);
		        }
		        );
		}

		internal void RedirectToCall(ConfigB ExportedTypes, int FixedInstances, int DecimalValue)
		{
		    this.RedirectToCall(ExportedTypes, FixedInstances, DecimalValue, 0);
		}

		/// <summary>
		/// This store is the destination: DecimalValue bytes from ExportedTypes at FixedInstances
		/// go to TargetOffset here. A destination piece may span two source pages. Struct copies
		/// share the page arrays, so the writes are visible through the caller's copy.
		/// </summary>
		internal void RedirectToCall(ConfigB ExportedTypes, int FixedInstances, int DecimalValue, int TargetOffset)
		{
		    this.CommandMode1(TargetOffset, DecimalValue,
		        (SubSource, FormatMessage, Authenticator, Cronexpression) => ExportedTypes.CreateMultiple(SubSource, FixedInstances + Authenticator, FormatMessage, Cronexpression)
		        );
		}

		internal void CollectEvents(System.IO.Stream ItemsSource, int PreField, int Completed)
		{
		    // Each piece loops on Read until it is full. If the stream ends, the rest of that
		    // piece keeps its old bytes, and the next piece is still attempted.
		    this.CommandMode1(PreField, Completed,
		        (SubSource, FormatMessage, Authenticator, Cronexpression) => { int Done = 0; while (Done < Cronexpression) { int ReadNow = ItemsSource.Read(SubSource, FormatMessage + Done, Cronexpression - Done); if (ReadNow <= 0) break; Done += ReadNow; } }
		        );
		}

		internal void TestPullAll(System.IO.Stream ExamplePrefix, int InterestedIn, int SubNarf)
		{
		    this.CommandMode1(InterestedIn, SubNarf,
		        (ActiveArgument, SerializedType, SearchTerm, FullJobName) => ExamplePrefix.Write(ActiveArgument, SerializedType, FullJobName)
		        );
		}

		/// <summary>
		/// Calls DequeueCount(page, offset in page, offset within range, length) once per piece.
		/// Starting at 65530 for 10 bytes, it calls (page 0, 65530, 0, 6) and then (page 1, 0, 6,
		/// 4). An EndTag of 0 or less makes no call, and a range past the stored length throws.
		/// </summary>
		private void CommandMode1(int XamlSource, int EndTag, Action<byte[], int, int, int> DequeueCount)
		{
			int length = EndTag;
			int page = XamlSource / Persistence1;
			int offset = XamlSource % Persistence1;
			int otherOffset = 0;

			while (length > 0)
			{
				int sl = Math.Min(length, this.GetPointer[page].Length - offset);
				DequeueCount(this.GetPointer[page], offset, otherOffset, sl);
				otherOffset += sl;
				// Only the first piece can start mid-page.
				offset = 0;
				page++;
				length -= sl;
			}
		}
		internal void Absolute(Action<byte[]> Mapped1)

		{
			for (int i = 0; i < this.GetPointer.Length; i++)
			{
				Mapped1(this.GetPointer[i]);
			}

		}
		private readonly byte[][] GetPointer;
		/// <summary>
		/// Page size. HttpMangler's CaretBrush equals it, so a reloaded window always fits in page
		/// 0.
		/// </summary>
		public const int Persistence1 = 65536;
	}

	internal class HttpMangler
	{
		private ConfigB ListDict;

		public HttpMangler(ConfigB PauseRequested)
		{
			this.ListDict = PauseRequested;
			this.TypeMaps = PauseRequested.FriendId;
			this.Parentheses = true;
			this.SuperTypes = 0;
		}

		/// <summary>
		/// True when ListDict holds all the data; false when it is a window over JobMgr.
		/// </summary>
		private bool Parentheses;
		/// <summary>
		/// SuperTypes 1 with ProtocolOn 0 marks the window as empty, so the first ReadMethodSpec
		/// always reloads. At position 0 it reloads because 1 &gt; 0; at any later position because
		/// 0 - (pos - 1) &lt;= count.
		/// </summary>
		public HttpMangler()
		{
			this.ListDict = new ConfigB(HttpMangler.CaretBrush);
			this.Parentheses = false;
			this.SuperTypes = 1;
			this.ProtocolOn = 0;

		}

		public void ReadFileRecord(System.IO.Stream EscChar)
		{
			this.JobMgr = EscChar;
			this.TypeMaps = this.JobMgr.Length;
			this.SuperTypes = 1;
			this.ProtocolOn = 0;
		}
        public int NestingLevel { get { return (int)this.TypeMaps; } }
        public ConfigB Flatten
        {
            get
            {

                // In stream mode ListDict holds only part of the data.
                if (!this.Parentheses) FlxMessages.ThrowException(FlxErr.ErrInternal);

                return this.ListDict;
            }
        }

		/// <summary>
		/// Reloads when the position lies before the window, or when the bytes left in the window
		/// from it are Consumer or fewer. With the window at 0 holding 65536 bytes, a 1-byte read
		/// at 70000 seeks to 70000 and loads min(65536, length - 70000) bytes. Asking for more than
		/// can be loaded throws ErrInternal.
		/// </summary>
		private void ReadMethodSpec(long MaxRedirects, int Consumer)
		{
			if (this.SuperTypes > MaxRedirects  || this.ProtocolOn - (MaxRedirects - this.SuperTypes) <= Consumer)
			{
				this.JobMgr.Seek(MaxRedirects, System.IO.SeekOrigin.Begin);
				this.ProtocolOn = (int)Math.Min(CaretBrush, this.TypeMaps - MaxRedirects);
                this.ListDict.GetViewSource(JobMgr, this.ProtocolOn);
				this.SuperTypes = MaxRedirects;
				if (Consumer > this.ProtocolOn)  FlxMessages.ThrowException(FlxErr.ErrInternal);
			}
		}
		public byte this[long ApplicationHttpModules]
		{
			get 
			{
				if (!this.Parentheses) ReadMethodSpec(ApplicationHttpModules, 1);
				return this.ListDict[ApplicationHttpModules - this.SuperTypes]; 
			}
		}


		internal bool GetActionGroup(byte[] CommandMode1)
		{
			if (!this.Parentheses) ReadMethodSpec(0, CommandMode1.Length);

			// In stream mode FriendId is the buffer's allocated 65536, not the number of bytes
			// that were loaded.
			return this.ListDict.FriendId > CommandMode1.Length && this.ListDict.NameConflict2(CommandMode1);
		}


		internal string ClusterRecover(long EndpointHandles, int StateAdaption)

		{
			if (!this.Parentheses) ReadMethodSpec(EndpointHandles, StateAdaption);

			return this.ListDict.TestRange((int)(EndpointHandles - this.SuperTypes), StateAdaption);
		}

		internal void CheckIt(System.IO.Stream Iterators, int AccountKey, int CaseSensitive)
		{
		    this.GetBuffer(AccountKey, CaseSensitive,
		        (OtherGuid, PasswordHash) => this.ListDict.TestPullAll(Iterators, OtherGuid, PasswordHash)
		        );
		}

		/// <summary>
		/// Cuts a range into pieces of at most CaretBrush bytes in stream mode, or one piece in
		/// memory, and passes each piece's buffer-relative offset and length. In stream mode,
		/// 100000 bytes from 0 give (0, 65536), then a reload at 65536, then (0, 34464).
		/// </summary>
		private void GetBuffer(int EmailAddress, int IsNotNull, Action<int, int> LookupIndex)
		{
			int length = IsNotNull;
			int fileOffset = EmailAddress;

			while (length > 0)
			{
				int sl = this.Parentheses ? length : Math.Min(length, CaretBrush);
				if (!this.Parentheses) ReadMethodSpec(fileOffset, sl);
				LookupIndex((int)(fileOffset - this.SuperTypes), sl);
				length -= sl;
				fileOffset += sl;
			}
		}

		internal void HashSettings(ConfigB AddressFamily, int LocationImage)
		{
		    // Adding SuperTypes and subtracting LocationImage turns each buffer offset back into
		    // an offset within AddressFamily. The whole of AddressFamily is filled from absolute
		    // position LocationImage.
		    this.GetBuffer(LocationImage, (int)AddressFamily.FriendId,
		        (BaseAddress, MemberProvider) => AddressFamily.RedirectToCall(this.ListDict, BaseAddress, MemberProvider, (int)(BaseAddress + this.SuperTypes - LocationImage))
		        );
		}

        /// <summary>
        /// Count of valid bytes in the window.
        /// </summary>
        private int ProtocolOn;
		
		/// <summary>
		/// Absolute position of the window's first byte.
		/// </summary>
		private long SuperTypes;
		private long TypeMaps;
		private System.IO.Stream JobMgr;
		private const int CaretBrush = 65536;
        
    }
}
