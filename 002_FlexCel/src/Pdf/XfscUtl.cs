/*
 * Describes PDF functions that can be compared, hashed and shared, each written as its own PDF
 * object. Future holds the FunctionType number, the Domain and Range arrays, and an object number
 * assigned on demand. SigType adds the C0, C1 and N entries of a type 2 function. SetDefault
 * writes the common entries, calls CanProcess3 for the subclass entries, closes the dictionary,
 * then calls BatchInsert. The object number takes no part in ordering or hashing, so an instance
 * found in a sorted list keeps its own number.
 */
using System;
using FlexCel.Core;
using FlexCel.Image;

namespace FlexCel.Pdf
{
    internal abstract class Future : IComparable
    {
        protected readonly int BinDirectory;
        /// <summary>
        /// Object number; 0 means no number has been assigned yet.
        /// </summary>
        public int LastWord;

        protected double[] ImageHeight;
        protected double[] AmbiguousMatch;

        protected abstract void CanProcess3(ResolveFlags LineEnding, SetChannel Aggregator, bool Matchers);

        protected Future(int IsNested, double[] FolderSize, double[] ProjectItems)
        {
            BinDirectory = IsNested;
            ImageHeight = FolderSize;
            AmbiguousMatch = ProjectItems;
        }

        /// <summary>
        /// Orders by function type, then Domain, then Range. A non-Future argument sorts before
        /// this one, since the method returns 1.
        /// </summary>
        public virtual int CompareTo(object SummaryEvents)
        {
            Future other = SummaryEvents as Future;
            if (other == null)
                return 1;
            int result = BinDirectory.CompareTo(other.BinDirectory);
            if (result != 0) return result;

            result = EnumerableEx.DeleteArea(ImageHeight, other.ImageHeight);
            if (result != 0) return result;

            result = EnumerableEx.DeleteArea(AmbiguousMatch, other.AmbiguousMatch);
            if (result != 0) return result;

            return 0;
        }

        /// <summary>
        /// Equality follows the virtual CompareTo, so subclass comparisons also decide Equals.
        /// </summary>
        public override bool Equals(object PreviousNodes)
        {
            return CompareTo(PreviousNodes) == 0;
        }

        /// <summary>
        /// Hashes the array contents, so equal arrays in different instances hash the same.
        /// </summary>
        protected static int PopAllColors(double[] TokenPosition)
        {
            if (TokenPosition == null)
                return 0;
            int h = 0;
            unchecked
            {
                for (int i = 0; i < TokenPosition.Length; i++)
                    h = h * 31 + TokenPosition[i].GetHashCode();
            }
            return h;
        }
        public override int GetHashCode()
        {
            return WorkAddress.CtorFull(
                new int[] 
                 {
                    BinDirectory.GetHashCode(),
                    PopAllColors(ImageHeight),
                    PopAllColors(AmbiguousMatch),
                }
            );
        }

        /// <summary>
        /// Assigns the object number first, because AddNullType writes it into the object header.
        /// Domain and Range are left out when they are null.
        /// </summary>
        public void SetDefault(ResolveFlags InvokeMethod, SetChannel BundleState, bool IndentBlocks)
        {
            UpdateSeat(BundleState);
            BytesFormatter.AddNullType(BundleState, InvokeMethod, LastWord);
            BadJob2.IsNextToMargin(InvokeMethod);
            BadJob2.CultureService(InvokeMethod, TPdfToken.FunctionTypeName, BinDirectory);

            if (ImageHeight != null)
                BadJob2.GetReadLock(InvokeMethod, TPdfToken.DomainName, OperationType.UpdateRules(ImageHeight, true));

            if (AmbiguousMatch != null)
                BadJob2.GetReadLock(InvokeMethod, TPdfToken.RangeName, OperationType.UpdateRules(AmbiguousMatch, true));

            CanProcess3(InvokeMethod, BundleState, IndentBlocks);

            BadJob2.OnReconnecting(InvokeMethod);

            // Runs after the dictionary is closed and before the object ends; the base version
            // writes nothing.
            BatchInsert(InvokeMethod, BundleState, IndentBlocks);

            BytesFormatter.MatchString(InvokeMethod);
        }

        protected virtual void BatchInsert(ResolveFlags QueryCompleted, SetChannel Listeners, bool ClientSample)
        {
        }

        /// <summary>
        /// A number is assigned only once, and later calls keep it.
        /// </summary>
        internal void UpdateSeat(SetChannel VariableInfo)
        {
            if (LastWord == 0)
                LastWord = VariableInfo.ToGdkPoint();
        }
    }

    internal class SigType : Future
    {
        private readonly double[] TestModel;
        private readonly double[] LastChain;
        private readonly double Halted;

        internal SigType(double[] Workspaces, double[] KbQuestion, 
            double[] LoggerOrdinal, double[] LBracketToken, double Modules
            ) : base(2, Workspaces, KbQuestion)
        {
            TestModel = LoggerOrdinal;
            LastChain = LBracketToken;
            Halted = Modules;
        }

        /// <summary>
        /// Base fields are compared first. Once they match, the argument is read as a SigType and
        /// compared on C0, C1 and N.
        /// </summary>
        public override int CompareTo(object TargetResult)
        {
            int c = base.CompareTo(TargetResult);
            if (c != 0) return c;

            SigType other = TargetResult as SigType;

            c = EnumerableEx.DeleteArea(TestModel, other.TestModel);
            if (c != 0) return c;
            c = EnumerableEx.DeleteArea(LastChain, other.LastChain);
            if (c != 0) return c;

            c = Halted.CompareTo(other.Halted);
            return c; 
        }

        public override int GetHashCode()
        {
            return WorkAddress.CtorFull(new int[] 
            {
                this.BinDirectory,
                PopAllColors(ImageHeight),
                PopAllColors(AmbiguousMatch),
                PopAllColors(TestModel),
                PopAllColors(LastChain),
                Halted.GetHashCode()
            });
        }

        /// <summary>
        /// With C0 [1], C1 [0] and N 1, the gray output falls linearly from 1 at x=0 to 0 at x=1.
        /// </summary>
        protected override void CanProcess3(ResolveFlags FilterChain, SetChannel NumberOne, bool NavigatePage)
        {
            BadJob2.GetReadLock(FilterChain, TPdfToken.C0Name, OperationType.UpdateRules(TestModel, true));
            BadJob2.GetReadLock(FilterChain, TPdfToken.C1Name, OperationType.UpdateRules(LastChain, true));
            BadJob2.GetReadLock(FilterChain, TPdfToken.NName, OperationType.SetPrinter(Halted));
        }
    }
}
