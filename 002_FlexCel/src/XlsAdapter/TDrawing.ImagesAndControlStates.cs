/*
 * Reads and changes drawing objects on a sheet. Each lookup finds a shape by id and name through
 * TDrawingObjectPath.FindMembers, takes its TClientData, and works on the TObjRecordData held in
 * that client data's Thisadjust. Formula strings are turned into token lists by AppendMessage,
 * which uses TFormulaParser in Ref return mode, and those lists are attached to client data
 * through helper calls. New shapes are built in a fixed order: a container from ReadInternal, then
 * an options record, then an object record, then ResolveSubs. GetPosts then fills the options from
 * the image properties through AddMessageImpl.
 */
using System;
using System.Drawing;
using FlexCel.Core;
using FlexCel.Render;
using System.Collections.Generic;

namespace FlexCel.XlsAdapter
{
    internal partial class TDrawing
    {
		/// <summary>
		/// Returns quietly when the shape or its TClientData root is missing. A Picture object
		/// takes the parsed ActiveName tokens on its object record and returns early. Every other
		/// object passes the tokens to RenderInner and then has its shape text body rewritten with
		/// new field ids.
		/// </summary>
		internal void ForwardRequest(ExcelFile xls, int ViewToRender, string ActiveName, int ColorPerSeriesType, string ColorPerPointName)
		{
			TContainerRecord HeaderNode = TDrawingObjectPath.FindMembers(RefType, ColorPerSeriesType, ColorPerPointName);
			if (HeaderNode == null) return;
			TClientData Root = HeaderNode.GetListRoot<TClientData>();
			if (Root == null) return;

			TObjRecordData nodieN = Root.Thisadjust as TObjRecordData;
			if (nodieN != null && nodieN.of6dbfdf7e5f641c98426b87a702f2939 == TObjectType.Picture)
			{
				TParsedTokenList a = AppendMessage(xls, ViewToRender, ActiveName);
				nodieN.CheckText();
				nodieN.InitDocument(xls, null, a);
				// Returning here keeps pictures out of the text-body pass below.
				return;
			}

			RenderInner(xls, ViewToRender, ActiveName, Root);

			TShapeOptionsRecord eidSch = HeaderNode.GetListRoot<TShapeOptionsRecord>();
			if (eidSch == null) return;

			// TestValidate builds a text body from xls. When that body has no Text, there is
			// nothing to rewrite.
			FlexCel.Core.TShapeTextBody Lineno = eidSch.TestValidate(xls);
			TDrawingRichString stringOut = Lineno.Text;
			if (stringOut == null) return;

			eidSch.CsvLayoutTest(stringOut.WithNewFieldIds());
		}

		/// <summary>
		/// When ActiveName is null or empty, AppendMessage returns null, and that null goes on to
		/// ScrollToLine together with the root's d563a5293f58145e9bd3f9a41d0d93c5b.
		/// </summary>
		private void RenderInner(ExcelFile xls, int ViewToRender, string ActiveName, TClientData Root)
		{
			TParsedTokenList CurIndentSize = AppendMessage(xls, ViewToRender, ActiveName);
			ScrollToLine(Root.d563a5293f58145e9bd3f9a41d0d93c5b, CurIndentSize);
		}


		/// <summary>
		/// AppendMessage yields null for a null or empty formula, so an empty TParsedTokenList is
		/// built instead. The returned ResponseTypes therefore always wraps a non-null list.
		/// </summary>
		private static ResponseTypes InsertRange(ExcelFile f, int idi, TObjectProperties aCaptionObj, string formula)
		{
			TParsedTokenList nod = AppendMessage(f, idi, formula);
			if (nod == null) nod = new TParsedTokenList(ValidateResult.GetStringIndex<TParsedToken>());
			return new ResponseTypes(nod);
		}

		/// <summary>
		/// Only a non-null token list is handed to AcquireToken, with index -1 and flag true. An
		/// empty FLinkedFmla leaves physicalMap untouched.
		/// </summary>
		internal void Cleanup(ExcelFile oXls, int nAnchor, TObjectProperties mClientMacro, TClientData physicalMap)
		{
			TParsedTokenList nod = AppendMessage(oXls, nAnchor, mClientMacro.FLinkedFmla);
			if (nod != null) AcquireToken(physicalMap, -1, null, null, nod, oXls, true);
		}

