/*
 * Helpers over parsed formula token lists: they build lists through UsageVector, scan lists for
 * tokens that point outside the sheet, run offset adjusters, track which defined names and books a
 * formula uses, resolve relative references, and encode formulas to bytes. Each scan has the same
 * shape: AddEdgeToSEL restarts the list, AddVariables tests for its end, and DoDecode returns the
 * next token. The two boolean scans save the list's AssignTest value and restore it in a finally
 * block, so an early return leaves that state as it was. The adjusters take their reverse flag
 * from whether LoginButton equals GotoRemoval on the copy context.
 */
using System;
using FlexCel.Core;
using System.Security.Cryptography;

namespace FlexCel.XlsAdapter

{
	internal static class PixelateEffect
	{
		public static TParsedTokenList TestJavaScript(TNameList instance, int col, int row, byte[] src, int num_channels, int height, bool premultiplyAlpha, TTokenCache sourceOffset, out bool coordinates, out bool typeFlags)
		{
			
			UsageVector Start = new UsageVector(sourceOffset);
			return Start.AtomNonOctal(instance, col, row, src, num_channels, height, premultiplyAlpha, out coordinates, out typeFlags);
		}


		/// <summary>
		/// Same construction as TestJavaScript, but the two out flags are dropped and an extra true
		/// argument goes to AtomNonOctal.
		/// </summary>
		internal static TParsedTokenList VisitSource(TNameList x_check, int col, int row, byte[] src, int num_channels, int width, bool premultiplyAlpha, TTokenCache sourceOffset)
		{
			bool isInterlaced, Couners;

			
			UsageVector substitute = new UsageVector(sourceOffset);
			return substitute.AtomNonOctal(x_check, col, row, src, num_channels, width, premultiplyAlpha, out isInterlaced, out Couners, true);
		}


		/// <summary>
		/// True at the first 3d cell or range reference or external name; with stopAtComma, a Name
		/// token also returns true. Reaching the end gives false.
		/// </summary>
		internal static bool GetTranslation(TParsedTokenList pngSrc, bool stopAtComma)
		{
			int oldErrorCount = pngSrc.AssignTest();
			try
			{
				pngSrc.AddEdgeToSEL();
				while (!pngSrc.AddVariables())
				{
					FlexCel.Core.TParsedToken op = pngSrc.DoDecode();
					FlexCel.Core.TParsedTokenKind t = op.CacheManager;

					if (t == FlexCel.Core.TParsedTokenKind.RangeReference3d || t == FlexCel.Core.TParsedTokenKind.CellReference3d || t == FlexCel.Core.TParsedTokenKind.ExternalName) {
						return true;
					}
					if (stopAtComma && t == FlexCel.Core.TParsedTokenKind.Name)
					{
						return true;
					}
				}
			}
			finally
			{
				pngSrc.FillProperties(oldErrorCount);
			}
			return false;
		}

		/// <summary>
		/// True only for a 3d reference or external name whose LineEnding is rejected by
		/// IsChangeIntent; when readChange is null, every token is passed over and the result is
		/// false.
		/// </summary>
		internal static bool TestTwoSymbols(TParsedTokenList pngSrc, TExternalReferences readChange)
		{

			int oldErrorCount = pngSrc.AssignTest();
			try
			{
				pngSrc.AddEdgeToSEL();
				while (!pngSrc.AddVariables())
				{
					FlexCel.Core.TParsedToken op = pngSrc.DoDecode();
					FlexCel.Core.TParsedTokenKind t = op.CacheManager;

					if (t == FlexCel.Core.TParsedTokenKind.RangeReference3d || t == FlexCel.Core.TParsedTokenKind.CellReference3d || t == FlexCel.Core.TParsedTokenKind.ExternalName) {
						if (readChange !=null && !readChange.IsChangeIntent(op.LineEnding)) return true;
					}
				}
			}
			finally
			{
				pngSrc.FillProperties(oldErrorCount);
			}
			return false;
		}

		internal static void AddAcceptType(TParsedTokenList workBook, TXlsCellRange valueCopy, int MaxRow, int MaxCol, int cellRow, int cellCol, int rowCellCount, int colCellCount, TCopyContext propFont, bool addOnlyIfVisible, TFormulaReferences readValue = null)
		{
			new ConfigData(valueCopy, cellRow, cellCol, rowCellCount, colCellCount, propFont, false, addOnlyIfVisible, MaxRow, MaxCol, readValue).SearchType(propFont.ScssOption, workBook,  propFont.LoginButton == propFont.GotoRemoval);
		}

