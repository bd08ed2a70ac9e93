/*
 * Reads workbook package metadata for LeafProc through the shared reader Intersect. Deregister,
 * GoToNextNode and HeadAsync fill the core, extended and custom document properties of a
 * CommitDecision. EndObject and SetBreakpoints are the entry points: they create the target
 * object, position the reader on the part and look for a "Properties" root. FromTo and IsNotNull
 * follow package relationships to custom XML and custom data parts and store their contents, other
 * methods read single related parts, and SetAcl parses page setup settings. Each element reader
 * uses the same pattern: it handles an empty element first, keeps the marker returned by
 * RoundingNeeded, and dispatches on child names until IsWhiteSpace reports that marker. Unknown
 * children are skipped with WriteToTargets.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal partial class LeafProc: StoreResponse
	{
		#region Private Methods
		/// <summary>
		/// DefineType yields names as namespace, ":" and local name. The Dublin Core entries
		/// therefore appear qualified in the cases, while "keywords", "lastModifiedBy",
		/// "lastPrinted", "revision", "version", "category" and "contentStatus" are matched as
		/// written.
		/// </summary>
		private void Deregister(CommitDecision InsertionTime)
		{
			if (Intersect.Int32Value) { Intersect.UpdateNonce(); return; }
			string Indent = Intersect.RoundingNeeded();
			if (!Intersect.UpdateNonce()) return;
			while (!Intersect.IsWhiteSpace(Indent))
			{
				switch (Intersect.DefineType())
				{
					case "http://purl.org/dc/elements/1.1/:title":
						InsertionTime.Friendly.NotCachedReads = Intersect.ReadOpCode();
						break;

					case "http://purl.org/dc/elements/1.1/:subject":
						InsertionTime.Friendly.WholeBirthDate = Intersect.ReadOpCode();
						break;

					case "http://purl.org/dc/elements/1.1/:creator":
						InsertionTime.Friendly.MyEvent = Intersect.ReadOpCode();
						break;

					case "keywords":
						InsertionTime.Friendly.StringType = Intersect.ReadOpCode();
						break;

					case "http://purl.org/dc/elements/1.1/:description":
						InsertionTime.Friendly.LengthTable = Intersect.ReadOpCode();
						break;

					case "lastModifiedBy":
						InsertionTime.Friendly.ColorBurn = Intersect.ReadOpCode();
						break;

					case "lastPrinted":
						// Convert.ToDateTime parses with the current culture and throws
						// FormatException when the text is not a date; the exception propagates
						// and the remaining properties are not read.
						InsertionTime.Friendly.ProfileRead = Convert.ToDateTime(Intersect.ReadOpCode());
						break;

					case "http://purl.org/dc/terms/:created":
						InsertionTime.Friendly.ToolTip = Convert.ToDateTime(Intersect.ReadOpCode());
						break;

					case "http://purl.org/dc/terms/:modified":
						InsertionTime.Friendly.ErrorText = Convert.ToDateTime(Intersect.ReadOpCode());
						break;

					case "revision":
						InsertionTime.Friendly.MdPublic = Intersect.ReadOpCode();
						break;

					case "version":
						InsertionTime.Friendly.MemberFinder = Intersect.ReadOpCode();
						break;

					case "category":
						InsertionTime.Friendly.DoNoPersist = Intersect.ReadOpCode();
						break;

					case "contentStatus":
						InsertionTime.Friendly.OrderStream = Intersect.ReadOpCode();
						break;

					default:
						Intersect.WriteToTargets();
						break;
				}
			}
		}

		/// <summary>
		/// NonCasDemand is replaced before reading, so it is a fresh object even when the part has
		/// no "Properties" element; other top-level elements are skipped.
		/// </summary>
		internal void EndObject(CommitDecision UserQuestion)
		{
			UserQuestion.NonCasDemand = new ErrorPipeline();
			Intersect.StopUsingMock();
			while (Intersect.UpdateNonce())
			{
				if (Intersect.DefineType() == "Properties")
				{
					GoToNextNode(UserQuestion);
				}
				else
				{
					Intersect.WriteToTargets();
				}
			}
		}

		/// <summary>
		/// "Application" is stored on Friendly rather than NonCasDemand, alongside the values
		/// Deregister reads.
		/// </summary>
		private void GoToNextNode(CommitDecision EndCharacters)
		{
			if (Intersect.Int32Value) { Intersect.UpdateNonce(); return; }
			string Indent = Intersect.RoundingNeeded();
			if (!Intersect.UpdateNonce()) return;
			while (!Intersect.IsWhiteSpace(Indent))
			{
				switch (Intersect.DefineType())
				{
					case "Manager":
						EndCharacters.NonCasDemand.AllSpec = Intersect.ReadOpCode();
						break;

					case "Company":
						EndCharacters.NonCasDemand.CategoryMode = Intersect.ReadOpCode();
						break;

					case "Template":
						EndCharacters.NonCasDemand.ModifierTable = Intersect.ReadOpCode();
						break;

					case "HyperlinkBase":
						EndCharacters.NonCasDemand.RemoveBraces = Intersect.ReadOpCode();
						break;

					case "Application":
						EndCharacters.Friendly.SkipCheck = Intersect.ReadOpCode();
						break;

					default:
						Intersect.WriteToTargets();
						break;
				}
			}
		}

		/// <summary>
		/// Same shape as EndObject for custom properties: a new AssociationRow is set first, then
		/// each "property" child under "Properties" is handed to HeadAsync.
		/// </summary>
		internal void SetBreakpoints(CommitDecision EmailContent)
		{
			EmailContent.MotionDataType = new AssociationRow();
			Intersect.ToEventInfo();
			while (Intersect.UpdateNonce())
			{
				if (Intersect.DefineType() == "Properties")
					UpdateUserName(EmailContent);
				else
					Intersect.WriteToTargets();
			}
		}

		private void UpdateUserName(CommitDecision NotNullTwo)
		{
			if (Intersect.Int32Value) { Intersect.UpdateNonce(); return; }
			string Indent = Intersect.RoundingNeeded();
			if (!Intersect.UpdateNonce()) return;
			while (!Intersect.IsWhiteSpace(Indent))
			{
				switch (Intersect.DefineType())
				{
					case "property":
						HeadAsync(NotNullTwo);
						break;

					default:
						Intersect.WriteToTargets();
						break;
				}
			}
		}

		/// <summary>
		/// The attributes name, fmtid, pid (0 when absent) and linkTarget are read before
		/// UpdateNonce moves the reader off the property element. Each value child is matched in
		/// both the purl.oclc.org and schemas.openxmlformats.org namespaces, so an "i4" from either
		/// records a Long with its text. An unrecognized value type is kept as Unknown, and its
		/// type name from RequestAsync is read before ReadOpCode.
		/// </summary>
		private void HeadAsync(CommitDecision ShowMinimized)
		{
			string FieldID = Intersect.MapCreator("name");
			string FormatID = Intersect.MapCreator("fmtid");
			int PropertyID = Intersect.GetAliases("pid", 0);

			string LinkTarget = Intersect.MapCreator("linkTarget");

			string Indent = Intersect.RoundingNeeded();
			if (!Intersect.UpdateNonce()) return;

			while (!Intersect.IsWhiteSpace(Indent))
			{
				switch (Intersect.DefineType())
				{
					case "http://purl.oclc.org/ooxml/officeDocument/docPropsVTypes:i4":
					case "http://schemas.openxmlformats.org/officeDocument/2006/docPropsVTypes:i4":
						ShowMinimized.MotionDataType.VisitScalar(FieldID, FormatID, PropertyID, LinkTarget, TDocumentCustomPropertyType.Long, Intersect.ReadOpCode());
						break;

					case "http://purl.oclc.org/ooxml/officeDocument/docPropsVTypes:r8":
					case "http://schemas.openxmlformats.org/officeDocument/2006/docPropsVTypes:r8":
						ShowMinimized.MotionDataType.VisitScalar(FieldID, FormatID, PropertyID, LinkTarget, TDocumentCustomPropertyType.Double, Intersect.ReadOpCode());
						break;

					case "http://purl.oclc.org/ooxml/officeDocument/docPropsVTypes:bool":
					case "http://schemas.openxmlformats.org/officeDocument/2006/docPropsVTypes:bool":
						ShowMinimized.MotionDataType.VisitScalar(FieldID, FormatID, PropertyID, LinkTarget, TDocumentCustomPropertyType.Boolean, Intersect.ReadOpCode());
						break;

					case "http://purl.oclc.org/ooxml/officeDocument/docPropsVTypes:filetime":
					case "http://schemas.openxmlformats.org/officeDocument/2006/docPropsVTypes:filetime":
						ShowMinimized.MotionDataType.VisitScalar(FieldID, FormatID, PropertyID, LinkTarget, TDocumentCustomPropertyType.DateTime, Intersect.ReadOpCode());
						break;

					case "http://purl.oclc.org/ooxml/officeDocument/docPropsVTypes:lpwstr":
					case "http://schemas.openxmlformats.org/officeDocument/2006/docPropsVTypes:lpwstr":
						ShowMinimized.MotionDataType.VisitScalar(FieldID, FormatID, PropertyID, LinkTarget, TDocumentCustomPropertyType.String, Intersect.ReadOpCode());
						break;

					case "http://purl.oclc.org/ooxml/officeDocument/docPropsVTypes:blob":
					case "http://schemas.openxmlformats.org/officeDocument/2006/docPropsVTypes:blob":
						ShowMinimized.MotionDataType.VisitScalar(FieldID, FormatID, PropertyID, LinkTarget, TDocumentCustomPropertyType.Blob, Intersect.ReadOpCode());
						break;

					default:
						string ValueType = Intersect.RequestAsync();
						ShowMinimized.MotionDataType.AbortCopyImpl(FieldID, FormatID, PropertyID, LinkTarget, TDocumentCustomPropertyType.Unknown, Intersect.ReadOpCode(), ValueType);
						break;
				}
			}
		}

		/// <summary>
		/// ServicePath.OnConnection runs first, even when nothing is found, and a null relationship
		/// list ends the method. For each TrimToByte.IsIdentity relationship, the part's bytes go
		/// into a new LeafEnumerate registered with ServicePath. RenderChildren then moves the
		/// reader to that part so InitSocket can read the parts related to it.
		/// </summary>
		internal void FromTo(ArrayProvider ServicePath)
		{
			ServicePath.OnConnection();

			bool TargetMode;
			bool KnownType;
			Intersect.TranslateWhere(out TargetMode, out KnownType);

			List<string> IdRel = Intersect.ArrayLong(TrimToByte.IsIdentity);
			if (IdRel == null) return;

			foreach (string IdVar in IdRel)
			{
				string TargetTok;
				byte[] AuthorList = Intersect.AllTriggers(IdVar, out TargetTok);
				LeafEnumerate CustomIsIdentity = ServicePath.AddReferences(new LeafEnumerate(IdVar, AuthorList));
				Intersect.RenderChildren(IdVar, null);
				InitSocket(CustomIsIdentity);
			}
		}

		private void InitSocket(LeafEnumerate IsOnce)
		{
			// Each StatementMode target is opened with NodeContent, and the reader is advanced
			// once. Its XML text, captured by WriteToTargets, is stored in a TypeClass.
			List<string> RelType = Intersect.ArrayLong(TrimToByte.StatementMode);
			if (RelType == null) return;

			foreach (string ContentRel in RelType)
			{
				Intersect.RenderChildren(ContentRel, TrimToByte.NodeContent);
				Intersect.UpdateNonce();
				IsOnce.FooWaiter.Add(new TypeClass(ContentRel, Intersect.WriteToTargets()));
			}
		}

		/// <summary>
		/// Same walk as FromTo, but for customDataProps relationships; GoToFile1 collects each
		/// part's customData targets as raw bytes plus their target token.
		/// </summary>
		internal void IsNotNull(ArrayProvider IsXrds)
		{
			IsXrds.OnConnection();

			Boolean TargetMode;
			Boolean KnownType;
			Intersect.TranslateWhere(out TargetMode, out KnownType);

			List<string> Arc = Intersect.ArrayLong("http://schemas.microsoft.com/office/2007/relationships/customDataProps");
			if (Arc == null) return;

			foreach (string Rel in Arc)
			{
				string TargetTok;
				byte[] AuthorList = Intersect.AllTriggers(Rel, out TargetTok);
				LeafEnumerate VrGoodUri = IsXrds.AddReferences(new LeafEnumerate(Rel, AuthorList));
				Intersect.RenderChildren(Rel, null);
				GoToFile1(VrGoodUri);
			}
		}
		private void GoToFile1(LeafEnumerate LowerDashes)
		{
			List<string> Arc = Intersect.ArrayLong("http://schemas.microsoft.com/office/2007/relationships/customData");
			if (Arc == null) return;

			foreach (string Rel in Arc)
			{
				string TargetTok;
				byte[] Relation = Intersect.AllTriggers(Rel, out TargetTok);
				LowerDashes.FooWaiter.Add(new TypeClass(Rel, Relation, TargetTok));
			}
		}

		internal void WhatNext(AsyncTagger VisualElement)
		{
			// Loads the userCustomization relationship target of the package root (empty source)
			// into WindDelta.
			VisualElement.WindDelta = Intersect.DecodeCookie(string.Empty, "http://schemas.microsoft.com/office/2006/relationships/ui/userCustomization", 0, 0);
		}

		internal void ReplaceChar2(AsyncTagger CtorParams)
		{
			CtorParams.Minifier = Intersect.MakeMacro(string.Empty, "http://schemas.microsoft.com/office/2011/relationships/webextensiontaskpanes");
		}


		internal void StructureMap(AsyncTagger HttpServer)
		{
			// Reads the HexFloat relationship targets of the part named by UserHeaders into
			// StoredContext.
			HttpServer.StoredContext = Intersect.MakeMacro(Intersect.UserHeaders, SeqReadResult.HexFloat);
		}

		internal void Described(AsyncTagger AllowsAmount)
		{
			// The array holds the relationship types read by IsNotNull, FromTo, ClearSubject,
			// WhatNext and ReplaceChar2, plus core properties and several TrimToByte constants;
			// the result goes to StepSize.
			AllowsAmount.StepSize = Intersect.EnumTypeRefs(string.Empty, new string[] { TrimToByte.ClassLayouts, "http://schemas.openxmlformats.org/package/2006/relationships/metadata/core-properties", TrimToByte.RequestTimeout, TrimToByte.Mappings, "http://schemas.microsoft.com/office/2007/relationships/customDataProps", "http://schemas.microsoft.com/office/2006/relationships/vbaProject", "http://schemas.microsoft.com/office/2006/relationships/ui/userCustomization", TrimToByte.SectThunk, TrimToByte.IsIdentity, "http://schemas.microsoft.com/office/2011/relationships/webextensiontaskpanes" });
		}

		internal void ClearSubject()
		{
			// The vbaProject part is read as raw bytes and handed unparsed to
			// DefaultExpr.GetDirective.
			byte[] OES9 = Intersect.NoColoringTest("http://schemas.microsoft.com/office/2006/relationships/vbaProject", 0, 0);
			DefaultExpr.GetDirective(OES9);
		}

		internal void OnQueryCursor()
		{
			// Timestamps may be null; ResolveCore only runs when it is set.
			if (Timestamps != null) Timestamps.ResolveCore();
		}

		internal override GoodDest GetCaretLine()
		{
			return PrevSibling;
		}

		#endregion Private Methods

		#region Internal Methods

		/// <summary>
		/// Returns an empty ComparerFunc for an empty element or when the reader cannot advance.
		/// For pageMargins, the attribute names "l", "t", "r" and "b" are passed to Compile1.
		/// </summary>
		internal override ComparerFunc SetAcl()
		{
			ComparerFunc CustomState = new ComparerFunc();
			if (Intersect.Int32Value) { Intersect.UpdateNonce(); return CustomState; }
			string Indent = Intersect.RoundingNeeded();
			if (!Intersect.UpdateNonce()) return CustomState;
			while (!Intersect.IsWhiteSpace(Indent))
			{
				switch (Intersect.DefineType())
				{
					case "headerFooter":
						TestAllCount(CustomState);
						break;

					case "pageMargins":
						Compile1(CustomState, "l","t", "r", "b");
						break;

					case "pageSetup":
						CreateIfNeeded(CustomState);
						break;

					default:
						Intersect.WriteToTargets();
						break;
				}
			}
			return CustomState;
		}

		internal override void SingleProperty(TObjectProperties IsAccepted)
		{
			RestorePending.ResetError(null, null, IsAccepted);
		}

		/// <summary>
		/// Forwards all arguments unchanged to RestorePending.TestBsonInt64, as SingleProperty
		/// forwards to RestorePending.ResetError with null for its first two arguments.
		/// </summary>
		internal override void SetDefault(QueryScript IsCData, int CausesDirty, string StrokeShape, TableResult SourceFiles)
		{
			RestorePending.TestBsonInt64(IsCData, CausesDirty, StrokeShape, SourceFiles);
		}

		#endregion Internal Methods
	}
}
