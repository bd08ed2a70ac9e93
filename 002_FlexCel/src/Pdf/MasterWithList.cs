/*
 * Adds the parts shared by fonts backed by a DerivedNew: scaled metrics, the PDF font name, the
 * font descriptor, the glyph-set stream, and the split of text into runs at kerned pairs. Derived
 * classes supply AddEnumMembers, which turns characters into bytes, and GetSpaces, which returns
 * the glyph-set bytes. PostAsForm produces the encoded runs. InitObj1 writes the descriptor, then
 * calls GenericInst.MakeArray and, for an embedded subset, MarkTask.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using FlexCel.Core;

namespace FlexCel.Pdf
{
	internal abstract class MasterWithList: IndexedColumn
	{
		[Borrower]
		protected DerivedNew BeginNodeDict;
		[Borrower]
		protected HashSet<int> PostActions;

		[Borrower]
		protected GrantType GenericInst;
		protected bool AlreadyExists;

		protected TUIFontStyle NoSuchClient;

		#region Abstract Methods
		public abstract byte[] GetSpaces();


		protected abstract byte[] AddEnumMembers(string Value5, int VariableType, int IsFirstPage);

		#endregion

		protected MasterWithList(TUIFont ConfigManager, int Diagnostics, bool HasConstant, bool CurrentPC, GrantType WithTheSubject, TUIFontStyle CaseSensitive, LATextReader CurrentProcess)
			:base(ConfigManager, Diagnostics, CurrentPC, CurrentProcess)
		{
			AlreadyExists = HasConstant;
			GenericInst = WithTheSubject;
			BeginNodeDict = WithTheSubject.BarWaiter;
			PostActions = WithTheSubject.ViewCode;
			OnlyNancy = WithTheSubject.RepoHookWrite;
			NoSuchClient = CaseSensitive;
		}

		protected override TUIFontStyle Formats
		{
			get {return NoSuchClient;}
		}

		public bool StartTags
		{
			get {return BeginNodeDict != null && BeginNodeDict.IndentXml;}
		}

		public bool MultiMedia
		{
			get {return BeginNodeDict != null && BeginNodeDict.HasConstraints;}
		}

		/// <summary>
		/// Builds "/" followed, when embedding a subset, by a fixed six-letter tag and "+" chosen
		/// by style, then by DbType through TransformFor. The same arguments give the same string,
		/// so a dictionary and its descriptor can share the name.
		/// </summary>
		protected string FreezeInternal(bool Charset, bool RequestBody)
		{
			string Result = "/";
			if (RequestBody && Charset)
				Result += GetPluralizer();

			Result += Joiner.TransformFor(BeginNodeDict.DbType);

			return Result;
		}

		private string GetPluralizer()
		{
			if ((NoSuchClient & TUIFontStyle.Italic) != 0)
			{
				if ((NoSuchClient & TUIFontStyle.Bold) != 0)
					return "ABGVBI+";
				else
					return "ABGVAI+";
			}
			else if ((NoSuchClient & TUIFontStyle.Bold) != 0)
				return "ABGVAB+";
			else
				return "ABGVAA+";
		}


		public override double SourceType()
		{
			// Metrics are scaled to 1000 per SelectItem, e.g. 1854 with SelectItem 2048 gives
			// about 905.3.
			return BeginNodeDict.IndexSize * 1000d / BeginNodeDict.SelectItem;
		}

		public override double Enumerable()
		{
			return BeginNodeDict.IsProcessing * 1000d / BeginNodeDict.SelectItem;
		}

		public override double SetCausedBy()
		{
			return BeginNodeDict.DateTimeField * 1000d / BeginNodeDict.SelectItem;
		}

		public override double ReadMaxKey()
		{
			return BeginNodeDict.OriginalBar * 1000d / BeginNodeDict.SelectItem;
		}

		public override double GetCaretLine()
		{
			return BeginNodeDict.LogDate * 1000d / BeginNodeDict.SelectItem;
		}

		public override double IsCompatible()
		{
			return BeginNodeDict.SubProperName * 1000d / BeginNodeDict.SelectItem;
		}

		public override double Breakpoint()
		{
			return BeginNodeDict.HttpEndPoint * 1000d / BeginNodeDict.SelectItem;
		}

		protected void InitObj1(BaseSource TargetName, int JobStoreType, int ViewModelType, int EndCharacters, AnyActionMatch AreChanged, bool DateOfBirth, bool AddressExample)
		{
			// Throws ErrFontNotSupported before anything is written unless StartTags or MultiMedia
			// holds.
			if (!StartTags && !MultiMedia)
				PdfMessages.ThrowException(PdfErr.ErrFontNotSupported, FailCounter);

			TagController.UploadTextFile(AreChanged, TargetName, JobStoreType);
			TypeDefTable.RunAsPrompt(TargetName);
			TypeDefTable.ToNative(TargetName, TPdfToken.TypeName, TPdfToken.FontDescriptorName);
			TypeDefTable.StopService(TargetName, TPdfToken.FontNameName, FreezeInternal(DateOfBirth, AddressExample));
			string FontBBoxValue = TPdfTokens.GetString(TPdfToken.OpenArray) + BeginNodeDict.ErrorMessages.TestNullKey(BeginNodeDict.SelectItem) + TPdfTokens.GetString(TPdfToken.CloseArray);
			TypeDefTable.StopService(TargetName, TPdfToken.FontBBoxName, FontBBoxValue);
			TypeDefTable.GetLeaseId(TargetName, TPdfToken.FontAscentName, (int)Math.Round(BeginNodeDict.IsProcessing * 1000d / BeginNodeDict.SelectItem));
			TypeDefTable.GetLeaseId(TargetName, TPdfToken.FontDescentName, (int)Math.Round(BeginNodeDict.DateTimeField * 1000d / BeginNodeDict.SelectItem));
			TypeDefTable.GetLeaseId(TargetName, TPdfToken.CapHeightName, (int)Math.Round(BeginNodeDict.TypeAttr * 1000d / BeginNodeDict.SelectItem));
			TypeDefTable.StopService(TargetName, TPdfToken.ItalicAngleName, PairingHeap.ToMemberGetter(BeginNodeDict.ErrorSubcode));
			TypeDefTable.GetLeaseId(TargetName, TPdfToken.StemVName, 80);
			TypeDefTable.GetLeaseId(TargetName, TPdfToken.FlagsName, BeginNodeDict.CreatedType);
					
			if (DateOfBirth)
			{
				// The font file key is FontFile3 when StartTags holds and FontFile2 otherwise.
				// CIDSet is added only for a subset, pointing at ViewModelType.
				TPdfToken Embed = StartTags ? TPdfToken.FontFile3Name : TPdfToken.FontFile2Name;
				TypeDefTable.StopService(TargetName, Embed, TagController.SwitchOverBool(GenericInst.TestExists(TargetName, AreChanged)));
				if (AddressExample)
					TypeDefTable.StopService(TargetName, TPdfToken.CIDSetName, TagController.SwitchOverBool(ViewModelType));
			}

			TypeDefTable.IsNegative(TargetName);
			TagController.IsInvocable(TargetName);
			// MakeArray runs after the descriptor is closed. MarkTask then writes the glyph-set
			// stream only when both embedding and subsetting are on.
			GenericInst.MakeArray(TargetName, AreChanged, AlreadyExists, FreezeInternal(DateOfBirth, AddressExample));
			
			if (DateOfBirth && AddressExample)
				MarkTask(TargetName, AreChanged, ViewModelType, EndCharacters);
		}

		public void MarkTask(BaseSource PublicProperty, AnyActionMatch LoggerName, int StartMode, int WriteEncoding)
		{
			// The stream length goes in the separate object WriteEncoding. AutoShowDelay is read
			// before and after the bytes are written, and the difference is written after the
			// stream is closed.
			byte[] sp = GetSpaces();

			TagController.UploadTextFile(LoggerName, PublicProperty, StartMode);
			KVPair.TestTwoCs(PublicProperty, WriteEncoding, AlreadyExists);

			long OriginalPosition = PublicProperty.AutoShowDelay;
			bool OldLabeledLatLngs = PublicProperty.LabeledLatLngs;
			try
			{
				// LabeledLatLngs is set to AlreadyExists only while the bytes are written, and the
				// finally block restores it even if writing throws.
				PublicProperty.LabeledLatLngs = AlreadyExists;
				PublicProperty.SetMemberValue(sp);
			}
			finally
			{
				PublicProperty.LabeledLatLngs = OldLabeledLatLngs;
			}
			long EndPosition = PublicProperty.AutoShowDelay;

			KVPair.PrintVersion(PublicProperty);
			TagController.IsInvocable(PublicProperty);
			TagController.UploadTextFile(LoggerName, PublicProperty, WriteEncoding);
			PublicProperty.SetProcedures((EndPosition - OriginalPosition).ToString(CultureInfo.InvariantCulture));
			TagController.IsInvocable(PublicProperty);
		}

		public override IndexedColumn GetUsername(int MapValue, int ToolItem)
		{
			// Returns this font when TryGetNext accepts MapValue. Otherwise it asks the fallback
			// at level ToolItem, which searches its own fallbacks from ToolItem + 1, and gives
			// null once a level has no font.
			if (BeginNodeDict.TryGetNext(MapValue))
				return this;

			IndexedColumn ReadInt = SerializeStack(ToolItem);

			return ReadInt == null ? null : ReadInt.GetUsername(MapValue, ToolItem + 1);
		}

		protected UpdateQuery PostAsForm(BulkUpdater ImportsClauses, int UsingAliases, int CurrentTool, bool Finder)
		{
			// Runs are split only when Finder is set and there is at least one character. Each
			// pair of consecutive glyphs is looked up in FromUser.
			if (Finder && CurrentTool > 0)
			{
				BeginNodeDict.ReportError();
				UpdateQuery Result = new UpdateQuery();

				int LastGlyphToWrite = 0;
				double LastPosition = 0;

				int gid = BeginNodeDict.SetModifiers(ImportsClauses.Covariant[UsingAliases], false, OnlyNancy, PostActions);
				int prev_gid = 0;
				for (int i = 1; i < CurrentTool; i++)
				{
					prev_gid = gid;
					gid = BeginNodeDict.SetModifiers(ImportsClauses.Covariant[UsingAliases + i], false, OnlyNancy, PostActions);
                    
                    LastPosition += BeginNodeDict.AttachTo(prev_gid);
					// On a hit, the characters since the last split become a run carrying their
					// summed width and the pair value scaled by 1000/SelectItem. For "AVB" with an
					// entry for A,V, the runs are "A" and "VB".
					if (BeginNodeDict.FromUser.TryGetValue(SimpleCommand.ShowNode(prev_gid, gid), out int Extra))
					{
						Result.RetryButton.Add(new FakePolicy1(Joiner.IListRemoveAt(AddEnumMembers(ImportsClauses.Covariant, UsingAliases + LastGlyphToWrite, i - LastGlyphToWrite)), 0,0, LastPosition, Extra * 1000d / BeginNodeDict.SelectItem, 0, 0));
						LastGlyphToWrite = i;
						LastPosition = 0;
					}
				}
				// The loop only adds the width of the previous glyph, so the last glyph's width is
				// added here.
				LastPosition += BeginNodeDict.AttachTo(gid);
				Result.RetryButton.Add(new FakePolicy1(Joiner.IListRemoveAt(AddEnumMembers(ImportsClauses.Covariant, UsingAliases + LastGlyphToWrite, CurrentTool - LastGlyphToWrite)), 0,0, LastPosition, 0, 0, 0));
               
				return Result;
			}
			else
				return new UpdateQuery(Joiner.IListRemoveAt(AddEnumMembers(ImportsClauses.Covariant, UsingAliases, CurrentTool)), StartSSH(ImportsClauses, Finder, UsingAliases, CurrentTool));
		}
	}
}
