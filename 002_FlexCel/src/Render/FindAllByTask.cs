/*
 * Draws spreadsheet drawing objects (shapes, comments, form controls and embedded charts) onto an
 * IFlxGraphics canvas, and can also render a single object to a standalone image or SVG document.
 * An instance keeps the file, canvas, scale factor, hide flags and a table of comment records
 * keyed by object id. ParsePaths walks a list of shapes and runs TestRange in several passes per
 * shape, told apart by a shared BirthDate mode. TestRange places each shape with IsReachable,
 * applies rotation and flip transforms, picks a per-type drawing call through AddNamespace,
 * TestValues, ModelDirective or SelectMany, recurses into group children and draws text with
 * IListRemoveAt. Graphics state and transforms are pushed and popped in try/finally pairs that
 * must stay matched. The static Tokenize and OnAnyFailure size their output through BindGetMember,
 * which folds rotation and shadows into a bounding box, then build a fresh instance to draw into
 * it.
 */
using System;
using FlexCel.Core;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Xml;

#nullable enable


namespace FlexCel.Render
{
    /// <summary>
    /// An instance is bound to one canvas and one file; WriteOid re-enters ParsePaths on the same
    /// instance to draw chart contents, so all fields are shared by nested calls.
    /// </summary>
    internal class FindAllByTask
    {
        /// <summary>
        /// Handed to the list, combo, spinner and scroll-bar renderers and to
        /// PluginFixture.RequestImage; Tokenize and OnAnyFailure create it in a using block and
        /// dispose it once drawing ends.
        /// </summary>
        [FlexCel.Core.Borrower]
        private readonly OAuthReporting PendingSend;
        /// <summary>
        /// The workbook being drawn; read for PrintComments, theme fonts and hyperlinks, and passed
        /// to each shape renderer.
        /// </summary>
        [FlexCel.Core.Borrower]
        private readonly ExcelFile TwoFactorApp;
        /// <summary>
        /// Target canvas; every SaveState/RestoreState and SaveTransform/ResetTransform in this
        /// class goes to it, so the pairs must stay balanced across all passes and recursion.
        /// </summary>
        private readonly IFlxGraphics DwBuild;
        /// <summary>
        /// Scale factor applied to ShapeOptions distances (shadow offsets, text margins) after they
        /// are divided by 12700, and to the Label padding in SelectMany.
        /// </summary>
        private readonly double GeneralUpper;
        /// <summary>
        /// Hide flags: Images makes ParsePaths draw nothing at all, Hyperlynks stops links being
        /// added in the main pass.
        /// </summary>
        private readonly THidePrintObjects Ldnull;
        private readonly bool ProviderName;
        private readonly bool AllTypeMaps;
        private readonly bool RightParen;
        /// <summary>
        /// Converts a cell-anchored TClientAnchor into a rectangle (FileDelete) and supplies the
        /// value GetIdMember needs (ValidateUrl); also handed to the list and scroll controls.
        /// </summary>
        private readonly Conference SplitSeparator;
        /// <summary>
        /// Document bounds passed to every AsymmetricJson renderer built in AddNamespace.
        /// </summary>
        private readonly TUIRectangle Compatibles;
        /// <summary>
        /// Comment records keyed by drawing object id, filled by ReleaseChunk; TestRead takes
        /// comment text from it and GetIdMember its stored values.
        /// </summary>
        private readonly Dictionary<int, QualifiedType> ExtraMembers;

        /// <summary>
        /// When commentTable is null a new table is built from layoutFile, so it stays empty unless
        /// the file prints comments as displayed; a table passed in is used as is and not rebuilt
        /// here.
        /// </summary>
        internal FindAllByTask(ExcelFile layoutFile, IFlxGraphics graphics, OAuthReporting cg, double docScaleFactor, THidePrintObjects hide, bool renderForPrinter, bool includeExtraAsHiddenText, Conference confConverter, TUIRectangle documentBounds, Dictionary<int, QualifiedType>? commentTable)
        {
            TwoFactorApp = layoutFile;
            DwBuild = graphics;
            PendingSend = cg;
            GeneralUpper = docScaleFactor;
            Ldnull = hide;
            ProviderName = renderForPrinter;
            AllTypeMaps = includeExtraAsHiddenText;
            // Black-and-white printing is taken from the file rather than a parameter and passed
            // on to every shape renderer.
            RightParen = layoutFile.PrintBlackAndWhite;
            SplitSeparator = confConverter;
            Compatibles = documentBounds;
            if (commentTable == null)
            {
                ExtraMembers = new();
                ReleaseChunk(layoutFile, ExtraMembers);
            }
            else
                ExtraMembers = commentTable;
        }

        #region Angle calc
        /// <summary>
        /// Normalises the angle into [0, 360) and, for angles in [45,135) or [225,315), swaps width
        /// and height about the rectangle centre, returning true when it did. Example: X 0, Y 0, W
        /// 100, H 40 at -90 becomes 270; the centre is (50,20), so the result is X 30, Y -30, W 40,
        /// H 100. When GetJsonPath later rotates this box about the same centre by the shape angle,
        /// its drawn footprint lines up with the original 100 by 40 box.
        /// </summary>
        private static bool CompareType(ref TUIRectangle Bodychassis, double SaveAll)
        {
            // The loop lifts negative angles into range first because C# % keeps the dividend's
            // sign; e.g. -450 becomes -90 and then 270.
            while (SaveAll < 0) { SaveAll += 360;}
            SaveAll %= 360;
            if ((SaveAll >= 45 && SaveAll < 135) || (SaveAll >= 225 && SaveAll < 315))
            {
                // Centre and half-sizes are taken before any field is overwritten, since the new
                // corner depends on the old width and height.
                var x = Bodychassis.X + Bodychassis.Width / 2;
                var y = Bodychassis.Y + Bodychassis.Height / 2;
                var w = Bodychassis.Width / 2;
                var h = Bodychassis.Height / 2;
                Bodychassis.X = x - h;
                Bodychassis.Y = y - w;
                var z = Bodychassis.Width;
                Bodychassis.Width = Bodychassis.Height;
                Bodychassis.Height = z;
                return true;
            }
            return false;
        }
        #endregion Angle calc
        #region Business methods

        /// <summary>
        /// Computes the rectangle of an anchor inside IsDisposed, then narrows it by the anchor's
        /// child mapping (CalcChildRect) and applies the near-right-angle swap of CompareType for
        /// Concierge. Returns false, leaving SchedulerType empty, only when a cell-anchored object
        /// lies wholly outside Boolean2; chart-coordinate anchors return true.
        /// </summary>
        private bool AskToCancel(TClientAnchor TrueBool, TChildAnchor? AsBoolean, TXlsCellRange? Boolean2, TUIRectangle IsDisposed, double Concierge, out TUIRectangle SchedulerType)
        {
            SchedulerType = TUIRectangle.Empty;
            var a = TrueBool;
            // Chart-coordinate anchors are placed as fractions of IsDisposed instead of through
            // cells, so no range test applies to them.
            if (a.ChartCoords)
            {
                // A child anchor supplies fractions directly: with Left 10, Width 200 and Dx1 0.25
                // the left edge is 10 + 50 = 60.
                if (AsBoolean is not null)
                {
                    SchedulerType = TUIRectangle.FromLTRB(
                        IsDisposed.Left + IsDisposed.Width * AsBoolean.Dx1,
                        IsDisposed.Top + IsDisposed.Height * AsBoolean.Dy1,
                        IsDisposed.Left + IsDisposed.Width * AsBoolean.Dx2,
                        IsDisposed.Top + IsDisposed.Height * AsBoolean.Dy2);
                }
                else
                {
                    // Without one, the column and row fields are taken as parts of 4000; Col1 1000
                    // with Left 10 and Width 200 also gives 60.
                    SchedulerType = TUIRectangle.FromLTRB(
                        IsDisposed.Left + IsDisposed.Width * a.Col1 / 4000,
                        IsDisposed.Top + IsDisposed.Height * a.Row1 / 4000,
                        IsDisposed.Left + IsDisposed.Width * a.Col2 / 4000,
                        IsDisposed.Top + IsDisposed.Height * a.Row2 / 4000);
                }
            }
            else
            {
                //Test offsets. If out of range, do not even calculate the coordinates to make it faster.
                var Boolean3 = Boolean2!;
                // Example: an anchor starting at column 12 against a range ending at column 10 is
                // rejected before any coordinates are worked out.
                if (a.Col1 > Boolean3.Right || a.Row1 > Boolean3.Bottom) return false;
                if (a.Col2 < Boolean3.Left || a.Row2 < Boolean3.Top) return false;

                // FileDelete places the cell anchor within IsDisposed; the child mapping and
                // rotation swap below apply to its result as well.
                SchedulerType = SplitSeparator.FileDelete(Boolean3, IsDisposed, a);
            }

            // CalcChildRect runs on both branches, before the rotation swap, so the swap acts on
            // the final box.
            SchedulerType = TrueBool.CalcChildRect(SchedulerType);
            CompareType(ref SchedulerType, Concierge);
            return true;
        }

