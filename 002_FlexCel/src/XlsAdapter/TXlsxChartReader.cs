/*
 * Reads parts of a chart from an Office Open XML (DrawingML chart) document through the reader
 * held in dataReader, one element at a time, and fills chart model objects. Most container methods
 * share one pattern. If the element is empty, they call CreateFrom and return. Otherwise they save
 * the tag name from PopToken, stop if CreateFrom returns false, then loop until UpdateTab reports
 * that saved tag, switching on each child's name from OpenIdSelector. Nested containers recurse
 * into sibling methods (the plot area into layouts, pivot formats into markers and data labels,
 * data labels into layouts and label options), while single-value elements are mapped to enums or
 * clamped numbers. Unrecognised children are handed to XmlAndJson, and extension lists are wrapped
 * in TKeptXmlElement objects built from the reader.
 */
using System.Data.Common;
using System.Collections.Generic;
using FlexCel.Core;

using System.Linq.Expressions;
namespace FlexCel.XlsAdapter
{
	internal partial class TXlsxChartReader
	{
        /// <summary>
        /// Fills one cached string point: the "idx" attribute through FindFiles, with 0 passed
        /// alongside it, then the text of its "v" child through ListFiles. The attribute is read
        /// before the empty-element check, so even a self-closing point gets its index set.
        /// </summary>
        private void IsRequest(TXlsxStringCachePoint entry)
        {
            entry.t0cc9cecfbc0d4ed28a049dbc762f6001 = dataReader.FindFiles("idx", 0);
            // An empty point has no "v" child, so the text field keeps whatever value it already
            // held.
            if (dataReader.IsEmptyElement)
            {
                dataReader.CreateFrom();
                return;
            }
            // The tag name is saved so the loop below stops at this element's own end and not at
            // the end of a nested child.
            var tagName = dataReader.PopToken();
            // When CreateFrom returns false, the loop is skipped and only the index has been set.
            if (!dataReader.CreateFrom()) return;
            while(!dataReader.UpdateTab(tagName))
            {
                if (dataReader.OpenIdSelector() == "v")
                {
                    // If "v" appears more than once, the last occurrence wins because each one
                    // overwrites the field.
                    entry.c1a0415904c2f458087b748c7568a0a4d = dataReader.ListFiles();
                }
                else
                {
                    dataReader.XmlAndJson();
                }
            }
        }
        /// <summary>
        /// Builds a fresh text body and hands it by ref to endpoint.CreateTopic with a null second
        /// argument. The caller receives the object after CreateTopic has worked on it.
        /// </summary>
        private void BuildBehavior(out TShapeTextBody block)
        {
            block=new TShapeTextBody();
            endpoint.CreateTopic(ref block,null);
        }
        /// <summary>
        /// Reads a layout element. The out value stays null for an empty element or when CreateFrom
        /// fails, so every caller must accept a null layout.
        /// </summary>
        private void ValidateChange(out Redirectable layout)
        {
            layout=null;
            if (dataReader.IsEmptyElement)
            {
                dataReader.CreateFrom();
                return;
            }
            var tagName = dataReader.PopToken();
            if (!dataReader.CreateFrom()) return;
            // The object is created only after both early returns, which is why an empty layout
            // yields null rather than an empty object.
            layout=new Redirectable();
            while(!dataReader.UpdateTab(tagName))
            {
                switch(dataReader.OpenIdSelector())
                {
                    case "manualLayout":
                        // The field is passed as an out argument, so a second "manualLayout" child
                        // replaces the first one.
                        GetCheckSum(out layout.u5707b77d4f0a48ef97cfe3c1ca223be7);
                        break;
                    case "extLst":
                        layout.GetChunkBytes(new TKeptXmlElement(dataReader));
                        break;
                    default:
                        dataReader.XmlAndJson();
                        break;
                }
            }
        }
        /// <summary>
        /// Reads a manual layout. Unlike ValidateChange, the object is created before the empty
        /// check, so an empty element returns a default-filled instance rather than null.
        /// </summary>
        private void GetCheckSum(out TXlsxManualLayout manualLayout)
        {
            manualLayout=new TXlsxManualLayout();
            if (dataReader.IsEmptyElement)
            {
                dataReader.CreateFrom();
                return;
            }
            var tagName = dataReader.PopToken();
            if (!dataReader.CreateFrom()) return;
            while(!dataReader.UpdateTab(tagName))
            {
                switch(dataReader.OpenIdSelector())
                {
                    case "layoutTarget":
                        // The target, the four modes and the four numbers each go to their own
                        // field. Any child that is missing leaves its field at the value the new
                        // object starts with.
                        manualLayout.c92a17def8fdc4e91a16bf95203f3c3de = AutoReloadTest();
                        break;
                    case "xMode":
                        manualLayout.na42011cad2294b90a3dfae85e9f353ac = ValueFor();
                        break;
                    case "yMode":
                        manualLayout.g339458c4c379438aacdbb6eb03c0c81f = ValueFor();
                        break;
                    case "wMode":
                        manualLayout.i5dc73a06789c48899eff18aa72c58d54 = ValueFor();
                        break;
                    case "hMode":
                        manualLayout.l8c8295c7ac0c4d0786a787ebbd7a306c = ValueFor();
                        break;
                    // x, y, w and h are taken from AddOperator with no range check here, unlike
                    // the 3-D view angles further down.
                    case "x":
                        manualLayout.eeb44327c9dfb4e5aa2ccc45c78c2f428 = AddOperator();
                        break;
                    case "y":
                        manualLayout.hafafb960fb69434d90f0e70a24d84e79 = AddOperator();
                        break;
                    case "w":
                        manualLayout.db2a0d20165174039ab8b4f129252b7c2 = AddOperator();
                        break;
                    case "h":
                        manualLayout.g79118f30a76b46709732f12ef01f694b = AddOperator();
                        break;
                    case "extLst":
                        manualLayout.IsValidTests(new TKeptXmlElement(dataReader));
                        break;
                    default:
                        dataReader.XmlAndJson();
                        break;
                }
            }
        }
        /// <summary>
        /// Maps the "val" attribute of a layout target. "outer", a missing attribute and any
        /// unrecognised text all land in the same branch, so only "inner" selects the other member.
        /// </summary>
        private TXlsxLayoutTarget AutoReloadTest()
        {
            // The attribute is captured before AsJEnumerable is called, and the switch works on
            // the saved string.
            var value = dataReader.GetAttribute("val");
            dataReader.AsJEnumerable();
            switch(value)
            {
                    case "inner":
                        return TXlsxLayoutTarget.me503ffc08efd4c94869786dbd51dc2e3;
                    case "outer":
                    default:
                        return TXlsxLayoutTarget.wbcfa424af7d549a396f6541fc1f5a0ea;
            }
        }
        /// <summary>
        /// Follows the same shape as AutoReloadTest, but for layout modes. Only "edge" picks the
        /// first member; "factor" and everything else, including a null attribute, pick the second.
        /// </summary>
        private TXlsxLayoutMode ValueFor()
        {
            var value = dataReader.GetAttribute("val");
            dataReader.AsJEnumerable();
            switch(value)
            {
                    case "edge":
                        return TXlsxLayoutMode.cf57ee989134b49be923c28bdcedc41dc;
                    case "factor":
                    default:
                        return TXlsxLayoutMode.r36c5821e9a5e409e8033d6ecdb13e424;
            }
        }
        /// <summary>
        /// Reads the pivot format list. The result is null for an empty or unreadable element;
        /// otherwise each "pivotFmt" child is handed the list that the new object owns.
        /// </summary>
        private void CoalesceTest(out TXlsxPivotFormats pivotFormats)
        {
            pivotFormats=null;
            if (dataReader.IsEmptyElement)
            {
                dataReader.CreateFrom();
                return;
            }
            var tagName = dataReader.PopToken();
            if (!dataReader.CreateFrom()) return;
            pivotFormats=new TXlsxPivotFormats();
            while(!dataReader.UpdateTab(tagName))
            {
                switch(dataReader.OpenIdSelector())
                {
                    case "pivotFmt":
                        RunCodeGen(pivotFormats.u06ecba5bc0e84805a9702463fc751994);
                        break;
                    default:
                        dataReader.XmlAndJson();
                        break;
                }
            }
        }
        /// <summary>
        /// Reads one pivot format entry into a new object and adds it to the list it is given.
        /// </summary>
        private void RunCodeGen(List<RemoveAssembly> pivotFormatList)
        {
            if (dataReader.IsEmptyElement)
            {
                dataReader.CreateFrom();
                return;
            }
            var tagName = dataReader.PopToken();
            if (!dataReader.CreateFrom()) return;
            // The entry is added before its children are read, but only after the empty check. An
            // empty "pivotFmt" therefore adds nothing, so the list length counts only non-empty
            // entries.
            var pivotFormat=new RemoveAssembly();
            pivotFormatList.Add(pivotFormat);
            while(!dataReader.UpdateTab(tagName))
            {
                switch(dataReader.OpenIdSelector())
                {
                    case "idx":
                        pivotFormat.ze48a7d881caa495d9faca003fd32aefb = LongStringTest();
                        break;
                    case "spPr":
                        // Shape properties, text properties, marker and data label are all read
                        // through out arguments, so a repeated child overwrites the earlier one.
                        TestSparse(out pivotFormat.kdca9e708f21f4b76a88c48df06f895de);
                        break;
                    case "txPr":
                        HashPublicKey(out pivotFormat.zefc794fb30b74041a98580ef6fe452e6);
                        break;
                    case "marker":
                        FlattenImage(out pivotFormat.z190c4e8219144bb9a32ef41ae3b96576);
                        break;
                    case "dLbl":
                        GetSchemaTable(out pivotFormat.n5117158596964163918e505277ecfde4);
                        break;
                    case "extLst":
                        pivotFormat.StartDragDrop(new TKeptXmlElement(dataReader));
                        break;
                    default:
                        dataReader.XmlAndJson();
                        break;
                }
            }
        }
        /// <summary>
        /// Reads a marker. The result is null for an empty or unreadable element, and missing
        /// children leave the new marker's fields untouched.
        /// </summary>
        private void FlattenImage(out DeviceRequest marker)
        {
            marker=null;
            if (dataReader.IsEmptyElement)
            {
                dataReader.CreateFrom();
                return;
            }
            var tagName = dataReader.PopToken();
            if (!dataReader.CreateFrom()) return;
            marker=new DeviceRequest();
            while(!dataReader.UpdateTab(tagName))
            {
                switch(dataReader.OpenIdSelector())
                {
                    case "symbol":
                        // One call returns the symbol and, through its out flag, sets the second
                        // field, so the two always come from the same "symbol" element.
                        marker.e5166e38d25e549838ca98b7c97f34af5 = WriteGuidHeap(out marker.o7bb6795c350c4ab6a4247bbc28a4ac6b);
                        break;
                    case "size":
                        marker.id92ce64881cd4190a34672532d6cb762 = FindActions();
                        break;
                    case "spPr":
                        TestSparse(out marker.u89265877e1ee4c089b6beaaffd5c9aa6);
                        break;
                    case "extLst":
                        marker.SetInModule(new TKeptXmlElement(dataReader));
                        break;
                    default:
                        dataReader.XmlAndJson();
                        break;
                }
            }
        }
        /// <summary>
        /// Maps a marker "symbol" value. "auto" and any unknown or missing value both return None,
        /// and only the out flag tells them apart. For example, "auto" gives (None, true) while
        /// "foo" gives (None, false).
        /// </summary>
        private TChartMarkerType WriteGuidHeap(out bool isAuto)
        {
            isAuto=false;
            var value = dataReader.GetAttribute("val");
            dataReader.AsJEnumerable();
            switch(value)
            {
                    case "circle":
                        return TChartMarkerType.Circle;
                    case "dash":
                        return TChartMarkerType.StandardDeviation;
                    case "diamond":
                        return TChartMarkerType.Diamond;
                    case "dot":
                        return TChartMarkerType.DowJones;
                    case "none":
                        return TChartMarkerType.None;
                    case "picture":
                        return TChartMarkerType.Image;
                    case "plus":
                        return TChartMarkerType.Plus;
                    case "square":
                        return TChartMarkerType.Square;
                    case "star":
                        return TChartMarkerType.Star;
                    case "triangle":
                        return TChartMarkerType.Triangle;
                    case "x":
                        return TChartMarkerType.X;
                    case "auto":
                        isAuto=true;
                        return TChartMarkerType.None;
                    default:
                        return TChartMarkerType.None;
            }
        }
        /// <summary>
        /// Reads a marker size and forces it into the range 2..72, with 0 treated as 5 first. For
        /// example, 1 becomes 2, 0 becomes 5, 100 becomes 72 and 10 stays 10.
        /// </summary>
        private int FindActions()
        {
            // The 5 passed alongside "val" here is the same number that a zero is replaced with
            // below.
            int value = dataReader.Remember("val", 5);
            dataReader.AsJEnumerable();
            // This step must run before the lower clamp. If the order were swapped, 0 would become
            // 2 instead of 5.
            if (value == 0) value = 5;
            if (value < 2) value = 2;
            if (value > 72) value = 72;
            return value;
        }
        /// <summary>
        /// Reads a data label. The children idx, delete, layout and tx are handled here. Every
        /// other child, including unknown ones, goes to CreateBlendOp, which handles the label
        /// options that are stored in the nested member.
        /// </summary>
        private void GetSchemaTable(out MongoOp dataLabel)
        {
            dataLabel=null;
            if (dataReader.IsEmptyElement)
            {
                dataReader.CreateFrom();
                return;
            }
            var tagName = dataReader.PopToken();
            if (!dataReader.CreateFrom()) return;
            dataLabel=new MongoOp();
            while(!dataReader.UpdateTab(tagName))
            {
                switch(dataReader.OpenIdSelector())
                {
                    case "idx":
                        dataLabel.kf49c871e89084f7d9f480cf6f52dbbea = LongStringTest();
                        break;
                    case "delete":
                        dataLabel.p2b340078ae79455aba14fad666818627 = EntireBuffer();
                        break;
                    case "layout":
                        // layout and tx are stored inside the nested member, alongside the options
                        // that CreateBlendOp fills.
                        ValidateChange(out dataLabel.m5bcffdaa314549bda8b1f810a0b2768c.g4f74d63563c54347b6ae86e675c21e04);
                        break;
                    case "tx":
                        GetSecondaries(out dataLabel.m5bcffdaa314549bda8b1f810a0b2768c.zbde464f82e424fe5888b5e722cc01c4a);
                        break;
                    case "extLst":
                        // The extension list goes through SetChecksum with the whole label,
                        // instead of being wrapped here as the other readers do.
                        SetChecksum(dataLabel);
                        break;
                    default:
                        // The ref argument lets CreateBlendOp write straight into the label's own
                        // storage, and false is forwarded to EnumWindows for shape properties.
                        CreateBlendOp(ref dataLabel.m5bcffdaa314549bda8b1f810a0b2768c.m1c806a577fe44424955005e960154d25, false);
                        break;
                }
            }
        }

