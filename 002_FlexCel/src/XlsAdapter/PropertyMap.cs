/*
 * Chart-group classes for scatter, three pie variants and a pie class with its own split settings,
 * bar, surface and bubble charts, each holding its group settings and, where present, a typed
 * series list. UseNancy is the common way to duplicate a group: each class builds a fresh instance
 * of its own type, lets the base copy shared state through GetVariables or AddPolygon, then
 * assigns its own fields. The series-holding classes repeat one pattern: count is 0 while Series
 * is null, MouseUp creates the list on demand and adds a series, TestOfTypeD cuts down when over a
 * limit, and GetPayload indexes. Ref-returning properties let other code read and write the same
 * fields under a second name.
 */
namespace FlexCel.XlsAdapter
{
    /// <summary>
    /// Scatter chart group: the base is built with TChartType.Scatter, and its series entries are
    /// NodeSubsystems objects.
    /// </summary>
    internal class MethodFactory : PropertyNode
    {
        internal bool VaryColors;
        internal TXlsxChartSeriesList<NodeSubsystems> Series;
        /// <summary>
        /// A new instance starts with this Style; CreateLocation replaces it with the source's
        /// value, so a copy keeps the source's style rather than the default.
        /// </summary>
        internal OPWrapper2 Style = OPWrapper2.i8b341268006e4c39905676c75cb67b95;

        public MethodFactory() : base(FlexCel.Core.TChartType.Scatter) { }

        /// <summary>
        /// Builds the copy by letting the base copy its state into the new object first, then
        /// assigning this class's fields; when Series is null the copy's Series also stays null
        /// instead of getting an empty list.
        /// </summary>
        public MethodFactory CreateLocation()
        {
            MethodFactory a = new MethodFactory();
            GetVariables(a);
            a.Style = Style;
            a.VaryColors = VaryColors;
            if (Series != null)
            {
                a.Series = Series.CastAs();
            }
            return a;
        }

        /// <summary>
        /// Returns the copy as TChartGroupBase, so code holding only the base type can duplicate a
        /// scatter group without knowing its class.
        /// </summary>
        public override TChartGroupBase UseNancy()
        {
            return CreateLocation();
        }

        /// <summary>
        /// Gives 0 while no series list exists, so callers can ask for a count before any series
        /// was added without checking for null.
        /// </summary>
        public override int Different()
        {
            if (Series == null)
            {
                return 0;
            }
            return Series.ude42c04d1a3443f3b9ffcec8bfac1347;
        }

        /// <summary>
        /// The first call on a fresh group creates the list, and every call then hands one new
        /// NodeSubsystems to WithModel; two calls on a fresh instance create the list once and pass
        /// two series objects.
        /// </summary>
        public override void MouseUp()
        {
            if (Series == null)
            {
                Series = new TXlsxChartSeriesList<NodeSubsystems>();
            }
            Series.WithModel(new NodeSubsystems());
        }

        /// <summary>
        /// Acts only when the list exists and its value is above count: with 5 and count 3 it calls
        /// SetToken(3); with 3 and count 3, or with no list, nothing happens.
        /// </summary>
        public override void TestOfTypeD(int count)
        {
            if (Series != null && Series.ude42c04d1a3443f3b9ffcec8bfac1347 > count)
            {
                Series.SetToken(count);
            }
        }

        /// <summary>
        /// Needs Series to exist, for example after MouseUp; the index goes straight to the list's
        /// indexer with no null or range check here.
        /// </summary>
        public override TXlsxChartSeries GetPayload(int index)
        {
            return Series[index];
        }

        #region Members used under their hash names
        // Each stands for the member named in its body.
        internal ref bool o7ecfcafa0d5649baa3a17f4cce64f118 => ref VaryColors;
        // XlsxChart reads and sets varyColors under these names (the colours change with each series).
        internal ref bool ScatterStyle => ref VaryColors;
        /// <summary>
        /// Because these return by reference, assigning through any of the names writes the one
        /// VaryColors field, and every other name sees the change at once.
        /// </summary>
        internal ref bool GetPart => ref VaryColors;
        internal ref OPWrapper2 l20c455533d294f18ba5fb08df478b60e => ref Style;
        internal ref TXlsxChartSeriesList<NodeSubsystems> jd093e5165ecc4d4189f9017601462bbc => ref Series;
        #endregion
    }
}

#pragma warning disable
namespace FlexCel.XlsAdapter
{
    /// <summary>
    /// Pie group whose only extra setting is Value; the pie base state is copied by AddPolygon.
    /// </summary>
    internal class Animal : TXlsxPieChartBase
    {
        internal int Value;

        /// <summary>
        /// Creates the new instance, has AddPolygon copy the base pie state into it, then copies
        /// Value; UseNancy relies on this to return an Animal.
        /// </summary>
        public Animal SetTextLines()
        {
            Animal a;
            a = new Animal();
            AddPolygon(a);
            a.Value = Value;
            return a;
        }

