/*
 * Reads the XML parts of an xlsx package that describe form controls and legacy drawing client
 * data, cell comments and external links, and loads them into sheet and workbook objects.
 * GetIndices maps each client data key onto a TObjectProperties, a CompileAsset cell key and an
 * anchor. HomeIs walks the comment parts of a sheet and matches each comment by its cell to
 * properties in the ChainsawTarget, or stores it by shape id when queryClause.ReferenceRef is set.
 * GetTabArea reads an external link part and adds one record per book, OLE or DDE link. Every
 * element reader uses the same empty-element check and the UpdateTab(name) loop.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using FlexCel.Core;
using System.Security.AccessControl;
using System.Linq;
using System.Linq.Expressions;

namespace FlexCel.XlsAdapter
	{
	internal partial class TXlsxReader : InstanceProxy
	{
        /// <summary>
        /// Fills properties, the cell key and the anchor from one client data element. Keys that
        /// are not recognised go to XmlAndJson, so any unknown child is passed over. The anchor is
        /// built only after the loop because it needs the final anchorType, and that type can
        /// depend on two keys that come in either order.
        /// </summary>
        private void GetIndices(TObjectType t, TObjectProperties properties, ref CompileAsset aChr, TSheet handler)
		{
			if (reader.IsEmptyElement)
			{
				reader.CreateFrom();
				return;
			}

			string name = reader.PopToken();
			if (!reader.CreateFrom()) return;

			// Starts at MoveAndResize and is only lowered by the MoveWithCells and SizeWithCells
			// keys. With only SizeWithCells true it ends as MoveAndDontResize. With MoveWithCells
			// true it ends as DontMoveAndDontResize.
			TFlxAnchorType anchorType = TFlxAnchorType.MoveAndResize;

			// Kept as raw text until the end, because turning it into an anchor needs the finished
			// anchorType.
			string anchorString = null;

			while (!reader.UpdateTab(name))
			{
			switch(reader.OpenIdSelector())
			{
				case "urn:schemas-microsoft-com:office:excel:MoveWithCells":
					// A value that AddNextItems reads as false leaves anchorType unchanged.
					if (!AddNextItems()) continue;
					anchorType = TFlxAnchorType.DontMoveAndDontResize;
					continue;

				case "urn:schemas-microsoft-com:office:excel:SizeWithCells":
					if (!AddNextItems()) continue;
					// Runs after a MoveWithCells key has already set DontMoveAndDontResize, and
					// then keeps that value.
					if (anchorType == TFlxAnchorType.MoveAndResize) anchorType = TFlxAnchorType.MoveAndDontResize;
					else anchorType = TFlxAnchorType.DontMoveAndDontResize;
					continue;

				case "urn:schemas-microsoft-com:office:excel:Anchor":
					anchorString = reader.ListFiles();
					continue;

				case "urn:schemas-microsoft-com:office:excel:Locked":
					properties.Lock = AddNextItems();
					continue;

				case "urn:schemas-microsoft-com:office:excel:DefaultSize":
					properties.DefaultSize = AddNextItems();
					continue;

				case "urn:schemas-microsoft-com:office:excel:Disabled":
					properties.Disabled = AddNextItems();
					continue;

				case "urn:schemas-microsoft-com:office:excel:PrintObject":
					properties.Print = AddNextItems();
					continue;

				case "urn:schemas-microsoft-com:office:excel:AutoFill":
					properties.StackSize = AddNextItems();
					continue;

				case "urn:schemas-microsoft-com:office:excel:AutoLine":
					properties.EvenOdd = AddNextItems();
					continue;

				case "urn:schemas-microsoft-com:office:excel:AutoPict":
					properties.DeferLayout = AddNextItems();
					continue;

				case "urn:schemas-microsoft-com:office:excel:FmlaMacro":
					properties.Macro = reader.ListFiles();
					continue;

				case "urn:schemas-microsoft-com:office:excel:FmlaPict":
					// FmlaPict, FmlaLink and FmlaTxbx all write FLinkedFmla, so the last of them
					// read wins.
					properties.FLinkedFmla = reader.ListFiles();
					continue;

				case "urn:schemas-microsoft-com:office:excel:Camera":
					properties.IsCameraObject = AddNextItems();
					continue;

				case "urn:schemas-microsoft-com:office:excel:TextHAlign":
					properties.FTextProperties.HAlignment = GetUriString();
					continue;

				case "urn:schemas-microsoft-com:office:excel:TextVAlign":
					properties.FTextProperties.VAlignment = FromInt64();
					continue;

				case "urn:schemas-microsoft-com:office:excel:LockText":
					properties.FTextProperties.LockText = AddNextItems();
					continue;

				case "urn:schemas-microsoft-com:office:excel:Row":
					// The stored values are zero-based, so one is added to each. checked turns an
					// Int32.MaxValue input into an OverflowException and not a negative key.
					aChr.IntKey = checked(reader.Absolute() + 1);
					continue;

				case "urn:schemas-microsoft-com:office:excel:Column":
					aChr.DoWhile = checked(reader.Absolute() + 1);
					continue;

				case "urn:schemas-microsoft-com:office:excel:Checked":
					// Only 1 and 2 set a state; any other value leaves FCheckboxState as it was.
					// The inner continue goes on with the outer while loop.
					switch(reader.Absolute())
					{
						case 1:
							properties.FCheckboxState = TCheckboxState.Checked;
							continue;

						case 2:
							properties.FCheckboxState = TCheckboxState.Indeterminate;
							continue;
					}

					continue;
				case "urn:schemas-microsoft-com:office:excel:FmlaLink":
					properties.FLinkedFmla = reader.ListFiles();
					continue;

				case "urn:schemas-microsoft-com:office:excel:FmlaTxbx":
					properties.FLinkedFmla = reader.ListFiles();
					continue;

				case "urn:schemas-microsoft-com:office:excel:MapOCX":
					ErrorMessage1(properties, AddNextItems());
					continue;

				case "urn:schemas-microsoft-com:office:excel:NoThreeD":
				case "urn:schemas-microsoft-com:office:excel:NoThreeD2":
					// The element stores the negated flag, so a true value means FIs3D is false.
					properties.FIs3D = !AddNextItems();
					continue;

				case "urn:schemas-microsoft-com:office:excel:FmlaRange":
					// RetryContent and IconRect are only created when one of their keys appears,
					// so both stay null for controls that have none.
					if (properties.RetryContent == null) properties.RetryContent = new LeafPad();
					properties.RetryContent.ic0e0cf40b81a458aba5a50e08d52bebd = reader.ListFiles();
					continue;

				case "urn:schemas-microsoft-com:office:excel:Val":
					if (properties.IconRect == null) properties.IconRect = new TSpinProperties(); 
                    properties.IconRect.GmailEventData = reader.Absolute();
                    continue;

				case "urn:schemas-microsoft-com:office:excel:Min":
					if (properties.IconRect == null) properties.IconRect = new TSpinProperties(); 
                    properties.IconRect.Min = reader.Absolute();
                    continue;

				case "urn:schemas-microsoft-com:office:excel:Max":
					if (properties.IconRect == null) properties.IconRect = new TSpinProperties(); 
                    properties.IconRect.Max = reader.Absolute();
                    continue;

				case "urn:schemas-microsoft-com:office:excel:Inc":
					if (properties.IconRect == null) properties.IconRect = new TSpinProperties(); 
                    properties.IconRect.Incr = reader.Absolute();
                    continue;

				case "urn:schemas-microsoft-com:office:excel:Page":
					if (properties.IconRect == null) properties.IconRect = new TSpinProperties(); 
                    properties.IconRect.Page = reader.Absolute();
                    continue;

				case "urn:schemas-microsoft-com:office:excel:Horiz":
					if (properties.IconRect == null) properties.IconRect = new TSpinProperties(); 
                    properties.IconRect.IsHorizontal = true;
                    // Horiz has no text to read. It is a flag by its presence, so the reader is
                    // only advanced.
                    reader.CreateFrom();
                    continue;

				case "urn:schemas-microsoft-com:office:excel:DropLines":
					if (properties.RetryContent == null) properties.RetryContent = new LeafPad();
					properties.RetryContent.zae2c32864ec34f40844f0c1e90b6a15a = reader.Absolute();
                    continue;

				case "urn:schemas-microsoft-com:office:excel:Dx":
					if (properties.IconRect == null) properties.IconRect = new TSpinProperties(); 
                    properties.IconRect.Dx = reader.Absolute();
                    continue;

				case "urn:schemas-microsoft-com:office:excel:Sel":
					if (properties.RetryContent == null) properties.RetryContent = new LeafPad();
					properties.RetryContent.kc876cf7374c34e07b6b85cb5cd3e04ae = reader.Absolute();
                    continue;

				case "urn:schemas-microsoft-com:office:excel:MultiSel":
					if (properties.RetryContent == null) properties.RetryContent = new LeafPad();
					properties.RetryContent.w08f2ce0423b24151bd6db031a2ca152c = AddParameter(reader.ListFiles());
                    continue;

				case "urn:schemas-microsoft-com:office:excel:SelType":
					if (properties.RetryContent == null) properties.RetryContent = new LeafPad();
					properties.RetryContent.b493932bc42f8420b995e94fed225291b = DoClearToolBar(reader.ListFiles());
                    continue;

				default:
					reader.XmlAndJson();
					continue;
			}
			}

			if (anchorString != null)
			{
				string[] indices = anchorString.Split(',');
				// An anchor with any other number of parts is ignored and properties.Anchor is
				// left as it was.
				if (indices.Length == 8)
				{
					if (handler is TChartSheet)
					{
						const double scale = 1;
                        // Chart sheets use a scale of 1 and the constructor that takes a leading
                        // true. The parts are passed as-is, with no +1.
                        properties.Anchor = new TClientAnchor(true, anchorType, GetWindowText(indices, 2, scale), GetWindowText(indices, 3, scale), GetWindowText(indices, 0, scale), GetWindowText(indices, 1, scale), GetWindowText(indices, 6, scale), GetWindowText(indices, 7, scale), GetWindowText(indices, 4, scale), GetWindowText(indices, 5, scale));
					}
					else
					{
                        int scalingOnCt = xls.ScreenScaling;
                        // Comments are never scaled. Other objects divide by ScreenScaling as a
                        // percentage, so 125 gives a scale of 1.25.
                        double scale = t == TObjectType.Comment ? 1.0 : ((double)scalingOnCt) / 100.0;

						IRowColSize rci = new ExtensionBase(xls.HeightCorrection, xls.WidthCorrection, scalingOnCt, handler);
						// Parts 2, 0, 6 and 4 get +1 to make them one-based, while their partners
						// 3, 1, 7 and 5 are passed through. The parts are used in the order
						// 2,3,0,1,6,7,4,5 and not in the order they appear in the text.
						properties.Anchor = checked(new TClientAnchor(anchorType,
							GetWindowText(indices, 2, scale) + 1, GetWindowText(indices, 3, scale),
							GetWindowText(indices, 0, scale) + 1, GetWindowText(indices, 1, scale),
							GetWindowText(indices, 6, scale) + 1, GetWindowText(indices, 7, scale),
							GetWindowText(indices, 4, scale) + 1, GetWindowText(indices, 5, scale),
							rci, false));
					}
				}
			}
		}


		/// <summary>
		/// Turns a comma-separated list of one-based indices into a flag array with a length equal
		/// to the largest index. For "1,3", num is 3 and list is [0,2], giving [true,false,true].
		/// Entries that are blank, not numeric, zero or negative are skipped. The result is null
		/// when no positive index remains.
		/// </summary>
		internal static bool[] AddParameter(string chainData)
		{
			if (string.IsNullOrEmpty(chainData)) return null;

			string[] indices = chainData.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
			if (indices == null || indices.Length == 0) return null;
			List<int> list = new List<int>(); int num = 0;
			for (int i = 0; i < indices.Length; i = checked(i+1))
			{
				int val;
				if (string.IsNullOrEmpty(indices[i]) || !int.TryParse(indices[i].Trim(), out val)) continue;
				if (val > 0) list.Add(checked(val - 1));
				// num is only raised by a positive val, so the largest index always fits in res.
				if (val > num) num = val;
			}
			if (num == 0) return null;

			bool[] res = new bool[num];
			for (int i = 0; i < list.Count; i = checked(i+1)) res[list[i]] = true;
			return res;
		}

		/// <summary>
		/// Creates LpszClass with an empty option list on first use, so that later readers of
		/// ShapeOptions do not see null.
		/// </summary>
		private void ErrorMessage1(TObjectProperties properties, bool val)
		{
			if (properties.LpszClass == null)
			{
				properties.LpszClass = new TShapeProperties();
				properties.LpszClass.ShapeOptions = new TShapeOptionList();
			}

			properties.LpszClass.Mscorlib = val;
		}

		/// <summary>
		/// Matches the capitalised values only. Anything else, including null, gives Single.
		/// </summary>
		private TListBoxSelectionType DoClearToolBar(string val)
		{
			switch (val)
			{
				case "Multi": return TListBoxSelectionType.Multi;
				case "Extend": return TListBoxSelectionType.Extend;
				default: return TListBoxSelectionType.Single;
			}
		}

		/// <summary>
		/// Lowercase counterpart of DoClearToolBar. A null value returns Single before the switch.
		/// </summary>
		private TListBoxSelectionType GetTodosHtml(string val)
		{
			if (val == null) return TListBoxSelectionType.Single;
			switch (val)
			{
				case "multi": return TListBoxSelectionType.Multi;
				case "extend": return TListBoxSelectionType.Extend;
				default: return TListBoxSelectionType.Single;
			}
		}

		/// <summary>
		/// Unknown or missing values fall back to top.
		/// </summary>
		private TVFlxAlignment FromInt64()
		{
			switch (reader.ListFiles())
			{
				case "Center": return TVFlxAlignment.center;
				case "Bottom": return TVFlxAlignment.bottom;
				case "Justify": return TVFlxAlignment.justify;
				case "Distributed": return TVFlxAlignment.distributed;
				default: return TVFlxAlignment.top;
			}
		}

		/// <summary>
		/// Unknown or missing values fall back to left.
		/// </summary>
		private THFlxAlignment GetUriString()
		{
			switch (reader.ListFiles())
			{
				case "Center": return THFlxAlignment.center;
				case "Right": return THFlxAlignment.right;
				case "Justify": return THFlxAlignment.justify;
				case "Distributed": return THFlxAlignment.distributed;
				default: return THFlxAlignment.left;
			}
		}

		/// <summary>
		/// A blank part counts as 0. Text that is not an integer makes Convert.ToInt32 throw. When
		/// not unscaled, the value is divided and rounded with Math.Round's default to-even
		/// rounding: 10 at a scale of 1.25 gives 8.
		/// </summary>
		private int GetWindowText(string[] indices, int pos, double scale)
		{
			if (string.IsNullOrEmpty(indices[pos])) return 0;
			int v = Convert.ToInt32(indices[pos].Trim(), CultureInfo.InvariantCulture);
			// Exact comparison is enough here, because the callers pass either the constant 1 or a
			// ratio that is 1 only when ScreenScaling is 100.
			if (scale == 1) return v;

			return checked((int)Math.Round(v / scale));
		}

		private bool AddNextItems()
		{
			string v = reader.ListFiles();
			// Only these three spellings read as false. Any other text reads as true, so "0" or
			// "no" count as true here.
			return !(v == "false" || v == "f" || v == "False");
		}

        private static bool SetFlyValue(string val)
        {
            // Case is handled only for the listed spellings. "TRUE" or "1" return false.
            return val == "t" || val == "T" || val == "true" || val == "True";
        }

        private static bool InitAsync(string x, bool defaultValue)
        {
            if (x == null) return defaultValue;
            return SetFlyValue(x);
        }

        /// <summary>
        /// Builds a TObjectProperties with a fixed set of starting values, including new empty
        /// crop-area and text-property objects, so that each call returns objects not shared with
        /// other calls.
        /// </summary>
        private TObjectProperties SerializeUTC()
        {
            return new TObjectProperties(null, string.Empty, null, new TCropArea(),
                -1, 0, 65536, 0, true, true, false, false, false, false, true, false, null, null, null, false,
                new TObjectTextProperties(), false, null, null, false, true, true, false, TTextHorzOverflow.Overflow, TTextVertOverflow.Overflow);
        }

        private void HomeIs(TSheet handler, ChainsawTarget writer)
        {
            if (handler == null) return;

            // The comment part names are collected first, and CountIs2 and DoAsPostAsync bracket
            // the loop that reads each of them.
            List<string> sharedStrings = reader.TestAddressOf(queryClause.StartElement);
            reader.CountIs2();
            foreach (string c in sharedStrings)
            {
				AsDictionary(handler, c, writer);
            }
            reader.DoAsPostAsync();
        }

		private void AsDictionary(TSheet handler, string tabName, ChainsawTarget sink)
		{
			reader.ReadInto(tabName, queryClause.TestModelJson);
			
			while (reader.CreateFrom())
			{
				// Only the comments root is processed. Other top-level elements are passed to
				// XmlAndJson.
				if (reader.OpenIdSelector() == "comments") GetVersions(handler, sink); 
				else reader.XmlAndJson();
			}
		}

		private void GetVersions(TSheet handler, ChainsawTarget client)
		{
			if (reader.IsEmptyElement)
			{
				reader.CreateFrom();
				return;
			}

			string name = reader.PopToken();
			if (!reader.CreateFrom()) return;

			List<string> authors = new List<string>();
			while (!reader.UpdateTab(name))
			{
				switch (reader.OpenIdSelector())
				{
					// Authors are added in document order, so a comment can only resolve an author
					// index already read in the same part.
					case "authors": MatchStloc(authors); continue;
					case "commentList": IsKnownPath(authors, handler, client); continue;
					case "extLst":
					default:
                        // extLst and unknown elements are handed to handler.PARAMS as
                        // TKeptXmlElement and not passed over.
                        handler.PARAMS.GetFullName(new TKeptXmlElement(reader));
						continue;
				}
			}
		}

		private void MatchStloc(List<string> authors)
		{
			if (reader.IsEmptyElement)
			{
				reader.CreateFrom();
				return;
			}

			string name = reader.PopToken();
			if (!reader.CreateFrom()) return;

			while (!reader.UpdateTab(name))
			{
				// The list position is the index that the authorId attribute of a comment refers
				// to.
				if (reader.OpenIdSelector() == "author") authors.Add(reader.ListFiles());
				else reader.XmlAndJson();
			}
		}
	
		private void IsKnownPath(List<string> authors, TSheet handler, ChainsawTarget client) 
		{
			if (reader.IsEmptyElement)
			{
				reader.CreateFrom();
				return;
			}

			string name = reader.PopToken();
			if (!reader.CreateFrom()) return;

			while (!reader.UpdateTab(name))
			{
				if (reader.OpenIdSelector() == "comment") VisitAggregate(authors, handler, client); 
				else reader.XmlAndJson();
			}
		}

		/// <summary>
		/// The attributes are read before the empty-element check moves the reader off the start
		/// element. An empty comment has no text and so adds nothing.
		/// </summary>
		private void VisitAggregate(List<string> authors, TSheet handler, ChainsawTarget client)
		{
			TRichString text = null;
			TCellAddress cellAddress = reader.CtorCountZero("ref");
			int authorId = reader.Remember("authorId", -1);
			int shapeId = reader.Remember("shapeId", -1);

			string author = null;
			// An authorId that is missing (-1) or out of range leaves author null and does not
			// throw.
			if (authorId >= 0 && authorId < authors.Count)
			{
				author = authors[authorId];
			}

			if (reader.IsEmptyElement)
			{
				reader.CreateFrom();
				return;
			}

			string name = reader.PopToken();
			if (!reader.CreateFrom()) return;

			while (!reader.UpdateTab(name))
			{
				switch (reader.OpenIdSelector())
				{
					case "text": text = reader.GetLines1(xls); continue;
					case "commentPr":
					default: reader.XmlAndJson(); continue;
				}
			}

			if (text != null && cellAddress != null)
            {
                // In this mode comments are queued by shape id in LastLineEnd. A negative shapeId
                // is dropped, and for a duplicate id the first comment is kept.
                if (queryClause.ReferenceRef)
                {
                    if (shapeId >= 0) 
                    {
						if (!client.LastLineEnd.ContainsKey(shapeId)) client.LastLineEnd.Add(shapeId, new RgbColor(cellAddress, text, author));
                    }

                    return;
                }

				TObjectProperties result;
				// The key uses the same one-based row and column that GetIndices builds from the
				// Row and Column keys. Comments with no matching entry are not added.
				if (client.TryGetValue(new CompileAsset(cellAddress.Row, cellAddress.Col), out result))
				{
                    // The cell address is made zero-based for GetClientRules. The properties
                    // passed come from result.Dec() and not from result itself.
                    handler.PARAMS.GetClientRules(checked(cellAddress.Row - 1), checked(cellAddress.Col - 1), text, author, handler.NonceLock, result.Dec(), xls, handler, true);
				}
			}
		}

        internal void GetTabArea(TWorkbookGlobals en, string path)
		{
			reader.InitPorts(path, queryClause.TestModelJson);																																											  

			while (reader.CreateFrom())
			{
				if (reader.OpenIdSelector() == "externalLink") TestCInt64Id(en); 
				else reader.XmlAndJson();
			}
		}
		
		/// <summary>
		/// Each externalBook, oleLink or ddeLink child creates a record and adds it to
		/// ExternalReferences.
		/// </summary>
		private void TestCInt64Id(TWorkbookGlobals client)
		{
			if (reader.IsEmptyElement)
			{
				reader.CreateFrom();
				return;
			}

			string name = reader.PopToken();
			if (!reader.CreateFrom()) return;

            TSupBookRecord handler = null;

            while (!reader.UpdateTab(name))
			{
				switch (reader.OpenIdSelector())
				{
					case "externalBook":
                        handler = OnInlineMethod(client.MarshalAs); 
                        client.ExternalReferences.Int128Mul(handler);
						continue;

					case "oleLink":
                        handler = ClearLog(); 
                        client.ExternalReferences.Int128Mul(handler);
                        continue;

					case "ddeLink":
                        handler = GetSetting(); 
                        client.ExternalReferences.Int128Mul(handler);
						continue;

					case "extLst":
						// break, unlike continue in the other cases, reaches the code below. So
						// extLst, like any unknown child, is attached to the most recently created
						// record, or passed over if none has been created yet.
						break;
				}

                if (handler != null) handler.AcceptJson(new TKeptXmlElement(reader));
                else reader.XmlAndJson();
			}
		}
	}
}
