/*
 * Reads spreadsheet table definitions and VML drawing parts from the reader in Intersect into the
 * objects the callers pass in. Each element reader follows one pattern: attributes first, then,
 * unless Int32Value marks the element as childless, a loop that dispatches each child by name
 * until IsWhiteSpace accepts the value RoundingNeeded gave before the first UpdateNonce call.
 * Unknown children go to WriteToTargets or are kept through AutoReloadTest. Tables flow from
 * GatherComments to ListQueues, ReassignValue, AddLayoutInfo and LoadXshd. VML parts flow from
 * EmitCheck or AddGotoOrigin to TestGreyscale or GetShadedAreas, which collect shapetype defaults
 * per call for ClearChanges and IsMemberMatch to look up.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    /// <summary>
    /// Contains the xml to xls conversion routines.
    /// </summary>
    internal partial class LeafProc: StoreResponse
    {
        #region reassignValue
        /// <summary>
        /// Reads the children of a tableColumns element and passes each built column to
        /// TestExpr.GetExpires. The three ints are not used here; they travel unchanged through
        /// InsertComments and AddLayoutInfo down to LoadXshd, where they arrive as aCol, aRow and
        /// BiffVersion.
        /// </summary>
        private void ReassignValue(TheConstructor TestExpr, int TarasSjima, int SKALocal, int ApplyProps)
        {
            // A childless element needs only one UpdateNonce call to move past it, and no column
            // is added.
            if (Intersect.Int32Value)
            {
                Intersect.UpdateNonce();
                return;
            }
            // enters must be taken before UpdateNonce moves inward, because the loop below
            // compares against it to know when this element is finished; a false return means
            // nothing is left to read.
            string enters = Intersect.RoundingNeeded();
            if (!Intersect.UpdateNonce()) return;

            while (!Intersect.IsWhiteSpace(enters))
            {
                // Each branch hands the current item to a method that works on Intersect, and the
                // loop relies on those calls to move on to the next child.
                switch (Intersect.DefineType())
                {
                    case "tableColumn":
                        // The column is fully read, formulas and nested elements included, before
                        // GetExpires receives it, so columns reach the table one by one in the
                        // order they appear.
                        TestExpr.GetExpires(InsertComments(TarasSjima, SKALocal, ApplyProps));
                        break;
                    default:
                        // Children other than tableColumn are not read into the table; they are
                        // only passed to WriteToTargets.
                        Intersect.WriteToTargets();
                        break;
                }
            }
        }


        #endregion
        #region GetTableColumn

        /// <summary>
        /// Creates an empty MySqlDialect and fills it from the current tableColumn element; the
        /// result is never null, even when the element carries no attributes.
        /// </summary>
        private MySqlDialect InsertComments(int TestCreateRelations, int DelimitationUnit, int YMEducation)
		{
            MySqlDialect Result = new MySqlDialect();
			AddLayoutInfo(Result, TestCreateRelations , DelimitationUnit, YMEducation);
    		return Result;
	    }

		/// <summary>
		/// All attributes are read before the child loop starts, since UpdateNonce in that loop
		/// moves Intersect away from the element that holds them.
		/// </summary>
		private void AddLayoutInfo(MySqlDialect TableColumn, int TestCreateRelations, int DelimitationUnit, int YMEducation)
		{

			// A missing id gives 0, whereas queryTableFieldId and the three dxf ids below fall
			// back to -1.
			TableColumn.FileSize = Intersect.GetAliases("id", 0);
			TableColumn.TestField1 = Intersect.MapCreator("uniqueName");
			TableColumn.PreMaster = Intersect.MapCreator("name");
			// The text goes through DockTarget, so a missing or unrecognised totalsRowFunction
			// ends up as MetadataTable.Immortal, the same value as "none".
			TableColumn.TypeVisibility = DockTarget(Intersect.MapCreator("totalsRowFunction"));
			TableColumn.AliasManager = Intersect.MapCreator("totalsRowLabel");
            TableColumn.Warmth = Intersect.GetAliases("queryTableFieldId", -1);
            TableColumn.OrderPlaced = Intersect.GetAliases("headerRowDxfId", -1);
            TableColumn.ScrollPause = Intersect.GetAliases("dataDxfId", -1);
            TableColumn.ReaderPosition = Intersect.GetAliases("totalsRowDxfId", -1);

            TableColumn.FdPrivate = Intersect.MapCreator("headerRowCellStyle");
            TableColumn.CurrentBlock = Intersect.MapCreator("dataCellStyle");
            TableColumn.SingleInstance = Intersect.MapCreator("totalsRowCellStyle");

            if (Intersect.Int32Value)
            {
                Intersect.UpdateNonce();
                return;
            }
            string enters = Intersect.RoundingNeeded();
            if (!Intersect.UpdateNonce()) return;

            while (!Intersect.IsWhiteSpace(enters))
            {
                switch (Intersect.DefineType())
                {
                    case "calculatedColumnFormula":
                        // Both formula kinds are parsed by LoadXshd with the same three ints; an
                        // element with empty text gives null, which leaves the field null.
                        TableColumn.Param = LoadXshd(TestCreateRelations, DelimitationUnit, YMEducation);
                        break;
                    case "totalsRowFormula":
                        TableColumn.Libexec = LoadXshd(TestCreateRelations, DelimitationUnit, YMEducation);
                        break;
                    case "xmlColumnPr":
                        // xmlColumnPr is read into its own WhitespaceNode by X64Module and
                        // EnumValueName.
                        TableColumn.MethodMapKey = X64Module();
                        break;
                    default:
                        // Any other child, extLst included, is wrapped in an InputNode built from
                        // Intersect; VERSION is passed by ref so AutoReloadTest can replace the
                        // field's value.
                        InputNode NewNode = new InputNode(Intersect);
                        UniquePolicy.AutoReloadTest(ref TableColumn.VERSION, NewNode);                        
                        break;
                }
            }
        }

        /// <summary>
        /// Turns the text of the current formula element into a NonceDataTable. The array attribute
        /// is read first, defaulting to false, then ReadOpCode returns the text; missing or empty
        /// text gives null. An "=" is put in front before parsing, so stored text SUM(A1:A3) is
        /// parsed as =SUM(A1:A3).
        /// </summary>
        private NonceDataTable LoadXshd(int aCol, int aRow, int BiffVersion)
        {

            bool array = Intersect.DefineField("array", false);
            string FormulaStr = Intersect.ReadOpCode();
            if (string.IsNullOrEmpty(FormulaStr)) return null;
            FormulaStr = "=" + FormulaStr;

            // The Attendee gets DefaultExpr and aCol at construction; then ReadArray, EnumWindows
            // and TestCopyTo run in that order before StrongConnect yields the parsed result, and
            // aRow and BiffVersion reach only EnumWindows.
            Attendee FormulaConvert = new Attendee(this.DefaultExpr, aCol, true, FormulaStr, true);
            FormulaConvert.ReadArray(this.PrevSibling);
            FormulaConvert.EnumWindows(aRow, BiffVersion);
            FormulaConvert.TestCopyTo();

            // The array flag read before the text is stored next to the parsed result.
            return new NonceDataTable(FormulaConvert.StrongConnect(), array);
        }
        /// <summary>
        /// Creates a WhitespaceNode, fills it through EnumValueName and returns it, never null.
        /// </summary>
        private WhitespaceNode X64Module()
        {
            WhitespaceNode Result = new WhitespaceNode();
			EnumValueName(Result);
    		return Result;
	    }

		/// <summary>
		/// Reads mapId (default 0), xpath, denormalized (default false) and xmlDataType; there is
		/// no switch on children, so every child, whatever its name, is kept through AutoReloadTest
		/// on TabFocus.
		/// </summary>
		private void EnumValueName(WhitespaceNode XmlColumnPr)
		{

			XmlColumnPr.PairSplitter = Intersect.GetAliases("mapId", 0);
			XmlColumnPr.FinishTask = Intersect.MapCreator("xpath");
			XmlColumnPr.Csharp3 = Intersect.DefineField("denormalized", false);
			XmlColumnPr.EventStore = Intersect.MapCreator("xmlDataType");
            if (Intersect.Int32Value)
            {
                Intersect.UpdateNonce();
                return;
            }
            string enters = Intersect.RoundingNeeded();
            if (!Intersect.UpdateNonce()) return;

            while (!Intersect.IsWhiteSpace(enters))
            {
                InputNode NewNode = new InputNode(Intersect);
                UniquePolicy.AutoReloadTest(ref XmlColumnPr.TabFocus, NewNode);
            }
		}

		/// <summary>
		/// The match is exact and case-sensitive, so "Sum", null or any unlisted text falls through
		/// to Immortal, the same value "none" gives.
		/// </summary>
		private MetadataTable DockTarget(string TotalsRowFunction)
		{
			switch (TotalsRowFunction)
			{
				case "none":
					return MetadataTable.Immortal;
				case "sum":
					return MetadataTable.Reply;
				case "min":
					return MetadataTable.Unsolicited;
				case "max":
					return MetadataTable.MotionTimer;
				case "average":
					return MetadataTable.BusEvents;
				case "count":
					return MetadataTable.TypeArgument;
				case "countNums":
					return MetadataTable.PssymStream;
				case "stdDev":
					return MetadataTable.LastTotalTime;
				case "var":
					return MetadataTable.ApplicationXml;
				case "custom":
					return MetadataTable.PortStart;
			}
			return MetadataTable.Immortal;
		}
        #endregion
        #region tableStyleInfo
        /// <summary>
        /// Replaces Endfilter with a new BsonTypeMapper on every call, so a second tableStyleInfo
        /// element would overwrite the first. The four show flags default to false when absent, and
        /// ArrayBoolean then runs without any children being read into the table.
        /// </summary>
        private void GetIntDefault(TheConstructor InputDateTime)
		{
			InputDateTime.Endfilter = new BsonTypeMapper();
			InputDateTime.Endfilter.RawString = Intersect.MapCreator("name");
			InputDateTime.Endfilter.AutoContinue = Intersect.DefineField("showFirstColumn", false);
			InputDateTime.Endfilter.TextBlock = Intersect.DefineField("showLastColumn", false);
			InputDateTime.Endfilter.MdAssem = Intersect.DefineField("showRowStripes", false);
			InputDateTime.Endfilter.Navigator = Intersect.DefineField("showColumnStripes", false);
			Intersect.ArrayBoolean();
		}
        #endregion
        //		<xsd:complexType name="CT_Table">
		//<xsd:attribute name="id" type="xsd:unsignedInt" use="required"/>
		//<xsd:attribute name="name" type="ST_Xstring" use="optional"/>
		//<xsd:attribute name="displayName" type="ST_Xstring" use="required"/>
		//<xsd:attribute name="comment" type="ST_Xstring" use="optional"/>
		//<xsd:attribute name="ref" type="ST_Ref" use="required"/>
		//<xsd:attribute name="tableType" type="ST_TableType" default="xml" use="optional"/>
		//<xsd:attribute name="headerRowCount" type="xsd:unsignedInt" default="1" use="optional"/>
		//<xsd:attribute name="insertRow" type="xsd:boolean" default="false" use="optional"/>
		//<xsd:attribute name="insertRowShift" type="xsd:boolean" default="false" use="optional"/>
		//<xsd:attribute name="totalsRowCount" type="xsd:unsignedInt" default="0" use="optional"/>
		//<xsd:attribute name="totalsRowShown" type="xsd:boolean" default="1" use="optional"/>
		//<xsd:attribute name="published" type="xsd:boolean" default="false" use="optional"/>
		//<xsd:attribute name="headerRowDxfId" type="ST_DxfId" use="optional"/>
		//<xsd:attribute name="dataDxfId" type="ST_DxfId" use="optional"/>
		//<xsd:attribute name="totalsRowDxfId" type="ST_DxfId" use="optional"/>
		//<xsd:attribute name="headerRowBorderDxfId" type="ST_DxfId" use="optional"/>
		//<xsd:attribute name="tableBorderDxfId" type="ST_DxfId" use="optional"/>
		//<xsd:attribute name="totalsRowBorderDxfId" type="ST_DxfId" use="optional"/>
		//<xsd:attribute name="headerRowCellStyle" type="ST_Xstring" use="optional"/>
		//<xsd:attribute name="dataCellStyle" type="ST_Xstring" use="optional"/>
		//<xsd:attribute name="totalsRowCellStyle" type="ST_Xstring" use="optional"/>
		//<xsd:attribute name="connectionId" type="ST_ConnId" use="optional"/>
       #region table


        private void GatherComments(TheConstructor TestCreateRelations, int DelimitationUnit, Guid Base64)
		{
            // The Guid is stored before any attribute is read. Attribute defaults match the schema
            // comment above where the code gives one, for example headerRowCount 1, totalsRowCount
            // 0 and totalsRowShown true, while id, the dxf ids and connectionId fall back to -1.
            TestCreateRelations.EmptyParams = Base64;
      					
			TestCreateRelations.LicenseLines = Intersect.GetAliases("id", -1);
			TestCreateRelations.VimBufferRaw = Intersect.MapCreator("name");            
			TestCreateRelations.HasAny = Intersect.MapCreator("displayName");
			TestCreateRelations.AwaitRole = Intersect.MapCreator("comment");            
            // ref is read as a cell range through CommandMode1 and handed straight to
            // TestWhereBIsD.
            TestCreateRelations.TestWhereBIsD(Intersect.CommandMode1("ref", false));
            // NotJson3 maps "xml" and "queryTable" to their own values; anything else, a missing
            // attribute included, gives MaxDataSize.
            TestCreateRelations.LPTStr = NotJson3(Intersect.MapCreator("tableType"));
            TestCreateRelations.SetterCache = Intersect.GetAliases("headerRowCount", 1);
            TestCreateRelations.Oldest = Intersect.DefineField("insertRow", false);
            TestCreateRelations.RcWork = Intersect.DefineField("insertRowShift", false);
            TestCreateRelations.NumExecutions = Intersect.GetAliases("totalsRowCount", 0);
            TestCreateRelations.PermuteLookup = Intersect.DefineField("totalsRowShown", true);
            TestCreateRelations.PopupHeight = Intersect.DefineField("published", false);
            TestCreateRelations.SavedStates = Intersect.GetAliases("headerRowDxfId", -1);
            TestCreateRelations.OmitDebugInfo = Intersect.GetAliases("dataDxfId", -1);
            TestCreateRelations.LinkDemand = Intersect.GetAliases("totalsRowDxfId", -1);
            TestCreateRelations.Prompt = Intersect.GetAliases("headerRowBorderDxfId", -1);
            TestCreateRelations.Pdbver2 = Intersect.GetAliases("tableBorderDxfId", -1);
            TestCreateRelations.Intent = Intersect.GetAliases("totalsRowBorderDxfId", -1);
            
            TestCreateRelations.GenericMask = Intersect.MapCreator("headerRowCellStyle");
            TestCreateRelations.Event7prepare = Intersect.MapCreator("dataCellStyle");
            TestCreateRelations.BtnClose = Intersect.MapCreator("totalsRowCellStyle");
            TestCreateRelations.LastdayOfMonth = Intersect.GetAliases("connectionId", -1);


            // A table with Int32Value set keeps only its attributes; no filter, columns or style
            // info are read.
            if (Intersect.Int32Value)
            {
                Intersect.UpdateNonce();
                return;
            }
            string enters = Intersect.RoundingNeeded();
            if (!Intersect.UpdateNonce()) return;

            while (!Intersect.IsWhiteSpace(enters))
            {
                switch (Intersect.DefineType())
                {
                    case "autoFilter":
                        // ListQueues creates a TokenElement and stores it straight into Amount
                        // through the ref, so the table gets it without a return value.
                        ListQueues(ref TestCreateRelations.Amount);
                        break;
                    case "sortState":
                        // FormatText only passes the sortState element to WriteToTargets; AmOrPm
                        // is not assigned by it.
                        FormatText(ref TestCreateRelations.AmOrPm);
                        break;
                    case "tableColumns":
                        // Columns are read with DelimitationUnit and the table's own NativeInt and
                        // Sessionless, and each finished column is handed back to this same table
                        // through GetExpires.
                        ReassignValue(TestCreateRelations , DelimitationUnit, TestCreateRelations.NativeInt , TestCreateRelations.Sessionless );
                        break;
                    case "tableStyleInfo":
                        GetIntDefault(TestCreateRelations);
                        break;
                    // extLst has its own label but shares the default branch, so it is kept
                    // through AutoReloadTest on EsLeft like any unknown child.
                    case "extLst":
                    default:
                        InputNode NewNode = new InputNode(Intersect);
                        UniquePolicy.AutoReloadTest(ref TestCreateRelations.EsLeft, NewNode);
                        break;                        
                }
            }
		}

        /// <summary>
        /// Without a ref range the whole element goes to ArrayBoolean and AutoFilter keeps whatever
        /// it held. Otherwise a fresh TokenElement replaces it before the children are looked at,
        /// so even a childless autoFilter yields an object carrying its range.
        /// </summary>
        private void ListQueues(ref TokenElement AutoFilter)
		{
			TXlsCellRange FullCellRef = Intersect.CommandMode1("ref", false);
			if (FullCellRef == null)
			{
				Intersect.ArrayBoolean();
				return;
			}
			AutoFilter = new TokenElement();
			AutoFilter.NormalPosition  = FullCellRef;
			if (Intersect.Int32Value)
			{
				Intersect.UpdateNonce();
				return;
			}
			string enters = Intersect.RoundingNeeded();
			if (!Intersect.UpdateNonce()) return;

			while (!Intersect.IsWhiteSpace(enters))
			{
				switch (Intersect.DefineType())
				{
					case "filterColumn":
						// filterColumn goes to TransferTo and sortState to FormatText; both only
						// call WriteToTargets, so DateTimeRange and AuthOffset are not filled
						// here.
						TransferTo(AutoFilter.DateTimeRange);
						break;
					case "sortState":
						FormatText(ref AutoFilter.AuthOffset);
						break;
					default:
						InputNode NewNode = new InputNode(Intersect);
						UniquePolicy.AutoReloadTest(ref AutoFilter.RefKeywordRole, NewNode);
						break;
				}
			}
		}

		private void TransferTo(List<HttpRoute> FilterColumns)
		{
			//no reading, saving, commiting or expanding. Just this element only will be written.
			Intersect.WriteToTargets();
		}



		private void FormatText(ref MouseHandler SortState)
		{
			//no reading, saving, commiting or expanding. Just this element only will be written.
			Intersect.WriteToTargets();
		}


		/// <summary>
		/// Exact, case-sensitive match; null or any other text gives MaxDataSize.
		/// </summary>
		private SeatAssignment NotJson3(string s)
		{
			switch (s)
			{
				case "xml":
					return SeatAssignment.NullableRole;
				case "queryTable":
					return SeatAssignment.AnsiClass;
			}
			return SeatAssignment.MaxDataSize;

		}

        private void VerifyMembers(QueryScript Levels)
        {
            //no reading, saving, commiting or expanding. Just this element only will be written.
            Intersect.WriteToTargets();
        }

        /// <summary>
        /// Walks each source named in LockAspectRatios in turn: EditWikiPage is called with the
        /// name, an empty string and true, then UpdateNonce steps through its items, an "xml"
        /// element goes to TestGreyscale with the other four arguments and anything else to
        /// WriteToTargets. SetFontFamily runs after each source, before the next name is used.
        /// </summary>
        private void EmitCheck(List<string> LockAspectRatios, int FoundPlace, QueryScript InstructionToken, FlexCel.Core.FadeFunction DisplayCounter, TextNode PropertyTemplate)
        {
            // An empty list returns before Intersect is touched at all.
            if (LockAspectRatios.Count == 0)
            {
                return;
            }
            foreach (string Value in LockAspectRatios)
            {
                Intersect.EditWikiPage(Value, "", true);
                // The inner loop runs until UpdateNonce returns false; each "xml" element is read
                // as a whole by TestGreyscale.
                while (Intersect.UpdateNonce())
                {
                    if (Intersect.DefineType() == "xml")
                    {
                        TestGreyscale(PropertyTemplate, FoundPlace, InstructionToken, DisplayCounter);
                    }
                    else
                    {
                        Intersect.WriteToTargets();
                    }
                }

                // SetFontFamily is paired with the EditWikiPage call above, once for every name.
                Intersect.SetFontFamily();
            }
        }
        /// <summary>
        /// Same walk as EmitCheck, but each "xml" element goes to GetShadedAreas and its shapes end
        /// up in HeightMarkers as header or footer images instead of comments or objects.
        /// </summary>
        private void AddGotoOrigin(OrderForm HeightMarkers, List<string> DummyHeightMarkers)
        {
            if (DummyHeightMarkers.Count == 0)
            {
                return;
            }
            foreach (string aSource in DummyHeightMarkers)
            {
                Intersect.EditWikiPage(aSource, "", true);
                while (Intersect.UpdateNonce())
                {
                    if (Intersect.DefineType() == "xml")
                    {
                        GetShadedAreas(HeightMarkers);
                    }
                    else
                    {
                        Intersect.WriteToTargets();
                    }
                }

                Intersect.SetFontFamily();
            }
        }

        /// <summary>
        /// Reads one VML xml element. Records is created anew on each call, so a shapetype only
        /// serves shapes that come after it inside this same element; a shape whose type is defined
        /// later or elsewhere gets ApplyDefaults values through RemoveConneg.
        /// </summary>
        private void TestGreyscale(TextNode Node, int ByteName, QueryScript IsCheck, FlexCel.Core.FadeFunction Widen)
        {
            if (Intersect.Int32Value)
            {
                Intersect.UpdateNonce();
                return;
            }
            string enters = Intersect.RoundingNeeded();
            if (!Intersect.UpdateNonce()) return;

            Dictionary<int, FlexCel.Core.WriteProcessor> Records = new Dictionary<int, FlexCel.Core.WriteProcessor>();

            while (!Intersect.IsWhiteSpace(enters))
            {
                switch (Intersect.DefineType())
                {
                    // Names are matched as the namespace URI, a colon and the local name, so these
                    // two cases need the exact VML namespace.
                    case "urn:schemas-microsoft-com:vml:shapetype":
                        ProvideValue(Records);
                        break;
                    case "urn:schemas-microsoft-com:vml:shape":
                        ClearChanges(Node, ByteName, IsCheck, Widen, Records);
                        break;
                    default:
                        Intersect.WriteToTargets();
                        break;
                }
            }

        }
        /// <summary>
        /// Reads a shapetype and stores its defaults under the number in its spt attribute from the
        /// office namespace; a missing or non-numeric spt sends the element to ArrayBoolean. For
        /// example spt 202 stores under key 202, and a later shapetype with the same number
        /// replaces the earlier one through the indexer.
        /// </summary>
        private void ProvideValue(Dictionary<int, FlexCel.Core.WriteProcessor> InputModelClientSide)
        {
            string TypeID = Intersect.ConvertToByte("spt", "urn:schemas-microsoft-com:office:office");
            if (string.IsNullOrEmpty(TypeID))
            {
                Intersect.ArrayBoolean();
                return;
            }
            int Id;
            if (!int.TryParse(TypeID, out Id))
            {
                Intersect.ArrayBoolean();
                return;
            }
            FlexCel.Core.WriteProcessor Result = FlexCel.Core.WriteProcessor.ApplyDefaults();

            string is_stroked = Intersect.MapCreator("stroked");
            // stroked and filled change the ApplyDefaults values only when the attribute is
            // present.
            if (!string.IsNullOrEmpty(is_stroked)) Result.Ifstack = CtorNullSigner(is_stroked, true);
            string is_filled = Intersect.MapCreator("filled");
            if (!string.IsNullOrEmpty(is_filled)) Result.EventAppeared = CtorNullSigner(is_filled, true);


            // The dictionary write comes after the child loop, so a shapetype with Int32Value set
            // returns here without being stored.
            if (Intersect.Int32Value)
            {
                Intersect.UpdateNonce();
                return;
            }
            string enters = Intersect.RoundingNeeded();
            if (!Intersect.UpdateNonce()) return;

            while (!Intersect.IsWhiteSpace(enters))
            {
                // Only the lock child is read; Packed, defaulting to false, later serves as the
                // lock aspect ratio default for shapes of this type.
                if (Intersect.DefineType() == "urn:schemas-microsoft-com:office:office:lock") ShouldEndWith(out Result.Packed, false);
                else Intersect.WriteToTargets();
            }

            InputModelClientSide[Id] = Result;
        }

        /// <summary>
        /// Same structure as TestGreyscale, but shapes go to IsMemberMatch, which stores into
        /// Shapes; ShapeTypes is again local to one call.
        /// </summary>
        private void GetShadedAreas(OrderForm Shapes)
        {
            if (Intersect.Int32Value)
            {
                Intersect.UpdateNonce();
                return;
            }
            string enters = Intersect.RoundingNeeded();
            if (!Intersect.UpdateNonce()) return;

            Dictionary<int, FlexCel.Core.WriteProcessor> ShapeTypes = new Dictionary<int, FlexCel.Core.WriteProcessor>();

            while (!Intersect.IsWhiteSpace(enters))
            {
                switch (Intersect.DefineType())
                {
                    case "urn:schemas-microsoft-com:vml:shapetype":
                        ProvideValue(ShapeTypes);
                        break;
                    case "urn:schemas-microsoft-com:vml:shape":
                        IsMemberMatch(Shapes, ShapeTypes);
                        break;
                    default:
                        Intersect.WriteToTargets();
                        break;
                }
            }

        }


        /// <summary>
        /// Builds TObjectProperties for one VML shape from its attributes and children, then stores
        /// it as a comment in ChangeModel or hands it to ImplContext.CommitsRate. The filled and
        /// stroked flags are passed to CtorNullSigner together with the matching values of the
        /// shapetype found by RemoveConneg.
        /// </summary>
        private void ClearChanges(TextNode ChangeModel, int HeaderID, QueryScript EventBase, FlexCel.Core.FadeFunction ImplContext, Dictionary<int, FlexCel.Core.WriteProcessor> SynType)
        {
//            <xsd:attribute name="id" use="optional" type="Id"/>
//<xsd:attribute name="style" use="optional" type="s:ST_Style"/>
//<xsd:attribute name="type" use="optional" type="s:ST_ConnectorType"/>
//<xsd:attribute name="connectortype" type="ConnectorType" use="optional"/>
//<xsd:attribute name="connectorlocs" type="CustomGeometry2D" use="optional"/>
//<xsd:attribute name="connectorangles" type="CustomGeometry2D" use="optional"/>
//<xsd:attribute name="adj" type="CustomGeometry2D" use="optional"/>
//<xsd:attribute name="path" type="VML_Path" use="optional"/>
//<xsd:attribute name="path2" type="VML_Path" use="optional"/>
//<xsd:attribute name="master" type="SPID" use="optional"/>
//<xsd:attribute name="stroked" use="optional" type="TrueFalse" default="t"/>
//<xsd:attribute name="fill" use="optional" type="CustomGeometry2D" default="#ffffff"/>
//<xsd:attribute name="filled" use="optional" type="TrueFalse" default="t"/>
//<xsd:attribute name="insetpen" use="optional" type="TrueFalse" default="f"/>
//<xsd:attribute name="gfxdata" use="optional" type="String"/>

            TObjectProperties Props = Substitute14();
            // ClientAnchor starts at (-1, -1); ForMessage later stores nothing unless ClientData
            // reading has moved Albatross and GlobalMsgId to 0 or more.
            Sprite ClientAnchor = new Sprite(-1, -1);
            // ObjType stays Undefined unless a ClientData child sets it through GivenBundle.
            TObjectType ObjType = TObjectType.Undefined;

            string ShapeId = Intersect.MapCreator("id");
            if (!string.IsNullOrEmpty(ShapeId))
            {
                // An id starting with a NUL character goes to QueueNotFound instead of ShapeName;
                // a non-empty spid read next overwrites QueueNotFound either way.
                if (ShapeId.StartsWith("\0", StringComparison.Ordinal)) Props.QueueNotFound = ShapeId;
                else Props.ShapeName = ShapeId;
            }
            // Lookups is true only for the exact text "auto"; an absent insetmode gives false.
            Props.Lookups = Intersect.ConvertToByte("insetmode", "urn:schemas-microsoft-com:office:office") == "auto";
            string Spid = Intersect.ConvertToByte("spid", "urn:schemas-microsoft-com:office:office");
            if (!string.IsNullOrEmpty(Spid)) Props.QueueNotFound = Spid;

            FlexCel.Core.WriteProcessor ShapeTypeDef = RemoveConneg(SynType);
            Props.AltText = Intersect.MapCreator("alt");

            // White 255,255,255 is passed to GetSetting2 as the fill colour default, and black
            // below as the stroke colour default.
            TFillStyle FillColor = GetSetting2(Intersect.MapCreator("fillcolor"), TDrawingColor.FromRgb(255, 255, 255, new TColorTransform[0]));
            string is_filled = Intersect.MapCreator("filled");
            Props.Alignment4 = new TShapeFill(CtorNullSigner(is_filled, ShapeTypeDef.EventAppeared), FillColor);

            TFillStyle StrokeColor = GetSetting2(Intersect.MapCreator("strokecolor"), TDrawingColor.FromRgb(0, 0, 0, new TColorTransform[0]));
            long StrokeWeight = TestDefaults(Intersect.MapCreator("strokeweight"));
            // Only weights strictly between 0 and int.MaxValue become a width, so the checked cast
            // cannot overflow; 12700 stays 12700, while 0, negatives and larger values give null.
            int? LineWidth = StrokeWeight > 0 && StrokeWeight < int.MaxValue ? (int?)checked((int)StrokeWeight) : null;
            string is_stroked = Intersect.MapCreator("stroked");
            // This first line style carries only colour and width; a stroke child later rebuilds
            // it with cap, compound type, dashing and join.
            Props.ShapeBorder = new TShapeLine(CtorNullSigner(is_stroked, ShapeTypeDef.Ifstack), new TLineStyle(StrokeColor, LineWidth, null, null, null, null, null, null, null, null));

            Props.FHidden = OpenFileMethod(Intersect.MapCreator("style"));

            // Returning here also skips the anchor handling at the end, so a shape with Int32Value
            // set is never stored or committed.
            if (Intersect.Int32Value)
            {
                Intersect.UpdateNonce();
                return;
            }
            string enters = Intersect.RoundingNeeded();
            if (!Intersect.UpdateNonce()) return;

            // Text stays null unless a textbox child is read; FromRichString below receives it
            // either way.
            TRichString Text = null;
            while (!Intersect.IsWhiteSpace(enters))
            {
                switch (Intersect.DefineType())
                {
                    case "urn:schemas-microsoft-com:office:excel:ClientData":
                        // ClientData can change Props, ObjType and ClientAnchor through their
                        // refs, and those decide after the loop where the shape goes.
                        GivenBundle(ref Props, EventBase, ref ObjType, ref ClientAnchor);
                        break;
                    case "urn:schemas-microsoft-com:vml:shadow":
                        TDrawingColor ShadowColor;
                        // The colour is read only when WriteTables accepts the on value, because
                        // of the short-circuit; grey 128,128,128 is passed as its default, and the
                        // outer shadow uses fixed offset, angle and scale values.
                        if (WriteTables(Intersect.MapCreator("on")) && ReadTextUntil(Intersect.MapCreator("color"), out ShadowColor, TDrawingColor.FromRgb(128, 128, 128, new TColorTransform[0])))
                        {
                            // IsLink is created only when absent, so an existing effect style
                            // keeps its other settings.
                            if (Props.IsLink == null) Props.IsLink = new TEffectStyle();
                            Props.IsLink.EnsureEffectLst();
                            Props.IsLink.Properties.EffectLst.OuterShadow = new TOuterShadowEffect(ShadowColor, 0, 35921, 45, 1, 1, 0, 0, TDrawingRectAlign.Center, false);
                        }
                        // ArrayBoolean runs whether or not a shadow was set.
                        Intersect.ArrayBoolean();
                        break;
                    case "urn:schemas-microsoft-com:vml:stroke":
                        TLineCap? LineCap = AskForDate(Intersect.MapCreator("endcap"));
                        TCompoundLineType? CompoundType = ValuesFor(Intersect.MapCreator("linestyle"));
                        TLineDashing? Dashing = ParseServers(Intersect.MapCreator("dashstyle"));
                        TLineJoin? LineJoin = Negations(Intersect.MapCreator("joinstyle"));
                        // Each stroke attribute maps to null when absent or unlisted; the style is
                        // rebuilt from the StrokeColor and LineWidth read from the shape, and only
                        // when a border object exists.
                        if (Props.ShapeBorder != null)
                        {
                            Props.ShapeBorder.LineStyle = new TLineStyle(StrokeColor, LineWidth, null, LineCap, CompoundType, Dashing, LineJoin, null, null, null);
                        }
                        Intersect.ArrayBoolean();
                        break;
                    case "urn:schemas-microsoft-com:vml:textbox":
                        // A second textbox would replace Text, so only the last one counts.
                        Text = InitFromString(Props, EventBase);
                        break;
                    case "urn:schemas-microsoft-com:office:office:lock":
                        bool ResultLAR;
                        // The lock default comes from the Packed value of the shapetype.
                        ShouldEndWith(out ResultLAR, ShapeTypeDef.Packed);
                        Props.LockAspectRatio = ResultLAR;
                        break;
                    case "urn:schemas-microsoft-com:vml:fill":
                        TSolidFill OldFill = null;
                        // The current fill reaches ImplicitGrant only when it is switched on and
                        // is a solid fill; any other fill passes null.
                        if (Props.ShapeFill != null && Props.ShapeFill.HasFill) OldFill = Props.ShapeFill.FillStyle as TSolidFill;
                        double Opacity;
                        TFillStyle NewFill = ImplicitGrant(out Opacity, OldFill);
                        if (NewFill != null) Props.ShapeFill = new TShapeFill(true, NewFill);
                        // A negative Opacity skips this step; otherwise the solid colour gets an
                        // Alpha transform with that value appended, for example Opacity 0.5 adds
                        // Alpha 0.5 to whatever transforms the colour already had.
                        if (Opacity >= 0 && Props.ShapeFill != null)
                        {
                            TSolidFill SolidFill = Props.ShapeFill.FillStyle as TSolidFill;
                            if (SolidFill != null)
                            {
                                Props.ShapeFill.FillStyle = new TSolidFill(TDrawingColor.AddTransform(SolidFill.Color, new TColorTransform[] { new TColorTransform(TColorTransformType.Alpha, Opacity) }));
                            }
                        }
                        break;
                    case "urn:schemas-microsoft-com:vml:imagedata":
                        byte[] ImageData;
                        TXlsImgType ImageType;
                        WriteSection(out ImageData, out ImageType, Props);
                        // The image bytes are wrapped in a TBlip marked TBlipCompression.None.
                        Props.ModuleId = new TBlipFill(0, false, new TBlip(TBlipCompression.None, ImageData, (string)null, ""), null, null);
                        break;
                    default:
                        Intersect.WriteToTargets();
                        break;
                }
            }

            // Horizontal alignment stays left unless text properties were set while the children
            // were read.
            TDrawingAlignment HAlign = TDrawingAlignment.Left;
            if (Props.FTextProperties != null) HAlign = TDrawingRichString.DrawingHAlignFromAlign(Props.FTextProperties.HAlignment);
            // This relies on TypeLevel being non-null in the object Substitute14 returned.
            Props.TypeLevel.ClusterDns = TDrawingRichString.FromRichString(Text, DefaultExpr, HAlign);

            // A shape that ends up without an Anchor is read but neither stored nor committed.
            if (Props.Anchor != null)
            {
                // Comments are stored in ChangeModel keyed by ClientAnchor and get no shape
                // properties.
                if (ObjType == TObjectType.Comment)
                {
                    ForMessage(ChangeModel, Props, ClientAnchor);
                    return;
                }
                // Other objects get fresh shape properties carrying the ClientData object type
                // before CommitsRate receives them.
                Props.RightRole = new TShapeProperties();
                Props.RightRole.ShapeOptions = new TShapeOptionList();
                Props.RightRole.ObjectType = ObjType;
                ImplContext.CommitsRate.ToSnapshot(Props);
            }
        }
            #endregion


        /// <summary>
        /// Maps the VML endcap text; absent or unlisted text gives null.
        /// </summary>
        private TLineCap? AskForDate(string IsBSTR)
        {
            switch (IsBSTR)
            {
                case "round":
                    return TLineCap.Round;
                case "square":
                    return TLineCap.Square;
                case "flat":
                    return TLineCap.Flat;
    		}
            return null;
        }

        /// <summary>
        /// Maps linestyle: thinThin becomes Double and thickBetweenThin becomes Triple; absent or
        /// unlisted text gives null.
        /// </summary>
        private TCompoundLineType? ValuesFor(string CaptionWidth)
        {
            switch (CaptionWidth)
            {
                case "single":
                    return TCompoundLineType.Single;
                case "thinThin":
                    return TCompoundLineType.Double;
                case "thickThin":
                    return TCompoundLineType.ThickThin;
                case "thinThick":
                    return TCompoundLineType.ThinThick;
                case "thickBetweenThin":
                    return TCompoundLineType.Triple;
            }
            return null;
        }


        /// <summary>
        /// Maps dashstyle; "1 1" must match exactly, spaces included, and unlisted patterns give
        /// null.
        /// </summary>
        private TLineDashing? ParseServers(string aText)
        {
            switch (aText)
            {
                case "solid":
                    return TLineDashing.Solid;
                case "1 1":
                    return TLineDashing.DotSys;
                case "dot":
                    return TLineDashing.DotGEL;
                case "dash":
                    return TLineDashing.DashGEL;
                case "longDash":
                    return TLineDashing.LongDashGEL;
                case "dashDot":
                    return TLineDashing.DashDotGEL;
                case "longDashDot":
                    return TLineDashing.LongDashDotGEL;
                case "longDashDotDot":
                    return TLineDashing.LongDashDotDotGEL;
            }
            return null;

        }


        /// <summary>
        /// Only the three schema values match, case-sensitively; an absent attribute gives null
        /// rather than miter.
        /// </summary>
        private TLineJoin? Negations(string BookmarkID)
        {

            //<xsd:attribute name="joinstyle" default="miter">
            //		<xsd:annotation>
            //			<xsd:documentation>Join style</xsd:documentation>
            //		</xsd:annotation>
            //		<xsd:simpleType>
            //			<xsd:restriction base="xsd:string">
            //				<xsd:enumeration value="miter"/>
            //				<xsd:enumeration value="round"/>
            //				<xsd:enumeration value="bevel"/>
            //			</xsd:restriction>
            //		</xsd:simpleType>
            //	</xsd:attribute>


            switch (BookmarkID)
            {
                case "bevel":
                    return TLineJoin.Bevel;
                case "miter":
                    return TLineJoin.Miter;
                case "round":
                    return TLineJoin.Round;
            }
            return null;
	    }

        /// <summary>
        /// Reads the type attribute of the current shape and returns the stored shapetype defaults
        /// for its number, or fresh ApplyDefaults values when DeleteConfirm gives -1 or the number
        /// was never stored.
        /// </summary>
        private FlexCel.Core.WriteProcessor RemoveConneg(Dictionary<int, FlexCel.Core.WriteProcessor> CanBeCached)
        {
            int ShapeType = DeleteConfirm(Intersect.MapCreator("type"));
            FlexCel.Core.WriteProcessor ShapeTypeDef;
            if (!CanBeCached.TryGetValue(ShapeType, out ShapeTypeDef)) ShapeTypeDef = FlexCel.Core.WriteProcessor.ApplyDefaults();
            return ShapeTypeDef;        
	    }



        /// <summary>
        /// Accepts only text starting with '#', a NUL character and 't', then parses the rest;
        /// "#\0t202" gives 202, while null, any other start or a non-numeric tail gives -1.
        /// </summary>
        private int DeleteConfirm(string IsSpecified)
        {
            if (IsSpecified == null || !IsSpecified.StartsWith("#\0t")) return -1;
            int Result;
            if (int.TryParse(IsSpecified.Substring(3), out Result)) return Result;
            return -1;
        }

        /// <summary>
        /// Stores the properties under the anchor only when both Albatross and GlobalMsgId are 0 or
        /// more; otherwise the comment is dropped without error.
        /// </summary>
        static private void ForMessage(TextNode ClientText, TObjectProperties ColumnOrdinal, Sprite Lazy)
        {
            //allow Undefined type if we know the shape. We probably know the children.
            if (Lazy.Albatross >= 0 && Lazy.GlobalMsgId >= 0) ClientText[Lazy] = ColumnOrdinal;
        }

        /// <summary>
        /// Reads one header or footer image shape. The first two characters of id give the position
        /// through TryReadFirst and any rest gives the kind through FindProcedure, with Default
        /// when nothing follows. An id shorter than two characters, or a part either call rejects,
        /// sends the element to ArrayBoolean.
        /// </summary>
        private void IsMemberMatch(OrderForm HideEntry, Dictionary<int, FlexCel.Core.WriteProcessor> CacheDispatcher)
        {
//             <xsd:attribute name="id" use="required" type="String"/>
//<xsd:attribute name="shapeid" use="optional" type="String"/>
//<xsd:attribute name="type" use="optional" type="s:ST_ConnectorType"/>
//<xsd:attribute name="style" use="optional" type="s:ST_Style"/>
//<xsd:attribute name="filled" type="xsd:boolean" use="optional" default="t"/>
//<xsd:attribute name="fillcolor" use="optional" type="s:ST_ColorType"/>
//<xsd:attribute name="stroked" type="xsd:boolean" use="optional" default="t"/>
//<xsd:attribute name="strokecolor" use="optional" type="s:ST_ColorType"/>
//<xsd:attribute name="strokeweight" use="optional" type="s:ST_LengthType"/>
//<xsd:attribute name="org" use="optional" type="Coordinate"/>
//<xsd:attribute name="coordsize" type="Coordinate" use="optional"/>
//<xsd:attribute name="coordorigin" type="Coordinate" use="optional"/>
//<xsd:attribute name="path" use="optional"/>
//<xsd:attribute name="path2" use="optional"/>
//<xsd:attribute name="gfxdata" use="optional" type="String"/>
//<xsd:attribute name="master" type="SPID" use="optional"/>
//<xsd:attribute name="wrapcoords" type="String" use="optional"/>
//<xsd:attribute name="outset" type="TrueFalse" use="optional" default="False"/>
//<xsd:attribute name="print" type="TrueFalse" use="optional" default="True"/>
//<xsd:attribute name="hrpct" type="Percent" use="optional" default="0%"/>
//<xsd:attribute name="hralign" use="optional" default="left">
//<xsd:attribute name="vrpct" type="Percent" use="optional" default="0%"/>
//<xsd:attribute name="vralign" use="optional" default="top">
//<xsd:attribute name="alt" type="String" use="optional"/>
//<xsd:attribute name="o:button" type="TrueFalse" use="optional" default="False"/>
//<xsd:attribute name="o:allowoverlap" type="TrueFalse" use="optional" default="True"/>
//<xsd:attribute name="o:hr" use="optional">
//<xsd:attribute name="adj" type="CustomGeometry2D" use="optional"/>
//<xsd:attribute name="opacity" type="xsd:decimal" use="optional"/>
//<xsd:attribute name="angle" type="xsd:decimal" use="optional"/>
//<xsd:attribute name="v:ext" use="optional" default="view"/>


            string shId = Intersect.MapCreator("id");
            if (string.IsNullOrEmpty(shId) || shId.Length < 2)
            {
                Intersect.ArrayBoolean();
                return;
            }
            THeaderAndFooterPos iPos;
            if (!TryReadFirst(shId.Substring(0, 2), out iPos))
            {
                Intersect.ArrayBoolean();
                return;
            }
            THeaderAndFooterKind iKind = THeaderAndFooterKind.Default;
            // A two-character id keeps Default; a longer one needs FindProcedure to accept the
            // remainder.
            if (shId.Length > 2 && !FindProcedure(shId.Substring(2), out iKind))
            {
                Intersect.ArrayBoolean();
                return;
            }

            byte[] b = null;
            TXlsImgType bType = TXlsImgType.Unknown;
            THeaderOrFooterImageProperties iProperties = new THeaderOrFooterImageProperties();

            FlexCel.Core.WriteProcessor ShapeTypeDef = RemoveConneg(CacheDispatcher);
            long width = 0, height = 0;

            //style
            foreach (string Member in (Intersect.MapCreator("style") ?? string.Empty).Split(';'))
            {
                if (string.IsNullOrEmpty(Member)) continue; //this would imply an error, but it is parsed in xml so it is valid. Excel does not write that "err."
                string MemberWithoutSpaces = Member.Trim();
                // Each entry is split at its first colon; entries with no name before it or no
                // value after it are skipped, so "width:48pt" gives width and 48pt, while ":5" and
                // "width:" are ignored.
                int Nod = MemberWithoutSpaces.IndexOf(':');
                if (Nod < 1 || Nod >= MemberWithoutSpaces.Length - 1) continue;
                string MemberName = MemberWithoutSpaces.Substring(0, Nod).Trim();
                string MemberValue = MemberWithoutSpaces.Substring(Nod + 1).Trim();
                // Only width and height are kept, converted by TestMySql65; other entries are
                // ignored and a missing one leaves 0.
                switch (MemberName)
                {
                    case "width":
                        width = TestMySql65(MemberValue);
                        continue;
                    case "height":
                        height = TestMySql65(MemberValue);
                        continue;
                }
            }
            iProperties.Anchor = new THeaderOrFooterAnchor(width, height);
            iProperties.PreferRelativeSize = CtorNullSigner(Intersect.ConvertToByte("preferrelative", "urn:schemas-microsoft-com:office:office"), true);


            // A shape with Int32Value set returns before RShiftInteger, so no image is stored for
            // it.
            if (Intersect.Int32Value)
            {
                Intersect.UpdateNonce();
                return;
            }
            string enters = Intersect.RoundingNeeded();
            if (!Intersect.UpdateNonce()) return;

            while (!Intersect.IsWhiteSpace(enters))
            {
                switch (Intersect.DefineType())
                {
                    case "urn:schemas-microsoft-com:vml:imagedata":
                        // WriteSection fills b and bType; with several imagedata children the last
                        // one wins.
                        WriteSection(out b, out bType, iProperties);
                        break;
                    case "urn:schemas-microsoft-com:office:office:lock":
                        bool ResultLAR;
                        ShouldEndWith(out ResultLAR, ShapeTypeDef.Packed);
                        iProperties.LockAspectRatio = ResultLAR;
                        break;
                    default:
                        Intersect.WriteToTargets();
                        break;
                }
            }


            // Without image bytes or with an Unknown type nothing is stored, so shapes lacking
            // imagedata are dropped.
            if (b == null) return;
            if (bType == TXlsImgType.Unknown) return;

            // Kind, position, bytes, type and the collected properties are handed to HideEntry
            // together.
            HideEntry.RShiftInteger(iKind, iPos, b, bType, iProperties);

        }
    }
}
