#if WPF
using color = System.Windows.Media;
#else
using color = System.Drawing;
#endif


namespace FlexCel.Core
{
    /// <summary>
    /// Base class for FormulaConvertibles. Contains all values that can be passed as parameter (like current workbook, current sheet, etc).
    /// </summary>
    /// <remarks>This class should only contain Value types, and some special cases that point to immutable classes from this same assembly (like ExcelFile) (because ForAllFormulaConvertible makes a shallow copy).
    /// Put the value here only if it doesn't relly on the state of the FormulaConvertible, and never changes during a UseFormulaConvertibles call.</remarks>
    internal class SuperClassA
    {
        [Borrower]
        internal ExcelFile ConfirmName;
        internal int CheckedFunc;
        internal int TotalMemory;
        internal int ChunkFooter;
        internal int EndRowKey;
        internal int ImportName;
        internal int IsDBNullMethod;
        internal int IsHole;
        internal int InternalField;
        internal bool IsAdded;

        [Borrower]
        internal FubuRegistry Value;

        internal int SecExHdlr;
        internal bool LightDataType;

        internal SuperClassA(ExcelFile ReplaceMode, int SourceId, int IsDefaultPort, int ImplAttributes, int VimTextBuffer, int ProjectItems, int ResourceFiles, int FalseStatement, bool Northing)
        {
            this.ConfirmName = ReplaceMode;
            this.CheckedFunc = SourceId;
            this.TotalMemory = IsDefaultPort;
            this.ChunkFooter = ImplAttributes;
            this.EndRowKey = VimTextBuffer;
            this.ImportName = ProjectItems;
            this.IsDBNullMethod = ResourceFiles;
            this.IsHole = FalseStatement;
            this.InternalField = 0;
            this.IsAdded = Northing;
            this.LightDataType = ReplaceMode != null && ReplaceMode.OptionsDates1904;
        }

        internal SuperClassA ForAllMembers()
        {
            return (SuperClassA)this.MemberwiseClone();
        }

        internal void MozTransform(TUnsupportedFormulaErrorType SomeCoolValues, string SelectedIndex)
        {
            if (ConfirmName != null) ConfirmName.TestSkip(SomeCoolValues, SelectedIndex);
        }

        internal void BitwiseAndTest(ExcelFile HttpService)
        {
            ConfirmName = HttpService;
            LightDataType = HttpService != null && HttpService.OptionsDates1904;
        }
    }
}
