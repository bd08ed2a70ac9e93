using System;
using System.Text;
using System.IO;
using FlexCel.Core;
using System.Drawing;
using System.Globalization;
using FlexCel.Render;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Diagnostics.CodeAnalysis;
#if (MONOTOUCH)
using Color = MonoTouch.UIKit.UIColor;
using SmoothingMode = FlexCel.Render.FlxSmoothingMode;
using PixelOffsetMode = FlexCel.Render.FlxPixelOffsetMode;
using CompositingQuality = FlexCel.Render.FlxCompositingQuality;
using TextRenderingHint = FlexCel.Render.FlxTextRenderingHint;
using InterpolationMode = FlexCel.Render.FlxInterpolationMode;
#elif (COREFX)
using DrawingColor = System.Drawing.Color;
#elif (MONOANDROID)
using Color = Android.Graphics.Color;
using SmoothingMode = FlexCel.Render.FlxSmoothingMode;
using PixelOffsetMode = FlexCel.Render.FlxPixelOffsetMode;
using CompositingQuality = FlexCel.Render.FlxCompositingQuality;
using TextRenderingHint = FlexCel.Render.FlxTextRenderingHint;
using InterpolationMode = FlexCel.Render.FlxInterpolationMode;
#endif
using Font = FlexCel.Core.TUIFont;


namespace FlexCel.Pdf
{
    #region ExpandoAddress
#if FULLYTRUSTED
    internal abstract class ExpandoAddress
    {
		#region Variables
		protected int CachedElements;
        protected string IndexMap;		
		protected TUIFontStyle VaryBy;		
		protected bool BlobsElement;
		protected int Trailer;
        protected ExpandoAddress Corrupt;
        protected InNamespaceFn Editor;
        internal bool IgnoreReturn;
		#endregion

        internal abstract byte[] IsStaticResult(string Integer);

        public abstract ExpandoAddress GetLogger(int HasDefault, int IsLiteral);

        public abstract double FindName(string LogFile);

        public abstract Unsafe[] NilIsNull(string MetadataName);
        public abstract double EatException();
        public abstract double TransformLock();
        public abstract double Switches();
        public abstract double GetMember();

        public abstract void Wildcards(NullResolver PoolCount, V1Loader CurrentExtents);

        public abstract void GetReference(string ColorOutLow);

        public abstract bool GetFooterBytes(int NoSpellCheck, int AppConfig);

        protected ExpandoAddress(Font HasNestedTypes, int NavPage3, bool Printer, InNamespaceFn DummyDataTable)
		{
			IndexMap = HasNestedTypes.Name;
            BlobsElement = Printer;
            VaryBy = HasNestedTypes.Style & ~TUIFontStyle.Underline;
			Editor = DummyDataTable;
			CachedElements = NavPage3;
            IgnoreReturn = false;
		}


		public string AboutMe
		{
			get
			{
                return IndexMap;
			}
		}

		static bool AddRight(string HasArglist)
		{
			HasArglist = HasArglist.Replace(" ", string.Empty);
			return  
				String.Equals(HasArglist, ManualQueue.MapField(TPdfToken.StHelvetica), StringComparison.CurrentCultureIgnoreCase) ||
				String.Equals(HasArglist, ManualQueue.MapField(TPdfToken.StTimes), StringComparison.CurrentCultureIgnoreCase) ||
				String.Equals(HasArglist, ManualQueue.MapField(TPdfToken.StArial), StringComparison.CurrentCultureIgnoreCase) ||
				String.Equals(HasArglist, ManualQueue.MapField(TPdfToken.StCourier), StringComparison.CurrentCultureIgnoreCase) ||
				String.Equals(HasArglist, ManualQueue.MapField(TPdfToken.StCourierNew), StringComparison.CurrentCultureIgnoreCase) ||
				String.Equals(HasArglist, ManualQueue.MapField(TPdfToken.StMicrosoftSansSerif), StringComparison.CurrentCultureIgnoreCase) ||
				String.Equals(HasArglist, ManualQueue.MapField(TPdfToken.StMicrosoftSerif), StringComparison.CurrentCultureIgnoreCase) ||
				String.Equals(HasArglist, ManualQueue.MapField(TPdfToken.StTimesNewRoman), StringComparison.CurrentCultureIgnoreCase);
		}

		protected ExpandoAddress GetColumnsTest(int EolMarker)
		{
			if (EolMarker > 0) return Editor.OnRowChanged(EolMarker, VaryBy, BlobsElement);

            if (Corrupt == null)
            {
                Corrupt = Editor.OnRowChanged(EolMarker, VaryBy, BlobsElement);
            }
			if (Editor != null) Editor.GetCursorPos(Corrupt);
			return Corrupt;
		}

		static string ParsePart(TUIFontStyle Applies)
		{
			if ((Applies & TUIFontStyle.Bold) != 0)
			{
				if ((Applies & TUIFontStyle.Italic) != 0) return "BoldItalic";
				return "Bold";
			}
			if ((Applies & TUIFontStyle.Italic) != 0) return "Italic";
			return "Regular";
		}

