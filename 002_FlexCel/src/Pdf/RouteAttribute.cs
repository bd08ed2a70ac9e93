/*
 * Writes a font's embedded data buffer and an XMP metadata stream into a PDF at most once, and
 * keeps a tree mapping values and object ids to node indices. HandleEsc reserves an object id on
 * its first call; LongSize does nothing until then, then reserves two more ids. It writes the data
 * stream with its length and Metadata reference, and calls UseLog4Net for the XML metadata.
 * Without doNodes the tree is null, so IsIgnored returns 0, DropCollection returns its input and
 * TestFetchDBRef raises an internal error.
 */
using System.Collections.Generic;
using System.Globalization;
using FlexCel.Core;

namespace FlexCel.Pdf
{
	internal class RouteAttribute
	{
		internal readonly Assigner ErrorList;
		/// <summary>
		/// Passed to ErrorList.TestOkFalse on each IsIgnored call.
		/// </summary>
		internal HashSet<int> RuleName = new HashSet<int>();

		internal RouteAttribute(bool doNodes, Assigner errorList, TPdfType loadFileSymbol)
		{
			if (doNodes)
			{
				MinorVersion = new DomRegion();
				MinorVersion.NodeEnd(0, 0);
			}
			ErrorList = errorList;
			LoadFileSymbol = loadFileSymbol;
			MdReservedMask = false;
			// -1 marks the id as not yet reserved.
			OpcodeBase = -1;
		}

		int OpcodeBase;
		public TPdfType LoadFileSymbol;

		internal int HandleEsc(SecondChrome internalDoc, PopType pdfReader)
		{
			// Reserved once and reused, so repeated calls return the same id.
			if (OpcodeBase == -1)
				OpcodeBase = pdfReader.TestFunctions();
			return OpcodeBase;
		}

		internal void LongSize(SecondChrome internalDoc, PopType pdfReader, bool keepStreamSize, string metadataText)
		{			
			// Stops a second write, and any write when no id was ever reserved.
			if (MdReservedMask || OpcodeBase == -1) return;
			MdReservedMask = true;
	
			int acrobatOrder = pdfReader.TestFunctions();
			int metaDataId = pdfReader.TestFunctions();

			BodyExpr.ErrorMessage4(pdfReader, internalDoc, OpcodeBase);
			
			TChunkByteArray xmpBuf = ErrorList.Invert(MinorVersion);

			TPdfToken[] names;
			string[] values;
			// CFF fonts also get Subtype CIDFontType0C; both cases record Length1 as the buffer's
			// byte count and Metadata pointing to metaDataId.
			if (ErrorList.IsCffFont)
			{
				names = new TPdfToken[]{TPdfToken.Length1Name, TPdfToken.MetadataName, TPdfToken.SubtypeName};
				values = new string[]{xmpBuf.Length.ToString(CultureInfo.InvariantCulture), BodyExpr.NameContains(metaDataId), TPdfTokens.GetString(TPdfToken.CIDFontType0CName)};
			}
			else
			{
				names = new TPdfToken[]{TPdfToken.Length1Name, TPdfToken.MetadataName};
				values = new string[]{xmpBuf.Length.ToString(CultureInfo.InvariantCulture), BodyExpr.NameContains(metaDataId)};
			}
			GuidUtil.ParseArguments(internalDoc, acrobatOrder, keepStreamSize, names, values);

	 
			// Positions read right around the write, so their difference is the stream body's byte
			// count, written later as text.
			long startDictPos = internalDoc.CalcBindVariables;

			bool oldKeepStreamSize = internalDoc.UIDict;
			try
			{
				// keepStreamSize applies only while the buffer is written; finally restores the
				// old value even if writing throws.
				internalDoc.UIDict = keepStreamSize;
				xmpBuf.Walk(delegate(byte[] buf)
						   {
							   internalDoc.TryGetBySecond(buf);
						   });
			}
			finally
			{
				internalDoc.UIDict = oldKeepStreamSize;
			}
			long currentDictPos = internalDoc.CalcBindVariables;

			GuidUtil.GetLambda(internalDoc);
			
			BodyExpr.SetUnchecked(internalDoc);
			BodyExpr.ErrorMessage4(pdfReader, internalDoc, acrobatOrder);

			// checked throws OverflowException instead of writing a wrapped length.
			HtmlOptions.AddUnwrapper(internalDoc, checked(currentDictPos - startDictPos).ToString(CultureInfo.InvariantCulture));
			BodyExpr.SetUnchecked(internalDoc);

			UseLog4Net(internalDoc, pdfReader, metaDataId, metadataText);
		}

