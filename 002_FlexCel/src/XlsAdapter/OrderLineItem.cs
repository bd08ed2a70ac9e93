/*
 * Keeps a doubly linked list of TextEngine nodes, with List as head and First as tail; each node
 * links back through StatCount and forward through Doctype. Nodes are appended at the tail and
 * unlinked in place, and most other methods walk the list from head to tail, making one call on
 * each node. AddRules evaluates every node. When circular references are enabled, it then
 * re-evaluates the nodes the evaluation state flagged until their numeric results settle or the
 * iteration limit is reached. A ushort counter in CheckDate is passed to each evaluation, and when
 * it wraps, every node gets a further pair of calls.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;


namespace FlexCel.XlsAdapter
{
	internal class OrderLineItem
	{
		internal OrderLineItem ()
		{
			List = null;
			First = null;
		}

		/// <summary>
		/// Appends at the tail: the node's back link becomes the old tail and its forward link is
		/// cleared; on an empty list the node also becomes the head.
		/// </summary>
		public void AddUsageVector(TextEngine AsBsonMaxKey)
		{
			AsBsonMaxKey.StatCount = First;
			AsBsonMaxKey.Doctype   = null;
			if (List == null)
			{
				List = AsBsonMaxKey;
			}
			if (First != null )
			{
				First.Doctype = AsBsonMaxKey;
			}
			First = AsBsonMaxKey;
		}

		/// <summary>
		/// Unlinks the node by joining its neighbours. A missing back link means it was the head,
		/// and a missing forward link means it was the tail. The node's own links are left
		/// unchanged.
		/// </summary>
		public void ConvertCharset(TextEngine AdditionalKeys)
		{
			if (AdditionalKeys.StatCount == null)
			{
				List = AdditionalKeys.Doctype;
			}
			else
			{
				AdditionalKeys.StatCount.Doctype = AdditionalKeys.Doctype;
			}

			if (AdditionalKeys.Doctype == null)
			{
				First = AdditionalKeys.StatCount;
			}
			else
			{
				AdditionalKeys.Doctype.StatCount = AdditionalKeys.StatCount;
			}
		}

		/// <summary>
		/// Empties the list by dropping both ends; the nodes themselves are not touched.
		/// </summary>
		public void QueueTraffic()
		{
			List = null;
			First = null;
		}

        [Borrower] private TextEngine List;

        [Borrower] private TextEngine First;
        public XmlMockAdapter BottomFrames => CheckDate;

        /// <summary>
        /// Starts at 1 and cycles through 1 to 65534 as MDCTest steps it.
        /// </summary>
        private XmlMockAdapter CheckDate = 1;

		/// <summary>
		/// Same walk as ResizeItem, but passes IsWarning as the fourth argument and 0 as the fifth.
		/// </summary>
		internal void AddScope(TXlsCellRange LocalFileName, int IsWarning, MvxImageCache Charset)
		{
            for (TextEngine Value = List; Value != null; Value = Value.Doctype)
            {
                Value.HasData(Value.VSTSResourceId, LocalFileName, IsWarning, 0, Charset);
            }
		}

		/// <summary>
		/// Collects, in list order, the positions of nodes whose RequestedBy is set, adding 1 to
		/// both stored indices, so a node at 0,0 yields address 1,1.
		/// </summary>
		public TCellAddress[] SetPrelight()
		{
			List<TCellAddress> ret = new List<TCellAddress>();
            for (TextEngine Value = List; Value != null; Value = Value.Doctype)
			{
				if (Value.RequestedBy != null) ret.Add(checked(new TCellAddress(Value.VSTSResourceId + 1, Value.OrderUpdated + 1)));
			}

			return ret.ToArray();
		}

		internal void ResizeItem(TXlsCellRange TypeUnderTest, int HttpMethods, MvxImageCache ExecutablePath)
		{
            for (TextEngine Value = List; Value != null; Value = Value.Doctype)
            {
                Value.HasData(Value.VSTSResourceId, TypeUnderTest, 0, HttpMethods, ExecutablePath);
            }
		}

		/// <summary>
		/// Each of these walks follows Doctype from head to tail, so nodes are visited in the order
		/// they were appended.
		/// </summary>
		internal void TestNormal(TXlsCellRange ProxyFormat, int SubValue, int AuthorName, MvxImageCache Abbreviated)
		{
            for (TextEngine Value = List; Value != null; Value = Value.Doctype)
            {
                Value.AddValues(ProxyFormat, SubValue, AuthorName, Abbreviated);
            }
		}

		internal void TestQueryIn(MvxImageCache IsFriend)
		{
            for (TextEngine Value = List; Value != null; Value = Value.Doctype)
            {
                Value.MatchValue(IsFriend);
            }
		}

        internal void DeleteDefault(string LastKey, string StartTag)
		{
            for (TextEngine Value = List; Value != null; Value = Value.Doctype)
            {
                Value.SendCommand(LastKey, StartTag);
            }
		}

		public void AddRules(MasterWithList PrevTokenKind, ExcelFile CheckedToken, int UserErrorIcon)
		{
            // CoreOutput and the CurveB builder are set up for the whole evaluation and torn down
            // in the finally blocks, even if an evaluation throws.
            CheckedToken.CoreOutput = new SettingsObject();
            try
            {
                CheckedToken.CurveB.CreateBuilder();
                try
                {
                    // Stays null unless circular references are enabled, so flagged nodes are only
                    // collected then.
                    List<TextEngine> GlobalHook = null;
                    if (CheckedToken.OptionsRecalcCircularReferences)
                    {
                        GlobalHook = new List<TextEngine>();
                    }

                    TextEngine TNode = List;
                    FlexCel.Core.TEvalState Ranges = new FlexCel.Core.TEvalState();
                    while (TNode != null)
                    {
                        if (CheckedToken.ReplyNotFound()) CheckedToken.ReadTextUntil(checked(new TCellAddress(CheckedToken.GetSheetName(UserErrorIcon), TNode.VSTSResourceId + 1, TNode.OrderUpdated + 1, false, false)));
                        Ranges.GetDiagnostic();
                        // The successor is found after WriteEntity, through the predecessor saved
                        // here, not from the current node before the call. For A, B, C: at A the
                        // predecessor is null, so the walk goes to List (A) and steps to B. At B
                        // it goes to A, then A.Doctype (B), then C.
                        var NextNode = TNode.StatCount;
                        TNode.WriteEntity(PrevTokenKind, CheckedToken, UserErrorIcon, Ranges, default, CheckDate);

                        if (Ranges.RemovedText && GlobalHook != null)
                            GlobalHook.Add(TNode);

                        TNode = NextNode == null ? List : NextNode.Doctype;

                        if (TNode == null) break;
                        TNode = TNode.Doctype;
                    }

                    // Extra passes run at most OptionsRecalcMaxIterations - 1 times, because the
                    // first walk counts as one; a limit of 100 allows 99 more.
                    if (GlobalHook != null && GlobalHook.Count != 0)
                    {
                        int BoundNames = CheckedToken.OptionsRecalcMaxIterations;
                        double Gig = CheckedToken.OptionsRecalcMaxChange;
                        for (int Value = 0; Value < checked(BoundNames - 1); Value = checked(Value + 1))
                        {
                            bool AddQry1 = true;
                            for (int Dimensions = 0; Dimensions < GlobalHook.Count; Dimensions = checked(Dimensions + 1))
                            {
                                Ranges.GetDiagnostic();
                                // The value before re-evaluation is kept so its change can be
                                // measured against OptionsRecalcMaxChange. Only pairs where both
                                // values are numeric are compared, so a text result never blocks
                                // convergence.
                                object ByteOp = GlobalHook[Dimensions].RefFinder;

                                // Steps the counter before each re-evaluation, so WriteEntity
                                // receives a fresh value.
                                MDCTest();
                                GlobalHook[Dimensions].WriteEntity(PrevTokenKind, CheckedToken, UserErrorIcon, Ranges, default, CheckDate);
                                if (FlxUtils.IsValType(ByteOp, out double Byte) && FlxUtils.IsValType(GlobalHook[Dimensions].RefFinder, out double MasterDelta))
                                {
                                    if (Math.Abs(MasterDelta - Byte) > Gig) AddQry1 = false;
                                }
                            }

                            // A pass in which no numeric result moved by more than the limit ends
                            // the iteration.
                            if (AddQry1) break;
                        }
                    }
                }
                finally
                {
                    CheckedToken.CurveB.NormalIf2();
                }
            }
            finally
            {
                CheckedToken.CoreOutput = null;
            }
		}

		public void TestCNoId()
		{
            for (TextEngine Value = List; Value != null; Value = Value.Doctype)
            {
                Value.PauseJobs();
            }
		}

		public void TestBAsA()
		{
            for (TextEngine Value = List; Value != null; Value = Value.Doctype)
            {
                Value.ToDouble();
            }
		}

		/// <summary>
		/// Steps the counter. When it wraps from 65534 back to 1, UnRead and then AddExpression are
		/// called on every node.
		/// </summary>
		public void MDCTest()
		{
			CheckDate = CheckDate.FormatMessage();
			if (CheckDate == 1)
			{
                for (TextEngine Value = List; Value != null; Value = Value.Doctype)
                {
                    Value.UnRead();
                    Value.AddExpression();
                }
			}
		}

        /// <summary>
        /// True when the list holds at least one node.
        /// </summary>
        public bool WriteCache()
        {
            return List != null;
        }

		internal void EndClearPages(GcStats WholeSalePrice)
		{
            for (TextEngine Value = List; Value != null; Value = Value.Doctype)
            {
                Value.DoUpdateQuery(WholeSalePrice);
            }
		}

		internal void SaveToBinary()
		{
            for (TextEngine Value = List; Value != null; Value = Value.Doctype)
            {
                Value.AppRelative();
            }
		}
	}
}