		internal static ExpandoAddress EnumEventProps(TFontMapping Languages, Font FillShape, bool TheInt2, int ManagedType, TFontEmbed UserFlags, TFontSubset SegmentCount, bool BirthDateRaw, bool ILRange, TPdfType LastEvent, AboutPage DataContext, AssignableExpr PixelGrid, InNamespaceFn ToolName, ParentDto CompletionTime)
		{
			if (LastEvent == TPdfType.Pdf && !TheInt2 && (Languages == TFontMapping.ReplaceAllFonts || (Languages == TFontMapping.ReplaceStandardFonts && AddRight(FillShape.Name))))
			{
				return new Contributor(FillShape, ManagedType, ILRange, ToolName);
			}
			TUIFontStyle Parts;
            MainPage Workspace = PixelGrid.IListSetItem(FillShape, DataContext, SegmentCount == TFontSubset.Subset, ILRange, LastEvent, out Parts);

			if (Parts != TUIFontStyle.Regular && FlexCelTrace.CollectionType) FlexCelTrace.GetUnvisited(new TPdfFauxBoldOrItalicsError(FlxMessages.GetString(FlxErr.ErrFauxBoldOrItalic, FillShape.Name, ParsePart(Parts)), FillShape.Name, Parts));

			if (TheInt2 || Workspace.Primes.HomeIs())
			{
				bool ExportTypes;
				Reduce(Workspace.Primes, FillShape.Name, CompletionTime.CloseOutput, out ExportTypes);
				if (ExportTypes) return EnumEventProps(Languages, Font.Create(CompletionTime.TextResource(), FillShape.SizeInPoints, FillShape.Style), TheInt2, ManagedType, UserFlags, SegmentCount, BirthDateRaw, ILRange, LastEvent, DataContext, PixelGrid, ToolName, ParentDto.BuildUri());
				return new IconBarMargin(FillShape, ManagedType, SegmentCount, BirthDateRaw, ILRange, Workspace, Parts, ToolName);
			}


			bool HasEncoding = UserFlags == TFontEmbed.Embed || Workspace.Primes.AddFunction(UserFlags);
			if (DataContext.AllWord())
			{
				FontEmbedEventArgs Generator = new FontEmbedEventArgs(FillShape, HasEncoding);
				DataContext.AddPolicies(Generator);
				HasEncoding = Generator.Embed;
			}
			if (LastEvent != TPdfType.Pdf) HasEncoding = true;
            bool Subset = false; 
			if (HasEncoding)
			{
				Reduce(Workspace.Primes, FillShape.Name, CompletionTime.CloseOutput, out Subset);
			}
            if(Subset) return EnumEventProps(Languages, Font.Create(CompletionTime.TextResource(), FillShape.SizeInPoints, FillShape.Style), TheInt2, ManagedType, UserFlags, SegmentCount, BirthDateRaw, ILRange, LastEvent, DataContext, PixelGrid, ToolName, ParentDto.BuildUri());
            return new ByteEnum(FillShape, ManagedType, HasEncoding, SegmentCount, BirthDateRaw, ILRange, Workspace, Parts, ToolName);

		}

		
		static void Reduce(SimpleExample CurrentView, string ViewBag, TUnlicensedFontAction TestClient, out bool ShowWarnings)
		{
            ShowWarnings = false;
			if (!CurrentView.IsLoop) return;
			switch (TestClient)
			{
				case TUnlicensedFontAction.Error:
					break;
				case TUnlicensedFontAction.Replace:
                    ShowWarnings = true;
					if (FlexCelTrace.CollectionType) FlexCelTrace.GetUnvisited(new TPdfFontLicenseDoesntAllowEmbeddingError(FlxMessages.GetString(FlxErr.ErrFontNotLicensed, ViewBag), ViewBag));
					return;
				case TUnlicensedFontAction.Ignore:
					if (CurrentView.EventAddition == FsFontType.Truetype)
					{
						if (FlexCelTrace.CollectionType) FlexCelTrace.GetUnvisited(new TPdfFontLicenseDoesntAllowEmbeddingError(FlxMessages.GetString(FlxErr.ErrFontNotLicensed, ViewBag), ViewBag));
						return;
					}
					break;
			}
			FlxMessages.ThrowException(FlxErr.ErrFontNotLicensed, ViewBag);
		}
		

        public virtual void AsDictionary(NullResolver AsToken, V1Loader CallLocation)
        {
            TextAnchor.VisitDeepAlias(AsToken, ManualQueue.MapField(TPdfToken.FontPrefix) + CachedElements.ToString(CultureInfo.InvariantCulture) + " ");
            if (Trailer <= 0) Trailer = CallLocation.DestroyIcon();
            PngSerializer.CreateQuery(AsToken, Trailer);
		}

        public void ResolveFile(NullResolver Shared, double Denominator, ref string ColumnTemplate)
        {
            IgnoreReturn = true;            
            string NewFont = ManualQueue.MapField(TPdfToken.FontPrefix) + CachedElements.ToString(CultureInfo.InvariantCulture) + " " + Publicize.FileTouched(Denominator) + " " + ManualQueue.MapField(TPdfToken.CommandFont);
            if (ColumnTemplate == NewFont) return;
            ColumnTemplate = NewFont;
            TextAnchor.Annotation(Shared, NewFont);
        }


        public bool SelectionPath
        {
            get
            {
                return !((VaryBy & TUIFontStyle.Italic) == 0);
            }
        }

        public bool BottomFrames
        {
            get
            {
                return !((VaryBy & TUIFontStyle.Bold) == 0);
            }
        }
    }
#endif
	#endregion

}