		/// <summary>
		/// Works the same way as Cleanup, but reads its formula from RetryContent and passes it to
		/// MovePointLeft. Nothing happens when RetryContent is null or its formula is empty.
		/// </summary>
		private void GetFileSet(ExcelFile xls, int idi, TObjectProperties aClientMacro, TClientData w)
		{
			if (aClientMacro.RetryContent != null)
			{
				TParsedTokenList nod = AppendMessage(xls, idi, aClientMacro.RetryContent.ic0e0cf40b81a458aba5a50e08d52bebd);
				if (nod != null) MovePointLeft(w, -1, null, null, nod, xls, true);
			}
		}

		/// <summary>
		/// Uses the same parser settings as AppendMessage but checks only for null. An empty Macro
		/// string still reaches the parser, and its tokens go to TryComplete.
		/// </summary>
		private void GetAttributes(ExcelFile xls, int anchor, TObjectProperties aClientMacro, TClientData u)
		{
			if (aClientMacro.Macro != null)
			{
				FlexCel.Core.TFormulaParser nod = new FlexCel.Core.TFormulaParser(xls, true, anchor, false, aClientMacro.Macro, FlexCel.Core.TParseErrorMode.RaiseUnlessRecovering, false, false, null, TFmReturnType.Ref, false);
				nod.CastValid(null);
				nod.Parse();
				TryComplete(u, -1, null, nod.GetParsedTokens());
			}
		}

		/// <summary>
		/// Parses hostId relative to sheet idi as a formula that returns a reference. With
		/// RaiseUnlessRecovering, parse errors throw unless the parser is recovering. A null or
		/// empty hostId gives null, so every caller must check the result.
		/// </summary>
		private static TParsedTokenList AppendMessage(ExcelFile xls, int idi, string hostId)
		{
			if (!string.IsNullOrEmpty(hostId))
			{
				FlexCel.Core.TFormulaParser nod = new FlexCel.Core.TFormulaParser(xls, true, idi, false, hostId, FlexCel.Core.TParseErrorMode.RaiseUnlessRecovering, false, false, null, TFmReturnType.Ref, false);
				nod.CastValid(null);
				nod.Parse();
				return nod.GetParsedTokens();
			}
			return null;
		}

		/// <summary>
		/// Copies shape settings from aClientMacro onto FillColor. TextBody and IsCameraObject are
		/// always copied. ShapeName, ShapeFill and ShapeBorder are copied only when set, so
		/// existing target values survive a null source.
		/// </summary>
		private void IsRunningOnMac(TObjectProperties aClientMacro, TObjectProperties FillColor)
		{
			FillColor.TextBody = aClientMacro.TextBody;

			if (aClientMacro.ShapeName != null) FillColor.ShapeName = aClientMacro.ShapeName;

			// With no source anchor, the target anchor is cleared and the four related members are
			// copied over instead. Otherwise those four members are left as they are and the
			// anchor becomes the result of Inc().
			if (aClientMacro.Anchor == null)
			{
				FillColor.Anchor = null;
				FillColor.Opassign = aClientMacro.Opassign;
				FillColor.LeafRoutes = aClientMacro.LeafRoutes;
				FillColor.ResolveButton = aClientMacro.ResolveButton;
				FillColor.BreakSession = aClientMacro.BreakSession;
			}
			else FillColor.Anchor = aClientMacro.Anchor.Inc();

			FillColor.IsCameraObject = aClientMacro.IsCameraObject;

			if (aClientMacro.ShapeFill != null) FillColor.ShapeFill = aClientMacro.ShapeFill;
			if (aClientMacro.ShapeBorder != null) FillColor.ShapeBorder = aClientMacro.ShapeBorder;
		}

		/// <summary>
		/// Calls RShiftByte once per entry, all in row idd. An empty ids array adds nothing.
		/// </summary>
		internal void FindSource(int idd, int[][] ids, TSheet l)
		{
			for (int i = 0; i < ids.Length; i++) RShiftByte(idd, ids[i], l);
		}