        /// <summary>
        /// Handles exactly one label-option child, named by DeleteMin, and returns after each case.
        /// It never loops on its own: the caller's loop drives it once per child, and names it does
        /// not know go to XmlAndJson.
        /// </summary>
        private void CreateBlendOp(ref BsonDouble labelOptions, bool flag)
        {
            switch(dataReader.DeleteMin())
            {
                    case "numFmt":
                        // numFmt, txPr and the other value cases each overwrite their field, so a
                        // repeated child keeps only its last value.
                        OnStop(out labelOptions.cd872f68915c6464cb9f779a38a830c6c);
                        return;
                    case "spPr":
                        // Shape properties are filled by ref together with the caller's flag,
                        // unlike the out-based TestSparse used elsewhere for "spPr".
                        EnumWindows(ref labelOptions.bc8f40d7063194f0e81870600b136a2e6,flag);
                        return;
                    case "txPr":
                        HashPublicKey(out labelOptions.q9393ecb1b78e4ffe8e256fbd3bce82bf);
                        return;
                    case "dLblPos":
                        labelOptions.bf67c809bb21a41d29ec63204fe8f8b7e = GetEncodedPath();
                        return;
                    case "showLegendKey":
                        labelOptions.le2e575d35d8b4782b7c82b70806f3059 = EntireBuffer();
                        return;
                    case "showVal":
                        labelOptions.e24540c43b4ff42029dc82d56ab0b5d02 = EntireBuffer();
                        return;
                    case "showCatName":
                        labelOptions.a82a0f65f6cee49ac8ff85e8254763db7 = EntireBuffer();
                        return;
                    case "showSerName":
                        labelOptions.be1183c5c6fdb4af0b8a47dcc4f5fdabb = EntireBuffer();
                        return;
                    case "showPercent":
                        labelOptions.m2d6e0d14e1604dbbad20fe3b93394dd1 = EntireBuffer();
                        return;
                    case "showBubbleSize":
                        labelOptions.v9814f6d205e44038b934918049f40b42 = EntireBuffer();
                        return;
                    case "separator":
                        // The separator text from ListFiles is stored as it comes, with no
                        // mapping.
                        labelOptions.d8bbdcb107d25454d88b2fb48f2cc9f1d = dataReader.ListFiles();
                        return;
                    case "showDataLabelsRange":
                        labelOptions.xe3785d226be44918822bd49858f064f5 = EntireBuffer();
                        return;
                    default:
                        dataReader.XmlAndJson();
                        return;
            }
        }
        /// <summary>
        /// Maps a data label position "val". Nine codes each have their own member, and a missing
        /// or unknown value gets a separate tenth member rather than one of the nine.
        /// </summary>
        private TXlsxDataLabelPos GetEncodedPath()
        {
            var value = dataReader.GetAttribute("val");
            dataReader.AsJEnumerable();
            switch(value)
            {
                    case "bestFit":
                        return TXlsxDataLabelPos.vba2bd1730acf46968115583ddc2f63c5;
                    case "b":
                        return TXlsxDataLabelPos.hb87531dd65944d6d9799cd5c049731d1;
                    case "ctr":
                        return TXlsxDataLabelPos.cb2d9d05dc91c4b66b03674ebb8436efa;
                    case "inBase":
                        return TXlsxDataLabelPos.v39e074c842ad49ef82856d5dd9e87722;
                    case "inEnd":
                        return TXlsxDataLabelPos.a5f540c3b1cd44a8d84d02d907f244693;
                    case "l":
                        return TXlsxDataLabelPos.xf8a8cb744c8d49d0a9fb00dab024e1f0;
                    case "outEnd":
                        return TXlsxDataLabelPos.k7077c73e19f74f349e57452de4834e4d;
                    case "r":
                        return TXlsxDataLabelPos.u23c2edd582684e25abd32f3466814e1f;
                    case "t":
                        return TXlsxDataLabelPos.ned9c3c8b55174fb986f643fa5bafb27e;
                    default:
                        return TXlsxDataLabelPos.e948bd0c6e5584330ad88772799101f34;
            }
        }
        /// <summary>
        /// Sets both members directly on the out parameter, with no constructor call. They come
        /// from the "formatCode" attribute and from the "sourceLinked" attribute, which is read
        /// with false passed as the second argument.
        /// </summary>
        private void OnStop(out SettingsModel numberFormat)
        {
            numberFormat.Path = dataReader.GetAttribute("formatCode");
            numberFormat.Enabled = dataReader.CanHandleType("sourceLinked", false);
            // Both attributes are read before this call.
            dataReader.AsJEnumerable();
        }
        /// <summary>
        /// Reads 3-D view settings. The result is null for an empty or unreadable element. The two
        /// rotations and the perspective are clamped by small helpers, while the height and depth
        /// percentages pass through RemoveTest1 unchanged.
        /// </summary>
        private void GetObjectIndex(out TwitterConfig view3D)
        {
            view3D=null;
            if (dataReader.IsEmptyElement)
            {
                dataReader.CreateFrom();
                return;
            }
            var tagName = dataReader.PopToken();
            if (!dataReader.CreateFrom()) return;
            view3D=new TwitterConfig();
            while(!dataReader.UpdateTab(tagName))
            {
                switch(dataReader.OpenIdSelector())
                {
                    case "rotX":
                        view3D.o34cd9687836a4c9ea7c45ad0dfb65c0a = CoerceValue();
                        break;
                    case "hPercent":
                        view3D.i4125eabbd2e24495a707893ce9ad3c62 = SetupFixtures();
                        break;
                    case "rotY":
                        view3D.e3613dde9e3034895856897defe951f82 = GetPersistNull();
                        break;
                    case "depthPercent":
                        view3D.s787fa4bd09764fb2a74e5676815b49fe = ShowSteps();
                        break;
                    case "rAngAx":
                        view3D.kc091fe6868614bdf916266cefeb56222 = EntireBuffer();
                        break;
                    case "perspective":
                        view3D.ub407bdf19867466a969583237fadc364 = MatchValue();
                        break;
                    case "extLst":
                        view3D.MoveNext(new TKeptXmlElement(dataReader));
                        break;
                    default:
                        dataReader.XmlAndJson();
                        break;
                }
            }
        }
        /// <summary>
        /// Clamps the X rotation to -90..90. For example, -120 gives -90 and 45 stays 45.
        /// </summary>
        private int CoerceValue()
        {
            var value=ShouldNotEqual();
            if (value<-90) return -90;
            if (value>90) return 90;
            return value;
        }

