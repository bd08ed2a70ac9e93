/*
 * Holds the objects a chart-drawing step needs: JsonOutput keeps what its constructor is given
 * (the application object, workbook, graphics, chart, three rectangles, a Provenance, a scale
 * value and options) and builds a SpecialType from two of the arguments. CompareFiles pairs a
 * string with a NullableInfo made from two integers, and FormHelper is a plain list of
 * CompareFiles.
 */
using FlexCel.Core;

namespace FlexCel.Render
{
    #region Border

    internal class JsonOutput
    {
        internal FlexCel.Core.TUIRectangle LastCallNum;
        internal FlexCel.Core.TUIRectangle CurrentMember;
        internal FlexCel.Core.TUIRectangle GitPath;

        internal TChartOptions[] PrefixAlias;

        [Borrower]
        internal ExcelChart Patterns;
		[Borrower]
		protected FlexCel.Core.Provenance VisualChild;
		[Borrower]
		protected MvxApplication Singletons;
		[Borrower]
		protected ExcelFile AtomCodecs;
		[Borrower]
		protected IFlxGraphics Server;
		protected double TextResource;
        protected readonly bool TailableCursor;

		protected SpecialType AtomJson;

        /// <summary>
        /// Parameters are not in field order: the first goes to Singletons, the second to
        /// AtomCodecs and the third to Server, while the two trailing flags feed the SpecialType
        /// and TailableCursor.
        /// </summary>
        internal JsonOutput(MvxApplication MetaInfo,  ExcelFile NonceStrength, IFlxGraphics HeaderView, ExcelChart IsEndTag, TUIRectangle ServiceManager, TUIRectangle IsRunningDebug, TUIRectangle MapFunction, Provenance Partitions, double RequestedBy, TChartOptions[] MinifyOutput, bool LoadPalette, bool TimeDelta)
        {
            this.Singletons = MetaInfo;
            this.Server = HeaderView;
            this.Patterns = IsEndTag;
            this.LastCallNum = ServiceManager;
            this.CurrentMember = IsRunningDebug;
            this.GitPath = MapFunction;
            this.AtomCodecs = NonceStrength;
            this.VisualChild = Partitions;
            this.TextResource = RequestedBy;
            this.PrefixAlias = MinifyOutput;
            // AtomJson is built from the same double that is stored in TextResource; LoadPalette
            // reaches the object only through it.
            AtomJson = new SpecialType(RequestedBy, LoadPalette);
            TailableCursor = TimeDelta;
        }

        }

    internal class CompareFiles
    {
        internal NullableInfo EmptyArguments;

        internal string UsernameTarget;

        internal TUISize Started;

        /// <summary>
        /// IntentName and ShortcutKey are not stored as fields; they are kept only inside the
        /// NullableInfo built here.
        /// </summary>
        internal CompareFiles(string DeviceInfo, int IntentName, int ShortcutKey)
        {
            UsernameTarget = DeviceInfo;

            EmptyArguments = new NullableInfo(IntentName, ShortcutKey);
        }
    }

    internal class FormHelper : System.Collections.Generic.List<CompareFiles>
    {
    }
    #endregion
}
