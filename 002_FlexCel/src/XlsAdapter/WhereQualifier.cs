/*
 * Converts table styles between TCustomTableStyle and a compact form in which each section keeps a
 * size and an index into a format table. WhereQualifier holds the name, two usage flags and one
 * DomRegion slot per TTableStyleType value. TestOkZero builds it from a TCustomTableStyle,
 * registering formats through FormattedPhone.MessageTest, and Test1x2x1 rebuilds the style by
 * looking those indices up again. DomRegion does the per-section work in both directions.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	#region WhereQualifier

	/// <summary>
	/// A table style, as defined in the xlsx file.
	/// </summary>
	internal class WhereQualifier
	{
		internal readonly string StoredContext;

		internal readonly bool BaseRuleSet;
		internal readonly bool AnyCPU;
		/// <summary>
		/// Sized from the length VerifyErrorUri returns for TTableStyleType, the same range the
		/// conversion loops walk; NumElements counts the filled slots.
		/// </summary>
		private readonly DomRegion[] Elements = new DomRegion[UrlNewTarget.VerifyErrorUri(typeof(TTableStyleType)).Length];
		private int NumElements;

		public int Creates
		{
			get { return NumElements; }
		}

		public WhereQualifier(string LoadedSchemas, bool BuildingEngine, bool CopyMerged)
		{
			StoredContext = LoadedSchemas;
			BaseRuleSet = BuildingEngine;
			AnyCPU = CopyMerged;
			NumElements = 0;
		}

		/// <summary>
		/// Ignores a negative format index, an out-of-range type and an already filled slot, so the
		/// first call for a type wins and NumElements rises only on a real insert.
		/// </summary>
		internal void WordBoundary4(TTableStyleType DialogState, int DaysExcluded, int Cusine)
		{
			if (Cusine < 0) return;
			if ((int)DialogState < 0 || (int)DialogState >= Elements.Length) return;
			if (Elements[(int)DialogState] != null) return;
			Elements[(int)DialogState] = new DomRegion(DialogState, DaysExcluded, Cusine);
			NumElements++;
		}

		/// <summary>
		/// Slot capacity, not the filled count, which Creates gives.
		/// </summary>
		internal int CreateColumns()
		{
			return Elements.Length;
		}

		/// <summary>
		/// No range check: the type must index within Elements, and an empty slot returns null.
		/// </summary>
		internal DomRegion ShouldMatch(TTableStyleType IsZeroInteger)
		{
			return Elements[(int) IsZeroInteger];
		}

		/// <summary>
		/// Only filled slots produce sections; each section is created before DomRegion writes into
		/// it through the indexer.
		/// </summary>
		internal TCustomTableStyle Test1x2x1(VBLexerMemento CancelText)
		{
			TCustomTableStyle Result = new TCustomTableStyle();
			Result.Name = StoredContext;
			Result.CanBeUsedAsPivotTable = BaseRuleSet;
			Result.CanBeUsedAsTable = AnyCPU;

			for (int i = 0; i < UrlNewTarget.VerifyErrorUri(typeof(TTableStyleType)).Length; i++)
			{
				if (Elements[i] != null)
				{
					Result.CreateSection((TTableStyleType)i );
					Elements[i].ListOfT(Result[(TTableStyleType)i], CancelText);
				}
			}
			return Result;
		}

		/// <summary>
		/// ForProperty returns null for a missing section, and only non-null results are counted.
		/// </summary>
		internal static WhereQualifier TestOkZero(TCustomTableStyle TheGuid1, VBLexerMemento ReplaceBanner)
		{
			WhereQualifier Result = new WhereQualifier(TheGuid1.Name, TheGuid1.CanBeUsedAsPivotTable, TheGuid1.CanBeUsedAsTable);
			for (int i = 0; i < UrlNewTarget.VerifyErrorUri(typeof(TTableStyleType)).Length; i++)
			{
				TTableStyleType j = (TTableStyleType)i;
				Result.Elements[i] = DomRegion.ForProperty(j, TheGuid1[j], ReplaceBanner);
				if (Result.Elements[i] != null) Result.NumElements++;
			}
			return Result;
		}

        /// <summary>
        /// Keeps the flags under a new name; each element is rebuilt through SetPath, so the copy
        /// shares no DomRegion with the source.
        /// </summary>
        internal WhereQualifier CheckIt(string RawDocuments)
        {            
            WhereQualifier Result = new WhereQualifier(RawDocuments, BaseRuleSet, AnyCPU);
            for (int i = 0; i < Elements.Length; i++)
            {
                if (Elements[i] != null)
                {
                    Result.Elements[i] = Elements[i].SetPath();
                }

                Result.NumElements = NumElements;
            }
            return Result;
        }
	}

	/// <summary>
	/// Volatile table style element
	/// </summary>
	internal class DomRegion
	{
        internal readonly TTableStyleType FdSpecialName;
		/// <summary>
		/// Section size, restored into SectionSize by ListOfT.
		/// </summary>
		internal readonly int PrefixElement;
		/// <summary>
		/// Index into the format table; a negative value makes SetReplayData leave the format
		/// unchanged.
		/// </summary>
		internal readonly int ShardRouter;

		public DomRegion(TTableStyleType ToolTip, int AnyChar, int Attendance)
		{
			FdSpecialName = ToolTip;
			PrefixElement = AnyChar;
			ShardRouter = Attendance;
		}

        public DomRegion SetPath()
        {
            return new DomRegion(FdSpecialName, PrefixElement, ShardRouter);
        }

        /// <summary>
        /// Returns null when the style lacks this section; otherwise pairs its size with the format
        /// index from CtorNull.
        /// </summary>
        internal static DomRegion ForProperty(TTableStyleType QnAServices, TCustomTableStyleSection RParToken, VBLexerMemento AddComments)
		{
			if (RParToken == null) return null;

			return new DomRegion(QnAServices, RParToken.SectionSize, CtorNull(RParToken.Format, AddComments));
		}

		/// <summary>
		/// Builds a GenericArg from the format and returns its table index; MessageTest reuses the
		/// index of an entry already mapped. A null format still registers an empty GenericArg. The
		/// font gets name "." and size 0, with name and size marked not applied. Fill is copied
		/// from any non-null format, and borders and inside lines only under HasBorderBlock.
		/// </summary>
		private static int CtorNull(TTableFormat IgnoreProxy, VBLexerMemento HasVariables)
		{
			GenericArg OrReceiver = new GenericArg();
			if (IgnoreProxy != null)
			{
				if (IgnoreProxy.HasFontBlock)
				{
					OrReceiver.AuthRequest = new TFlxFont(".", 0, IgnoreProxy.Font.Color, IgnoreProxy.Font.Style, IgnoreProxy.Font.Underline,
						0,0, TFontScheme.None);
					OrReceiver.BuiltInOrdinal = new TFlxApplyFont();
					OrReceiver.BuiltInOrdinal.Name = false;
                    OrReceiver.BuiltInOrdinal.Size20 = false;
					OrReceiver.BuiltInOrdinal.Color = IgnoreProxy.ApplyFont.Color;
					OrReceiver.BuiltInOrdinal.StyleEx = BatchImpl(IgnoreProxy.ApplyFont.BoldAndItalic, IgnoreProxy.ApplyFont.Strikeout);
					OrReceiver.BuiltInOrdinal.Underline = IgnoreProxy.ApplyFont.Underline;
				}

				OrReceiver.CurrentModule = new TCondFmtApplyFill(IgnoreProxy.ApplyFill.Pattern, IgnoreProxy.ApplyFill.FgColor, IgnoreProxy.ApplyFill.BgColor);
				OrReceiver.Framesize = IgnoreProxy.Fill.Clone();

				if (IgnoreProxy.HasBorderBlock)
				{
					OrReceiver.IsAtLineBegin = new TFlxApplyBorders();
					OrReceiver.Group = new TFlxBorders();

					OrReceiver.IsAtLineBegin.Top = IgnoreProxy.ApplyBorders.Top;
					OrReceiver.Group.Top = IgnoreProxy.Borders.Top;

					OrReceiver.IsAtLineBegin.Left = IgnoreProxy.ApplyBorders.Left;
					OrReceiver.Group.Left = IgnoreProxy.Borders.Left;

					OrReceiver.IsAtLineBegin.Bottom = IgnoreProxy.ApplyBorders.Bottom;
					OrReceiver.Group.Bottom = IgnoreProxy.Borders.Bottom;

					OrReceiver.IsAtLineBegin.Right = IgnoreProxy.ApplyBorders.Right;
					OrReceiver.Group.Right = IgnoreProxy.Borders.Right;

					OrReceiver.MasterInfo = new FormInput();
					OrReceiver.MasterInfo.WebException = IgnoreProxy.ApplyBorders.InsideVertical;
					OrReceiver.MasterInfo.DefaultMod = IgnoreProxy.Borders.InsideVertical;
					OrReceiver.MasterInfo.EntityFactory = IgnoreProxy.ApplyBorders.InsideHorizontal;
					OrReceiver.MasterInfo.ConfirmUpdate = IgnoreProxy.Borders.InsideHorizontal;
				}
			}

			bool Yi;
			return HasVariables.FormattedPhone.MessageTest(OrReceiver, out Yi);
		}

		/// <summary>
		/// BoldAndItalic sets both Bold and Italic. Example: (true, true) gives Bold | Italic |
		/// StrikeOut.
		/// </summary>
		private static TFlxFontStyles BatchImpl(bool Producttitle, bool ParentProperty)
		{
			TFlxFontStyles Result = TFlxFontStyles.None;
			if (Producttitle) Result |= TFlxFontStyles.Bold | TFlxFontStyles.Italic;
			if (ParentProperty) Result |= TFlxFontStyles.StrikeOut;

			return Result;
		}

		/// <summary>
		/// Copies the table entry at ShardRouter into the section's format, then restores its size.
		/// </summary>
		internal void ListOfT(TCustomTableStyleSection IsEventBus, VBLexerMemento ContainerType)
		{
			SetReplayData(ShardRouter, IsEventBus.Format, ContainerType);
			IsEventBus.SectionSize = PrefixElement;
		}

		private static void SetReplayData(int Timezone, TTableFormat CurrentHealth, VBLexerMemento BytesSent)
		{
			if (Timezone < 0) return;

			GenericArg OrReceiver = BytesSent.FormattedPhone[Timezone];

			// Font and apply flags exist together only when CtorNull saw HasFontBlock, so both
			// must be present.
			if (OrReceiver.BuiltInOrdinal != null && OrReceiver.AuthRequest != null)
			{
				CurrentHealth.ApplyFont.Color = OrReceiver.BuiltInOrdinal.Color;
				CurrentHealth.Font.Color = OrReceiver.AuthRequest.Color;

				CurrentHealth.ApplyFont.BoldAndItalic = OrReceiver.BuiltInOrdinal.AssertArgument();
				CurrentHealth.ApplyFont.Strikeout = OrReceiver.BuiltInOrdinal.HasStyleStrikeout();

				CurrentHealth.Font.Style = OrReceiver.AuthRequest.Style;

				CurrentHealth.ApplyFont.Underline = OrReceiver.BuiltInOrdinal.Underline;
				CurrentHealth.Font.Underline = OrReceiver.AuthRequest.Underline;
			}

			// The fill is copied only when present, because CtorNull stores none for a null format.
			if (OrReceiver.CurrentModule != null && OrReceiver.Framesize != null)
			{
				CurrentHealth.ApplyFill = new TTableApplyFill(OrReceiver.CurrentModule.Pattern, OrReceiver.CurrentModule.FgColor, OrReceiver.CurrentModule.BgColor);
				CurrentHealth.Fill = OrReceiver.Framesize.Clone();
			}

			// MasterInfo has no check of its own; CtorNull creates it in the same branch as
			// IsAtLineBegin and Group.
			if (OrReceiver.IsAtLineBegin != null && OrReceiver.Group != null)
			{
				CurrentHealth.ApplyBorders.Left = OrReceiver.IsAtLineBegin.Left;
				CurrentHealth.Borders.Left = OrReceiver.Group.Left;

				CurrentHealth.ApplyBorders.Right = OrReceiver.IsAtLineBegin.Right;
				CurrentHealth.Borders.Right = OrReceiver.Group.Right;

				CurrentHealth.ApplyBorders.Top = OrReceiver.IsAtLineBegin.Top;
				CurrentHealth.Borders.Top = OrReceiver.Group.Top;

				CurrentHealth.ApplyBorders.Bottom = OrReceiver.IsAtLineBegin.Bottom;
				CurrentHealth.Borders.Bottom = OrReceiver.Group.Bottom;

				CurrentHealth.ApplyBorders.InsideVertical = OrReceiver.MasterInfo.WebException;
				CurrentHealth.Borders.InsideVertical = OrReceiver.MasterInfo.DefaultMod;

				CurrentHealth.ApplyBorders.InsideHorizontal = OrReceiver.MasterInfo.EntityFactory;
				CurrentHealth.Borders.InsideHorizontal = OrReceiver.MasterInfo.ConfirmUpdate;
			}
		}

	}

	/// <summary>
	/// Unpacked Table Style
	/// </summary>
	internal struct JsPack
	{
		internal int VisitedNodes;
		internal TConditionalFormatList LoggerType;
		internal bool EndOfDocument;

		internal JsPack(int SkipReason, TConditionalFormatList TextLines, bool PostRequest)
		{
			VisitedNodes = SkipReason;
			LoggerType = TextLines;
			EndOfDocument = PostRequest;
		}
	}
	#endregion
}
