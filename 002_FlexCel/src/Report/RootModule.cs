/*
 * Mutable context that report nodes fill in during ToLineRange. Value nodes write ObjectDef and
 * Misuse. Image nodes set ItemIndex, ContextEntries or HasRepeat. Range nodes call into
 * ClassKeyword, TmpPath or Global when those are set.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Report
{
    /// <summary>
    /// A class containing information needed to start regarding specific use.
    /// </summary>
    [ToDoLU("Object", "TReportValue")]
    internal class RootModule
    {
        internal int RootPath;
        internal SessionTypes Types;
        internal SessionTypes ShouldDo;
        internal object ObjectDef;
        internal TValueType Misuse;
        internal int BadUri;
        internal int Level4;
        [Borrower] internal FileChunk BuffPosition;
        [Borrower] internal ArgbFixture ItemIndex;
        [Borrower] internal CommandB ContextEntries;
        internal bool HasRepeat;
        internal bool ChunksCount;
        internal bool NavPage3;
        internal NoneClass HasWidth;
        [Borrower] internal LeafMember GoodXri;
        [Borrower] internal TextAnchorTree StressTest;
        internal int Stacktrace;
        internal int StateClient;

        [Borrower] internal ExcelFile WriteDouble;
        [Borrower] internal PngOptimizer ClassKeyword;
        [Borrower] internal LengthAdapter TmpPath;
        [Borrower] internal LengthAdapter Global;

        internal RootModule()
        {
            // Explicit nulls here reset the hooks, which GetNextNode itself does not touch.
            GetNextNode();
            this.ClassKeyword = null;
            this.TmpPath = null;
            this.Global = null;
            this.WriteDouble = null;
        }

        /// <summary>
        /// Runs the full reset first, then stores the given TextAnchorTree in StressTest.
        /// </summary>
        internal RootModule(TextAnchorTree Street1) : this()
        {
            StressTest = Street1;
        }


        /// <summary>
        /// Clears one value's results: -1 for Stacktrace, StateClient and RootPath; null for Types,
        /// ShouldDo, ObjectDef and BuffPosition; Comment for Misuse; Active for HasWidth.
        /// ItemIndex, ContextEntries, HasRepeat, StressTest and the four hooks keep their values.
        /// </summary>
        internal void GetNextNode()
        {
            Stacktrace = -1;
            StateClient = -1;
            this.RootPath = -1;
            this.Types = null;
            this.ShouldDo = null;
            this.ObjectDef = null;
            this.Misuse = TValueType.Comment;
            this.BadUri = 0;
            this.Level4 = 0;
            this.BuffPosition = null;
            this.NavPage3 = false;
            this.HasWidth = NoneClass.Active;
        }
    }
}
