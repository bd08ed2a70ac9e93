using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Runtime.CompilerServices; 
using System.Linq; 

#if MONOTOUCH || ANDROID
 using Color = System.Drawing.Color;
using TBytes = System.Byte[];
#elif COCOA
#else
using System.Drawing; 
#endif       

using System.Globalization;

#if COCOA
using  FlexCel.Render;
#endif

using FlexCel.Core;
using FlexCel.Render;
using FlexCel.XlsAdapter;
using System.Security.Permissions;

#pragma warning disable 1591

namespace FlexCel.Pdf
{
	/// <summary>
	/// Writes the document-level structure of a PDF file: catalog, page layout, outlines and attachments.
	/// </summary>
    internal class TryCatch: CV_Line
    {
        #region Private

        private int SwitchCase;
		private readonly bool SaveSuper;
		private long SaveFirstMe;
		private long EndYear;
        private IntHashTable ResetObj;

        internal TBookmarkList BlockBlobValue;
        #endregion Private

		#region Internal
		internal TPageLayout GenDelimeters;
		internal TPageLayoutDisplay SortByBuilder;
        internal TPdfDestination InlineTok;
		internal int Synch;
        private TPdfInfo Service;
        private TPdfPerms HostFromItem;
        private DerivedNew AddForm;
        private TileData Valdiations;
        #endregion Internal

		#region Static methods
        internal static TryCatch WriteInt32(GuessFileType output, AsyncSemaphore unicodeMode)
        {
            var Result = new TryCatch(false); 

#if (!COMPACTFRAMEWORK && !COMOBJECT)
#pragma warning disable 612, 618
            Result.ResetObj = new IntHashTable(0, output, false, unicodeMode);
#pragma warning restore 612, 618
#else 
			Result.ResetObj = new IntHashTable(0, output, false, unicodeMode);
#endif

            return Result;
        }
		#endregion

		#region Constructors
		internal TryCatch(bool CopyObjects)
        {
            SaveSuper = CopyObjects;
            BlockBlobValue = new TBookmarkList();
        }
		#endregion

		#region Properties
		internal int IsOutsideEscaped
		{
			get
			{
				return Service.ObjId;
			}
		}
		#endregion

		#region Internal Methods
        internal void ChangeItemKey(SecondChrome Catalog, PopType Graphics, FlexCel.Core.TPaperDimensions PaperDimensions, TPdfSignature Key, GuessFileType OS, AsyncSemaphore unicodeMode, IPdfTagActions taggingActions)
        {
            Synch = Graphics.TestFunctions();
            int Lr = Graphics.TestFunctions();
            
#if (!COMPACTFRAMEWORK && !COMOBJECT)
#pragma warning disable 612, 618
            ResetObj = new IntHashTable(Lr, OS, SaveSuper, unicodeMode);
#pragma warning restore 612, 618
#else
			ResetObj = new IntHashTable(Lr, OS, SaveSuper, unicodeMode);
#endif

            Service = new TPdfInfo();

            Valdiations = new TileData(Key);

            HostFromItem = new TPdfPerms();
            AddForm = new DerivedNew();

            TestInterface(Catalog, Graphics, PaperDimensions);
        }

