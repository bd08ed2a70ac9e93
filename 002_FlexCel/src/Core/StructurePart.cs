/*
 * Holds a cached palette color check, a stack of OuterSource items, a table mapping doubles,
 * strings and bools to stored indexes, a hashable key for range results, and a summing aggregator.
 * ServiceGraph collects values through QueryImpl and answers VarWrapsVar with an exact match or
 * the nearest entry before or after, moving to the neighbouring type when a list runs out.
 * NetworkTarget keys its sums with CV_CFL_CODE in the workbook factory's cache, so a sum already
 * stored under an equal key is returned without walking the cells.
 */
using System;
using System.Collections.Generic;

#nullable disable
namespace  FlexCel.Core
{
    internal struct MvxStorePage
    {
        internal TExcelColor Color;
        internal int SoundCloudAccounts;
        internal TDrawingColor Theme;
        internal int Index;
        internal int OldNumberFormat;

        /// <summary>
        /// Returns true only when the palette version still equals OldNumberFormat, the mapped
        /// index is 1..56, and Color equals CompareColor. A theme color's theme must also still
        /// resolve to Theme, and the palette entry's ARGB must equal SoundCloudAccounts.
        /// </summary>
        internal bool AddActionFor(TExcelColor CompareColor, IFlexCelPalette Pal)
        {
            if (OldNumberFormat != Pal.GetColorPaletteVersion()) return false;
            // Indexes below 1 are shifted by 8: 0 becomes 8 and -7 becomes 1, while -8 becomes 0
            // and is rejected.
            int Ind = Index < 1 ? Index + 8 : Index;
            if (Ind <= 0 || Ind > 56) return false;
            if (Color != CompareColor) return false; 
            TUIColor PC = Pal.GetColorPalette(Ind);
            if (CompareColor.ColorType == TColorType.Theme && Pal.GetColorTheme(CompareColor.Theme) != Theme) return false;
            if (PC.ToArgb() != SoundCloudAccounts) return false;
            return true;
        }
    }

    /// <summary>
    /// EventDate is the stack depth, and GetGacPaths tells whether at least Count items are
    /// present.
    /// </summary>
    internal class FragmentEffect
    {
        private readonly Stack<OuterSource> File2;

        public FragmentEffect() : base()
		{
			File2 = new Stack<OuterSource>();
		}

        public int EventDate { get { return File2.Count; } }

        public bool GetGacPaths(int Count)
        {
            return File2.Count >= Count;
        }

        public virtual void ToNative(OuterSource Item)
        {
            File2.Push(Item);
        }

        public OuterSource Authorize()
        {
            return File2.Pop();
        }

        /// <summary>
        /// Replaces the top item when its Nearest or Bearer is positive. The new item takes Bearer
        /// first, Nearest third, and DerivedPerson.TimeInGc and DerivedPerson.RowKey in the other
        /// slots. Peek throws InvalidOperationException on an empty stack.
        /// </summary>
        internal void IsBranch()
        {
            OuterSource Peeped = File2.Peek();
            if (Peeped.Nearest > 0 || Peeped.Bearer > 0)
            {
                File2.Pop();
	            File2.Push(new OuterSource(Peeped.Bearer, DerivedPerson.TimeInGc, Peeped.Nearest, DerivedPerson.RowKey));
            }
        }
	}

	/// <summary>
	/// Represents a collection of Ranges, sorted by its first element.
	/// </summary>
  	[Alias("Object","TFormulaValue")]
	internal class ServiceGraph 
	{
		public int Detach;
		public Dictionary<object, int> UriHttps;
		/// <summary>
		/// Holds double entries as ExpandoAddress(value, index), while BOOLEAN holds string entries
		/// as Target(value, index). Each list is created on the first add of its type.
		/// </summary>
		private List<ExpandoAddress> LeafRoutes;
		/// <summary>
		/// Index stored with the first false added; Pencil holds the index for the first true, and
		/// -1 means none was added.
		/// </summary>
		private int MaxReadCount = -1;
        private int Pencil = -1;
        /// <summary>
        /// ContentBuilder and CompareWith turn true once SparkleUser.CreateTag has run on
        /// LeafRoutes or BOOLEAN, and each add to that list clears the flag again.
        /// </summary>
        private bool ContentBuilder;
		private List<Target> BOOLEAN;
		private bool CompareWith;
        private bool Mappings;

		/// <summary>
		/// Creates a new ServiceGraph.
		/// </summary>
		public ServiceGraph(int RelevantFormat, bool TypeCharacter): base()
		{
			Detach = RelevantFormat - 1;
			UriHttps = new Dictionary<object, int>(new VenueSearch());
			Mappings = TypeCharacter;
		}