		internal void RShiftByte(int idd, int[] ids, TSheet l)
		{
			TShapeContainer vtype = ReadInternal(null);
			// ids needs at least two entries. The anchor runs from row idd to idd+1 and from
			// column ids[0] to ids[1]+1, with zero offsets; for example, idd=3 and ids={2,4} span
			// rows 3 to 4 and columns 2 to 5.
			TClientAnchor ClientAnchor = new TClientAnchor(TFlxAnchorType.MoveAndDontResize, idd, 0, ids[0], 0, idd + 1, 0, ids[1] + 1, 0);
			TShapeOptionsRecord PostProcess = TShapeOptionsRecord.IsOSSuspended(DataReader.ff234a0a8960844ab85c4c3665d10e35a, RefType, vtype);
			TObjRecordData AnchorLst = TObjRecordData.GoToFile1(ref RefType.ImportLess);
			ResolveSubs(vtype, TShapeType.HostControl, ClientAnchor, l, PostProcess, AnchorLst);
		}

		/// <summary>
		/// Builds a TextBox shape at aProperties.Anchor and returns the TClientData that
		/// ResolveSubs produced.
		/// </summary>
		internal TClientData GetPosts(ExcelFile xls, TImageProperties aProperties, TSheet Parent, bool ResetDefaultSelector)
		{
			TShapeContainer Var = ReadInternal(null);
			TShapeOptionsRecord Hotel = TShapeOptionsRecord.EatKeyword(DataReader.ff234a0a8960844ab85c4c3665d10e35a, RefType, Var, 0);
			TObjRecordData BreakAlways = TObjRecordData.UnscheduleJob(ref RefType.ImportLess, aProperties, ResetDefaultSelector);
			TClientData Result = ResolveSubs(Var, TShapeType.TextBox, aProperties.Anchor, Parent, Hotel, BreakAlways);

			if (aProperties != null) Throws(aProperties.LpszClass, Hotel, Var);

			// When aProperties is not a TObjectProperties, Point and default_OLS are null.
			// AddMessageImpl then returns at once, and FactoryMethod gets only the empty rich
			// string.
			TObjectProperties Point = aProperties as TObjectProperties;
			TObjectTextProperties default_OLS = Point == null ? null : Point.FTextProperties;
			FactoryMethod(xls, Hotel, -1, null, null, new TDrawingRichString(string.Empty, StatusMessage1(default_OLS)), xls, default_OLS, 2);

			// Text boxes get no outline colour and InfoBk as the fallback fill, and IsText is
			// true.
			AddMessageImpl(xls, null, Point, Hotel, TSystemColor.None, TSystemColor.InfoBk, true);

			return Result;
		}