		internal void LanguageParse(SecondChrome Catalog, PopType Graphics, TPdfProperties PdfProperties, TPdfSignature Key, bool includeDocinfo, TPdfType pdfType, TPdfSubType pdfSubType, TPdfVersion pdfVersion, string language, IPdfTagActions taggingActions, MainPage ObjectModel)
        {
            EvaluateParams(Catalog, Graphics, taggingActions);

            if (taggingActions != null)
            {
                GetLongValue(Catalog, Graphics, taggingActions);
            }

            TPdfToken Display = TPdfToken.None;
            switch (SortByBuilder)
			{
				case TPageLayoutDisplay.SinglePage:
                    Display = TPdfToken.SinglePageName;
					break;
				case TPageLayoutDisplay.OneColumnContinuous:
                    Display = TPdfToken.OneColumnName;
					break;
				case TPageLayoutDisplay.TwoColumnContinuousLeft:
                    Display = TPdfToken.TwoColumnLeftName;
					break;
				case TPageLayoutDisplay.TwoColumnContinuousRight:
                    Display = TPdfToken.TwoColumnRightName;
					break;
				case TPageLayoutDisplay.TwoPageLeft:
                    Display = TPdfToken.TwoPageLeftName;
					break;
				case TPageLayoutDisplay.TwoPageRight:
                    Display = TPdfToken.TwoPageRightName;
					break;
			}

            string OpenActionString = null;
            if (InlineTok != null)
                OpenActionString = GetDestination(InlineTok); 

            int OutlinesNumber = -1;
            if (BlockBlobValue.Count > 0)
            {
                OutlinesNumber = Graphics.TestFunctions();
            }

            int FilesPos;
            int Assertion = WriteEmbeddedFiles(Catalog, Graphics, ObjectModel, pdfType, out FilesPos);

            int ImageId = -1;
            if (FilesPos > 0 && ObjectModel.a5ef2973707f94c7db9ba091f6969fb2e > 0)
            {
                ImageId = WriteFileSpecArray(Catalog, Graphics, FilesPos, ObjectModel.a5ef2973707f94c7db9ba091f6969fb2e);
            }

            bool UsesLayer = taggingActions != null;
            System.DateTime SecurityLayerLabel = WriteHtml.InjectYield();
            int LayerChoiceBinding = UsesLayer? AddForm.InAnyState(Graphics) : -1;
            
            HsvColor.ReDraw(Catalog, Graphics, Synch, ResetObj.Misuse, OutlinesNumber, Valdiations.GenerateMethod(Graphics), HostFromItem.GetObjId(Catalog, Graphics, Valdiations.IsMissingType(Catalog, Graphics)), LayerChoiceBinding, Layout, Display, OpenActionString, UsesLayer, includeDocinfo, pdfType, pdfSubType, PdfProperties,
                language, SecurityLayerLabel, Assertion, ImageId, ObjectModel.a5ef2973707f94c7db9ba091f6969fb2e > 0);

            ResetObj.GetInstruction(Catalog, Graphics, Valdiations);
            WriteOutlines(Catalog, Graphics, OutlinesNumber);

            if (pdfVersion < TPdfVersion.v20)
            {
                Service.Write(Catalog, Graphics, PdfProperties, SecurityLayerLabel);
            }

            HostFromItem.Write(Catalog, Graphics, Valdiations.IsMissingType(Catalog, Graphics));

			if (UsesLayer)
            {
                AddForm.GetAttribute(Catalog, Graphics, ResetObj, taggingActions);
            }
            
            Valdiations.GetObject(Catalog, Graphics, ResetObj.BuildCtor(Key));
        }
        
        


        


        internal void AddTypeMember(SecondChrome Catalog)
        {
            Valdiations.AddCalendar(Catalog);
        }
        
		#endregion

        internal void EvaluateParams(SecondChrome Catalog, PopType Graphics, IPdfTagActions taggingActions)
        {
            Catalog.SimpleLinq();
            Catalog.e7d59960ee3784305a23f9f3cd52f6254 = false;
            EndYear = Catalog.md091c0b49fd94816a8dee2afbc748fc1;
            GuidUtil.GetLambda(Catalog);
            BodyExpr.SetUnchecked(Catalog);

            BodyExpr.ErrorMessage4(Graphics, Catalog, SwitchCase);
            HtmlOptions.AddUnwrapper(Catalog, (EndYear - SaveFirstMe).ToString(CultureInfo.InvariantCulture));
            BodyExpr.SetUnchecked(Catalog);

            if (taggingActions != null)
            {
                GetStructureLength(Catalog, Graphics, taggingActions);
            }
        }

        private void GetStructureLength(SecondChrome Catalog, PopType Graphics, IPdfTagActions taggingActions)
        {
            Catalog.GetIdentifier(Graphics);
            MySpecificDto handler = new MySpecificDto(Catalog, Graphics, AddForm, ResetObj.MultiPoint(ResetObj.yafb1ad19f3dc4f8b9c3390ad4dbf4ece));
            taggingActions.TagsInPage(ResetObj.yafb1ad19f3dc4f8b9c3390ad4dbf4ece, handler);
            int lastIndex = handler.CheckExponent();
            ResetObj.GetRouteInfo(lastIndex);

            Catalog.AddEnvelope(Graphics);
        }

        private void GetLongValue(SecondChrome Catalog, PopType Graphics, IPdfTagActions tagAction)
        {
            Catalog.GetIdentifier(Graphics);

            CaptureStream handler = new CaptureStream(Catalog, Graphics, AddForm);
            tagAction.TagsTeardown(handler);

            Catalog.AddEnvelope(Graphics);
        }