		/// <summary>
		/// Same pattern as LongSize for the metadata object: Type Metadata, Subtype XML, body
		/// written with UIDict false, then the byte count after ErrorMessage4 for mainDictPtr.
		/// </summary>
		private void UseLog4Net(SecondChrome internalDoc, PopType pdfReader, int metaDataId, string metadataText)
		{
			BodyExpr.ErrorMessage4(pdfReader, internalDoc, metaDataId);
			int mainDictPtr = pdfReader.TestFunctions();

			GuidUtil.ParseArguments(internalDoc, mainDictPtr, false, new TPdfToken[]{TPdfToken.TypeName, TPdfToken.SubtypeName}, new string[]{TPdfTokens.GetString(TPdfToken.MetadataName), TPdfTokens.GetString(TPdfToken.XMLName)});
		 
			long startDictPos = internalDoc.CalcBindVariables;

			bool oldKeepStreamSize = internalDoc.UIDict;
			try
			{
				internalDoc.UIDict = false;
				OpenAppend(internalDoc, metadataText);
			}
			finally
			{
				internalDoc.UIDict = oldKeepStreamSize;
			}
			long currentDictPos = internalDoc.CalcBindVariables;

			GuidUtil.GetLambda(internalDoc);

			BodyExpr.SetUnchecked(internalDoc);
			BodyExpr.ErrorMessage4(pdfReader, internalDoc, mainDictPtr);

			HtmlOptions.AddUnwrapper(internalDoc, checked(currentDictPos - startDictPos).ToString(CultureInfo.InvariantCulture));
			BodyExpr.SetUnchecked(internalDoc);
		}

		private void OpenAppend(SecondChrome buf, string title)
		{
			using (var xw = SocketArgsPool.OneTimeCommand(buf))
			{
				SocketArgsPool.MakeArray(xw);

				string rdfNs = SocketArgsPool.ThrowInternal(xw, "dc", "http://purl.org/dc/elements/1.1/");
				
				SocketArgsPool.TestReadString(title, "title", xw, "http://www.w3.org/1999/02/22-rdf-syntax-ns#", rdfNs);
				SocketArgsPool.TestReadString(ErrorList.Copyright, "rights", xw, "http://www.w3.org/1999/02/22-rdf-syntax-ns#", rdfNs);

				xw.WriteEndElement();

				string xmpRNs = SocketArgsPool.ThrowInternal(xw, "xmpRights", "http://ns.adobe.com/xap/1.0/rights/");
				xw.WriteElementString("Marked", xmpRNs, "True");
				SocketArgsPool.TwoProperties(ErrorList.Owner, "Owner", xw, "http://www.w3.org/1999/02/22-rdf-syntax-ns#", xmpRNs);
				SocketArgsPool.TestReadString(ErrorList.UsageTerms, "UsageTerms", xw, "http://www.w3.org/1999/02/22-rdf-syntax-ns#", xmpRNs); 

				xw.WriteEndElement(); //Usage Rights
				xw.WriteEndElement(); //Description
				xw.WriteEndElement(); //RDF
			}	
			SocketArgsPool.GetExactType(buf);
		}

		private bool MdReservedMask;

		/// <summary>
		/// Maps sourceValue through ErrorList.TestOkFalse and, if PutAsync reports it absent,
		/// stores it at index NodeCount; returns the mapped value.
		/// </summary>
		internal int IsIgnored(int sourceValue)
		{
			if (MinorVersion == null) return 0;

			int val = ErrorList.TestOkFalse(sourceValue, true, LoadFileSymbol, RuleName);
			if (!MinorVersion.PutAsync(val))
				MinorVersion.SetFontStyle(val, MinorVersion.NodeCount, new Input3(sourceValue));
			
			return val;
		}
       

		/// <summary>
		/// Returns the node already stored for acrobatOrder, or stores it at the current NodeCount
		/// and returns that; with NodeCount 5 and an unseen id, the result is 5.
		/// </summary>
		internal int DropCollection(int acrobatOrder, Input3 oParamArray)
		{
			if (MinorVersion == null) return acrobatOrder;

			int node;
			if (MinorVersion.CreateOneTime(acrobatOrder, out node)) return node;
			
			int currentNode = MinorVersion.NodeCount;
			MinorVersion.SetFontStyle(acrobatOrder, currentNode, oParamArray);
			return currentNode;

		}

		internal int TestFetchDBRef()
		{
			if (MinorVersion == null) FlxMessages.ThrowException(FlxErr.ErrInternal);
			return MinorVersion.UnpackPointer();
		}

        /// <summary>
        /// Null unless the constructor got doNodes true, which seeds it with NodeEnd(0, 0).
        /// </summary>
        internal DomRegion MinorVersion;
	}
}