		/// <summary>
		/// Writes the properties into the options record. Name, alt text and title come first, then
		/// the TObjectProperties-specific flags, fill, border, shadow and text settings.
		/// </summary>
		private static void AddMessageImpl(ExcelFile xls, TSheet Parent, TImageProperties Anchor, TShapeOptionsRecord GenericShape, TSystemColor OutlineColor, TSystemColor TopLeftTextPos, bool IsText)
		{
			if (Anchor == null) return;

			GenericShape.r652fea2b3be94807ae4baba3a5836421 = Anchor.ShapeName;
			if (!string.IsNullOrEmpty(Anchor.AltText))
                GenericShape.GetDecimal(TShapeOption.wzDescription, Anchor.AltText);

			if (!string.IsNullOrEmpty(Anchor.Title))
                GenericShape.LowestSetBit(Anchor.Title);

			if (GenericShape.TestAbs() && GenericShape.PerformRight(TShapeOption.adjustValue, 10800) == 10800)
                GenericShape.SignOutAsync(TShapeOption.adjustValue, 10800, default(int?));
            
			TObjectProperties shape = Anchor as TObjectProperties;
			
			if (shape != null)
			{
				if (shape.FAutoSize) GenericShape.WaitForTimer(TShapeOption.fFitTextToShape, 131074, false, true);
				if (shape.LockAspectRatio) GenericShape.WaitForTimer(TShapeOption.fLockAgainstGrouping, 8388736, false, true);

				if (shape.FTextProperties != null)
				{
					// Maps rotation to txflTextFlow: 90 degrees gives 2, minus 90 gives 3, and
					// Vertical gives 5. Any other rotation writes nothing.
					switch (shape.FTextProperties.TextRotation)
					{
						case TTextRotation.Rotated90Degrees:
							GenericShape.WaitForTimer(TShapeOption.txflTextFlow, 2u, false, true);
							break;

						case TTextRotation.RotatedMinus90Degrees:
							GenericShape.WaitForTimer(TShapeOption.txflTextFlow, 3u, false, true);
							break;

						case TTextRotation.Vertical:
							GenericShape.WaitForTimer(TShapeOption.txflTextFlow, 5u, false, true);
							break;
					}
				}

				// Fill, border and shadow are written only when a workbook is given. f is true
				// only when the class's ShapeOptions report fFilled, and AsBool defaults it to
				// false. TopLeftTextPos is the fill colour passed to SerializeSize.
				if (xls != null)
				{
					bool f = shape.LpszClass != null && shape.LpszClass.ShapeOptions != null && shape.LpszClass.ShapeOptions.AsBool(TShapeOption.fFilled, false, 4);
					GenericShape.SerializeSize(xls, shape.ShapeFill, TopLeftTextPos, f);

					// Text shapes always get a border entry, using OutlineColor even when
					// ShapeBorder is null.
					if (IsText || shape.ShapeBorder != null)
						GenericShape.Logical1(xls, shape.ShapeBorder, OutlineColor);

					TestTwoCs(xls, GenericShape, shape.TwitterReaders);
				}

				GenericShape.PushIndent(shape.TwitterReaders);
				GenericShape.WriteBuffer(shape.AllowedSchemes);
				GenericShape.LogRoute(shape.SourceStep);
				GenericShape.UpdateOne(shape.NullResult);
				GenericShape.FindProperty(shape.TextBody.BodyProperties, shape.GacEntries);
				// For text shapes, FrameFunc is true exactly when the text body has no
				// BodyProperties.
				if (IsText) GenericShape.FrameFunc = shape.TextBody.BodyProperties == null;

				if (shape.YRepeat.HasValue) GenericShape.Antialias = shape.YRepeat.Value;
				if (shape.SpinOrbitals.HasValue) GenericShape.ModeImpl = shape.SpinOrbitals.Value;

				GenericShape.WriteCharBytes(shape.TextBody.ListStyleXml);

				// The flag is set to the opposite of FHidden.
				GenericShape.g3eebbfa95bc740619ea8ee0e720b6119 = !shape.FHidden;

				if (shape.LpszClass != null)
				{
					GenericShape.GetPageRanges(xls, Parent, shape.LpszClass.Geometry);
					GenericShape.ToOrdinal(shape.LpszClass.ShapeThemeFont);
				}
			}
		}

		/// <summary>
		/// Without an outer shadow in the effect list, Freeze receives false, white and 0.
		/// Otherwise it receives true, the shadow colour and 1. DkShadow3d is passed in both cases.
		/// </summary>
		private static void TestTwoCs(ExcelFile xls, TShapeOptionsRecord GenericShape, TEffectStyle style)
		{
			if (style == null || style.Properties == null || style.Properties.EffectLst == null || style.Properties.EffectLst.OuterShadow == null)
			{
				GenericShape.Freeze(xls, false, Colors.White, 0, TSystemColor.DkShadow3d);
				return;
			}

			TOuterShadowEffect s = style.Properties.EffectLst.OuterShadow;
			GenericShape.Freeze(xls, true, s.ShadowColor, 1, TSystemColor.DkShadow3d);
		}

		/// <summary>
		/// Unchecked and Indeterminate both give false, and so does a button that is not found.
		/// </summary>
		internal bool ButtonClick(int Gotoline, string Parent)
		{
			return (WithResolver(Gotoline, Parent, TObjectType.OptionButton) == TCheckboxState.Checked);
		}

		internal TCheckboxState PageRight(int j, string p)
		{
			return WithResolver(j, p, TObjectType.CheckBox);
		}

