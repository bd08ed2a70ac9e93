/*
 * Writes PDF syntax through a LazyInit writer, using token text from ConfirmOrder.GetResolver.
 * DelayedOption writes dictionary delimiters, token-value pairs and delimited strings. SymWriter
 * writes object headers, object ends and references, formatting numbers with the invariant
 * culture. RouteConfig gathers entries into sorted lists without duplicates, then TestIntCtor
 * writes them as one dictionary. It opens the dictionary, hands each collection to VenuesResponse,
 * then closes it, so the open and close calls must stay paired.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using FlexCel.Core;

namespace FlexCel.Pdf
{
	internal class DelayedOption : VBLexer
	{
		public static void VisitChildren(LazyInit RotatorParent)
		{
			TestSelectMany(RotatorParent, ConfirmOrder.GetResolver(TPdfToken.StartDictionary));
		}

		public static void CloneContext(LazyInit Initializers)
		{
			OnErrorMethod(Initializers, ConfirmOrder.GetResolver(TPdfToken.EndDictionary));
		}

		public static void Within(LazyInit LargeImage, TPdfToken SourceValue, string IsRunningDebug)
		{

			// Writes the token text and the value as one piece, separated by a single space.
			TestSelectMany(LargeImage, ConfirmOrder.GetResolver(SourceValue) + " " + IsRunningDebug);
		}

		public static void ReplaceChar2(LazyInit IsAuthorized, TPdfToken GotoToken, string Guilty)
		{
			// Writes the token and the open-string delimiter, then the content through PageEvery,
			// then the close-string delimiter, so the content is always wrapped.
			TestSelectMany(IsAuthorized, ConfirmOrder.GetResolver(GotoToken) + ConfirmOrder.GetResolver(TPdfToken.OpenString));
			PageEvery(IsAuthorized, Guilty);
			TestSelectMany(IsAuthorized, ConfirmOrder.GetResolver(TPdfToken.CloseString));
		}

		public static void FindTool(LazyInit Scheme, TPdfToken TopFrames, int RetentionDays)
		{
			// The integer is turned into text by SimpleAnchor.AppendCookies before being written
			// as the token's value.
			Within(Scheme, TopFrames, SimpleAnchor.AppendCookies(RetentionDays));
		}

		internal static void YahooFinance(LazyInit Valufffff, TPdfToken UpdateMillis, TPdfToken ErrorStream)
		{
			string n = ConfirmOrder.GetResolver(UpdateMillis);
			string obj = ConfirmOrder.GetResolver(ErrorStream);
			// A space is added only when the second token's text does not start with '/', because
			// a PDF name carries its own leading delimiter. For example, "/A" then "/B" gives
			// "/A/B", while "/A" then "x" gives "/A x".
			if (obj[0] != '/') n += " ";

			TestSelectMany(Valufffff, n + obj);
		}
	}

	internal static class SymWriter
	{
		public static void ExpectedLength(CustomProfile1 IsArbiterOnly, LazyInit HasResources, int OfType)
		{
			// When Summary is set, IsArbiterOnly gets the value from ListViews and IsFatalEnabled,
			// and no header text is written here. Otherwise the object number is passed to
			// OnDragLeave, and then the header is written with OfType filling the Obj token's
			// format placeholder.
			if (HasResources.Summary)
			{
				HasResources.Ignored(IsArbiterOnly, OfType);
				IsArbiterOnly.HexDigit(OfType, HasResources.ListViews(IsArbiterOnly), HasResources.IsFatalEnabled);
			}
			else
			{
				IsArbiterOnly.OnDragLeave(OfType, HasResources);
				VBLexer.OnErrorMethod(HasResources, string.Format(CultureInfo.InvariantCulture, ConfirmOrder.GetResolver(TPdfToken.Obj), OfType));
			}
		}

        public static void CreateTagSpans(LazyInit TimeToLive)
		{
			// Writes the end token only in the non-Summary case, matching the header that
			// ExpectedLength writes in that case.
			if (!TimeToLive.Summary)
			{
                VBLexer.OnErrorMethod(TimeToLive, ConfirmOrder.GetResolver(TPdfToken.EndObj));
			}
		}

		public static void GetLookupName(LazyInit SourceColumn, int ImageName)
		{
			VBLexer.OnErrorMethod(SourceColumn, string.Format(CultureInfo.InvariantCulture, ConfirmOrder.GetResolver(TPdfToken.CallObj), ImageName));
		}

        /// <summary>
        /// Uses the same reference format as GetLookupName but returns the text instead of writing
        /// it.
        /// </summary>
        public static string ScheduleJobs(int Writers)
		{
			return string.Format(CultureInfo.InvariantCulture, ConfirmOrder.GetResolver(TPdfToken.CallObj), Writers);
		}
	}

    internal class RouteConfig
    {
        private MockMailTarget LetSym = new MockMailTarget();
        private List<_COR_IL_MAP> Agent = new List<_COR_IL_MAP>();
        private List<VarReader> FnDo12 = new List<VarReader>();
        private List<Settable> Employees = new List<Settable>();
        private List<DecimalLiteral> InNSVar = new List<DecimalLiteral>();
        private List<DbiSecCon> RequestTraces = new List<DbiSecCon>();
        private List<SQLiteDelegate> Sections = new List<SQLiteDelegate>();


        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="RouteConfig"/> class.
        /// </summary>
        #endregion
        public RouteConfig()
        {

        }


        #region Methods

        #region Public
        public void TestOne(string IsRuntime, UacHelper InputItems)
        {
            LetSym[IsRuntime] = InputItems;
        }

        #endregion

        #region Internal
        /// <summary>
        /// BinarySearch with a null comparer uses the default comparer. A negative result is the
        /// complement of the insertion index. For example, in [2,5] searching 3 returns ~1, so 3
        /// goes in at index 1. The list stays sorted, and an equal item is not added twice.
        /// </summary>
        internal void FindEvents(_COR_IL_MAP InsertMode)
        {
            int c = Agent.BinarySearch(0, Agent.Count, InsertMode, null);
            if (c < 0) Agent.Insert(~c, InsertMode);

        }

        internal void CombineRights(VarReader BehaviorId)
        {
            int c = FnDo12.BinarySearch(0, FnDo12.Count, BehaviorId, null);
            if (c < 0) FnDo12.Insert(~c, BehaviorId);

        }

        internal void Contact(Settable CanvasSize)
        {
            int c = Employees.BinarySearch(0, Employees.Count, CanvasSize, null);
            if (c < 0) Employees.Insert(~c, CanvasSize);

        }

        internal void CanShow(DecimalLiteral PrivateRead)
        {
            int c = InNSVar.BinarySearch(0, InNSVar.Count, PrivateRead, null);
            if (c < 0) InNSVar.Insert(~c, PrivateRead);

        }

        internal void ContainsN(SQLiteDelegate IListProperty)
        {
            int c = Sections.BinarySearch(0, Sections.Count, IListProperty, null);
            if (c < 0) Sections.Insert(~c, IListProperty);

        }

        internal void AddBaseTypes(DbiSecCon String2)
        {
            int c = RequestTraces.BinarySearch(0, RequestTraces.Count, String2, null);
            if (c < 0) RequestTraces.Insert(~c, String2);
        }

        /// <summary>
        /// Metrics is passed by reference to AnchorDeleted, so the caller sees any change made
        /// while those three lists are written.
        /// </summary>
        internal void TestIntCtor(LazyInit Selectors, CustomProfile1 Supplier, ref int Metrics)
        {
            VBLexer.OnErrorMethod(Selectors, ConfirmOrder.GetResolver(TPdfToken.ResourcesName));
            DelayedOption.VisitChildren(Selectors);
            VenuesResponse.RunTests(Selectors, Supplier, LetSym);
            VenuesResponse.TestWTimeout(Selectors, Supplier, Agent);
            VenuesResponse.AnchorDeleted(Selectors, Supplier, FnDo12, Employees, InNSVar, ref Metrics);
            VenuesResponse.PerformCopy(Selectors, Supplier, Sections);
            DelayedOption.CloneContext(Selectors);

        }

        #endregion

        #endregion

    }


    internal class DoExpression
    {
    }
}
