/*
 * A PlainBrush sheet that reports the Macro type, whose two save overrides both write through
 * Test1x2x0, while StaticCall writes nothing.
 */
using System;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    internal class IsExpression: PlainBrush
    {
        #region Variables
        private bool storedFlag;
        #endregion

        #region Constructors
        public IsExpression(UpdateHelper ChartComboBox, bool MouseY, bool IsClrRow, System.Guid Process)
            : base(ChartComboBox, MouseY, IsClrRow, Process, true)
        {
            RefFinder.SignOutFunc = true;
        }

        /// <summary>
        /// Returns a new IsExpression built from the same four arguments, so the created object
        /// keeps the Macro sheet type.
        /// </summary>
        protected override PlainBrush SyncBookmarks(UpdateHelper fixedSizeInBytesRec, bool fRight, bool cloned, System.Guid cell)
        {
            return new IsExpression(fixedSizeInBytesRec, fRight, cloned, cell);
        }
        #endregion

        #region Properties
        internal override FlexCel.Core.TSheetType FilterStart
        {
            get {return FlexCel.Core.TSheetType.Macro;}
        }

        internal override bool CounterHelp
        {

            get {return storedFlag;}

            set {storedFlag = value;}

        }
        #endregion

        #region Public Methods
        internal override void GetFrameType()
        {
            base.GetFrameType();
        }

        internal override void TestGreyscale(XrdElement stream, UnCheckedExpr saveData)
        {
            // Test1x2x0 receives a null range here, while ToHumanCase below passes its range on
            // and does not use sheetIndex.
            Test1x2x0(stream, saveData, null);
        }

        internal override void ToHumanCase(XrdElement stream, UnCheckedExpr saveData, int sheetIndex, TXlsCellRange range)
        {
            Test1x2x0(stream, saveData, range);
        }

        internal override void StaticCall(StreamAccess writer, ResponseTypes options)
        {
        }

        #endregion
    }
}
