/*
 * Keeps a list of format entries together with a map from each entry to its list position, so that
 * the entry's position can be looked up. Base-list insertions and removals shift the stored
 * positions, and AppendPrintTo wraps in-place changes to an entry. Other methods copy entries from
 * another list while remapping their ids, gather which ids are in use, and write or size this list
 * together with a second list. When writing, built-in style keys are matched first and the
 * remaining entries get numbers from 16 upward.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	#region Searcher

	internal class Input1 : IbmQx5<NewTypeContext>
	{
		/// <summary>
		/// Position of each entry in the list; only entries recorded here can be found through
		/// CastToInt, and the map is emptied by InSearch2.
		/// </summary>
		readonly private FakeModel TfPos;

		internal Input1(): base()
		{
			TfPos = new FakeModel();
		}

		/// <summary>
		/// After an insertion that is not at the end, every stored position at or after the new
		/// index moves up one. The entry is then recorded at its new index, replacing any older
		/// position it had.
		/// </summary>
		internal override void TestHexData(NewTypeContext TheBool2, int BaseClassValue)
		{
			base.TestHexData(TheBool2, BaseClassValue);
			if(BaseClassValue < this.PropertyList-1)
				ReadParameters(BaseClassValue, 1);
			TfPos.Remove(TheBool2);
			TfPos[TheBool2] = BaseClassValue;
		}

		/// <summary>
		/// Mirrors TestHexData for a removal: positions after the removed index move down one. If
		/// the map still places this entry exactly at that index, AddIncludeFile is handed the
		/// entry, this list and the index.
		/// </summary>
		internal override void Test2x2(NewTypeContext HasSymbols, int IsBinary)
		{
			base.Test2x2(HasSymbols, IsBinary);
			if (TfPos.Count == 0)
				return;

			NewTypeContext lookDef = HasSymbols;
			if(IsBinary <= this.PropertyList)
				ReadParameters(IsBinary+1, -1);
			int pos;
			if (TfPos.TryGetValue(lookDef, out pos) && pos == IsBinary)
			{
				TfPos.AddIncludeFile(lookDef, this, IsBinary);
			}
		}

		/// <summary>
		/// Adds ValueIndexes to every stored position that is at least FastMod. For example, with
		/// {A:2, B:5} and an insert at 3, B becomes 6 and A stays 2. Keys are copied first so
		/// values can be rewritten inside the loop.
		/// </summary>
		private void ReadParameters(int FastMod, int ValueIndexes)
		{
			foreach (NewTypeContext LookDef in new List<NewTypeContext>(TfPos.Keys))
			{
				if(TfPos[LookDef] >= FastMod) TfPos[LookDef] = TfPos[LookDef] + ValueIndexes;
			}
		}

		#region IHiveSharedMemory Members
		public override void InSearch2()
		{
			TfPos.Clear();
			base.InSearch2();
		}

		#endregion

		#region ISearcher Members

		/// <summary>
		/// Yields -1 and false for an entry that is not in the map.
		/// </summary>
		internal bool CastToInt(NewTypeContext SalePrice, out int LockTime)
		{
			if (!TfPos.TryGetValue(SalePrice, out LockTime))
				LockTime = -1;
			return LockTime >= 0;
		}

		/// <summary>
		/// Moves every entry of SpaceId into this list, changing the shared entry objects as it
		/// goes. A positive RBraceToken is shifted by TraceLog, and one more if the result reaches
		/// 4: 2 shifted by 1 stays 3, but shifted by 2 it becomes 5. DocType is turned into a
		/// string through the source side and back into an id through the destination side.
		/// </summary>
		internal void LogExtension(Input1 SpaceId, int TraceLog, GoogleConsumer ZoomToWindow, GoogleConsumer PingWindow)
		{
			for (int i = 0; i < SpaceId.PropertyList; i++)
			{
				NewTypeContext de = SpaceId[i];
				if (de.RBraceToken > 0)
				{
					de.RBraceToken += TraceLog;
					if (de.RBraceToken >= 4) de.RBraceToken++;
				}

				string NewValue = string.Empty;
				int Value = de.DocType;

				NewValue = PingWindow.HasCoordinates.IsEqualTo(Value);
				de.DocType = ZoomToWindow.HasCoordinates.GetJMCStatus(NewValue);

				de.GetActiveChain(PingWindow.CanRedo, ZoomToWindow.CanRedo, 
					PingWindow.CONFUSED, ZoomToWindow.CONFUSED);
				this.IListRemoveAt(de);
			}
		}

		/// <summary>
		/// Returns a flag array of size AsDouble, in which each entry's GetPrevNode may set flags.
		/// </summary>
		internal bool[] HasDocs(int AsDouble, QueueMessage SpaWaxing, TextAnchor ConversationId, LayoutRenderer FontWeight)
		{
			bool[] result = new bool[AsDouble];

			for (int i = this.PropertyList, j = 0; j < i; j++)
				this[j].GetPrevNode(result, SpaWaxing, ConversationId, FontWeight, null, null);
			
			return result;
		}

		/// <summary>
		/// Entries mark the used indices in lut and feed values into se. Every unmarked index from
		/// 3 upward then takes the next value from se as a color, and the loop stops early once se
		/// is exhausted. Indices 0 to 2 are never assigned here.
		/// </summary>
		internal void GetMax(int ViewDispatcher, GoogleConsumer DefaultClosed, FlexCel.Core.IFlexCelPalette FAILED)
		{
			bool[] lut = new bool[ViewDispatcher];
			CV_DISCARDED se = new CV_DISCARDED();

			for (int i = this.PropertyList, j = 0; j < i; j++)
				this[j].GetPrevNode(lut, DefaultClosed.AutoFlush, DefaultClosed.CanRedo, DefaultClosed.CONFUSED, se, FAILED);
			using (IEnumerator<int> e = se.GetEnumerator())
			{
				for (int i = 3; i < ViewDispatcher; i++)
				{
					if (!lut[i]) 
					{
						if (!e.MoveNext()) return;
						FlexCel.Core.TUIColor xc = FlexCel.Core.TUIColor.IsOptimized(e.Current);
						DefaultClosed.ConvertToByte(i, xc);
					}
				}
			}
		}

		#endregion

		#region IXFPool Members

		/// <summary>
		/// The delegate reads the loop variable i. It still refers to the matching entry because
		/// AppendPrintTo runs the delegate before the loop advances.
		/// </summary>
		internal void NeedsDummy(int IsRecording, NewTypeContext SpaFacial, bool NextCommandId)
		{
			for (int i = this.PropertyList - 1; i >= 0; i--)
			{
				if (this[i].OpenTime == IsRecording)
				{
					AppendPrintTo(i, delegate()
					{
						if (NextCommandId)
						{
							this[i].OpenTime = 0;
						}
						else 
						{
							this[i].SetPoolSize(SpaFacial);
						}
					});
				}
			}
		}

		#endregion

		#region IHiveMemory Members

		/// <summary>
		/// Writing always needs the companion list, so this entry point only raises an internal
		/// error; SetWithBuffer does the work.
		/// </summary>
		public override void CreateWithTag(OemSymbol AnotherInt, LogEnabler NewRangeStop, int HistorySize)
		{
			XlsMessages.ThrowException(XlsErr.ErrInternal);
		}


		/// <summary>
		/// Order matters: entry 0 is written first, then the 14 built-in keys, then the companion's
		/// entry 0 and the unassigned entries. The companion's remaining entries come last, and
		/// they read the numbers in definedXFs.
		/// </summary>
		public void SetWithBuffer(OemSymbol Hierarchical, ref LogEnabler BestPhoto, Input1 SpecialVersion)
		{
			SpecialInput.StartReaders(PropertyList + SpecialVersion.PropertyList);
			uint currentTimestamp = 0;
			this[0].CheckError(Hierarchical, BestPhoto, 0, null, ref currentTimestamp);

			int[] definedXFs = new int[PropertyList]; //marks if that xf is already defined or not.
			BestPhoto.TestEvents = definedXFs;

			BestPhoto.ConfirmDelete[0] = 0; //0 is a virtual xf so we can write at least 15 built-in styles. But this way it does not count for calculating at the end if there are undefined xf.

			for (int j = 1; j < 15; j++) //Defined styles are not virtual, we need to check for them.
			{
				// j runs 1..14, so the arguments are (1,0), (2,0), (1,1), (2,1) … (2,6).
				string EightBits = PersonRaw.TestHashed((byte)(1+(j-1)%2), (j-1)/2);
				int index = BestPhoto.InlineBrTarget.Performers.AsFound(EightBits);
				if (index < 0) 
				{
					BestPhoto.ConfirmDelete[0]++;
					NewTypeContext.CleanUp(Hierarchical, ref currentTimestamp);
					continue;
				}
				this[index].CheckError(Hierarchical, BestPhoto, 0, null, ref currentTimestamp);
				// Two keys resolving to the same entry would give it two numbers, so this is
				// rejected.
				if (definedXFs[index] != 0) XlsMessages.ThrowException(XlsErr.ErrExcelInvalid);
				definedXFs[index] = j;
			}

			SpecialVersion[0].CheckError(Hierarchical, BestPhoto, 0, definedXFs, ref currentTimestamp);

			int newxf = 16;
			for (int i = 1, j = PropertyList; i < j; i++)
			{

				if (definedXFs[i] == 0) //Custom styles not linked to any format.
				{
					definedXFs[i] = newxf;
					this[i].CheckError(Hierarchical, BestPhoto, 0, null, ref currentTimestamp);
					newxf++;
				}
			}

			for (int i = 1, j = SpecialVersion.PropertyList; i < j; i++) 
				SpecialVersion[i].CheckError(Hierarchical, BestPhoto, 0, definedXFs, ref currentTimestamp);
			
			if (ReadLineInfo(BestPhoto.InlineBrTarget) || SpecialVersion.ReadLineInfo(BestPhoto.InlineBrTarget))
				EndingDailyAt(Hierarchical, BestPhoto, SpecialVersion, currentTimestamp, definedXFs);
		}

		internal override long HasOutModifier 
		{
			get 
			{ 
				FlxMessages.ThrowException(FlxErr.ErrInternal);
				return 0;
			}
		}

		internal long SignUpCommand 
		{
			get
			{
				return base.HasOutModifier;
			}
		}

		/// <summary>
		/// Size prediction that matches what SetWithBuffer writes. It counts 24 for each built-in
		/// key that is missing, the case where SetWithBuffer calls CleanUp instead. If any entry is
		/// defined, it also adds 24, plus the size and a 4 header for each nonzero record from both
		/// lists.
		/// </summary>
		internal long ParseResult(GoogleConsumer Referrer, Input1 LogDate)
		{
			long result = base.HasOutModifier+LogDate.SignUpCommand;

			for (int i = 1; i < 15; i++)
			{
				string EightBits = PersonRaw.TestHashed((byte)(1 + (i - 1) % 2), (i - 1) / 2);
				if (Referrer.Performers.AsFound(EightBits) < 0) result += 6*4;
			}

			if (ReadLineInfo(Referrer) || LogDate.ReadLineInfo(Referrer))
			{
				 result += 6*4;
				for (int i = 0; i < PropertyList; i++)
				{
					int recordSize = this[i].ConcatLines(Referrer);
					if (recordSize > 0) result += recordSize + 4;
				}

				for (int i = 0; i < LogDate.PropertyList; i++)
				{
					int recordSize = LogDate[i].ConcatLines(Referrer);
					if (recordSize > 0) result += recordSize + 4;
				}
			}

			return result;
		}

		private bool ReadLineInfo(GoogleConsumer HasLayoutInfo)
		{
			for (int i = 0; i < PropertyList; i++)
			{
				if (this[i].IsDefined(HasLayoutInfo)) return true;
			}

			return false;
		}

		/// <summary>
		/// The count passed to ReadOffset includes the missing built-in keys. Companion entries are
		/// numbered after the highest number used by this list, which is at least 15. For example,
		/// if the maximum is 20, companion entry 1 gets 21.
		/// </summary>
		private void EndingDailyAt(OemSymbol Chrome, LogEnabler InnerContent, Input1 NumberOne, uint ShowMinButton, int[] RatingCount)
		{
			TableEntity.ReadOffset(Chrome, PropertyList + NumberOne.PropertyList + InnerContent.ConfirmDelete[0], ShowMinButton);

			int maxassigned = 15;

			for (int i = 0, j = PropertyList; i < j; i++)
			{
				this[i].WriteIndent(RatingCount[i], Chrome, InnerContent);
				if (RatingCount[i] > maxassigned) maxassigned = RatingCount[i];
			}

			NumberOne[0].WriteIndent(15, Chrome, InnerContent);
			for (int i = 1, j = NumberOne.PropertyList; i < j; i++)
				NumberOne[i].WriteIndent(i + maxassigned, Chrome, InnerContent);
		}

		#endregion

		#region IHiveReploader Members

		internal void Passivate(WhenStep AcceptTypes, int Counter7, GoogleConsumer SpaceAsPlus)
		{
			AppendPrintTo(Counter7, delegate()
			{
				this[Counter7].CheckExists(AcceptTypes, SpaceAsPlus);
			});
		}

		/// <summary>
		/// Takes the entry out of the position map, runs the change, and records it again at the
		/// same index. This mirrors a removal followed by an insertion, without touching the list.
		/// </summary>
		internal void AppendPrintTo(int OnlyInC, System.Action LogOnProvider)
		{
			int pos;
			NewTypeContext LookDef = this[OnlyInC];
			if (TfPos.TryGetValue(LookDef, out pos) && pos == OnlyInC)
			{
				TfPos.AddIncludeFile(LookDef, this, OnlyInC);
			}
		
			LookDef.WriteEndArray();
			LogOnProvider();

			TfPos.Remove(LookDef);
			TfPos[LookDef] = OnlyInC;
		}
		#endregion

		#region ADAddXF Members

		internal void SetToolTip(GoogleConsumer IsNestedPublic)
		{
			if (this.PropertyList <= 0) 
				this.IListRemoveAt(new NewTypeContext(TFlxFormat.CreateStandard2007(), true, IsNestedPublic, true));
		}

		/// <summary>
		/// When the list is empty, adds a style entry that takes the first font if there is one. It
		/// then makes sure the (0,0) key exists, adding it with entry 0.
		/// </summary>
		internal void AddEffect(NullableEnums Forename, GoogleConsumer PaintBrushes)
		{
			if (this.PropertyList <= 0) 
			{
				TFlxFormat fmt = TFlxFormat.CreateStandard2007();
				if (PaintBrushes.AutoFlush.PropertyList > 0) fmt.Font = PaintBrushes.AutoFlush[0].SaveFile();
				fmt.IsStyle = true;
				this.IListRemoveAt(new NewTypeContext(fmt, true, PaintBrushes, false));
			}

			string utf8Key = PersonRaw.TestHashed(0, 0);
			if (!PaintBrushes.Performers.EnumAppDomains(utf8Key))
				PaintBrushes.Performers.Uninstall(utf8Key, 0);		
		}
		#endregion
	}
	#endregion
}
