/*
 * Reads SpreadsheetML content into workbook and sheet objects through the shared Intersect object:
 * XML map definitions, pivot table parts, the style sheet (borders, fills, fonts, number formats,
 * colors, xfs, cell styles, dxfs and table styles), single-cell XML mappings, and a sheet's own
 * XML. Most element readers share one shape. When Intersect.Int32Value is set, they call
 * UpdateNonce once and return having read no children. Otherwise they save RoundingNeeded() as a
 * marker, advance, and dispatch on child names until IsWhiteSpace(marker) is true, giving unknown
 * children to WriteToTargets. BindTake chooses the sheet kind from its root element, then runs the
 * id-linked readers (SetHotkey, GetPayLoad, GetJobDetail) and the later processing steps on that
 * sheet.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

using FlexCel.Core;

using FlexCel.Render;
using FlexCel.Pdf;
using System.Collections;

namespace FlexCel.XlsAdapter
{
    internal partial class LeafProc : StoreResponse
    {

        /// <summary>
        /// Reads the XmlMaps section.
        /// </summary>
        private void WpfDoEvents(TXmlMapMap TestContext)
        {
            // The map's own values are read before its children: ID defaults to 0, the text values
            // come from MapCreator, and the five flags default to false. All of them are filled
            // even when the element turns out to have no children.
            TestContext.ID = Intersect.GetUsing("ID", 0);
            TestContext.Name = Intersect.MapCreator("Name");
            TestContext.RootElement = Intersect.MapCreator("RootElement");
            TestContext.SchemaID = Intersect.MapCreator("SchemaID");
            TestContext.ShowImportExportValidationErrors = Intersect.DefineField("ShowImportExportValidationErrors", false);
            TestContext.AutoFit = Intersect.DefineField("AutoFit", false);
            TestContext.Append = Intersect.DefineField("Append", false);
            TestContext.PreserveSortAFLayout = Intersect.DefineField("PreserveSortAFLayout", false);
            TestContext.PreserveFormat = Intersect.DefineField("PreserveFormat", false);

            // With Int32Value set there is nothing inside to read, so one UpdateNonce moves past
            // the element and only the values above are kept.
            if (Intersect.Int32Value)
            {
                Intersect.UpdateNonce();
                return;
            }
            // The marker is taken before advancing so that IsWhiteSpace(before) can report when
            // the loop has left this element; nested readers below take their own marker in the
            // same way.
            string before = Intersect.RoundingNeeded();
            if (!Intersect.UpdateNonce()) return;
            while (!Intersect.IsWhiteSpace(before))
            {
                string name = Intersect.RequestAsync();

                // DataBinding is the only child understood here. Every other child goes to
                // WriteToTargets so that each pass of the loop consumes something and the loop
                // moves forward.
                switch (name)
                {
                    case "DataBinding":
                        this.PopContext(TestContext.DataBinding);
                        break;


                    default:
                        Intersect.WriteToTargets();
                        break;

                }
            }
        }

        /// <summary>
        /// Reads one DataBinding element: five values first, then, when there is content, the
        /// single node that follows is kept in Xml.
        /// </summary>
        private void PopContext(TXmlMapDataBinding EmittedEvents)
        {
            EmittedEvents.DataBindingName = Intersect.MapCreator("DataBindingName");
            EmittedEvents.FileBinding = Intersect.DefineField("FileBinding", false);
            EmittedEvents.ConnectionID = Intersect.GetUsing("ConnectionID", 0);
            EmittedEvents.FileBindingName = Intersect.MapCreator("FileBindingName");
            // The load mode is read as an int with default 0 and cast directly to
            // TDataBindingLoadMode, so a number that matches no named member is kept as it is.
            EmittedEvents.DataBindingLoadMode = (TDataBindingLoadMode)Intersect.GetUsing("DataBindingLoadMode", 0);
            if (Intersect.Int32Value)
            {
                Intersect.UpdateNonce();
                return;
            }
            // Unlike the loop readers, this reads exactly one child: whatever WriteToTargets
            // returns for it is stored in Xml, and the trailing UpdateNonce moves past it.
            if (!Intersect.UpdateNonce()) return;
            EmittedEvents.Xml = Intersect.WriteToTargets();
            Intersect.UpdateNonce();
        }

        /// <summary>
        /// Each id in ArrayLong(TrimToByte.NormalCaret) is read on its own by TestOneClause into
        /// WriteState; an empty list reads nothing.
        /// </summary>
        internal void SetHotkey(AsyncTagger StateUrl, QueryScript WriteState)
        {
            foreach (string objid in Intersect.ArrayLong(TrimToByte.NormalCaret))
            {
                TestOneClause(StateUrl, WriteState, objid);
            }
        
        }

        private void TestOneClause(AsyncTagger AmountChanged, QueryScript HttpBadRequest, String AllFoldings)
        {
            // AddImpl and RenderChildren(AllFoldings, TrimToByte.Scheduled) come before the loop
            // and SetFontFamily comes after it. AddToList and ReduceBigInt use the same bracket,
            // so a new reader of id-linked content should keep both ends.
            Intersect.AddImpl();
            Intersect.RenderChildren(AllFoldings, TrimToByte.Scheduled);

            while (Intersect.UpdateNonce())
            {
                string name = Intersect.DefineType();
                switch (name)
                {
                    case "pivotTableDefinition":
                        // Each pivotTableDefinition gets a NonceRow from its own AsNotFound call,
                        // so several definitions in one part are filled one by one.
                        NonceRow ListBackend = HttpBadRequest.ArithmeticMask.AsNotFound();
                        GetCriteria(AmountChanged, ListBackend);
                        break;

                    default:
                        Intersect.WriteToTargets();
                        break;
                }
            }
            Intersect.SetFontFamily(); 
        }

        /// <summary>
        /// The NonceRow reads the definition itself from Intersect, using Capped.Privacy.
        /// </summary>
        private void GetCriteria(AsyncTagger Capped, NonceRow HasEquals)
        {
            HasEquals.CreateStream(Intersect, Capped.Privacy);
        }

        /// <summary>
        /// For each name in ArrayLong(TrimToByte.RenderContext), AddToList builds a FakeViewEngine
        /// and the result is handed to the sheet's CurrentList.SafeGetTypes.
        /// </summary>
        internal void GetPayLoad(QueryScript SpriteImage)
        {
            foreach (string filename in Intersect.ArrayLong(TrimToByte.RenderContext))
            {
                SpriteImage.CurrentList.SafeGetTypes(AddToList(filename));
            }
        }

        private FlexCel.Core.FakeViewEngine AddToList(string OperatorName)
        {
            Intersect.AddImpl();
            Intersect.RenderChildren(OperatorName, TrimToByte.Scheduled);

            // A single UpdateNonce moves to the first node. WriteToTargets then returns that node
            // for the FakeViewEngine constructor, and nothing else is read before SetFontFamily
            // closes the bracket.
            Intersect.UpdateNonce();
            FlexCel.Core.FakeViewEngine fieldArray = new FlexCel.Core.FakeViewEngine(Intersect.WriteToTargets());
     
            Intersect.SetFontFamily(); 
            return fieldArray;
        }
        

        /// <summary>
        /// Nothing happens when PrevSibling is null. Otherwise each entry's
        /// NotInheritable.PrintMethod is called with DefaultExpr and the entry itself, in list
        /// order.
        /// </summary>
        internal void OnReconnecting()
        {
            if (PrevSibling == null) return;
            for (int i = 0; i < PrevSibling.Count; i++)
            {
                PrevSibling[i].NotInheritable.PrintMethod(DefaultExpr, PrevSibling[i]);
            }
        }

        /// <summary>
        /// Reads the Styles section.
        /// </summary>
        internal void StealBuffer(AsyncTagger CustomerId)
        {
            // Returns() is called once before any node is read. At this level the loop runs until
            // UpdateNonce reports false: styleSheet goes to SetGamma and everything else is
            // consumed by WriteToTargets.
            Intersect.Returns();

            while (Intersect.UpdateNonce())
                if (Intersect.DefineType() == "styleSheet")
                    SetGamma(CustomerId);
                else
                    Intersect.WriteToTargets();
        }

        /// <summary>
        /// Dispatches each styleSheet section to its reader. All of them write into the same
        /// AsyncTagger, so the order of sections in the input does not change which collection each
        /// one fills.
        /// </summary>
        private void SetGamma(AsyncTagger RotateCCW)
        {
            if (Intersect.Int32Value)
            {
                Intersect.UpdateNonce();
                return;
            }
            string before = Intersect.RoundingNeeded();
            if (!Intersect.UpdateNonce()) return;
            while (!Intersect.IsWhiteSpace(before))
            {
                string type = Intersect.DefineType();
                switch (type)
                {
                    case "borders":
                        this.ComputeAlpha(RotateCCW);
                        break;
                    case "cellStyles":
                        this.TextView1(RotateCCW);
                        break;
                    case "cellStyleXfs":
                        this.Compress(RotateCCW);
                        break;
                    case "cellXfs":
                        this.EnsureChars(RotateCCW);
                        break;
                    case "colors":
                        this.RemoveCalendar(RotateCCW);
                        break;
                    case "dxfs":
                        // Differential formats go to the overridable RunAnimateHide with the
                        // Broadcast collection. Table styles go to TestPlugins with offset 0, so
                        // dxfId values read from this sheet are kept unchanged (see
                        // FormatMessage).
                        this.RunAnimateHide(RotateCCW.Broadcast);
                        break;
                    case "fills":
                        this.GetTreeHeight(RotateCCW);
                        break;
                    case "fonts":
                        this.DeleteBlobImpl(RotateCCW);
                        break;
                    case "numFmts":
                        this.CommaDelimited(RotateCCW);
                        break;
                    case "tableStyles":
                        this.TestPlugins(RotateCCW.OptionalList, 0);
                        break;
                    // Unknown sections are not skipped with WriteToTargets as in the other
                    // readers. Each is wrapped in an InputNode and handed to DrawPolygonal.
                    default :
                        RotateCCW.DrawPolygonal(new InputNode(Intersect));
                        break;

                }
            }
        }

        /// <summary>
        /// Each cellStyle child becomes a TXFExtensionInfo built by ShiftByte and is passed to
        /// ILStart.Exclude; other children are consumed unread.
        /// </summary>
        private void TextView1(AsyncTagger SomeString)
        {
            if (Intersect.Int32Value)
            {
                Intersect.UpdateNonce();
                return;
            }
            string before = Intersect.RoundingNeeded();
            if (!Intersect.UpdateNonce()) return;
            while (!Intersect.IsWhiteSpace(before))
            {
                string name = Intersect.DefineType();
                switch (name)
                {
                    case "cellStyle":
                        SomeString.ILStart.Exclude(ShiftByte());
                        break;

                    default:
                        Intersect.WriteToTargets();
                        break;

                }
            }
        }

        private TXFExtensionInfo ShiftByte()
        {
            // WidenFrom reads the element's own values first, before Int32Value is checked, so a
            // cellStyle with no children still gets its name and ids.
            TXFExtensionInfo ListOfAll = WidenFrom();
            if (Intersect.Int32Value)
            {
                Intersect.UpdateNonce();
                return ListOfAll;
            }
            string before = Intersect.RoundingNeeded();
            if (!Intersect.UpdateNonce()) return ListOfAll;
            while (!Intersect.IsWhiteSpace(before))
            {
                // Both branches do the same thing: every child, extLst included, is wrapped in an
                // InputNode and handed to CheckCount.
                switch (Intersect.DefineType())
                {
                    case "extLst":
                        ListOfAll.CheckCount(new InputNode(Intersect));
                        break;

                    default:
                        ListOfAll.CheckCount(new InputNode(Intersect));
                        break;

                }
            }
            return ListOfAll;
        }

        private TXFExtensionInfo WidenFrom()
        {
            // Defaults for missing values: xfId 0, builtinId and iLevel -1, hidden and
            // customBuiltin false.
            return TXFExtensionInfo.PopulateObject(Intersect.MapCreator("name"), Intersect.GetAliases("xfId", 0),
                                           Intersect.GetAliases("builtinId", -1), Intersect.GetAliases("iLevel", -1), Intersect.DefineField("hidden", false), Intersect.DefineField("customBuiltin", false));
        }

        /// <summary>
        /// cellStyleXfs are read into Stylizer with the flag set to true, while EnsureChars reads
        /// cellXfs into LastChangeDate with the flag false. The flag changes how CheckNode reads
        /// the apply values.
        /// </summary>
        private void Compress(AsyncTagger AllDay)
        {
            GetIndexName(AllDay.Stylizer, true);
        }

        private void EnsureChars(AsyncTagger SomeValuefff)
        {
            GetIndexName(SomeValuefff.LastChangeDate, false);          
        }

        /// <summary>
        /// Each xf child is built by CanConvertFrom with the given flag and passed to Exclude on
        /// the target list, one call per xf in input order.
        /// </summary>
        private void GetIndexName(CaseInputModel BookingPlace, bool Subdomain)
        {
            if (Intersect.Int32Value)
            {
                Intersect.UpdateNonce();
                return;
            }
            string before = Intersect.RoundingNeeded();
            if (!Intersect.UpdateNonce()) return;
            while (!Intersect.IsWhiteSpace(before))
            {
                string name = Intersect.DefineType();
                switch (name)
                {
                    case "xf":
                        BookingPlace.Exclude(CanConvertFrom(Subdomain));
                        break;

                    default:
                        Intersect.WriteToTargets();
                        break;
                }
            }
        }

        private SpecialPath CanConvertFrom(bool YadisLocation)
        {
            // The same flag is passed as both parameters of SortBundles, so it sets the stored
            // style flag and also picks the CheckNode mode for the apply values.
            SpecialPath result = SortBundles(YadisLocation, YadisLocation);
            if (Intersect.Int32Value)
            {
                Intersect.UpdateNonce();
                return result;
            }
            string before = Intersect.RoundingNeeded();
            if (!Intersect.UpdateNonce()) return result;
            while (!Intersect.IsWhiteSpace(before))
            {
                string name = Intersect.DefineType();
                switch (name)
                {
                    // The alignment and protection children are read from their own values and
                    // then closed with EmitInt. They overwrite the starting alignment and
                    // protection that SortBundles put into result.
                    case "alignment":
                        this.IsInSection(ref result.FromIdProperty);
                        Intersect.EmitInt();
                        break;

                    case "protection":
                        LineInserted(ref result.WrittenBytes);
                        Intersect.EmitInt();
                        break;

                    // extLst and every other child are kept on the record by passing them to
                    // RemoveFlag as an InputNode, not skipped.
                    case "extLst":
                        result.RemoveFlag(new InputNode(Intersect));
                        break;
                    default:
                        result.RemoveFlag(new InputNode(Intersect));
                        break;
                }
            }
            return result;
        }

        private SpecialPath SortBundles(bool BearerToken, bool OpenTime)
        {
            // Builds the TLinkedStyle from the six apply values through CheckNode, then builds the
            // SpecialPath from the element's ids. Alignment starts as general and bottom, with
            // fixed flags and zeros that later children can replace.
            TLinkedStyle FontStyles = new TLinkedStyle();
            FontStyles.LinkedNumericFormat = CheckNode("applyNumberFormat", OpenTime);
            FontStyles.LinkedFont = CheckNode("applyFont", OpenTime);
            FontStyles.LinkedFill = CheckNode("applyFill", OpenTime);
            FontStyles.LinkedBorder = CheckNode("applyBorder", OpenTime);
            FontStyles.LinkedAlignment = CheckNode("applyAlignment", OpenTime);
            FontStyles.LinkedProtection = CheckNode("applyProtection", OpenTime);
            // fontId goes through LogErrorEvent before it is stored. numFmtId, fillId, borderId
            // and xfId default to 0 and are stored as read.
            SpecialPath fontAtts = new SpecialPath(LogErrorEvent(Intersect.GetAliases("fontId", 0)), Intersect.GetAliases("numFmtId", 0),
                                           Intersect.GetAliases("fillId", 0), Intersect.GetAliases("borderId", 0), BearerToken, Intersect.GetAliases("xfId", 0),
                                           THFlxAlignment.general, TVFlxAlignment.bottom, true, false, false, false, Intersect.DefineField("quotePrefix", false), 0,
                                           TFlxReadingOrder.Context, 0, Intersect.DefineField("pivotButton", false), FontStyles);
            return fontAtts;
        }

        /// <summary>
        /// A missing value always gives true. A stated value is returned as read when NonceStrength
        /// is true, and negated when it is false. For example, in a cellXfs xf an applyFont read as
        /// true gives false, and an applyFont read as false gives true.
        /// </summary>
        private bool CheckNode(string CanDragDrop, bool NonceStrength)
        {
            if (NonceStrength)
                return Intersect.DefineField(CanDragDrop, NonceStrength);
            else
                return !Intersect.DefineField(CanDragDrop, NonceStrength);
        }

        /// <summary>
        /// Ids 0 to 3 are kept and ids of 4 and above are shifted up by one. For example, 3 stays
        /// 3, 4 becomes 5 and 10 becomes 11, so the result is never 4.
        /// </summary>
        private static int LogErrorEvent(int HasBeenStopped)
        {
            if (HasBeenStopped >= 4)
                return HasBeenStopped + 1;
            else
                return HasBeenStopped;
        }

        private void IsInSection(ref TfBased WhileToken)
        {
            // Each switch writes only when the text matches one of its cases, so a missing or
            // unlisted horizontal or vertical value leaves the existing setting in place.
            // centerContinuous maps to center_across_selection.
            switch (Intersect.MapCreator("horizontal"))
            {
                case "left":
                    WhileToken.FirstPrimitive = THFlxAlignment.left;
                    break;
                case "center":
                    WhileToken.FirstPrimitive = THFlxAlignment.center;
                    break;
                case "right":
                    WhileToken.FirstPrimitive = THFlxAlignment.right;
                    break;
                case "fill":
                    WhileToken.FirstPrimitive = THFlxAlignment.fill;
                    break;
                case "justify":
                    WhileToken.FirstPrimitive = THFlxAlignment.justify;
                    break;
                case "centerContinuous":
                    WhileToken.FirstPrimitive = THFlxAlignment.center_across_selection;
                    break;
                case "distributed":
                    WhileToken.FirstPrimitive = THFlxAlignment.distributed;
                    break;
                case "general":
                    WhileToken.FirstPrimitive = THFlxAlignment.general;
                    break;
            }

            switch (Intersect.MapCreator("vertical"))
            {
                case "top":
                    WhileToken.DefaultMod = TVFlxAlignment.top;
                    break;
                case "center":
                    WhileToken.DefaultMod = TVFlxAlignment.center;
                    break;
                case "bottom":
                    WhileToken.DefaultMod = TVFlxAlignment.bottom;
                    break;
                case "justify":
                    WhileToken.DefaultMod = TVFlxAlignment.justify;
                    break;
                case "distributed":
                    WhileToken.DefaultMod = TVFlxAlignment.distributed;
                    break;
            }

            // textRotation, indent and readingOrder are cast to Byte. Under C#'s default unchecked
            // conversion, an int above 255 keeps only its low eight bits, so 256 becomes 0.
            // relativeIndent stays an int.
            WhileToken.LastPunct = (Byte)Intersect.GetAliases("textRotation", 0);
            WhileToken.PARAMS = Intersect.DefineField("wrapText", false);
            WhileToken.RouteInvoker = (Byte)Intersect.GetAliases("indent", 0);
            WhileToken.Exprs = Intersect.DefineField("justifyLastLine", false);
            WhileToken.Newval = Intersect.DefineField("shrinkToFit", false);
            WhileToken.PropertyMap = (Byte)Intersect.GetAliases("readingOrder", 0);
            WhileToken.Barrier = Intersect.GetAliases("relativeIndent", 0);
        }

        /// <summary>
        /// Records MixinsArgs for each of the nine alignment names in its own field. Only
        /// HeaderCulture calls it, together with IsInSection, which reads the values for the same
        /// names.
        /// </summary>
        private void AddSetting(ref OwinHttpWriter CallbackUri)
        {
            CallbackUri.WidthSpinner = Intersect.MixinsArgs("horizontal");
            CallbackUri.FieldList = Intersect.MixinsArgs("vertical");
            CallbackUri.EnvVar2Key = Intersect.MixinsArgs("textRotation");
            CallbackUri.DirectCast = Intersect.MixinsArgs("wrapText");
            CallbackUri.RetryAfter = Intersect.MixinsArgs("indent");
            CallbackUri.QueueLock = Intersect.MixinsArgs("justifyLastLine");
            CallbackUri.Breaking = Intersect.MixinsArgs("shrinkToFit");
            CallbackUri.IsAdded = Intersect.MixinsArgs("readingOrder");
            CallbackUri.StateDeleted = Intersect.MixinsArgs("relativeIndent");
        }

        private void LineInserted(ref ConventionBase CommitStamp)
        {
            // hidden defaults to false and locked to true, so a protection element with neither
            // value leaves HalfDown false and GotIndexes true.
            CommitStamp.HalfDown = Intersect.DefineField("hidden", false);
            CommitStamp.GotIndexes = Intersect.DefineField("locked", true);
        }

        private void DefaultSort(ref ConventionBase HasYield)
        {
            // Reads the same two names as LineInserted but through MixinsArgs. HeaderCulture pairs
            // the two for dxf protection.
            HasYield.HalfDown = Intersect.MixinsArgs("hidden");
            HasYield.GotIndexes = Intersect.MixinsArgs("locked");
        }

        /// <summary>
        /// Reads the colors section. indexedColors goes through the static ClearBindings, and
        /// mruColors is passed whole as an InputNode to UniquePolicy.AutoReloadTest with
        /// BuilderCache by ref.
        /// </summary>
        private void RemoveCalendar(AsyncTagger TargetKeyword)
        {
            if (Intersect.Int32Value)
            {
                Intersect.UpdateNonce();
                return;
            }
            string before = Intersect.RoundingNeeded();
            if (!Intersect.UpdateNonce()) return;
            while (!Intersect.IsWhiteSpace(before))
            {
                string name = Intersect.DefineType();
                switch (name)
                {
                    case "indexedColors":
                        ClearBindings(TargetKeyword, Intersect);
                        break;

                    case "mruColors":
                        UniquePolicy.AutoReloadTest(ref TargetKeyword.BuilderCache, DispatchByType());
                        break;

                    default:
                        Intersect.WriteToTargets();
                        break;
                }
            }
        }

        /// <summary>
        /// Works on the FileActions passed in rather than on the Intersect field, with the same
        /// empty check and marker loop.
        /// </summary>
        private static void ClearBindings(AsyncTagger PreviousPath, FileActions IsSorted)
        {
            if (IsSorted.Int32Value)
            {
                IsSorted.UpdateNonce();
                return;
            }

            string before = IsSorted.RoundingNeeded();
            if (!IsSorted.UpdateNonce()) return;

            // The counter advances only on rgbColor children; any other child is consumed without
            // changing it.
            int count = 0;
            while (!IsSorted.IsWhiteSpace(before))
            {
                if (IsSorted.DefineType() == "rgbColor")
                {
                    // Only positions 8 to 63 are stored, shifted down by eight into slots 0 to 55.
                    // The first eight rgbColor entries are read past, the ninth (count 8) goes to
                    // slot 0, the 64th (count 63) goes to slot 55, and any later ones are ignored.
                    if (count - 8 >= 0 && count - 8 < 56)
                    {
                        // rgb is read as a long with default 0 and ORed with 0xFF000000, which
                        // forces the top byte to FF. For example, 0x00FF0000 becomes 0xFFFF0000,
                        // which is negative after the cast to int.
                        long intcolor = IsSorted.ConvertCharset("rgb", 0);
                        PreviousPath.PushWrapped(count - 8, TUIColor.LoadCompleted((int)(0xFF000000L | intcolor)));
                    }
                    // EmitInt and the counter step run for every rgbColor, stored or not, so the
                    // slot numbers follow the element order.
                    IsSorted.EmitInt();
                    count = count + 1;
                }
                else
                {
                    IsSorted.WriteToTargets();
                }
            }
        }

        /// <summary>
        /// Wraps the node Intersect is currently on in a new InputNode.
        /// </summary>
        private InputNode DispatchByType()
        {
            return new InputNode(Intersect);
        }

        ///<inheritdoc/>
        internal override void RunAnimateHide(GoogleGraph AdditionalKeys)
        {
            if (Intersect.Int32Value)
            {
                Intersect.UpdateNonce();
                return;
            }
            string before = Intersect.RoundingNeeded();
            if (!Intersect.UpdateNonce()) return;
            while (!Intersect.IsWhiteSpace(before))
            {
                string name = Intersect.DefineType();
                switch (name)
                {
                    // Each dxf gets a new DefaultModel filled by HeaderCulture and then passed to
                    // Exclude. A dxf with no children still produces a model and an Exclude call.
                    case "dxf":
                        DefaultModel ConfigurableObject = new DefaultModel();
                        HeaderCulture(ConfigurableObject);
                        AdditionalKeys.Exclude(ConfigurableObject);
                        break;

                    default:
                        Intersect.WriteToTargets();
                        break;
                }
            }
        }

        private void HeaderCulture(DefaultModel AddressType)
        {
            if (Intersect.Int32Value)
            {
                Intersect.UpdateNonce();
                return;
            }

            string before = Intersect.RoundingNeeded();
            if (!Intersect.UpdateNonce()) return;
            // HexFloatUpper is saved and set to RenewLeaseImpl() while the children are read. The
            // finally block restores it even when a child reader throws, so Intersect is left as
            // it was found.
            string saveDecimalSep = Intersect.HexFloatUpper;
            try
            {
                Intersect.HexFloatUpper = Intersect.RenewLeaseImpl();
                while (!Intersect.IsWhiteSpace(before))
                {
                    string name = Intersect.RequestAsync();

                    switch (name)
                    {
                        // TestDateUTC runs on the model before the font is parsed into LoggingName
                        // with TheSecondChain as a second target. DeleteBlobImpl passes null in
                        // that place.
                        case "font":
                            AddressType.TestDateUTC();
                            RealTimer.ParseVersion(Intersect, AddressType.LoggingName, AddressType.TheSecondChain);
                            break;

                        case "numFmt":
                            // numFmtId defaults to -1. formatCode and DefaultExpr's RecoveryMode
                            // and ActiveFileName go into the MailTarget, and EmitInt then closes
                            // the element.
                            AddressType.AddRef(new MailTarget(Intersect.MapCreator("formatCode"), Intersect.GetAliases("numFmtId", -1), DefaultExpr.RecoveryMode, DefaultExpr.ActiveFileName));
                            Intersect.EmitInt();
                            break;

                        case "fill":
                            TCondFmtApplyFill dummy;
                            // PerformEnter is called with true here and also returns a
                            // TCondFmtApplyFill through dummy; both the fill and dummy go to
                            // CreateObject. GetTreeHeight passes false and drops dummy.
                            TFlxFillPattern fill = TChartFontIndexRecord.PerformEnter(Intersect, true, out dummy);
                            AddressType.CreateObject(fill, dummy); 
                            break;

                        case "alignment":
                            // The alignment element is read twice before EmitInt: IsInSection
                            // fills the values into AbStreams, and AddSetting fills the MixinsArgs
                            // results into WindowInput.
                            this.IsInSection(ref AddressType.AbStreams);
                            this.AddSetting(ref AddressType.WindowInput);
                            Intersect.EmitInt();
                            break;

                        case "border":
                            // GetEncoder runs first. CompareAlias then reads the border using the
                            // model's Unreachable502 and CopyIdMismatch, and the result replaces
                            // Picture.
                            AddressType.GetEncoder();
                            AddressType.Picture = TypeMapMapper.CompareAlias(Intersect, AddressType.Unreachable502, AddressType.CopyIdMismatch);
                            break;

                        case "protection":
                            // Protection is read both ways as well: the values into SavedCulture
                            // and the MixinsArgs results into ProjectContent.
                            LineInserted(ref AddressType.SavedCulture);
                            DefaultSort(ref AddressType.ProjectContent);
                            Intersect.EmitInt();
                            break;

                        case "extLst":
                            AddressType.DefaultQuery(new InputNode(Intersect));
                            break;

                        default:
                            AddressType.DefaultQuery(new InputNode(Intersect));
                            break;
                    }
                }
            }
            finally
            {
                Intersect.HexFloatUpper = saveDecimalSep;
            }
        }

        /// <summary>
        /// Each fill is read by PerformEnter with false and added through QBitCount.MethodCallTest.
        /// </summary>
        private void GetTreeHeight(AsyncTagger SourceIds)
        {
            if (Intersect.Int32Value)
            {
                Intersect.UpdateNonce();
                return;
            }

            string before = Intersect.RoundingNeeded();
            if (!Intersect.UpdateNonce()) return;
            while (!Intersect.IsWhiteSpace(before))
            {
                string name = Intersect.DefineType();
                switch (name)
                {
                    case "fill":
                        TCondFmtApplyFill dummy;
                        SourceIds.QBitCount.MethodCallTest(TChartFontIndexRecord.PerformEnter(Intersect, false, out dummy));
                        break;

                    default:
                        Intersect.WriteToTargets();
                        break;
                }
            }
        }

        /// <summary>
        /// Each numFmt builds a MailTarget the same way as inside a dxf (numFmtId default -1) and
        /// hands it to ModulesFolder.ToHttpCall.
        /// </summary>
        private void CommaDelimited(AsyncTagger DoubleProperty)
        {
            if (Intersect.Int32Value)
            {
                Intersect.UpdateNonce();
                return;
            }

            string before = Intersect.RoundingNeeded();
            if (!Intersect.UpdateNonce()) return;
            while (!Intersect.IsWhiteSpace(before))
            {
                string name = Intersect.DefineType();
                switch (name)
                {
                    case "numFmt":
                        DoubleProperty.ModulesFolder.ToHttpCall(new MailTarget(Intersect.MapCreator("formatCode"), Intersect.GetAliases("numFmtId", -1), DefaultExpr.RecoveryMode, DefaultExpr.ActiveFileName));
                        Intersect.EmitInt();
                        break;

                    default:
                        Intersect.WriteToTargets();
                        break;
                }
            }
        }

        internal override void TestPlugins(Tracer TypeArgument, int SpaPackage3)
        {
            // The two default style names are read before the empty check, so they are set even
            // when tableStyles has no children.
            TypeArgument.TypeDict = Intersect.MapCreator("defaultTableStyle");
            TypeArgument.ThisParam = Intersect.MapCreator("defaultPivotStyle");

            if (Intersect.Int32Value)
            {
                Intersect.UpdateNonce();
                return;
            }
            string before = Intersect.RoundingNeeded();
            if (!Intersect.UpdateNonce()) return;
            while (!Intersect.IsWhiteSpace(before))
            {
                string name = Intersect.DefineType();
                switch (name)
                {
                    case "tableStyle":
                        // pivot and table default to true. Blacken receives the style before
                        // FormatMessage reads its elements into it.
                        TriggerEchoJob TableStyle = new TriggerEchoJob(Intersect.MapCreator("name"), Intersect.DefineField("pivot", true), Intersect.DefineField("table", true));
                        TypeArgument.Blacken(TableStyle);
                        FormatMessage(TableStyle, SpaPackage3);
                        break;

                    default:
                        Intersect.WriteToTargets();
                        break;
                }
            }
        }

        private void FormatMessage(TriggerEchoJob DownloadedPath, int MsDateUtc)
        {
            if (Intersect.Int32Value)
            {
                Intersect.UpdateNonce();
                return;
            }
            string before = Intersect.RoundingNeeded();
            if (!Intersect.UpdateNonce()) return;
            while (!Intersect.IsWhiteSpace(before))
            {
                string name = Intersect.DefineType();
                switch (name)
                {
                    case "tableStyleElement":
                        // type is mapped by ExecuteActions and size defaults to 1. dxfId defaults
                        // to -1 - MsDateUtc and then has MsDateUtc added, so a missing dxfId is -1
                        // for any offset while a stated one is shifted. For example, with offset 5
                        // a dxfId of 3 becomes 8; with offset 0 it stays 3.
                        DownloadedPath.AddDefine(ExecuteActions(Intersect.MapCreator("type")), Intersect.GetAliases("size", 1), Intersect.GetAliases("dxfId", -1 - MsDateUtc) + MsDateUtc);
                        // Each tableStyleElement is closed with ArrayBoolean where the other
                        // readers use EmitInt.
                        Intersect.ArrayBoolean();
                        break;

                    default:
                        Intersect.WriteToTargets();
                        break;
                }
            }
        }

        private TTableStyleType ExecuteActions(string Truncated)
        {
            // A missing or unlisted type returns (TTableStyleType)(-1) instead of throwing, and
            // AddDefine receives that value.
            switch (Truncated)
            {
                case "wholeTable":
                    return TTableStyleType.WholeTable;
                case "headerRow":
                    return TTableStyleType.HeaderRow;
                case "totalRow":
                    return TTableStyleType.TotalRow;
                case "firstColumn":
                    return TTableStyleType.FirstColumn;
                case "lastColumn":
                    return TTableStyleType.LastColumn;
                case "firstRowStripe":
                    return TTableStyleType.FirstRowStripe;
                case "secondRowStripe":
                    return TTableStyleType.SecondRowStripe;
                case "firstColumnStripe":
                    return TTableStyleType.FirstColumnStripe;
                case "secondColumnStripe":
                    return TTableStyleType.SecondColumnStripe;
                case "firstHeaderCell":
                    return TTableStyleType.FirstHeaderCell;
                case "lastHeaderCell":
                    return TTableStyleType.LastHeaderCell;
                case "firstTotalCell":
                    return TTableStyleType.FirstTotalCell;
                case "lastTotalCell":
                    return TTableStyleType.LastTotalCell;
                case "firstSubtotalColumn":
                    return TTableStyleType.FirstSubtotalColumn;
                case "secondSubtotalColumn":
                    return TTableStyleType.SecondSubtotalColumn;
                case "thirdSubtotalColumn":
                    return TTableStyleType.ThirdSubtotalColumn;
                case "firstSubtotalRow":
                    return TTableStyleType.FirstSubtotalRow;
                case "secondSubtotalRow":
                    return TTableStyleType.SecondSubtotalRow;
                case "thirdSubtotalRow":
                    return TTableStyleType.ThirdSubtotalRow;
                case "blankRow":
                    return TTableStyleType.BlankRow;
                case "firstColumnSubheading":
                    return TTableStyleType.FirstColumnSubheading;
                case "secondColumnSubheading":
                    return TTableStyleType.SecondColumnSubheading;
                case "thirdColumnSubheading":
                    return TTableStyleType.ThirdColumnSubheading;
                case "firstRowSubheading":
                    return TTableStyleType.FirstRowSubheading;
                case "secondRowSubheading":
                    return TTableStyleType.SecondRowSubheading;
                case "thirdRowSubheading":
                    return TTableStyleType.ThirdRowSubheading;
                case "pageFieldLabels":
                    return TTableStyleType.PageFieldLabels;
                case "pageFieldValues":
                    return TTableStyleType.PageFieldValues;
            }
            return (TTableStyleType)(-1);
        }

        private void DeleteBlobImpl(AsyncTagger LocalType)
        {
            if (Intersect.Int32Value)
            {
                Intersect.UpdateNonce();
                return;
            }

            string before = Intersect.RoundingNeeded();
            if (!Intersect.UpdateNonce()) return;
            while (!Intersect.IsWhiteSpace(before))
            {
                string name = Intersect.DefineType();
                switch (name)
                {
                    case "font":
                        // Each font is parsed into a new TFlxFont with no second target, wrapped
                        // in a SubItem and passed to ColorInLow.Exclude.
                        TFlxFont font = new TFlxFont();
                        RealTimer.ParseVersion(Intersect, font, null);
                        LocalType.ColorInLow.Exclude(new SubItem(font));
                        break;

                    default:
                        Intersect.WriteToTargets();
                        break;
                }
            }
        }

        private void ComputeAlpha(AsyncTagger AccessorRemove)
        {

            if (Intersect.Int32Value)
            {
                Intersect.UpdateNonce();
                return;
            }

            string before = Intersect.RoundingNeeded();
            if (!Intersect.UpdateNonce()) return;
            while (!Intersect.IsWhiteSpace(before))
            {
                string name = Intersect.DefineType();
                switch (name)
                {
                    case "border":
                        // Borders here are read with null for both model values that HeaderCulture
                        // passes, and each result goes to TargetObject.EndUpdate.
                        AccessorRemove.TargetObject.EndUpdate(TypeMapMapper.CompareAlias(Intersect, null, null));
                        break;

                    default:
                        Intersect.WriteToTargets();
                        break;
                }
            }
        }

        internal void GetJobDetail(AsyncTagger Venues, QueryScript Checkin)
        {
            IList<string> objs = Intersect.ArrayLong(TrimToByte.Secondary);
            // Runs only when ArrayLong(TrimToByte.Secondary) returns exactly one entry. A null
            // list, an empty list or several entries read nothing.
            if (objs != null && objs.Count == 1)
            {
                ReduceBigInt(Venues, Checkin, objs[0]);
            }
        }

        private void ReduceBigInt(AsyncTagger EncodedMacKey, QueryScript XrdsAutoAnswer, String FriendId)
        {
            Intersect.AddImpl();
            Intersect.RenderChildren(FriendId, TrimToByte.Scheduled);
            while (Intersect.UpdateNonce())
            {
                string name = Intersect.DefineType();
                switch (name)
                {
                    // Only singleXmlCells is read, into the sheet's CommonDocPaths; the bracket
                    // around the loop matches TestOneClause.
                    case "singleXmlCells":
                        AddPutRoute(EncodedMacKey, XrdsAutoAnswer.CommonDocPaths);
                        break;

                    default:
                        Intersect.WriteToTargets();
                        break;
                }
            }
            Intersect.SetFontFamily();
        }

        private void AddPutRoute(AsyncTagger DialogType, SpritedCss IsSentinel)
        {
            // GetAlias() is stored before the empty check, so MustInherit is set even when there
            // are no children.
            IsSentinel.MustInherit = Intersect.GetAlias();

            if (Intersect.Int32Value)
            {
                Intersect.UpdateNonce();
                return;
            }

            string before = Intersect.RoundingNeeded();
            if (!Intersect.UpdateNonce()) return;
            while (!Intersect.IsWhiteSpace(before))
            {
                // Each pass gets a new KVPair from GDCTest1 and lets StartThread read the current
                // child into it. StartThread consumes that child, which is what moves this loop
                // forward.
                KVPair GetJailBreaker = IsSentinel.GDCTest1();
                StartThread(DialogType, GetJailBreaker);
            }
        }

        private void StartThread(AsyncTagger EllipseOffset, KVPair IsInNativeCode)
        {
            IsInNativeCode.ReconnInfo = Intersect.RequestAsync();
            IsInNativeCode.Direct = Intersect.GetAlias();

            // Of the collected entries, only "r" and "id" are used. "r" becomes a TCellAddress.
            // "id" is parsed with the invariant culture, stored and passed to IpBoth.EndDocument.
            // Convert.ToInt32 throws FormatException for non-numeric text and OverflowException
            // outside the Int32 range.
            foreach (OrderDTO att in IsInNativeCode.Direct)
            {
                if (att.ConversionDict == "r")
                    IsInNativeCode.StartElement = new TCellAddress(att.FAccurate);
                else if (att.ConversionDict == "id")
                {
                    IsInNativeCode.PreJitDeny = Convert.ToInt32(att.FAccurate, CultureInfo.InvariantCulture);
                    EllipseOffset.IpBoth.EndDocument(IsInNativeCode.PreJitDeny);
                }
            }

            if (Intersect.Int32Value)
            {
                Intersect.UpdateNonce();
                return;
            }

            string before = Intersect.RoundingNeeded();
            if (!Intersect.UpdateNonce()) return;
            while (!Intersect.IsWhiteSpace(before))
            {
                // Each remaining child is taken whole by WriteToTargets and added through Chained,
                // in input order.
                IsInNativeCode.Chained(Intersect.WriteToTargets());
            }
        }

        /// <summary>
        /// Reads a sheet xml string and adds the sheet to the list passed as parameter.
        /// </summary>
        internal void BindTake(string CorArrayValue, FragmentData EqualsSign, AsyncTagger ILOffset)
        {
            // A null string is reported through BinaryGcd with ErrExcelInvalid.
            if (CorArrayValue == null)
                PartialInvoker.BinaryGcd(XlsErr.ErrExcelInvalid);

            QueryScript DeepCopy = null;
            // AllExMenu collects results from the sheet reader and is used after parsing by
            // AddGotoOrigin, EmitCheck, HasBodyData and EndResize.
            FlexCel.Core.FadeFunction AllExMenu = new FlexCel.Core.FadeFunction();

            // A blank or whitespace-only string yields an empty BaseSource sheet with a new Guid.
            // No parsing is done and the three id-linked readers are skipped, but the steps after
            // this block still run.
            if (CorArrayValue.Trim().Length == 0)
            {
                DeepCopy = EqualsSign[EqualsSign.CanTemplate(new BaseSource(ILOffset, false, false, Guid.NewGuid()))];
            }
            else
            {
                Intersect.ParseNew(CorArrayValue);
                while (Intersect.UpdateNonce())
                {
                    string name = Intersect.DefineType();
                    switch (name)
                    {
                        case "chartsheet":
                            // A chartsheet uses a TgaHeader source with an extra false flag, and
                            // GetSessions is called on it before the shared sheet reader runs.
                            DeepCopy = EqualsSign[EqualsSign.CanTemplate(new FlexCel.Core.TgaHeader(ILOffset, false, false, false, Guid.NewGuid()))];
                            DeepCopy.GetSessions();
                            IsIPv6Loopback(DeepCopy, EqualsSign.TokensList, AllExMenu);
                            break;
                        case "worksheet":
                            DeepCopy = EqualsSign[EqualsSign.CanTemplate(new BaseSource(ILOffset, false, false, Guid.NewGuid()))];
                            IsIPv6Loopback(DeepCopy, EqualsSign.TokensList, AllExMenu);
                            // After a worksheet is read, when Timestamps is set and its
                            // PrimaryColor is true, the method returns at once, skipping the
                            // id-linked readers and every later step.
                            if (Timestamps != null && Timestamps.PrimaryColor) return;
                            break;
                        case "dialogsheet":
                            DeepCopy = EqualsSign[EqualsSign.CanTemplate(new BaseSource(ILOffset, false, false, Guid.NewGuid()))];
                            // A dialogsheet starts as a BaseSource sheet, with three flags set
                            // before the shared reader runs.
                            DeepCopy.EmptyDefaults.DateFormats.NoData = true;
                            DeepCopy.CurrentSchema.RoundtripKind = false;
                            DeepCopy.CurrentSchema.FRAMEDATA = true;
                            IsIPv6Loopback(DeepCopy, EqualsSign.TokensList, AllExMenu);
                            break;
                        default:
                            // For other roots, the name from RequestAsync equal to macrosheet, or
                            // the namespace from RenewLeaseImpl equal to the given URI, selects a
                            // FakeBehavior sheet read by IsIPv6Loopback. Anything else becomes an
                            // Invocation read by PopOnBigWorks.
                            if (Intersect.RequestAsync() == "macrosheet" || Intersect.RenewLeaseImpl() == "http://schemas.microsoft.com/office/excel/2006/main")
                            {
                                DeepCopy = EqualsSign[EqualsSign.CanTemplate(new FakeBehavior(ILOffset, false, false, Guid.NewGuid()))];
                                IsIPv6Loopback(DeepCopy, EqualsSign.TokensList, AllExMenu);
                                break;
                            }
                            else
                            {
                                DeepCopy = EqualsSign[EqualsSign.CanTemplate(new Invocation(ILOffset, false, false, Guid.NewGuid()))];
                                PopOnBigWorks((Invocation)DeepCopy);
                                break;
                            }
                    }
                }
                // The three id-linked readers run in this fixed order on the sheet chosen by the
                // root element.
                SetHotkey(ILOffset, DeepCopy);
                GetPayLoad(DeepCopy);
                GetJobDetail(ILOffset, DeepCopy);
            }

            AddGotoOrigin(DeepCopy.SignedVersion, AllExMenu.Defined);

            TextNode TableEnds = new TextNode();
            // TableEnds starts empty, is filled by EmitCheck, and is then read by DumpApiDocs and
            // HasBodyData.
            EmitCheck(AllExMenu.AutoShowFrame, EqualsSign.TokensList, DeepCopy, AllExMenu, TableEnds);

            // DumpApiDocs runs at most once. When TrimToByte.YieldBlock is true it runs here,
            // before HasBodyData and EndResize. When it is false it runs only at the end, and only
            // if TableEnds has entries, so with YieldBlock false and TableEnds empty it is never
            // called.
            if (TrimToByte.YieldBlock)
                DumpApiDocs(DeepCopy, TableEnds);

            HasBodyData(AllExMenu, DeepCopy, EqualsSign.TokensList, TableEnds);
            EndResize(AllExMenu, DeepCopy, EqualsSign.TokensList);

            if (TableEnds.Count > 0 && !TrimToByte.YieldBlock)
                DumpApiDocs(DeepCopy, TableEnds);
        }
    }
}