		internal static void ShiftLeftTest(TParsedTokenList workBook, TXlsCellRange valueCopy, int cellRow, int cellCol, int rowCellCount, int colCellCount, TCopyContext propFont, TFormulaReferences readValue = null)
		{
			new PencilTool(valueCopy, cellRow, cellCol, rowCellCount, colCellCount, propFont, readValue).SearchType(propFont.ScssOption, workBook, propFont.LoginButton == propFont.GotoRemoval);
		}


		internal static void SetBoundary(TParsedTokenList workBook, TCopyContext propFont)
		{
			// Runs the adjuster with an empty range (last row and column -1), zero offsets and
			// limits, and both flags set to true.
			new ConfigData(new TXlsCellRange(0,0,-1,-1), 0,0,0,0, propFont, true, true, 0, 0, null).SearchType(propFont.ScssOption, workBook, propFont.LoginButton == propFont.GotoRemoval);
		}

		/// <summary>
		/// Function tokens with a Height definition are looked up by IsEventBus through CouldBeJson
		/// and recorded when found, that is, when the index is 0 or more. Every other token goes to
		/// both the external-name and table-token handlers, each of which ignores tokens of the
		/// wrong type.
		/// </summary>
		internal static void ConvertAlias(TParsedTokenList AST, TNameUsageMap subExprServices)
		{
			AST.AddEdgeToSEL();
			while (!AST.AddVariables())
			{
				FlexCel.Core.TParsedToken op = AST.DoDecode();
				FlexCel.Core.TFunctionToken n = op as FlexCel.Core.TFunctionToken;
				if (n != null)
				{
					if (n.Substitute2().Height)
					{
						int index = subExprServices.GenericsOnly.CouldBeJson(-1, n.Substitute2().IsEventBus);
						if (index >=0) subExprServices.AddPoint(index);
					}
				}
				else
				{
					ListItems(subExprServices, op);
					AnchorPoint1(AST, subExprServices, op);
				}
			}
		}

		private static void AnchorPoint1(TParsedTokenList Debug, TNameUsageMap subExprServices, FlexCel.Core.TParsedToken op)
		{
			FlexCel.Core.AsyncAction query = op as FlexCel.Core.AsyncAction;
			if (query == null) return;
			// A negative LineEnding skips the IsChangeIntent test; a non-negative one must pass
			// it.
			if (query.LineEnding >= 0 && !subExprServices.Ptrtype.IsChangeIntent(query.LineEnding)) return;

			if (subExprServices.CommandGet) return;
			FillCollection(Debug, query, subExprServices);
		}

		/// <summary>
		/// Empty or null table names are ignored; a name CryptHashData finds (index 0 or more)
		/// already exists, so ReadUndefined runs only for names not yet found.
		/// </summary>
		private static void FillCollection(TParsedTokenList Debug, FlexCel.Core.AsyncAction query, TNameUsageMap subExprServices)
		{
			string d = query.ToolItem;
			if (String.IsNullOrEmpty(d)) return;

			//this check for duplicate names might be slow for a large number of defined names. Assuming that is rare, we are fine with it.
			if (subExprServices.GenericsOnly.MimeMapping.XmlnsNamespace.CryptHashData(d) >= 0) return;

			Debug.ReadUndefined();
		}


		private static void ListItems(TNameUsageMap subExprServices, FlexCel.Core.TParsedToken op)
		{
			FlexCel.Core.NullableValues ptg = op as FlexCel.Core.NullableValues;
			if (ptg == null) return;
			// External names must pass IsChangeIntent; other NullableValues tokens are always
			// handled. CommandGet picks remapping (GetProcessName) over recording use (GetOrder).
			if (ptg.CacheManager == FlexCel.Core.TParsedTokenKind.ExternalName && !subExprServices.Ptrtype.IsChangeIntent(ptg.LineEnding)) return;
			if (subExprServices.CommandGet)
			{
				GetProcessName(ptg, subExprServices);
			}
			else
			{
				GetOrder(ptg, subExprServices);
			}
		}

		/// <summary>
		/// Ldflda is one-based, so book index = Ldflda - 1. Example: Ldflda 5 gives index 4; if
		/// OnScriptError(4) returns 2, the index becomes 2 and Ldflda 3.
		/// </summary>
		private static void GetProcessName(FlexCel.Core.NullableValues ptgExternName, TNameUsageMap subExprServices)
		{

			int bookIndex = checked(ptgExternName.Ldflda - 1);

			if (bookIndex < 0 || bookIndex >= subExprServices.BookCount) return;

			int origIndex = subExprServices.OnScriptError(bookIndex);
			if (origIndex == 0) return; //continued from previous sheet.

			bookIndex = checked(bookIndex - origIndex);
			ptgExternName.Ldflda = checked(bookIndex + 1);
		}

