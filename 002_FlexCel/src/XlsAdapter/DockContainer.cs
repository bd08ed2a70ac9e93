/*
 * Keeps one record in memory: a clamped 16-bit value, a word carried through unchanged, a flag
 * byte, a format index and three enum-packed booleans. Instances come from raw bytes, from
 * explicit arguments or from a value and one flag. LogProc writes the full form under id 520, and
 * AddCandidates writes a shorter tagged form. The format index counts only while bit 128 of the
 * flag byte is set.
 */
using System;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	class DockContainer : LeafManaged
	{
		internal ushort MdStatic;
		internal ushort PagesUsed; //10
		/// <summary>
		/// Bits 0-2 hold a level; bits 16, 32, 64 and 128 are single flags read by AcceptElements,
		/// GetValidator, AssertInBounds (inverted) and FindBaseEvents.
		/// </summary>
		private byte PrimitiveList; //1 byte flags. //12

		private int ArrayOfArrays;

		/// <summary>
		/// Only the HasAwait, ToplevelTypes and KeyType bits are read from bytes or written out.
		/// </summary>
		private APersistentSet PositiveTab; //flags

		internal TypeDefProps DataSource;

		internal double GetAllUrl;
		internal int HandCursor;
		internal int FileVersion;
		internal int CommonDocPaths;
		internal int LiteralValue;

		void FindFieldNode(APersistentSet FSNormalize, bool ObjectsToParse)
		{
			if (ObjectsToParse)
				PositiveTab |= FSNormalize;
			else
				PositiveTab = (APersistentSet)((int)PositiveTab & ~(int)FSNormalize);
		}

		internal bool HasAwait
		{
			get {return (PositiveTab & APersistentSet.IfKeywordRole) != 0;}
			set {FindFieldNode(APersistentSet.IfKeywordRole, value);}
		}

		internal bool ToplevelTypes
		{
			get {return (PositiveTab & APersistentSet.GetActiveRoute) != 0;}
			set {FindFieldNode(APersistentSet.GetActiveRoute, value);}
		}

		internal bool KeyType
		{
			get {return (PositiveTab  & APersistentSet.NoGrip) != 0;}
			set {FindFieldNode(APersistentSet.NoGrip, value);}
		}

		internal bool RequestId
		{
			get {return (PositiveTab & APersistentSet.ReturnValues) != 0;}
			set {FindFieldNode(APersistentSet.ReturnValues, value);}
		}

		internal bool IsIterator
		{
			get {return (PositiveTab & APersistentSet.EventUpdated) != 0;}
			set {FindFieldNode(APersistentSet.EventUpdated, value);}
		}


		/// <summary>
		/// PrimitiveList must be filled before the test below, since AssertInBounds reads its bit
		/// 64. A word of exactly 32768 with bit 64 clear becomes 0xFF + 30; otherwise only its low
		/// 14 bits are kept.
		/// </summary>
		internal
		DockContainer(
			byte[] GameObject,
			ActionToken Configurates)
		{
			ushort BackLink = BitConverter.ToUInt16(GameObject, 6);
			PagesUsed = BitConverter.ToUInt16(GameObject, 10);
			PrimitiveList = GameObject[12];

			if (BackLink == 32768 && AssertInBounds()) //auto - biff2 did not store index to xf, but biff2 to 8 have the same shared structure, so we translate it to the BIFF8 index to the builtin style "Normal"
				OriginalString = 0xFF + 30;
			else
                OriginalString = checked((ushort)(BackLink & 0x3fff));

			// Bits 12-14 become the three booleans and the low 12 bits the format index, the
			// reverse of GetLastEpochs.
			int Flags = BitConverter.ToUInt16(GameObject, 14);
			HasAwait = (Flags & 4096) != 0;
			ToplevelTypes = (Flags & 8192) != 0;
			KeyType = (Flags & 16384) != 0;

			// Without an ActionToken the index is kept; with one, it is mapped by HidePreview only
			// when bit 128 is set, else it becomes 0.
			if (Configurates == null)
				ArrayOfArrays = Flags & 0xfff;
			else if (FindBaseEvents())
				ArrayOfArrays = Configurates.HidePreview(Flags & 0xfff);
			else
				ArrayOfArrays = 0;
		}

		/// <summary>
		/// The format index survives only with CaseLabels and within 0..ElseToken. Flags are
		/// GroupType 16, ProxyUri 32, IsOnce 64 and CaseLabels 128, plus EscChar's low three bits,
		/// so GroupType, CaseLabels and EscChar 2 give 146.
		/// </summary>
		internal
		DockContainer(int PreRequest, bool CaseLabels, int IsMain, bool IsOnce,
			bool GroupType, bool ProxyUri, int EscChar, bool DataTypeId, bool CommitStampEnd, bool EffectiveName)
		{
			if (PreRequest < 0 || PreRequest > QueryDocument.ElseToken || !CaseLabels)
				ArrayOfArrays = 0;
			else
				ArrayOfArrays = PreRequest;

			if (IsMain < 0)
				OriginalString = 0;
			else if (IsMain > QueryDocument.CurrentManager)
				OriginalString = checked((ushort)QueryDocument.CurrentManager);
			else
				OriginalString = checked((ushort)IsMain);

			PrimitiveList = checked((byte)
				((GroupType ? 16 : 0) |
				(ProxyUri ? 32 : 0) |
				(IsOnce ? 64 : 0) |
				(CaseLabels ? 128 : 0)));

			ReleaseAll(EscChar);
			HasAwait= CommitStampEnd;
			ToplevelTypes= EffectiveName;
			KeyType = DataTypeId;
		}

		/// <summary>
		/// Bit 128 stays clear, so LogProc writes 0x0f as the format.
		/// </summary>
		internal
		DockContainer(int MyChild, bool TheString2)
		{
			OriginalString = checked((ushort)MyChild);
			PrimitiveList = (TheString2 ? (byte)0 : (byte)64); //Is BIFF8.

			ArrayOfArrays = 0; //no format by default.
		}

		override internal int WaitingForLock
		{
			get
			{
				return 520;
			}
		}

		/// <summary>
		/// Setting also sets bit 128, so the stored index takes effect.
		/// </summary>
		internal int LoggingRules
		{
			get {if (FindBaseEvents()) return ArrayOfArrays; return 0;}
			set
			{
				PrimitiveList = checked((byte)(PrimitiveList | 128));
				ArrayOfArrays = value;
			}
		}

		internal ushort OriginalString
		{
			get {return MdStatic;}
			set {if (value > QueryDocument.CurrentManager) value = (ushort)QueryDocument.CurrentManager; if (value < 0) value = 0; MdStatic = value;}
		}

		internal void ReadLine()
		{
			PrimitiveList = checked((byte)(PrimitiveList | 64));
		}

		internal void GetNameByType()
		{
			PrimitiveList = checked((byte)((PrimitiveList & ~64)));
		}

		/// <summary>
		/// Level 0 changes nothing. A level at or above Valuefff sets bit 32, and with IsWriteable
		/// Collapsed sets 16 while Expanded clears it; exactly one below with IsWriteable clears 32
		/// and sets 16 (Valuefff 3, level 2); otherwise both are cleared.
		/// </summary>
		internal void GetStreamQueue(int Valuefff, TCollapseChildrenMode IsReusable, bool IsWriteable)
		{
			int p = ReadSymbolFile();
			if (p == 0) return;

			if (p >= Valuefff)
			{
				PrimitiveList = checked((byte)(PrimitiveList | 32));

				if (IsWriteable)
				{
					if (IsReusable == TCollapseChildrenMode.Collapsed)
						PrimitiveList = checked((byte)(PrimitiveList | 16));

					if (IsReusable == TCollapseChildrenMode.Expanded)
					{
						PrimitiveList = checked((byte)((PrimitiveList & ~16)));
						return;
					}
				}
			}
			else if (IsWriteable && p == checked(Valuefff-1))
				PrimitiveList = checked((byte)((PrimitiveList & ~32) | 16));
			else
				PrimitiveList = checked((byte)((PrimitiveList & ~32) & ~16));
		}

		internal void GetCookies(bool KeysPerIndex)
		{
			if (KeysPerIndex)
				PrimitiveList = checked((byte)(PrimitiveList | 32));
			else
				PrimitiveList = checked((byte)((PrimitiveList & ~32)));
		}

		internal bool AssertInBounds()
		{
			return !((PrimitiveList & 64) == 64);
		}

		internal bool AcceptElements()
		{
			return (PrimitiveList & 16) == 16;
		}

		internal bool GetValidator()
		{
			return (PrimitiveList & 32) == 32;
		}

		internal bool FindBaseEvents()
		{
			return ((PrimitiveList & 128) == 128);
		}

		/// <summary>
		/// False only when the byte holds nothing but possibly bit 32, bit 32 matches IsLiteral and
		/// OriginalString equals CurrentQueue.
		/// </summary>
		internal bool IsFullyTrusted(int CurrentQueue, bool IsLiteral)
		{
			bool ParseInt64 = (PrimitiveList & 32) != 0;
			bool WantedBy = IsLiteral ^ ParseInt64;
			return (PrimitiveList & ~32) != 0 | WantedBy | !(OriginalString == CurrentQueue);
		}

		/// <summary>
		/// Adds bit 8 to the flag byte: 146 becomes 402.
		/// </summary>
		internal int SendIntroCard()
		{
			return unchecked((ushort)(PrimitiveList + 0x100)); //must pass full flags.
		}

		internal void DeepEquals(int ListItemText)
		{
			PrimitiveList = unchecked((byte)((byte)ListItemText));
		}

		/// <summary>
		/// Keeps bits 3-7 and stores IsCovariant's low three bits, so 9 stores level 1.
		/// </summary>
		internal void ReleaseAll(int IsCovariant)
		{
			PrimitiveList = checked((byte)((PrimitiveList & 248) | (IsCovariant & 7)));
		}

		internal int ReadSymbolFile()
		{
			return PrimitiveList & 7;
		}


		/// <summary>
		/// Raises CastTypeToken to EncodedValue, lowers ToolbarOrder to Member1 + 1, then caps
		/// CastTypeToken at ToolbarOrder: with EncodedValue 3 and Member1 9, 1 and 20 become 3 and
		/// 10.
		/// </summary>
		internal void VeryMagic1(
			RenderStatus SourcePath, BsonInfo RequestEmail, int EncodedValue, int Member1,
			int QualifiedName, uint CastTypeToken, uint ToolbarOrder)
		{
			if (CastTypeToken < EncodedValue)
				CastTypeToken = checked((ushort)EncodedValue);

			if (ToolbarOrder > checked(Member1 + 1))
				ToolbarOrder = checked((ushort)(Member1 + 1));

			if (CastTypeToken > ToolbarOrder)
				CastTypeToken = ToolbarOrder;


			LogProc(SourcePath, RequestEmail,
				QualifiedName, CastTypeToken, ToolbarOrder);
		}

		override protected SetUpFixture NeedsDummy(HorzJoinRec IsReadyForSend)
		{
			return (DockContainer)base.NeedsDummy(IsReadyForSend); //To allow for cast outside FlexCel.
		}

		override internal
		void IsMinima(RenderStatus ViewportWidth, BsonInfo JobStore, int Numbers)
		{
			FlxMessages.ThrowException(FlxErr.ErrInternal);
		}


		/// <summary>
		/// Passes 520 and IndexOf to ParseComment and HasRows to SortDescending, then sends through
		/// CalcChunkNum both bounds, the clamped OriginalString, a zero, PagesUsed, the flag word
		/// and the format word. The format is 0x0f unless bit 128 is set, in which case it is
		/// ArrayOfArrays mapped by EnumMethods.
		/// </summary>
		internal void LogProc(
			RenderStatus FullJobName, BsonInfo CommitStamp, int HasRows,
			uint SystemFlags, uint SpaRoom12)
		{
			FullJobName.ParseComment(520, checked((ushort)IndexOf()));
			FullJobName.SortDescending(HasRows);
			FullJobName.CalcChunkNum(checked((ushort)SystemFlags));
			FullJobName.CalcChunkNum(checked((ushort)SpaRoom12));
			ushort XfIndexH = OriginalString;
			if (XfIndexH > QueryDocument.CurrentManager)
				XfIndexH = checked((ushort)QueryDocument.CurrentManager);
			FullJobName.CalcChunkNum(XfIndexH);
			FullJobName.CalcChunkNum(0);
			FullJobName.CalcChunkNum(PagesUsed);
			FullJobName.CalcChunkNum(checked((ushort)SendIntroCard()));

			int FmtIdH = FindBaseEvents() ? CommitStamp.EnumMethods(ArrayOfArrays) : (ushort)0x0f;

			FoeList.SetScriptSite(FmtIdH);
			FullJobName.CalcChunkNum((ushort)GetLastEpochs(FmtIdH));
		}

		/// <summary>
		/// Index 15 with HasAwait and KeyType gives 15 + 4096 + 16384 = 20495.
		/// </summary>
		internal ushort GetLastEpochs(int BaseTimeUtc)
		{
			return checked((ushort)(BaseTimeUtc + (HasAwait ? 4096 : 0) + (ToplevelTypes ? 8192 : 0) + (KeyType ? 16384 : 0)));
		}


		override internal byte IsValueClass()
		{
			return (byte)0x08;
		}


		/// <summary>
		/// Skipped when ErrorSubcode exceeds 0x3fff. The third word has bit 0 set only when bits
		/// 128 and 32 are both set.
		/// </summary>
		override internal void AddCandidates(BackingField QuoteChar, int ErrorSubcode, InsertPosition IsApproved)
		{
			if (ErrorSubcode > 0x3fff) return;
			QuoteChar.ShowEmailList(0x08);

			QuoteChar.ValidateXml(checked((ushort)ErrorSubcode));
			ushort XfIndexH = OriginalString;
			if (XfIndexH > QueryDocument.CurrentManager)
				XfIndexH = checked((ushort)QueryDocument.CurrentManager);
			QuoteChar.ValidateXml(XfIndexH);

			ushort KerningH = 0;
			if (FindBaseEvents() && GetValidator())
				KerningH = checked((ushort)(KerningH | 1));
			QuoteChar.ValidateXml((ushort)KerningH);

			QuoteChar.ValidateXml(IsApproved.Dependency(LoggingRules));
		}

		/// <summary>
		/// LogProc passes this value with the record id.
		/// </summary>
		internal override int IndexOf()
		{
			return checked(base.IndexOf() + 12);
		}


		internal void OpenNamespace(SparkleFetcher IndentEnumBody)
		{
			TypeDefProps.GetViewFolder(ref DataSource, IndentEnumBody);
		}
	}
}