        /// <summary>
        /// Returns the value without clamping, unlike the integer readers next to it.
        /// </summary>
        private double SetupFixtures()
        {
            return RemoveTest1();
        }
        /// <summary>
        /// Clamps the Y rotation to 0..360. For example, -10 gives 0 and 400 gives 360.
        /// </summary>
        private int GetPersistNull()
        {
            var value=ShouldNotEqual();
            if (value<0) return 0;
            if (value>360) return 360;
            return value;
        }

        /// <summary>
        /// Returns the value without clamping, like SetupFixtures.
        /// </summary>
        private double ShowSteps()
        {
            return RemoveTest1();
        }

        /// <summary>
        /// Clamps the perspective to 0..240. For example, 300 gives 240 and 30 stays 30.
        /// </summary>
        private int MatchValue()
        {
            var value=ShouldNotEqual();
            if (value<0) return 0;
            if (value>240) return 240;
            return value;
        }

        /// <summary>
        /// Reads a wall or floor element into a TXlsxChartWall. The result is null for an empty or
        /// unreadable element, and the thickness is taken from AddOperator without clamping.
        /// </summary>
        private void WithProfile(out TXlsxChartWall surface)
        {
            surface=null;
            if (dataReader.IsEmptyElement)
            {
                dataReader.CreateFrom();
                return;
            }
            var tagName = dataReader.PopToken();
            if (!dataReader.CreateFrom()) return;
            surface=new TXlsxChartWall();
            while(!dataReader.UpdateTab(tagName))
            {
                switch(dataReader.OpenIdSelector())
                {
                    case "thickness":
                        surface.d12ffef3b854c43d1932ca4b1a94fec8c = AddOperator();
                        break;
                    case "spPr":
                        TestSparse(out surface.r79643c47aa964642881bbe86b6151ad6);
                        break;
                    case "pictureOptions":
                        TestSaveD(out surface.o1a1d0f8038ec4cb8b6c872606f408b2d);
                        break;
                    case "extLst":
                        surface.SiteResource(new TKeptXmlElement(dataReader));
                        break;
                    default:
                        dataReader.XmlAndJson();
                        break;
                }
            }
        }

