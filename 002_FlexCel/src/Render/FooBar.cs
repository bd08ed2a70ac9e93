using System;
using System.Collections.Generic;
using FlexCel.Core;
using System.Drawing.Drawing2D;


#if FULL
using FlexCel.Winforms;
#endif

#if !(WPF)
using FlexCel.XlsAdapter;
#endif


namespace FlexCel.Render
{
    /// <summary>
    /// Wraps another canvas and keeps a transformation matrix, measuring the text written through it
    /// and accumulating the bounding box of that text in transformed coordinates. Nothing is drawn.
    /// </summary>
    internal class FooBar : LeafCmplx128
    {
        private LeafCmplx128 InnerCanvas;

        private double BoundsLeft;
        private double BoundsRight;
        private double BoundsTop;
        private double BoundsBottom;
        private bool BoundsSet;

        private double[] Matrix = new double[] { 1, 0, 0, 1, 0, 0 };
        private Stack<double[]> SavedMatrices = new Stack<double[]>();

        /// <summary>
        /// Constructs a lightweight transform wrapping the provided canvas.
        /// </summary>
        public FooBar(LeafCmplx128 IsThreadSafe)
        {
            InnerCanvas = IsThreadSafe;
            BoundsLeft = -1;
            BoundsTop = -1;
            BoundsRight = -1;
            BoundsBottom = -1;
        }

        public TUIBrush OptionSet
        {
            get { return null; }
        }

        public TUIBrush ExtentCount
        {
            get { return null; }
        }

        public TUIRectangle AnyChar
        {
            get { return InnerCanvas.AnyChar; }
        }

        public int Relation
        {
            get { return -1; }
        }

        public TUIPen CursorId
        {
            get { return null; }
        }

        public bool Border 
        { 
            get { return false; }
        }

        public void BoxArg(double OtherIds, double ChildPopup, double CreatedAt, double Symbols, string ShellVersion) { }
        public void SetCairoColor(double SaveAs, double AddressFamily, double Annotations, double HasClrType, string ZipFileName, string EventCategory) { }
        public void AsHandled(double IsArbiter, double UserName, double MaxColor, double ValuePlusTwo, int ModelResult, double AutoHideDelay, double OAuthChannel) { }
        public void SetLength() { }
        public void RemoveAt() { }
        public void CreateBuilder(TUIPen FinalValue, TUIBrush RequestToken, TPointF[] FlowDirection) { }
        public void TestRed(TUIPen UsingToken, TUIBrush BirthdayDT, TPointF[] WrittenEvents, TClippingStyle Member6) { }
        public void InfoMessage(TUIPen IndexValue, TUIBrush CaretDisplay, TPointF[][] TestRegister, TClippingStyle IsBoundary) { }
        public void TestReset(TUIPen Layouts, TUIBrush DateTime2, TPointF[] AgeSpecified) { }
        public void SetSkip(TUIPen IsImported, TUIBrush FnMode, TPointF[] Architecture, TClippingStyle ValueIndex) { }
        public void Repeat1(TUIPen IsReadonly, TUIBrush Account, double ReadWriteProp, double Opened, double BlargPlus3, double CanExecute) { }
        public void LoadLayout(TUIImage TargetResult, TUIRectangle BasePath, TUIRectangle NewLineChars, long SecretType, int MessageLog, int Updateable, int SourceVersion, TUIColor CanceledText, System.IO.Stream MaxDocuments) { }
        public void WrapComment(TUIPen ArchiveEvery, double AllVariables, double HasBounds, double FrameworkName, double AccessorAdd) { }
        public void IsInMemory(TUIPen UsingAliases, TPointF[] DirectionToken) { }
        public void GetLogger(TUIPen ContinueToken, double FontWeight, double ReadMode, double JobDetail, double TypeName) { }
        public void SameMag(Int128 VisibilityMask, TUIFont DefaultTag, TUIBrush RoutePrefixUrl, ref double ConditionType, double ServiceCtor, bool MergePolicy, double ShouldBeMapped, MyEndpoints TrueExpr)
        {
            TUISize textSize = InnerCanvas.TestFalseFalse(VisibilityMask, DefaultTag, TrueExpr);
            TPointF topLeft = new TPointF(ConditionType, ServiceCtor - textSize.Height);
            TPointF bottomLeft = new TPointF(ConditionType, ServiceCtor);
            TPointF topRight = new TPointF(ConditionType + textSize.Width, ServiceCtor - textSize.Height);
            TPointF bottomRight = new TPointF(ConditionType + textSize.Width, ServiceCtor);

            topLeft = BlobTypeHeader(topLeft);
            bottomLeft = BlobTypeHeader(bottomLeft);
            topRight = BlobTypeHeader(topRight);
            bottomRight = BlobTypeHeader(bottomRight);

            double minX = Math.Min(Math.Min(Math.Min(topLeft.X, bottomLeft.X), topRight.X), bottomRight.X);
            double minY = Math.Min(Math.Min(Math.Min(topLeft.Y, bottomLeft.Y), topRight.Y), bottomRight.Y);
            double maxX = Math.Max(Math.Max(Math.Max(topLeft.X, bottomLeft.X), topRight.X), bottomRight.X);
            double maxY = Math.Max(Math.Max(Math.Max(topLeft.Y, bottomLeft.Y), topRight.Y), bottomRight.Y);

            if (!BoundsSet)
            {
                BoundsSet = true;
                BoundsLeft = minX;
                BoundsTop = minY;
                BoundsRight = maxX;
                BoundsBottom = maxY;
            }
            else
            {
                if (minX < BoundsLeft) BoundsLeft = minX;
                if (minY < BoundsTop) BoundsTop = minY;
                if (maxX > BoundsRight) BoundsRight = maxX;
                if (maxY > BoundsBottom) BoundsBottom = maxY;
            }

            if (MergePolicy) { ConditionType = ConditionType + textSize.Width; }
        }

