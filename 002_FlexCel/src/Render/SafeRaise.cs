/*
 * Builds the PDF structure tree for a workbook export as the PDF writer reports pages. HwndHook
 * sets the sheet type and item count before a sheet starts. CheckTimeout and QueryOnEmit queue
 * items in a lazily created TcpPackage. On each page, TagsInPage reserves object ids when a sheet
 * begins and passes any queued items to the current sheet element. After SetILMap, it closes that
 * sheet on the next page. TagsTeardown closes the last open sheet and writes the root "Workbook"
 * tag, with every closed sheet as a child.
 */
using System;
using System.Collections.Generic;
using FlexCel.Pdf;
using FlexCel.Core;

#pragma warning disable 1591

namespace FlexCel.Render
{
	internal class SafeRaise : IPdfTagActions
	{
		private TcpPackage PreserveSig;
		private EventCommited First;
		/// <summary>
		/// Holds -1 until the first page reserves the id of the root Workbook element. TagsTeardown
		/// writes nothing while it stays negative.
		/// </summary>
		private int StructWithPath = -1;
		/// <summary>
		/// Setupv1 ids of the finished sheet elements, in order; they become the children of the
		/// Workbook tag.
		/// </summary>
		private readonly List<int> StopOnEof = new List<int>();
		private int Releases;
		private bool XmlMetadata2;
		private bool MHWNDSource;
		private TSheetType AdditionRole;

		public SafeRaise(bool InMemory)
		{
			MHWNDSource = InMemory;
		}

		public void TagsInPage(int Configure, IPdfPageTagger ContextKey)
		{
			if (StructWithPath <= 0)
			{
				StructWithPath = ContextKey.GetObjectIds(1);
			}
			// First is null both before the first sheet and after SetILMap closes a sheet, so this
			// branch runs once at the start of every sheet.
			if (First == null) //First page. We initialize everything here.
			{
				int pageId = ContextKey.GetObjectIds(1);
				int textBox;
				int textContents;
				// Ceiling of Releases over the divisor from ByteConstant.ReadSByte. With Releases
				// 10 and divisor 4: 9/4 + 1 = 3. With Releases 0 and divisor 1: -1 + 1 = 0, which
				// the next check raises to 1.
				int txOffset = ((Releases - 1) / ByteConstant.ReadSByte(MHWNDSource) + 1);
				if (txOffset < 1)
				{
					txOffset = 1;
				}
				// Chart sheets reserve no text-box ids and mark textBox as -1; other sheets
				// reserve txOffset ids for text boxes. Both kinds reserve Releases ids for
				// contents.
				if (AdditionRole == TSheetType.Chart)
				{
					textBox = -1;
					textContents = ContextKey.GetObjectIds(Releases);
				}
				else
				{
					textBox = ContextKey.GetObjectIds(txOffset);
					textContents = ContextKey.GetObjectIds(Releases);
				}

				First = new EventCommited(pageId, textBox, txOffset, textContents, Releases, MHWNDSource, AdditionRole);
			}
			// Queued items go to the current sheet element on the next page, then are dropped so
			// no batch is applied twice.
			if (PreserveSig != null)
			{
				PreserveSig.ExceptionTest2(First, ContextKey);
				PreserveSig = null;
			}
			// SetILMap marked this sheet as finished: its element is written, its id is kept for
			// the Workbook tag, and First is cleared so the next page starts a new sheet.
			if (XmlMetadata2)
			{
				First.AsNumberValue(StructWithPath, ContextKey);
				StopOnEof.Add(First.Setupv1);
				First = null;
				XmlMetadata2 = false;
			}
		}

		public void TagsTeardown(IPdfTeardownTagger RequestOptions)
		{
			if (StructWithPath < 0) return;
			// The last sheet is still open because no SetILMap followed it, so it is written here.
			if (First != null)
			{
				First.AsNumberValue(StructWithPath, RequestOptions);
				
				StopOnEof.Add(First.Setupv1);
			}
			RequestOptions.AddStructTag(StructWithPath, -1, StopOnEof, "Workbook", null);
		}

		/// <summary>
		/// Maps the custom tag names used by this class onto standard PDF structure types, so
		/// readers can interpret the Workbook, sheet, chart and text box tags.
		/// </summary>
		public void DefineRoles(IPdfRoleTag FallbackValue)
		{
			//Roles defined in the spec 1.7, chapter 10.6.
			//No roles defined here: BlockQuote, Caption, Code, H, H1, H2, H3, H4, H5, H6, L, Lbl, LI, LBody, Note, P, Quote, Reference, Span, TD, TH, TR
			FallbackValue.AddRole("Chart", "Figure");
			FallbackValue.AddRole("Chartsheet", "Sect");
			FallbackValue.AddRole("Diagram", "Figure");
			FallbackValue.AddRole("Dialogsheet", "Sect");
			FallbackValue.AddRole("Macrosheet", "Sect");
			FallbackValue.AddRole("TextBox", "Art");
			FallbackValue.AddRole("Workbook", "Document");
			FallbackValue.AddRole("Worksheet", "Sect");
		}

		internal void SetILMap()
		{
			XmlMetadata2 = true;
		}
		
		/// <summary>
		/// Must be called before the sheet's first page, because TagsInPage reads the type and
		/// count when it creates First.
		/// </summary>
		internal void HwndHook(TSheetType HeaderText, int LParToken)
		{
			Releases = LParToken;
			AdditionRole = HeaderText;
		}
		
		internal void CheckTimeout(int OwnerName, string ForeignKeysSql, IsEvent FooterView)
		{
			DocumentBody();
			PreserveSig.SymbolEqual(OwnerName, ForeignKeysSql, FooterView);
		
		}
		
		/// <summary>
		/// Creates the queue on first use; TagsInPage clears it after handing it on, so the next
		/// sheet starts an empty one.
		/// </summary>
		private void DocumentBody()
		{
			if (PreserveSig == null)
			{
				PreserveSig = new TcpPackage();
			}
		}
		
		internal void QueryOnEmit(int HasCreatorMaps, int RedirectTo, int InPath)
		{
			DocumentBody();
			PreserveSig.CloseHandle(HasCreatorMaps, RedirectTo, InPath);
		
		}
	}

}