        public override TChartGroupBase UseNancy()
        {
            return SetTextLines();
        }

        #region Members used under other names
        // Each stands for the field named in its body: the chart reader and writer use the hash name, XlsxChart the other.
        internal ref int w6a432d54f1714321a5124efab2754c9b => ref Value;
        internal ref int firstSliceAngle => ref Value;
        #endregion
    }

    /// <summary>
    /// Pie group with no fields of its own, so its copy is just a new instance plus whatever
    /// AddPolygon carries over.
    /// </summary>
    internal class OcticonButton : TXlsxPieChartBase
    {

        public OcticonButton Search2()
        {
            OcticonButton a;
            a = new OcticonButton();
            AddPolygon(a);
            return a;
        }

        public override TChartGroupBase UseNancy()
        {
            return Search2();
        }
    }

    internal class SigType : TXlsxPieChartBase
    {
        internal int Value;
        /// <summary>
        /// Factor defaults to 0.1 on a new instance; GetRootPath overwrites it, so a copy of a
        /// group whose Factor was set to 0.5 keeps 0.5.
        /// </summary>
        internal double Factor = 0.1;

        public SigType GetRootPath()
        {
            SigType a;
            a = new SigType();
            AddPolygon(a);
            a.Value = Value;
            a.Factor = Factor;
            return a;
        }

        public override TChartGroupBase UseNancy()
        {
            return GetRootPath();
        }

        #region Members used under other names
        // Each stands for the field named in its body: the chart reader and writer use the hash names, XlsxChart the others.
        internal ref int lfe308e7c5bc24387beffbf3c1b75ace0 => ref Value;
        internal ref int firstSliceAngle => ref Value;
        internal ref double b49441a8aa8d944f9a78870c1dd39e1f7 => ref Factor;
        internal ref double holeSize => ref Factor;
        #endregion
    }

    /// <summary>
    /// Pie group with extra split settings: Scale defaults to 1.5 and Ratio to 0.75, while Parser,
    /// Parameter, Amount and Values start at their type defaults.
    /// </summary>
    internal class AnalysisMode : TXlsxPieChartBase
    {
        internal TXlsxOfPieType Parser;
        internal double Scale = 1.5;
        internal TXlsxOfPieSplitType Parameter;
        internal double Amount;
        internal long[] Values;
        internal double Ratio = 0.75;
        /// <summary>
        /// Readonly and created with the instance, so each object owns its own list; a copy fills
        /// its own list instead of sharing or replacing this one.
        /// </summary>
        internal readonly System.Collections.Generic.List<FlexCel.Core.TObjectProperties> Properties = new System.Collections.Generic.List<FlexCel.Core.TObjectProperties>();

        public AnalysisMode JumpLine1()
        {
            AnalysisMode a;
            a = new AnalysisMode();
            AddPolygon(a);
            a.Parser = Parser;
            a.Scale = Scale;
            a.Parameter = Parameter;
            a.Amount = Amount;
            // Unlike the scalar fields beside it, Values goes through UpdateVisible rather than
            // being assigned directly.
            a.Values = UpdateVisible(Values);
            a.Ratio = Ratio;
            if (Properties != null)
            {
                // The checked increment raises OverflowException instead of wrapping if the
                // counter ever passed int.MaxValue.
                for (int i = 0; i < Properties.Count; i = checked(i + 1))
                {
                    // Each element is cloned and cast through object back to TObjectProperties, so
                    // the copy holds the clones; a Clone result of any other type makes this cast
                    // throw InvalidCastException.
                    a.Properties.Add((FlexCel.Core.TObjectProperties)(object)Properties[i].Clone());
                }
            }
            return a;
        }

        public override TChartGroupBase UseNancy()
        {
            return JumpLine1();
        }

        #region Members used under their hash names
        // Each stands for the member named in its body.
        internal ref TXlsxOfPieSplitType x76ca0e59fb594307a545dd3fbbe38234 => ref Parameter;
        internal ref TXlsxOfPieType sd38c2cf4c592484cb67ad767e6ac52c8 => ref Parser;
        internal ref double q584556bbe2ae456ba2d1c60915b195bb => ref Scale;
        internal ref double n69c64aeb819146ad919d840acfaa14e3 => ref Ratio;
        internal ref double m8c060dd4b38e43379c807d8ef8c593eb => ref Amount;
        internal ref long[] c8662f48d91af410f912ef9ed74a38b28 => ref Values;
        /// <summary>
        /// A plain getter rather than a ref, as the field is readonly: callers can change the
        /// list's contents but cannot swap the list.
        /// </summary>
        internal System.Collections.Generic.List<FlexCel.Core.TObjectProperties> dc988602daf1f469db0f9a9e606c89c80 { get { return Properties; } }
        #endregion
    }
}

