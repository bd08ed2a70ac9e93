/*
 * Holds one hyperlink record: a cell range kept as four ints, the link's description, target
 * frame, address, text mark and type, and an optional tooltip record in Popref. AddNestedTypes
 * parses a stored buffer into these fields. ResetDatabase writes the same layout back, and when
 * given no writer it only measures it. ModifyResponse writes the record and then the tooltip with
 * the same range.
 */
using System;
using System.IO;
using System.Text;

using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	#region Configuration
	internal class Configuration: TypeSpecTable, IComparable
	{
        /// <summary>
        /// Marker tables. They are written before a URL and before a local-file address, and when
        /// reading they are tested at the cursor to tell those two address kinds apart.
        /// </summary>
        private static readonly byte[] siteSvr = {0xe0, 0xc9, 0xea, 0x79, 0xf9, 0xba, 0xce, 0x11, 0x8c, 0x82, 0x00, 0xaa, 0x00, 0x4b, 0xa9, 0x0b};
        private static readonly byte[] implSettings = {0x03, 0x03, 0, 0, 0, 0, 0, 0, 0xc0, 0, 0, 0, 0, 0, 0, 0x46};

        private Configuration(int HyperLinkFlags)
		{
            serverCheck = HyperLinkFlags;
			Popref = null;
		}


		private Configuration(int HyperLinkFlags, byte[] buff): this(HyperLinkFlags)
		{
			AddNestedTypes(buff);		
		}

        private int serverCheck;
        internal static Configuration ProcessAllFor(int HyperLinkFlags, byte[] buff)
        {
            return new Configuration(HyperLinkFlags, buff);
        }

		/// <summary>
		/// Range corners: PopupHeight is the top row, NthdayOfWeek the bottom row, ChainIndex the
		/// left column and CreatedAt the right column, as AnyIsHiddenBy and CreateGlobal map them.
		/// </summary>
		internal int PopupHeight;
		internal int ChainIndex;
		internal int NthdayOfWeek;
        internal int CreatedAt;

        internal sealed override int ToolToolBar
        {
            get
            {
                return serverCheck;
            }
        }

		THyperLinkType ShadowSize;
		string Floating;
		string NiCompiler;
		string NEButton;
		string ObjectType;

		internal StringUtils Popref;
            
		/// <summary>
		/// With BR null nothing is written and only TT is summed, so the size pass (PushNS) and the
		/// write pass share one layout. TT starts at 32, the offset where AddNestedTypes starts
		/// reading strings. isBigger adds the four range values in front.
		/// </summary>
		internal void ResetDatabase(FlexCel.Core.SomeSettings BR, bool isBigger, out int TT)
		{
			
			if (BR != null)
			{
			    if (isBigger)
			    {
			        BR.CreateEmpty(PopupHeight);
			        BR.CreateEmpty(NthdayOfWeek);
			        BR.CreateWithTag(ChainIndex);
			        BR.CreateWithTag(CreatedAt);
			    }
			    // Fixed values come first, then the flag word, which the reader takes back at
			    // offset 28.
			    BR.CopySizeFrom(0x79eac9d0);
				BR.CopySizeFrom(0x11cebaf9);
				BR.GetDocuments(0xAA00828C);
				BR.CopySizeFrom(0x0ba94b00);
				BR.CopySizeFrom(2);
				BR.GetDocuments(RChevron); //flags
			}

			TT = sizeof(int) * 8;
			CreateOne(BR, Floating, ref TT);
			CreateOne(BR, NiCompiler, ref TT);
			// A URL gets the siteSvr marker and a byte-counted string. A local file gets the
			// implSettings marker and the ShortenName layout. A UNC path gets a character-counted
			// string, and the current workbook gets no address at all.
			switch (ShadowSize)
			{
				case THyperLinkType.URL:
				{
					if (BR != null)
					{
                        BR.CheckModifiers(siteSvr, siteSvr.Length);
					}
					TT+= siteSvr.Length;
					GetXmlRoot(BR, NEButton, ref TT, 1);
					break;
				}
				case THyperLinkType.LocalFile:
				{
					if (BR != null)
					{
                        BR.CheckModifiers(implSettings, implSettings.Length);
					}
					TT+= implSettings.Length;
					ShortenName(BR, NEButton, ref TT);
					break;
				}
				case THyperLinkType.UNC:
				{
					CreateOne(BR, NEButton, ref TT);
					break;
				}
				case THyperLinkType.CurrentWorkbook:
				{
					break;
				}
			
				default:
					LATextReader.EndRemoval(XlsErr.ErrInvalidHyperLinkType, (int)ShadowSize);
					break;
			}
			CreateOne(BR, ObjectType, ref TT);
		}


		internal byte[] EmitLoad()
		{
			using (NodeEvent BR = new NodeEvent())		
			{
				IntParse(BR, false);
                return BR.ScrollCanvas();
			}
		}

        void IntParse(FlexCel.Core.SomeSettings BR, bool IsCacheValid)
		{
			int TT;
			ResetDatabase(BR, IsCacheValid, out TT);
		}

        int PushNS()
		{
			int TT;
			ResetDatabase(null, true, out TT);
			return TT;
		}

        /// <summary>
        /// Tells the reader which optional parts follow. 0x14 sets two bits at once, and Replace3
        /// needs both of them before it reads a description. 0x100 separates a UNC address from a
        /// URL or a local file.
        /// </summary>
        uint RChevron
        {
            get
            {
                uint tmp = 0;
                if (ShadowSize != THyperLinkType.CurrentWorkbook)               tmp |= 0x01;

                if (GetVisible(NEButton))                                       tmp |= 0x02;

                if (ObjectType != null && ObjectType.Length > 0)                tmp |= 0x08;

                if (Floating != null && Floating.Length > 0)                    tmp |= 0x14;

                if (NiCompiler != null && NiCompiler.Length > 0)                tmp |= 0x80;

                if (ShadowSize == THyperLinkType.UNC)                           tmp |= 0x100;

                return tmp;
            }
        }


        bool GetVisible(string Hierarchical)
		{
			if (ShadowSize == THyperLinkType.URL || ShadowSize == THyperLinkType.UNC) return true;
			if (ShadowSize == THyperLinkType.CurrentWorkbook) return false;
			
			return Path.IsPathRooted(Hierarchical);
		}

        private void CreateOne(FlexCel.Core.SomeSettings BR, string ParsedOperator, ref int TT)
		{
			GetXmlRoot(BR, ParsedOperator, ref TT, 2);
		}

        /// <summary>
        /// Writes a length-prefixed, zero-terminated UTF-16 string; null or empty writes nothing.
        /// The length includes the terminator in units of TargetType bytes: for "ab", 4 text bytes
        /// give (4+2)/2 = 3 in units of 2, or 6 in units of 1. TT grows by 4 + 4 + 2 = 10.
        /// </summary>
        private void GetXmlRoot(FlexCel.Core.SomeSettings BR, string AssemblyInfo, ref int TT, int TargetType)
		{
			if (AssemblyInfo == null || AssemblyInfo.Length == 0)
                return;
		
			byte[] b = Encoding.Unicode.GetBytes(AssemblyInfo);

			if (BR != null)
			{
				BR.GetDocuments((uint)((b.Length + 2)/TargetType));
			}
			TT+= sizeof(Int32);
			if (BR != null) BR.CheckModifiers(b, b.Length);
			TT+= b.Length;

			if (BR != null)
			{
				BR.TestMax(0);
			}
			TT+= sizeof(Int16);
		}

		/// <summary>
		/// Leading "..\" parts are counted rather than stored, so "..\..\a.xls" writes a count of 2
		/// and then the name "a.xls". After that come Length + 1 name bytes from BeginCreate, a
		/// constant, 20 zero bytes, and then either a zero or a sized UTF-16 copy, chosen by
		/// RemoveEnd.
		/// </summary>
		private void ShortenName(FlexCel.Core.SomeSettings BR, string TypeToValidate, ref int TT)
		{
			int n = 0;
			while (n + 3 <= TypeToValidate.Length && TypeToValidate.Substring(n,3) == "..\\") n+=3;
			TypeToValidate = TypeToValidate.Substring(n);

			bool hasEnd = !EventExpr.RemoveEnd(TypeToValidate);
			int len2 = 0;
			byte[] all2 = null;
			if (!hasEnd)
			{
				all2 = Encoding.Unicode.GetBytes(TypeToValidate);
				len2 = 4 + 2 + all2.Length;
			}

			// Matches the writes below: 2 for the up-level count, then 4 plus Length + 1 for the
			// name. Then 4 for the constant, 20 zero bytes and 4 for the closing value. len2 adds
			// 6 bytes plus the UTF-16 bytes of the long form.
			TT+= 4 + 2 +
			     TypeToValidate.Length + 1 + 
                 2 + 2 + 4 + 4 + 16 +
				 len2;

			if (BR == null) return;

			BR.TestMax((UInt16)(n / 3));
			BR.GetDocuments((uint)(TypeToValidate.Length + 1));
			byte[] all = new byte[TypeToValidate.Length + 1];
			EventExpr.BeginCreate(TypeToValidate, all, 0);
			BR.CheckModifiers(all, all.Length);
			BR.GetDocuments(unchecked((uint)0xdedfdfff)); //Constant
			all = new byte[20];
			BR.CheckModifiers(all, all.Length);

			if (hasEnd)
			{
				BR.CopySizeFrom(0);
			}
			else
			{
				BR.GetDocuments((uint)(4 + 2 + all2.Length));
				BR.GetDocuments((uint)(all2.Length));
				BR.TestMax(3);
				BR.CheckModifiers(all2, all2.Length);
			}

		}

		/// <summary>
		/// The range values sit at offsets 0, 2, 4 and 6 and the flags at 28. The optional strings
		/// follow from offset 32 in writing order, and each read advances p, so this order must
		/// match ResetDatabase.
		/// </summary>
		private void AddNestedTypes(byte[] buff)
		{
		    PopupHeight = CommandFactory.WriteSchema(buff, 0);
			NthdayOfWeek = CommandFactory.WriteSchema(buff, 2);
			ChainIndex = CommandFactory.WriteSchema(buff, 4);
			CreatedAt = CommandFactory.WriteSchema(buff, 6);

			int p = 32;
			int hyperLinkFlags = CommandFactory.WriteSchema(buff, 28);
			Floating = Replace3(buff, hyperLinkFlags, ref p, 0x14, 2);
			NiCompiler = Replace3(buff, hyperLinkFlags, ref p, 0x80, 2);
			NEButton = Disconnect(buff, hyperLinkFlags, ref p, out ShadowSize);
			ObjectType = Replace3(buff, hyperLinkFlags, ref p, 0x8, 2);
		}

        /// <summary>
        /// Reads a string at ElementNames only when the flags hold every bit of the mask; a mask of
        /// 0 always passes. The 32-bit count is in units of IsIterator bytes and includes the
        /// terminator. For example, a count of 3 in units of 2 advances 4 + 6 = 10 bytes and
        /// decodes 4 bytes. Text is also cut at an embedded zero.
        /// </summary>
        private static string Replace3(byte[] CastType, int ModelBinders, ref int ElementNames, int CreatedDate, int IsIterator)
		{
			if ((ModelBinders & CreatedDate) != CreatedDate) return string.Empty;

			int prev = ElementNames;
			ElementNames += 2*2 + (int)CommandFactory.OnStart(CastType, ElementNames)*IsIterator;
			string s = Encoding.Unicode.GetString(CastType, prev + 4, ElementNames -  (prev + 4) - 2);
			int i = s.IndexOf('\0');
			if (i >= 0)
			{
				return s.Substring(0, i);
			}
			return s;
		}

		/// <summary>
		/// Reverses ShortenName. The up-level count becomes that many "..\" prefixes, and the name
		/// loses its terminator. The cursor skips the name, its terminator and the 24 bytes of
		/// constant and zeros.
		/// </summary>
		private string AddDeleteRoute(byte[] Descendents, ref int EmailValidator)
		{
			StringBuilder temp = new StringBuilder();
            int m;
            for (m = CommandFactory.WriteSchema(Descendents, EmailValidator); m > 0; m--)
				temp.Append("..\\");

			EmailValidator+= sizeof(UInt16);
            int charCount = (int)CommandFactory.OnStart(Descendents, EmailValidator);
			if (charCount > 0) charCount--;

			string end = EventExpr.HandleSort(Descendents, EmailValidator + 4, charCount);
            EmailValidator += sizeof(UInt32) + charCount + 1 + 2*12;

			int UNCSize = (int)CommandFactory.OnStart(Descendents, EmailValidator);
            EmailValidator += sizeof(UInt32);
			if (UNCSize == 0)
			{
				temp.Append(end);
				return temp.ToString();
			}

			// When a UTF-16 form is present it replaces the short name. The cursor skips its byte
			// length and the following 16-bit value.
			int pathSize = (int)CommandFactory.OnStart(Descendents, EmailValidator);
            EmailValidator += sizeof(UInt32) + sizeof(UInt16);

			temp.Append(Encoding.Unicode.GetString(Descendents, EmailValidator, pathSize));
			EmailValidator += pathSize;

			return temp.ToString();
		}

        private static bool TriggerResumed(byte[] AsBsonSymbol, int WriteTimeout, int LinesRenderer)
		{
			return (WriteTimeout & 0x01) == 0x01 &&
                ((WriteTimeout & 0x100) == 0) &&
                CommandFactory.WriteMetadata(siteSvr, AsBsonSymbol, LinesRenderer);
		}

        private static bool NotJson(byte[] InputBuilders, int Int64Property, int BinaryData)
		{
			return (Int64Property & 0x01) == 0x01 && 
                ((Int64Property & 0x100) == 0) &&
                CommandFactory.WriteMetadata(implSettings, InputBuilders, BinaryData);
		}

        private static bool UrlRequired(byte[] CreateDirs, int SecureTcpPort, int BusyToolTip)
		{
			return (SecureTcpPort & 0x01) == 0x01 &&
                ((SecureTcpPort & 0x100) != 0);
		}

		
		/// <summary>
		/// Tries URL, then local file, then UNC. URL and local file need 0x01 with 0x100 clear, are
		/// told apart by their marker, and skip its 16 bytes. UNC needs 0x01 and 0x100. If none
		/// matches, nothing is read and the cursor stays put.
		/// </summary>
		private string Disconnect(byte[] Secondary, int BuildingEngine, ref int Fullscreen, out THyperLinkType EncodedName)
		{
            if (TriggerResumed(Secondary, BuildingEngine, Fullscreen))
			{
				EncodedName = THyperLinkType.URL;
				Fullscreen += 16;
				return Replace3(Secondary, BuildingEngine, ref Fullscreen, 0, 1); //text
			}
			
			if (NotJson(Secondary, BuildingEngine, Fullscreen))
			{
				EncodedName = THyperLinkType.LocalFile;
				Fullscreen += 16;
				return AddDeleteRoute(Secondary, ref Fullscreen);
			}
			
			if (UrlRequired(Secondary, BuildingEngine, Fullscreen))
			{
				EncodedName = THyperLinkType.UNC;
				return Replace3(Secondary, BuildingEngine, ref Fullscreen, 0, 2);
			}

			EncodedName = FlexCel.Core.THyperLinkType.CurrentWorkbook;
			return string.Empty;
		}

		internal static Configuration AnyIsHiddenBy(TXlsCellRange TcpSecEndPoint, THyperLink ChunkNumber)
		{
			Configuration h = new Configuration(0x1b8);
			h.PopupHeight = TcpSecEndPoint.Top;
			h.ChainIndex = TcpSecEndPoint.Left;
			h.NthdayOfWeek = TcpSecEndPoint.Bottom;
			h.CreatedAt = TcpSecEndPoint.Right;
			h.AddBaseType(ChunkNumber);
			return h;
		}

        /// <summary>
        /// PushNS measures with isBigger true, the same as the IntParse call that follows, so the
        /// length passed first matches the bytes written. Popref receives this record's range
        /// before it writes itself.
        /// </summary>
        internal override sealed void ModifyResponse(FlexCel.Core.SomeSettings AutoScroll, ContinueType IsPaused, int AllowDropOrder)
		{
            AutoScroll.DeleteToken((ushort)serverCheck, (UInt16)(PushNS()));
			IntParse(AutoScroll, true);

			if (Popref != null)
			{
				Popref.ApplicationXml = PopupHeight;
				Popref.AuthBasic401 = ChainIndex;
				Popref.Dinosaur = NthdayOfWeek;
				Popref.TextboxResult = CreatedAt;

				Popref.ModifyResponse(AutoScroll, IsPaused, AllowDropOrder);
			}
		}

		/// <summary>
		/// A link lying wholly above, below, left or right of IsAddOn is skipped.
		/// </summary>
		internal void CollectNodes(FlexCel.Core.SomeSettings CompileUnits, ContinueType FriendlyName, TXlsCellRange IsAddOn)
		{
			if (PopupHeight > IsAddOn.Bottom || NthdayOfWeek < IsAddOn.Top || ChainIndex > IsAddOn.Right || CreatedAt < IsAddOn.Left)
				return;

			ModifyResponse(CompileUnits, FriendlyName, -1);
		}

		internal int ToUrlPart(TXlsCellRange BytesCopied)
		{
			if (PopupHeight > BytesCopied.Bottom || NthdayOfWeek < BytesCopied.Top || ChainIndex > BytesCopied.Right || CreatedAt < BytesCopied.Left)
				return 0;

			return GetEndOfRun();
		}


		#region ICloneable Members
        /// <summary>
        /// MemberwiseClone would share Popref, so the tooltip is cloned separately.
        /// </summary>
        protected override TypeSpecTable CloseOver(EpochRecordDto SomeString)
		{
			Configuration Result = (Configuration)MemberwiseClone();
			if (Popref != null) Result.Popref = (StringUtils)ValidateSecond(Popref, SomeString);

			return Result;
		}


		#endregion

		#region Positions
        internal sealed override int GetEndOfRun()
		{
			int i = PushNS() + sizeof(Int16) * 2; 
			if (Popref != null)
			{
                i += Popref.GetEndOfRun();
			}
			return i;
		}

        internal sealed override int Test1x2()
		{
			int i = PushNS();
            if (Popref != null)
            {
                i += Popref.Test1x2();
            }
			return i;
		}
		#endregion

		#region Conversions + AddBaseType
		internal THyperLink GetTaskAsync()
		{
			THyperLink h = new THyperLink();

			h.Description = NativePath(Floating);
            h.TargetFrame = NativePath(NiCompiler);
            h.Text = NativePath(NEButton);
			h.LinkType = ShadowSize;
			h.TextMark = NativePath(ObjectType);
			if (Popref == null) 
				h.Hint = string.Empty;
			else 
			{
				h.Hint = Popref.ElseBlock;
			}
			return h;
		}

		private string NativePath(string Inline)
		{
			if (Inline == null) return string.Empty;
			return Inline;
		}

		/// <summary>
		/// A null link is treated as an empty one. An empty hint drops the tooltip. Otherwise the
		/// existing tooltip's text is replaced, or a new tooltip is made when none exists.
		/// </summary>
		internal void AddBaseType(THyperLink AsInt32)
		{
			if (AsInt32 == null) AsInt32 = new THyperLink();
			ShadowSize = AsInt32.LinkType;
			Floating = AsInt32.Description;
			NiCompiler = AsInt32.TargetFrame;
			NEButton = AsInt32.Text;
			ObjectType = AsInt32.TextMark;

			if (AsInt32.Hint == null || AsInt32.Hint.Length == 0) Popref = null;
			else if (Popref == null) Popref = StringUtils.HasAttribute(AsInt32.Hint);
			else Popref.ElseBlock = AsInt32.Hint;
		}

		#endregion

		#region Helper Functions
		internal TXlsCellRange CreateGlobal()
		{
			return new TXlsCellRange(PopupHeight, ChainIndex, NthdayOfWeek, CreatedAt);
		}

		internal void ReadUInt64(TXlsCellRange WriteCallCount)
		{
			PopupHeight = WriteCallCount.Top;
			ChainIndex = WriteCallCount.Left;
			NthdayOfWeek = WriteCallCount.Bottom;
			CreatedAt = WriteCallCount.Right;
		}

		/// <summary>
		/// Only runs when NetModule is non-negative and equals SetSaturation. Row shifts apply to
		/// links inside BagType's columns, and column shifts to links inside its rows. Offsets are
		/// clamped: with Top 10, 5 rows and LineHeight -1, a top row of 12 stops at 10 instead of
		/// 7, and a bottom row of 12 stops at 9.
		/// </summary>
		internal void DoInvoke(TXlsCellRange BagType, int LineHeight, int DotLocation, EpochRecordDto BodyOnly)
		{
			if (BodyOnly.NetModule < 0 || BodyOnly.SetSaturation != BodyOnly.NetModule) return;

			if (LineHeight != 0 && ChainIndex >= BagType.Left && CreatedAt <= BagType.Right)
			{
				if (PopupHeight >= BagType.Top)
				{
					int NewRowOffset = LineHeight*BagType.RowCount;
					if (PopupHeight + NewRowOffset < BagType.Top) NewRowOffset = BagType.Top - PopupHeight;
					CommandFactory.AsComplete(ref PopupHeight, NewRowOffset, FlxConsts.Max_Rows, XlsErr.ErrTooManyRows);
				}
				if (NthdayOfWeek >= BagType.Top)
				{
					int NewRowOffset = LineHeight*BagType.RowCount;
					if (NthdayOfWeek + NewRowOffset < BagType.Top - 1) NewRowOffset = BagType.Top - 1 - NthdayOfWeek;
					CommandFactory.AsComplete(ref NthdayOfWeek, NewRowOffset, FlxConsts.Max_Rows, XlsErr.ErrTooManyRows);
				}

			}

			if (DotLocation != 0 && PopupHeight >= BagType.Top && NthdayOfWeek <= BagType.Bottom)
			{
				if (ChainIndex >= BagType.Left)
				{
					int newColOffset = DotLocation*BagType.ColCount;
					if (ChainIndex + newColOffset < BagType.Left) newColOffset = BagType.Left - ChainIndex;
					CommandFactory.AsComplete(ref ChainIndex, newColOffset, FlxConsts.Max_Columns, XlsErr.ErrTooManyColumns);
				}
				if (CreatedAt >= BagType.Left)
				{
					int newColOffset = DotLocation*BagType.ColCount;
					if (CreatedAt + newColOffset < BagType.Left - 1) newColOffset = BagType.Left - 1 - CreatedAt;
					CommandFactory.AsComplete(ref CreatedAt, newColOffset, FlxConsts.Max_Columns, XlsErr.ErrTooManyColumns);
				}
			}
		}

		internal Configuration DuplicateToken(int HasRows, int NumberMoved)
		{
			PopupHeight = PopupHeight + HasRows;
			NthdayOfWeek = NthdayOfWeek + HasRows;
			ChainIndex = ChainIndex + NumberMoved;
			CreatedAt = CreatedAt + NumberMoved;

			return this;
		}
		#endregion

		#region Properties
		public THyperLinkType SmtpPassword
		{
			get
			{
				return ShadowSize;
			}
		}

		public string PrefixText
		{
			get
			{
				return Floating;
			}
		}

        public string RuntimeVersion
        {
            get
            {
                return NEButton;
            }
        }

        public string TimedOut
        {
            get
            {
                return ObjectType;
            }
        }
		#endregion

		#region IComparable Members

		/// <summary>
		/// Orders by top row, then by left column, so ranges differing only in bottom or right
		/// compare equal.
		/// </summary>
		public int CompareTo(object Object2)
		{
			Configuration h2 = (Configuration)Object2;

			int result = this.PopupHeight.CompareTo(h2.PopupHeight);
			if (result == 0) result = this.ChainIndex.CompareTo(h2.ChainIndex);

			return result;
		}

		#endregion
	}

	#endregion

}