        /// <summary>
        /// Draws each eligible shape in shapesToRender inside its own tagged content block.
        /// Tokenize and OnAnyFailure call it twice, with drawBackground false and true: through
        /// Overflow, ordinary shapes are drawn only when it is false and comments only when it is
        /// true. Per shape, TestRange runs a main pass, one or two shadow passes and a final
        /// ShowHelpJson pass; the graphics state the main pass saved is restored before that final
        /// pass.
        /// </summary>
        public void ParsePaths(IEmbeddedObjects objectList, GatherVisitor shapesToRender, TXlsCellRange range, TUIRectangle visibleRect, TUIRectangle clippedClientRectangle, bool includeHidden, bool drawBackground)
        {
            // Hiding images suppresses every drawing object here, comments and charts included,
            // not only pictures.
            if ((Ldnull & THidePrintObjects.Images) != 0) return;
            for (int i = 0; i < shapesToRender.PrevSibling; i++)
            {
                TShapeProperties sp = shapesToRender[i];
                // RemoteUrl carries the object index the caller stored (WriteOid, Tokenize and
                // OnAnyFailure set it) and is passed to TestRange as the object id.
                int ShapeId = sp.RemoteUrl;
                TUIRectangle cr = sp.NamespaceToken == null ? clippedClientRectangle : visibleRect; //Clipped client rectangle is relative to -999,-999. Might be in an overlay.
                // Skipped: shapes that aren't printable unless includeHidden is set, invisible
                // shapes, and shapes Overflow rejects for this pass.
                if (!(sp.IsPrintable || includeHidden) || !sp.Visible || !Overflow(sp, drawBackground)) continue;
                // Charts get their own tag kind; every other object type shares one.
                var list = Benefits(sp.ObjectType);
                DwBuild.TagContentBegin(list, sp.GetAlternateText());
                // Links are only requested in the main pass, and only when the hide flags leave
                // hyperlinks on.
                var serializable = (Ldnull & THidePrintObjects.Hyperlynks) == 0;
                // Boolean2 comes back true when the main pass saved graphics state for Exclude
                // clipping, telling the finally to restore it; SaveAll stays false because the
                // later passes use None clipping, which never saves.
                bool Boolean2 = false;
                bool SaveAll = false;
                try
                {
                    // One BirthDate is shared by the main and shadow passes; TestRange may switch
                    // its mode to EofReached for an obscured shadow, and that change then carries
                    // into the next shadow pass that reuses it.
                    var Payment = new BirthDate(ConnectionMode.EofReached, 1);
                    TestRange(objectList, ShapeId, sp, range, cr, Payment, TClippingStyle.Exclude, TUIRectangle.Empty, false, ref Boolean2, includeHidden, serializable);
                    // With HueDelta, TestRange places only shapes that have a shadow and shifts
                    // them by TestVarType, using ThisCall as the shadow index.
                    Payment.HttpPrefixes = ConnectionMode.HueDelta;

                    // Shapes without ShapeOptions keep Stderr and so get a single shadow pass.
                    IntegralSet type = IntegralSet.Stderr;
                    if (sp.ShapeOptions != null)
                        type = (IntegralSet)(int)sp.ShapeOptions.AsLong(TShapeOption.shadowType, 0);

                    // These two shadow types draw the second shadow first; ThisCall 2 makes
                    // TestVarType read the second offsets.
                    if (type == IntegralSet.QueryBuilder || type == IntegralSet.EventCalls)
                    {
                        Payment.ThisCall = 2;
                        TestRange(objectList, ShapeId, sp, range, cr, Payment, TClippingStyle.None, TUIRectangle.Empty, false, ref SaveAll, includeHidden, false);
                    }
                    Payment.ThisCall = 1;
                    TestRange(objectList, ShapeId, sp, range, cr, Payment, TClippingStyle.None, TUIRectangle.Empty, false, ref SaveAll, includeHidden, false);
                }
                finally
                {
                    // Restores only the state saved by the main pass, and does so before the final
                    // pass runs.
                    if (Boolean2)
                    DwBuild.RestoreState();
                }

                // Hyperlinks are added by the main pass. This last pass is given false, so
                // it adds no links.
                TestRange(objectList, ShapeId, sp, range, cr, new(ConnectionMode.ShowHelpJson, 1), TClippingStyle.None, TUIRectangle.Empty, false, ref SaveAll, includeHidden, false);


                DwBuild.TagContentEnd();

            }
        }