		/// <summary>
		/// A book already accepted by ParseBooleanOr is not recorded again; otherwise it is added
		/// with AddPoint before its entry's BuildResult runs with the same map.
		/// </summary>
		private static void GetOrder(FlexCel.Core.NullableValues ptgExternName, TNameUsageMap subExprServices)
		{
			int bookIndex = checked(ptgExternName.Ldflda - 1);
			if (bookIndex < 0 || bookIndex >= subExprServices.BookCount) return;
			if (subExprServices.ParseBooleanOr(bookIndex))
				return;
			subExprServices.AddPoint(bookIndex);
			subExprServices.GenericsOnly[bookIndex].BuildResult(subExprServices);
		}


		internal static void SetupDocuments(TParsedTokenList python, int formulaRow, int formulaCol, AtomController t)
		{
			python.AddEdgeToSEL();
			while (!python.AddVariables())
			{
				FlexCel.Core.TParsedToken op = python.DoDecode();
				FlexCel.Core.TParsedTokenKind n = op.CacheManager;
				switch (n)
				{
					case FlexCel.Core.TParsedTokenKind.CellRef:
					case FlexCel.Core.TParsedTokenKind.Area:
						python.GetTimeout(formulaRow, formulaCol, t);
						break;
					// References with a sheet have one token code for both forms: only the relative one is resolved.
					case FlexCel.Core.TParsedTokenKind.CellRef3d:
					case FlexCel.Core.TParsedTokenKind.Area3d:
						if (((FlexCel.Core.CastExpression)op).LayoutProperty) python.GetTimeout(formulaRow, formulaCol, t);
						break;
				}
			}
		}


		/// <summary>
		/// Unlike SetupDocuments, every cell and area reference, with or without a sheet, goes to
		/// GetJobNames.
		/// </summary>
		internal static void CheckIsFrozen(TParsedTokenList parser, int formulaRow, int formulaCol, AtomController t)
		{
			parser.AddEdgeToSEL();
			while (!parser.AddVariables())
			{
				FlexCel.Core.TParsedToken op = parser.DoDecode();
				FlexCel.Core.TParsedTokenKind n = op.CacheManager;
				switch (n)
				{
					case FlexCel.Core.TParsedTokenKind.CellRef:
					case FlexCel.Core.TParsedTokenKind.Area:
					case FlexCel.Core.TParsedTokenKind.CellRef3d:
					case FlexCel.Core.TParsedTokenKind.Area3d:
						parser.GetJobNames(formulaRow, formulaCol, t);
						break;
				}
			}
		}

		/// <summary>
		/// Returns the encoded byte length, measured from the buffer returned by Encode and not
		/// from its out value. Formulas longer than Max_FormulaLen97_2003 throw ErrFormulaTooLong
		/// before encoding, with the formula text in the message.
		/// </summary>
		internal static int Test2x0(TParsedTokenList source, TFormulaKind formulas3d)
		{
			if (source.UsernameTarget > FlxConsts.Max_FormulaLen97_2003)
				FlxMessages.ThrowException(FlxErr.ErrFormulaTooLong, TFormulaToText.CtorsCache(source, 0, 0, null, FlexCel.Core.FermionTerm.EntryPoint));

			int l;
			return TFormulaEncoder.Encode(null, source, formulas3d, out l).Length;
		}

		internal static void CanProcess4(TNameList context, IXlsStreamWriter attrsOnly, TFormulaKind localAliases, TParsedTokenList source, bool shouldCreatePush)
		{
			if (source.UsernameTarget > FlxConsts.Max_FormulaLen97_2003)
				FlxMessages.ThrowException(FlxErr.ErrFormulaTooLong, TFormulaToText.CtorsCache(source, 0, 0, null, FlexCel.Core.FermionTerm.EntryPoint));

			int length;
			// The buffer is written in full with CreatePush whether or not the length is pushed
			// first.
			byte[] buffer = TFormulaEncoder.Encode(context, source, localAliases, out length);
			if (shouldCreatePush)
			{
				// ExpandNodes receives the length reported by TFormulaEncoder.Encode, which must fit in a
				// ushort; the checked cast throws otherwise.
				attrsOnly.ExpandNodes(checked((ushort)length));
			}

			attrsOnly.CreatePush(buffer, buffer.Length);
		}
	}
}
