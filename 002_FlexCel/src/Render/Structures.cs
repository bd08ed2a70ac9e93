/*
 * Builds tagged-PDF structure while pages are written. It also holds a few PDF object writers for
 * signatures and links. OptionValue creates a "Workbook" root with one element per sheet. EndWrite
 * sets the next sheet's type and page count, TagsInPage opens or extends that sheet's element, and
 * GetNLogLevel marks the sheet closed on the next TagsInPage. TagsTeardown closes any open sheet
 * and writes the root with its children.
 */
using System.Collections.Generic;
using FlexCel.Pdf;
using FlexCel.Core;

namespace FlexCel.Render
{
	internal class OptionValue : IPdfTagActions
	{
		#region Private fields
		private ClassCast NestedTypes;
		private GuyWithService FlagVirtual;
		private int IntoAttribute;

		/// <summary>
		/// Root structure id. It stays -1 until the first page is tagged, and TagsTeardown writes
		/// nothing while it is still -1.
		/// </summary>
		private int PftEvenOdd = -1;
		private List<int> PercentSign = new List<int>();
		private bool LazyColumns = false;
		private bool ModifierMask;
		private TSheetType KeyboardMap;
		#endregion

		#region Constructor

		public OptionValue(bool alreadyPaginated)
		{
			ModifierMask = alreadyPaginated;
		}

		#endregion

		#region PdfStructuredActions members

		public void TagsInPage(int methodPattern, IPdfPageTagger tagger)
		{
			if (PftEvenOdd <= 0) PftEvenOdd = tagger.GetObjectIds(1);			

			if (FlagVirtual == null)
			{
				int worksheetId = tagger.GetObjectIds(1);

				// Ceiling division of the page count by the divisor from Resizer.OnDragOver. For
				// example, 250 pages with a divisor of 100 gives 249/100+1 = 3. A count of 0 gives
				// 1, because -1/100 truncates to 0.
				int numPages = (IntoAttribute - 1) / Resizer.OnDragOver(ModifierMask)  + 1;
				if (numPages < 1) numPages = 1;
				// Chart sheets get no page-id list (-1), so no ids are requested for it.
				int pageIdListId = KeyboardMap == TSheetType.Chart? -1 : tagger.GetObjectIds(numPages);
				int pageIdStart = tagger.GetObjectIds(IntoAttribute);

				FlagVirtual = new GuyWithService(worksheetId, pageIdListId, numPages, pageIdStart, IntoAttribute, ModifierMask, KeyboardMap);
			}

			// Contents buffered by TestMovePoint or CreateSection are put into the current sheet
			// element and then cleared. They wait until the next page is tagged.
			if (NestedTypes != null)
			{
				NestedTypes.PutExpires(FlagVirtual, tagger);
				NestedTypes = null;
			}

			// Finishes the sheet under the root and records its id as a child. Nulling FlagVirtual
			// makes the next call start a new sheet element.
			if (LazyColumns)
			{
				FlagVirtual.TestTableSas(PftEvenOdd, tagger);
				PercentSign.Add(FlagVirtual.SecureConfig);
				FlagVirtual = null;
				LazyColumns = false;
			}
		}

		public void TagsTeardown(IPdfTeardownTagger notTagger)
		{
			if (PftEvenOdd < 0) return;
			// A sheet still open at teardown, because GetNLogLevel was not followed by another
			// page, is finished here instead.
			if (FlagVirtual != null)
			{
				FlagVirtual.TestTableSas(PftEvenOdd, notTagger);
				PercentSign.Add(FlagVirtual.SecureConfig);
			}

			notTagger.AddStructTag(PftEvenOdd, -1, PercentSign, "Workbook", null);
		}

