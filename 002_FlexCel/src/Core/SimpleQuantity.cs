/*
 * Implements TRangeAggregator subclasses that reduce the numbers in a block of sheets, rows and
 * columns to a single value: a running product, the root of summed squares, a count of numbers, a
 * minimum, a maximum, and sums of squared, powered or absolute distances from a fixed center.
 * Every class has the same shape. OnFailed scans workbook cells after SendRunnerPage has adjusted
 * the six bounds, ButtonClick merges two results with errors winning and null counting as empty,
 * and Test1747Case2 reduces an in-memory object[,] instead. Many results are UnaryMutator
 * accumulators holding a Value and a Count, and TestSaturation folds one more number into one.
 * Four of the classes keep results in the workbook's Initialized store under a key built from the
 * bounds and evaluation state, returning a stored entry before scanning and storing the new result
 * after.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Core
{
    /// <summary>
    /// Multiplies the positive numbers in the range; OnFailed returns a UnaryMutator whose Value is
    /// the product and whose Count is how many factors were used.
    /// </summary>
    internal class SimpleQuantity : TRangeAggregator
	{
        /// <summary>
        /// The constructor is private, so this is the only instance and every caller shares it; the
        /// class holds no state.
        /// </summary>
        internal static readonly SimpleQuantity GreaterThan = new SimpleQuantity();

        private SimpleQuantity()
        {
        }

        internal override object OnFailed(TFormulaCellContext TestDataFile, string SectionType, int AutoFlush, int MTA2STA, int CreationTime, int Properties, int IsDouble, int ArrayLength, TEvalState TextEffects, TEvaluationId NumJobsFired)
        {
            // The six bounds are passed by ref so SendRunnerPage can adjust them before any loop
            // reads them; everything below uses the adjusted values, not the caller's.
            SendRunnerPage(ref AutoFlush, ref MTA2STA, ref CreationTime, ref Properties, ref IsDouble, ref ArrayLength);

            double MySum = 0;
            long count = 0;
            // Sheets run from AutoFlush to MTA2STA, rows from CreationTime to IsDouble, and
            // columns from ArrayLength down to Properties.
            for (int sheet = AutoFlush; sheet <= MTA2STA; sheet++)
            {
                int rows = TestDataFile.Workbook.GetRowCount(sheet);
                for (int r = CreationTime; r <= IsDouble; r++)
                {
                    // Once r passes the sheet's row count every later r does too, so the row loop
                    // ends for this sheet instead of testing each remaining row.
                    if (r > rows) break;
                    // When the evaluation state's Markers flag is set, hidden rows are left out
                    // entirely.
                    if (TextEffects.Markers && TestDataFile.Workbook.GetRowHidden(sheet, r)) continue;
                    // Walks the row's column indexes from the one ColToIndex gives for the right
                    // bound down to 1, so columns come from right to left.
                    for (int i = TestDataFile.Workbook.ColToIndex(sheet, r, ArrayLength); i > 0; i--)
                    {
                        int c = TestDataFile.Workbook.ColFromIndex(sheet, r, i);
                        // Columns past the right bound and column 0 are skipped; once a column
                        // falls below the left bound the remaining indexes come earlier still, so
                        // the walk stops.
                        if (c > ArrayLength || c == 0) continue;
                        if (c < Properties) break;

                        TCellType t;
                        TFlxFormulaErrorValue err;

                        // UpdateQuery returns the cell's number and reports its type in t and any
                        // error in err; UnassignedTok in err means the cell has no error.
                        double v = TestDataFile.Workbook.UpdateQuery(sheet, r, c, i, TextEffects, NumJobsFired, out t, out err);
                        if (err != TFlxFormulaErrorValue.UnassignedTok)
                        {
                            // With CurrentMembers set, error cells are ignored; otherwise the
                            // first error met becomes the result of the whole scan.
                            if (TextEffects.CurrentMembers) continue;
                            return err;
                        }

                        if (t != TCellType.Number) continue; //excel ignores string cells.
						// A zero or negative factor turns the whole result into #NUM!, whatever
						// the later cells hold.
						if (v <= 0) return TFlxFormulaErrorValue.ErrNum;

                        // The first factor replaces the starting 0 instead of multiplying it,
                        // which would pin the product at 0. Example: cells 2, 3 and 4 give 2, then
                        // 6, then 24, with count 3.
                        if (count > 0) MySum *= v;
                        else MySum = v;
						// An overflow to infinity, or a NaN, is reported as #NUM! the moment it
						// appears.
						if (double.IsNaN(MySum) || double.IsInfinity(MySum)) return TFlxFormulaErrorValue.ErrNum;

                        count++;
                    }
                }
            }

            // A range with no numbers yields Value 0 and Count 0, so Count is what tells an empty
            // range apart from a real product.
            return new UnaryMutator(MySum, count);
        }

        /// <summary>
        /// Errors are returned first, the left side before the right. A null side means nothing to
        /// merge and the other side is returned as is, so two nulls give null. Any other value that
        /// is not a UnaryMutator gives #VALUE!, and two accumulators are combined by
        /// ShouldBeOfType.
        /// </summary>
        internal override object ButtonClick(object OtherMethods, object AllowDropOrder, bool NewRangeStart)
        {
            if (OtherMethods is TFlxFormulaErrorValue) return OtherMethods;
            if (AllowDropOrder is TFlxFormulaErrorValue) return AllowDropOrder;
            UnaryMutator m1 = OtherMethods as UnaryMutator;
            UnaryMutator m2 = AllowDropOrder as UnaryMutator;

            if (m1 == null)
            {
                if (OtherMethods == null) return m2;
                return TFlxFormulaErrorValue.ErrValue;
            }

            if (m2 == null)
            {
                if (AllowDropOrder == null) return m1;
                return TFlxFormulaErrorValue.ErrValue;
            }

            return m1.ShouldBeOfType(m2);
		}

		/// <summary>
		/// Array form of the product. An error entry is returned; other non-double entries such as
		/// strings and bools are skipped, and a non-positive number gives #NUM!.
		/// </summary>
		internal override object Test1747Case2(object[,] WasDisposed)
		{
			// Value starts at 0 but is overwritten by the first factor, as in the cell scan.
			UnaryMutator myMut = new UnaryMutator(0, 0);	
			for (int row = 0; row < WasDisposed.GetLength(0); row++)
			{
				for (int col = 0; col < WasDisposed.GetLength(1); col++)
				{
					object o = WasDisposed[row, col];
					if (o is TFlxFormulaErrorValue) return o;
					if (!(o is double)) continue;
					if ((double)o <= 0) return TFlxFormulaErrorValue.ErrNum;

					// Count 0 means no factor has been seen yet, so the first one is stored rather
					// than multiplied.
					if (myMut.Count == 0) myMut.Value = (double)o;
					else myMut.Value *= (double)o;
					myMut.Count++;
				}
			}

			return myMut;
		}

        /// <summary>
        /// Folds one more number into an existing accumulator with the same first-value rule, then
        /// bumps Count.
        /// </summary>
        internal override void TestSaturation(UnaryMutator ActualUri, double Pixels)
        {
            if (ActualUri.Count == 0) ActualUri.Value = Pixels;
            else ActualUri.Value *= Pixels;
            ActualUri.Count++;
        }

	}

	#region Simple
	/// <summary>
	/// Returns the square root of the sum of squares of the numbers in the range, as a plain double
	/// rather than an accumulator; it keeps no count and does not use the workbook store.
	/// </summary>
	internal class NancyOwinHost : TRangeAggregator
	{
        /// <summary>
        /// A ready-made shared instance; the class holds no fields, so one object serves every
        /// call.
        /// </summary>
        internal static readonly NancyOwinHost IntProperty1 = new NancyOwinHost();

		internal override object OnFailed(TFormulaCellContext FontColor, string IsDeferred, int SessionMode, int EndPoint, int Projector, int ParentItem, int IsConnecting, int EditMode, TEvalState IsNestedPublic, TEvaluationId IsDebuggable)
		{
			// Same bound adjustment and right-to-left cell walk as the other scans, with columns
			// limited by ParentItem and EditMode.
			SendRunnerPage(ref SessionMode, ref EndPoint, ref Projector, ref ParentItem, ref IsConnecting, ref EditMode);

			double MySum = 0;
			for (int sheet = SessionMode; sheet <= EndPoint; sheet++)
			{
				int rows = FontColor.Workbook.GetRowCount(sheet);
				for (int r = Projector; r <= IsConnecting; r++)
				{
					if (r > rows) break;
					if (IsNestedPublic.Markers && FontColor.Workbook.GetRowHidden(sheet, r)) continue;
					for (int i = FontColor.Workbook.ColToIndex(sheet, r, EditMode); i > 0; i--)
					{
						int c = FontColor.Workbook.ColFromIndex(sheet, r, i);
                        if (c > EditMode || c == 0) continue;
                        if (c < ParentItem) break;

						TCellType t;
						TFlxFormulaErrorValue err;

						double v = FontColor.Workbook.UpdateQuery(sheet, r, c, i, IsNestedPublic, IsDebuggable, out t, out err);
						if (err != TFlxFormulaErrorValue.UnassignedTok)
						{
							// Error cells are skipped under CurrentMembers; otherwise the first
							// one ends the scan as its result.
							if (IsNestedPublic.CurrentMembers) continue;
							return err;
						}

						if (t != TCellType.Number) continue; //excel ignores string cells.

						// Squares are added with no sign check, so negative cells weigh the same
						// as positive ones: -3 and 4 give 9 + 16 = 25.
						MySum += v * v;
					}
				}
			}
			// An empty range, or one with no numbers, yields Math.Sqrt(0) = 0 rather than null.
			return Math.Sqrt(MySum);
		}

		/// <summary>
		/// Each side is already a root, so squaring both before taking a new root gives the root of
		/// the combined sum: 3 (the root of 9) and 4 (the root of 16) merge to 5, the root of 25.
		/// </summary>
		internal override object ButtonClick(object Steppers, object TypeCharacter, bool CachedChunks)
		{
            if (Steppers is TFlxFormulaErrorValue) return Steppers;
            if (TypeCharacter is TFlxFormulaErrorValue) return TypeCharacter;

			double x = 0;
			// A null side stays at 0 and adds nothing; a value ReadLines cannot read as a number,
			// with CachedChunks passed through, gives #VALUE!.
			if (Steppers != null && !TParsedToken.ReadLines(Steppers, out x, CachedChunks))
			{
				return TFlxFormulaErrorValue.ErrValue;
			}

            double y = 0;
			if (TypeCharacter != null && !TParsedToken.ReadLines(TypeCharacter, out y, CachedChunks))
			{
				return TFlxFormulaErrorValue.ErrValue;
			}

			return Math.Sqrt(x * x + y * y);
		}

		/// <summary>
		/// Array form: the first error entry is returned, non-double entries are skipped, and the
		/// result is 0 when no doubles are present.
		/// </summary>
		internal override object Test1747Case2(object[,] RawImage)
		{
			double ms = 0;

			for (int row = 0; row < RawImage.GetLength(0); row++)
			{
				for (int col = 0; col < RawImage.GetLength(1); col++)
				{
					object o = RawImage[row, col];
                    if (o is TFlxFormulaErrorValue) return o;
					if (!(o is double)) continue;
					ms += ((double)o) * ((double)o);
				}
			}

			return Math.Sqrt(ms);
		}

		#endregion

	}

	#region FullDataRangeProcessors
	/// <summary>
	/// Counts the numeric cells in the range, returning a UnaryMutator with Value 0 and the count
	/// in Count; each cell is evaluated only for its type.
	/// </summary>
	internal class TypeElement : TRangeAggregator
	{
        /// <summary>
        /// A ready-made shared instance; the class holds no fields.
        /// </summary>
        internal static readonly TypeElement TweetConduit = new TypeElement();

		internal override object OnFailed(TFormulaCellContext IsModifiable, string XOffset, int LastDocument, int AutoReload, int AsDouble, int GenderEnum, int MINUTE, int ContentLength, TEvalState CodeValue1, TEvaluationId QuoteName)
		{
			SendRunnerPage(ref LastDocument, ref AutoReload, ref AsDouble, ref GenderEnum, ref MINUTE, ref ContentLength);

			UnaryMutator NumbersFound = null;

			// Key for the workbook's Initialized store, made of the adjusted bounds plus the
			// evaluation state, so the same range under another state gets its own entry.
			EMoveMethod TestMethod = new EMoveMethod(LastDocument, AutoReload, AsDouble, GenderEnum, MINUTE, ContentLength, CodeValue1);
			// When IsHexDigit finds an entry under UrlEndpoints.Connector for this key, that
			// stored accumulator is returned and no cell is read.
			if (IsModifiable.Workbook.Initialized.IsHexDigit(UrlEndpoints.Connector, TestMethod, out NumbersFound))
				return NumbersFound;

			long count = 0;

			for (int sheet = LastDocument; sheet <= AutoReload; sheet++)
			{
				int rows = IsModifiable.Workbook.GetRowCount(sheet);
				for (int r = AsDouble; r <= MINUTE; r++)
				{
					if (r > rows) break;
					if (CodeValue1.Markers && IsModifiable.Workbook.GetRowHidden(sheet, r)) continue;
					for (int i = IsModifiable.Workbook.ColToIndex(sheet, r, ContentLength); i > 0; i--)
					{
						int c = IsModifiable.Workbook.ColFromIndex(sheet, r, i);
                        if (c > ContentLength || c == 0) continue;
                        if (c < GenderEnum) break;

						TCellType t;
						TFlxFormulaErrorValue err;

						// The returned number is discarded; only t and err matter here.
						IsModifiable.Workbook.UpdateQuery(sheet, r, c, i, CodeValue1, QuoteName, out t, out err);

						// Error cells are skipped only under CurrentMembers; otherwise they fall
						// through and are counted only if t is Number, so an error never ends this
						// scan.
						if (err != TFlxFormulaErrorValue.UnassignedTok && CodeValue1.CurrentMembers) continue;
						// StateDef is checked after each cell that gets this far, and once it is
						// set the whole result is #N/A.
						if (CodeValue1.StateDef) return TFlxFormulaErrorValue.ErrNA;
						if (t == TCellType.Number) count++;
					}
				}
			}

			// The count is stored under the same key used for the lookup, so a later call with
			// matching bounds and state returns it without a scan.
			UnaryMutator m = new UnaryMutator(0, count);
			IsModifiable.Workbook.Initialized.GetRunAs(UrlEndpoints.Connector, TestMethod, m);
			return m;
		}

		/// <summary>
		/// Merges like the other accumulator types: errors first, a null side returns the other
		/// side, non-accumulators give #VALUE!, and two accumulators are combined by
		/// FakeMyMessages.
		/// </summary>
		internal override object ButtonClick(object DefaultLabel, object PortType, bool IsChildContext)
		{
            if (DefaultLabel is TFlxFormulaErrorValue) return DefaultLabel;
            if (PortType is TFlxFormulaErrorValue) return PortType;
			UnaryMutator m1 = DefaultLabel as UnaryMutator;
			UnaryMutator m2 = PortType as UnaryMutator;

			if (m1 == null)
			{
				if (DefaultLabel == null) return m2;
				return TFlxFormulaErrorValue.ErrValue;
			}

			if (m2 == null)
			{
				if (PortType == null) return m1;
				return TFlxFormulaErrorValue.ErrValue;
			}

			return m1.FakeMyMessages(m2);
		}


		/// <summary>
		/// Array form counts only double entries; errors, strings and bools are all left out and
		/// none ends the loop. Example: entries 1, "a", true and 2.5 give Count 2.
		/// </summary>
		internal override object Test1747Case2(object[,] AppSecret)
		{
			UnaryMutator myMut = new UnaryMutator(0, 0);	
			for (int row = 0; row < AppSecret.GetLength(0); row++)
			{
				for (int col = 0; col < AppSecret.GetLength(1); col++)
				{
					if (!(AppSecret[row, col] is double)) continue;
					myMut.Count++;
				}
			}

			return myMut;
		}
	}

	#endregion

	#region FullDataRangeS

	/// <summary>
	/// Finds the smallest number in the range. The instance with the flag set also treats bools as
	/// numbers and strings as 0; the other skips both.
	/// </summary>
	internal class HeadResponse : TRangeAggregator
	{
        /// <summary>
        /// The private constructor makes these the only two instances: WordLeft skips bools and
        /// strings, DefaultShards counts them.
        /// </summary>
        internal static readonly HeadResponse WordLeft = new HeadResponse(false);
        internal static readonly HeadResponse DefaultShards = new HeadResponse(true);
		private readonly bool Property1;

		private HeadResponse(bool GameObject)
		{
			this.Property1 = GameObject;
		}

		internal override object OnFailed(TFormulaCellContext ReplaceBanner, string LastEventId, int MotionUtil, int TypeMap, int IsProcessed, int AsToken, int ScfEnergy, int LastWarning, TEvalState AccessCode, TEvaluationId Counter8)
		{
            SendRunnerPage(ref MotionUtil, ref TypeMap, ref IsProcessed, ref AsToken, ref ScfEnergy, ref LastWarning);
			

			double NumbersFound;
			bool firstTime = true;
			
			EMoveMethod TestMethod = new EMoveMethod(MotionUtil, TypeMap, IsProcessed, AsToken, ScfEnergy, LastWarning, AccessCode);
			// The flag also picks the store key, Slow or Normal, so the two modes never share a
			// stored minimum.
			LoggingRule Lr = Property1? LoggingRule.Slow: LoggingRule.Normal;
			// A stored minimum for this key is returned before any cell is read.
			if (ReplaceBanner.Workbook.Initialized.ToggleOption(Lr, TestMethod, out NumbersFound))
				return NumbersFound;

			// The out value from the lookup is reset here; firstTime, not this 0, decides whether
			// any minimum has been found.
			NumbersFound = 0;
			for (int sheet = MotionUtil; sheet <= TypeMap; sheet++)
			{
				int rows = ReplaceBanner.Workbook.GetRowCount(sheet);
				for (int r = IsProcessed; r <= ScfEnergy; r++)
				{
					if (r > rows) break;
					if (AccessCode.Markers && ReplaceBanner.Workbook.GetRowHidden(sheet, r)) continue;
					for (int i = ReplaceBanner.Workbook.ColToIndex(sheet, r, LastWarning); i > 0; i--)
					{
						int c = ReplaceBanner.Workbook.ColFromIndex(sheet, r, i);
                        if (c > LastWarning || c == 0) continue;
                        if (c < AsToken) break;

						TCellType t;
						TFlxFormulaErrorValue err;

						double v = ReplaceBanner.Workbook.UpdateQuery(sheet, r, c, i, AccessCode, Counter8, out t, out err);
						if (err != TFlxFormulaErrorValue.UnassignedTok)
						{
							if (AccessCode.CurrentMembers) continue;
							return err;
						}

						// With Property1 set, a bool keeps the number UpdateQuery gave and a
						// string becomes 0. Example: cells 5, "x" and 7 give a minimum of 0 in
						// that mode and 5 otherwise.
						if (t == TCellType.Bool && Property1) t = TCellType.Number;
						if (t == TCellType.String && Property1)
						{
							v = 0;
							t = TCellType.Number;
						}

						if (t != TCellType.Number) continue; //excel ignores string cells.

						// firstTime lets the first number replace the placeholder 0 even when it
						// is larger than 0.
						if (firstTime || v < NumbersFound)
						{
							NumbersFound = v;
							firstTime = false;
						}
					}
				}
			}

			// With no number found the result is null and nothing is stored, so the next call
			// scans again.
			if (firstTime) return null;
			ReplaceBanner.Workbook.Initialized.PreviousErrors(Lr, TestMethod, NumbersFound);
			return NumbersFound;
		}

		/// <summary>
		/// Errors win, left first. A null side returns the other side unchanged, without reading it
		/// as a number. Otherwise both sides are read with Formats and the smaller is returned, or
		/// #VALUE! if either can't be read.
		/// </summary>
		internal override object ButtonClick(object TypeToValidate, object CanUndo, bool Formats)
		{
			if (TypeToValidate is TFlxFormulaErrorValue) return TypeToValidate;
			if (CanUndo is TFlxFormulaErrorValue) return CanUndo;

			double NumbersFound = 0;
			if (TypeToValidate == null) return CanUndo;

			if (!TParsedToken.ReadLines(TypeToValidate, out NumbersFound, Formats))
			{
				return TFlxFormulaErrorValue.ErrValue;
			}

			double Type4 = 0;
			if (CanUndo == null) return TypeToValidate;

			if (!TParsedToken.ReadLines(CanUndo, out Type4, Formats))
			{
				return TFlxFormulaErrorValue.ErrValue;
			}

			return Math.Min(NumbersFound, Type4);
		}

		/// <summary>
		/// Array form: the first error entry is returned, non-doubles are skipped whatever the flag
		/// says, and null comes back when no double is present.
		/// </summary>
		internal override object Test1747Case2(object[,] ScrollOffset)
		{
			object ms = null;

			for (int row = 0; row < ScrollOffset.GetLength(0); row++)
			{
				for (int col = 0; col < ScrollOffset.GetLength(1); col++)
				{
					if (ScrollOffset[row, col] is TFlxFormulaErrorValue) return ScrollOffset[row, col];
					if (!(ScrollOffset[row, col] is double)) continue;
					double Numbers = (double)ScrollOffset[row, col];

					if (ms == null || ((double)ms) > Numbers) ms = Numbers;
				}
			}

			return ms;
		}
	}

	#endregion

	/// <summary>
	/// Finds the largest number in the range, mirroring the minimum class, with its own store keys
	/// Max and MaxA.
	/// </summary>
	internal class Parent: TRangeAggregator
	{
        /// <summary>
        /// SavedCulture skips bools and strings; TimeoutPeriod treats bools as numbers and strings
        /// as 0. The private constructor makes these the only two instances.
        /// </summary>
        internal static readonly Parent SavedCulture = new Parent(false);
        internal static readonly Parent TimeoutPeriod = new Parent(true);
		private readonly bool Ampersand;

        private Parent(bool ResourceFiles)
		{
			this.Ampersand = ResourceFiles;
		}

		internal override object OnFailed(TFormulaCellContext IsReusable, string Discard, int DataSize, int Statement, int ExitCode, int Coolness, int IsSkip, int SetupState, TEvalState ClassSize, TEvaluationId ObjectsLoaded)
		{
			SendRunnerPage(ref DataSize, ref Statement, ref ExitCode, ref Coolness, ref IsSkip, ref SetupState);


			double NumbersFound;
			bool firstTime = true;
			
			EMoveMethod TestMethod = new EMoveMethod(DataSize, Statement, ExitCode, Coolness, IsSkip, SetupState, ClassSize);
			// The flag picks the store key, so the two modes keep separate stored maximums.
			LoggingRule Lr = Ampersand? LoggingRule.MaxA: LoggingRule.Max;
			if (IsReusable.Workbook.Initialized.ToggleOption(Lr, TestMethod, out NumbersFound))
				return NumbersFound;

			NumbersFound = 0;
			for (int sheet = DataSize; sheet <= Statement; sheet++)
			{
				int rows = IsReusable.Workbook.GetRowCount(sheet);
				for (int r = ExitCode; r <= IsSkip; r++)
				{
					if (r > rows) break;
					if (ClassSize.Markers && IsReusable.Workbook.GetRowHidden(sheet, r)) continue;
					for (int i = IsReusable.Workbook.ColToIndex(sheet, r, SetupState); i > 0; i--)
					{
						int c = IsReusable.Workbook.ColFromIndex(sheet, r, i);
                        if (c > SetupState || c == 0) continue;
                        if (c < Coolness) break;

						TCellType t;
						TFlxFormulaErrorValue err;

						double v = IsReusable.Workbook.UpdateQuery(sheet, r, c, i, ClassSize, ObjectsLoaded, out t, out err);
						if (err != TFlxFormulaErrorValue.UnassignedTok)
						{
							if (ClassSize.CurrentMembers) continue;
							return err;
						}

						// Example with Ampersand set: cells -4 and "x" give a maximum of 0,
						// because the string counts as 0; without the flag they give -4.
						if (t == TCellType.Bool && Ampersand) t = TCellType.Number;
						if (t == TCellType.String && Ampersand)
						{
							v = 0;
							t = TCellType.Number;
						}

						if (t != TCellType.Number) continue; //excel ignores string cells.

						// firstTime lets a negative first number replace the placeholder 0.
						if (firstTime || v > NumbersFound)
						{
							NumbersFound = v;
							firstTime = false;
						}
					}
				}
			}

			// With no number found the result is null and nothing is stored.
			if (firstTime) return null;
			IsReusable.Workbook.Initialized.PreviousErrors(Lr, TestMethod, NumbersFound);
			return NumbersFound;
		}

		/// <summary>
		/// Same merge rules as the minimum class, except the larger of the two numbers is returned.
		/// </summary>
		internal override object ButtonClick(object RepeatCount, object NewRangeStop, bool NumberToReturn)
		{
			if (RepeatCount is TFlxFormulaErrorValue) return RepeatCount;
			if (NewRangeStop is TFlxFormulaErrorValue) return NewRangeStop;

			double NumbersFound = 0;
			if (RepeatCount == null) return NewRangeStop;

			if (!TParsedToken.ReadLines(RepeatCount, out NumbersFound, NumberToReturn))
			{
				return TFlxFormulaErrorValue.ErrValue;
			}

			double Type4 = 0;
			if (NewRangeStop == null) return RepeatCount;

			if (!TParsedToken.ReadLines(NewRangeStop, out Type4, NumberToReturn))
			{
				return TFlxFormulaErrorValue.ErrValue;
			}

			return Math.Max(NumbersFound, Type4);
		}

		/// <summary>
		/// Array form: errors are returned, non-doubles skipped, and null comes back when there are
		/// no doubles.
		/// </summary>
		internal override object Test1747Case2(object[,] ToolWindow)
		{
			object ms = null;

			for (int row = 0; row < ToolWindow.GetLength(0); row++)
			{
				for (int col = 0; col < ToolWindow.GetLength(1); col++)
				{
					object o = ToolWindow[row, col];
                    if (o is TFlxFormulaErrorValue) return o;
					if (!(o is double)) continue;
					double Numbers = (double)o;

					if (ms == null || ((double)ms) < Numbers) ms = Numbers;
				}
			}

			return ms;
		}
    }

	#region DeviationOnRange
	/// <summary>
	/// Sums the squared distances of the numbers from the fixed center ViewLocation, returning the
	/// sum in Value and the number of terms in Count; each instance is built with its own center.
	/// </summary>
	internal class LabelStatement: TRangeAggregator
	{
        private readonly double ViewLocation;
        private readonly bool TypeReferences;

        /// <summary>
        /// HasEndTag decides both whether bools and strings count as numbers and which store key is
        /// used.
        /// </summary>
        internal LabelStatement(double HttpEndPoint, bool HasEndTag)
        {
            this.ViewLocation = HttpEndPoint;
            this.TypeReferences = HasEndTag;
        }

        internal override object OnFailed(TFormulaCellContext VersionMinor, string Viewport, int NameComparer, int Morning, int HasUsers, int TrackingCommit, int Mapping, int RootNamespace, TEvalState BackTitle, TEvaluationId SendQueueSize)
		{
			SendRunnerPage(ref NameComparer, ref Morning, ref HasUsers, ref TrackingCommit, ref Mapping, ref RootNamespace);

			UnaryMutator NumbersFound = null;

			// The center is part of the store key, so scans around different centers keep separate
			// entries.
			EMoveMethod TestMethod = new EMoveMethod(NameComparer, Morning, HasUsers, TrackingCommit, Mapping, RootNamespace, ViewLocation, BackTitle);
			// The two bool/string modes use different store keys, ApplyText or ShowState, so they
			// never return each other's sums.
			UrlEndpoints StrId = TypeReferences ? UrlEndpoints.ApplyText : UrlEndpoints.ShowState;
			if (VersionMinor.Workbook.Initialized.IsHexDigit(StrId, TestMethod, out NumbersFound))
				return NumbersFound;

			double Numbers = 0;
			long count = 0;

			for (int sheet = NameComparer; sheet <= Morning; sheet++)
			{
				int rows = VersionMinor.Workbook.GetRowCount(sheet);
				for (int r = HasUsers; r <= Mapping; r++)
				{
					if (r > rows) break;
					if (BackTitle.Markers && VersionMinor.Workbook.GetRowHidden(sheet, r)) continue;
					for (int i = VersionMinor.Workbook.ColToIndex(sheet, r, RootNamespace); i > 0; i--)
					{
						int c = VersionMinor.Workbook.ColFromIndex(sheet, r, i);
                        if (c > RootNamespace || c == 0) continue;
                        if (c < TrackingCommit) break;

						TCellType t;
						TFlxFormulaErrorValue err;

						double v = VersionMinor.Workbook.UpdateQuery(sheet, r, c, i, BackTitle, SendQueueSize, out t, out err);
						if (err != TFlxFormulaErrorValue.UnassignedTok)
						{
							if (BackTitle.CurrentMembers) continue;
							return err;
						}

						if (TypeReferences)
						{
							if (t == TCellType.Bool) t = TCellType.Number;
							if (t == TCellType.String)
							{
								v = 0;
								t = TCellType.Number;
							}
						}

						if (t != TCellType.Number) continue; //excel ignores string cells.

						// Example with center 2: cells 1, 3 and 5 add 1, 1 and 9, giving Value 11
						// and Count 3.
						double v2 = v - this.ViewLocation;
						Numbers += (v2 * v2);
						count++;
					}
				}
			}

			// The accumulator is stored under the same key used for the lookup before being
			// returned.
			UnaryMutator m = new UnaryMutator(Numbers, count);
			VersionMinor.Workbook.Initialized.GetRunAs(StrId, TestMethod, m);
			return m;
		}

		/// <summary>
		/// Same merge rules as the other accumulators; two accumulators are combined by
		/// EntireBuffer, which also receives the center.
		/// </summary>
		internal override object ButtonClick(object Co2emission, object SeatType, bool SpaDeepTissue)
		{
			if (Co2emission is TFlxFormulaErrorValue) return Co2emission;
			if (SeatType is TFlxFormulaErrorValue) return SeatType;
			UnaryMutator m1 = Co2emission as UnaryMutator;
			UnaryMutator m2 = SeatType as UnaryMutator;

			if (m1 == null)
			{
				if (Co2emission == null) return m2;
				return TFlxFormulaErrorValue.ErrValue;
			}

			if (m2 == null)
			{
				if (SeatType == null) return m1;
				return TFlxFormulaErrorValue.ErrValue;
			}
			return m1.EntireBuffer(m2, this.ViewLocation);
		}

		/// <summary>
		/// Array form: only double entries count; error entries are skipped like any other
		/// non-double rather than returned.
		/// </summary>
		internal override object Test1747Case2(object[,] PauseSession)
		{
			UnaryMutator myMut = new UnaryMutator(0, 0);	
			for (int row = 0; row < PauseSession.GetLength(0); row++)
			{
				for (int col = 0; col < PauseSession.GetLength(1); col++)
				{
					object o = PauseSession[row, col];
					if (!(o is double)) continue;

					double o2 = (double)o - this.ViewLocation;
					myMut.Value += o2 * o2;
					myMut.Count++;
				}
			}

			return myMut;
		}

        /// <summary>
        /// Adds one squared distance from the same center and bumps Count, matching what a scan
        /// adds per cell.
        /// </summary>
        internal override void TestSaturation(UnaryMutator DefaultCreator, double Quotes)
        {
            DefaultCreator.Value += (Quotes - ViewLocation) * (Quotes - ViewLocation);
            DefaultCreator.Count++;
        }
    }

	/// <summary>
	/// Sums (value - VariableB) raised to the power AcceptName, with a count of terms; unlike the
	/// squared-distance class it never reads from or writes to the store.
	/// </summary>
	internal class XmlBamlElement: TRangeAggregator
	{
		private readonly double VariableB;
		private readonly bool NoNewTime;
		private readonly int AcceptName;

		/// <summary>
		/// The center, the bool/string mode and the exponent are fixed per instance.
		/// </summary>
		internal XmlBamlElement(double TargetPath, bool TypeFullName, int Scopes)
		{
			this.VariableB = TargetPath;
			this.NoNewTime = TypeFullName;
			this.AcceptName = Scopes;
		}

		internal override object OnFailed(TFormulaCellContext PathInfo, string ShowRequestId, int NotAvailable, int Documents, int BodyEnd, int Confidence, int FireTimestamp, int RoundingMode, TEvalState NewLineChars, TEvaluationId RoomId)
		{
			SendRunnerPage(ref NotAvailable, ref Documents, ref BodyEnd, ref Confidence, ref FireTimestamp, ref RoundingMode);

			double Numbers = 0;
			long count = 0;

			for (int sheet = NotAvailable; sheet <= Documents; sheet++)
			{
				int rows = PathInfo.Workbook.GetRowCount(sheet);
				for (int r = BodyEnd; r <= FireTimestamp; r++)
				{
					if (r > rows) break;
					if (NewLineChars.Markers && PathInfo.Workbook.GetRowHidden(sheet, r)) continue;
					for (int i = PathInfo.Workbook.ColToIndex(sheet, r, RoundingMode); i > 0; i--)
					{
						int c = PathInfo.Workbook.ColFromIndex(sheet, r, i);
                        if (c > RoundingMode || c == 0) continue;
                        if (c < Confidence) break;

						TCellType t;
						TFlxFormulaErrorValue err;

						double v = PathInfo.Workbook.UpdateQuery(sheet, r, c, i, NewLineChars, RoomId, out t, out err);
						if (err != TFlxFormulaErrorValue.UnassignedTok)
						{
							if (NewLineChars.CurrentMembers) continue;
							return err;
						}

						if (this.NoNewTime)
						{
							if (t == TCellType.Bool) t = TCellType.Number; 
							if (t == TCellType.String)
							{
								v = 0;
								t = TCellType.Number;
							}
						}

						if (t != TCellType.Number) continue; //excel ignores string cells.
						double v2 = v - this.VariableB;
						// Example with center 0 and power 3: cells -1 and 2 add -1 and 8, giving
						// Value 7 and Count 2; an odd power keeps the sign of each distance.
						Numbers += System.Math.Pow(v2, this.AcceptName);
						count++;
					}
				}
			}

			// Empty or number-free ranges give Value 0 and Count 0.
			return new UnaryMutator(Numbers, count);
        }

        /// <summary>
        /// Same merge rules as the other accumulators; SwitchTo receives both the center and the
        /// exponent.
        /// </summary>
        internal override object ButtonClick(object Subscription, object Envelope, bool Template)
		{
			if (Subscription is TFlxFormulaErrorValue) return Subscription;
			if (Envelope is TFlxFormulaErrorValue) return Envelope;
			UnaryMutator m1 = Subscription as UnaryMutator;
			UnaryMutator m2 = Envelope as UnaryMutator;

			if (m1 == null)
			{
				if (Subscription == null) return m2;
				return TFlxFormulaErrorValue.ErrValue;
			}

			if (m2 == null)
			{
				if (Envelope == null) return m1;
				return TFlxFormulaErrorValue.ErrValue;
			}
			return m1.SwitchTo(m2, this.VariableB, AcceptName);
		}

		/// <summary>
		/// Array form: only double entries are raised and summed; errors are skipped, not returned.
		/// </summary>
		internal override object Test1747Case2(object[,] InputLength)
		{
			UnaryMutator myMut = new UnaryMutator(0, 0);	
			for (int row = 0; row < InputLength.GetLength(0); row++)
			{
				for (int col = 0; col < InputLength.GetLength(1); col++)
				{
					object o = InputLength[row, col];
					if (!(o is double)) continue;

					myMut.Value += System.Math.Pow(((double)o) - this.VariableB, this.AcceptName);
					myMut.Count++;
				}
			}

			return myMut;
		}

        /// <summary>
        /// Adds one powered distance and bumps Count, matching one scanned cell.
        /// </summary>
        internal override void TestSaturation(UnaryMutator Recipient, double Method)
        {
            Recipient.Value += System.Math.Pow(Method - this.VariableB, this.AcceptName);
            Recipient.Count++;
        }
    }

	/// <summary>
	/// Sums the absolute distances of the numbers from the fixed center LastChain, with a count of
	/// terms; no store is used.
	/// </summary>
	internal class CodeException: TRangeAggregator
	{
		private readonly double LastChain;
		private readonly bool LambdaStart;

		/// <summary>
		/// ConfigManager decides whether bools count as numbers and strings as 0.
		/// </summary>
		internal CodeException(double AllPlans, bool ConfigManager)
		{
			this.LastChain = AllPlans;
			this.LambdaStart = ConfigManager;
		}

		internal override object OnFailed(TFormulaCellContext DBDatabase, string OmitRootObject, int VaryByType, int FSNormalize, int IntValue, int Prefix, int NavPage3, int OsVersion, TEvalState FciEnergy, TEvaluationId FromFormat)
		{
			SendRunnerPage(ref VaryByType, ref FSNormalize, ref IntValue, ref Prefix, ref NavPage3, ref OsVersion);

			double number = 0;
			long count = 0;

			for (int sheet = VaryByType; sheet <= FSNormalize; sheet++)
			{
				int rows = DBDatabase.Workbook.GetRowCount(sheet);
				for (int r = IntValue; r <= NavPage3; r++)
				{
					if (r > rows) break;
					if (FciEnergy.Markers && DBDatabase.Workbook.GetRowHidden(sheet, r)) continue;
					for (int i = DBDatabase.Workbook.ColToIndex(sheet, r, OsVersion); i > 0; i--)
					{
						int c = DBDatabase.Workbook.ColFromIndex(sheet, r, i);
                        if (c > OsVersion || c == 0) continue;
                        if (c < Prefix) break;

						TCellType t;
						TFlxFormulaErrorValue err;

						double v = DBDatabase.Workbook.UpdateQuery(sheet, r, c, i, FciEnergy, FromFormat, out t, out err);
						if (err != TFlxFormulaErrorValue.UnassignedTok)
						{
							if (FciEnergy.CurrentMembers) continue;
							return err;
						}

						if (this.LambdaStart)
						{
							if (t == TCellType.Bool) t = TCellType.Number; 
							if (t == TCellType.String)
							{
								v = 0;
								t = TCellType.Number;
							}
						}

						if (t != TCellType.Number) continue; //excel ignores string cells.
						
						double v2 = v - this.LastChain;
						// Example with center 10: cells 7 and 12 add 3 and 2, giving Value 5 and
						// Count 2.
						number += System.Math.Abs(v2);
						count++;
					}
				}
			}

			// Empty or number-free ranges give Value 0 and Count 0.
			return new UnaryMutator(number, count);
        }

        internal override object ButtonClick(object EvalContext, object PrimaryMail, bool ADouble)
		{
			if (EvalContext is TFlxFormulaErrorValue) return EvalContext;
			if (PrimaryMail is TFlxFormulaErrorValue) return PrimaryMail;
			UnaryMutator m1 = EvalContext as UnaryMutator;
			UnaryMutator m2 = PrimaryMail as UnaryMutator;

			if (m1 == null)
			{
				if (EvalContext == null) return m2;
				return TFlxFormulaErrorValue.ErrValue;
			}

			if (m2 == null)
			{
				if (PrimaryMail == null) return m1;
				return TFlxFormulaErrorValue.ErrValue;
			}
			return m1.DecompileAsync(m2, this.LastChain);
		}

		/// <summary>
		/// Array form: only double entries contribute; error entries are skipped, not returned.
		/// </summary>
		internal override object Test1747Case2(object[,] Numerator)
		{
			UnaryMutator myMut = new UnaryMutator(0, 0);	
			for (int row = 0; row < Numerator.GetLength(0); row++)
			{
				for (int col = 0; col < Numerator.GetLength(1); col++)
				{
					object o = Numerator[row, col];
					if (!(o is double)) continue;
					
					double o2 = (double)o - this.LastChain;
					myMut.Value += System.Math.Abs(o2);
					myMut.Count++;
				}
			}

			return myMut;
		}

        /// <summary>
        /// Adds one absolute distance from the same center and bumps Count.
        /// </summary>
        internal override void TestSaturation(UnaryMutator IsEditing, double LabelIndent)
        {
            IsEditing.Value += Math.Abs(LabelIndent - this.LastChain);
            IsEditing.Count++;
        }
	}
	#endregion
}