#pragma warning restore
namespace FlexCel.XlsAdapter
{
    /// <summary>
    /// Abstract bar group built with TChartType.Bar; it cannot create itself, so RunTests copies
    /// into a target that a concrete class supplies.
    /// </summary>
    internal abstract class SourceObject : PropertyNode
    {
        internal FlexCel.Core.TStackedMode StackedMode;
        internal bool VaryColors;
        internal TXlsxChartSeriesList<TypeTuple> Series;
        /// <summary>
        /// Bars start with this direction until it is set or copied from another group.
        /// </summary>
        internal TXlsxBarDirection Direction = TXlsxBarDirection.f3a1ad39008f1437da5510c6ee1e6ae27;

        protected SourceObject() : base(FlexCel.Core.TChartType.Bar) { }

        /// <summary>
        /// Copy order matters: GetVariables fills the target's base state first, then direction,
        /// stacking, colour setting and the series list are copied; Series is left untouched on the
        /// target when this group has none.
        /// </summary>
        public void RunTests(SourceObject target)
        {
            GetVariables(target);
            target.Direction = Direction;
            target.StackedMode = StackedMode;
            target.VaryColors = VaryColors;
            if (Series != null)
            {
                target.Series = Series.CastAs();
            }
        }

        public override int Different()
        {
            if (Series == null)
            {
                return 0;
            }
            return Series.ude42c04d1a3443f3b9ffcec8bfac1347;
        }

        public override void MouseUp()
        {
            if (Series == null)
            {
                Series = new TXlsxChartSeriesList<TypeTuple>();
            }
            Series.WithModel(new TypeTuple());
        }

        public override void TestOfTypeD(int count)
        {
            if (Series != null && Series.ude42c04d1a3443f3b9ffcec8bfac1347 > count)
            {
                Series.SetToken(count);
            }
        }

        public override TXlsxChartSeries GetPayload(int index)
        {
            return Series[index];
        }

        #region Members used under their hash names
        // Each stands for the member named in its body.
        internal ref FlexCel.Core.TStackedMode v747bc96767524f4caf037d65c57fa3d4 => ref StackedMode;
        internal ref TXlsxBarDirection qdf239dedb2b04dac81c1fa52e44babae => ref Direction;
        internal ref bool l34f6d412145e4b4280bd6aace06de602 => ref VaryColors;
        internal ref TXlsxChartSeriesList<TypeTuple> i0c819738437d47a4bd8fe61d146afb2f => ref Series;
        #endregion
    }
}

namespace FlexCel.XlsAdapter
{
    /// <summary>
    /// Abstract surface group built with TChartType.Surface, holding a wireframe flag, a series
    /// list of ActivityBase objects and an array of band formats.
    /// </summary>
    internal abstract class LocationRegion : PropertyNode
    {
        internal bool Wireframe;
        internal TXlsxChartSeriesList<ActivityBase> Series;
        internal TXlsxBandFormat[] Formats;

        #region Members used under their hash names
        // Each stands for the member named in its body (the chart writer's names: wireframe, ser, bandFmts).
        internal ref bool xef14a192483244d89d67af098fb222f2 => ref Wireframe;
        internal ref TXlsxChartSeriesList<ActivityBase> rb792188f0d784eafae32c10a012a69a9 => ref Series;
        internal ref TXlsxBandFormat[] x0014df686e0e4b619833e46acf026e73 => ref Formats;
        #endregion

        protected LocationRegion() : base(FlexCel.Core.TChartType.Surface) { }

        /// <summary>
        /// Returns null for null input; otherwise a new array of the same length holding each
        /// element's SetData() result, so 3 formats give a new array of 3. Every element must be
        /// non-null or the call throws NullReferenceException.
        /// </summary>
        public TXlsxBandFormat[] AddChange(TXlsxBandFormat[] source)
        {
            if (source == null)
            {
                return null;
            }
            TXlsxBandFormat[] a = new TXlsxBandFormat[source.Length];
            for (int i = 0; i < source.Length; i = checked(i + 1))
            {
                a[i] = source[i].SetData();
            }
            return a;
        }

        /// <summary>
        /// Base state comes first through GetFileNameFor's call to GetVariables; then the flag, the
        /// series list when present and the band formats are carried over.
        /// </summary>
        public void GetFileNameFor(LocationRegion target)
        {
            GetVariables(target);
            target.Wireframe = Wireframe;
            if (Series != null)
            {
                target.Series = Series.CastAs();
            }
            // Assigned even when Formats is null, since AddChange then returns null, so the
            // target's formats always mirror this group's.
            target.Formats = AddChange(Formats);
        }