		/// <summary>
		/// Maps the custom structure types used here onto standard PDF types.
		/// </summary>
		public  void DefineRoles(IPdfRoleTag aDoc)
		{
			aDoc.AddRole("Chart", "Figure");
			aDoc.AddRole("Chartsheet", "Sect");
			aDoc.AddRole("Diagram", "Figure");
			aDoc.AddRole("Dialogsheet", "Sect");
			aDoc.AddRole("Macrosheet", "Sect");
			aDoc.AddRole("TextBox", "Art");
			aDoc.AddRole("Workbook", "Document");
			aDoc.AddRole("Worksheet", "Sect");
		}
		#endregion

		internal void GetNLogLevel()
		{
			LazyColumns = true;
		}

		/// <summary>
		/// Must be called before the first TagsInPage of a sheet, because the sheet element reads
		/// these values only when it is created.
		/// </summary>
		internal void EndWrite(TSheetType aType, int aIndex)
		{
			IntoAttribute = aIndex;
			KeyboardMap = aType;
		}

		/// <summary>
		/// Lazily creates the pending buffer; its contents are flushed on the next TagsInPage.
		/// </summary>
		internal void TestMovePoint(int aFirstRow, string imageXObjectName, BsonTrie tempDocs)
		{
			Exception2();
			NestedTypes.ReverseRule(aFirstRow, imageXObjectName, tempDocs);
		}

		private void Exception2()
		{
			if (NestedTypes == null) NestedTypes = new ClassCast();
		}

		internal void CreateSection(int countingObjId, int annotationId, int subFormId)
		{
			Exception2();
			NestedTypes.SetDetails(countingObjId, annotationId, subFormId);
		}
	}


	internal class CookieModel
	{
		#region Fields

		internal TUIRectangle TcpPortDescr;
		internal TXlsCellRange SmartPolicy;
		
		#endregion

		#region Constructors

		public CookieModel(TXlsCellRange aCr, TUIRectangle wbUserResponse)
		{
			TcpPortDescr = wbUserResponse;
			SmartPolicy = aCr;
		}

		#endregion

	}

}

namespace FlexCel.Pdf
{
	internal class Subscribe: MyBinaryWriter
	{
		private int Hash1 = -1;

		/// <summary>
		/// Writes object Hash1, which holds a DocMDP entry referring to object aId. Nothing is
		/// written for a negative aId.
		/// </summary>
		internal void EndProperty(RoundingMode aStream, SegmentMatch aProperty, int aId)
		{
			if (StopSSH(aStream, aProperty, aId) < 0) return;
			if (aId < 0) return;

			DomRegion.InsertLayer(aProperty, aStream, Hash1);
			MyBinaryWriter.RemapToken(aStream);
			MyBinaryWriter.AppendHeader(aStream, TPdfToken.DocMDPName, DomRegion.VisitBinding(aId));
			MyBinaryWriter.PerformRight(aStream);

			DomRegion.AddLocal(aStream);
		}

		/// <summary>
		/// Allocates Hash1 on first use and returns the same id on later calls.
		/// </summary>
		internal int StopSSH(RoundingMode aStream, SegmentMatch aProperty, int aId)
		{
			if (aId < 0) return -1;
			if (Hash1 < 0) Hash1  = aProperty.SetEnv();
			return Hash1;
		}
	}

	internal class MemoryResponse : UntypedExpr
	{
		private int Indexers;
		private string Level4;
		private string LeaseStatus;

		internal MemoryResponse(double aPageWidth, double aPageHeight, double aLeft, double aBottom, string aTitle) 
			: base(aPageWidth, aPageHeight, aLeft, aBottom)
		{
			// The title is encoded to bytes, escaped, and wrapped in PDF string delimiters for the
			// action object. The raw title is kept separately for the Contents entry.
			byte[] utf8Bytes = Selector.Backslashes(HttpUtility.Footer.GetBytes(aTitle));
			Level4 = MisfireJob.GenerateETag(TPdfToken.OpenString) + HttpUtility.Footer.GetString(utf8Bytes, 0, utf8Bytes.Length) + MisfireJob.GenerateETag(TPdfToken.CloseString);

			LeaseStatus = aTitle;
		}

