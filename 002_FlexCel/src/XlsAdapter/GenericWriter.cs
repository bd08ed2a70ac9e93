/*
 * Converts table styles between TCustomTableStyle and a compact form. That form holds a name, two
 * usage flags and one optional PlacedSurface for each TTableStyleType, indexed by the enum's
 * integer value. ParseString reads a style and turns each section's format into an index in the
 * ThreeSection list of an IsNotPartial. TestMix rebuilds a style from those indices against such a
 * list. GenUnboxArg copies a style under a new name.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class GenericWriter
	{
		internal readonly string OutputSave;
		internal readonly bool IdlePool;
		internal readonly bool SliceSize;

		public GenericWriter(string TenantId, bool HookFormSubmit, bool AllNames)
		{
			OutputSave = TenantId;
			IdlePool = HookFormSubmit;
			SliceSize = AllNames;
		}

		/// <summary>
		/// One slot per TTableStyleType value; null means the style has no such section.
		/// </summary>
		private readonly PlacedSurface[] FoldingSection = new PlacedSurface[FlexCel.Core.KVPair.EnumGetValues<TTableStyleType>().Length];

		/// <summary>
		/// Number of non-null slots. GetHmacLength and ParseString keep it in step, and GenUnboxArg
		/// copies it.
		/// </summary>
		private int PermuteLookup;
		public int CounterHelp
		{
			get { return PermuteLookup; }
		}

		/// <summary>
		/// Ignores a negative SqlFilter, an out-of-range type and a slot already filled. So the
		/// first section given for a type wins, and PermuteLookup counts each slot once.
		/// </summary>
		internal void GetHmacLength(TTableStyleType ByteProperty, int ModuleType, int SqlFilter)
		{
			if (SqlFilter < 0) return;
			if ((int)ByteProperty < 0 || (int)ByteProperty >= FoldingSection.Length) return;
			if (FoldingSection[(int)ByteProperty] != null) return;

			FoldingSection[(int)ByteProperty] = new PlacedSurface(ByteProperty, ModuleType, SqlFilter);
			PermuteLookup++;

		}

		internal int GetXrdElements()
		{
			return FoldingSection.Length;
		}

		internal PlacedSurface SeekRandomly(TTableStyleType SubJoinQuery)
		{
			return FoldingSection[(int)SubJoinQuery];
		}

		internal TCustomTableStyle TestMix(IsNotPartial CanRedo)
		{
			TCustomTableStyle ts = new TCustomTableStyle();
			ts.Name = OutputSave;
			ts.CanBeUsedAsPivotTable = IdlePool;
			ts.CanBeUsedAsTable = SliceSize;

			// Only filled slots become sections, and RunAndWait sets each one's format and size.
			for (int i = 0; i < FlexCel.Core.KVPair.EnumGetValues<TTableStyleType>().Length; i++)
			{
				if (FoldingSection[i] != null)
				{
					ts.CreateSection((TTableStyleType)i);
					FoldingSection[i].RunAndWait(ts[(TTableStyleType)i], CanRedo);
				}
			}
			return ts;
		}

		internal static GenericWriter ParseString(TCustomTableStyle Rating, IsNotPartial ThreadPoolSize)
		
		{
			GenericWriter st = new GenericWriter(Rating.Name, Rating.CanBeUsedAsPivotTable, Rating.CanBeUsedAsTable);

			for (int i = 0; i < FlexCel.Core.KVPair.EnumGetValues<TTableStyleType>().Length; i++)
			{
				TTableStyleType se = (TTableStyleType)i;
				// WhenShutdown gives null for a missing section, and only non-null results are
				// counted.
				st.FoldingSection[i] = PlacedSurface.WhenShutdown(se, Rating[se], ThreadPoolSize);
				if (st.FoldingSection[i] != null) st.PermuteLookup++;
			}
			return st;
		}

		internal GenericWriter GenUnboxArg(string IsOnce)
		{
			GenericWriter st = new GenericWriter(IsOnce, IdlePool, SliceSize);
			// Each section is copied with GetOutMidColor, so the new style shares no PlacedSurface
			// with this one.
			for (int i = 0; i < FoldingSection.Length; i++)
			{
				if (FoldingSection[i] != null) st.FoldingSection[i] = FoldingSection[i].GetOutMidColor();
				st.PermuteLookup = PermuteLookup;
			}

			return st;
		}

	}

	/// <summary>
	/// One section in compact form: its type, its size (EventAction) and its formatting index
	/// (FileIsDirty).
	/// </summary>
	internal class PlacedSurface
	{
		internal readonly TTableStyleType CountdownEvent;
		internal readonly int EventAction;

		/// <summary>
		/// Points to formatting properties in the workbook. If -1, there are no formatting properties.
		/// </summary>
		internal readonly int FileIsDirty;

		public PlacedSurface(TTableStyleType CreatedType, int MyselfConst, int LoadedScripts)
		{
			CountdownEvent = CreatedType;
			EventAction = MyselfConst;
			FileIsDirty = LoadedScripts;
		}

		public PlacedSurface GetOutMidColor()
		{
			return new PlacedSurface(CountdownEvent, EventAction, FileIsDirty);
		}


		internal static PlacedSurface WhenShutdown(TTableStyleType NameSuffix, TCustomTableStyleSection Referrer, IsNotPartial SourceCodeLine)
		
		{
			// A missing section yields null. A present one always passes through AddSort, even
			// when its format is null.
			if (Referrer == null) return null;
			return new PlacedSurface(NameSuffix, Referrer.SectionSize, DeleteWikiPage(Referrer.Format, SourceCodeLine));
		}

		/// <summary>
		/// Copies the format into a new OsFlavor and returns the index that AddSort gives it in
		/// ThreeSection. The AlreadyExists result is not used.
		/// </summary>
		private static int DeleteWikiPage(TTableFormat Gearboxratios, IsNotPartial NeedTime)
		{
			OsFlavor tf = new OsFlavor();

			if (Gearboxratios != null)
			{
				if (Gearboxratios.HasFontBlock)
				{
					// Only colour, style and underline are kept: the font gets the placeholder
					// name "." and size 0, and its name and size apply flags are false.
					tf.Scoped = new TFlxFont(".", 0, Gearboxratios.Font.Color, Gearboxratios.Font.Style, Gearboxratios.Font.Underline, 0, 0, TFontScheme.None);
					tf.FlagSealed = new TFlxApplyFont();
					tf.FlagSealed.Name = false;
					tf.FlagSealed.Size20 = false;
					tf.FlagSealed.Color = Gearboxratios.ApplyFont.Color;
					tf.FlagSealed.StyleEx = RestartEvery(Gearboxratios.ApplyFont.BoldAndItalic, Gearboxratios.ApplyFont.Strikeout);
					tf.FlagSealed.Underline = Gearboxratios.ApplyFont.Underline;

				}
				// Fill is stored whenever a format exists, but the font and border parts only when
				// HasFontBlock or HasBorderBlock is set.
				tf.SearchService = new TCondFmtApplyFill(Gearboxratios.ApplyFill.Pattern, Gearboxratios.ApplyFill.FgColor, Gearboxratios.ApplyFill.BgColor);
				tf.CatchUpError = Gearboxratios.Fill.Clone();

				if (Gearboxratios.HasBorderBlock)
				{
					tf.Grocery = new TFlxApplyBorders();
					tf.IndexLocals = new TFlxBorders();

					tf.Grocery.Top = Gearboxratios.ApplyBorders.Top;
					tf.IndexLocals.Top = Gearboxratios.Borders.Top;

					tf.Grocery.Left = Gearboxratios.ApplyBorders.Left;
					tf.IndexLocals.Left = Gearboxratios.Borders.Left;

					tf.Grocery.Bottom = Gearboxratios.ApplyBorders.Bottom;
					tf.IndexLocals.Bottom = Gearboxratios.Borders.Bottom;

					tf.Grocery.Right = Gearboxratios.ApplyBorders.Right;
					tf.IndexLocals.Right = Gearboxratios.Borders.Right;

					tf.WriteAs = new TreeSet();
					tf.WriteAs.C0Table = Gearboxratios.ApplyBorders.InsideVertical;
					tf.WriteAs.ParentFactory = Gearboxratios.Borders.InsideVertical;

					tf.WriteAs.Tolerence = Gearboxratios.ApplyBorders.InsideHorizontal;
					tf.WriteAs.Checklist = Gearboxratios.Borders.InsideHorizontal;

				}



			}

			bool AlreadyExists;
			return NeedTime.ThreeSection.AddSort(tf, out AlreadyExists);
		}

		/// <summary>
		/// Builds the apply style mask. For example, (true, false) gives Bold | Italic, (false,
		/// true) gives StrikeOut, and (false, false) gives None.
		/// </summary>
		private static TFlxFontStyles RestartEvery(bool CustomType, bool SegmentsCount)
		{
			TFlxFontStyles fs = TFlxFontStyles.None;
			if (CustomType) fs |= TFlxFontStyles.Bold | TFlxFontStyles.Italic;
			if (SegmentsCount) fs |= TFlxFontStyles.StrikeOut;

			return fs;

		}


		internal void RunAndWait(TCustomTableStyleSection TypeToValidate, IsNotPartial KeyMaker)


		{
			// A negative index leaves the format unchanged, but the section size is set either
			// way.
			SetCurrent(FileIsDirty, TypeToValidate.Format, KeyMaker);
			TypeToValidate.SectionSize = EventAction;
		}


		/// <summary>
		/// Reverses DeleteWikiPage for the entry at PropertyB. Font, fill and borders are written
		/// into the format only for the parts the entry has.
		/// </summary>
		private static void SetCurrent(int PropertyB, TTableFormat IsResolved, IsNotPartial ADouble)
		
		{
			if (PropertyB < 0) return;
			OsFlavor tf = ADouble.ThreeSection[PropertyB];

			if(tf.FlagSealed != null && tf.Scoped != null)
			{
				IsResolved.ApplyFont.Color = tf.FlagSealed.Color;
				IsResolved.Font.Color = tf.Scoped.Color;

				// The StyleEx mask is split back into the bold-and-italic flag and the strikeout
				// flag.
				IsResolved.ApplyFont.BoldAndItalic = tf.FlagSealed.CheckOut();
				IsResolved.ApplyFont.Strikeout = tf.FlagSealed.HasStyleStrikeout();
				IsResolved.Font.Style = tf.Scoped.Style;

				IsResolved.ApplyFont.Underline = tf.FlagSealed.Underline;
				IsResolved.Font.Underline = tf.Scoped.Underline;
			}

			// The fill is copied only when present, because DeleteWikiPage stores none for a null
			// format.
			if (tf.SearchService != null && tf.CatchUpError != null)
			{
				IsResolved.ApplyFill = new TTableApplyFill(tf.SearchService.Pattern, tf.SearchService.FgColor, tf.SearchService.BgColor);
				IsResolved.Fill = tf.CatchUpError.Clone();
			}


			if (tf.Grocery != null && tf.IndexLocals != null)
			{
				IsResolved.ApplyBorders.Left = tf.Grocery.Left;
				IsResolved.Borders.Left = tf.IndexLocals.Left;

				IsResolved.ApplyBorders.Right = tf.Grocery.Right;
				IsResolved.Borders.Right = tf.IndexLocals.Right;

				IsResolved.ApplyBorders.Top = tf.Grocery.Top;
				IsResolved.Borders.Top = tf.IndexLocals.Top;

				IsResolved.ApplyBorders.Bottom = tf.Grocery.Bottom;
				IsResolved.Borders.Bottom = tf.IndexLocals.Bottom;

				IsResolved.ApplyBorders.InsideVertical = tf.WriteAs.C0Table;
				IsResolved.Borders.InsideVertical = tf.WriteAs.ParentFactory;

				IsResolved.ApplyBorders.InsideHorizontal = tf.WriteAs.Tolerence;
				IsResolved.Borders.InsideHorizontal = tf.WriteAs.Checklist;
			}
		}
	}

	#region JsonFormatter
	/// <summary>
	/// Value holder whose constructor only assigns its three fields.
	/// </summary>
	internal struct JsonFormatter
	{
		internal int BinderTypeName;
		internal TheConstructor UriPriority;
		internal bool Tasklist;
		internal JsonFormatter(int TabIndex, TheConstructor Suspended, bool ErrorMessages)
		{
			BinderTypeName = TabIndex;
			UriPriority = Suspended;
			Tasklist = ErrorMessages;
		}
	}
	#endregion
}
