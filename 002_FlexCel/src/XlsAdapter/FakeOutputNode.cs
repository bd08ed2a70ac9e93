/*
 * Holds one chart trendline in internal form. It converts from a TChartTrendline in the
 * constructor, back to one in Grouping3, and into a deep copy in CreateMessage. AddNewJoin and
 * StartCRAWorker convert between CommandScript and TChartTrendlineType in both directions, and any
 * value they do not list is reported as ErrInvalidValue. A node built with the parameterless
 * constructor starts as Fetcher, which Grouping3 writes as Linear, with Rectangular and NoAccess
 * both 2.
 */
using System;
using FlexCel.Core;

#nullable disable
namespace FlexCel.XlsAdapter
{
	internal class FakeOutputNode
	{
        /// <summary>
        /// Trendline name, copied unchanged to and from TChartTrendline.Name.
        /// </summary>
        internal string ResponseMock;

        /// <summary>
        /// Only ShapeBorder is used here: it is filled from LineOptions.Line, and Grouping3 builds
        /// LineOptions from it again.
        /// </summary>
        internal TObjectProperties SshPassphrase;

        internal double Resizing;

        internal double PolyOuts;

        /// <summary>
        /// Nullable so that a missing Intercept stays null instead of becoming 0.
        /// </summary>
        internal double?  IsNonUserCode;

        internal bool NodeTotalCount;

        internal bool SetterBuilder;

        /// <summary>
        /// Null when the trendline has no line label. Grouping3 then leaves LineLabel unset.
        /// </summary>
        internal MediaFixture Indigo;

        public ThreadScope OnStage;

        internal CommandScript RBrace = CommandScript.Fetcher;

        /// <summary>
        /// Holds Order, and NoAccess below holds Period. Both are copied as given, with no range
        /// check.
        /// </summary>
        internal int Rectangular = 2;

        internal long NoAccess = 2L;

        public FakeOutputNode()
		{
		}

        /// <summary>
        /// Reads every TChartTrendline property into the internal fields. A null argument is
        /// reported through FlxMessages.ThrowException with ErrNullParameter before any field is
        /// read.
        /// </summary>
        public FakeOutputNode(TChartTrendline ReportedError)
		{
            if (ReportedError == null)
            {
                FlxMessages.ThrowException(FlxErr.ErrNullParameter, "trendline");
            }

            this.ResponseMock = ReportedError.Name;
            this.SshPassphrase = new TObjectProperties();
            if (ReportedError.LineOptions != null)
            {
                this.SshPassphrase.ShapeBorder = ReportedError.LineOptions.Line;
            }

            // An unlisted TrendlineType raises ErrInvalidValue inside StartCRAWorker.
            this.RBrace = this.StartCRAWorker(ReportedError.TrendlineType);
            this.Rectangular = ReportedError.Order;
            this.NoAccess = ReportedError.Period;
            this.Resizing = ReportedError.Forward;
            this.PolyOuts = ReportedError.Backward;
            this.IsNonUserCode = ReportedError.Intercept;
            this.NodeTotalCount = ReportedError.DisplayRSquared;
            this.SetterBuilder = ReportedError.DisplayEquation;
            if (ReportedError.LineLabel != null)
            {
                this.Indigo = new MediaFixture(ReportedError.LineLabel);
            }
        }

        /// <summary>
        /// SshPassphrase is cloned, Indigo is copied through TestBitwiseNot and OnStage through
        /// ThreadScope.EditHsl, so the copy gets its own instances of each. The remaining fields
        /// are values or a string.
        /// </summary>
        public FakeOutputNode CreateMessage()
        {
            FakeOutputNode node = new FakeOutputNode();
            node.ResponseMock = this.ResponseMock;
            if (this.SshPassphrase != null)
            {
                node.SshPassphrase = (TObjectProperties)this.SshPassphrase.Clone();
            }

            node.RBrace = this.RBrace;
            node.Rectangular = this.Rectangular;
            node.NoAccess = this.NoAccess;
            node.Resizing = this.Resizing;
            node.PolyOuts = this.PolyOuts;
            node.IsNonUserCode = this.IsNonUserCode;
            node.NodeTotalCount = this.NodeTotalCount;
            node.SetterBuilder = this.SetterBuilder;
            if (this.Indigo != null)
            {
                node.Indigo = this.Indigo.TestBitwiseNot();
            }

            node.OnStage = ThreadScope.EditHsl(this.OnStage);
            return node;
        }

