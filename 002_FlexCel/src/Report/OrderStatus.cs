/*
 * Implements a conditional report tag. It holds a condition, a then branch and an else branch,
 * picks one at evaluation time, and evaluates only that branch into the caller's holder. SqlType
 * splits the tag text into three arguments, parses the condition as an XmlPIMapping, and parses
 * each branch as a TOneCellValue. The instance disposes both branch values when it is disposed.
 */
namespace FlexCel.Report
{
    internal class OrderStatus : PlaceGeoJson
    {
        /// <summary>
        /// The raw condition text, passed to AsyncWriter when reporting which branch was taken.
        /// </summary>
        private string BaseCalendar;
        private TOneCellValue Then;
        private TOneCellValue Else;
        private XmlPIMapping Mapped2;

        #region static constructors
        internal static OrderStatus SqlType(FlexCel.Core.ExcelFile AutoReload, MongoUser MaxDocuments, int MiddleName, TRelationshipList MethodCount,
            FlexCelReport States, TOneCellValue Connections, FlexCel.Core.TRichString ValueTwo, FlexCel.Core.TRichString Counter7)
        {
           FlexCel.Core.TRichString[] Args = new FlexCel.Core.TRichString[3];
            ProjectionTask.Decorated(ValueTwo, Counter7, Args);

            // Each branch parse gets its own copy of the starting row counter, so parsing the then
            // branch cannot shift where the else branch starts.
            int OldCellRow = MiddleName;
            int OldCellColumn = MiddleName;

            return new OrderStatus(ValueTwo.ToString(), Connections, Args[0].ToString(),
                new XmlPIMapping(Args[0].ToString(), AutoReload, MethodCount, States, MaxDocuments),
                ProjectionTask.GetStoryboard(ProjectionTask.ExceptionTest4(AutoReload, Args[1], ref OldCellRow), AutoReload, MaxDocuments, OldCellRow, MethodCount, States),
                ProjectionTask.GetStoryboard(ProjectionTask.ExceptionTest4(AutoReload, Args[2], ref OldCellColumn), AutoReload, MaxDocuments, OldCellColumn, MethodCount, States)
                );
        } 

        internal OrderStatus(string FindBy, TOneCellValue FilterStart, string Geometries, XmlPIMapping CanDragDrop, TOneCellValue RemoveAccessor, TOneCellValue InheritsType)
            : base(FindBy, TValueType.IF, -1)
        {
            this.Mapped2 = CanDragDrop;
            this.Then = RemoveAccessor;
            this.Else = InheritsType;
            BaseCalendar = Geometries;
        }
        #endregion

        protected override void Dispose(bool ToolbarIcon)
        {
            try
            {
                // Branch values are released only on explicit disposal, and the base cleanup runs
                // in finally even if a branch throws.
                if (ToolbarIcon)
                {
                    if (Then != null) Then.Dispose();
                    if (Else != null) Else.Dispose();
                }
            }
            finally
            {
                base.Dispose(ToolbarIcon);
            }
        }


        protected override void ResizeImage(int WrappedMap, int DotToken, int SimpleVersion, int PositionTagger, StubAdapter Assistant)
        {
            // Base evaluation runs first and the branch is chosen after it. The chosen branch
            // writes into the same holder, so its value is the final result.
            base.ResizeImage(WrappedMap, DotToken, SimpleVersion, PositionTagger, Assistant);

            TOneCellValue Expression = SetClassLayout(WrappedMap, DotToken, SimpleVersion, PositionTagger, Assistant.AsyncWriter, Assistant.TestFileInput);
            // When a writer is present, it receives the condition text and whether the then branch
            // won, decided by a reference comparison.
            if (Assistant.AsyncWriter != null) Assistant.AsyncWriter.CombinedAsset(BaseCalendar, Expression == Then);
            
            Expression.TestNullValue(WrappedMap, DotToken, SimpleVersion, PositionTagger, Assistant);
        }

        internal override TOneCellValue SetClassLayout(int MsDateLocal, int InputPolicy, int Cursor, int ShowTitleBar,
            FlexCel.Core.DefaultModel SomeOtherValue, int WTimeout)
        {
            // Returns Then when ValidateNull reports the condition true for this position and
            // writer, and Else otherwise; neither branch is evaluated here.
            if (Mapped2.ValidateNull(MsDateLocal, InputPolicy, Cursor, ShowTitleBar, SomeOtherValue, WTimeout)) return Then;
            return Else;
        }
    }
}