        /// <summary>
        /// Decides whether a shape belongs to the current pass. Non-comments pass when CountChanged
        /// is false; comments pass only when it is true and the file prints comments as displayed,
        /// so a comment in a file with any other PrintComments setting is never drawn here.
        /// </summary>
        private bool Overflow(TShapeProperties Beaker, bool CountChanged)
        {
            if (Beaker.ObjectType != TObjectType.Comment) return !CountChanged;

            if (!CountChanged)
            {
                return false;
            }
            if (TwoFactorApp.PrintComments != TPrintComments.AsDisplayed)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Chart objects get HEADER as their tag kind; every other type gets ClipType.
        /// </summary>
        private static MockDbFactory Benefits(TObjectType Charset)
        {
            switch (Charset)
            {
                case TObjectType.Chart:
                    return MockDbFactory.HEADER;
            }

            return MockDbFactory.ClipType;
        }

        /// <summary>
        /// Works out a shape's rectangle, rotation and transform needs. Rotation is read with
        /// As1616 and negated when exactly one flip is set: 30 with FlipH only gives -30, with both
        /// flips it stays 30. A shape without an anchor yields DeviceType false and default
        /// outputs. Inside a group (OnErrorHook true) the rectangle is the group frame Bookmarks
        /// mapped through the shape's anchor; otherwise AskToCancel places it and may reject it.
        /// PossiblyEmpty reports a non-zero rotation and DelaySign any flip, both only when the
        /// shape was placed.
        /// </summary>
        private void IsReachable(TXlsCellRange? Chunks, TUIRectangle Statements, TShapeProperties IsTryCast, TUIRectangle Bookmarks, bool OnErrorHook, out TUIRectangle DataDirectory, out double OutputCache, out bool DeviceType, out bool PossiblyEmpty, out bool DelaySign)
        {
            PossiblyEmpty = false;
            DelaySign = false;
            DataDirectory = default;
            OutputCache = 0;
            if (IsTryCast.ShapeOptions != null)
            {
                OutputCache = IsTryCast.ShapeOptions.As1616(TShapeOption.Rotation, 0);
                if (IsTryCast.FlipH ^ IsTryCast.FlipV)
                {
                    OutputCache = -OutputCache;
                }
            }

            DeviceType = false;
            // DeviceType is the "can render" result handed back to TestRange; it stays false when
            // there's no anchor.
            if (IsTryCast.Anchor != null)
            {
                if (OnErrorHook)
                {
                    DeviceType = true;
                    DataDirectory = Bookmarks;
                    DataDirectory = IsTryCast.Anchor.CalcChildRect(DataDirectory);
                    // Group children get the same near-right-angle swap as top-level shapes.
                    CompareType(ref DataDirectory, OutputCache);
                }
                else
                    DeviceType = AskToCancel(IsTryCast.Anchor, IsTryCast.NamespaceToken, Chunks, Statements, OutputCache, out DataDirectory);
            }

            if (DeviceType)
            {
                if (OutputCache != 0)
                {
                    PossiblyEmpty = true;
                }

                if (IsTryCast.FlipH || IsTryCast.FlipV)
                {
                    DelaySign = true;
                }
            }


        }

        /// <summary>
        /// Pushes a transform with SaveTransform, then rotates by -TitleCaps and flips about the
        /// rectangle centre; the caller must pop it with ResetTransform, which TestRange does in
        /// finally blocks. Flips map to scale (-1,-1) for both, (-1,1) for horizontal only and
        /// (1,-1) for vertical only. The push happens even when neither rotation nor flip applies.
        /// </summary>
        private void GetJsonPath(TUIRectangle VirtualPaths, double TitleCaps, bool GlobalId, bool UnderlyingName){
            DwBuild.SaveTransform();
            var midx = (VirtualPaths.Left + VirtualPaths.Right) / 2;
            var midy = (VirtualPaths.Top + VirtualPaths.Bottom) / 2;
            if (TitleCaps != 0)
            {
                DwBuild.Rotate(midx, midy, -TitleCaps);
            }
            if (GlobalId)
            {
                if (UnderlyingName)
                {
                    DwBuild.Scale(midx, midy, -1, -1);
                }
                else
                {

                    DwBuild.Scale(midx, midy, -1, 1);
                }
                
            }
            else
            {
                if (UnderlyingName)
                {
                    DwBuild.Scale(midx, midy, 1, -1);
                }
            }

        }

        /// <summary>
        /// Maps all four corners through the canvas's current transform and returns their
        /// axis-aligned bounding box, so a link on a rotated or flipped shape covers the whole
        /// drawn footprint in the coordinates Transform returns.
        /// </summary>
        private static TUIRectangle ReadRandomJson(TUIRectangle DocumentLength, IFlxGraphics Updated)
        {
            var Sort = Updated.Transform(new TPointF(DocumentLength.Left, DocumentLength.Top));
            var Filtered = Updated.Transform(new TPointF(DocumentLength.Right, DocumentLength.Top));
            var Exists = Updated.Transform(new TPointF(DocumentLength.Left, DocumentLength.Bottom));
            var IsUnset = Updated.Transform(new TPointF(DocumentLength.Right, DocumentLength.Bottom));
            var HmacProvider = Math.Min(Math.Min(Math.Min(Sort.X, Filtered.X), Exists.X), IsUnset.X);
            var JoinKeyword = Math.Max(Math.Max(Math.Max(Sort.X, Filtered.X), Exists.X), IsUnset.X);
            var SmartInterior = Math.Min(Math.Min(Math.Min(Sort.Y, Filtered.Y), Exists.Y), IsUnset.Y);
            var ServerVariable = Math.Max(Math.Max(Math.Max(Sort.Y, Filtered.Y), Exists.Y), IsUnset.Y);
            return TUIRectangle.FromLTRB(HmacProvider, SmartInterior, JoinKeyword, ServerVariable);
        }
        /// <summary>
        /// Moves and resizes a shape rectangle to where its shadow falls. Collections is the shadow
        /// index: 2 selects the second offsets for the two double-shadow types, which default to
        /// the negated first offsets. UnsafeToken scales distances after they are divided by 12700;
        /// WithStatusCode passes 1 when sizing images.
        /// </summary>
        internal static void TestVarType(double UnsafeToken, TShapeProperties Scheme, ref TUIRectangle LogOnType, int Collections)
        {
            var type = (IntegralSet)(int)Scheme.ShapeOptions.AsLong(TShapeOption.shadowType, 0);

            // An outer shadow effect takes precedence over the ShapeOptions shadow settings.
            if (Scheme.ShapeEffects != null && Scheme.ShapeEffects.HasOuterShadowEffect())
            {
                #region New shadow
                var dir = Scheme.ShapeEffects.Properties.EffectLst.OuterShadow.Direction;
                // Distance is divided by 12700 before scaling, the same conversion the
                // ShapeOptions offsets get below.
                var dist = Scheme.ShapeEffects.Properties.EffectLst.OuterShadow.Distance / 12700;
                var scx = Scheme.ShapeEffects.Properties.EffectLst.OuterShadow.HorizontalScalingFactor;
                var scy = Scheme.ShapeEffects.Properties.EffectLst.OuterShadow.VerticalScalingFactor;
                // Direction is in degrees; the scaling term keeps the shadow centred, e.g. Width
                // 100 with scx 0.8 adds 10 to X on top of the offset and leaves Width 80.
                LogOnType.X += Math.Cos(dir * Math.PI / 180) * dist * UnsafeToken + (1 - scx) * LogOnType.Width / 2;
                LogOnType.Y += Math.Sin(dir * Math.PI / 180) * dist * UnsafeToken + (1 - scy) * LogOnType.Height / 2;
                LogOnType.Width *= scx;
                LogOnType.Height *= scy;
                #endregion New shadow
            }
            else
            {
                #region Old shadow
                int shOffsetX, shOffsetY;
                // The default offsets are 25400 each, which is 2 after dividing by 12700 and
                // before scaling.
                shOffsetX = (int)Scheme.ShapeOptions.AsSignedLong(TShapeOption.shadowOffsetX, 25400);
                shOffsetY = (int)Scheme.ShapeOptions.AsSignedLong(TShapeOption.shadowOffsetY, 25400);

                if (Collections == 2)
                {
                    if (type == IntegralSet.QueryBuilder || type == IntegralSet.EventCalls)
                    {
                        // With no second offsets stored, the second shadow mirrors the first: an
                        // offset of 25400 becomes -25400.
                        shOffsetX = (int)Scheme.ShapeOptions.AsSignedLong(TShapeOption.shadowSecondOffsetX, -shOffsetX);
                        shOffsetY = (int)Scheme.ShapeOptions.AsSignedLong(TShapeOption.shadowSecondOffsetY, -shOffsetY);
                    }
                }

                // For this type the shadow is also scaled; unless the origin on an axis is -0.5,
                // the offset grows by the size lost to scaling, e.g. Width 100 at scale 0.5 adds
                // 50 to X.
                if (type == IntegralSet.ImageHelper)
                {
                    double shScaleX = Scheme.ShapeOptions.As1616(TShapeOption.shadowScaleXToX, 1);
                    double shScaleY = Scheme.ShapeOptions.As1616(TShapeOption.shadowScaleYToY, 1);

                    double shOffx = shOffsetX / 12700.0 * UnsafeToken;
                    double shOffy = shOffsetY / 12700.0 * UnsafeToken;
                    if (Scheme.ShapeOptions.As1616(TShapeOption.shadowOriginX, 0) != -0.5) //not centered
                    {
                        shOffx += LogOnType.Width * (1 - shScaleX);
                    }

                    if (Scheme.ShapeOptions.As1616(TShapeOption.shadowOriginY, 0) != -0.5) //not centered
                    {
                        shOffy += LogOnType.Height * (1 - shScaleY);
                    }
                    LogOnType.X += shOffx;
                    LogOnType.Y += shOffy;
                    LogOnType.Width *= shScaleX;
                    LogOnType.Height *= shScaleY;
                }
                else
                {
                    // Other shadow types only shift the rectangle; its size stays the same.
                    LogOnType.X += (shOffsetX / 12700.0) * UnsafeToken;
                    LogOnType.Y += (shOffsetY / 12700.0) * UnsafeToken;
                }
                #endregion Old shadow
            }
        }
        #endregion Business methods
        #region Calculate shape positions
        /// <summary>
        /// Draws one shape and then its children for one pass of ParsePaths. The BirthDate mode
        /// decides the work: in EofReached mode the rectangle is always computed and links and text
        /// may be emitted; in other modes only shadowed shapes are placed, shifted by TestVarType.
        /// EqualsKeyword is passed by ref through the recursion, so SaveState runs at most once per
        /// chain and ParsePaths restores it. Relation and Optimisation carry a group frame down to
        /// children placed inside a group.
        /// </summary>
        private void TestRange(IEmbeddedObjects Tasklist, int IntoVariable, TShapeProperties IsManaged, TXlsCellRange? RouteParam, TUIRectangle HasChildNodes, BirthDate Standalone, TClippingStyle FloatValue, TUIRectangle Relation, bool Optimisation, ref bool EqualsKeyword, bool Nonces, bool HasOperators)
        {
            TUIRectangle CreateThreadLocalCommValues = new(0, 0, 0, 0);
            var canRender = false;
            double cm = 0;
            bool doTransform = false;
            bool clipping = true;

            // Outside the main mode, shapes without a shadow leave canRender false, so nothing of
            // the shape itself is drawn, though its children are still visited.
            if (Standalone.HttpPrefixes == ConnectionMode.EofReached || IsManaged.HasShadow())
            {
                IsReachable(RouteParam ?? null, HasChildNodes, IsManaged, Relation, Optimisation, out CreateThreadLocalCommValues, out cm, out canRender, out doTransform, out _);
            }

            // Shadow passes with None clipping move the rectangle to the shadow position before
            // drawing.
            if (canRender && Standalone.HttpPrefixes != ConnectionMode.EofReached)
            {
                if (FloatValue == TClippingStyle.None)
                {
                    TestVarType(GeneralUpper, IsManaged, ref CreateThreadLocalCommValues, Standalone.ThisCall);
                }
                // An obscured shadow switches the shared mode to EofReached, so the rest of this
                // call behaves like the main pass (text included); otherwise only passes with None
                // clipping draw.
                if (IsManaged.ShapeOptions != null && GetOccurrences(IsManaged))
                {
                    Standalone.HttpPrefixes = ConnectionMode.EofReached;
                }
                else
                {
                    clipping = FloatValue == TClippingStyle.None;
                }
            }
            // Only rotation is applied to the shape itself; the flip result of IsReachable is
            // discarded above and not used for this transform.
            if (doTransform)
            {
                GetJsonPath(CreateThreadLocalCommValues, cm, false, false);
            }

            // GlobalId starts as the shape rectangle and is replaced by the text area a renderer
            // returns; text is later drawn in it.
            TUIRectangle GlobalId = CreateThreadLocalCommValues;

            try
            {
                if (canRender && clipping)
                {
                    #region if can render
                    // Only clipped passes save state, and only the first one in the chain, which
                    // reports back through EqualsKeyword.
                    if (!EqualsKeyword && FloatValue != TClippingStyle.None)
                    {
                        EqualsKeyword = true;
                        DwBuild.SaveState();
                    }

                    // Shape types numbered 136 to 175 get an extra FakePolicy4 step before the
                    // normal rendering below; IListRemoveAt skips text for the same range.
                    if ((int)IsManaged.ShapeType >= 136 && (int)IsManaged.ShapeType <= 175)
                    {
                        var Beaker = new FakePolicy4(DwBuild, TwoFactorApp, IsManaged, Standalone, CreateThreadLocalCommValues, HasChildNodes, GeneralUpper, FloatValue, ProviderName, AllTypeMaps, RightParen);
                        Beaker.BeginAbortCopy();
                    }

                    // Shapes with Reputation set, other than pictures and host controls, are drawn
                    // by ProcessHelper, whose StartPayment result becomes the text area; all
                    // others go through the per-type tables in AddNamespace.
                    if (IsManaged.ShapeType != TShapeType.PictureFrame && IsManaged.ShapeType != TShapeType.HostControl && IsManaged.Reputation != null)
                    {
                        var OnChangedError = new ProcessHelper(DwBuild, TwoFactorApp, IsManaged, Standalone, CreateThreadLocalCommValues, HasChildNodes, GeneralUpper, FloatValue, ProviderName, AllTypeMaps, RightParen);
                        GlobalId = OnChangedError.StartPayment();
                    }
                    else
                    {
                        AddNamespace(Tasklist, IntoVariable, IsManaged, Standalone, FloatValue, Nonces, RouteParam, HasChildNodes, ref CreateThreadLocalCommValues, ref GlobalId);
                    }
                    // Links are added only when requested and in the main mode; current-workbook
                    // links and empty URLs are skipped.
                    if (HasOperators && Standalone.HttpPrefixes == ConnectionMode.EofReached)
                    {
                        THyperLink? NativeFile;
                        NativeFile = (THyperLink?)IsManaged.ShapeOptions.AsHyperLink(TwoFactorApp, TShapeOption.pihlShape, null);

                        if (NativeFile != null)
                        {
                            // The transformed bounds are used so the link area follows the
                            // rotation applied above.
                            TUIRectangle Validity = ReadRandomJson(CreateThreadLocalCommValues, DwBuild);
                            if (NativeFile.LinkType != THyperLinkType.CurrentWorkbook && NativeFile.FullUrl != null && NativeFile.FullUrl.Length > 0)
                            {
                                DwBuild.AddHyperlink(Validity.X, Validity.Y, Validity.Width, Validity.Height, NativeFile.FullUrl, NativeFile.Hint);
                            }
                        }
                    }

                    #endregion
                }
                // Children are visited in every pass, even when the group itself wasn't drawn.
                if (IsManaged.ChildrenCount > 0)
                {
                    TUIRectangle CountChanging;
                    bool IntProperty2 = false;
                    double Privacy = 0;
                    bool Navigate = false;
                    bool FileID = false;
                    try
                    {

                        // A first child of type Null acts as the group frame: its rectangle
                        // becomes Relation, Optimisation switches the remaining children to
                        // group-relative placement, and its rotation and flips are pushed as a
                        // transform shared by all of them.
                        if (IsManaged.ChildrenCount > 1 && IsManaged.Children(1).ShapeType == TShapeType.Null)
                        {
                            IsReachable(RouteParam ?? null, HasChildNodes, IsManaged.Children(1), Relation, Optimisation, out CountChanging, out Privacy, out IntProperty2, out Navigate, out FileID);
                            if (Navigate | FileID)
                            {
                                GetJsonPath(CountChanging, Privacy, IsManaged.Children(1).FlipH, IsManaged.Children(1).FlipV);
                            }
                            Relation = CountChanging;
                            Optimisation = true;
                        }
                        // Child 1 is never drawn, whether or not it served as the frame.
                        for (int i = 2; i <= IsManaged.ChildrenCount; i++)
                        {
                            TShapeProperties Strand = IsManaged.Children(i);
                            TestRange(Tasklist, IntoVariable, Strand, RouteParam, HasChildNodes, Standalone, FloatValue, Relation, Optimisation, ref EqualsKeyword, Nonces, HasOperators);
                        }
                    }
                    finally
                    {
                        // Pops the group transform pushed above; Navigate | FileID is the same
                        // test that pushed it.
                        if (Navigate | FileID)
                        {
                            DwBuild.ResetTransform();
                        }
                    }
                }
                // Text that rotates with the shape is drawn while the shape transform is still
                // applied.
                if (canRender && Standalone.HttpPrefixes == ConnectionMode.EofReached && IsManaged.RotateTextWithShape)
                {
                    IListRemoveAt(IsManaged, GlobalId);
                }

            }
            finally
            {
                // Pairs with the GetJsonPath push made when doTransform was set.
                if (doTransform)
                {
                    DwBuild.ResetTransform();
                }
            }
            if (canRender && Standalone.HttpPrefixes == ConnectionMode.EofReached && !IsManaged.RotateTextWithShape) //after transforms are reversed.
            {
                IListRemoveAt(IsManaged, GlobalId);
            }
            #endregion
        }

        /// <summary>
        /// Reads the fshadowObscured flag, false when absent; TestRange only calls this when
        /// ShapeOptions is non-null.
        /// </summary>
        private bool GetOccurrences(TShapeProperties Locality)
        {
            return Locality.ShapeOptions.AsBool(TShapeOption.fshadowObscured, false, 0);
        }

        /// <summary>
        /// Builds an AsymmetricJson renderer for the shape at Methodk, then draws it through
        /// TestValues, falling back to ModelDirective for any type that table doesn't list.
        /// FillText receives the renderer's text area, or keeps its value for types that return
        /// none.
        /// </summary>
        private void AddNamespace(IEmbeddedObjects IsBuffering, int Nester, TShapeProperties AsBsonValue, BirthDate MaximumLength, TClippingStyle PrimaryKeySql, bool PocoChild, TXlsCellRange? IsOnce, TUIRectangle CountChanging, ref TUIRectangle Methodk, ref TUIRectangle FillText)
        {
            var Irregularness = new AsymmetricJson(DwBuild, TwoFactorApp, AsBsonValue, MaximumLength, Methodk, Compatibles, GeneralUpper, PrimaryKeySql, ProviderName, AllTypeMaps, RightParen);

            if (TestValues(IsBuffering, Irregularness, Nester, PocoChild, IsOnce ?? null, CountChanging, ref FillText)) return;

            ModelDirective(IsBuffering, Irregularness, Nester, PocoChild, ref FillText);
        }
        #region New to 34
        /// <summary>
        /// Handles the first set of shape types and returns false only for types it doesn't list,
        /// so ModelDirective takes over. Most cases replace FileID with the bounds the renderer
        /// returns; pictures and the rectangle-like types leave it untouched, so their text uses
        /// the full shape rectangle. Several types share one renderer method and differ only in the
        /// number they pass.
        /// </summary>
        private bool TestValues(IEmbeddedObjects CreatedDate, AsymmetricJson ReadWindow, int ShortName, bool IntProperty2, TXlsCellRange? Privacy, TUIRectangle Navigate, ref TUIRectangle FileID)
        {
            switch(ReadWindow.TableEndpoint)
            {
                case TShapeType.PictureFrame:
                    {
                        var PropertyMap = ReadWindow;
                        // Pictures are drawn from the object list at index ShortName; no text area
                        // comes back.
                        PropertyMap.CredRead(CreatedDate, ShortName, true);
                        break;
                    }

                case TShapeType.Rectangle:
                case TShapeType.FlowChartProcess:
                case TShapeType.TextBox:
                    {
                        ReadWindow.TestIsString();
                        // Comments drawn as rectangles also go through GetIdMember.
                        if(ReadWindow.AcceptLanguage != null && ReadWindow.AcceptLanguage.ObjectType == TObjectType.Comment)
                        {
                            GetIdMember(Privacy, Navigate, ReadWindow);
                        }
                        break;
                    }

                case TShapeType.RoundRectangle:
                case TShapeType.FlowChartAlternateProcess:
                    {
                        var bounds = ReadWindow.BeginLoadState();
                        FileID = bounds;
                        break;
                    }

                case TShapeType.Ellipse:
                case TShapeType.FlowChartConnector:
                    {
                        TUIRectangle bounds = ReadWindow.CreateProvider();
                        FileID = bounds;
                        break;
                    }

                case TShapeType.IsocelesTriangle:
                case TShapeType.FlowChartExtract:
                    {
                        TUIRectangle bounds = ReadWindow.AddTags();
                        FileID = bounds;
                        break;
                    }

                case TShapeType.RightTriangle:
                    {
                        TUIRectangle bounds = ReadWindow.GetCalendar();
                        FileID = bounds;
                        break;
                    }

                case TShapeType.Line:
                case TShapeType.StraightConnector1:
                    {
                        TUIRectangle bounds = ReadWindow.RunUndo();
                        FileID = bounds;
                        break;
                    }

                case TShapeType.Diamond:
                case TShapeType.FlowChartDecision:
                    {
                        TUIRectangle bounds = ReadWindow.ReadForType();
                        FileID = bounds;
                        break;
                    }

                case TShapeType.Parallelogram:
                    {
                        TUIRectangle bounds = ReadWindow.ExecuteBatch(5400);
                        FileID = bounds;
                        break;
                    }

                case TShapeType.FlowChartInputOutput:
                    {
                        TUIRectangle bounds = ReadWindow.ExecuteBatch(4320);
                        FileID = bounds;
                        break;
                    }

                case TShapeType.Trapezoid:
                    {
                        TUIRectangle bounds = ReadWindow.AllChars3(5400, false);
                        FileID = bounds;
                        break;
                    }

                case TShapeType.FlowChartManualOperation:
                    {
                        TUIRectangle bounds = ReadWindow.AllChars3(4320, false);
                        FileID = bounds;
                        break;
                    }

                case TShapeType.Octagon:
                    {
                        TUIRectangle bounds = ReadWindow.AddSetting();
                        FileID = bounds;
                        break;
                    }

                case TShapeType.Hexagon:
                    {
                        TUIRectangle bounds = ReadWindow.ContainsAll(5400);
                        FileID = bounds;
                        break;
                    }

                case TShapeType.FlowChartPreparation:
                    {
                        TUIRectangle bounds = ReadWindow.ContainsAll(4320);
                        FileID = bounds;
                        break;
                    }

                case TShapeType.Pentagon:
                    {
                        TUIRectangle bounds = ReadWindow.OnInlineDouble();
                        FileID = bounds;
                        break;
                    }

                case TShapeType.Plus:
                    {
                        TUIRectangle bounds = ReadWindow.ToUnixTime();
                        FileID = bounds;
                        break;
                    }

                case TShapeType.Can:
                    {
                        TUIRectangle bounds = ReadWindow.HasAggregates(true);
                        FileID = bounds;
                        break;
                    }

                case TShapeType.FlowChartMagneticDisk:
                    {
                        TUIRectangle bounds = ReadWindow.HasAggregates(false);
                        FileID = bounds;
                        break;
                    }

                case TShapeType.Cube:
                    {
                        TUIRectangle bounds = ReadWindow.GetRuntimeMain();
                        FileID = bounds;
                        break;
                    }

                case TShapeType.Bevel:
                    {
                        TUIRectangle bounds = ReadWindow.DeleteFromAEL();
                        FileID = bounds;
                        break;
                    }

                case TShapeType.FoldedCorner:
                    {
                        TUIRectangle bounds = ReadWindow.CreateTables();
                        FileID = bounds;
                        break;
                    }

                case TShapeType.SmileyFace:
                    {
                        TUIRectangle bounds = ReadWindow.CustomRelator();
                        FileID = bounds;
                        break;
                    }

                case TShapeType.Donut:
                    {
                        TUIRectangle bounds = ReadWindow.AcquireReader();
                        FileID = bounds;
                        break;
                    }

                case TShapeType.NoSmoking:
                    {
                        TUIRectangle bounds = ReadWindow.RemoveKey();
                        FileID = bounds;
                        break;
                    }

                case TShapeType.Heart:
                    {
                        TUIRectangle bounds = ReadWindow.DoOneTimeSetUp();
                        FileID = bounds;
                        break;
                    }

                case TShapeType.LightningBolt:
                    {
                        TUIRectangle bounds = ReadWindow.EnforceMerge();
                        FileID = bounds;
                        break;
                    }

                case TShapeType.Sun:
                    {
                        TUIRectangle bounds = ReadWindow.GetCallSite();
                        FileID = bounds;
                        break;
                    }

                case TShapeType.Moon:
                    {
                        TUIRectangle bounds = ReadWindow.LoadLibrary();
                        FileID = bounds;
                        break;
                    }

                case TShapeType.Arc:
                    {
                        TUIRectangle bounds = ReadWindow.NameEquals();
                        FileID = bounds;
                        break;
                    }

                case TShapeType.BracketPair:
                    {
                        // Bracket pairs share the rounded-rectangle renderer.
                        TUIRectangle bounds = ReadWindow.BeginLoadState();
                        FileID = bounds;
                        break;
                    }

                case TShapeType.Plaque:
                    {
                        TUIRectangle bounds = ReadWindow.ParseJSONArray();
                        FileID = bounds;
                        break;
                    }

                default:
                    return false;
            }

            return true;

        }

        /// <summary>
        /// Acts only in the main pass and only for objects with a record in ExtraMembers. The
        /// record's stored values go with the range and rectangle to ValidateUrl; a null result
        /// ends the call, otherwise GetTop is called with the rectangle and that value.
        /// </summary>
        private void GetIdMember(TXlsCellRange? IsZeroInteger, TUIRectangle IsMultiline, AsymmetricJson FaqBlank)
        {
            if (FaqBlank.PrettyBody.HttpPrefixes != ConnectionMode.EofReached) return;
            if (ExtraMembers is null || !ExtraMembers.TryGetValue(FaqBlank.AcceptLanguage!.DumpRequest2, out var OAuth)) return;
            var Requests = SplitSeparator.ValidateUrl(IsZeroInteger, IsMultiline, OAuth.Scheduler, OAuth.CancelMessage);
            if (Requests is null) return;

            FaqBlank.GetTop(IsMultiline, Requests.Value);
        }

        /// <summary>
        /// Second table of shape types: callouts, arrows, stars and seals, flowchart shapes and
        /// host controls. Any type not listed falls to OperName, so every shape reaching here gets
        /// bounds in PInvokeInfo.
        /// </summary>
        private void ModelDirective(IEmbeddedObjects ToplevelTypes, AsymmetricJson Documentation, int PeopleList, bool Variance, ref TUIRectangle PInvokeInfo)
        {
            switch (Documentation.TableEndpoint)
            {
                case TShapeType.WedgeRectCallout:
                    {
                        TUIRectangle bounds = Documentation.UnsafeError(false);
                        PInvokeInfo = bounds;
                        break;
                    }

                case TShapeType.WedgeRRectCallout:
                    {
                        TUIRectangle bounds = Documentation.UnsafeError(true);
                        PInvokeInfo = bounds;
                        break;
                    }

                case TShapeType.WedgeEllipseCallout:
                    {
                        TUIRectangle bounds = Documentation.CreateProvider();
                        PInvokeInfo = bounds;
                        break;
                    }

                case TShapeType.Arrow:
                    {
                        TUIRectangle bounds = Documentation.EvaluateImage(false);
                        PInvokeInfo = bounds;
                        break;
                    }

                case TShapeType.LeftArrow:
                    {
                        TUIRectangle bounds = Documentation.EvaluateImage(true);
                        PInvokeInfo = bounds;
                        break;
                    }

                case TShapeType.UpArrow:
                    {
                        TUIRectangle bounds = Documentation.AddMember(true);
                        PInvokeInfo = bounds;
                        break;
                    }

                case TShapeType.DownArrow:
                    {
                        TUIRectangle bounds = Documentation.AddMember(false);
                        PInvokeInfo = bounds;
                        break;
                    }

                case TShapeType.LeftRightArrow:
                    {
                        TUIRectangle bounds = Documentation.CharArray();
                        PInvokeInfo = bounds;
                        break;
                    }

                case TShapeType.UpDownArrow:
                    {
                        TUIRectangle bounds = Documentation.SelectPerson();
                        PInvokeInfo = bounds;
                        break;
                    }

                case TShapeType.QuadArrow:
                case TShapeType.QuadArrowCallout:
                    {
                        TUIRectangle bounds = Documentation.GetAllCommits();
                        PInvokeInfo = bounds;
                        break;
                    }

                case TShapeType.NotchedRightArrow:
                    {
                        TUIRectangle bounds = Documentation.PointIsVertex();
                        PInvokeInfo = bounds;
                        break;
                    }

                case TShapeType.StripedRightArrow:
                    {
                        TUIRectangle bounds = Documentation.Example2();
                        PInvokeInfo = bounds;
                        break;
                    }

                case TShapeType.HomePlate:
                    {
                        TUIRectangle bounds = Documentation.IsDefault();
                        PInvokeInfo = bounds;
                        break;
                    }

                case TShapeType.Chevron:
                    {
                        TUIRectangle bounds = Documentation.DoAsPostAsync();
                        PInvokeInfo = bounds;
                        break;
                    }

                case TShapeType.Seal4:
                    {
                        // The seal types share CheckPoint, differing in the first argument (1, 2,
                        // 4, 6, 8), and Seal4 also passes a different second value.
                        TUIRectangle bounds = Documentation.CheckPoint(1, 8000);
                        PInvokeInfo = bounds;
                        break;
                    }

                case TShapeType.Seal8:
                    {
                        TUIRectangle bounds = Documentation.CheckPoint(2, 2800);
                        PInvokeInfo = bounds;
                        break;
                    }

                case TShapeType.Seal16:
                    {
                        TUIRectangle bounds = Documentation.CheckPoint(4, 2800);
                        PInvokeInfo = bounds;
                        break;
                    }

                case TShapeType.Seal24:
                    {
                        TUIRectangle bounds = Documentation.CheckPoint(6, 2800);
                        PInvokeInfo = bounds;
                        break;
                    }

                case TShapeType.Seal32:
                    {
                        TUIRectangle bounds = Documentation.CheckPoint(8, 2800);
                        PInvokeInfo = bounds;
                        break;
                    }

                case TShapeType.Star:
                    {
                        TUIRectangle bounds = Documentation.UpdateRegistry();
                        PInvokeInfo = bounds;
                        break;
                    }

                case TShapeType.IrregularSeal1:
                    {
                        TUIRectangle bounds = Documentation.GetServer();
                        PInvokeInfo = bounds;
                        break;
                    }

                case TShapeType.IrregularSeal2:
                    {
                        TUIRectangle bounds = Documentation.TestIPv4();
                        PInvokeInfo = bounds;
                        break;
                    }

                case TShapeType.FlowChartTerminator:
                    {
                        TUIRectangle bounds = Documentation.ToObjectDef();
                        PInvokeInfo = bounds;
                        break;
                    }

                case TShapeType.FlowChartManualInput:
                    {
                        TUIRectangle bounds = Documentation.MaximiseClick();
                        PInvokeInfo = bounds;
                        break;
                    }

                case TShapeType.FlowChartPunchedCard:
                    {
                        TUIRectangle bounds = Documentation.DispatchCommit();
                        PInvokeInfo = bounds;
                        break;
                    }

                case TShapeType.FlowChartSummingJunction:
                    {
                        TUIRectangle bounds = Documentation.GetBlockList();
                        PInvokeInfo = bounds;
                        break;
                    }

                case TShapeType.FlowChartOr:
                    {
                        TUIRectangle bounds = Documentation.ProcessAccept();
                        PInvokeInfo = bounds;
                        break;
                    }

                case TShapeType.FlowChartCollate:
                    {
                        TUIRectangle bounds = Documentation.IsInline();
                        PInvokeInfo = bounds;
                        break;
                    }

                case TShapeType.FlowChartSort:
                    {
                        TUIRectangle bounds = Documentation.OpenFile();
                        PInvokeInfo = bounds;
                        break;
                    }

                case TShapeType.FlowChartMerge:
                    {
                        TUIRectangle bounds = Documentation.CloseTarget();
                        PInvokeInfo = bounds;
                        break;
                    }

                case TShapeType.FlowChartOnlineStorage:
                    {
                        TUIRectangle bounds = Documentation.GetKeyMapping1();
                        PInvokeInfo = bounds;
                        break;
                    }

                case TShapeType.FlowChartDelay:
                    {
                        TUIRectangle bounds = Documentation.OutputType();
                        PInvokeInfo = bounds;
                        break;
                    }

                case TShapeType.FlowChartOffpageConnector:
                    {
                        TUIRectangle bounds = Documentation.GetPrefixes();
                        PInvokeInfo = bounds;
                        break;
                    }

                case TShapeType.FlowChartDisplay:
                    {
                        TUIRectangle bounds = Documentation.AddError();
                        PInvokeInfo = bounds;
                        break;
                    }

                case TShapeType.FlowChartPredefinedProcess:
                    {
                        TUIRectangle bounds = Documentation.DetermineRole();
                        PInvokeInfo = bounds;
                        break;
                    }

                case TShapeType.FlowChartInternalStorage:
                    {
                        TUIRectangle bounds = Documentation.TestNull();
                        PInvokeInfo = bounds;
                        break;
                    }

                case TShapeType.HostControl:
                    {
                        // Host controls dispatch on their object type in SelectMany.
                        PInvokeInfo = SelectMany(ToplevelTypes, Documentation, PeopleList, PendingSend, Variance);
                        break;
                    }

                default:
                    {
                        TUIRectangle bounds = Documentation.OperName();
                        PInvokeInfo = bounds;
                        break;
                    }

            }
        }

        /// <summary>
        /// Draws a host control by object type and returns its text area; AcceptLanguage must be
        /// non-null here. Charts draw their inner objects through WriteOid; checkboxes and option
        /// buttons draw from the object list first; combo, list, spinner and scroll-bar controls
        /// also receive PendingSend and SplitSeparator; labels return Forwarders padded.
        /// </summary>
        private TUIRectangle SelectMany(IEmbeddedObjects FauxHomePath, AsymmetricJson FauxPrefixPath, int Dispatched, OAuthReporting Called, bool IsSecondary)
        {
            switch (FauxPrefixPath.AcceptLanguage!.ObjectType)
            {
                case TObjectType.Chart:
                    {
                        // The renderer is cast to CsvColumn to build the SnippetElement WriteOid
                        // reads the chart from.
                        var Changed = new SnippetElement((CsvColumn)FauxPrefixPath);
                        WriteOid(Changed, Dispatched, Called, IsSecondary);
                        {
                            return FauxPrefixPath.Forwarders;
                        }
                    }

                case TObjectType.CheckBox:
                    {
                        FauxPrefixPath.CredRead(FauxHomePath, Dispatched, false);
                        TUIRectangle Errors = FauxPrefixPath.Encode(Dispatched);

                        return Errors;
                    }

                case TObjectType.OptionButton:
                    {
                        FauxPrefixPath.CredRead(FauxHomePath, Dispatched, false);
                        TUIRectangle Changes = FauxPrefixPath.ParseString(Dispatched);
                        return Changes;
                    }

                case TObjectType.GroupBox:
                    {
                        TUIRectangle FailedUpdates = FauxPrefixPath.BoundingBox(Dispatched);
                        return FailedUpdates;
                    }

                case TObjectType.Button:
                    {
                        TUIRectangle Truncated = FauxPrefixPath.CreateReader();

                        return Truncated;
                    }

                case TObjectType.ComboBox:
                    {
                        TUIRectangle Frame = FauxPrefixPath.AddNamespaces(Dispatched, PendingSend, SplitSeparator);
                        return Frame;
                    }

                case TObjectType.ListBox:
                    {
                        TUIRectangle Done = FauxPrefixPath.GetRope(Dispatched, PendingSend, SplitSeparator);
                        return Done;
                    }

                case TObjectType.Spinner:
                    {
                        TUIRectangle Cancelled = FauxPrefixPath.UpdateClient(Dispatched, PendingSend, SplitSeparator);
                        return Cancelled;
                    }

                case TObjectType.ScrollBar:
                    {
                        TUIRectangle Ref = FauxPrefixPath.GetInt16(Dispatched, PendingSend, SplitSeparator);
                        return Ref;
                    }

                case TObjectType.Label:
                    {
                        TUIRectangle Prefetching = FauxPrefixPath.Forwarders;
                        // Width and height each grow by twice the scale factor, e.g. by 3 at scale
                        // 1.5; Left and Top stay put.
                        double seal2 = 2 * GeneralUpper;
                        return new TUIRectangle(Prefetching.Left, Prefetching.Top, Prefetching.Width + seal2, Prefetching.Height + seal2);
                    }

                default:
                    {
                        // Any other control type is drawn from the object list with true, like
                        // picture frames in TestValues, and returns Forwarders.
                        FauxPrefixPath.CredRead(FauxHomePath, Dispatched, true);
                        TUIRectangle Sum = FauxPrefixPath.Forwarders;
                        return Sum;
                    }

            }
        }
        #endregion New to 34
        #region ChartPrinting
        /// <summary>
        /// Draws the contents of an embedded chart by re-entering ParsePaths on this same instance.
        /// Nothing is drawn when the chart can't be found or has no series. Each chart object is
        /// fetched, tagged with its 1-based index in RemoteUrl and queued; ParsePaths then runs
        /// once with drawBackground false, so comment objects inside the chart aren't drawn, using
        /// a one-cell range, Forwarders as the visible rectangle and AppDotNLogTest() as the
        /// clipped one.
        /// </summary>
        public void WriteOid(SnippetElement AsNullableGuid, int ILRange, OAuthReporting ServerVariable, bool ClientUsername)
        {
            var ChartToRender = AsNullableGuid.RegisterMap.GetChart(ILRange, AsNullableGuid.AcceptLanguage!.ObjectPathAbsolute);
            if (ChartToRender == null || ChartToRender.SeriesCount == 0) { return; }

            AsNullableGuid.CountCommit(ChartToRender, ServerVariable);
            var shapesToDraw = new GatherVisitor();

            for (int i = 1; i <= ChartToRender.ObjectCount; i++)
            {
                var sp = ChartToRender.GetObjectProperties(i, true);
                sp.RemoteUrl = i;
                shapesToDraw.CreateResult(sp);
            }

            // With no objects in the chart, ParsePaths isn't called at all.
            if (shapesToDraw.PrevSibling > 0)
            {
                ParsePaths(ChartToRender, shapesToDraw, new TXlsCellRange(1, 1, 1, 1), AsNullableGuid.Forwarders, AsNullableGuid.AppDotNLogTest(), ClientUsername, false);
            }
        }
        #endregion ChartPrinting

        #region Text
        /// <summary>
        /// Draws a shape's text inside HasOverloads minus the text margins. Comments always go on
        /// because their text comes from ExtraMembers, not from the shape. SaveState is paired with
        /// RestoreState in the finally, which also runs on the early return when the rich string
        /// turns out empty.
        /// </summary>
        internal void IListRemoveAt(TShapeProperties InterfaceName, TUIRectangle HasOverloads)
        {
            if (InterfaceName.Text == null || InterfaceName.Text.Length == 0)
            {
                if (InterfaceName.ObjectType != TObjectType.Comment) return;
            }

            // The same type range as the FakePolicy4 branch in TestRange gets no text.
            if ((int)InterfaceName.ShapeType >= 136 && (int)InterfaceName.ShapeType <= 175) return;

            DwBuild.SaveState();
            try
            {
                // Margins are read from ShapeOptions, divided by 12700 and scaled: the defaults
                // 91440 and 45720 give 7.2 and 3.6 at scale 1.
                double margLeft = InterfaceName.ShapeOptions.AsSignedLong(TShapeOption.dxTextLeft, 91440) / 12700.0 * GeneralUpper;
                double margRight = InterfaceName.ShapeOptions.AsSignedLong(TShapeOption.dxTextRight, 91440) / 12700.0 * GeneralUpper;
                double margTop = InterfaceName.ShapeOptions.AsSignedLong(TShapeOption.dyTextTop, 45720) / 12700.0 * GeneralUpper;
                double margBottom = InterfaceName.ShapeOptions.AsSignedLong(TShapeOption.dyTextBottom, 45720) / 12700.0 * GeneralUpper;

                // Fit-text-to-shape replaces the margins with fixed values that aren't multiplied
                // by GeneralUpper.
                if (InterfaceName.ShapeOptions.AsBool(TShapeOption.fFitTextToShape, false, 3))
                {
                    if (InterfaceName.ObjectType == TObjectType.Button)
                    {
                        margLeft = 3.6;
                        margTop = 3.6;
                        margRight = 3.6;
                        margBottom = 3.6;
                    }
                    else
                    {
                        margLeft = 1.44;
                        margTop = 1.8;
                        margRight = 0;
                        margBottom = 0;
                    }
                }

                // Example: a shape 100 wide with both side margins at 7.2 leaves 85.6 for text.
                TUIRectangle r = new(HasOverloads.Left + margLeft, HasOverloads.Top + margTop,
                                                    HasOverloads.Width - margLeft - margRight,
                                                    HasOverloads.Height - margTop - margBottom);

                // Checkboxes, option buttons and group boxes don't wrap their text.
                bool WrapText = InterfaceName.ObjectType != TObjectType.CheckBox && InterfaceName.ObjectType != TObjectType.OptionButton && !(InterfaceName.ObjectType == TObjectType.GroupBox);

                THFlxAlignment AHoz = THFlxAlignment.left;
                TVFlxAlignment AVert = TVFlxAlignment.top;
                MatchResult AMerge = MatchResult.SharedCache;
                AttachedEvent AProtect = AttachedEvent.Prefix;

                #region Justifications
                // Bits 4 to 6 of TextFlags pick vertical alignment and bits 1 to 3 horizontal;
                // unlisted values keep top and left. Example: 0x24 gives 2 in both fields, so text
                // is centred both ways.
                switch ((InterfaceName.TextFlags & 0x0070) >> 4)
                {
                    case 2: // vCenter	
                        AProtect = AttachedEvent.UriRegex;
                        AVert = TVFlxAlignment.center;
                        break;

                    case 3: //Bottom
                        AProtect = AttachedEvent.DefaultX;
                        AVert = TVFlxAlignment.bottom;
                        break;

                    case 4: //Justify
                        AProtect = AttachedEvent.Prefix;
                        AVert = TVFlxAlignment.justify;
                        break;
                }

                switch ((InterfaceName.TextFlags & 0x000E) >> 1)
                {
                    case 2: // hCenter	
                        AMerge = MatchResult.HZTerms;
                        AHoz = THFlxAlignment.center;
                        break;

                    case 3: //Right
                        AMerge = MatchResult.InlineMethod;
                        AHoz = THFlxAlignment.right;
                        break;

                    case 4: //Justify
                        AMerge = MatchResult.SharedCache;
                        AHoz = THFlxAlignment.justify;
                        break;
                }
                #endregion

                double Rotated = 0;
                bool Vert = false;
                // Vertical sets the Vert flag instead of an angle; the two rotated values become
                // 90 and -90.
                switch (InterfaceName.TextRotated)
                {
                    case TTextRotation.Vertical:
                        Vert = true;
                        break;

                    case TTextRotation.Rotated90Degrees:
                        Rotated = 90;
                        break;

                    case TTextRotation.RotatedMinus90Degrees:
                        Rotated = -90;
                        break;
                }


                // Defaults used without a theme font: Arial, Size20 200 and black.
                var Boolean2 = Colors.Black;
                var kOut = new TFlxFont();


                kOut.Name = "Arial";
                kOut.Size20 = 200;

                if (InterfaceName.ShapeThemeFont != null)
                {
                    var fontScheme = TwoFactorApp.GetThemeNoClone().Elements.FontScheme;
                    TThemeFont? themeFont = null;
                    // Only Minor and Major pick a theme font; None, or any other value, keeps the
                    // defaults.
                    switch (InterfaceName.ShapeThemeFont.ThemeScheme)
                    {
                        case TFontScheme.None:
                            themeFont = null;
                            break;

                        case TFontScheme.Minor:
                            themeFont = fontScheme.MinorFont;
                            break;

                        case TFontScheme.Major:
                            themeFont = fontScheme.MajorFont;
                            break;
                    }
                    if (themeFont != null)
                    {
                        kOut.Name = themeFont.Latin.TypefaceName(TwoFactorApp);
                        // The theme colour replaces black only when a theme font was found.
                        Boolean2 = InterfaceName.ShapeThemeFont.ThemeColor.ToColor(TwoFactorApp);
                    }
                }

                var boolean3 = new Model3(TFlxFontStyles.None);
                // Comment text is looked up in ExtraMembers by object id, so a comment missing
                // from the table draws no text.
                var richString = InterfaceName.ObjectType == TObjectType.Comment ? TestRead(InterfaceName.DumpRequest2) : InterfaceName.TextAsRichString(TwoFactorApp);
                if (richString == null || richString.IsEmpty) return;


                // Text gets its own tagged block, nested inside the block ParsePaths opened for
                // the shape.
                DwBuild.TagContentBegin(MockDbFactory.CallerFilePath, null);

                // Tabs are expanded to eight spaces before layout.
                TTextAndUnicodeInfo getUnusedReviewIssues = new(ToList(richString), TFlxReadingOrder.Context);
                PluginFixture.RequestImage(TwoFactorApp, DwBuild, PendingSend, GeneralUpper, ProviderName, SplitSeparator, 
                    -1, -1, ref r, ref HasOverloads, null, true, false,
                    0, WrapText, false, AHoz, AVert, Rotated, Vert, kOut, ref Boolean2, ref boolean3, ref AMerge,
                    AProtect, 0, getUnusedReviewIssues, false, true, 0, null, false, false);
                DwBuild.TagContentEnd();

            }
            finally
            {
                DwBuild.RestoreState();
            }
        }

        /// <summary>
        /// Returns the stored rich text for an object id, or null when ExtraMembers has no record
        /// for it.
        /// </summary>
        private TRichString? TestRead(int CacheEnabled)
        {
            if (ExtraMembers is null || !ExtraMembers.TryGetValue(CacheEnabled, out var OAuth)) return null;

            return OAuth.LocaleProperty;
        }

        /// <summary>
        /// Replaces each tab with eight spaces; used before any text is laid out.
        /// </summary>
        internal static TRichString ToList(TRichString WriteCallCount)
        {
            return WriteCallCount.Replace("\t", "        ");
        }
        #endregion

        #region Render as Image
        /// <summary>
        /// Renders an image of the shape.
        /// Can return null on this cases:
        /// The text is too large and requires more than 32767 pixels.
        /// Image is too small
        /// </summary>
        public static TUIImage? Tokenize(ExcelFile IsAtSafePoint, double NumberToTake, TUISmoothingMode OnceProperties, bool Producttitle, TUIInterpolationMode ImportsClauses, int Exists, TShapeProperties Longitude, bool ReturnToUrl, TUIColor AsDateTime, double IsRecording, out TPointF AstNodes, out TUIRectangle LinePosition, out TUISize HttpOnly)
        {
            // Outputs start empty so every early return leaves them defined.
            AstNodes = TPointF.Empty;
            LinePosition = TUIRectangle.Empty;
            HttpOnly = TUISize.Empty;

            // Comments are rendered only when the file prints them as displayed.
            if (Longitude.ObjectType == TObjectType.Comment && IsAtSafePoint.PrintComments != TPrintComments.AsDisplayed) return null;
            var sp = Longitude;

            //remove last subindex. For comment parts.
            if (sp.ObjectPathAbsolute.Length > 2 && sp.ObjectPathAbsolute.EndsWith("\\0"))
            {
                // A path ending in \0 refers to part of a comment; the last two characters are
                // dropped to fetch the parent, so \5\0 becomes \5.
                sp = IsAtSafePoint.GetObjectProperties(-1, sp.ObjectPathAbsolute[..^2], true);
            }

            var a = sp.NestedAnchor;
            // An object without an anchor can't be sized, so no image is made.
            if (a == null) return null;
            var i = new GatherVisitor();
            // The index goes into RemoteUrl before queuing, since ParsePaths passes it on as the
            // object id.
            sp.RemoteUrl = Exists;
            i.CreateResult(sp);

            double shapeHeight;
            double shapeWidth;
            int pixelWidth;
            int pixelHeight;
            double offsetY;
            double offsetX;
            TUIRectangle imageRect;
            // BindGetMember fills the placement outputs and the image size; false means there is
            // nothing to draw.
            if (!BindGetMember(IsAtSafePoint, NumberToTake, IsRecording, sp, ref AstNodes, ref LinePosition,
                ref HttpOnly, a, out shapeWidth, out shapeHeight, out imageRect, out pixelWidth, out pixelHeight, out offsetX, out offsetY)) return null;

            // With ReturnToUrl false the call stops after filling AstNodes, LinePosition and
            // HttpOnly, giving placement without drawing.
            if (!ReturnToUrl) return null;
            // The canvas is sized in pixels from BindGetMember, which used the same resolution
            // NumberToTake to count them.
            using (var ug = TUIGraphicsCreator.Create(NumberToTake, OnceProperties, Producttitle, ImportsClauses, AsDateTime, pixelWidth, pixelHeight))
            {
                using (var cg = new OAuthReporting())
                {
                    var g = ug.GetCanvas();
                    g.CreateSFormat();
                    try
                    {
                        var Payment = new ProxyGenerator(new TUIRectangle(offsetX, offsetY, shapeWidth, shapeHeight), IsRecording);
                        // A fresh instance with nothing hidden, scale IsRecording and a comment
                        // table built from the file.
                        var NumberTwo = new FindAllByTask(IsAtSafePoint, g, cg, IsRecording, THidePrintObjects.None, false, true, Payment, LinePosition, null);
                        // Other shapes first, then comments, as drawBackground selects through
                        // Overflow.
                        NumberTwo.ParsePaths(IsAtSafePoint, i, TXlsCellRange.FullRange(), imageRect, imageRect, true, false);
                        NumberTwo.ParsePaths(IsAtSafePoint, i, TXlsCellRange.FullRange(), imageRect, imageRect, true, true);
                    }
                    finally
                    {
                        g.DestroySFormat();
                    }
                }
                // The image is taken only after the inner using block has disposed the reporting
                // object.
                return ug.UnlockImage();
            }
        }

        /// <summary>
        /// Replaces only the X of CommandType with its X after rotating about UniqueColumns, given
        /// the sine (Customer) and cosine (MainAssembly): x' = cx + (x - cx)cos - (cy - y)sin. Y
        /// stays as it was; CheckEnough only needs X from these corners.
        /// </summary>
        public static void SetForeground(TPointF UniqueColumns, double Customer, double MainAssembly, ref TPointF CommandType)
        {
            CommandType.X = UniqueColumns.X + (CommandType.X - UniqueColumns.X) * MainAssembly - (UniqueColumns.Y - CommandType.Y) * Customer;
        }

        /// <summary>
        /// Companion to SetForeground that replaces only Y: y' = cy - ((x - cx)sin + (cy - y)cos).
        /// </summary>
        public static void MoveViewLeft(TPointF EncodedValue, double VisualLineMode, double LastCallToGo, ref TPointF StartTimeUtc)
        {
            StartTimeUtc.Y = EncodedValue.Y - ((StartTimeUtc.X - EncodedValue.X) * VisualLineMode + (EncodedValue.Y - StartTimeUtc.Y) * LastCallToGo);
        }

        /// <summary>
        /// If it returns false, then no rendering has to be made for this shape. Otherwise, all the other variables come filled.
        /// </summary>
        private static bool BindGetMember(ExcelFile CorFunction, double ActionName, double Envelope, TShapeProperties ReduceFunction, ref TPointF KeyType, ref TUIRectangle AskForContent, ref TUISize Quoting, 
            TClientAnchor BlockStack, out double HotelTypes, out double IncludeGym, out TUIRectangle EmployerIds, out int SmartInterior, out int HasMarshalInfo, out double ComboBox, out double IsUnmanaged)
        {
            // Works out, for a rendered image, the shape size in points, the pixel size at
            // resolution ActionName, the drawing rectangle and offsets, and the image's top-left
            // relative to the anchor. Outputs are zeroed first so each false return leaves them
            // defined.
            EmployerIds = TUIRectangle.Empty;
            SmartInterior = 0;
            HasMarshalInfo = 0;
            ComboBox = 0;
            IsUnmanaged = 0;

            double SearchMode = 0;
            if (ReduceFunction.ShapeOptions != null)
            {
                // Same rotation rule as IsReachable: negated when exactly one flip is set.
                SearchMode = ReduceFunction.ShapeOptions.As1616(TShapeOption.Rotation, 0);
                if (ReduceFunction.FlipH ^ ReduceFunction.FlipV)
                {
                    SearchMode = -SearchMode;
                }
            }
            HotelTypes = 0;
            IncludeGym = 0;
            TClientAnchor b = BlockStack;
            // Collects the scale of nested group anchors, starting at 1 on both axes.
            TUISize DefaultLayout = new TUISize(1, 1);

            string Validity = ReduceFunction.ObjectPathAbsolute;
            // Child-anchored or nested objects are resolved to their top-level anchor, with the
            // nested scale folded in by GetNullType; a path that can't be resolved gives no image.
            if (b.ChildAnchor != null || IListClear(Validity))
            {

                if (!GetNullType(CorFunction, Validity, ref b, ref DefaultLayout)) return false;
            }

            // Width lands in HotelTypes and height in IncludeGym, each then multiplied by the
            // group scale.
            b.CalcImageCoordsInPoints(ref IncludeGym, ref HotelTypes, CorFunction);
            IncludeGym *= DefaultLayout.Height;
            HotelTypes *= DefaultLayout.Width;

            // Negative sizes, or zero in both directions, give no image; zero in one direction
            // alone proceeds.
            if (HotelTypes < 0 || IncludeGym < 0) return false;
            if (HotelTypes == 0 && IncludeGym == 0) return false;

            AskForContent = new TUIRectangle(0, 0, HotelTypes * Envelope, IncludeGym * Envelope);
            var NestedAnchor = CompareType(ref AskForContent, SearchMode);

            // Bounding box of the rotated shape plus its shadows, from MakeRequest.
            EmployerIds = MakeRequest(AskForContent.Height, AskForContent.Width, ReduceFunction, SearchMode);
            // Pixels round up and add one: 100 points wide at 96 gives ceil(133.33) + 1 = 135.
            SmartInterior = (int)Math.Ceiling(EmployerIds.Width * ActionName / 72) + 1;
            HasMarshalInfo = (int)Math.Ceiling(EmployerIds.Height * ActionName / 72) + 1;

            Quoting = new TUISize( SmartInterior, HasMarshalInfo);
            // The rectangle is widened to the whole pixel grid: 135 pixels at 96 is 101.25 points.
            AskForContent = new TUIRectangle( EmployerIds.Left, EmployerIds.Top, SmartInterior * 72 / ActionName, HasMarshalInfo * 72 / ActionName);
            // When CompareType swapped the sides, the offsets also include half the difference
            // between the unscaled height and width.
            ComboBox = NestedAnchor ? (IncludeGym - HotelTypes) / 2 - EmployerIds.X : -EmployerIds.X;
            IsUnmanaged = NestedAnchor ? -(IncludeGym - HotelTypes) / 2 - EmployerIds.Y : -EmployerIds.Y;

            // Anchor top-left in points, shifted by the same offsets.
            KeyType = new TPointF(b.Dx1Points(CorFunction) - ComboBox, b.Dy1Points(CorFunction) - IsUnmanaged);
            return true;
        }

        /// <summary>
        /// True when the path has a backslash after its first character, i.e. at least two
        /// segments: \3\1 gives true, \3 false, and null or empty false.
        /// </summary>
        private static bool IListClear(string ImagePath)
        {
            if (string.IsNullOrEmpty(ImagePath)) return false;

            return ImagePath[1..].Contains('\\');
        }

        /// <summary>
        /// Resolves a path such as \4\2 to top-level object 4, replaces HeaderView with its anchor,
        /// then treats each later segment as a zero-based child index (Children(index + 1)). Each
        /// step multiplies BottomFrames by the child anchor's span, e.g. Dx1 0.25 and Dx2 0.75
        /// halve the width. Returns false on a missing leading backslash, an empty or non-numeric
        /// segment, an index outside the children, a child without a child anchor, or a negative
        /// span.
        /// </summary>
        private static bool GetNullType(ExcelFile LogWriter, string OffsetWidth, ref TClientAnchor HeaderView, ref TUISize BottomFrames)
        {
            string OffsetWidth2 = OffsetWidth;
            if (!OffsetWidth2.StartsWith("\\")) return false;
            OffsetWidth2 = OffsetWidth2[1..];
            int RadioButtonOldChecked = OffsetWidth2.IndexOf("\\", StringComparison.Ordinal);
            // No further backslash means the whole remainder is the top-level id.
            if (RadioButtonOldChecked < 0) RadioButtonOldChecked = OffsetWidth2.Length;
            if (RadioButtonOldChecked <= 0) return false;
            OffsetWidth2 = OffsetWidth2[..RadioButtonOldChecked];
            if (!int.TryParse(OffsetWidth2, out var KeyTemp)) return false;

            var OffsetWidth3 = LogWriter.GetObjectProperties(KeyTemp, true);
            HeaderView = OffsetWidth3.NestedAnchor;

            //parse subindexes from 2 on (\0 is the parent)
            RadioButtonOldChecked++;
            // After the increment the index points at the backslash before the next segment in the
            // full path; for \4\2 it is 2, and the segment read is 2.
            while (RadioButtonOldChecked + 1 < OffsetWidth.Length)
            {
                int OffsetWidth4 = OffsetWidth.IndexOf("\\", RadioButtonOldChecked + 1, StringComparison.Ordinal);
                if (OffsetWidth4 < 0) OffsetWidth4 = OffsetWidth.Length;
                if (!int.TryParse(OffsetWidth[(RadioButtonOldChecked + 1)..OffsetWidth4], out var Content)) return false;
                // Content is zero-based, so it must be below ChildrenCount; the fetch then adds
                // one.
                if (Content < 0 || Content >= OffsetWidth3.ChildrenCount) return false;
                OffsetWidth3 = OffsetWidth3.Children(Content + 1);
                if (OffsetWidth3.NestedAnchor == null || OffsetWidth3.NestedAnchor.ChildAnchor == null) return false;
                var Contract = OffsetWidth3.NestedAnchor.ChildAnchor;
                BottomFrames.Width *= Contract.Dx2 - Contract.Dx1;
                if (BottomFrames.Width < 0) return false;
                BottomFrames.Height *= Contract.Dy2 - Contract.Dy1;
                if (BottomFrames.Height < 0) return false;
                RadioButtonOldChecked = OffsetWidth4;
            }
            return true;
        }

        // This routine calculates the rectangle that contains the Shape even after rotating it. Used to create the image with an exact size.
        private static TUIRectangle MakeRequest(double TravelMode, double Modulo, TShapeProperties UnderlyingType, double AsBsonNull)
        {
            // Starts from the unrotated size at the origin; WithStatusCode grows it in place.
            TUIRectangle shapeRect = new(0, 0, Modulo, TravelMode);
            TUIRectangle resultRect = shapeRect;

            WithStatusCode(UnderlyingType, shapeRect, ref resultRect, AsBsonNull);

            return resultRect;
        }

        /// <summary>
        /// Replaces Declaration with the bounds of the rotated shape, then unions in each shadow: a
        /// shadow is offset from the unrotated SpaRoom9 at scale 1, made positive, rotated the same
        /// way and merged. The two double-shadow types contribute two shadows, other shadowed
        /// shapes one.
        /// </summary>
        private static void WithStatusCode(TShapeProperties SearchMode, TUIRectangle SpaRoom9, ref TUIRectangle Declaration, double SpaRoom12)
        {
            CheckEnough(SearchMode, Declaration, ref Declaration, SpaRoom12);

            if (SearchMode.HasShadow())
            {
                int DateOne = 1;
                IntegralSet type = IntegralSet.Stderr;
                if (SearchMode.ShapeOptions != null)
                    type = (IntegralSet)(int)SearchMode.ShapeOptions.AsLong(TShapeOption.shadowType, 0);

                if (type == IntegralSet.QueryBuilder || type == IntegralSet.EventCalls)
                {
                    DateOne = 2;
                }

                // The loop index is passed to TestVarType as 1 and 2; index 2 reads the second
                // offsets.
                for (int i = 1; i <= DateOne; i++)
                {
                    // Each shadow starts from the unrotated rectangle, not from the bounds grown
                    // so far.
                    var oneMoreRecord = SpaRoom9;
                    TestVarType(1, SearchMode, ref oneMoreRecord, i);
                    oneMoreRecord.MakePositive();
                    CheckEnough(SearchMode, oneMoreRecord, ref oneMoreRecord, SpaRoom12);
                    Declaration = TUIRectangle.Union(oneMoreRecord, Declaration);
                }
            }
        }

        /// <summary>
        /// Rotates the rectangle around the center of JoinKeyword and returns its bounds.
        /// </summary>
        private static void CheckEnough(TShapeProperties HeaderFontSize, TUIRectangle JoinKeyword, ref TUIRectangle HmacProvider, double IsHideBySig)
        {
            // Zero rotation leaves HmacProvider unchanged.
            if (IsHideBySig == 0) return;

            // The angle is negated and brought into [0,360), matching the negative rotation
            // GetJsonPath draws with.
            double a = -IsHideBySig;
            while (a < 0) a += 360;
            a %= 360;
            // For these angles the extreme X values come from one diagonal pair of corners and the
            // extreme Y from the other; elsewhere the pairs swap, so only one coordinate per
            // corner has to be rotated.
            bool noSwapSide = a < 90 || (a > 180 && a < 270);

            var tl = new TPointF(HmacProvider.Right, HmacProvider.Bottom);
            var bl = new TPointF(HmacProvider.Left, HmacProvider.Top);
            var br = new TPointF(HmacProvider.Right, HmacProvider.Top);
            var tr = new TPointF(HmacProvider.Left, HmacProvider.Bottom);
            if (!noSwapSide)
            {
                var swap = tl;
                tl = br;
                br = swap;
                var swapL = bl;
                bl = tr;
                tr = swapL;

            }
            // The centre comes from JoinKeyword; both callers pass the same rectangle as
            // HmacProvider.
            var r = new TPointF((JoinKeyword.Left + JoinKeyword.Right) / 2, (JoinKeyword.Top + JoinKeyword.Bottom) / 2);

            double alphah = a * Math.PI / 180.0;
            double sinAngle = Math.Sin(alphah);
            double cosAngle = Math.Cos(alphah);
            SetForeground(r, sinAngle, cosAngle, ref tl);
            SetForeground(r, sinAngle, cosAngle, ref bl);
            MoveViewLeft(r, sinAngle, cosAngle, ref br);
            MoveViewLeft(r, sinAngle, cosAngle, ref tr);

            // Example: 0,0,100,40 with rotation 90 gives a = 270, swapped pairs and bounds
            // 30,-30,70,70: width 40, height 100 about the same centre.
            HmacProvider = TUIRectangle.FromLTRB(Math.Min(tl.X, bl.X),
                                                Math.Min(br.Y, tr.Y),
                                                Math.Max(tl.X, bl.X),
                                                Math.Max(br.Y, tr.Y));
        }
        #endregion

        #region Render as SVG
        internal static string? OnAnyFailure(Stream? LastListType, ExcelFile SmtpServer, int AutoScroll, TShapeProperties Details, TUIColor LogUserName, double GREETING, TSVGExportType AccessorSecond, string XapFile, string CurrentHeader, string Employees, IEnumerable<TSVGAttribute> TypeIsArray, Encoding TrimWhiteSpace, bool KILOMETERS, out TPointF WhatsNearby, out TUIRectangle Jobdatamap)
        {

            // Renders one object to SVG, writing to LastListType when given and otherwise into a
            // string that is returned; with a stream the returned string is empty. Returns null
            // for comments not printed as displayed, objects without an anchor, and objects
            // BindGetMember can't size.
            WhatsNearby = TPointF.Empty;
            Jobdatamap = TUIRectangle.Empty;
            var GlobalSize = TUISize.Empty;

            if (Details.ObjectType == TObjectType.Comment && SmtpServer.PrintComments != TPrintComments.AsDisplayed) return null;
            var a = Details.NestedAnchor;
            if (a == null) return null;
            var i = new GatherVisitor();
            Details.RemoteUrl = AutoScroll;
            i.CreateResult(Details);

            double shapeHeight;
            double shapeWidth;
            int pixelWidth;
            int pixelHeight;
            double offsetY;
            double offsetX;
            TUIRectangle imageRect;
            // Resolution is fixed at 90; only the sizes and offsets are used afterwards, not the
            // pixel counts.
            if (!BindGetMember(SmtpServer, 90, GREETING, Details, ref WhatsNearby, ref Jobdatamap, ref GlobalSize, a,
                out shapeWidth, out shapeHeight,
                out imageRect, out pixelWidth, out pixelHeight, out offsetX, out offsetY)) return null;

            #region Creates the SVG
            var LogSender = new StringBuilder();


            XmlWriterSettings settings = new();

            // Without an encoding the writer uses UTF-8 without a byte-order mark.
            if (TrimWhiteSpace != null)
                settings.Encoding = TrimWhiteSpace;
            else
                settings.Encoding = new UTF8Encoding(false);

            // The writer's own declaration is off unless a full document is wanted; in that case
            // one is written explicitly below, naming the encoding or utf-8 by default.
            settings.OmitXmlDeclaration = AccessorSecond != TSVGExportType.FullXmlDocument; 

            XmlWriter c = LastListType == null ? XmlWriter.Create(LogSender, settings) : XmlWriter.Create(LastListType, settings);
            try
            {
                using var cg = new OAuthReporting();
                if (AccessorSecond == TSVGExportType.FullXmlDocument)
                {
                    var RequestFromBrowser = TrimWhiteSpace == null ? "utf-8" : TrimWhiteSpace.WebName;
                    c.WriteProcessingInstruction("xml", "version=\"1.0\" encoding=\"" + RequestFromBrowser + "\" standalone=\"no\"");

                }

                var w = new Actions(c, XapFile, false);
                // The root is set up with the header strings, the shape size in points and the
                // extra attributes.
                w.ArrayULong(CurrentHeader, Employees, new TUISize(shapeWidth, shapeHeight), TypeIsArray);

                w.CreateSFormat();
                try
                {
                    var NumberTwo = new ProxyGenerator(new TUIRectangle(offsetX, offsetY, shapeWidth, shapeHeight), GREETING);
                    // A fresh instance with nothing hidden, scale GREETING and KILOMETERS as the
                    // include-extra-as-hidden-text flag.
                    var Payment = new FindAllByTask(SmtpServer, w, cg, GREETING, THidePrintObjects.None, false, KILOMETERS, NumberTwo, Jobdatamap, null);
                    // Comments first, then other shapes, the reverse of Tokenize's order.
                    Payment.ParsePaths(SmtpServer, i, TXlsCellRange.FullRange(), imageRect, imageRect, true, true);
                    Payment.ParsePaths(SmtpServer, i, TXlsCellRange.FullRange(), imageRect, imageRect, true, false);
                }
                finally
                {
                    w.DestroySFormat();
                }
                w.CaretOpacity1();
                c.WriteEndDocument();
            }
            finally
            {
                // The writer is closed even when drawing fails.
                c.Close();
            }
            #endregion

            // Holds the document only when no stream was given.
            return LogSender.ToString();
        }
        #endregion

        #region ReleaseComments
        /// <summary>
        /// Rebuilds the comment table: it is cleared first, then left empty for a null file or when
        /// comments aren't printed as displayed. Rows and entries are 1-based; only entries whose
        /// properties carry an object id above zero are kept, keyed by that id, so a repeated id
        /// keeps the last one seen. Each record holds the comment, its row and the GetCommentRowCol
        /// value.
        /// </summary>
        public static void ReleaseChunk(ExcelFile MethodFlags, Dictionary<int, QualifiedType> AuthorCountry)
        {
            AuthorCountry.Clear();
            if (MethodFlags == null || MethodFlags.PrintComments != TPrintComments.AsDisplayed) return;
            for (int i = 1; i <= MethodFlags.CommentRowCount(); i++)
            {
                for (int j = 1; j <= MethodFlags.CommentCountRow(i); j++)
                {

                    var LongMin = MethodFlags.GetCommentRow(i, j);
                    var Login = MethodFlags.GetCommentPropertiesRow(i, j);
                    if (Login != null && Login.ObjId > 0)
                    {
                        var RequestParameters = MethodFlags.GetCommentRowCol(i, j);
                        AuthorCountry[Login.ObjId] = new(LongMin, i, RequestParameters);
                    }
                }
            }
        }

        #endregion ReleaseComments
    }
}
