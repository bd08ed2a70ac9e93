/*
 * Base class for PDF function objects: each instance holds a FunctionType number in VerMinor and
 * optional Domain and Range arrays. CompareTo, Equals and GetHashCode let two equal functions be
 * recognised as the same. ShowDialog writes the whole object. It first makes sure SystemClass
 * holds an object number, then writes the common entries, then lets the subclass add its own
 * entries through CloseHandle and its trailing data through PrintNode. Subclasses extend CompareTo
 * and GetHashCode with their own fields and must keep the two consistent.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Pdf
{
    internal abstract class DbiSecCon : IComparable
    {
        #region Abstract Methods

        /// <summary>
        /// Writes the subclass entries. ShowDialog calls it after FunctionType, Domain and Range
        /// and before CloneContext, and passes its last argument through unchanged.
        /// </summary>
        protected abstract void CloseHandle(LazyInit RangeStart, CustomProfile1 Declaration, bool RemovalLength);
        /// <summary>
        /// Called after CloneContext; the default writes nothing, so only subclasses with stream
        /// bytes override it.
        /// </summary>
        protected virtual void PrintNode(LazyInit VaryByType, CustomProfile1 Ascending, bool UseV1MD5)
        {
        }

        #endregion //Abstract Methods

        #region Methods

        #region Constructor
        protected readonly int VerMinor;
        /// <summary>
        /// Object number; zero means none yet. FindTypeNode fills it on first need, so other
        /// objects can reference this one before it is written.
        /// </summary>
        public int SystemClass;
        protected double[] LeaseStatus;
        protected double[] MappingOrder;

        protected DbiSecCon(int IsValidCss, double[] IsRecording, double[] SecondId)
        {
            this.VerMinor = IsValidCss;
            this.LeaseStatus = IsRecording;
            this.MappingOrder = SecondId;
        }
        #endregion //Constructor

        #region IComparable Members

        /// <summary>
        /// Orders by FunctionType, then Domain, then Range. Anything that is not a DbiSecCon,
        /// including null, yields 1.
        /// </summary>
        public virtual int CompareTo(object IsCharSetAnsi)
        {
            DbiSecCon t = IsCharSetAnsi as DbiSecCon;
            if (t == null) return 1;

            int result = VerMinor.CompareTo(t.VerMinor);
            if (result != 0) return result;

            result = Sentinel.FindAncestor(LeaseStatus, t.LeaseStatus);
            if (result != 0) return result;

            result = Sentinel.FindAncestor(MappingOrder, t.MappingOrder);
            if (result != 0) return result;

            return 0;
        }
        #endregion
        public override bool Equals(object DateTimeNull)
        {
            return CompareTo(DateTimeNull) == 0;
        }

        /// <summary>
        /// Array hash seeded with the length, with each element mixed in by a multiplier of 31 and
        /// overflow wrapping; null gives 0. For two elements x and y the result is (2*31 +
        /// hash(x))*31 + hash(y).
        /// </summary>
        protected static int SkipWhiteSpace(double[] VarianceToken)
        {
            if (VarianceToken == null) return 0;
            int Result = VarianceToken.Length;
            for (int i = 0; i < VarianceToken.Length; i++) Result = unchecked(Result * 31 + VarianceToken[i].GetHashCode());
            return Result;
        }


        /// <summary>
        /// Uses the same three fields as CompareTo, so objects that compare equal get the same
        /// hash.
        /// </summary>
        public override int GetHashCode()
        {
            return BoolLiteral.TryGetOneEntry(new int[] { VerMinor.GetHashCode(), SkipWhiteSpace(LeaseStatus),
				SkipWhiteSpace(MappingOrder)});
        }

        public void ShowDialog(LazyInit ToolTip, CustomProfile1 IsCaptured, bool IsOriginalFile)
        {

            // The object number must exist before ExpectedLength receives it.
            FindTypeNode(IsCaptured);
            SymWriter.ExpectedLength(IsCaptured, ToolTip, SystemClass);

            DelayedOption.VisitChildren(ToolTip);
            DelayedOption.FindTool(ToolTip, TPdfToken.FunctionTypeName, VerMinor);
            // Domain and Range are optional and are written only when set.
            if (LeaseStatus != null) DelayedOption.Within(ToolTip, TPdfToken.DomainName, SimpleAnchor.ReadX64Image(LeaseStatus, true));
            if (MappingOrder != null) DelayedOption.Within(ToolTip, TPdfToken.RangeName, SimpleAnchor.ReadX64Image(MappingOrder, true));
            CloseHandle(ToolTip, IsCaptured, IsOriginalFile);
            DelayedOption.CloneContext(ToolTip);
            PrintNode(ToolTip, IsCaptured, IsOriginalFile);
            SymWriter.CreateTagSpans(ToolTip);
        }
        /// <summary>
        /// Takes a number from the CustomProfile1 only while none is set; later calls keep the
        /// first number.
        /// </summary>
        internal void FindTypeNode(CustomProfile1 SelectedIndex)
        {
            if (this.SystemClass == 0) this.SystemClass = SelectedIndex.RouteResolver();
        }

        #endregion //Methods
    }
}