        public override int Different()
        {
            if (Series == null)
            {
                return 0;
            }
            return Series.ude42c04d1a3443f3b9ffcec8bfac1347;
        }

        public override void MouseUp()
        {
            if (Series == null)
            {
                Series = new TXlsxChartSeriesList<ActivityBase>();
            }
            Series.WithModel(new ActivityBase());
        }

        public override void TestOfTypeD(int count)
        {
            if (Series != null && Series.ude42c04d1a3443f3b9ffcec8bfac1347 > count)
            {
                Series.SetToken(count);
            }
        }

        public override TXlsxChartSeries GetPayload(int index)
        {
            return Series[index];
        }
    }

    /// <summary>
    /// Concrete surface group that adds nothing to LocationRegion; its copy goes through
    /// GetFileNameFor like MemberExpr's.
    /// </summary>
    internal class NewTypeContext : LocationRegion
    {
        public NewTypeContext AddKeyword()
        {
            NewTypeContext a;
            a = new NewTypeContext();
            GetFileNameFor(a);
            return a;
        }

        public override TChartGroupBase UseNancy()
        {
            return AddKeyword();
        }
    }

    /// <summary>
    /// Same shape as NewTypeContext, so the two differ only in their runtime type.
    /// </summary>
    internal class MemberExpr : LocationRegion
    {
        public MemberExpr GetResponse()
        {
            MemberExpr a;
            a = new MemberExpr();
            GetFileNameFor(a);
            return a;
        }

        public override TChartGroupBase UseNancy()
        {
            return GetResponse();
        }
    }

    /// <summary>
    /// Bubble chart group built with TChartType.Bubble; Scale starts at 1 and the flags and
    /// SizeRepresents at their type defaults.
    /// </summary>
    internal class PintaCanvas : PropertyNode
    {
        internal bool VaryColors;
        internal TXlsxChartSeriesList<SubDestination> Series;
        internal bool ShowNegative;
        internal bool Is3D;
        internal TXlsxBubbleSizeKind SizeRepresents;
        internal double Scale = 1;

        public PintaCanvas() : base(FlexCel.Core.TChartType.Bubble) { }

        /// <summary>
        /// Copies every field of its own after GetVariables; Series is carried over only when
        /// non-null, so a copy of an empty group has no list.
        /// </summary>
        public PintaCanvas SetResetPeriod()
        {
            PintaCanvas a = new PintaCanvas();
            GetVariables(a);
            a.VaryColors = VaryColors;
            if (Series != null)
            {
                a.Series = Series.CastAs();
            }
            a.ShowNegative = ShowNegative;
            a.Scale = Scale;
            a.Is3D = Is3D;
            a.SizeRepresents = SizeRepresents;
            return a;
        }

        public override TChartGroupBase UseNancy()
        {
            return SetResetPeriod();
        }

        public override int Different()
        {
            if (Series == null)
            {
                return 0;
            }
            return Series.ude42c04d1a3443f3b9ffcec8bfac1347;
        }

        public override void MouseUp()
        {
            if (Series == null)
            {
                Series = new TXlsxChartSeriesList<SubDestination>();
            }
            Series.WithModel(new SubDestination());
        }

        public override void TestOfTypeD(int count)
        {
            if (Series != null && Series.ude42c04d1a3443f3b9ffcec8bfac1347 > count)
            {
                Series.SetToken(count);
            }
        }

        public override TXlsxChartSeries GetPayload(int index)
        {
            return Series[index];
        }

        #region Members used under their hash names
        // Each stands for the member named in its body: the chart writer's (TXlsxChartWriter.Construct) and the
        // chart reader's (TXlsxChartReader.CreateGet) names.
        internal ref bool w1e3ac9fcae484fae9385ecd0bd40fb0b => ref VaryColors;
        internal ref TXlsxChartSeriesList<SubDestination> c62a23b674fdd4070a703264f9dd2bfda => ref Series;
        internal ref double y1ad1d0b3b7a2498bbfeffa57e6080443 => ref Scale;
        internal ref bool h15596f9898c94eacb51d1e60eb969210 => ref ShowNegative;
        internal ref TXlsxBubbleSizeKind sb227c49777bd423eb414d4c505753309 => ref SizeRepresents;
        /// <summary>
        /// These lowercase names refer to the same storage as the names above, so VaryColors, for
        /// one, can be reached under three names that always agree.
        /// </summary>
        internal ref bool varyColors => ref VaryColors;
        internal ref TXlsxChartSeriesList<SubDestination> data => ref Series;
        internal ref bool bubble3D => ref Is3D;
        internal ref double bubbleScale => ref Scale;
        internal ref bool showNegBubbles => ref ShowNegative;
        internal ref TXlsxBubbleSizeKind sizeRepresents => ref SizeRepresents;
        #endregion
    }
}