		/// <summary>
		/// Walks CommandCaches up to p9851b6453f5d40edb1c6e2a6d281ce89. It returns GenProto of the
		/// first client data whose object record has type Zero. A missing shape or no matching
		/// record gives Indeterminate.
		/// </summary>
		private TCheckboxState WithResolver(int Valid, string BlockLock, TObjectType Zero)
		{
			if (RefType.Payment == null)
				XlsMessages.ThrowException(XlsErr.ErrLoadingEscher);

			TContainerRecord Symbol = TDrawingObjectPath.FindMembers(RefType, Valid, BlockLock);
			if (Symbol == null) return TCheckboxState.Indeterminate;
			for (int i = 0; i < Symbol.CommandCaches.p9851b6453f5d40edb1c6e2a6d281ce89; i++)
			{
				TClientData Struct = Symbol.CommandCaches[i] as TClientData;
				if (Struct != null)
				{
					TObjRecordData Anchor = Struct.Thisadjust as TObjRecordData;
					if (Anchor != null)
						if (Anchor.of6dbfdf7e5f641c98426b87a702f2939 == Zero) return Anchor.GenProto();
				}
			}
			return TCheckboxState.Indeterminate;
		}

		/// <summary>
		/// Config becomes true only when the option button was found and BindGetMember reported
		/// success. Only checking (Begin true) goes on to clear the other buttons and set Divisor,
		/// so unchecking leaves Divisor at 0.
		/// </summary>
		internal void GoToNextNode(int Method,
			string gosub,
			bool Begin,
			out int Divisor,
			IRowColSize CanImplicitCast,
			out bool Config)
		{
			Config = false;
			Divisor = 0;

			TCheckboxState cs = Begin ? TCheckboxState.Checked : TCheckboxState.Unchecked;
			TContainerRecord Node;
			bool result = IsText(Method, gosub, cs, TObjectType.OptionButton, out Node);

			if (Node == null || !result) return;
			Config = true;

			if (!Begin) return;
			GetRegister(Node as TShapeContainer, CanImplicitCast, ref Divisor);
		}

		/// <summary>
		/// NameForType supplies the list of client data in the button's group. The entry whose
		/// d563a5293f58145e9bd3f9a41d0d93c5b is OpcDefs sets WkdEnd to its 1-based position, and
		/// every other entry is unchecked; for example, if OpcDefs is third, WkdEnd becomes 3. Any
		/// missing piece leaves WkdEnd unchanged.
		/// </summary>
		private void GetRegister(TShapeContainer OpcDefs, IRowColSize CanImplicitCast, ref int WkdEnd)
		{
			if (OpcDefs == null) return;
			if (RefType == null || RefType.RandomLock == null || RefType.IsEnumerated == null) return;
			List<TClientData> rst;
			if (!RefType.IsEnumerated.NameForType(OpcDefs, out rst, CanImplicitCast)) return;
			for (int i = 0; i < rst.Count; i++)
			{
				if (rst[i].d563a5293f58145e9bd3f9a41d0d93c5b == OpcDefs) WkdEnd = i + 1;
				else
				{
					TObjRecordData check = rst[i].Thisadjust as TObjRecordData;
					if (check != null) check.BindGetMember(TCheckboxState.Unchecked);
				}
			}
		}

		/// <summary>
		/// Returns the 1-based position of the shape within its group list, or 0 when the shape,
		/// the list or a match is missing.
		/// </summary>
		internal int ApplyConneg(int SubnodeSym, string TmpBlocksize, IRowColSize CanImplicitCast)
		{
			if (RefType.Payment == null)
				XlsMessages.ThrowException(XlsErr.ErrLoadingEscher);

			TContainerRecord Symbol = TDrawingObjectPath.FindMembers(RefType, SubnodeSym, TmpBlocksize);
			if (Symbol == null) return 0;
			List<TClientData> rst;
			if (!RefType.IsEnumerated.NameForType(Symbol as TShapeContainer, out rst, CanImplicitCast)) return 0;
			for (int i = 0; i < rst.Count; i++) if (rst[i].d563a5293f58145e9bd3f9a41d0d93c5b == Symbol) return i + 1;

			return 0;
		}

		internal void FillFrom(int Id, string Name, TCheckboxState Anchor)
		{
			TContainerRecord Symbol;
			// The success result of IsText is discarded here.
			IsText(Id, Name, Anchor, TObjectType.CheckBox, out Symbol);
		}