		/// <summary>
		/// Returns the stored value that matches the key, or the closest one before it (after it if After is true).
		/// If such value is not there, it will return null.
		/// </summary>
		/// <param name="MyObject">Value to search for.</param>
		/// <param name="After">If true, the closest value after the key is returned instead of the one before.</param>
		/// <param name="NumberBefore">Index stored with the value found, or -1.</param>
		/// <returns>Value found.</returns>
		internal object VarWrapsVar(object MyObject, bool After, out int NumberBefore)
		{
            if (MyObject == null)
            {
                NumberBefore = -1;
                return null;
            }

			
			if (MyObject is double)
			{
				if (LeafRoutes != null)
				{
                    // CommitAll gives -1 when nothing lies before the key. It gives Count only
                    // when After is set and the key is past the last double, and that case falls
                    // through to FocusOnOld.
                    int Match = CommitAll(new ExpandoAddress((double)MyObject, -1), After);
					if (Match < 0) return ServiceErrorHub(out NumberBefore);
					if (Match < LeafRoutes.Count)
					{
						NumberBefore = LeafRoutes[Match].LineBottom;
						return LeafRoutes[Match].RequestId;
					}
				}
				else
				{
					// With no doubles stored, nothing sorts before a double, so only After can
					// succeed.
					if (!After) return ServiceErrorHub(out NumberBefore);
				}

                return FocusOnOld(out NumberBefore);
			}

            string s = MyObject as string;
            if (s != null)
            {
                if (BOOLEAN != null)
                {
                    int Match = CopyValues(new Target(s, -1), After);
                    // No string is smaller, so the previous entry is the last double, if there is
                    // one.
                    if (Match < 0) return ItemNotAdded(out NumberBefore);
                    if (Match < BOOLEAN.Count)
                    {
                        NumberBefore = BOOLEAN[Match].TwitterSearch;
                        return BOOLEAN[Match].Exclude;
                    }
                }
                else
                {
                    if (!After) return ItemNotAdded(out NumberBefore);
                }

                return RemoveLater(out NumberBefore);
            }

			// True looks back to false, then to the last string or double, while false looks
			// forward to true.
			if (MyObject is bool)
			{
				if ((bool)MyObject)
				{
					if (Pencil >= 0)
						{NumberBefore = Pencil; return true;}
					if (After)
						return IsSame(out NumberBefore);
					if (MaxReadCount >= 0)
						{NumberBefore = MaxReadCount; return false;}
				}
				else
				{
					if (MaxReadCount >= 0)
						{NumberBefore = MaxReadCount; return false;}
					if (After)
					{
						if (Pencil >= 0)
							{NumberBefore = Pencil; return true;}
                        return IsSame(out NumberBefore);
					}
				}

                return GetValue(out NumberBefore);
			}

            NumberBefore = -1;
            return null;

		}

		/// <summary>
		/// Returns the entry after all doubles: the first string, else the first bool.
		/// </summary>
		private object FocusOnOld(out int MatchForward)
		{
            if (BOOLEAN != null && BOOLEAN.Count > 0)
            {
                ParameterDesc();
                MatchForward = BOOLEAN[0].TwitterSearch;
                return BOOLEAN[0].Exclude;
            }

            return RemoveLater(out MatchForward);
		}


        /// <summary>
        /// Returns the first bool in order: false before true, else nothing.
        /// </summary>
        private object RemoveLater(out int MatchForward)
        {
            if (MaxReadCount >= 0)
            {
                MatchForward = MaxReadCount;
                return false;
            }
            if (Pencil >= 0)
            {
                MatchForward = Pencil;
                return true;
            }
            return IsSame(out MatchForward);
		}

		/// <summary>
		/// IsSame and ServiceErrorHub both report nothing found as null with -1.
		/// </summary>
		private static object IsSame(out int PreviousMatch)
		{
			PreviousMatch = -1;
			return null;
		}

        private static object ServiceErrorHub(out int OldValue)
        {
            OldValue = -1;
            return null;
        }

		/// <summary>
		/// Returns the entry just before all strings: the last double, else nothing.
		/// </summary>
		private object ItemNotAdded(out int MatchBackward)
		{
			if (LeafRoutes != null && LeafRoutes.Count > 0)
			{
				SendChange();
                MatchBackward = LeafRoutes[LeafRoutes.Count - 1].LineBottom;
				return LeafRoutes[LeafRoutes.Count - 1].RequestId;
			}

