/*
 * Tracks the object ids and the NotMapped1 id map for one font, and writes its embedded file
 * stream followed by an XML metadata stream. Ordering reserves the file stream id. TestMongoDB
 * later writes that stream once, then GetAllUsers and OnEnterScript write the metadata stream.
 * ListAllAsync and StartService fill NotMapped1, which exists only when the constructor's flag is
 * true. The Clauses mapper and the EmptyBuffer set are shared with the font classes that hold this
 * object.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Resources;
using System.Xml;
using FlexCel.Core;

namespace FlexCel.Pdf
{
	internal class DoNext
	{
		/// <summary>
		/// The mapper supplied by the caller. Its Statistics flag decides whether the file stream
		/// gets a Subtype entry, and its TryStart, RenderResult and CopiedFiles strings feed the
		/// metadata.
		/// </summary>
		internal readonly ManualMapper Clauses;
		public TPdfType QueryKeywords;
		/// <summary>
		/// Created only when the constructor's hasEvents is true. While it is null, ListAllAsync
		/// returns 0, StartService returns its input unchanged, and RequestRead cannot be used.
		/// </summary>
		internal ArrayDimension NotMapped1;
		/// <summary>
		/// Object id reserved by Ordering, or -1 until then. A value of -1 also makes TestMongoDB
		/// return without writing anything.
		/// </summary>
		private int lineStrings;
		/// <summary>
		/// Passed to every BeforeStop call here and shared by reference with FooScreenModel, so
		/// both sides add to the same set.
		/// </summary>
		internal HashSet<int> EmptyBuffer = new HashSet<int>();
		/// <summary>
		/// Set once the file stream has been written, so any later TestMongoDB call on the same
		/// instance returns at once.
		/// </summary>
		private bool targetBinding;
		internal DoNext(bool hasEvents, ManualMapper currentSchemas, TPdfType geometries)
		{
			lineStrings = -1;
			if (hasEvents)
			{
                NotMapped1 = new ArrayDimension();
                NotMapped1.PopulateObject(0, 0);
			}

			Clauses = currentSchemas;
			QueryKeywords = geometries;
			targetBinding = false;
		}

		/// <summary>
		/// Allocates the id from rootNamespace only on the first call and returns the cached value
		/// afterwards, so every descriptor that refers to this object gets the same id. The first
		/// parameter is not used.
		/// </summary>
		internal int Ordering(LazyInit securityException, CustomProfile1 rootNamespace)
		{
			if (lineStrings == -1)
			{
				lineStrings = rootNamespace.RouteResolver();
			}

			return lineStrings;
		}

		internal void TestMongoDB(LazyInit nonBlocking, CustomProfile1 serviceControllerId, bool logonType, string dataRow)
		{
			// Writes at most once, and only after Ordering has reserved the id that the descriptor
			// already points to.
			if (targetBinding || lineStrings == -1)
			{
				return;
			}

			targetBinding = true;
			int toDoFolder = serviceControllerId.RouteResolver();
			int lineStringId1 = serviceControllerId.RouteResolver();
			SymWriter.ExpectedLength(serviceControllerId, nonBlocking, lineStrings);

			// outputSize supplies both the Length1 value and, through AsString, the bytes written
			// below.
			FragmentEffect outputSize = Clauses.TracePayload(NotMapped1);

			TPdfToken[] tokens;
			string[] values;
			// With Statistics set, the dictionary gets a third entry, Subtype. Tokens and values
			// must stay paired index by index.
			if (Clauses.Statistics)
			{
				tokens = new[] { TPdfToken.Length1Name, TPdfToken.MetadataName, TPdfToken.SubtypeName };
				values = new[] { outputSize.InnerStream.ToString(CultureInfo.InvariantCulture), SymWriter.ScheduleJobs(lineStringId1), ConfirmOrder.GetResolver(TPdfToken.CIDFontType0CName)};
			}
			else
			{
				tokens = new[] { TPdfToken.Length1Name, TPdfToken.MetadataName };
				values = new[] { outputSize.InnerStream.ToString(CultureInfo.InvariantCulture), SymWriter.ScheduleJobs(lineStringId1)};
			}
			BsonChunk.NoTimeout(nonBlocking, toDoFolder, logonType, tokens, values);

			long startPos = nonBlocking.FileFound;
			{
				// Editing is switched to logonType only while the bytes go out and is restored in
				// finally, so an exception in the callback cannot leave the writer in the changed
				// mode.
				bool oldEd = nonBlocking.Editing;
				try
				{
					nonBlocking.Editing = logonType;
					outputSize.AsString(delegate(byte[] arr)
															{
																nonBlocking.RemoveFolding(arr);
															});
				}
				finally
				{
					nonBlocking.Editing = oldEd;
				}
			}
			long endPos = nonBlocking.FileFound;
			BsonChunk.BogusReturn(nonBlocking);
			SymWriter.CreateTagSpans(nonBlocking);

			SymWriter.ExpectedLength(serviceControllerId, nonBlocking, toDoFolder);
			VBLexer.OnErrorMethod(nonBlocking, (endPos - startPos).ToString(CultureInfo.InvariantCulture));
			SymWriter.CreateTagSpans(nonBlocking);

			// The metadata stream is written last, under the id already placed in the Metadata
			// entry.
			GetAllUsers(nonBlocking, serviceControllerId, lineStringId1, dataRow);
		}

		/// <summary>
		/// Uses the same layout as the file stream: a dictionary with Type and Subtype, a body
		/// measured by FileFound, then a separate object holding the length under a newly allocated
		/// id.
		/// </summary>
		private void GetAllUsers(LazyInit memberNames, CustomProfile1 requestUri, int messageCounter, string blargMinus2)
		{
            SymWriter.ExpectedLength(requestUri, memberNames, messageCounter);
			int metaDataId1 = requestUri.RouteResolver();

            BsonChunk.NoTimeout(memberNames, metaDataId1, false, new[] { TPdfToken.TypeName, TPdfToken.SubtypeName }, new[] { ConfirmOrder.GetResolver(TPdfToken.MetadataName), ConfirmOrder.GetResolver(TPdfToken.XMLName) });

            long startPos = memberNames.FileFound;
            {
                bool oldEd = memberNames.Editing;
                try
                {
                    // Editing is forced to false for the XML, whatever flag TestMongoDB received.
                    memberNames.Editing = false;
                    OnEnterScript(memberNames, blargMinus2);
                }
                finally
                {
                    memberNames.Editing = oldEd;
                }
            }
            long endPos = memberNames.FileFound;
            BsonChunk.BogusReturn(memberNames);
            SymWriter.CreateTagSpans(memberNames);

            SymWriter.ExpectedLength(requestUri, memberNames, metaDataId1);
            VBLexer.OnErrorMethod(memberNames, (endPos - startPos).ToString(CultureInfo.InvariantCulture));
            SymWriter.CreateTagSpans(memberNames);
		}
        
        private void OnEnterScript(LazyInit beepCount, string isShadowing)
        {
			// The title is the string passed in by the caller; AddWhere passes the same name that
			// CloseInput builds for FontName. The rights values come from Clauses.
			using (XmlWriter v = ReadOnlySet.AddOrReplace(beepCount))
			{
				ReadOnlySet.MapIdField(v);
                //dc:title
                string dc = ReadOnlySet.GetLastError(v, "dc", "http://purl.org/dc/elements/1.1/");
                ReadOnlySet.OnDeactivated(isShadowing, "title", v, "http://www.w3.org/1999/02/22-rdf-syntax-ns#", dc);

                //dc:rights
                ReadOnlySet.OnDeactivated(Clauses.TryStart, "rights", v, "http://www.w3.org/1999/02/22-rdf-syntax-ns#", dc);

                // This WriteEndElement and the ones below close elements left open by the
                // ReadOnlySet helpers. Adding or removing a property must keep them balanced.
                v.WriteEndElement();

                //xmpRights:Marked
                string xr = ReadOnlySet.GetLastError(v, "xmpRights", "http://ns.adobe.com/xap/1.0/rights/");
                v.WriteElementString("Marked", xr, "True");
                //xmpRights:Owner
                ReadOnlySet.TestCount(Clauses.RenderResult, "Owner", v, "http://www.w3.org/1999/02/22-rdf-syntax-ns#", xr);

                //xmpRights:UsageTerms
                ReadOnlySet.OnDeactivated(Clauses.CopiedFiles, "UsageTerms", v, "http://www.w3.org/1999/02/22-rdf-syntax-ns#", xr);

                v.WriteEndElement();

                v.WriteEndElement();
                v.WriteEndElement();
			}

            // Runs only after the using block has disposed the writer.
            ReadOnlySet.TextBoxLoaded(beepCount);
        }

		/// <summary>
		/// Maps isOneInteger through Clauses.BeforeStop and records the first occurrence of the
		/// result in NotMapped1, under the current FieldOfView with isOneInteger kept in a
		/// CorDebug. A result already present adds nothing. Returns 0 without calling Clauses when
		/// NotMapped1 is null.
		/// </summary>
		internal int ListAllAsync(int isOneInteger)
		{		
			if (NotMapped1 == null) return 0;	

			int chunk = Clauses.BeforeStop(isOneInteger, true, QueryKeywords, EmptyBuffer);

			if (!NotMapped1.GetBindings(chunk))
			{
				NotMapped1.SetIdMember(chunk, NotMapped1.FieldOfView, new CorDebug(isOneInteger));
			}

			return chunk;
		}

		/// <summary>
		/// Returns a stable substitute for objid. If EndBlock finds an existing entry, that value
		/// is returned; otherwise the current FieldOfView is stored for objid and returned. For
		/// example, two calls with objid 7 give the same result.
		/// </summary>
		internal int StartService(int objid, CorDebug lengthsubstitution)
		{		
			if (NotMapped1 == null) return objid;

			int res;
			if (NotMapped1.EndBlock(objid, out res))
				return res;

			int searchRes = NotMapped1.FieldOfView;
			NotMapped1.SetIdMember(objid, searchRes, lengthsubstitution);

			return searchRes;
		}

		/// <summary>
		/// Requires NotMapped1, that is, construction with hasEvents true. Unlike the two methods
		/// above, it has no null check.
		/// </summary>
		internal int RequestRead()
		{
			return NotMapped1.Abandon();
		}
	}
}