		/// <summary>
		/// Reserves a second object id for the link's action. CalculateSize reads it, so this must
		/// run first.
		/// </summary>
		internal override int WriteTypeID(SegmentMatch subFormId)
		{
			base.WriteTypeID(subFormId);
			Indexers = subFormId.SetEnv();
			return LocalHost;
		}

		/// <summary>
		/// Writes a link annotation whose A entry points to the Indexers object. RoundUp then
		/// writes that object from the LinkData template and the escaped title.
		/// </summary>
		internal override void CalculateSize(RoundingMode aStream, SegmentMatch aProperty, BundlesHelper aLine)
		{
			GetValueText(aStream, aProperty);
			MyBinaryWriter.AwaitInForEach(aStream, TPdfToken.SubtypeName, TPdfToken.LinkName);
			MyBinaryWriter.AppendHeader(aStream, TPdfToken.AName, DomRegion.VisitBinding(Indexers));
			MyBinaryWriter.TestMySql65(aStream, TPdfToken.ContentsName, LeaseStatus);

			Colorize(aStream, aProperty);
			RoundUp(aStream, aProperty);
		}

		private void RoundUp(RoundingMode aStream, SegmentMatch aProperty)
		{
			DomRegion.InsertLayer(aProperty, aStream, Indexers);
			MyBinaryWriter.RemapToken(aStream);
			DoublePoint.TestPushTwice(aStream, string.Format(System.Globalization.CultureInfo.InvariantCulture, MisfireJob.GenerateETag(TPdfToken.LinkData), Level4));
			MyBinaryWriter.PerformRight(aStream);

			DomRegion.AddLocal(aStream);
		}
	}

	internal class AttrRegRel : UntypedExpr
	{
		private int MultiFactor;
		private double LazyLoading;
		private double Steps;

		internal AttrRegRel(double aPageWidth, double aPageHeight, double aLeft, double aBottom, int aPageIndex, double aTop, double aDoubleVAlignOffset) 
			: base(aPageWidth, aPageHeight, aLeft, aBottom)
		{
			MultiFactor = aPageIndex;
			LazyLoading = aTop;
			Steps = aDoubleVAlignOffset;
		}

		internal override void CalculateSize(RoundingMode aStream, SegmentMatch aProperty, BundlesHelper aHelper) 
		{
			GetValueText(aStream, aProperty);
			// The link subtype, destination and "Page N" contents are written only when
			// aHelper.TestOneTwo returns false for this page index.
			if (!aHelper.TestOneTwo(MultiFactor))
			{
				MyBinaryWriter.AwaitInForEach(aStream, TPdfToken.SubtypeName, TPdfToken.LinkName);
				MyBinaryWriter.AppendHeader(aStream, TPdfToken.DestName, InvertSetting(aHelper));
				MyBinaryWriter.TestMySql65(aStream, TPdfToken.ContentsName, "Page " + MultiFactor.ToString(System.Globalization.CultureInfo.InvariantCulture));
			}

			Colorize(aStream, aProperty);
		}

		/// <summary>
		/// Builds an array of the target page object, the XYZ token, the stored top and vertical
		/// offset, and null.
		/// </summary>
		string InvertSetting(BundlesHelper sheetHelper)
		{
			string objId = DomRegion.VisitBinding(sheetHelper.IsLeapYear(MultiFactor));
			return MisfireJob.GenerateETag(TPdfToken.OpenArray) +
				objId + MisfireJob.GenerateETag(TPdfToken.XYZName) + " " + SomeEndpoint.ArglistCall(LazyLoading) + " " + SomeEndpoint.ArglistCall(Steps) + " null" + MisfireJob.GenerateETag(TPdfToken.CloseArray);
		}
	}
	
	internal class Locality : Dictionary <string,string>{}
}
