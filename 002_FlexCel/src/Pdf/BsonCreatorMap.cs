/*
 * Writes a font into a PDF as a Type 0 composite font with Identity-H encoding, a CIDFontType2
 * descendant, a ToUnicode CMap stream and a font descriptor. FromFile turns text into two-byte
 * big-endian glyph codes. TestBsonSymbol and IsInsideType record each used character's width in
 * Processes and its Unicode mapping in FlexTopSpaceUnicodes. When a glyph is missing, IsInsideType
 * asks the SliceQualifier returned by ToHexString instead. TryPutRecord must run before ThunkName,
 * because it reserves the object ids that ThunkName writes and cross-references.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Pdf
{
	#region BsonCreatorMap
	internal class BsonCreatorMap : AMapEntry
	{
        #region Variables
        /// <summary>
        /// Character-to-code mapping gathered by IsInsideType; written into the ToUnicode stream
        /// only when MetaData.LogEnabled is null.
        /// </summary>
        GetDelegate FlexTopSpaceUnicodes;
        /// <summary>
        /// Font descriptor id; zero or less means TryPutRecord has not reserved this font's ids
        /// yet.
        /// </summary>
        int FdHasDefault;
		int IsFalse;
		int LassoPolygon;
		int MaxWorkingSet;
		/// <summary>
		/// Reserved only for subset fonts; otherwise it stays 0, but it is still handed to
		/// SetOwnerThread.
		/// </summary>
		int CalgMD5;
		int Stopping;
        /// <summary>
        /// Width data collected per character and written as the DW and W entries by TestType.
        /// </summary>
        LinearDiamond Processes;
        bool CharsRest;
        #endregion Variables

        #region Constructors

        public BsonCreatorMap(TUIFont Operand, int CurrentNode, TFontSubset CheckpointTag, bool AverageRating, bool Escaped, SimpleName WhenExpression, TUIFontStyle IsNegative, DefaultModel CodeColumn):
            base(Operand, CurrentNode, AverageRating, Escaped, WhenExpression, IsNegative, CodeColumn)
		{
            Processes = new LinearDiamond();
            FlexTopSpaceUnicodes = new GetDelegate();

            // Only TFontSubset.Subset counts as subsetting; this flag controls the two extra ids
            // and the base font name passed through RunQueries.
            CharsRest = CheckpointTag == TFontSubset.Subset;
		}
		#endregion Constructors

		#region Methods

        #region VisitEvaluateContent
        static string HandleRenamed() 
        {
            return RunnerForm.GetJobBuilder(TPdfToken.IdentityHName);
        }
        #endregion VisitEvaluateContent

		/// <summary>
		/// Stores the low 16 bits big-endian, so 0x1234 at offset 4 puts 0x12 at index 4 and 0x34
		/// at index 5.
		/// </summary>
		internal static void Test2Completed(byte[] AddNewLayer, int AllHidden, int Coefficient)
		{
			AddNewLayer[AllHidden + 1] = (byte)(Coefficient);
			AddNewLayer[AllHidden] = (byte)(Coefficient >> 8);
		}

        internal override byte[] FromFile(string Delete)
		{
			// Two bytes per char is the upper bound; a two-char unit still yields only two bytes.
			byte[] Result = new byte[2 * Delete.Length];
			
			int j = 0;
			int k = 0; //byte
			while (j < Delete.Length)
			{
				// When a two-char unit starts at j, UpdateSearch gives one code for both chars, so
				// j moves by 2 while k moves by 2.
				if (DebuggerTarget.ParseString(Delete, j)) 
				{
                    int code = DebuggerTarget.UpdateSearch(Delete, j);

                    var Gid = LastPrepareId.TestOkZero(code, true);
                    Test2Completed(Result, k, MetaData.Annotation(Gid, code));
					k += 2;
                    j += 2;
				} 
				else 
				{
                    var Gid = LastPrepareId.TestOkZero(Delete[j], true);
				    Test2Completed(Result, k, MetaData.Annotation(Gid, Delete[j]));
				    k += 2;
                    j++;
                }
			}
			// For 3 chars holding one two-char unit, the buffer has 6 bytes, 4 get written, and it
			// is trimmed to 4.
			if (k < Result.Length) System.Array.Resize(ref Result, k);
			return Result;
		}

		
		/// <summary>
		/// Sums widths: positions that InvokeMethod flags, or whose glyph comes from another
		/// SliceQualifier, are marked replaced with glyph 0. All other positions keep their own
		/// glyph id for GetStackFrame.
		/// </summary>
		public override double JoinKeywordFor(string SiteBase)
		{
			double w = 0;
			int[] Next = new int[SiteBase.Length];
			bool[] Replaced = new bool[SiteBase.Length];

			for (int i = 0; i < Next.Length; i++)
			{
				if (DebuggerTarget.InvokeMethod(SiteBase, i)) 
				{
					Replaced[i] = true;
					Next[i] = 0;
				} 
				else 
				{
					int code;
					code = DebuggerTarget.UpdateSearch(SiteBase, i);

					SliceQualifier Im = this.SiteName(code, 0);
					// A different font answers for this code, so its width is added here and the
					// position is excluded from this font's measurement.
					if (!object.ReferenceEquals(Im, this) && Im != null)
					{
						w += Im.JoinKeywordFor(DebuggerTarget.ComputeFlags(code));
						Replaced[i] = true;
						Next[i] = 0;
					}
					else
					{
						Next[i] = LastPrepareId.TestOkZero(code, true);
					}
				} 
			}
			return w + LastPrepareId.GetStackFrame(Next, Replaced);
		}

		

		/// <summary>
		/// Maps every char straight to a glyph id (flag false), with no two-char handling, then
		/// lets TraceMessage build the result.
		/// </summary>
		public override PersonList[] MultiplyTest(string Weather)
		{
			int[] Gids = new int[Weather.Length];

			for (int i = 0; i < Gids.Length; i++)
			{
				Gids[i] = LastPrepareId.TestOkZero(Weather[i], false);
			}
			return LastPrepareId.TraceMessage(Weather, Gids);
		}

		public override void TryPutRecord(JsonLists CausedBy, Watcher IsEndTag)
		{
			base.TryPutRecord(CausedBy, IsEndTag);
			// The guard keeps ids stable, so repeated calls reserve them only once.
			if (FdHasDefault <= 0)
			{
				FdHasDefault = IsEndTag.ForJob();
				IsFalse = IsEndTag.ForJob();
				LassoPolygon = IsEndTag.ForJob();
				MaxWorkingSet = IsEndTag.ForJob();

                if (CharsRest)
                {
                    CalgMD5 = IsEndTag.ForJob();
                    Stopping = IsEndTag.ForJob();
                }
			}
        }

        #region VisitCase
        /// <summary>
        /// Writes the default width (DW) and the per-glyph widths (W) into the CIDFont dictionary.
        /// </summary>
        void TestType(JsonLists Surrounding)
		{
            Required.ReadAssembly(Surrounding, TPdfToken.DWName, Processes.IsStaticResult());
            Required.RadioToggle(Surrounding, TPdfToken.WName, Processes.ContainsSingle());
		}
		#endregion VisitCase

        #region VisitForm
        /// <summary>
        /// Emits, in order, the Type 0 font, its CIDFont, PrimInterface output, the ToUnicode
        /// stream, and the descriptor objects. Every id used here must already be reserved.
        /// </summary>
        public override void ThunkName(JsonLists IsNestedFamily, Watcher TotalTime)
		{
			//Type 0 Font Object
			#region 1
            SpecialMessage.GetTextRun(TotalTime, IsNestedFamily, ConferenceDao);
            Required.SpecTestDivInt(IsNestedFamily);
            Required.TestJoin(IsNestedFamily, TPdfToken.TypeName, TPdfToken.FontName);
            Required.TestJoin(IsNestedFamily, TPdfToken.SubtypeName, TPdfToken.Type0Name);
            Required.RadioToggle(IsNestedFamily, TPdfToken.BaseFontName, this.RunQueries(true, CharsRest));
            Required.RadioToggle(IsNestedFamily, TPdfToken.EncodingName, HandleRenamed());
            // DescendantFonts is an array holding the single reference to the CIDFont object.
            Required.RadioToggle(IsNestedFamily, TPdfToken.DescendantFontsName, RunnerForm.GetJobBuilder(TPdfToken.OpenArray) + SpecialMessage.CanBind(IsFalse) + RunnerForm.GetJobBuilder(TPdfToken.CloseArray));
            Required.RadioToggle(IsNestedFamily, TPdfToken.ToUnicodeName, SpecialMessage.CanBind(LassoPolygon));
            Required.MixinWithArgs(IsNestedFamily);
            SpecialMessage.UpdateToken(IsNestedFamily);
			#endregion 1
			//CIDFont object
			#region 2
            SpecialMessage.GetTextRun(TotalTime, IsNestedFamily, IsFalse);
            Required.SpecTestDivInt(IsNestedFamily);
            Required.TestJoin(IsNestedFamily, TPdfToken.TypeName, TPdfToken.FontName);
            Required.TestJoin(IsNestedFamily, TPdfToken.SubtypeName, TPdfToken.CIDFontType2Name);
            Required.RadioToggle(IsNestedFamily, TPdfToken.BaseFontName, this.RunQueries(true, CharsRest));
            // CIDSystemInfo and CIDToGIDMap are written as fixed token text.
            ArrayHelper.StartEditing(IsNestedFamily, RunnerForm.GetJobBuilder(TPdfToken.CIDSystemInfo));
            ArrayHelper.StartEditing(IsNestedFamily, RunnerForm.GetJobBuilder(TPdfToken.CIDToGIDMap));

			TestType(IsNestedFamily);

            Required.RadioToggle(IsNestedFamily, TPdfToken.FontDescriptorName, SpecialMessage.CanBind(FdHasDefault));
            Required.MixinWithArgs(IsNestedFamily);
            SpecialMessage.UpdateToken(IsNestedFamily);
			#endregion 2
			#region 3
            IsNestedFamily.PrimInterface(TotalTime);
			#endregion 3

			#region 4
			WriteData(IsNestedFamily, TotalTime);
			#endregion 4
			//other objects

			#region 5
            SetOwnerThread(IsNestedFamily, FdHasDefault, CalgMD5, Stopping, TotalTime, true, CharsRest);
            #endregion 5
        }
		#endregion VisitForm

        #region WriteData
        /// <summary>
        /// Writes the ToUnicode stream, whose length is an indirect object. The byte count is
        /// measured from WhenEmpty before and after the body; e.g. 1000 before and 1350 after gives
        /// "350".
        /// </summary>
        void WriteData(JsonLists IsCount, Watcher ExplicitWidth)
		{
            SpecialMessage.GetTextRun(ExplicitWidth, IsCount, LassoPolygon);
            MethodAction.WriteObjectID(IsCount, MaxWorkingSet, Ordinal);
			long Length = IsCount.WhenEmpty;
			bool Encrypt = IsCount.IsAcquired;

			try
			{
				// Switches IsAcquired to this font's Ordinal only while the body is written; the
				// finally block restores it even if writing throws.
				IsCount.IsAcquired = this.Ordinal;
                PullAllWrapped(IsCount);
            }
			finally
			{
				IsCount.IsAcquired = Encrypt;
			}

			long Length2 = IsCount.WhenEmpty;
            MethodAction.NewCoClass(IsCount);
            SpecialMessage.UpdateToken(IsCount);
            SpecialMessage.GetTextRun(ExplicitWidth, IsCount, MaxWorkingSet); 
            ArrayHelper.StartEditing(IsCount, (Length2 - Length).ToString(System.Globalization.CultureInfo.InvariantCulture));
            SpecialMessage.UpdateToken(IsCount);

        }

        void PullAllWrapped(JsonLists SqlDbType)
        {
            // Carriage returns are stripped so the CMap header text uses bare line feeds.
            string Toa = RunnerForm.GetJobBuilder(TPdfToken.ToUnicodeData).Replace("\r", "");
            ArrayHelper.StartEditing(SqlDbType, Toa);

            if (MetaData.LogEnabled == null)
            {
                ArrayHelper.StartEditing(SqlDbType, this.FlexTopSpaceUnicodes.OnRender());
            }
            else
            {
                ArrayHelper.StartEditing(SqlDbType, MetaData.LogEnabled.OnlyChild.OnRender());
            }

            Toa = RunnerForm.GetJobBuilder(TPdfToken.ToUnicodeData2).Replace("\r", "");
            ArrayHelper.StartEditing(SqlDbType, Toa);
        }

        #endregion WriteData

        /// <summary>
        /// Builds a bitmask with the first PersistIfNull bits set, MSB first. For 10: 2 bytes,
        /// first 255, Pos 2, last 0xC0. MetaData.LogEnabled must be non-null here.
        /// </summary>
        public override byte[] WithAttribute()
        {
            int Length = (MetaData.LogEnabled.PersistIfNull - 1) / 8 + 1;
            byte[] Assignment = new byte[Length];
            for (int i = 0; i < Assignment.Length - 1; i++)
            {
                Assignment[i] = 255;
            }

            int Pos = (MetaData.LogEnabled.PersistIfNull - 1) % 8 + 1;
            // The shift binds as 255 << (8 - Pos); the cast keeps the low byte, so Pos 8 gives
            // 255.
            Assignment[Assignment.Length - 1] = (byte)(255 << 8 - Pos);

            return Assignment;
        }

        /// <summary>
        /// Returns whether this font has the glyph. If it doesn't, the next font at PreviousPath +
        /// 1 is tried, and a true result from it returns at once.
        /// </summary>
        public override bool IsInsideType(int FakeContainer, int PreviousPath)
        {
            bool IsHigh = LastPrepareId.WriteTypeID(FakeContainer);
            if (!IsHigh)
            {
                SliceQualifier Im = this.ToHexString((PreviousPath));
                if (Im != null && Im.IsInsideType(FakeContainer, PreviousPath + 1)) return true;
            }

            // The first font in the chain (PreviousPath 0) records the character even without the
            // glyph, so every requested character gets a mapping.
            if ((IsHigh || PreviousPath == 0))
            {
                int Gid = LastPrepareId.TestOkZero(FakeContainer, true);
                int c = MetaData.Annotation(Gid, FakeContainer);
                Processes.HwndHook((char)c, LastPrepareId.GetPermissions(Gid));
                FlexTopSpaceUnicodes.SetTitle(c, FakeContainer);
            }
            return IsHigh;
        }

        public override void TestBsonSymbol(string DebuggeeState)
        {
            for (int i = 0; i < DebuggeeState.Length; i++)
            {
                if (DebuggerTarget.ParseString(DebuggeeState, i)) 
				{
                    this.IsInsideType(DebuggerTarget.UpdateSearch(DebuggeeState, i), 0);
					// Skips the second char of a two-char unit already consumed by UpdateSearch.
					i++;
				} 
				else 
				{
					this.IsInsideType(DebuggeeState[i], 0);
				} 
            }
        }

        #endregion Methods
	}
	#endregion BsonCreatorMap

}