		private void TestInterface(SecondChrome Catalog, PopType graphics, FlexCel.Core.TPaperDimensions PaperDimensions)
		{
            int SeveritySystem = graphics.TestFunctions();
            int SeverityTennes = graphics.TestFunctions();
            ResetObj.SelectCreator(SeveritySystem, SeverityTennes, PaperDimensions);
            BodyExpr.ErrorMessage4(graphics, Catalog, SeverityTennes);
            SwitchCase = graphics.TestFunctions();
            GuidUtil.ImportInto(Catalog, SwitchCase, SaveSuper);
            Catalog.e7d59960ee3784305a23f9f3cd52f6254 = SaveSuper;
            SaveFirstMe = Catalog.md091c0b49fd94816a8dee2afbc748fc1;
        }   

        internal void GetSingleton(SecondChrome Catalog, PopType Graphics, FlexCel.Core.TPaperDimensions PaperDimensions, IPdfTagActions taggingActions)
        {
            EvaluateParams(Catalog, Graphics, taggingActions);
            TestInterface(Catalog, Graphics, PaperDimensions);
        }





        internal HomeInput CanBeVolatile(SecondChrome Catalog, TFontMapping fontMapping, FlexCel.Core.TUIFont font, bool firstOption, TFontEmbed fontEmbed, TFontSubset fontSubset, bool secondOption, TPdfType pdfType, VenuesResponse venuesResponse, ref ThemeManager themeManager, bool thirdOption, out double result)
        {
            return ResetObj.BoundLerp(Catalog, fontMapping, font, firstOption, fontEmbed, fontSubset, secondOption, pdfType, venuesResponse, ref themeManager, thirdOption, out result);
        }

        internal HomeInput Test0x0(TFontMapping fontMapping, FlexCel.Core.TUIFont font, bool firstOption, TFontEmbed fontEmbed, TFontSubset fontSubset, bool secondOption, TPdfType pdfType, VenuesResponse venuesResponse)
        {
            return ResetObj.GetMethodName(fontMapping, font, firstOption, fontEmbed, fontSubset, secondOption, pdfType, venuesResponse);
        }

        internal void IsResumeNext(SecondChrome Catalog, FlexCel.Core.TUIImage image, System.IO.Stream imageStream, long streamPosition, bool option, FlexCel.Core.TUIRectangle coords)
        {
            ResetObj.RemoveItemAt(Catalog, image, imageStream, streamPosition, option, coords);
        }

        internal void MakePhoneCall(SecondChrome Catalog, FlexCel.Core.TUIHatchBrush brush)
        {
            ResetObj.HeadTags(Catalog, brush);
        }

        internal void AllJobs(SecondChrome Catalog, FlexCel.Core.TUITextureBrush brush, double[] matrix)
        {
            ResetObj.IsRedirectable(Catalog, brush, matrix);
        }

        internal void EmitThis(SecondChrome Catalog, FlexCel.Core.TUILinearGradientBrush brush, FlexCel.Core.TUIRectangle firstRect, FlexCel.Core.TUIRectangle secondRect, string text)
        {
            ResetObj.ReadAsDateTime(Catalog, brush, firstRect, secondRect, text);
        }

        internal void AttackOnKey(SecondChrome Catalog, FlexCel.Core.TUIPathGradientBrush brush, FlexCel.Core.TUIRectangle firstRect, FlexCel.Core.TUIRectangle secondRect, FlexCel.Core.TPointF center, string text)
        {
            ResetObj.CheckToken(Catalog, brush, firstRect, secondRect, center, text);
        }

        private void AddResource(SecondChrome Catalog, int objectNumber, TPdfToken token, QueryScript script, string text)
        {
            ResetObj.TestHexInfo(Catalog, objectNumber, token, script, text);
        }

        internal void CanConvert(SecondChrome Catalog, int objectNumber, TPdfToken token)
        {
            AddResource(Catalog, objectNumber, token, new QueryScript(null, null), null);
        }

        internal void GetMessage(double x, double y, double width, double height, string text)
        {
            ResetObj.TestOneC(x, y, width, height, text);
        }

        internal void TrickyCast5(double x, double y, double width, double height, int index, double offsetX, double offsetY)
        {
            ResetObj.OperatorNN(x, y, width, height, index, offsetX, offsetY);
        }

        internal void IsStoreToArray(double x, double y, double width, double height, string comment, TPdfCommentProperties properties)
        {
            ResetObj.OnValidate(x, y, width, height, comment, properties);
        }

        internal void LoadResponses()
        {
            ResetObj.ParseHundreds();
        }
	}
}
