/*
 * Carries the inputs and outputs of one evaluation. Callers set context such as the workbook, pass
 * the object to AndTest or FindPlugin, and read the result from FdReservedMask. EnsureIsZero
 * resets the result fields to their empty values but leaves context fields such as the workbook,
 * the format and the collected lists untouched; the constructor clears some of those separately.
 */
using System;
using FlexCel.Core;

#pragma warning disable 1591
namespace FlexCel.Report
{
	/// <summary>
    /// Used to return information about a cell.
    /// </summary>
    [Alias("Object", "TReportValue")]
    internal class UpdateHelper
    {
        internal int Finder;
        internal ReactiveObject ExactMatch;
        internal ReactiveObject XmlOpenEndTag;
        /// <summary>
        /// Holds the evaluated value; a constant writes its stored value here, and callers such as
        /// GrandChild.TheActionName read it after AndTest.
        /// </summary>
        internal object FdReservedMask;
        internal TValueType NodeFactory;
        internal int ExtraMembers;
        internal int Correct;
        [Borrower]
        internal OpenIdTextBox ValueOf;
        [Borrower]
        internal BuilderContext Assertion;
        [Borrower]
        internal GrandChild TooFarBack;
        internal bool OnProperty;
        internal bool AddHandler;
        internal bool FlagSealed;
        internal DataApi PointerRole;
        [Borrower]
        internal AFnImpl Defines;
        [Borrower]
        internal ProcessEntry32 WriterSource;
        internal int Media;
        internal int RepoHookWrite;
        [Borrower]
        internal FlexCel.Core.ExcelFile FileBlobType;
        [Borrower]
        internal DockContainer BlinkTimer;
        /// <summary>
        /// When set, DarkenBlendOp adds its format command to this list during evaluation; null
        /// means nothing is collected.
        /// </summary>
        [Borrower]
        internal SanityCheck2 NoRequest;
        [Borrower]
        internal SanityCheck2 MaximumEx;
        
        /// <summary>
        /// Creates a new empty instance.
        /// </summary>
        internal UpdateHelper()
        {
            // Reusing the reset gives a new instance the same empty values as a cleared one.
            this.EnsureIsZero();
            this.BlinkTimer = null;
            this.NoRequest = null;
            this.MaximumEx = null;
            this.FileBlobType = null;
        }
        /// <summary>
        /// Creates a new empty instance with the given format.
        /// </summary>
        internal UpdateHelper(ProcessEntry32 format): this()
        {
            // The format is the only difference from an empty instance.
            this.WriterSource = format;
        }

        internal void EnsureIsZero()
        {
            // -1 marks these positions and Finder as unset, unlike the count fields below, which
            // reset to 0.
            this.Media = -1;
            this.RepoHookWrite = -1;

            this.Finder = -1;
            this.ExactMatch = null;
            this.XmlOpenEndTag = null;
            this.FdReservedMask = null;
            this.NodeFactory = TValueType.Comment;
            this.ExtraMembers = 0;
            this.Correct = 0;
            this.ValueOf = null;
            this.FlagSealed = false;
            this.PointerRole = DataApi.Framesize;
        }
    }
}