            return ServiceErrorHub(out MatchBackward);
		}

		/// <summary>
		/// Returns the entry just before all bools: the last string, else the last double.
		/// </summary>
		private object GetValue(out int MatchBackward)
		{
            if (BOOLEAN != null && BOOLEAN.Count > 0)
            {
                ParameterDesc();
                MatchBackward = BOOLEAN[BOOLEAN.Count - 1].TwitterSearch;
                return BOOLEAN[BOOLEAN.Count - 1].Exclude;
            }

            return ItemNotAdded(out MatchBackward);
		}

	    /// <summary>
	    /// Returns the index of the match, of the entry just before the key, or with After the
	    /// insertion point. The first of equal values wins: in [1, 2, 2, 2, 5], key 2 gives 1
	    /// whichever copy BinarySearch hits. Key 3 gives 1, or 4 with After, and key 0 gives -1
	    /// without After.
	    /// </summary>
	    internal int CommitAll(ExpandoAddress RangeToFind, bool After)
		{
			// BinarySearch relies on the list's order, so SendChange is called before searching.
			SendChange();

			int Match = LeafRoutes.BinarySearch(RangeToFind);
			if (Match >= 0) 
				return ResetColor(RangeToFind.RequestId, Match);
			if (After) return ~Match;

			int p = (~Match) - 1;
			// A p of 0 is already the first entry and -1 means none is smaller, so neither needs
			// the walk back over duplicates.
			if (p <= 0) return p;

			return ResetColor(LeafRoutes[p].RequestId, p);
		}

        private int ResetColor(double VirtualMember, int ResponseType)
		{
			for(; ResponseType - 1 >= 0 && LeafRoutes[ResponseType - 1].RequestId == VirtualMember; ResponseType --)
			{}
			return ResponseType;
		}

		/// <summary>
		/// Runs the same search as CommitAll over the strings, matching duplicates with string ==.
		/// </summary>
		internal int CopyValues(Target RangeToFind, bool After)
		{
			ParameterDesc();

			int Match = BOOLEAN.BinarySearch(RangeToFind);
			if (Match >= 0) 
				return StartBlock(RangeToFind.Exclude, Match);
			if (After) return ~Match;

			int p = (~Match) - 1;
			if (p <= 0) return p;

			return StartBlock(BOOLEAN[p].Exclude, p);
		}

		private int StartBlock(string AnotherInt, int Discount)
		{
			for(; Discount - 1 >= 0 && BOOLEAN[Discount - 1].Exclude == AnotherInt; Discount --)
			{}
			return Discount;
		}

		/// <summary>
		/// All the lookup methods must call this. If any change was made it will resort the list.
		/// This will be called automatically by all lookup functions.
		/// </summary>
		private void SendChange()
		{
			if (!ContentBuilder)
			{
				SparkleUser.CreateTag(LeafRoutes);
				ContentBuilder = true;
			}

		}

		private void ParameterDesc()
		{
			if (!CompareWith)
			{
				SparkleUser.CreateTag(BOOLEAN);
				CompareWith = true;
			}

		}

		/// <summary>
		/// Duplicate values are kept, and the lookups return the first of a run of equal values.
		/// </summary>
		private void ReadFatMethod(double RequestId, int LineBottom)
		{
			if (LeafRoutes == null) LeafRoutes = new List<ExpandoAddress>();
            LeafRoutes.Add(new ExpandoAddress(RequestId, LineBottom));
			ContentBuilder = false;

		}


		private void MemberType(string Exclude, int TwitterSearch)
		{
			if (BOOLEAN == null) BOOLEAN = new List<Target>();
			BOOLEAN.Add(new Target(Exclude, TwitterSearch));
			CompareWith = false;
		}

		/// <summary>
		/// Later bools of the same value are ignored, so only the first index is kept.
		/// </summary>
		private void RedirectToCall(bool Response, int Match)
		{
			if (Response && Pencil < 0)
				Pencil = Match;
			if (!Response && MaxReadCount < 0)
				MaxReadCount = Match;
		}

		/// <summary>
		/// Null and values that are not double, string or bool are ignored.
		/// </summary>
		internal void QueryImpl(object NewValue, int OldValue)
		{
			if (NewValue is double)
				ReadFatMethod((double)NewValue, OldValue);
			
			string s = NewValue as string;
			if (s != null)
				MemberType(s, OldValue);

			if (NewValue is bool)
				RedirectToCall((bool)NewValue, OldValue);
			
		}