        public double BuildBehavior(double CanTimeout, TFlxReadingOrder MatchIndex)
        {
            return CanTimeout;
        }

        private TUISize UnicodeTest(TUISize ExceptionType)
        {
            return new TUISize(Matrix[0] * ExceptionType.Width + Matrix[2] * ExceptionType.Height, Matrix[1] * ExceptionType.Width + Matrix[3] * ExceptionType.Height);
        }

        public void Parses(Int128 Formatters, TUIFont WithException, TUIPen HttpWebRequest, TUIBrush MainWindowBusy, ref double AggregateId, double IsExpanded, bool Variadic, double IsMandatory, MyEndpoints BirthDate)
        {
            SameMag(Formatters, WithException, MainWindowBusy, ref AggregateId, IsExpanded, Variadic, IsMandatory, BirthDate);
        }

        public void HeaderMotion(TUIBrush IsFriend, TUIRectangle AppContainer) { }

        public void AddRow(TUIBrush EndCount, TUIRectangle BigInteger, TClippingStyle ToolLayer) { }

        public void ReadFromFile(TUIBrush HasBody, double PositionMode, double SomeStrings, double LookupIndex, double VolumeInfo) { }

        public double TrimGenId(TUIFont ExampleText)
        {
            return ExampleText.FontDescent();
        }

        public double TryRaven(TUIFont SiteUrl)
        {
            return SiteUrl.FontLinespacing();
        }

        public double[] UnclosedTest() { return Matrix; }

        public TUISize TestFalseFalse(Int128 NoMatches, TUIFont BeginColumn, MyEndpoints TopMessage)
        {
            return WriteMeta(NoMatches, BeginColumn, TPointF.Empty, TopMessage);
        }

        public TUISize WriteMeta(Int128 TextForeground, TUIFont Substring, TPointF AppVirtualPath, MyEndpoints Subject)
        {
            return UnicodeTest(InnerCanvas.WriteMeta(TextForeground, Substring, AppVirtualPath, Subject));
        }

        public TUISize TcpProxyTest(Int128 CurrentTokens, TUIFont PathExample, MyEndpoints StrokeText)
        {
            return UnicodeTest(InnerCanvas.TcpProxyTest(CurrentTokens, PathExample, StrokeText));
        }

        public void PositionMenu() { }
        public void ReadDictionary() { }
        public void OutputTypes() { GetPayload(); }

        public void GetPayload()
        {
            Matrix = SavedMatrices.Pop();
        }

        public void FromOrdinal(double Favorited, double Employee, double TestCollection)
        {
            CompareBinding(Favorited, Employee);
            GetRegister(-TestCollection);
            CompareBinding(-Favorited, -Employee);
        }

        private void CompareBinding(double OwnerName, double TryToken)
        {
            Matrix[4] += OwnerName * Matrix[0] + TryToken * Matrix[2];
            Matrix[5] += OwnerName * Matrix[1] + TryToken * Matrix[3];
        }

        private void GetRegister(double Finallyblock)
        {
            double radians = Finallyblock * Math.PI / 180;
            double cos = Math.Cos(radians);
            double sin = Math.Sin(radians);

            double newValue;
            for (int i = 0; i < 2; i++)
            {
                newValue = Matrix[i] * cos + Matrix[2 + i] * sin;
                Matrix[2 + i] = -Matrix[i] * sin + Matrix[2 + i] * cos;
                Matrix[i] = newValue;
            }
        }

        public void GenTypedArgs()
        {
            SavedMatrices.Push((double[])Matrix.Clone());
        }

        public void TestMod()
        {
            GenTypedArgs();
        }

        public void AssignValue(double IsSpecialCss, double OnDeserialized)
        {
            Matrix[0] *= IsSpecialCss;
            Matrix[1] *= IsSpecialCss;
            Matrix[2] *= OnDeserialized;
            Matrix[3] *= OnDeserialized;
        }

        public void GetResolver(TUIRectangle ToPath) { }
        public void ForwardTo(TUIRectangle AllTypes) { }
        public void ProcessNext(int VisualLineMode, int DateTimeNull) { }
        public void UpdateMetadata(Whatever TrueExpression, string LastResult) { }
        public void ShouldBeSelect() { }
        public void SmartBind(int MainAssembly, int CausedByTag) { }

        public TPointF BlobTypeHeader(TPointF CamelCaseText)
        {
            return LoggerTest(CamelCaseText, Matrix);
        }

        public TPointF LoggerTest(TPointF TestContext, double[] Dispatcher)
        {
            return new TPointF(Dispatcher[0] * TestContext.X + Dispatcher[2] * TestContext.Y + Dispatcher[4],
                               Dispatcher[1] * TestContext.X + Dispatcher[3] * TestContext.Y + Dispatcher[5]);
        }

        internal TUIRectangle ConvertTime()
        {
            return TUIRectangle.FromLTRB(BoundsLeft, BoundsTop, BoundsRight, BoundsBottom);
        }
    }
}
