/*
 * Draws the icons of conditional-format icon sets into a given rectangle through the MainClass
 * held in XmlData. RemoveAll is the entry point: it picks a per-set method from the
 * TCondFmtIconSet value, and that method builds the pen and brush for the icon index, hands them
 * to a shape helper, and disposes them when the helper returns. The color pickers map the index to
 * one of a few fixed pens and brushes, and their default case takes every index above the listed
 * ones. The shape helpers turn the rectangle into point lists or boxes and pass them to XmlData's
 * drawing calls, so the output depends only on the rectangle, the set and the index.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.IO;
using System.Security;
using FlexCel.Core;

namespace FlexCel.Render
{
	/// <summary>
	/// Holds no state but the drawing target, so one instance can draw any number of icons in any
	/// order; no call depends on an earlier one.
	/// </summary>
	internal class _COR_VERSION
	{
		/// <summary>
		/// Receives every drawing call; some icons also take its BaseTimeUtc pen and its Assets and
		/// ConnectionType brushes instead of colors built here.
		/// </summary>
		private MainClass XmlData;
		/// <summary>
		/// The target is stored as given with no check, so it must be set before any icon is drawn.
		/// </summary>
		public _COR_VERSION(MainClass EffectiveName)
		{
			this.XmlData = EffectiveName;
		}
		#region IconSets

        /// <summary>
        /// Account is the icon's index within the set, counted from 0, and goes unchanged to the
        /// set's method, which derives both colors and shape from it. Set values not listed here
        /// draw nothing. No range check is made: a too-large index lands in a picker's default case
        /// for colors, and in a shape switch with no matching case it draws nothing.
        /// </summary>
        public void RemoveAll(TUIRectangle ThisVariable, TCondFmtIconSet Endpoints, int Account)
        {
            switch (Endpoints)
            {
                case TCondFmtIconSet.Set3Arrows:
                    this.MakeSnippet(ThisVariable, Account);
                    break;
                case TCondFmtIconSet.Set3ArrowsGray:
                    this.SetRVA(ThisVariable, Account);
                    break;
                case TCondFmtIconSet.Set3Flags:
                    this.AddArguments(ThisVariable, Account);
                    break;
                case TCondFmtIconSet.Set3TrafficLights1:
                    this.ColumnBlob(ThisVariable, Account);
                    break;
                case TCondFmtIconSet.Set3TrafficLights2:
                    this.SetEndpoint(ThisVariable, Account);
                    break;
                case TCondFmtIconSet.Set3Signs:
                    this.MiLightGreen(ThisVariable, Account);
                    break;
                case TCondFmtIconSet.Set3Symbols:
                    this.StressTest(ThisVariable, Account);
                    break;
                case TCondFmtIconSet.Set3Symbols2:
                    this.AddNewEntry(ThisVariable, Account);
                    break;
                case TCondFmtIconSet.Set4Arrows:
                    this.PointInPolygon(ThisVariable, Account);
                    break;
                case TCondFmtIconSet.Set4ArrowsGray:
                    this.AddMessageImpl(ThisVariable, Account);
                    break;
                case TCondFmtIconSet.Set4RedToBlack:
                    this.SaveToDisk(ThisVariable, Account);
                    break;
                case TCondFmtIconSet.Set4Rating:
                    this.UrlForNew(ThisVariable, Account);
                    break;
                case TCondFmtIconSet.Set4TrafficLights:
                    this.UpdateCaret(ThisVariable, Account);
                    break;
                case TCondFmtIconSet.Set5Arrows:
                    this.SendBundle(ThisVariable, Account);
                    break;
                case TCondFmtIconSet.Set5ArrowsGray:
                    this.TestJoin(ThisVariable, Account);
                    break;
                case TCondFmtIconSet.Set5Rating:
                    this.RunStep2(ThisVariable, Account);
                    break;
                case TCondFmtIconSet.Set5Quarters:
                    this.TestDecimal(ThisVariable, Account);
                    break;
                case TCondFmtIconSet.Set3Triangles:
                    this.ShortAndInt(ThisVariable, Account);
                    break;
                case TCondFmtIconSet.Set3Stars:
                    this.Compensate(ThisVariable, Account);
                    break;
                case TCondFmtIconSet.Set5Boxes:
                    this.GetJson(ThisVariable, Account);
                    break;
            }
        }

        /// <summary>
        /// Index 0 draws the arrow whose tip is at the rectangle's Bottom, 1 the one whose tip is
        /// at its Right and 2 the one whose tip is at its Top, each in the colors EvalHsl and
        /// GetServer give that index; 3 or more creates colors but CheckTargets draws nothing.
        /// </summary>
        private void MakeSnippet(TUIRectangle JobStoreClass, int OpenFileImpl)
        {
            // The brush is made first and the pen second, and both using blocks dispose them as
            // soon as CheckTargets returns, so nothing may hold them after this call.
            using (var PropertyNotSet = this.EvalHsl(JobStoreClass, OpenFileImpl))
                using (var Friction = this.GetServer(OpenFileImpl))
                    this.CheckTargets(OpenFileImpl, Friction, PropertyNotSet, JobStoreClass);
        }

        /// <summary>
        /// Same three shapes as MakeSnippet, but every index shares the grey gradient from
        /// CommandMode1 and the pen from FindForwarder, so only the shape tells the icons apart.
        /// </summary>
        private void SetRVA(TUIRectangle SerializeJson, int ImplClassName)
        {
            using (var PropertyNotSet = this.CommandMode1(SerializeJson))
                using (TUIPen Friction = this.FindForwarder())
                    this.CheckTargets(ImplClassName, Friction, PropertyNotSet, SerializeJson);
        }

        /// <summary>
        /// Every index draws the same SimpleCast shape; only the colors change, with 0, 1 and 2 or
        /// more mapping to EvalHsl's three gradients.
        /// </summary>
        private void AddArguments(TUIRectangle DefaultCursor, int AllNames)
        {
            using (var PropertyNotSet = this.EvalHsl(DefaultCursor, AllNames))
                using (var Friction = this.GetServer(AllNames))
                    this.SimpleCast(Friction, PropertyNotSet, DefaultCursor);
        }

        /// <summary>
        /// Each index draws the same KeyToKeyInput shape over the whole rectangle; the index only
        /// picks the colors.
        /// </summary>
        private void ColumnBlob(TUIRectangle JustAInt32, int CanSeek)
        {
            using (var PropertyNotSet = this.EvalHsl(JustAInt32, CanSeek))
                using (var Friction = this.GetServer(CanSeek))
                    this.KeyToKeyInput(Friction, PropertyNotSet, JustAInt32);
        }

        /// <summary>
        /// A backing shape is drawn first over the full rectangle by TestMapMember in XmlData's own
        /// pen and brush, then the index-colored KeyToKeyInput shape inside it.
        /// </summary>
        private void SetEndpoint(TUIRectangle StartTag, int IsPartialPart)
        {
            this.TestMapMember(this.XmlData.BaseTimeUtc, this.XmlData.ConnectionType, StartTag);

            // The inner rectangle comes from Inflate with minus one eighth of width and height;
            // for a 16 by 16 cell those amounts are -2 and -2.
            using (var PropertyNotSet = this.EvalHsl(StartTag, IsPartialPart))
                using (var Friction = this.GetServer(IsPartialPart))
                    this.KeyToKeyInput(Friction, PropertyNotSet, TUIRectangle.Inflate(StartTag, -StartTag.Width / 8, -StartTag.Height / 8));
        }

        /// <summary>
        /// Shape by index through AutoShow: 0 the four-point ArrayFor shape, 1 the ArrayToIList
        /// triangle, 2 the KeyToKeyInput shape; 3 or more draws nothing.
        /// </summary>
        private void MiLightGreen(TUIRectangle CurrentResults, int ErrorImagePath)
        {
            using (var PropertyNotSet = this.EvalHsl(CurrentResults, ErrorImagePath))
                using (var Friction = this.GetServer(ErrorImagePath))
                    this.AutoShow(ErrorImagePath, Friction, PropertyNotSet, CurrentResults);
        }

        /// <summary>
        /// EmitStatement draws the index-colored KeyToKeyInput shape first and then a white symbol
        /// chosen by the same index on top of it.
        /// </summary>
        private void StressTest(TUIRectangle FeatureArgs, int IsRetryable)
        {
            using (var PropertyNotSet = this.EvalHsl(FeatureArgs, IsRetryable))
                using (var Friction = this.GetServer(IsRetryable))
                    this.EmitStatement(IsRetryable, Friction, PropertyNotSet, FeatureArgs);
        }

        /// <summary>
        /// The same three symbols as StressTest, but with no backing shape: they are drawn directly
        /// in the index's colors in a rectangle inflated by minus one sixteenth.
        /// </summary>
        private void AddNewEntry(TUIRectangle BeginCount, int Complex)
        {
            using (var PropertyNotSet = this.EvalHsl(BeginCount, Complex))
                using (var Friction = this.GetServer(Complex))
                    this.TrickyCast1(Complex, Friction, PropertyNotSet, BeginCount);
        }

        /// <summary>
        /// Four arrows through CalculateSize: 0 tip toward Bottom, 1 rotated by -45 degrees, 2 by
        /// -135 degrees, 3 tip toward Top. MoveToBlob and GetManagedCopy give indexes 1 and 2 the
        /// same middle colors.
        /// </summary>
        private void PointInPolygon(TUIRectangle SerializedType, int InstructFile)
        {
            using (var PropertyNotSet = this.MoveToBlob(SerializedType, InstructFile))
                using (var Friction = this.GetManagedCopy(InstructFile))
                    this.CalculateSize(InstructFile, Friction, PropertyNotSet, SerializedType);
        }

        /// <summary>
        /// Grey form of PointInPolygon: the same four shapes, with one gradient and one pen for
        /// every index.
        /// </summary>
        private void AddMessageImpl(TUIRectangle VerifiedEmail, int ParameterName)
        {
            using (var PropertyNotSet = this.CommandMode1(VerifiedEmail))
                using (TUIPen Friction = this.FindForwarder())
                    this.CalculateSize(ParameterName, Friction, PropertyNotSet, VerifiedEmail);
        }

        /// <summary>
        /// Colors come from ReadForType's solid brushes; Whitespace2 returns null, and a using
        /// block over null is allowed and disposes nothing.
        /// </summary>
        private void SaveToDisk(TUIRectangle NameToken, int RouteName)
        {
            using (var PropertyNotSet = this.ReadForType(RouteName))
                using (var Friction = this.Whitespace2(RouteName))
                    this.KeyToKeyInput(Friction, PropertyNotSet, NameToken);
        }

        /// <summary>
        /// Index plus one is passed as the number of filled bars, so index 0 already fills one bar
        /// and index 3 fills all four. All four pens and brushes are created up front because
        /// OnShiftTab chooses per bar between the filled and the empty pair.
        /// </summary>
        private void UrlForNew(TUIRectangle ListItemText, int String3)
        {
            using (var Latitude = this.StopEditing())
                using (var Edge = this.DwordDivMod())
                    using (var SourceReader = this.InjectYield(ListItemText))
                        using (var Moving = this.Forward1())
                            this.OnShiftTab(ListItemText, String3 + 1, Latitude, Edge, SourceReader, Moving);
        }

        /// <summary>
        /// EmitAssign and WriteAclRoles have four distinct cases, so each of indexes 0 to 3 gets
        /// its own colors on the same KeyToKeyInput shape.
        /// </summary>
        private void UpdateCaret(TUIRectangle EmptyMember, int ExtraParsers)
        {
            using (var PropertyNotSet = this.EmitAssign(EmptyMember, ExtraParsers))
                using (var Friction = this.WriteAclRoles(ExtraParsers))
                    this.KeyToKeyInput(Friction, PropertyNotSet, EmptyMember);
        }

        /// <summary>
        /// Five arrows through GetRecordCount; SumAggregate and RangesChanged give index 0 the
        /// first colors, 1 to 3 the middle ones and 4 or more the last.
        /// </summary>
        private void SendBundle(TUIRectangle DataContext, int IncludeFiles)
        {
            using (var PropertyNotSet = this.SumAggregate(DataContext, IncludeFiles))
                using (var Friction = this.RangesChanged(IncludeFiles))
                    this.GetRecordCount(IncludeFiles, Friction, PropertyNotSet, DataContext);
        }

        /// <summary>
        /// Grey form of SendBundle: the same five shapes, with one gradient and one pen for every
        /// index.
        /// </summary>
        private void TestJoin(TUIRectangle DisplayName, int TcpSecEndPoint)
        {
            using (var PropertyNotSet = this.CommandMode1(DisplayName))
                using (TUIPen Friction = this.FindForwarder())
                    this.GetRecordCount(TcpSecEndPoint, Friction, PropertyNotSet, DisplayName);
        }

        /// <summary>
        /// Unlike UrlForNew the index is passed unchanged, so index 0 fills no bar and 4 fills all
        /// four; 5 or more looks the same as 4 because OnShiftTab only draws four bars.
        /// </summary>
        private void RunStep2(TUIRectangle NullableGuid, int GotoToken)
        {
            using (var Latitude = this.StopEditing()) 
                using (var Edge = this.DwordDivMod())
                    using (var SourceReader = this.InjectYield(NullableGuid))
                        using (var Moving = this.Forward1())
                            this.OnShiftTab(NullableGuid, GotoToken, Latitude, Edge, SourceReader, Moving);
        }

        /// <summary>
        /// Index 0 fills the KeyToKeyInput shape with XmlData.Assets. Indexes 1 to 3 draw that same
        /// shape and then a LocateView segment whose last two arguments are -π/2 and 0, π/2 or π,
        /// growing by π/2 per index. Index 4 fills the whole shape with ConnectionType instead, and
        /// 5 or more draws nothing.
        /// </summary>
        private void TestDecimal(TUIRectangle ItemsInflight, int IsConditional)
        {
            switch (IsConditional)
            {
                case 0:
                    this.KeyToKeyInput(this.XmlData.BaseTimeUtc, this.XmlData.Assets, ItemsInflight);
                    break;
                case 1:
                    this.KeyToKeyInput(this.XmlData.BaseTimeUtc, this.XmlData.Assets, ItemsInflight);
                    this.LocateView(this.XmlData.BaseTimeUtc, this.XmlData.ConnectionType, ItemsInflight, -Math.PI / 2, 0);
                    break;
                case 2:
                    this.KeyToKeyInput(this.XmlData.BaseTimeUtc, this.XmlData.Assets, ItemsInflight);
                    this.LocateView(this.XmlData.BaseTimeUtc, this.XmlData.ConnectionType, ItemsInflight, -Math.PI / 2, Math.PI / 2);
                    break;
                case 3:
                    this.KeyToKeyInput(this.XmlData.BaseTimeUtc, this.XmlData.Assets, ItemsInflight);
                    this.LocateView(this.XmlData.BaseTimeUtc, this.XmlData.ConnectionType, ItemsInflight, -Math.PI / 2, Math.PI);
                    break;
                case 4:
                    this.KeyToKeyInput(this.XmlData.BaseTimeUtc, this.XmlData.ConnectionType, ItemsInflight);
                    break;
            }
        }

        /// <summary>
        /// SerializeUTC picks the shape: 0 a triangle with its apex toward Bottom, 1 a horizontal
        /// bar, 2 a triangle with its apex toward Top; colors follow EvalHsl and GetServer.
        /// </summary>
        private void ShortAndInt(TUIRectangle ReceiveCalls, int TotalSize)
        {
            using (var PropertyNotSet = this.EvalHsl(ReceiveCalls, TotalSize))
                using (var Friction = this.GetServer(TotalSize))
                    this.SerializeUTC(TotalSize, Friction, PropertyNotSet, ReceiveCalls);
        }

        /// <summary>
        /// TestSetWrapped gets two pens and one brush: the DwordDivMod pen for the part drawn with
        /// XmlData.Assets, and the TestWhereBNot pen with the TakeShouldTake gradient for the
        /// colored part.
        /// </summary>
        private void Compensate(TUIRectangle IsExplicit, int AffectedEntity)
        {
            using (var PropertyNotSet = this.TakeShouldTake(IsExplicit))
                using (var Friction = this.TestWhereBNot())
                    using (var SchmuckIsReal = this.DwordDivMod())
                        this.TestSetWrapped(AffectedEntity, SchmuckIsReal, Friction, PropertyNotSet, IsExplicit);
        }

        /// <summary>
        /// HeaderMotion fills the first Int16Property of its four cells with the colored pair, so
        /// index 0 leaves all four empty and 4 or more fills them all.
        /// </summary>
        private void GetJson(TUIRectangle OtherId, int Int16Property)
        {
            using (var Latitude = this.StopEditing())
                using (var Edge = this.DwordDivMod())
                    using (var SourceReader = this.InjectYield(OtherId))
                        using (var Moving = this.Forward1())
                            this.HeaderMotion(OtherId, Int16Property, Latitude, Edge, SourceReader, Moving);
        }
		#endregion

		#region Gel Pencils

		/// <summary>
		/// Every gradient in this region is built from the rectangle it fills, with -45 and false
		/// as its last two arguments, so they differ only in their two colors. This one is
		/// EmitAssign's index 0 brush.
		/// </summary>
		private TUIBrush TestWhereBIsC(TUIRectangle QuoteName)
		{
			return TUILinearGradientBrush.Create(QuoteName, TUIColor.FromArgb(85, 85, 85), TUIColor.FromArgb(0, 0, 0), -45, false);
		}

		/// <summary>
		/// Pen for EmitAssign's index 0, paired with TestWhereBIsC in UpdateCaret.
		/// </summary>
		private TUIPen SetTextLength()
		{
			return TryMoveToAnyOf(TUIColor.FromArgb(0, 0, 0));
		}

        /// <summary>
        /// Brush for filled bars and boxes in the rating and box sets; it needs the rectangle
        /// because the gradient spans it.
        /// </summary>
        private TUIBrush InjectYield(TUIRectangle OriginalString)
        {
            return TUILinearGradientBrush.Create(OriginalString, TUIColor.FromArgb(122, 152, 183), TUIColor.FromArgb(48, 94, 142), -45, false);
        }

        /// <summary>
        /// Pen for filled bars and boxes, paired with InjectYield.
        /// </summary>
        private TUIPen StopEditing()
        {
            return TryMoveToAnyOf(TUIColor.FromArgb(0, 46, 95));
        }

        /// <summary>
        /// Pen for the grey arrow sets and for SimpleCast's separate line, which is drawn with it
        /// whatever the index.
        /// </summary>
        private TUIPen FindForwarder()
        {
            return TryMoveToAnyOf(TUIColor.FromArgb(64, 64, 64));
        }

        /// <summary>
        /// The one gradient every index shares in the grey arrow sets.
        /// </summary>
        private TUIBrush CommandMode1(TUIRectangle ThreeSection)
        {
            return TUILinearGradientBrush.Create(ThreeSection, TUIColor.FromArgb(190, 190, 190), TUIColor.FromArgb(150, 150, 150), -45, false);
        }

        /// <summary>
        /// Pen for empty bars and boxes, and for the part of TestSetWrapped drawn with
        /// XmlData.Assets.
        /// </summary>
        private TUIPen DwordDivMod()
        {
            return TryMoveToAnyOf(TUIColor.FromArgb(162, 162, 162));
        }

        /// <summary>
        /// Solid brush for empty bars and boxes; unlike the gradients it needs no rectangle.
        /// </summary>
        private TUIBrush Forward1()
        {
            return TUISolidBrush.Create(TUIColor.FromArgb(213, 213, 213));
        }

        /// <summary>
        /// Pen for index 0 in the three-, four- and five-step pickers, and for index 1 in
        /// WriteAclRoles.
        /// </summary>
        private TUIPen TransformFor()
        {
            return TryMoveToAnyOf(TUIColor.FromArgb(144, 39, 27));
        }

        /// <summary>
        /// Every pen built in this class has width 0.5, so the inner pen EmitStatement derives from
        /// one of them is 0.125 wide.
        /// </summary>
        private static TUIPen TryMoveToAnyOf(TUIColor BaseCodec)
        {
            return TUIPen.Create(BaseCodec, .5);
        }

        /// <summary>
        /// Brush for the first index in the colored pickers, and index 1 in EmitAssign.
        /// </summary>
        private TUIBrush AttackOnValue(TUIRectangle ExampleText)
        {
            return TUILinearGradientBrush.Create(ExampleText, TUIColor.FromArgb(250, 170, 170), TUIColor.FromArgb(240, 100, 100), -45, false);
        }

        /// <summary>
        /// Pen for the default (last) case of every colored pen picker.
        /// </summary>
        private TUIPen Decrypt()
        {
            return TryMoveToAnyOf(TUIColor.FromArgb(35, 95, 30));
        }

        /// <summary>
        /// Brush for the default (last) case of every colored brush picker.
        /// </summary>
        private TUIBrush GetInsideThing(TUIRectangle AppContainer)
        {
            return TUILinearGradientBrush.Create(AppContainer, TUIColor.FromArgb(120, 200, 140), TUIColor.FromArgb(70, 180, 100), -45, false);
        }

        /// <summary>
        /// Middle pen in the pickers, and the pen for the colored part of the Set3Stars icon.
        /// </summary>
        private TUIPen TestWhereBNot()
        {
            return TryMoveToAnyOf(TUIColor.FromArgb(200, 175, 80));
        }

        /// <summary>
        /// Middle brush in the pickers, and the brush for the colored part of the Set3Stars icon.
        /// </summary>
        private TUIBrush TakeShouldTake(TUIRectangle PaddingTop)
        {
            return TUILinearGradientBrush.Create(PaddingTop, TUIColor.FromArgb(255, 235, 180), TUIColor.FromArgb(255, 215, 75), -45, false);
        }

        /// <summary>
        /// Three-step pen picker: 0, 1, and any other value. It lines up case for case with EvalHsl
        /// so each index gets a matching pen and brush.
        /// </summary>
        private TUIPen GetServer(int CheckpointData)
        {
            switch (CheckpointData)
            {
                case 0:
                    return this.TransformFor();
                case 1:
                    return this.TestWhereBNot();
                default:
                    return this.Decrypt();
            }
        }

        /// <summary>
        /// Three-step brush picker matching GetServer; negative values also fall into the default
        /// case.
        /// </summary>
        private TUIBrush EvalHsl(TUIRectangle WebSiteName, int MasterName)
        {
            switch (MasterName)
            {
                case 0:
                    return this.AttackOnValue(WebSiteName);
                case 1:
                    return this.TakeShouldTake(WebSiteName);
                default:
                    return this.GetInsideThing(WebSiteName);
            }
        }

        /// <summary>
        /// Four-step pen picker in which indexes 1 and 2 share the middle pen, so two of four icons
        /// look alike in color.
        /// </summary>
        private TUIPen GetManagedCopy(int Iterations)
        {
            switch (Iterations)
            {
                case 0:
                    return this.TransformFor();
                case 1:
                case 2:
                    return this.TestWhereBNot();
                default:
                    return this.Decrypt();
            }
        }

        /// <summary>
        /// Four-step brush picker matching GetManagedCopy, with 1 and 2 sharing the middle brush.
        /// </summary>
        private TUIBrush MoveToBlob(TUIRectangle DecimalRange, int EditMode)
        {
            switch (EditMode)
            {
                case 0:
                    return this.AttackOnValue(DecimalRange);
                case 1:
                case 2:
                    return this.TakeShouldTake(DecimalRange);
                default:
                    return this.GetInsideThing(DecimalRange);
            }
        }

        /// <summary>
        /// Four-step pen picker with a distinct pen per index, starting from the SetTextLength pen
        /// at 0.
        /// </summary>
        private TUIPen WriteAclRoles(int Interceptor)
        {
            switch (Interceptor)
            {
                case 0:
                    return this.SetTextLength();
                case 1:
                    return this.TransformFor();
                case 2:
                    return this.TestWhereBNot();
                default:
                    return this.Decrypt();
            }
        }

        /// <summary>
        /// Four-step brush picker matching WriteAclRoles case for case.
        /// </summary>
        private TUIBrush EmitAssign(TUIRectangle NullOne, int MojePrezime)
        {
            switch (MojePrezime)
            {
                case 0:
                    return this.TestWhereBIsC(NullOne);
                case 1:
                    return this.AttackOnValue(NullOne);
                case 2:
                    return this.TakeShouldTake(NullOne);
                default:
                    return this.GetInsideThing(NullOne);
            }
        }

        /// <summary>
        /// Five-step pen picker: 0 first, 1 to 3 middle, 4 or more last.
        /// </summary>
        private TUIPen RangesChanged(int Jobname)
        {
            switch (Jobname)
            {
                case 0:
                    return this.TransformFor();
                case 1:
                case 2:
                case 3:
                    return this.TestWhereBNot();
                default:
                    return this.Decrypt();
            }
        }

        /// <summary>
        /// Five-step brush picker matching RangesChanged.
        /// </summary>
        private TUIBrush SumAggregate(TUIRectangle HasStackTrace, int CanToggle)
        {
            switch (CanToggle)
            {
                case 0:
                    return this.AttackOnValue(HasStackTrace);
                case 1:
                case 2:
                case 3:
                    return this.TakeShouldTake(HasStackTrace);
                default:
                    return this.GetInsideThing(HasStackTrace);
            }
        }

        /// <summary>
        /// Solid brushes only, so no rectangle is needed; each of indexes 0, 1 and 2 has its own
        /// color and any other value takes the default.
        /// </summary>
        private TUIBrush ReadForType(int IsNestedPublic)
        {
            switch (IsNestedPublic)
            {
                case 0:
                    return TUISolidBrush.Create(Colors.Black);
                case 1:
                    return TUISolidBrush.Create(TUIColor.FromArgb(191, 191, 191));
                case 2:
                    return TUISolidBrush.Create(TUIColor.FromArgb(255, 141, 137));
                default:
                    return TUISolidBrush.Create(TUIColor.FromArgb(255, 0, 0));
            }
        }

        /// <summary>
        /// Returns null for every value; SaveToDisk hands that null to KeyToKeyInput as the pen.
        /// </summary>
        private TUIPen Whitespace2(int SerializerType)
        {
            return null;
        }


		#endregion

		#region PolygonHelpers

		/// <summary>
		/// Six (x, y) pairs on an 8-unit grid, scaled by Reparse for EnsureType.
		/// </summary>
		private static readonly int[] ZoomManually = { 0, 5, 1, 4, 3, 5, 5, 0, 8, 0, 3, 8 };

		/// <summary>
		/// Reads the table as (x, y) pairs and maps each onto the rectangle: x = Left + gx * Width
		/// / size and y = Top + gy * Height / size. For Left 10, Width 16, size 8 and gx 5, x is 10
		/// + 5 * 16 / 8 = 20. An odd-length table would drop its last value because the point count
		/// is Length / 2.
		/// </summary>
		private static TPointF[] Reparse(TUIRectangle ItemId, int[] IsPrimitive, double SmtpServer)
		{
			TPointF[] Iterator = new TPointF[IsPrimitive.Length / 2];
			for (int DestStart = 0; DestStart < Iterator.Length; DestStart++)
			{
				double ItemType = ItemId.Left + IsPrimitive[DestStart * 2] * ItemId.Width / SmtpServer;
				Iterator[DestStart] = new TPointF(ItemType, ItemId.Top + IsPrimitive[DestStart * 2 + 1] * ItemId.Height / SmtpServer);
			}
			return Iterator;
		}

		/// <summary>
		/// Twelve (x, y) pairs on a 16-unit grid, scaled by Reparse for IsValueType.
		/// </summary>
		private static readonly int[] Partials = { 0, 3, 3, 0, 8, 5, 13, 0, 16, 3, 11, 8, 16, 13, 13, 16, 8, 11, 3, 16, 0, 13, 5, 8 };
		/// <summary>
		/// Six (x, y) pairs on a 32-unit grid describing one half of a symmetric polygon; its first
		/// and last pairs have x 16, half of 32, so they sit on the mirror line.
		/// </summary>
		private static readonly int[] IsPersistent = { 16, 2, 12, 13, 1, 13, 10, 20, 6, 31, 16, 24 };

		/// <summary>
		/// Builds one half polygon from the table plus two closing points. With BackContent true, x
		/// is measured from Right leftward instead of from Left, giving the mirrored half. For the
		/// 12-entry IsPersistent the array has 12 / 2 + 2 = 8 points: six scaled pairs, then the
		/// two set below.
		/// </summary>
		private static TPointF[] FormatInteger(TUIRectangle ParentProperty, int[] InputCount, double InstanceId, bool BackContent)
		{
			TPointF[] EndReference = new TPointF[InputCount.Length / 2 + 2];
			for (int IsBinding = 0; IsBinding < EndReference.Length - 2; IsBinding++)
			{
				double ItemType = BackContent ? ParentProperty.Right - InputCount[IsBinding * 2] * ParentProperty.Width / InstanceId : ParentProperty.Left + InputCount[IsBinding * 2] * ParentProperty.Width / InstanceId;
				EndReference[IsBinding] = new TPointF(ItemType, ParentProperty.Top + InputCount[IsBinding * 2 + 1] * ParentProperty.Height / InstanceId);
			}
			// Repeats the first point so the outline returns to its start.
			EndReference[EndReference.Length - 2] = EndReference[0];
			// Ends at the first point's X and the rectangle's vertical middle, so the half closes
			// along the line x = first X.
			EndReference[EndReference.Length - 1] = new TPointF(EndReference[0].X, ParentProperty.Top + ParentProperty.Height / 2);

			return EndReference;
		}

		/// <summary>
		/// Builds a full symmetric polygon from one half. For 12 entries the array holds 12 - 2 =
		/// 10 points: the first loop fills 0 to 5 from the table as given, and the second mirrors
		/// pairs 1 to 4 into slots 9, 8, 7 and 6.
		/// </summary>
		private static TPointF[] OnOrderExpired(TUIRectangle SchedName, int[] Writers, double DefaultToken)
		{
			TPointF[] ByLanguage = new TPointF[Writers.Length - 2];
			for (int DestStart = 0; DestStart < Writers.Length / 2; DestStart++)
			{
				double ItemType = SchedName.Left + Writers[DestStart * 2] * SchedName.Width / DefaultToken;
				ByLanguage[DestStart] = new TPointF(ItemType, SchedName.Top + Writers[DestStart * 2 + 1] * SchedName.Height / DefaultToken);
			}
			// The first and last pairs are skipped because in IsPersistent they lie on the mirror
			// line and would repeat. Writing from the end backward keeps the outline in order
			// around the shape.
			for (int Signers = 1; Signers < Writers.Length / 2 - 1; Signers++)
			{
				double Isolated = SchedName.Right - Writers[Signers * 2] * SchedName.Width / DefaultToken;
				ByLanguage[ByLanguage.Length - Signers] = new TPointF(Isolated, SchedName.Top + Writers[Signers * 2 + 1] * SchedName.Height / DefaultToken);
			}
			return ByLanguage;
		}

		/// <summary>
		/// Fills the ReadUInt64 arrow, whose tip is at the bottom center of the rectangle.
		/// </summary>
		private void OperatorNN(TUIPen Latitude, TUIBrush CanGet, TUIRectangle HasTypes)
		{
			this.XmlData.TestDropDups(Latitude, CanGet, ReadUInt64(HasTypes));
		}

		/// <summary>
		/// Seven points of an arrow: a shaft from a quarter to three quarters of the width,
		/// reaching from Top to the vertical middle, then a head across the full width with its tip
		/// at the bottom center. For an 8 by 8 rectangle at the origin: (2,0), (6,0), (6,4), (8,4),
		/// (4,8), (0,4), (2,4).
		/// </summary>
		private static TPointF[] ReadUInt64(TUIRectangle DisplayText)
		{
			return new[]{
				new TPointF (DisplayText.Left + DisplayText.Width / 4, DisplayText.Top),
				new TPointF (DisplayText.Right - DisplayText.Width / 4, DisplayText.Top),
				new TPointF (DisplayText.Right - DisplayText.Width / 4, DisplayText.Top + DisplayText.Height / 2),
				new TPointF (DisplayText.Right, DisplayText.Top + DisplayText.Height / 2),
				new TPointF (DisplayText.Left + DisplayText.Width / 2, DisplayText.Bottom),
				new TPointF (DisplayText.Left, DisplayText.Top + DisplayText.Height / 2),
				new TPointF (DisplayText.Left + DisplayText.Width / 4, DisplayText.Top + DisplayText.Height / 2),
			};
		}

		/// <summary>
		/// ReadUInt64's arrow with y mirrored: the shaft runs from Bottom to the middle and the tip
		/// is at the top center.
		/// </summary>
		private void DateHeader(TUIPen ExecuteId, TUIBrush HasCookies, TUIRectangle ArgExpr)
		{
			this.XmlData.TestDropDups(ExecuteId, HasCookies, new[]{
				new TPointF (ArgExpr.Left + ArgExpr.Width / 4, ArgExpr.Bottom),
				new TPointF (ArgExpr.Right - ArgExpr.Width / 4, ArgExpr.Bottom),
				new TPointF (ArgExpr.Right - ArgExpr.Width / 4, ArgExpr.Top + ArgExpr.Height / 2),
				new TPointF (ArgExpr.Right, ArgExpr.Top + ArgExpr.Height / 2),
				new TPointF (ArgExpr.Left + ArgExpr.Width / 2, ArgExpr.Top),
				new TPointF (ArgExpr.Left, ArgExpr.Top + ArgExpr.Height / 2),
				new TPointF (ArgExpr.Left + ArgExpr.Width / 4, ArgExpr.Top + ArgExpr.Height / 2),
			});
		}

		/// <summary>
		/// ReadUInt64's arrow with x and y roles swapped: the shaft starts at Left and the tip is
		/// at the middle of the Right edge.
		/// </summary>
		private void GetSentences1(TUIPen ReflectionEx, TUIBrush OffsetLayer, TUIRectangle IsOperator)
		{
			this.XmlData.TestDropDups(ReflectionEx, OffsetLayer, new TPointF[]{
				new TPointF (IsOperator.Left, IsOperator.Top + IsOperator.Height / 4),
				new TPointF (IsOperator.Left, IsOperator.Bottom - IsOperator.Height / 4),
				new TPointF (IsOperator.Left + IsOperator.Width / 2, IsOperator.Bottom - IsOperator.Height / 4),
				new TPointF (IsOperator.Left + IsOperator.Width / 2, IsOperator.Bottom),
				new TPointF (IsOperator.Right, IsOperator.Top + IsOperator.Height / 2),
				new TPointF (IsOperator.Left + IsOperator.Width / 2, IsOperator.Top),
				new TPointF (IsOperator.Left + IsOperator.Width / 2, IsOperator.Top + IsOperator.Height / 4),
			});
		}

		/// <summary>
		/// Rotates each ReadUInt64 point about the rectangle's center by NamespaceUri degrees: x' =
		/// cx + dx·cos - dy·sin and y' = cy + dx·sin + dy·cos. At -45 degrees (cos 0.707, sin
		/// -0.707) the tip of an 8 by 8 arrow, at offset (0, 4), moves to about (2.83, 2.83),
		/// toward Right and Bottom; at -135 it moves to about (2.83, -2.83), toward Right and Top.
		/// </summary>
		private void ImplicitGrant(TUIPen CustomerName, TUIBrush Minute, TUIRectangle KeyRemapMode, double NamespaceUri)
		{
			TPointF[] NoChildren = ReadUInt64(KeyRemapMode);
			double BackCommand = Math.Cos(NamespaceUri * Math.PI / 180);
			double CustomValue = Math.Sin(NamespaceUri * Math.PI / 180);
			double Srid = KeyRemapMode.Left + KeyRemapMode.Width / 2;
			double AltTextTable = KeyRemapMode.Top + KeyRemapMode.Height / 2;
			TPointF[] DifferentPackageSymbol = new TPointF[NoChildren.Length];
			for (int MaybeNull = 0; MaybeNull < NoChildren.Length; MaybeNull++)
			{
				double DBNull = NoChildren[MaybeNull].X;
				double DecimalString = NoChildren[MaybeNull].Y;
				double Skip = DBNull - Srid;
				double OffsetX = DecimalString - AltTextTable;
				DifferentPackageSymbol[MaybeNull] = new TPointF(Srid + Skip * BackCommand - OffsetX * CustomValue, AltTextTable + Skip * CustomValue + OffsetX * BackCommand);
			}

			this.XmlData.TestDropDups(CustomerName, Minute, DifferentPackageSymbol);
		}

		/// <summary>
		/// Three-arrow shapes: 0 tip toward Bottom, 1 toward Right, 2 toward Top; any other value
		/// draws nothing.
		/// </summary>
		private void CheckTargets(int InMemory, TUIPen Friction, TUIBrush PropertyNotSet, TUIRectangle ClassOrder)
		{
			switch (InMemory)
			{
				case 0:
					this.OperatorNN(Friction, PropertyNotSet, ClassOrder);
					break;
				case 1:
					this.GetSentences1(Friction, PropertyNotSet, ClassOrder);
					break;
				case 2:
					this.DateHeader(Friction, PropertyNotSet, ClassOrder);
					break;
			}
		}

		/// <summary>
		/// Four-arrow shapes: 0 tip toward Bottom, 1 toward Right and Bottom, 2 toward Right and
		/// Top, 3 toward Top; any other value draws nothing.
		/// </summary>
		private void CalculateSize(int RunningSince, TUIPen OriginalPath, TUIBrush ThrowError, TUIRectangle Writes)
		{
			switch (RunningSince)
			{
				case 0:
					this.OperatorNN(OriginalPath, ThrowError, Writes);
					break;
				case 1:
					this.ImplicitGrant(OriginalPath, ThrowError, Writes, -45);
					break;
				case 2:
					this.ImplicitGrant(OriginalPath, ThrowError, Writes, -135);
					break;
				case 3:
					this.DateHeader(OriginalPath, ThrowError, Writes);
					break;
			}
		}

		/// <summary>
		/// Five-arrow shapes stepping from Bottom to Top: 0 down, 1 toward Right and Bottom, 2
		/// Right, 3 toward Right and Top, 4 up; any other value draws nothing.
		/// </summary>
		private void GetRecordCount(int Buffers, TUIPen Ruleset, TUIBrush OutputCache, TUIRectangle OptionalValue)
		{
			switch (Buffers)
			{
				case 0:
					this.OperatorNN(Ruleset, OutputCache, OptionalValue);
					break;
				case 1:
					this.ImplicitGrant(Ruleset, OutputCache, OptionalValue, -45);
					break;
				case 2:
					this.GetSentences1(Ruleset, OutputCache, OptionalValue);
					break;
				case 3:
					this.ImplicitGrant(Ruleset, OutputCache, OptionalValue, -135);
					break;
				case 4:
					this.DateHeader(Ruleset, OutputCache, OptionalValue);
					break;

			}
		}
		#endregion

		#region Symbols

		/// <summary>
		/// Draws a line with its own FindForwarder pen first, disposed right after, then the
		/// ten-point outline in the caller's colors. Both use eighths of the rectangle: for
		/// 0,0,16,16 the step is 2, the line runs from (2,2) to (4,14) and the outline starts and
		/// ends at (2,2).
		/// </summary>
		private void SimpleCast(TUIPen HttpResponse, TUIBrush HasOutModifier, TUIRectangle PhysicalPath)
		{
			double DBI64 = PhysicalPath.Width / 8;
			double OffsetY = PhysicalPath.Height / 8;

			using (var Friction = this.FindForwarder())
			{
				this.XmlData.CreateNewType(Friction, PhysicalPath.Left + DBI64, PhysicalPath.Top + OffsetY, PhysicalPath.Left + 2 * DBI64, PhysicalPath.Bottom - OffsetY);
			}

			this.XmlData.DeepClone(HttpResponse, HasOutModifier, new[] {
				new TPointF (PhysicalPath.Left+DBI64,PhysicalPath.Top+OffsetY),
				new TPointF (PhysicalPath.Left+2*DBI64,PhysicalPath.Top+OffsetY/2),
				new TPointF(PhysicalPath.Left+5*DBI64,PhysicalPath.Top+3*OffsetY/2),
				new TPointF (PhysicalPath.Right-2*DBI64,PhysicalPath.Top+2*OffsetY),
				new TPointF(PhysicalPath.Left+5*DBI64,PhysicalPath.Top+7*OffsetY/2),
				new TPointF(PhysicalPath.Left+2*DBI64,PhysicalPath.Top+5*OffsetY/2),
				new TPointF(PhysicalPath.Left+3*DBI64/2,PhysicalPath.Top+9*OffsetY/2),
				new TPointF(PhysicalPath.Left+3*DBI64/2,PhysicalPath.Top+9*OffsetY/2),
				new TPointF(PhysicalPath.Left+3*DBI64/2,PhysicalPath.Top+9*OffsetY/2),
				new TPointF(PhysicalPath.Left+DBI64,PhysicalPath.Top+OffsetY)
				});
		}

		/// <summary>
		/// Passes the rectangle's center and half sizes, with angles 0 to 2π, to
		/// AddressTwo.GetFolder and draws the returned points. For a 20 by 10 rectangle at the
		/// origin that is center (10,5) with half sizes 10 and 5.
		/// </summary>
		private void KeyToKeyInput(TUIPen ListStore, TUIBrush Nearest, TUIRectangle CustomErrors)
		{
			double DBI64 = CustomErrors.Width / 2;
			double OffsetY = CustomErrors.Height / 2;

			TPointF[] PreviousSibling = AddressTwo.GetFolder(CustomErrors.Left + DBI64, CustomErrors.Top + OffsetY, DBI64, OffsetY, 0, 0, 2 * Math.PI);

			this.XmlData.DeepClone(ListStore, Nearest, PreviousSibling);
		}

		/// <summary>
		/// Same center and half sizes as KeyToKeyInput, but only over the angle range given by the
		/// last two arguments, with the returned points closed back to the center.
		/// </summary>
		private void LocateView(TUIPen FolderSize, TUIBrush Website, TUIRectangle ErrorSubcode, double PrevSibling, double ItemConverter)
		{
			double DBI64 = ErrorSubcode.Width / 2;
			double OffsetY = ErrorSubcode.Height / 2;
			TPointF[] CustomErrors = AddressTwo.GetFolder(ErrorSubcode.Left + DBI64, ErrorSubcode.Top + OffsetY, DBI64, OffsetY, 0, PrevSibling, ItemConverter);

			// Three slots are added: a copy of the last returned point, then the center twice, so
			// the outline runs back from the arc to the middle.
			Array.Resize(ref CustomErrors, CustomErrors.Length + 3);
			CustomErrors[CustomErrors.Length - 3] = CustomErrors[CustomErrors.Length - 4];
			CustomErrors[CustomErrors.Length - 2] = new TPointF(ErrorSubcode.Left + DBI64, ErrorSubcode.Top + OffsetY);
			CustomErrors[CustomErrors.Length - 1] = new TPointF(ErrorSubcode.Left + DBI64, ErrorSubcode.Top + OffsetY);

			this.XmlData.DeepClone(FolderSize, Website, CustomErrors);
		}

		/// <summary>
		/// Hands the rectangle and colors to GenericWriter.ResolveOrThrow with clipping style None
		/// and the value 0.2; only SetEndpoint calls it.
		/// </summary>
		private void TestMapMember(TUIPen RepeatInterval, TUIBrush Verified, TUIRectangle Replacement)
		{
			GenericWriter.ResolveOrThrow(this.XmlData, Replacement, TClippingStyle.None, 0.2, Verified, RepeatInterval);
		}

		/// <summary>
		/// Triangle with equal sides: its height is Width·√3/2, and split centers it vertically.
		/// For a 10 by 10 rectangle the height is about 8.66 and split about 0.67, so the apex is
		/// at y 0.67 and the base at y 9.33.
		/// </summary>
		private void ArrayToIList(TUIPen ZoomCollection, TUIBrush Consumer, TUIRectangle IsArray)
		{
			double Rooms = IsArray.Width * Math.Sqrt(3) / 2;
			double split = (IsArray.Height - Rooms) / 2;


			this.XmlData.TestDropDups(ZoomCollection, Consumer, new TPointF[]{
				new TPointF(IsArray.Left + IsArray.Width / 2, IsArray.Top + split),
				new TPointF(IsArray.Left, IsArray.Bottom - split),
				new TPointF(IsArray.Right, IsArray.Bottom - split)
				});
		}

		/// <summary>
		/// Same layout as ArrayToIList but with height fixed at half the width; for a 16 by 16
		/// rectangle split is 4, so the apex is at y 4 and the base at y 12.
		/// </summary>
		private void TestInt64RefId(TUIPen Tagger, TUIBrush FieldHandle, TUIRectangle PrimaryKeySql)
		{
			double Rooms = PrimaryKeySql.Width / 2;
			double split = (PrimaryKeySql.Height - Rooms) / 2;


			this.XmlData.TestDropDups(Tagger, FieldHandle, new TPointF[]{
				new TPointF(PrimaryKeySql.Left + PrimaryKeySql.Width / 2, PrimaryKeySql.Top + split),
				new TPointF(PrimaryKeySql.Left, PrimaryKeySql.Bottom - split),
				new TPointF(PrimaryKeySql.Right, PrimaryKeySql.Bottom - split)
				});
		}

		/// <summary>
		/// TestInt64RefId's triangle flipped: apex at Bottom - split and base at Top + split.
		/// </summary>
		private void Unpublish(TUIPen OnLabel, TUIBrush ClientState, TUIRectangle IsInternal)
		{
			double Rooms = IsInternal.Width / 2;
			double split = (IsInternal.Height - Rooms) / 2;


			this.XmlData.TestDropDups(OnLabel, ClientState, new TPointF[]{
				new TPointF(IsInternal.Left + IsInternal.Width / 2, IsInternal.Bottom - split),
				new TPointF(IsInternal.Left, IsInternal.Top + split),
				new TPointF(IsInternal.Right, IsInternal.Top + split)
				});
		}

		/// <summary>
		/// Four-point shape through the midpoints of the top, left, bottom and right edges.
		/// </summary>
		private void ArrayFor(TUIPen RawOptions, TUIBrush FormId, TUIRectangle IsOriginalFile)
		{
			this.XmlData.TestDropDups(RawOptions, FormId, new TPointF[]{
				new TPointF(IsOriginalFile.Left + IsOriginalFile.Width / 2, IsOriginalFile.Top),
				new TPointF(IsOriginalFile.Left, IsOriginalFile.Top + IsOriginalFile.Height / 2),
				new TPointF(IsOriginalFile.Left + IsOriginalFile.Width / 2, IsOriginalFile.Bottom),
				new TPointF(IsOriginalFile.Right, IsOriginalFile.Top + IsOriginalFile.Height / 2),
				});
		}

		/// <summary>
		/// Draws the ZoomManually table scaled to the rectangle on its 8-unit grid.
		/// </summary>
		private void EnsureType(TUIPen CurrentTab, TUIBrush HeaderView, TUIRectangle JoinVariable)
		{
			this.XmlData.TestDropDups(CurrentTab, HeaderView, Reparse(JoinVariable, ZoomManually, 8));
		}

		/// <summary>
		/// Two boxes spanning 3/8 to 5/8 of the width: a tall one from Top down 4.5/8 of the height
		/// and a short one from 6/8 to the bottom. With height 16 they cover y 0 to 9 and 12 to 16,
		/// leaving a gap between them.
		/// </summary>
		private void DoClearToolBar(TUIPen IsUnix, TUIBrush Claims, TUIRectangle ShowWarnings)
		{
			this.XmlData.CreateColumns(IsUnix, Claims, ShowWarnings.Left + ShowWarnings.Width * 3 / 8, ShowWarnings.Top, ShowWarnings.Width * 2 / 8, ShowWarnings.Height * 4.5 / 8);
			this.XmlData.CreateColumns(IsUnix, Claims, ShowWarnings.Left + ShowWarnings.Width * 3 / 8, ShowWarnings.Top + ShowWarnings.Height * 6 / 8, ShowWarnings.Width * 2 / 8, ShowWarnings.Height * 2 / 8);
		}

		/// <summary>
		/// Draws the Partials table scaled to the rectangle on its 16-unit grid.
		/// </summary>
		private void IsValueType(TUIPen NextCommandId, TUIBrush BuildLogger, TUIRectangle QueueEndpoint)
		{
			this.XmlData.TestDropDups(NextCommandId, BuildLogger, Reparse(QueueEndpoint, Partials, 16));
		}

		/// <summary>
		/// Index 0 the ArrayFor shape, 1 the ArrayToIList triangle, 2 the KeyToKeyInput shape; any
		/// other value draws nothing.
		/// </summary>
		private void AutoShow(int DependencyType, TUIPen CssRule, TUIBrush DataSource, TUIRectangle Description)
		{
			switch (DependencyType)
			{
				case 0:
					this.ArrayFor(CssRule, DataSource, Description);
					break;
				case 1:
					this.ArrayToIList(CssRule, DataSource, Description);
					break;
				case 2:
					this.KeyToKeyInput(CssRule, DataSource, Description);
					break;
			}
		}

		/// <summary>
		/// The background is drawn before the symbol. The symbol uses a white brush and a pen of
		/// the same color at a quarter of the given pen's width, both disposed before returning.
		/// </summary>
		private void EmitStatement(int VarCallsites, TUIPen AddressType, TUIBrush UrlPathSegment, TUIRectangle RefireCount)
		{
			this.KeyToKeyInput(AddressType, UrlPathSegment, RefireCount);

			using (TUIBrush Fore = TUISolidBrush.Create(Colors.White))
			{
				using (TUIPen Outter = TUIPen.Create(AddressType.Color, AddressType.Width / 4))
				{

					// Index 0 uses a rectangle inflated by minus one sixth, 1 and 2 by minus one
					// eighth; 3 or more leaves only the background.
					switch (VarCallsites)
					{
						case 0:
							this.IsValueType(Outter, Fore, TUIRectangle.Inflate(RefireCount, -RefireCount.Width / 6, -RefireCount.Height / 6));
							break;
						case 1:
							this.DoClearToolBar(Outter, Fore, TUIRectangle.Inflate(RefireCount, -RefireCount.Width / 8, -RefireCount.Height / 8));
							break;
						case 2:
							this.EnsureType(Outter, Fore, TUIRectangle.Inflate(RefireCount, -RefireCount.Width / 8, -RefireCount.Height / 8));
							break;

					}
				}
			}
		}

		/// <summary>
		/// The EmitStatement symbols without a background, each in a rectangle inflated by minus
		/// one sixteenth and drawn in the caller's pen and brush; any other value draws nothing.
		/// </summary>
		private void TrickyCast1(int CurrentField, TUIPen ImageUrl, TUIBrush Constraint, TUIRectangle FileSuffix)
		{
			switch (CurrentField)
			{
				case 0:
					this.IsValueType(ImageUrl, Constraint, TUIRectangle.Inflate(FileSuffix, -FileSuffix.Width / 16, -FileSuffix.Height / 16));
					break;
				case 1:
					this.DoClearToolBar(ImageUrl, Constraint, TUIRectangle.Inflate(FileSuffix, -FileSuffix.Width / 16, -FileSuffix.Height / 16));
					break;
				case 2:
					this.EnsureType(ImageUrl, Constraint, TUIRectangle.Inflate(FileSuffix, -FileSuffix.Width / 16, -FileSuffix.Height / 16));
					break;
			}
		}

		/// <summary>
		/// Four bars of rising height, all ending at the rectangle's Bottom: bar i starts at Top +
		/// (3 - i)·H/4 and is (i + 1)·H/4 tall. Bars below PrimalityTest take the first pen and
		/// brush, the rest the second. For width 20 each column is 5 wide and the bar is inset by 1
		/// on each side: bar 2 spans x 11 to 14.
		/// </summary>
		private void OnShiftTab(TUIRectangle CaretBlinkTime, int PrimalityTest, TUIPen PendingInvite, TUIPen Queues, TUIBrush StatusCode, TUIBrush Implementation)
		{
			double Throw = CaretBlinkTime.Width / 4;
			double Block = CaretBlinkTime.Width / 20;
			double Capacity = CaretBlinkTime.Height / 4;

			for (int i = 0; i < 4; i++)
			{
				TUIBrush B = i < PrimalityTest ? StatusCode : Implementation;
				TUIPen P = i < PrimalityTest ? PendingInvite : Queues;
				this.XmlData.CreateColumns(P, B, CaretBlinkTime.Left + Throw * i + Block, CaretBlinkTime.Top + (3 - i) * Capacity, Throw - 2 * Block, (i + 1) * Capacity);
			}
		}

		/// <summary>
		/// A 2 by 2 grid filled in reading order: i % 2 gives the column and i / 2 the row, and
		/// each cell is inset by a twentieth of the width and height. For 20 by 20 the cells are 8
		/// by 8 at (1,1), (11,1), (1,11) and (11,11); cells below ImportsClauses take the first pen
		/// and brush.
		/// </summary>
		private void HeaderMotion(TUIRectangle IsImport, int ImportsClauses, TUIPen CounterHelp, TUIPen PropertyValue, TUIBrush CleanShutdown, TUIBrush CopyState)
		{
			double Throw = IsImport.Width / 2;
			double Block = IsImport.Width / 20;
			double Capacity = IsImport.Height / 2;
			double debounce = IsImport.Height / 20;

			for (int i = 0; i < 4; i++)
			{
				TUIBrush B = i < ImportsClauses ? CleanShutdown : CopyState;
				TUIPen P = i < ImportsClauses ? CounterHelp : PropertyValue;
				this.XmlData.CreateColumns(P, B, IsImport.Left + (i % 2) * Throw + Block, IsImport.Top + (int)(i / 2) * Capacity + debounce, Throw - 2 * Block, Capacity - 2 * debounce);
			}
		}

		/// <summary>
		/// Index 0 the triangle with its apex toward Bottom, 1 a box, 2 the triangle with its apex
		/// toward Top; any other value draws nothing.
		/// </summary>
		private void SerializeUTC(int TrueExpression, TUIPen Attendance, TUIBrush Segments, TUIRectangle DeclaredKeys)
		{
			switch (TrueExpression)
			{
				case 0:
					this.Unpublish(Attendance, Segments, DeclaredKeys);
					break;
				case 1:
					// The bar spans the full width and the height from 3/8 to 5/8, centered
					// vertically.
					this.XmlData.CreateColumns(Attendance, Segments, DeclaredKeys.Left, DeclaredKeys.Top + DeclaredKeys.Height * 3 / 8, DeclaredKeys.Width, DeclaredKeys.Height * 2 / 8);
					break;
				case 2:
					this.TestInt64RefId(Attendance, Segments, DeclaredKeys);
					break;
			}
		}

		/// <summary>
		/// Index 0 draws the whole IsPersistent polygon with the first pen and XmlData.Assets, and
		/// index 2 or more draws it with the second pen and brush. Index 1 splits it: the half
		/// measured from Right gets the Assets brush, and the half measured from Left gets the
		/// second pen and brush.
		/// </summary>
		private void TestSetWrapped(int IsRejected, TUIPen LargeImage, TUIPen IsByRef, TUIBrush IsEndTag, TUIRectangle PreviousChar)
		{
			switch (IsRejected)
			{
				case 0:
					this.AddValidator(LargeImage, this.XmlData.Assets, PreviousChar);
					break;
				case 1:
					this.VariadicArgs3c(LargeImage, this.XmlData.Assets, PreviousChar, true);
					this.VariadicArgs3c(IsByRef, IsEndTag, PreviousChar, false);
					break;
				default:
					this.AddValidator(IsByRef, IsEndTag, PreviousChar);
					break;
			}
		}

		/// <summary>
		/// One half of the IsPersistent polygon on its 32-unit grid; NotRequired true measures x
		/// from Right, false from Left.
		/// </summary>
		private void VariadicArgs3c(TUIPen IsUnhandled, TUIBrush ProjectItems, TUIRectangle ColonToken, bool NotRequired)
		{
			this.XmlData.TestDropDups(IsUnhandled, ProjectItems, FormatInteger(ColonToken, IsPersistent, 32, NotRequired));
		}

		/// <summary>
		/// The whole IsPersistent polygon, mirrored to both sides by OnOrderExpired.
		/// </summary>
		private void AddValidator(TUIPen OnSerialized, TUIBrush AccessorAdd, TUIRectangle Siblings)
		{
			this.XmlData.TestDropDups(OnSerialized, AccessorAdd, OnOrderExpired(Siblings, IsPersistent, 32));
		}

		#endregion
	}
}
