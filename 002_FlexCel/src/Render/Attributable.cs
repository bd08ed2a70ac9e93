/*
 * Provides two callbacks that take the pieces of a formatted string, one drawing them and one
 * measuring them. Attributable draws each piece with its run's font, decoration and colour, or
 * with its default ones when the piece has no font, and adds the vertical offset from
 * ConfigOption.IsCompatible. ChildObject measures the same pieces and accumulates the total width,
 * the tallest height, the extreme offsets and the largest descent. StartNewNode reads these
 * through ResolveIn and CanGoBack once UnicodeBreak has fed every piece.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Render
{
	internal class Attributable : Entity
	{
        #region Variables
        private ExcelFile StreamVersion;
        private IFlxGraphics PropertyTest;
        private InsertsEntity Scanner;
        /// <summary>
        /// Base font scale. It is multiplied by the style factor Journal and by Contains to size
        /// each run's font.
        /// </summary>
        private double Event2;
        private TUITextDecoration UserToken;
        /// <summary>
        /// Horizontal position, passed by reference to every DrawString call, so any change
        /// DrawString makes carries over to the next piece.
        /// </summary>
        private double Truncator;
        private double TagKey;
        private double BlockList;
        private double CbBlock;
        private TTextAndUnicodeInfo HitCount;
        private double PocoProperty;
        private double Contains;
        private TUIFont CurrentFrame;
        private TUIBrush DataFilters;
        private Func<TExcelColor, TUIColor> LineText;
        #endregion

        #region MakeForgedTransaction
        public Attributable(ExcelFile RefNum, IFlxGraphics IsEmbeded, InsertsEntity AsRegex, double OffsetWidth, TUITextDecoration CurrentObject, double Counter5, double StepOver, double WhileToken, double CodeValue1,
            TTextAndUnicodeInfo TypeUnderTest, double Insertions, double FormsAuth, TUIFont Extends, TUIBrush LongValue, Func<TExcelColor, TUIColor> LayoutNames) 
		{
            StreamVersion = RefNum;
            PropertyTest = IsEmbeded;
            Scanner = AsRegex;
            Event2 = OffsetWidth;
            UserToken = CurrentObject;
            Truncator = Counter5;
            TagKey = StepOver;
            BlockList = WhileToken;
            CbBlock = CodeValue1;
            HitCount = TypeUnderTest;
            PocoProperty = Insertions;
            Contains = FormsAuth;
            CurrentFrame = Extends;
            DataFilters = LongValue;
            LineText = LayoutNames;
        }
        #endregion

        #region Render
        /// <summary>
        /// Draws one piece. The y position is BlockList plus an offset, minus the gap between
        /// PocoProperty and the font's descent. For example, BlockList 100, offset 0, PocoProperty
        /// 5 and descent 3 give 98.
        /// </summary>
        public void GetBindings(string OPIdentifier, TFlxFont TrueStatement)
		{

            TTextAndUnicodeInfo strAndFormats = new TTextAndUnicodeInfo(OPIdentifier, HitCount.DefinedReadingOrder());
            // A null font marks undecorated text. It is drawn with the stored font, decoration and
            // brush, and uses CbBlock as the offset.
            if (TrueStatement == null)
            {
                PropertyTest.DrawString(strAndFormats, CurrentFrame, UserToken, DataFilters, 
                    ref Truncator, BlockList + CbBlock - (PocoProperty - PropertyTest.FontDescent(CurrentFrame)), true, TagKey, null);
                return;
            }

            ConfigOption opt = new ConfigOption(TrueStatement.Style);
            TUIFont iff = Scanner.VisitNewLine(TrueStatement, Event2 * opt.Journal * Contains);
            TUITextDecoration txtDec = ExcelFont.ConvertTextDecoration(TrueStatement);
            
            // Print black and white overrides the run colour. The brush is created for each piece
            // and disposed right after drawing.
            using (TUIBrush brush = TUISolidBrush.Create(StreamVersion.PrintBlackAndWhite ? Colors.Black : LineText(TrueStatement.Color)))
            {
                PropertyTest.DrawString(strAndFormats, iff, txtDec, brush, ref Truncator, BlockList + opt.IsCompatible(PropertyTest, iff) 
                    - (PocoProperty - PropertyTest.FontDescent(iff)), true, TagKey, null);
            }

        }
        #endregion
    }


    /// <summary>
    /// Measuring counterpart of Attributable. Status is the total width and Written the tallest
    /// height. ParamAfter and ChangeToken are the largest and smallest vertical offsets, both
    /// starting at 0. emUnderline is the largest descent plus offset, seeded with the descent
    /// passed in.
    /// </summary>
    internal class ChildObject : Entity
	{
		#region Variables
		TTextAndUnicodeInfo Format;
		IFlxGraphics g;
		TUIFont BoundedType;
		InsertsEntity Time;
		double emUnderline;
		double AsSendCommands;
		double Status;
		double Written;
		double ParamAfter;
		double ChangeToken;
		#endregion

		#region FindValuesForMembers
		public ChildObject(TTextAndUnicodeInfo WithTheSubject, IFlxGraphics PreviousUrl, TUIFont DailyToken, InsertsEntity CreateStream, double SearchTexts, double ProxyUrl)
		{
			Format = WithTheSubject;
			g = PreviousUrl;
			BoundedType = DailyToken;
			Time = CreateStream;
			emUnderline = SearchTexts;
			AsSendCommands = ProxyUrl;
		}
		#endregion

		#region IAction
		public void GetBindings(string ExceptionCode, TFlxFont IdHack)
        {
            TTextAndUnicodeInfo str = new TTextAndUnicodeInfo(ExceptionCode, Format.DefinedReadingOrder());
            if (IdHack == null) //undecorable text.
            {
                TUISize sz = g.MeasureStringEmptyHasHeight(str, BoundedType, null);
                Status += sz.Width;
                Written = Math.Max(Written, sz.Height);
                return;
            }

            ConfigOption opt = new ConfigOption(IdHack.Style);

            // Unlike drawing, the font size here is AsSendCommands times the style factor, with no
            // further multiplier.
            TUIFont iff = Time.VisitNewLine(IdHack, AsSendCommands * opt.Journal);

            PossibleNames(g, ref ParamAfter, ref ChangeToken, ref opt, iff);
            TUISize sz2 = g.MeasureStringEmptyHasHeight(str, iff, null);

            Status += sz2.Width;
            // ChangeToken is never above 0, so subtracting it adds the depth of the lowest offset
            // seen so far to this piece's height.
            Written = Math.Max(Written, sz2.Height - ChangeToken);

            emUnderline = Math.Max(emUnderline, g.FontDescent(iff) + opt.IsCompatible(g, iff));
        }

        /// <summary>
        /// Widens the running offset range so that it includes this font's offset.
        /// </summary>
        private static void PossibleNames(IFlxGraphics AccessorAdd, ref double HardwareId, ref double CurrentVal, ref ConfigOption ContinueToken, TUIFont IntRange)
        {
            double thisOffset = ContinueToken.IsCompatible(AccessorAdd, IntRange);
            if (thisOffset > HardwareId)
            {
                HardwareId = thisOffset;
            }
            if (thisOffset < CurrentVal)
            {
                CurrentVal = thisOffset;
            }
        }

        /// <summary>
        /// The tallest height plus the highest offset. Pieces 12 high with offsets +3 and then -2
        /// give Written 14 and a height of 17.
        /// </summary>
        public TUISize CanGoBack()
        {
            return new TUISize(Status, Written + ParamAfter);
        }

        public double ResolveIn()
        {
            return emUnderline;
        }
        #endregion
    }
}
