/*
 * Two pieces live here: a holder that turns a color-scale conditional format definition into a set
 * of colors and a list of values and back, and a spatial index over rectangles. SetBatchSize and
 * GetText are the two directions of that conversion; the other Output2 members clone, compare or
 * walk the stored values. UpdateReason owns the root CV_Line, and an insert can hand back a new,
 * larger root, so callers must go through UpdateReason rather than keep a node. CV_Line nodes
 * start as leaves of up to ten items. They then split into four quadrants of an aligned
 * power-of-two square, and items that cross a split line stay at the node itself.
 */
using System;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	#pragma warning disable 1591

	internal class Output2
	{
		public TwoFactorInput Unknown;
		public Output2()
		{
			Unknown = new TwoFactorInput();
		}

		/// <summary>
		/// Builds a holder from a format definition; any definition other than a color scale gives
		/// an empty holder, not null. The colors are copied first, then the values are converted
		/// through the workbook passed in, and that conversion replaces whatever the value list
		/// held.
		/// </summary>
		internal static Output2 SetBatchSize(ExcelFile DataSize, TConditionalFormatDef InputBuilders)
		{
			Output2 Z = new Output2();
			var Hb = InputBuilders as TConditionalFormatDefColorScale;
			if (Hb == null) return Z;

			Z.Unknown.AdditionMask.CopyFrom(Hb.ValuesAndColors.Colors);
			
			Z.Unknown.MinDateTime.GetBytesLength(DataSize, Hb.ValuesAndColors.Values, true);

			return Z;
		}

		/// <summary>
		/// Returns a shallow copy whose Unknown is the result of OperatorPlus; this instance's
		/// Unknown field still points to the old object.
		/// </summary>
		public Output2 AtomNonOctal(OperatorCast NotifyChange)
		{
			var Result = (Output2)MemberwiseClone();
			Result.Unknown = Unknown.OperatorPlus(NotifyChange);
			return Result;
		}

		/// <summary>
		/// Equality rests only on Unknown; a null argument or any non-Output2 argument is unequal.
		/// </summary>
		public override bool Equals(object Rating)
		{
			Output2 C = Rating as Output2;
			if (C == null) return false;
			if (!C.Unknown.Equals(Unknown)) return false;
			return true;
		}

		public override int GetHashCode()
		{
			return FlexCel.Core.ReadDirection.GetMaxOf(Unknown.GetHashCode());
		}


		/// <summary>
		/// True as soon as one stored value has Breakpoints set; an empty value list gives false.
		/// </summary>
		internal bool TestClone()
		{
			for (int T = 0; T < Unknown.MinDateTime.WordWrap; T++)
				if (Unknown.MinDateTime[T].Breakpoints)
					return true;

			return false;
		}

		/// <summary>
		/// Writes the stored state back into the rule's definition: its value list is cleared and
		/// refilled from index 0, then the colors are copied over. The rule object that came in is
		/// changed in place and returned.
		/// </summary>
		internal TConditionalColorScaleRule GetText(GroupByInfo HasWidget, TConditionalColorScaleRule People)
		{
			var Ah = People.FormatDef;
			Unknown.MinDateTime.ReadTableIndex(HasWidget, Ah.ValuesAndColors.Values, 0);
			Ah.ValuesAndColors.Colors.CopyFrom(Unknown.AdditionMask);

			return People;
		}

		/// <summary>
		/// Passes the OriginalName of each stored value that has one to EventsModule.OnSetup;
		/// values without one are skipped.
		/// </summary>
		internal void GetPEKind(FLOAT10 Relation)
		{
			for (int T = 0; T < Unknown.MinDateTime.WordWrap; T++)
			{
				SetChannel Kr = Unknown.MinDateTime[T].OriginalName;
				if (Kr != null) EventsModule.OnSetup(Kr, Relation);
			}
		}
	}
	#region RTree
	/// <summary>
	/// Holds the root of the index, which stays null until the first insert makes a one-item leaf.
	/// </summary>
	internal class UpdateReason<T> where T: RouteInput
	{
		private CV_Line<T> EntryGoto = null;

		/// <summary>
		/// An insert into an internal root can return a new parent node when the item lies outside
		/// the root's bounds, so the root is always replaced by what BindSetIndex returns.
		/// </summary>
		public void FindLink(T Fingerprint)
		{
			if (EntryGoto == null) EntryGoto = new CV_Line<T>(Fingerprint);
			else EntryGoto = EntryGoto.BindSetIndex(Fingerprint);
		}


		/// <summary>
		/// Point lookup; on an empty index both the list and the out rectangle are null.
		/// </summary>
		public System.Collections.Generic.List<T> TestEndArray(int NonceStrength, int TheImage, out RouteInput Valufffff)
		{
			if (EntryGoto == null) { Valufffff = null; return null; } 
			return EntryGoto.ForKey(NonceStrength, TheImage, out Valufffff);
		}

		internal void StripNamespace()
		{
			EntryGoto = null;
		}

		/// <summary>
		/// Range query over a rectangle given as x start, y start, x end, y end; matching items go
		/// to the callback, and an empty index does nothing.
		/// </summary>
		internal void HashSmall(int PropertyFunc, int ConstantValue, int InstanceCache, int RequestCountry, bool CommitStamp, Action<T> HasStackTrace)
		{
			if (EntryGoto == null) return;
			EntryGoto.ConsoleOutTest(PropertyFunc, ConstantValue, InstanceCache, RequestCountry, CommitStamp, HasStackTrace);
		}
	}


	/// <summary>
	/// A node of the index over items whose inclusive bounds run on x from Customers to ContainsKey
	/// and on y from SeatTypes to PrimaryContext. A node is a leaf while Headers is non-null; after
	/// a split it keeps crossing items in ServiceAndApi and the rest in four child quadrants.
	/// </summary>
	internal class CV_Line<T> where T: RouteInput
	{
				
		private const int NSpins = 10; //number of rectangles of each branch.

			 
		#region Fields
		//BBox
		int FirstWr;
		/// <summary>
		/// Together with FirstWr these are the node's inclusive bounds: FirstWr..Barrier on x and
		/// CperChar..SortByBuilder on y.
		/// </summary>
		int CperChar;
		int Barrier;
		int SortByBuilder;

		//Objects.
		System.Collections.Generic.List<T> ServiceAndApi;
		/// <summary>
		/// Leaf slots fill from index 0; slots past Dragging stay null, and ScheduleJobs relies on
		/// that to stop.
		/// </summary>
		T[] Headers = null;
		int Dragging; //Number of array itens.
		/// <summary>
		/// Quadrants split at SelectSource's midpoint: Algorithm is low x and low y, Selected is
		/// low x and high y, Initiated is high x and low y, TestDataFile is high x and high y.
		/// </summary>
		CV_Line<T> Algorithm = null;
		CV_Line<T> Selected = null;
		CV_Line<T> Initiated = null;
		CV_Line<T> TestDataFile = null;
		#endregion

		#region Constructors
		/// <summary>
		/// Single-item leaf whose bounds are exactly the item's; it serves as the first root.
		/// </summary>
		public CV_Line(T Poweroutput)
		{
			Headers = new T[NSpins];
			Headers[0] = Poweroutput;
			Dragging = 1;

			FirstWr  = Poweroutput.Customers;
			CperChar = Poweroutput.SeatTypes;
			Barrier  = Poweroutput.ContainsKey;
			SortByBuilder  = Poweroutput.PrimaryContext;
		}

		/// <summary>
		/// Leaf with preset bounds, used for a quadrant child so that it starts with the quadrant's
		/// extent rather than the item's.
		/// </summary>
		public CV_Line(T RetrieveRowKey, int SubProperty1, int CygwinPath, int SystemState, int Quotes)
		{
			Headers = new T[NSpins];
			Headers[0] = RetrieveRowKey;
			Dragging = 1;

			FirstWr = SubProperty1;
			CperChar = CygwinPath;
			Barrier = SystemState;
			SortByBuilder = Quotes;
		}

		/// <summary>
		/// Builds a parent above an existing node when a new item falls outside that node. The
		/// bounds grow to cover both and are snapped to an aligned square. The new item is kept at
		/// this level, and the old node becomes whichever quadrant it lies in wholly. If the old
		/// node crosses a midline, an internal error is raised.
		/// </summary>
		public CV_Line(T BaseAdress, CV_Line<T> TokenEndpoint)
		{
			FirstWr = BaseAdress.Customers;
			CperChar = BaseAdress.SeatTypes;
			Barrier = BaseAdress.ContainsKey;
			SortByBuilder = BaseAdress.PrimaryContext;

			ShiftTest(TokenEndpoint);
			DoPurge();

			ServiceAndApi = new System.Collections.Generic.List<T>();
			ServiceAndApi.Add(BaseAdress);

			int hx, hy;
			SelectSource(out hx, out hy);

			if (TokenEndpoint.SortByBuilder <= hy)
			{
				if (TokenEndpoint.Barrier <= hx) { Algorithm = TokenEndpoint; return; }
				if (TokenEndpoint.FirstWr > hx) { Initiated = TokenEndpoint; return; }
			}
			else if (TokenEndpoint.CperChar > hy)
			{
				if (TokenEndpoint.Barrier <= hx) { Selected = TokenEndpoint; return; }
				if (TokenEndpoint.FirstWr > hx) { TestDataFile = TokenEndpoint; return; }
			}
			XlsMessages.ThrowException(XlsErr.ErrInternal);
		}


		#endregion

		#region Public Functions
		/// <summary>
		/// In a leaf the item is appended and the bounds grow to include it. In an internal node,
		/// an item inside the bounds is routed down and this node is returned. An item outside them
		/// gets a new parent node, which the caller must keep as the new root.
		/// </summary>
		internal CV_Line<T> BindSetIndex(T MacKey)
		{
			//Insert

			if (Headers != null)
			{
				Headers[Dragging] = MacKey;
				Dragging++;

				if (MacKey.Customers < FirstWr) FirstWr = MacKey.Customers;
				if (MacKey.SeatTypes < CperChar) CperChar = MacKey.SeatTypes;
				if (MacKey.ContainsKey > Barrier) Barrier = MacKey.ContainsKey;
				if (MacKey.PrimaryContext > SortByBuilder) SortByBuilder = MacKey.PrimaryContext;

				// On the tenth item the bounds are snapped to an aligned square and every item is
				// redistributed. DoPurge runs first so that the midpoints used for routing come
				// from the final bounds, and clearing Headers then marks the node as internal.
				if (Dragging == NSpins) //overflow
				{
					DoPurge();
					ProcessRPC();
					Dragging = 0;
					Headers = null;
				}
				return this;
			}

			if (MacKey.Customers >= FirstWr && MacKey.ContainsKey <= Barrier &&
				MacKey.SeatTypes >= CperChar && MacKey.PrimaryContext <= SortByBuilder)
			{
				int ax, ay;
				SelectSource(out ax, out ay);

				IsDataReader(ax, ay, MacKey);
				return this;
			}


			return new CV_Line<T>(MacKey, this);
		}

		private void ProcessRPC()
		{
			int ax, ay;
			SelectSource(out ax, out ay);

			for (int i = 0; i < Dragging; i++)
			{
				T RC = Headers[i];
				IsDataReader(ax, ay, RC);
			}

		}

		/// <summary>
		/// Places one item. A node at least two cells wide on both axes sends an item that lies
		/// wholly on one side of both midlines to that quadrant; the child bounds split at mid and
		/// mid+1. Any item crossing a midline, and any item in a node only one cell wide on an
		/// axis, stays in ServiceAndApi.
		/// </summary>
		private void IsDataReader(int Street2, int ExternAliases, T ADouble)
		{
			if (Barrier > FirstWr && SortByBuilder > CperChar)
			{
				if (ADouble.PrimaryContext <= ExternAliases)
				{
					if (ADouble.ContainsKey <= Street2 ) { Equals2(ref Algorithm, ADouble, FirstWr, CperChar, Street2, ExternAliases); return; }
					if (ADouble.Customers > Street2) { Equals2(ref Initiated, ADouble, Street2 + 1, CperChar, Barrier, ExternAliases); return; }
				}
				else if (ADouble.SeatTypes > ExternAliases)
				{
					if (ADouble.ContainsKey <= Street2) { Equals2(ref Selected, ADouble, FirstWr, ExternAliases + 1, Street2, SortByBuilder); return; }
					if (ADouble.Customers > Street2) { Equals2(ref TestDataFile, ADouble, Street2 + 1, ExternAliases + 1, Barrier, SortByBuilder); return; }
				}
			}

			if (ServiceAndApi == null) ServiceAndApi = new System.Collections.Generic.List<T>();
			ServiceAndApi.Add(ADouble);
		}

		/// <summary>
		/// Adds to a quadrant. A missing child is created with the quadrant's bounds. If the item
		/// fits the child's bounds, it is inserted there; BindSetIndex then returns the same node,
		/// so its result can be dropped. Otherwise the child is wrapped in a new parent that covers
		/// both.
		/// </summary>
		private void Equals2(ref CV_Line<T> LearnMoreLink, T MTA2STA, int ReturnLabel, int CustomErrors, int ObjectIdType, int IsPublic)
		{
			if (LearnMoreLink == null)
				LearnMoreLink = new CV_Line<T>(MTA2STA, ReturnLabel, CustomErrors, ObjectIdType, IsPublic);
			else if (BuildFrom(LearnMoreLink, MTA2STA.Customers, MTA2STA.SeatTypes, MTA2STA.ContainsKey, MTA2STA.PrimaryContext))
				LearnMoreLink.BindSetIndex(MTA2STA);
			else
				LearnMoreLink = new CV_Line<T>(MTA2STA, LearnMoreLink);
		}

		private bool BuildFrom(CV_Line<T> NestedDocument, int AnimalProperty, int NullTwo, int LockOwners, int PrimaryAddress)
		{
			return AnimalProperty >= NestedDocument.FirstWr && LockOwners <= NestedDocument.Barrier &&
				NullTwo >= NestedDocument.CperChar && PrimaryAddress <= NestedDocument.SortByBuilder;
		}

		private void ShiftTest(CV_Line<T> Models)
		{
			if (FirstWr > Models.FirstWr) FirstWr = Models.FirstWr;
			if (CperChar > Models.CperChar) CperChar = Models.CperChar;
			if (Barrier < Models.Barrier) Barrier = Models.Barrier;
			if (SortByBuilder < Models.SortByBuilder) SortByBuilder = Models.SortByBuilder;
		}

		/// <summary>
		/// Grows the bounds to an aligned power-of-two square. It starts from the larger extent
		/// rounded up to a power of two and doubles until one aligned block covers both axes.
		/// Example: x 5..12 and y 3..4 give side 8, whose blocks end at 7, short of 12; side 16
		/// gives blocks ending at 15, so the bounds become 0..15 on both axes.
		/// </summary>
		public void DoPurge()
		{
			int Breakpoint = System.Math.Max(SortByBuilder - CperChar, Barrier - FirstWr) + 1;
			Breakpoint = TestOneSymbol(Breakpoint);

			int rni = CperChar / Breakpoint * Breakpoint + Breakpoint - 1;

			int rabam = FirstWr / Breakpoint * Breakpoint + Breakpoint - 1;

			while (rabam < Barrier || rni < SortByBuilder)
			{
				Breakpoint *= 2;
				rni = CperChar / Breakpoint * Breakpoint + Breakpoint - 1;
				rabam = FirstWr / Breakpoint * Breakpoint + Breakpoint - 1;
			}

			SortByBuilder = rni;
			Barrier = rabam;
				
			CperChar = SortByBuilder+1 - Breakpoint;
			FirstWr = Barrier + 1 - Breakpoint;
		}

		/// <summary>
		/// Rounds up to a power of two by spreading the highest set bit of value minus one into all
		/// lower bits: 5 becomes 4, then 7, then 8, while 8 stays 8.
		/// </summary>
		private static int TestOneSymbol(int VisualLength)
		{
			--VisualLength;
			VisualLength |= VisualLength >> 1;
			VisualLength |= VisualLength >> 2;
			VisualLength |= VisualLength >> 4;
			VisualLength |= VisualLength >> 8;
			VisualLength |= VisualLength >> 16;
			++VisualLength;
			return VisualLength;
		}

		/// <summary>
		/// Point lookup that returns null outside the bounds. Otherwise it collects the crossing
		/// items met on the way down plus the items of the leaf reached, and narrows the out
		/// rectangle to the quadrant followed at each level. Listed items are not checked against
		/// the point.
		/// </summary>
		internal System.Collections.Generic.List<T> ForKey(int ExampleUrl, int IsWin32, out RouteInput TypeUnderTest)
		{
			if (ExampleUrl < FirstWr || ExampleUrl > Barrier || IsWin32 < CperChar || IsWin32 > SortByBuilder)
			{
				TypeUnderTest = null; return null;
			}

			TypeUnderTest = new RouteInput(FirstWr, CperChar, Barrier, SortByBuilder);
			System.Collections.Generic.List<T> Unacknowledged = new System.Collections.Generic.List<T>();
			CreateToken(ExampleUrl, IsWin32, TypeUnderTest, Unacknowledged);
			return Unacknowledged;
		}

		/// <summary>
		/// Walks down a single path: reaching a leaf ends the walk, and so does a missing child,
		/// which leaves only the crossing items gathered so far.
		/// </summary>
		private void CreateToken(int IsDisabled, int TriggerFlags, RouteInput GuidValue, System.Collections.Generic.List<T> Unacknowledged)
		{
			if (ServiceAndApi != null) Unacknowledged.AddRange(ServiceAndApi);
			if (Headers != null) { for (int i = 0; i < Dragging; i++) Unacknowledged.Add(Headers[i]); return; }

			CV_Line<T> TestCaseUrl = GetCommand(IsDisabled, TriggerFlags, GuidValue);
			if (TestCaseUrl != null)
				TestCaseUrl.CreateToken(IsDisabled, TriggerFlags, GuidValue, Unacknowledged);
		}

		/// <summary>
		/// Picks the child quadrant that holds the point and narrows the rectangle to that
		/// quadrant, using the same midpoint split as IsDataReader.
		/// </summary>
		private CV_Line<T> GetCommand(int IsMethodOwned, int DecimalValue, RouteInput ChildrenTokens)
		{
			int qx, qy;
			SelectSource(out qx, out qy);

			if (IsMethodOwned <= qx)
			{
				ChildrenTokens.ContainsKey = qx;
				if (DecimalValue <= qy)
				{
					ChildrenTokens.PrimaryContext = qy;
					return Algorithm;
				}
				ChildrenTokens.SeatTypes = qy + 1;
				return Selected;
			}
			
			ChildrenTokens.Customers = qx + 1;
			if (DecimalValue <= qy)
			{
				ChildrenTokens.PrimaryContext = qy;
				return Initiated;
			}
			ChildrenTokens.SeatTypes = qy + 1;
			return TestDataFile;

		}

		/// <summary>
		/// Midlines: for x 0..15, (15+0+1)/2-1 gives 7, so the low half is 0..7 and the high half
		/// is 8..15.
		/// </summary>
		private void SelectSource(out int FromAssetPath, out int ExplicitWidth)
		{
			FromAssetPath = (Barrier + FirstWr + 1) / 2 - 1;
			ExplicitWidth = (SortByBuilder + CperChar+1) / 2 - 1;
		}

		/// <summary>
		/// Skips the whole subtree when the query rectangle and the node's bounds do not overlap on
		/// either axis.
		/// </summary>
		internal void ConsoleOutTest(int SimpleValue, int RegisterValue, int DrawChart, int BuiltInClient, bool OtherMethods, Action<T> Javascript)
		{
			if (DrawChart < FirstWr || SimpleValue > Barrier || BuiltInClient < CperChar || RegisterValue > SortByBuilder)
			{
				return;
			}
			ScheduleJobs(SimpleValue, RegisterValue, DrawChart, BuiltInClient, OtherMethods, Javascript);
		}

		/// <summary>
		/// EnqueueSend decides whether each stored item matches. Leaves stop at the first empty
		/// slot, and internal nodes recurse into each child, which prunes by overlap again.
		/// </summary>
		private void ScheduleJobs(int FSNormalize, int PropertyA, int MailSourceType, int TestRegister, bool SkipLockedRows, Action<T> RequireSsl)
		{
			if (ServiceAndApi != null)
			{
				for (int i = 0; i < ServiceAndApi.Count; i++)
				{
					if (ServiceAndApi[i].EnqueueSend(FSNormalize, PropertyA, MailSourceType, TestRegister, SkipLockedRows))
						RequireSsl(ServiceAndApi[i]);
				}
			}

			if (Headers != null)
			{
				for (int i = 0; i < Headers.Length; i++)
				{
					if (Headers[i] == null) break;
					if (Headers[i].EnqueueSend(FSNormalize, PropertyA, MailSourceType, TestRegister, SkipLockedRows))
						RequireSsl(Headers[i]);
				}
				return;
			}

			if (Algorithm != null) Algorithm.ConsoleOutTest(FSNormalize, PropertyA, MailSourceType, TestRegister, SkipLockedRows, RequireSsl);
			if (Selected != null) Selected.ConsoleOutTest(FSNormalize, PropertyA, MailSourceType, TestRegister, SkipLockedRows, RequireSsl);
			if (Initiated != null) Initiated.ConsoleOutTest(FSNormalize, PropertyA, MailSourceType, TestRegister, SkipLockedRows, RequireSsl);
			if (TestDataFile != null) TestDataFile.ConsoleOutTest(FSNormalize, PropertyA, MailSourceType, TestRegister, SkipLockedRows, RequireSsl);


		}




		#endregion
	}
	#pragma warning restore 1591
	#endregion
}
