/*
 * Represents a PDF extended graphics state with an alpha value and an optional soft mask. It
 * writes that state in three places: as a gs operator in content, as a named reference in a
 * resource dictionary, and as the object itself. InsertImpl assigns the object number the first
 * time it runs, and GetRepl later writes the object under that number. When there is a mask,
 * GetRepl also reserves a second number and, after closing its own object, calls AddEffect to
 * write the mask form.
 */
using System;
using FlexCel.Core;
using System.Globalization;

namespace FlexCel.Pdf
{
    /// <summary>
    /// Used to create a gs commands to put in a graphic state to create an extended state of the page.
    /// </summary>
    internal class LabelStatement : IComparable
    {
        #region Variables
        int ExtGState;
        /// <summary>
        /// Object number, 0 until InsertImpl first takes one from the Destructor; later calls reuse
        /// it.
        /// </summary>
        int XrefOffsetCorrection;
        /// <summary>
        /// LayoutMask holds the mask content and is null when there is no mask; Detector optionally
        /// supplies the mask's resources.
        /// </summary>
        TransformData State;
        string BBox;
        /// <summary>
        /// Object number of the mask form, reserved in GetRepl and used by AddEffect, so AddEffect
        /// needs GetRepl to run first.
        /// </summary>
        int Input;
        /// <summary>
        /// Alpha from 0 to 255, written as Group / 255.0 under the Source key, so 128 becomes about
        /// 0.502.
        /// </summary>
        int Group;
		TPdfToken Source;
        #endregion

        #region Constructors
        public LabelStatement(int ExceptionType, int DetailTable, TPdfToken SessionType, TransformData IfMatchETag, string ExpiredMessage)
        {
            ExtGState = ExceptionType;
            Group = DetailTable;
            Source = SessionType;
            State = IfMatchETag;
            BBox = ExpiredMessage;
        }

        #endregion

        #region Methods


        public void DoOneTimeSetUp(ExitKind IsNative)
        {
            Vector.GetPattern(IsNative, this.IsBsonSymbol + " " + TPdfTokens.GetString(TPdfToken.Commandgs));
        }

        public void InsertImpl(ExitKind Prefixes, Destructor SelectionStart)
        {
            Vector.StubBundle(Prefixes, this.IsBsonSymbol + " ");
            if (XrefOffsetCorrection <= 0) XrefOffsetCorrection = SelectionStart.SetStrictMode();
            RedFixture.GetBitmap(Prefixes, XrefOffsetCorrection);
        }

        public string IsBsonSymbol
        {
            get
            {
                // The invariant culture keeps the number in plain digits under any locale.
                return TPdfTokens.GetString(TPdfToken.GStatePrefix) + ExtGState.ToString(CultureInfo.InvariantCulture);
            }
        }

        public void GetRepl(ExitKind IsXrds, Destructor LongPrimitive)
        {
            // Relies on the number set by InsertImpl, so InsertImpl must have run for this state
            // first.
            RedFixture.InNamespace(LongPrimitive, IsXrds, XrefOffsetCorrection);

            JsonTextWriter.SetDeleteRoles(IsXrds);
            JsonTextWriter.EnableShutdown(IsXrds, TPdfToken.TypeName, TPdfToken.ExtGStateName);
            JsonTextWriter.ReadLeb128(IsXrds, Source, TableJoin.ConfigureProxy(Group / 255.0d));
            if (State.LayoutMask != null)
            {
                // Reserved before the SMask dictionary so its G entry can reference the form
                // object that AddEffect writes later.
                Input = LongPrimitive.SetStrictMode();
                Vector.GetPattern(IsXrds, TPdfTokens.GetString(TPdfToken.SMaskName));

                JsonTextWriter.SetDeleteRoles(IsXrds);
                JsonTextWriter.EnableShutdown(IsXrds, TPdfToken.TypeName, TPdfToken.MaskName);
                JsonTextWriter.EnableShutdown(IsXrds, TPdfToken.SName, TPdfToken.AlphaName);
                Vector.StubBundle(IsXrds, TPdfTokens.GetString(TPdfToken.GName) + " ");
                RedFixture.GetBitmap(IsXrds, Input);

                JsonTextWriter.TestFindById(IsXrds);
            }

            JsonTextWriter.TestFindById(IsXrds);
            RedFixture.SetToolTip(IsXrds);

            // Runs after the state object is closed, so the two objects are written one after
            // another rather than nested.
            if (State.LayoutMask != null) AddEffect(IsXrds, LongPrimitive);
        }

        public void AddEffect(ExitKind ExtentWidth, Destructor KeyMaker)
        {
            RedFixture.InNamespace(KeyMaker, ExtentWidth, Input);
            JsonTextWriter.SetDeleteRoles(ExtentWidth);
            JsonTextWriter.WithUsingScope(ExtentWidth, TPdfToken.LengthName, State.LayoutMask.Length);
            JsonTextWriter.EnableShutdown(ExtentWidth, TPdfToken.TypeName, TPdfToken.XObjectName);
            JsonTextWriter.EnableShutdown(ExtentWidth, TPdfToken.SubtypeName, TPdfToken.FormName);
            JsonTextWriter.ReadLeb128(ExtentWidth, TPdfToken.BBoxName, BBox);

            Vector.GetPattern(ExtentWidth, TPdfTokens.GetString(TPdfToken.GroupName));
            JsonTextWriter.SetDeleteRoles(ExtentWidth);
            JsonTextWriter.EnableShutdown(ExtentWidth, TPdfToken.SName, TPdfToken.TransparencyName);
            JsonTextWriter.TestFindById(ExtentWidth);

            if (State.Detector != null)
            {
                Vector.GetPattern(ExtentWidth, TPdfTokens.GetString(TPdfToken.ResourcesName));
                JsonTextWriter.SetDeleteRoles(ExtentWidth);

                // The callback receives the writer and the Destructor and returns resources text,
                // which is written as-is inside the Resources dictionary.
                Vector.StubBundle(ExtentWidth, State.Detector(ExtentWidth, KeyMaker));
                JsonTextWriter.TestFindById(ExtentWidth);
            }

            JsonTextWriter.TestFindById(ExtentWidth);

            FormatGroup.GetDomainBase(ExtentWidth);
            // The mask content goes out verbatim as the stream body; the Length entry above was
            // taken from this same string.
            Vector.StubBundle(ExtentWidth, State.LayoutMask);
            FormatGroup.WarnException(ExtentWidth);

            RedFixture.SetToolTip(ExtentWidth);
        }
        #endregion

        #region IComparable Members

        /// <summary>
        /// Orders states by alpha, then by the Source token, then by mask content, then by BBox.
        /// ExtGState is ignored, so states differing only there compare as equal. A null or
        /// non-LabelStatement argument sorts first.
        /// </summary>
        public int CompareTo(object Member5)
        {
            LabelStatement state2 = Member5 as LabelStatement;
            if (state2 == null) return -1;

            int Result = this.Group.CompareTo(state2.Group);
            if (Result != 0) return Result;

            Result = Source.CompareTo(state2.Source);
            if (Result != 0) return Result;

            Result = string.Compare(State.LayoutMask, state2.State.LayoutMask, StringComparison.Ordinal);
            if (Result != 0) return Result;
            Result = string.Compare(BBox, state2.BBox, StringComparison.Ordinal);
            if (Result != 0) return Result;

            return 0;
        }

        #endregion
    }
}