		/// <summary>
		/// Uses the same walk as WithResolver, but sets State on the first record of type CntrlMode
		/// and returns BindGetMember's result. Symbol stays set even when no record matches.
		/// </summary>
		private bool IsText(int iden, string TmpBlocksize, TCheckboxState State, TObjectType CntrlMode, out TContainerRecord Symbol)
		{
			Symbol = null;
			if (RefType.Payment == null)
				XlsMessages.ThrowException(XlsErr.ErrLoadingEscher);

			Symbol = TDrawingObjectPath.FindMembers(RefType, iden, TmpBlocksize);
			if (Symbol == null) return false;
			for (int i = 0; i < Symbol.CommandCaches.p9851b6453f5d40edb1c6e2a6d281ce89; i++)
			{
				TClientData Struct = Symbol.CommandCaches[i] as TClientData;
				if (Struct != null)
				{
					TObjRecordData Anchor = Struct.Thisadjust as TObjRecordData;
					if (Anchor != null)
						if (Anchor.of6dbfdf7e5f641c98426b87a702f2939 == CntrlMode) return Anchor.BindGetMember(State);
				}
			}
			return false;
		}

		/// <summary>
		/// Unlike WithResolver, this reads only the first TClientData from GetListRoot. A missing
		/// shape, root or object record gives 0.
		/// </summary>
		internal int SetMaxCount(int Action, string ops)
		{
			if (RefType.Payment == null)
				XlsMessages.ThrowException(XlsErr.ErrLoadingEscher);

			TContainerRecord Symbol = TDrawingObjectPath.FindMembers(RefType, Action, ops);
			if (Symbol == null) return 0;

			TClientData Root = Symbol.GetListRoot<TClientData>();
			if (Root != null)
			{
				TObjRecordData Value = Root.Thisadjust as TObjRecordData;
				if (Value != null) return Value.SwitchChunk();
			}
			return 0;
		}

		/// <summary>
		/// Passes target to TestSetWrapped on the shape's object record. A missing shape, root or
		/// object record means no change.
		/// </summary>
		internal void GetVariable(int inputNumber, string fromStr, int target)
		{
			TContainerRecord vlink = null;
			if (RefType.Payment == null)
				XlsMessages.ThrowException(XlsErr.ErrLoadingEscher);

			vlink = TDrawingObjectPath.FindMembers(RefType, inputNumber, fromStr);
			if (vlink == null) return;

			TClientData Root = vlink.GetListRoot<TClientData>();
			if (Root != null)
			{
				TObjRecordData ok = Root.Thisadjust as TObjRecordData;
				if (ok != null) ok.TestSetWrapped(target);
			}
		}

		/// <summary>
		/// Returns TestPushAll(false, -1) from the shape's object record, or 0 when anything along
		/// the lookup is missing.
		/// </summary>
		internal int AddResources(int Number, string Param)
		{
			if (RefType.Payment == null)
				XlsMessages.ThrowException(XlsErr.ErrLoadingEscher);

			TContainerRecord f = TDrawingObjectPath.FindMembers(RefType, Number, Param);
			if (f == null) return 0;

			TClientData Root = f.GetListRoot<TClientData>();
			if (Root != null)
			{
				TObjRecordData tradValue = Root.Thisadjust as TObjRecordData;
				if (tradValue != null) return tradValue.TestPushAll(false, -1);
			}
			return 0;
		}

		/// <summary>
		/// Passes ResizeOrFail to ExplicitType on the shape's object record. As with GetVariable, a
		/// missing shape or record is ignored silently.
		/// </summary>
		internal void CreateHotel(int NodeName, string PtrSym, int ResizeOrFail)
		{
			TContainerRecord Symbol = null;
			if (RefType.Payment == null)
				XlsMessages.ThrowException(XlsErr.ErrLoadingEscher);

			Symbol = TDrawingObjectPath.FindMembers(RefType, NodeName, PtrSym);
			if (Symbol == null) return;

			TClientData Root = Symbol.GetListRoot<TClientData>();
			if (Root != null)
			{
				TObjRecordData rex = Root.Thisadjust as TObjRecordData;
				if (rex != null) rex.ExplicitType(ResizeOrFail);
			}
		}
    }
}