        internal bool MarkErrorLines()
        {
            return Mappings;
        }
    }

    /// <summary>
    /// Key for a range sum made of six ints, a double and three TEvalState flags packed in
    /// Strength. LoopSym is not part of equality or the hash.
    /// </summary>
    internal struct CV_CFL_CODE
    {
        #region Variables
        private readonly int Placemark;
        private readonly int FManaged;
        private readonly int PartitionKeys;
        private readonly int Hierarchy;
        private readonly int IsInUse;
        private readonly int Contravariant; 
        private readonly int Strength;
        private readonly double Awaiter;
        internal readonly bool LoopSym;
       
        public CV_CFL_CODE(int RankCode, int NodeData, int FromAssetPath, int IsSorted, int SaveAll, int Requires, TEvalState Algorithm)
            : this(RankCode, NodeData, FromAssetPath, IsSorted, SaveAll, Requires, 0.0, Algorithm)
        { }

        public CV_CFL_CODE(int History, int XapFile, int NodeProvider, int Postcode, int ChildRules, int PersistNull, double ExpirationDate, TEvalState AddToDo)
        {
            this.Placemark = History;
            this.FManaged = XapFile;
            this.PartitionKeys = NodeProvider;
            this.Hierarchy = Postcode;
            this.IsInUse = ChildRules;
            this.Contravariant = PersistNull;


            // NotJoinMeeting adds 1, ExpectedTag 2 and VerifierBox 4, so the first and third
            // together give 5.
            if (AddToDo.NotJoinMeeting) Strength = 1; else Strength = 0;
            if (AddToDo.ExpectedTag) Strength |= 2;
            if (AddToDo.VerifierBox) Strength |= 4;
            
            //Why this: Doing a rich precedent computation cost more than the computation itself. Since the most common case is both
            //the same worksheet, we don't need a RichPrecedent for our key as we don't need it to distinguish relative references. 
            //Then, we just store an additional bool indicating if we need to use the richPrec to compute the actual hashcode.
            LoopSym = false;
            if (AddToDo.REMOVE != 0 || AddToDo.RatioRE != 0 || AddToDo.LengthRequired != 0 || AddToDo.DontCare || AddToDo.Tolerance || AddToDo.AdhocOutliner.OldParameter != 0 || AddToDo.AdhocOutliner.KeyValueForm != 0 ||
                AddToDo.IsConstant.OldParameter != 0 || AddToDo.IsConstant.KeyValueForm != 0)
                LoopSym = true;

            this.Awaiter = ExpirationDate;
        }

        #endregion

        #region Equals and GetHashCode
        /// <summary>
        /// Is Equal operator.
        /// </summary>
        /// <param name="X">X</param>
        /// <param name="y">Y</param>
        /// <returns>True if objects are equal.</returns>
        public static bool operator == (CV_CFL_CODE X, CV_CFL_CODE y)
        {
            return 
                X.Placemark == y.Placemark
                && X.FManaged == y.FManaged
                && X.PartitionKeys == y.PartitionKeys
                && X.Hierarchy == y.Hierarchy
                && X.IsInUse == y.IsInUse
                && X.Contravariant == y.Contravariant
                && X.Awaiter == y.Awaiter
                && X.Strength == y.Strength;
        }

        /// <summary>
        /// IsNotEqual operator.
        /// </summary>
        /// <param name="X">X</param>
        /// <param name="y">Y</param>
        /// <returns>True if objects are not equal.</returns>
        public static bool operator != (CV_CFL_CODE X, CV_CFL_CODE y)
        {
            return !(X == y);				
        }

        /// <summary>
        /// Returns a hashcode for this object.
        /// </summary>
        /// <returns>Hash code for class.</returns>
        public override int GetHashCode()
        {
            // Hashes the same fields that == compares, so equal keys get equal hashes.
            return PaymentItem.ToInputAsync(Placemark, FManaged, PartitionKeys, Hierarchy, IsInUse, Contravariant, Awaiter.GetHashCode(), Strength);
        }

        /// <summary>
        /// Compares this object with another one.
        /// </summary>
        /// <param name="obj">Another object.</param>
        /// <returns>True if both objects represent the same range key name.</returns>
        public override bool Equals(object obj)
        {
            if (!(obj is CV_CFL_CODE)) return false;
            return ((CV_CFL_CODE)obj) == this;
        }
        #endregion
    }

