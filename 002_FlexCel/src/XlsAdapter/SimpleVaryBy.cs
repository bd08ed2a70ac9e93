/*
 * Base for records that can own a nested FileAsset of child records. Writing, both size totals and
 * copying take the children into account. ReadDigit writes the record and then each child, and
 * TestIn and FeatureSetup add the child list's totals. Copies must go through GetUsingList, which
 * builds the child list on a given document, because DoRead refuses records that have children.
 * The generic helpers find children by type.
 */
#region Using Directives
using System.Collections.Generic;
using FlexCel.Core;
#endregion

#pragma warning disable 1591 // Disable missing XML comment warnings

namespace FlexCel.XlsAdapter
{
    internal abstract class SimpleVaryBy : UnaryPixelOp
    {
        /// <summary>
        /// Null means the record has no children, and each member checks for null before use.
        /// </summary>
        protected FileAsset RefreshButton;

        #region Constructors
        /// <summary>
        /// Passes null for both the data and the last base argument.
        /// </summary>
        internal SimpleVaryBy(int ViewState): base(ViewState, null, null )
        {
        }
        #endregion

        internal FileAsset NIndexesWas
        {
            get { return this.RefreshButton; }
        }

        internal void FromRgb(FileAsset SymMethod)
        {
            this.RefreshButton = SymMethod;
        }

        #region Other Overrides

        internal override void ReadDigit(PragmaCmd IsArbiterOnly, OutlineData BoundType, int FormName)
        {
            base.ReadDigit(IsArbiterOnly, BoundType, FormName);
            if (RefreshButton != null)
            {
                int rbCt = RefreshButton.AbsolutePath;
                for (int i = 0; i < rbCt; i++)
                {
                    // Children are written right after this record, in list order.
                    RefreshButton[i].ReadDigit(IsArbiterOnly, BoundType, FormName);
                }
            }
        }

        protected override AnyEnumerable DoRead(OperatorCast HadErrors)
        {
            // A plain copy cannot rebuild the child list without a document, so reaching this with
            // children is an internal error.
            if (RefreshButton != null) XlsMessages.ThrowException(XlsErr.ErrInternal);
            return base.DoRead(HadErrors);
        }

        internal virtual AnyEnumerable GetUsingList(UpdateDocument Bodytype, OperatorCast InitCount)
        {
            SimpleVaryBy Result = (SimpleVaryBy)base.DoRead(InitCount);
            if (RefreshButton != null)
            {
                // The new list comes from GetCachePath on the target document and is then filled
                // from the source list.
                Result.RefreshButton = RefreshButton.GetCachePath(Bodytype);
                Result.RefreshButton.ParseHundreds(RefreshButton, InitCount);
            }
            return Result;
        }

        internal override int TestIn()
        {
            if (RefreshButton == null) return base.TestIn();

            return base.TestIn() + (int)RefreshButton.TotalTime;
        }

        internal override int FeatureSetup()
        {
            if (RefreshButton == null) return base.FeatureSetup();

            return base.FeatureSetup() + (int)RefreshButton.FauxPrefixPath;
        }
        #endregion

        internal T GetSourceRange<T>() where T : SimpleVaryBy
        {
            // Returns the last child of type T, or null when there is no child list or no match.
            if (RefreshButton == null) return null;
            T ret;
            if (RefreshButton.OnLayerAdded<T>(out ret)) return ret;
            return null;
        }

        internal int Reactivate<T>() where T : SimpleVaryBy
        {
            if (RefreshButton == null) return -1;
            return RefreshButton.InsertImpl<T>();
        }

        internal List<T> CreateTypeList<T>() where T : SimpleVaryBy
        {
            if (RefreshButton == null) return new List<T>();
            return RefreshButton.ConvertToChar<T>();
        }

        internal static TUIColor EnumProperties(int LBraceToken)
        {
            // Takes the low three bytes in order. For example, 0x00FF8040 gives 0x40, 0x80 and
            // 0xFF as the three FromArgb arguments.
            return TUIColor.FromArgb(LBraceToken & 0xFF, (LBraceToken >> 8) & 0xFF, (LBraceToken >> 16) & 0xFF);
        }


        internal static void IndexedCall(int InnerStream, int KbQuestion, VBLexerMemento JobInstance, VBLexerMemento TypeElements, byte[] InvokeAccessor, ref byte[] DnsSafeHost)
        {
            // Does nothing without a JobInstance. Otherwise it visits offset InnerStream+2 and
            // then every KbQuestion bytes while below the array length; InnerStream 10 with step 4
            // over 24 bytes visits 12, 16 and 20.
            if (JobInstance == null) return;
            for (int i = InnerStream + 2; i < InvokeAccessor.Length; i += KbQuestion)
            {
                VimUtil.CheckBadFlags(i, JobInstance, TypeElements, InvokeAccessor, DnsSafeHost);
            }
        }
    }
}
