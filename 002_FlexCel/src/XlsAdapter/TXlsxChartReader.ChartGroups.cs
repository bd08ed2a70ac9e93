/*
 * Reads the chart-group elements of an Office Open XML chart part. Each group method creates its
 * chart object, appends it to the caller's list first, and then fills it from its child elements.
 * Every reader follows one pattern on the dataReader field. An empty element ends with a single
 * CreateFrom call. Otherwise PopToken gives the marker that UpdateTab checks on each pass, and the
 * name from OpenIdSelector picks a case. Settings map the val attribute to enum members, series go
 * into series lists created on first use, and names no case knows fall to shared handlers such as
 * AddIncludeFile, MultipleLet, CreateIterator or ReadLine.
 */
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    internal partial class TXlsxChartReader
    {
        /// <summary>
        /// Reads a group whose children are ser, dropLines, hiLowLines, upDownBars and axId into a
        /// TXlsxStockChart; any other child name goes to ReadLine with the chart as target.
        /// </summary>
        private void TerminatePacks(List<TChartGroupBase> tokens)
        {
            TXlsxStockChart chart = new TXlsxStockChart();
            // The chart is appended before anything is read, so an empty element, or one where
            // CreateFrom fails, still leaves an entry in tokens with default fields.
            tokens.Add(chart);

            // A self-closing element has no children to read; CreateFrom is still called once
            // before returning, and every reader in this file does the same in its empty branch.
            if (dataReader.IsEmptyElement)
            {
                dataReader.CreateFrom();
                return;
            }
            // The value taken here is what UpdateTab checks on every pass; the loop ends when
            // UpdateTab returns true for it.
            string closeBlock = dataReader.PopToken();

            // When CreateFrom returns false no child is read and the chart keeps the values it was
            // created with.
            if (!dataReader.CreateFrom())
            {
                return;
            }
            while (!dataReader.UpdateTab(closeBlock))
            {
                switch (dataReader.OpenIdSelector())
                {
                    case "ser":
                        // The series list field goes by ref, like the ser handlers below that
                        // create their list when it is null and append one series per ser element.
                        ToCapiKeyBlob(ref chart.a90bf0ca2d2f1492fa35173dcae1fa0bb);
                        break;
                    case "dropLines":
                        // These fields are out parameters, so a second dropLines element replaces
                        // the first rather than adding to it; hiLowLines and upDownBars behave the
                        // same way.
                        SaveMessage(out chart.r725bac1b64bd4650b64ddb900f0c03aa);
                        break;
                    case "hiLowLines":
                        SaveMessage(out chart.l3a459469077b42fca59f5ced7acebb48);
                        break;
                    case "upDownBars":
                        ReplaceService(out chart.ubc1cda94b138434aa2e562fd9048e7cf);
                        break;
                    case "axId":
                        // Axis ids go by ref into MakeRed, the handler every group with an axId
                        // case in this file uses.
                        MakeRed(ref chart.AxisIds);
                        break;
                    default:
                        ReadLine(chart);
                        break;
                }
            }
        }

        /// <summary>
        /// Reads a group with radarStyle, varyColors, ser and axId children into a PowFixture;
        /// series go through GenShiftMask and unknown names through ReadLine.
        /// </summary>
        private void NormalIf2(List<TChartGroupBase> tokens)
        {
            PowFixture chart = new PowFixture();
            tokens.Add(chart);

            if (dataReader.IsEmptyElement)
            {
                dataReader.CreateFrom();
                return;
            }
            string closeBlock = dataReader.PopToken();

            if (!dataReader.CreateFrom())
            {
                return;
            }
            while (!dataReader.UpdateTab(closeBlock))
            {
                switch (dataReader.OpenIdSelector())
                {
                    case "radarStyle":
                        // A repeated radarStyle element simply overwrites the earlier value.
                        chart.rb0e5862f3bc1417fa828ac44bf575c63 = CleanMessage();
                        break;
                    case "varyColors":
                        chart.ta081807fc7a04681865941bcaa6e131b = EntireBuffer();
                        break;
                    case "ser":
                        GenShiftMask(ref chart.abd9d2e8360fe461fa8ffd82e4ac325c1);
                        break;
                    case "axId":
                        MakeRed(ref chart.AxisIds);
                        break;
                    default:
                        ReadLine(chart);
                        break;
                }
            }
        }

        /// <summary>
        /// Maps the val attribute of the current element to a TXlsxRadarStyle; the attribute is
        /// read before AsJEnumerable is called, the same order every enum reader here keeps.
        /// </summary>
        private TXlsxRadarStyle CleanMessage()
        {
            string style = dataReader.GetAttribute("val");
            dataReader.AsJEnumerable();
            // If GetAttribute returns null, a C# string switch matches no case and goes to
            // default, so a missing attribute is treated like unknown text.
            switch (style)
            {
                case "standard":
                    return TXlsxRadarStyle.gc13472e5923f48e8a9d394203cad6508;
                case "marker":
                    return TXlsxRadarStyle.ub1758bf0e3424099aae4097dd38860e7;
                case "filled":
                    return TXlsxRadarStyle.s01261ccc9c0646e6acaac9f6f3b0d21b;
                // Unknown or missing values give the same member as standard instead of failing.
                default:
                    return TXlsxRadarStyle.gc13472e5923f48e8a9d394203cad6508;
            }
        }

        /// <summary>
        /// Adds one radar series and fills it. The ref lets the list be created only when a ser
        /// element is met, so a group without series leaves the field untouched.
        /// </summary>
        private void GenShiftMask(ref TXlsxChartSeriesList<TXlsxRadarSeries> seriesList)
        {
            if (seriesList == null)
            {
                seriesList = new TXlsxChartSeriesList<TXlsxRadarSeries>();
            }
            // The object WithModel returns is the one filled by AddNullType, so reading targets
            // what the list hands back.
            TXlsxRadarSeries series = seriesList.WithModel(new TXlsxRadarSeries());
            AddNullType(series);
        }

        /// <summary>
        /// Fills one radar series: marker goes to FlattenImage, each dPt is handed to
        /// ExceptionTest2 for collection, and every other child goes to DivisionByZero.
        /// </summary>
        private void AddNullType(TXlsxRadarSeries series)
        {
            if (dataReader.IsEmptyElement)
            {
                dataReader.CreateFrom();
                return;
            }
            string closeBlock = dataReader.PopToken();

            if (!dataReader.CreateFrom())
            {
                return;
            }
            // Data points are gathered in a local list during the loop and turned into one array
            // afterwards.
            List<Examples> points = new List<Examples>();
            while (!dataReader.UpdateTab(closeBlock))
            {
                switch (dataReader.OpenIdSelector())
                {
                    case "marker":
                        FlattenImage(out series.oecc9227fdd12450493944814a7adb65a);
                        break;
                    case "dPt":
                        ExceptionTest2(points);
                        break;
                    default:
                        DivisionByZero(series);
                        break;
                }
            }
            // With no dPt children the field is left as it was, so no empty wrapper is created.
            // Example: if ExceptionTest2 added three entries, the array holds those three in the
            // order they were added.
            if (points.Count > 0)
            {
                series.c593d5fcafb24454a979fe47426519b14 = new ULongLiteral();
                series.c593d5fcafb24454a979fe47426519b14.b5d3a479ecb8a4f909b38680e031f2cf4 = points.ToArray();
            }
        }

        /// <summary>
        /// Reads a group with scatterStyle, varyColors, ser and axId children into a MethodFactory;
        /// series go through MarkType and unknown names through ReadLine.
        /// </summary>
        private void DefineType(List<TChartGroupBase> tokens)
        {
            MethodFactory chart = new MethodFactory();
            tokens.Add(chart);

            if (dataReader.IsEmptyElement)
            {
                dataReader.CreateFrom();
                return;
            }
            string closeBlock = dataReader.PopToken();

            if (!dataReader.CreateFrom())
            {
                return;
            }
            while (!dataReader.UpdateTab(closeBlock))
            {
                switch (dataReader.OpenIdSelector())
                {
                    case "scatterStyle":
                        chart.l20c455533d294f18ba5fb08df478b60e = SaveSession();
                        break;
                    case "varyColors":
                        chart.o7ecfcafa0d5649baa3a17f4cce64f118 = EntireBuffer();
                        break;
                    case "ser":
                        MarkType(ref chart.jd093e5165ecc4d4189f9017601462bbc);
                        break;
                    case "axId":
                        MakeRed(ref chart.AxisIds);
                        break;
                    default:
                        ReadLine(chart);
                        break;
                }
            }
        }

        /// <summary>
        /// Maps val to one of six OPWrapper2 members by name; unknown text or a null attribute
        /// gives the same member as marker, not the one for none.
        /// </summary>
        private OPWrapper2 SaveSession()
        {
            string style = dataReader.GetAttribute("val");
            dataReader.AsJEnumerable();
            switch (style)
            {
                case "none":
                    return OPWrapper2.yddb2e0436b714e69a1e44ee7216ca033;
                case "line":
                    return OPWrapper2.vf9b29665bbe04191969bb4c355565ea8;
                case "lineMarker":
                    return OPWrapper2.q8c4b6eedff2d458fac912a7e6355075a;
                case "marker":
                    return OPWrapper2.i8b341268006e4c39905676c75cb67b95;
                case "smooth":
                    return OPWrapper2.j9e85d18662d842a3b6e282349a17f2e6;
                case "smoothMarker":
                    return OPWrapper2.k0fa6a310311d46cd8ca4fb9d7bdb3080;
                default:
                    return OPWrapper2.i8b341268006e4c39905676c75cb67b95;
            }
        }

        /// <summary>
        /// Adds one series of type NodeSubsystems, creating the list on the first ser element, and
        /// hands it to RepairDatabase to fill.
        /// </summary>
        private void MarkType(ref TXlsxChartSeriesList<NodeSubsystems> seriesList)
        {
            if (seriesList == null)
            {
                seriesList = new TXlsxChartSeriesList<NodeSubsystems>();
            }
            NodeSubsystems series = seriesList.WithModel(new NodeSubsystems());
            RepairDatabase(series);
        }

        /// <summary>
        /// Like AddNullType, but with a smooth case read through EntireBuffer, and with
        /// FreezeInternal as the handler for every other child.
        /// </summary>
        private void RepairDatabase(NodeSubsystems series)
        {
            if (dataReader.IsEmptyElement)
            {
                dataReader.CreateFrom();
                return;
            }
            string closeBlock = dataReader.PopToken();

            if (!dataReader.CreateFrom())
            {
                return;
            }
            List<Examples> points = new List<Examples>();
            while (!dataReader.UpdateTab(closeBlock))
            {
                switch (dataReader.OpenIdSelector())
                {
                    case "marker":
                        FlattenImage(out series.u052a155fddfa4babbd4656fc9abf799f);
                        break;
                    case "dPt":
                        ExceptionTest2(points);
                        break;
                    case "smooth":
                        series.c2a27c56d006c497aaadad6826a4fc3f9 = EntireBuffer();
                        break;
                    default:
                        FreezeInternal(series);
                        break;
                }
            }
            if (points.Count > 0)
            {
                series.c593d5fcafb24454a979fe47426519b14 = new ULongLiteral();
                series.c593d5fcafb24454a979fe47426519b14.b5d3a479ecb8a4f909b38680e031f2cf4 = points.ToArray();
            }
        }

        /// <summary>
        /// Reads a group into an Animal. Only firstSliceAng is handled here; every other child goes
        /// through AddIncludeFile, which reads varyColors and ser for all pie-based groups.
        /// </summary>
        private void HasOwner(List<TChartGroupBase> tokens)
        {
            Animal chart = new Animal();
            tokens.Add(chart);

            if (dataReader.IsEmptyElement)
            {
                dataReader.CreateFrom();
                return;
            }
            string closeBlock = dataReader.PopToken();

            if (!dataReader.CreateFrom())
            {
                return;
            }
            while (!dataReader.UpdateTab(closeBlock))
            {
                // AddIncludeFile calls OpenIdSelector again itself and uses that result to choose
                // its case, so the name is not passed along.
                if (dataReader.OpenIdSelector() == "firstSliceAng")
                {
                    chart.w6a432d54f1714321a5124efab2754c9b = ShouldNotEqual();
                }
                else
                {
                    AddIncludeFile(chart);
                }
            }
        }

        /// <summary>
        /// Shared child handler for groups typed as TXlsxPieChartBase. HasOwner, StatusMessage2,
        /// GetMimeType and LOWORD all route unmatched names here, so varyColors and series are read
        /// the same way for all four.
        /// </summary>
        private void AddIncludeFile(TXlsxPieChartBase chart)
        {
            switch (dataReader.OpenIdSelector())
            {
                case "varyColors":
                    chart.t0638394464e746a587c879db8abdc65c = EntireBuffer();
                    return;
                case "ser":
                    CreatePartial(ref chart.qee2c47a95ba5477d8ae3a4e8700968bb);
                    return;
                // Names this shared handler does not know go to ReadLine with the same chart, the
                // last handler for pie-based groups.
                default:
                    ReadLine(chart);
                    return;
            }
        }

        /// <summary>
        /// Adds one series of type OtherSource, creating the list on the first ser element, and
        /// hands it to TryHandle.
        /// </summary>
        private void CreatePartial(ref TXlsxChartSeriesList<OtherSource> seriesList)
        {
            if (seriesList == null)
            {
                seriesList = new TXlsxChartSeriesList<OtherSource>();
            }
            OtherSource series = seriesList.WithModel(new OtherSource());
            TryHandle(series);
        }

        /// <summary>
        /// Fills one pie series: explosion is read through ShouldNotEqual, the same reader used for
        /// firstSliceAng, dPt entries are gathered, and the rest go to DivisionByZero.
        /// </summary>
        private void TryHandle(OtherSource series)
        {
            if (dataReader.IsEmptyElement)
            {
                dataReader.CreateFrom();
                return;
            }
            string closeBlock = dataReader.PopToken();

            if (!dataReader.CreateFrom())
            {
                return;
            }
            List<Examples> points = new List<Examples>();
            while (!dataReader.UpdateTab(closeBlock))
            {
                switch (dataReader.OpenIdSelector())
                {
                    case "explosion":
                        series.o97268e2c52194602a203103b12bd789d = ShouldNotEqual();
                        break;
                    case "dPt":
                        ExceptionTest2(points);
                        break;
                    default:
                        DivisionByZero(series);
                        break;
                }
            }
            // As in the other series readers, the point array is stored only when at least one dPt
            // entry was collected.
            if (points.Count > 0)
            {
                series.c593d5fcafb24454a979fe47426519b14 = new ULongLiteral();
                series.c593d5fcafb24454a979fe47426519b14.b5d3a479ecb8a4f909b38680e031f2cf4 = points.ToArray();
            }
        }

        /// <summary>
        /// Reads a group into an OcticonButton with no cases of its own; every child is handed to
        /// AddIncludeFile.
        /// </summary>
        private void StatusMessage2(List<TChartGroupBase> tokens)
        {
            OcticonButton chart = new OcticonButton();
            tokens.Add(chart);

            if (dataReader.IsEmptyElement)
            {
                dataReader.CreateFrom();
                return;
            }
            string closeBlock = dataReader.PopToken();

            if (!dataReader.CreateFrom())
            {
                return;
            }
            while (!dataReader.UpdateTab(closeBlock))
            {
                // The name returned here is not passed on; AddIncludeFile asks OpenIdSelector for
                // it again when it chooses its case.
                dataReader.OpenIdSelector();
                AddIncludeFile(chart);
            }
        }

        /// <summary>
        /// Reads a group into a SigType. firstSliceAng and holeSize are read here and every other
        /// child goes through the shared pie handler.
        /// </summary>
        private void GetMimeType(List<TChartGroupBase> tokens)
        {
            SigType chart = new SigType();
            tokens.Add(chart);

            if (dataReader.IsEmptyElement)
            {
                dataReader.CreateFrom();
                return;
            }
            string closeBlock = dataReader.PopToken();

            if (!dataReader.CreateFrom())
            {
                return;
            }
            while (!dataReader.UpdateTab(closeBlock))
            {
                switch (dataReader.OpenIdSelector())
                {
                    case "firstSliceAng":
                        chart.lfe308e7c5bc24387beffbf3c1b75ace0 = ShouldNotEqual();
                        break;
                    case "holeSize":
                        chart.b49441a8aa8d944f9a78870c1dd39e1f7 = HttpUrl4(10);
                        break;
                    default:
                        AddIncludeFile(chart);
                        break;
                }
            }
        }

        /// <summary>
        /// Reads a group into a TXlsxBarChart. gapWidth, overlap and serLines are handled here; the
        /// rest go through MultipleLet, which PartialCycle2 also uses.
        /// </summary>
        private void BoxArg(List<TChartGroupBase> tokens)
        {
            TXlsxBarChart chart = new TXlsxBarChart();
            tokens.Add(chart);

            if (dataReader.IsEmptyElement)
            {
                dataReader.CreateFrom();
                return;
            }
            string closeBlock = dataReader.PopToken();

            if (!dataReader.CreateFrom())
            {
                return;
            }
            while (!dataReader.UpdateTab(closeBlock))
            {
                switch (dataReader.OpenIdSelector())
                {
                    case "gapWidth":
                        chart.d0d0cd6e146a04b1daa11d036e6fbf4b6 = VeryMagic1();
                        break;
                    case "overlap":
                        chart.t559e99ab62744e5a8b3b1bd510b5fa57 = RemoveTest1();
                        break;
                    case "serLines":
                        // The serLines list is passed without ref and appended to, so it must
                        // already exist on the chart; each serLines element adds one entry.
                        GetUnvisited(chart.dc374201d036a45599a89128ce22d5229);
                        break;
                    default:
                        MultipleLet(chart);
                        break;
                }
            }
        }

        /// <summary>
        /// Shared handler for groups typed as SourceObject. It covers barDir, axId, grouping,
        /// varyColors and ser, and sends unknown names to ReadLine.
        /// </summary>
        private void MultipleLet(SourceObject chart)
        {
            switch (dataReader.OpenIdSelector())
            {
                case "barDir":
                    chart.qdf239dedb2b04dac81c1fa52e44babae = BoolComplex();
                    return;
                case "axId":
                    MakeRed(ref chart.AxisIds);
                    return;
                case "grouping":
                    chart.v747bc96767524f4caf037d65c57fa3d4 = TryGetHistory();
                    return;
                case "varyColors":
                    chart.l34f6d412145e4b4280bd6aace06de602 = EntireBuffer();
                    return;
                case "ser":
                    TestEqual(ref chart.i0c819738437d47a4bd8fe61d146afb2f);
                    return;
                default:
                    ReadLine(chart);
                    return;
            }
        }

        /// <summary>
        /// Only bar gives the first member; col, any other text and a null attribute all give the
        /// member used for col.
        /// </summary>
        private TXlsxBarDirection BoolComplex()
        {
            string direction = dataReader.GetAttribute("val");
            dataReader.AsJEnumerable();
            switch (direction)
            {
                case "bar":
                    return TXlsxBarDirection.m040df886a92d425483bf323ef8135bec;
                case "col":
                    return TXlsxBarDirection.f3a1ad39008f1437da5510c6ee1e6ae27;
                default:
                    return TXlsxBarDirection.f3a1ad39008f1437da5510c6ee1e6ae27;
            }
        }

        /// <summary>
        /// Adds one series of type TypeTuple, creating the list on the first ser element, and hands
        /// it to GetJobListener.
        /// </summary>
        private void TestEqual(ref TXlsxChartSeriesList<TypeTuple> seriesList)
        {
            if (seriesList == null)
            {
                seriesList = new TXlsxChartSeriesList<TypeTuple>();
            }
            TypeTuple series = seriesList.WithModel(new TypeTuple());
            GetJobListener(series);
        }

        /// <summary>
        /// Fills one bar series: invertIfNegative, pictureOptions, dPt and shape are read here, and
        /// the rest go to FreezeInternal, the same handler RepairDatabase uses.
        /// </summary>
        private void GetJobListener(TypeTuple series)
        {
            if (dataReader.IsEmptyElement)
            {
                dataReader.CreateFrom();
                return;
            }
            string closeBlock = dataReader.PopToken();

            if (!dataReader.CreateFrom())
            {
                return;
            }
            List<Examples> points = new List<Examples>();
            while (!dataReader.UpdateTab(closeBlock))
            {
                switch (dataReader.OpenIdSelector())
                {
                    case "invertIfNegative":
                        series.a4794778746a34bc697e529a344fe6295 = EntireBuffer();
                        break;
                    case "pictureOptions":
                        // pictureOptions is an out parameter, so a repeated element replaces the
                        // earlier value.
                        TestSaveD(out series.ca4162b499f61417b8bbc44ceb5d911df);
                        break;
                    case "dPt":
                        ExceptionTest2(points);
                        break;
                    case "shape":
                        series.x5e267bd02a1f4f7a9eb3dccc0b41a54d = AutoComplete();
                        break;
                    default:
                        FreezeInternal(series);
                        break;
                }
            }
            if (points.Count > 0)
            {
                series.c593d5fcafb24454a979fe47426519b14 = new ULongLiteral();
                series.c593d5fcafb24454a979fe47426519b14.b5d3a479ecb8a4f909b38680e031f2cf4 = points.ToArray();
            }
        }

        /// <summary>
        /// Maps six shape names to TXlsxBarShape; unknown text or a null attribute gives the member
        /// used for box. PartialCycle2 reuses this for its group-level shape.
        /// </summary>
        private TXlsxBarShape AutoComplete()
        {
            string shape = dataReader.GetAttribute("val");
            dataReader.AsJEnumerable();
            switch (shape)
            {
                case "cone":
                    return TXlsxBarShape.p243c0180d91a4184a6340ca70ef249c8;
                case "coneToMax":
                    return TXlsxBarShape.q7b0b4f55f6fb4d519c7d655629b23adc;
                case "box":
                    return TXlsxBarShape.gd46c6ab9b69049029cb273efdf633906;
                case "cylinder":
                    return TXlsxBarShape.te1c6ddf1842648e3bf2be19fae12615b;
                case "pyramid":
                    return TXlsxBarShape.qfab93dbe548d44d9b628e25f476a88e1;
                case "pyramidToMax":
                    return TXlsxBarShape.w72454c0fb795472482303fd2855f98e6;
                default:
                    return TXlsxBarShape.gd46c6ab9b69049029cb273efdf633906;
            }
        }

        /// <summary>
        /// Reads one element through SaveMessage into a new TObjectProperties and appends it.
        /// Repeated elements add up here, unlike the out fields elsewhere, which replace their
        /// value.
        /// </summary>
        private void GetUnvisited(List<TObjectProperties> lines)
        {
            TObjectProperties line;
            SaveMessage(out line);
            lines.Add(line);
        }

        /// <summary>
        /// Reads a group into a ReaderContext. gapWidth, gapDepth and shape are handled here, and
        /// the rest go to MultipleLet, so bar direction, grouping and series are read as in BoxArg.
        /// </summary>
        private void PartialCycle2(List<TChartGroupBase> tokens)
        {
            ReaderContext chart = new ReaderContext();
            tokens.Add(chart);

            if (dataReader.IsEmptyElement)
            {
                dataReader.CreateFrom();
                return;
            }
            string closeBlock = dataReader.PopToken();

            if (!dataReader.CreateFrom())
            {
                return;
            }
            while (!dataReader.UpdateTab(closeBlock))
            {
                switch (dataReader.OpenIdSelector())
                {
                    case "gapWidth":
                        chart.ud009fe980d964fdba25dcb89aaad461d = VeryMagic1();
                        break;
                    case "gapDepth":
                        chart.pe04c28a753a6406d8a2bcfdce5963419 = VeryMagic1();
                        break;
                    case "shape":
                        chart.kd00002bda0a24e60bdb68ea58c3c9075 = AutoComplete();
                        break;
                    default:
                        MultipleLet(chart);
                        break;
                }
            }
        }

        /// <summary>
        /// Reads a group into an AnalysisMode with ofPieType, gapWidth, splitType, splitPos,
        /// custSplit, secondPieSize and serLines; any remaining pie-based child goes to
        /// AddIncludeFile.
        /// </summary>
        private void LOWORD(List<TChartGroupBase> tokens)
        {
            AnalysisMode chart = new AnalysisMode();
            tokens.Add(chart);

            if (dataReader.IsEmptyElement)
            {
                dataReader.CreateFrom();
                return;
            }
            string closeBlock = dataReader.PopToken();

            if (!dataReader.CreateFrom())
            {
                return;
            }
            while (!dataReader.UpdateTab(closeBlock))
            {
                switch (dataReader.OpenIdSelector())
                {
                    case "ofPieType":
                        chart.sd38c2cf4c592484cb67ad767e6ac52c8 = ToAction();
                        break;
                    case "gapWidth":
                        chart.q584556bbe2ae456ba2d1c60915b195bb = VeryMagic1();
                        break;
                    case "splitType":
                        chart.x76ca0e59fb594307a545dd3fbbe38234 = SaveChanges();
                        break;
                    case "splitPos":
                        chart.m8c060dd4b38e43379c807d8ef8c593eb = AddOperator();
                        break;
                    case "custSplit":
                        // The custSplit array belongs to the chart and is filled in place through
                        // AddLinkHeaders.
                        AddLinkHeaders(ref chart.c8662f48d91af410f912ef9ed74a38b28);
                        break;
                    case "secondPieSize":
                        chart.n69c64aeb819146ad919d840acfaa14e3 = HttpUrl4(75);
                        break;
                    case "serLines":
                        // As in BoxArg, this serLines list must exist before the first serLines
                        // element arrives.
                        GetUnvisited(chart.dc988602daf1f469db0f9a9e606c89c80);
                        break;
                    default:
                        AddIncludeFile(chart);
                        break;
                }
            }
        }

        /// <summary>
        /// bar is the only value that maps to the second member; all other text, including a null
        /// attribute, gives the member used for pie.
        /// </summary>
        private TXlsxOfPieType ToAction()
        {
            string pieType = dataReader.GetAttribute("val");
            dataReader.AsJEnumerable();
            switch (pieType)
            {
                case "pie":
                    return TXlsxOfPieType.c7913c8d3c66d48e088c43a08c18545cb;
                case "bar":
                    return TXlsxOfPieType.xe8d3f76e71d1425e9605f6fc0daf8d59;
                default:
                    return TXlsxOfPieType.c7913c8d3c66d48e088c43a08c18545cb;
            }
        }

        /// <summary>
        /// Five split kinds are recognised by name; anything else, including a null attribute,
        /// gives the same member as auto.
        /// </summary>
        private TXlsxOfPieSplitType SaveChanges()
        {
            string splitType = dataReader.GetAttribute("val");
            dataReader.AsJEnumerable();
            switch (splitType)
            {
                case "auto":
                    return TXlsxOfPieSplitType.nc36bec74529049078805fa30a2a7e18d;
                case "cust":
                    return TXlsxOfPieSplitType.o2b31bfcafece433a969bde9ef5e26855;
                case "percent":
                    return TXlsxOfPieSplitType.l728168699c6640fe972e652a743defff;
                case "pos":
                    return TXlsxOfPieSplitType.y0b4d1f70b30f41be92fe8dc916535e41;
                case "val":
                    return TXlsxOfPieSplitType.q5566c953334c4ab886cc8cc5d7c35fc6;
                default:
                    return TXlsxOfPieSplitType.nc36bec74529049078805fa30a2a7e18d;
            }
        }

        /// <summary>
        /// Reads a custSplit element. Each secondPiePt child goes to IsElement with the same array
        /// reference, and any other child goes to XmlAndJson without being stored.
        /// </summary>
        private void AddLinkHeaders(ref long[] points)
        {
            if (dataReader.IsEmptyElement)
            {
                dataReader.CreateFrom();
                return;
            }
            string closeBlock = dataReader.PopToken();

            if (!dataReader.CreateFrom())
            {
                return;
            }
            while (!dataReader.UpdateTab(closeBlock))
            {
                if (dataReader.OpenIdSelector() == "secondPiePt")
                {
                    // The array goes by ref so IsElement may replace it. It is not cleared here,
                    // so a second custSplit element continues from whatever the first left.
                    IsElement(ref points);
                }
                else
                {
                    dataReader.XmlAndJson();
                }
            }
        }

        /// <summary>
        /// Reads a group into a NewTypeContext. Every child goes through CreateIterator, and band
        /// formats are gathered across the whole loop.
        /// </summary>
        private void Commands1(List<TChartGroupBase> tokens)
        {
            NewTypeContext chart = new NewTypeContext();
            tokens.Add(chart);

            if (dataReader.IsEmptyElement)
            {
                dataReader.CreateFrom();
                return;
            }
            string closeBlock = dataReader.PopToken();

            if (!dataReader.CreateFrom())
            {
                return;
            }
            List<TXlsxBandFormat> bandFormats = new List<TXlsxBandFormat>();
            while (!dataReader.UpdateTab(closeBlock))
            {
                dataReader.OpenIdSelector();
                CreateIterator(chart, bandFormats);
            }
            // Band formats from every bandFmts child end up in one array; with none, the field is
            // left unset.
            if (bandFormats.Count > 0)
            {
                chart.x0014df686e0e4b619833e46acf026e73 = bandFormats.ToArray();
            }
        }

        /// <summary>
        /// Child handler for groups typed as LocationRegion. StringifyHtml appends into the
        /// caller's buffer instead of setting a field, which is why Commands1 builds the array
        /// after its loop.
        /// </summary>
        private void CreateIterator(LocationRegion chart, List<TXlsxBandFormat> bandFormats)
        {
            switch (dataReader.OpenIdSelector())
            {
                case "axId":
                    MakeRed(ref chart.AxisIds);
                    return;
                case "wireframe":
                    chart.xef14a192483244d89d67af098fb222f2 = EntireBuffer();
                    return;
                case "ser":
                    NewDocument(ref chart.rb792188f0d784eafae32c10a012a69a9);
                    return;
                case "bandFmts":
                    StringifyHtml(bandFormats);
                    return;
                default:
                    ReadLine(chart);
                    return;
            }
        }

        /// <summary>
        /// Adds one series of type ActivityBase, creating the list on the first ser element, and
        /// hands it to TestPolygon3D.
        /// </summary>
        private void NewDocument(ref TXlsxChartSeriesList<ActivityBase> seriesList)
        {
            if (seriesList == null)
            {
                seriesList = new TXlsxChartSeriesList<ActivityBase>();
            }
            ActivityBase series = seriesList.WithModel(new ActivityBase());
            TestPolygon3D(series);
        }

        /// <summary>
        /// Fills one series by passing every child to DivisionByZero. Unlike AddNullType,
        /// RepairDatabase, TryHandle and GetJobListener, it collects no dPt entries of its own.
        /// </summary>
        private void TestPolygon3D(ActivityBase series)
        {
            if (dataReader.IsEmptyElement)
            {
                dataReader.CreateFrom();
                return;
            }
            string closeBlock = dataReader.PopToken();

            if (!dataReader.CreateFrom())
            {
                return;
            }
            while (!dataReader.UpdateTab(closeBlock))
            {
                dataReader.OpenIdSelector();
                DivisionByZero(series);
            }
        }
    }
}