    /// <summary>
    /// EnglishOnly is a shared instance of this summing aggregator.
    /// </summary>
    internal class NetworkTarget : TRangeAggregator
    {
        internal static readonly NetworkTarget EnglishOnly = new NetworkTarget();
        #region SeriesRanges
        /// <summary>
        /// Sums numeric cells over sheets FileIndex to SheetIndex, rows Row to ColInternal and
        /// columns Col to PtgCount. The key is built after IsString may have changed these
        /// arguments.
        /// </summary>
        internal override object MakeCodedRID(TFormulaCellContext FormulaString, int FileIndex, int SheetIndex, int Row, int Col, int ColInternal, int PtgCount, TEvalState Options, TEvaluationId DisabledMnemonic)
        {
            IsString(ref FileIndex, ref SheetIndex, ref Row, ref Col, ref ColInternal, ref PtgCount);
            double R;

            CV_CFL_CODE C = new CV_CFL_CODE(FileIndex, SheetIndex, Row, Col, ColInternal, PtgCount, Options);
            // ExpectedTag also sets a bit of the key's Strength, so sums that skip hidden rows are
            // cached apart from those that don't.
            if (FormulaString.Workbook.Factory.IsUriAllowable(FieldRVATable.DeleteOnClose, C, out R)) 
				return R;

			R = 0;
			for (int CurrentSheet = FileIndex; CurrentSheet <= SheetIndex; CurrentSheet++)
			{
				int ColCount = FormulaString.Workbook.GetRowCount(CurrentSheet);
				for (int CurrentRow = Row; CurrentRow <= ColInternal; CurrentRow++)
				{
					// Rows past GetRowCount for the sheet are not visited.
					if (CurrentRow > ColCount) break;
                    if (Options.ExpectedTag && FormulaString.Workbook.GetRowHidden(CurrentSheet, CurrentRow)) continue;

					// Walks the row's cells from the index ColToIndex gives for PtgCount down to
					// 1. Columns above PtgCount or equal to zero are skipped, and the walk stops
					// at the first column below Col.
					for (int j = FormulaString.Workbook.ColToIndex(CurrentSheet,CurrentRow, PtgCount); j > 0; j--)
					{
						int col = FormulaString.Workbook.ColFromIndex(CurrentSheet, CurrentRow, j);
						if (col > PtgCount || col == 0) continue;
						if (col < Col) break;

						TCellType OutType;
						TFlxFormulaErrorValue err;
						double d = FormulaString.Workbook.Adjust(CurrentSheet, CurrentRow, col, j, Options, DisabledMnemonic, out OutType, out err);
                        // An error is skipped when NotJoinMeeting is set and otherwise ends the
                        // sum at once, leaving the cache untouched.
                        if (err != TFlxFormulaErrorValue.ErrUnknown)
                        {
                            if (Options.NotJoinMeeting) continue;
                            return err;
                        }

						if (OutType == TCellType.Number)
						{
							R += d;
						}
					}
				}
			}
			FormulaString.Workbook.Factory.BindProperties(FieldRVATable.DeleteOnClose, C, R);
	
			return R;
		}
        #endregion
        
        #region Functions

		/// <summary>
		/// An error in A wins over one in B, null counts as 0, and a value
		/// TParsedToken.TryHandleChar can't convert gives ErrValue. For example, 2 and null give 2.
		/// </summary>
		internal override object MatchArguments(object A, object B, bool ComparingStrings)
		{
			if (A is TFlxFormulaErrorValue) return A;
			if (B is TFlxFormulaErrorValue) return B;

			double Result1 = 0;
			if (A != null && !TParsedToken.TryHandleChar(A, out Result1, ComparingStrings))
				return TFlxFormulaErrorValue.ErrValue;
			double Result2 = 0;
			if (B != null && !TParsedToken.TryHandleChar(B, out Result2, ComparingStrings))
				return TFlxFormulaErrorValue.ErrValue;

			return Result1 + Result2;
		}

		/// <summary>
		/// Scans row by row and returns the first error met, skipping strings, bools and nulls, so
		/// {{1, "x"}, {2, true}} gives 3.
		/// </summary>
		internal override object AddWarningOnly(object[,] A)
		{
			double Result = 0;
			for (int i = 0; i < A.GetLength(0); i++)
				for (int j = 0; j < A.GetLength(1); j++)
				{
					if (A[i, j] is TFlxFormulaErrorValue) return A[i, j];
					if (A[i, j] is double)
					{
						Result += (double)A[i, j];						
					}
				}
			
			return Result;
		}


		
        #endregion

        #region Constructors
        /// <summary>
        /// Creates a new NetworkTarget class.
        /// </summary>
        public NetworkTarget()
        {
        }
        #endregion
    }

}