        internal void VisitArrayType(Customer IsFirstPage)
        {
            // OnStage is passed by ref, so CtorNullType can replace the field itself.
            ThreadScope.CtorNullType(ref this.OnStage, IsFirstPage);
        }

        public TChartTrendline Grouping3()
        {
            TChartTrendline chartTrendline = new TChartTrendline();
            chartTrendline.Name = this.ResponseMock;
            // A missing SshPassphrase gives null LineOptions. Otherwise a new ChartLineOptions
            // wraps the stored border.
            chartTrendline.LineOptions = this.SshPassphrase == null ? null : new ChartLineOptions(this.SshPassphrase.ShapeBorder);
            chartTrendline.TrendlineType = this.AddNewJoin(this.RBrace);
            chartTrendline.Order = this.Rectangular;
            chartTrendline.Period = this.NoAccess;
            chartTrendline.Forward = this.Resizing;
            chartTrendline.Backward = this.PolyOuts;
            chartTrendline.Intercept = this.IsNonUserCode;
            chartTrendline.DisplayRSquared = this.NodeTotalCount;
            chartTrendline.DisplayEquation = this.SetterBuilder;
            if (this.Indigo != null)
            {
                chartTrendline.LineLabel = this.Indigo.ContainsAny();
            }

            return chartTrendline;
        }

        /// <summary>
        /// Inverse of StartCRAWorker. For example, Fetcher gives Linear and MethodType gives
        /// Polynomial.
        /// </summary>
        private TChartTrendlineType AddNewJoin(CommandScript NotIncluded)
        {
            switch (NotIncluded)
            {
                case CommandScript.LayoutHeight:
                    return TChartTrendlineType.Exponential;
                case CommandScript.Fetcher:
                    return TChartTrendlineType.Linear;
                case CommandScript.FixedText:
                    return TChartTrendlineType.Logarithmic;
                case CommandScript.MoveForward:
                    return TChartTrendlineType.MovingAverage;
                case CommandScript.MethodType:
                    return TChartTrendlineType.Polynomial;
                case CommandScript.Detector:
                    return TChartTrendlineType.Power;
                default:
                    FlxMessages.ThrowException(FlxErr.ErrInvalidValue, "trendlineType", (int)NotIncluded, "TXlsxChartTrendlineType.Exp", "TXlsxChartTrendlineType.Power");
                    return TChartTrendlineType.Linear;
            }
        }

        private CommandScript StartCRAWorker(TChartTrendlineType SpaRoom14)
        {
            switch (SpaRoom14)
            {
                case TChartTrendlineType.Exponential:
                    return CommandScript.LayoutHeight;
                case TChartTrendlineType.Linear:
                    return CommandScript.Fetcher;
                case TChartTrendlineType.Logarithmic:
                    return CommandScript.FixedText;
                case TChartTrendlineType.MovingAverage:
                    return CommandScript.MoveForward;
                case TChartTrendlineType.Polynomial:
                    return CommandScript.MethodType;
                case TChartTrendlineType.Power:
                    return CommandScript.Detector;
                default:
                    FlxMessages.ThrowException(FlxErr.ErrInvalidValue, "trendlineType", (int)SpaRoom14, "TChartTrendlineType.Exponential", "TChartTrendlineType.Power");
                    return CommandScript.Fetcher;
            }
        }
    }
}