        /// <summary>
        /// Reads picture options. The result is null for an empty or unreadable element, and any
        /// child that is missing leaves its field at the new object's starting value.
        /// </summary>
        private void TestSaveD(out ReplayProxy pictureOptions)
        {
            pictureOptions=null;
            if (dataReader.IsEmptyElement)
            {
                dataReader.CreateFrom();
                return;
            }
            var tagName = dataReader.PopToken();
            if (!dataReader.CreateFrom()) return;
            pictureOptions=new ReplayProxy();
            while(!dataReader.UpdateTab(tagName))
            {
                switch(dataReader.OpenIdSelector())
                {
                    case "applyToFront":
                        pictureOptions.gca418bb502a94009b57a5d99b32c2741 = EntireBuffer();
                        break;
                    case "applyToSides":
                        pictureOptions.m531f73d4f6554cc0a8510a3b7c8fd3b9 = EntireBuffer();
                        break;
                    case "applyToEnd":
                        pictureOptions.i799ec034f48547c5bd3d4a750ea72d68 = EntireBuffer();
                        break;
                    case "pictureFormat":
                        pictureOptions.ke5fc2af2e02542f185c78ddc94039c03 = GetIcon();
                        break;
                    case "pictureStackUnit":
                        pictureOptions.s81f4bf84bb9c4241b1346d735f422d64 = AddOperator();
                        break;
                    default:
                        dataReader.XmlAndJson();
                        break;
                }
            }
        }
        /// <summary>
        /// Maps the picture format. "stretch" and any unknown or missing value give the same
        /// member, so only "stack" and "stackScale" select a different one.
        /// </summary>
        private TXlsxPictureFormat GetIcon()
        {
            var value = dataReader.GetAttribute("val");
            dataReader.AsJEnumerable();
            switch(value)
            {
                    case "stretch":
                        return TXlsxPictureFormat.h7da0cc1783d14d17b810eaf36d1b7d52;
                    case "stack":
                        return TXlsxPictureFormat.y96a783b321f94aaf8b21d8fd7b698802;
                    case "stackScale":
                        return TXlsxPictureFormat.d780f353459bb49c6a2b71f54bbe1c483;
                    default:
                        return TXlsxPictureFormat.h7da0cc1783d14d17b810eaf36d1b7d52;
            }
        }
        /// <summary>
        /// Reads the plot area, which is the main dispatch point. Layout, data table and shape
        /// properties go to single fields. Every chart-type element is handed the same ChartGroups
        /// collection, and every axis element the same Axes collection, so one plot area can carry
        /// several groups and axes.
        /// </summary>
        private void GetByOffset(out TPlotArea plotArea)
        {
            plotArea = null;
            if (dataReader.IsEmptyElement)
            {
                dataReader.CreateFrom();
                return;
            }
            var tagName = dataReader.PopToken();
            if (!dataReader.CreateFrom()) return;
            // The object is created only after both early returns, so an empty plot area yields
            // null.
            plotArea = new TPlotArea();
            while (!dataReader.UpdateTab(tagName))
            {
                switch (dataReader.OpenIdSelector())
                {
                    case "layout":
                        // A repeated layout child replaces the earlier one.
                        ValidateChange(out plotArea.Layout);
                        break;
                    case "areaChart":
                        // Each chart type has its own reader, but all of them receive the shared
                        // collection rather than a new object.
                        ErrorMsg(plotArea.ChartGroups);
                        break;
                    case "area3DChart":
                        WhenAnyDynamic(plotArea.ChartGroups);
                        break;
                    case "lineChart":
                        IsReferenced(plotArea.ChartGroups);
                        break;
                    case "line3DChart":
                        SetLabel(plotArea.ChartGroups);
                        break;
                    case "stockChart":
                        TerminatePacks(plotArea.ChartGroups);
                        break;
                    case "radarChart":
                        NormalIf2(plotArea.ChartGroups);
                        break;
                    case "scatterChart":
                        DefineType(plotArea.ChartGroups);
                        break;
                    case "pieChart":
                        HasOwner(plotArea.ChartGroups);
                        break;
                    case "pie3DChart":
                        StatusMessage2(plotArea.ChartGroups);
                        break;
                    case "doughnutChart":
                        GetMimeType(plotArea.ChartGroups);
                        break;
                    case "barChart":
                        BoxArg(plotArea.ChartGroups);
                        break;
                    case "bar3DChart":
                        PartialCycle2(plotArea.ChartGroups);
                        break;
                    case "ofPieChart":
                        LOWORD(plotArea.ChartGroups);
                        break;
                    case "surfaceChart":
                        Commands1(plotArea.ChartGroups);
                        break;
                    case "surface3DChart":
                        CloseBrace(plotArea.ChartGroups);
                        break;
                    case "bubbleChart":
                        CreateGet(plotArea.ChartGroups);
                        break;
                    case "valAx":
                        // All four axis kinds (value, category, date and series) share one
                        // collection.
                        GetByIndex(plotArea.Axes);
                        break;
                    case "catAx":
                        RoundInPlace(plotArea.Axes);
                        break;
                    case "dateAx":
                        GetPartition(plotArea.Axes);
                        break;
                    case "serAx":
                        IsMutable(plotArea.Axes);
                        break;
                    case "dTable":
                        // The data table is read through an out argument, so a plot area keeps at
                        // most one.
                        GetChildren(out plotArea.DataTable);
                        break;
                    case "spPr":
                        TestSparse(out plotArea.ShapeProperties);
                        break;
                    case "extLst":
                        // The extension list is wrapped in a TKeptXmlElement built from the reader
                        // and handed to the plot area.
                        plotArea.Encode(new TKeptXmlElement(dataReader));
                        break;
                    default:
                        dataReader.XmlAndJson();
                        break;
                }
            }
        }
	}
}
