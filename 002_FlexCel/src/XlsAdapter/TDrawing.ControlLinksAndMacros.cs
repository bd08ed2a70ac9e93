/*
 * Reads and writes the per-object data of drawing objects on a sheet (text, cell addresses, cell
 * ranges, spin properties) and builds new control shapes. Lookup methods find the shape container
 * with TDrawingObjectPath.FindMembers from an int and a string. They then take its client record
 * and cast that record's Thisadjust to TTextObjectData or TObjRecordData, returning null or doing
 * nothing when any step finds nothing. The creation methods share one sequence: ReadInternal
 * builds a shape container, type-specific factories build a TShapeOptionsRecord and a
 * TObjRecordData, and SetJSMode assembles them and returns the result.
 */
using System.Collections.Generic;
using FlexCel.Core;
namespace FlexCel.XlsAdapter
{
	internal partial class TDrawing
	{
		/// <summary>
		/// Returns the object's text from its TClientTextBox's TTextObjectData when a text box
		/// exists, otherwise from the shape options through GetShortName. A text box whose data is
		/// not TTextObjectData yields null rather than falling back to the options.
		/// </summary>
		internal string UploadTextFile(int cell, string entry, TCellList ansi, TWorkbookGlobals offset)
		{
			// Guard shared by most methods here: with no Payment the call throws ErrLoadingEscher
			// before any lookup runs.
			if (RefType.Payment == null)
				XlsMessages.ThrowException(XlsErr.ErrLoadingEscher);
			TContainerRecord s =  TDrawingObjectPath.FindMembers(RefType, cell, entry);
			if (s == null) return null;
			TClientData s2 = s.GetListRoot<TClientTextBox>();
			if (s2 == null) return GetShortName(s, ansi);
			TTextObjectData c = s2.Thisadjust as TTextObjectData;
			if (c == null) return null;
			return c.CreateAnswer(ansi, offset);
		}

		/// <summary>
		/// Fallback for objects without a client text box; returns null when the shape options
		/// record is also missing.
		/// </summary>
		private string GetShortName(TContainerRecord s, TCellList encf2)
		{
			TShapeOptionsRecord lsn = s.GetListRoot<TShapeOptionsRecord>();
			if (lsn == null) return null;
			return lsn.GetRequestId(encf2);
		}
		/// <summary>
		/// Returns a cell address from the object's TObjRecordData via EnumProperties. For an
		/// option button the record is read again from the first entry NameForType returns, so the
		/// address comes from that shape's data when the call succeeds with a non-empty list.
		/// </summary>
		internal FlexCel.Core.TCellAddress ReadBlob(int row, string column, FlexCel.Core.ExcelFile xls)
		{
			if (RefType.Payment == null)
				XlsMessages.ThrowException(XlsErr.ErrLoadingEscher);
			TContainerRecord s = TDrawingObjectPath.FindMembers(RefType, row, column);
			if (s == null) return null;
			TClientData s2 = s.GetListRoot<TClientData>();
			if (s2 == null) return null;
			TObjRecordData d = s2.Thisadjust as TObjRecordData;
			if (d == null) return null;
			if (d.Ctor == FlexCel.Core.TObjectType.OptionButton)
			{
				List<TClientData> shr;
				// The Count check keeps shr[0] in range; a false result or empty list leaves s
				// unchanged, so the re-read below finds the option button's own record again.
				if (RefType.IsEnumerated.NameForType (s as TShapeContainer , out shr, xls) && shr.Count > 0) s = shr[0].Count;
				s2 = s.GetListRoot<TClientData>();
				if (s2 == null) return null;
				d = s2.Thisadjust as TObjRecordData;
				if (d == null) return null;
			}
			return d.EnumProperties(xls);
		}
		/// <summary>
		/// Stores a parsed token list in the text data of container s. When s has no text box and j
		/// is non-null, a TClientTextBox with a fresh TTextObjectData is created and attached with
		/// UnDeleteFolder. With j null nothing is created, so a missing text box stays missing.
		/// </summary>
		internal void ScrollToLine(TContainerRecord s, FlexCel.Core.TParsedTokenList j)
		{
			if (s == null) return;
			TClientTextBox c = s.GetListRoot<TClientTextBox>();
			if (c == null)
			{
				if (j == null) return;
				c = new TClientTextBox(DataReader.OutLevel, RefType, s);
				TTextObjectData c2 = new TTextObjectData();
				c.CountRead(c2, true);
				s.LinkHandler.UnDeleteFolder(c);
			}
			TTextObjectData n = c.Thisadjust as TTextObjectData;
			if (n != null) n.AlterSettings(j);
		}
		
		/// <summary>
		/// Writes a cell address and token list to the object. A caller that already holds the
		/// client record can pass it in pos to skip the lookup; with pos null it is found from
		/// column and entry. Only objects with ImplicitFormula set, or of a type GetPushDelta
		/// accepts, are changed.
		/// </summary>
		internal void AcquireToken(TClientData pos, int column, string entry, FlexCel.Core.TCellAddress a, FlexCel.Core.TParsedTokenList ab, FlexCel.Core.ExcelFile xlsFrom, 
			bool Calculation)
		{
			if (RefType.Payment == null)
				XlsMessages.ThrowException(XlsErr.ErrLoadingEscher);
			TClientData mdrr = pos;
			if (mdrr == null)
			{
				TContainerRecord s = TDrawingObjectPath.FindMembers(RefType, column, entry);
				if (s == null) return;
				mdrr = s.GetListRoot<TClientData>();
			}
			if (mdrr == null) return;
			TObjRecordData m = mdrr.Thisadjust as TObjRecordData;
			if (m == null) return;
			if (m.ImplicitFormula || GetPushDelta(m.Ctor))
			{
				// Option buttons go through IsEnumerated.ListSections, the only path that receives
				// the Calculation flag; every other accepted type writes into its own record with
				// InitDocument.
				if (m.Ctor == FlexCel.Core.TObjectType.OptionButton)
				{
					RefType.IsEnumerated.ListSections(xlsFrom,  mdrr, a, ab, Calculation);
				}
				else m.InitDocument(xlsFrom, a, ab);
			}
		}

		/// <summary>
		/// True for exactly six types (check box, option button, spinner, scroll bar, list box,
		/// combo box); these are the types AcquireToken accepts without ImplicitFormula.
		/// </summary>
		private static bool GetPushDelta(FlexCel.Core.TObjectType variableformat)
		{
			switch (variableformat)
			{
				case FlexCel.Core.TObjectType.CheckBox:
				case FlexCel.Core.TObjectType.OptionButton:
				case FlexCel.Core.TObjectType.Spinner:
				case FlexCel.Core.TObjectType.ScrollBar:
				case FlexCel.Core.TObjectType.ListBox:
				case FlexCel.Core.TObjectType.ComboBox:
					return true;
				default:
					return false;
			}
		}
		/// <summary>
		/// Returns the cell range held by the object's TObjRecordData via SkipName, or null when
		/// the object, client record or object record is missing.
		/// </summary>
		internal FlexCel.Core.TCellAddressRange TestSetHint(int row, string column, FlexCel.Core.ExcelFile xlsTo)
		{
			if (RefType.Payment == null)
				XlsMessages.ThrowException(XlsErr.ErrLoadingEscher);
			TContainerRecord s = TDrawingObjectPath.FindMembers(RefType, row, column);
			if (s == null) return null;
			TClientData s2 = s.GetListRoot<TClientData>();
			if (s2 == null) return null;
			TObjRecordData d = s2.Thisadjust as TObjRecordData;
			if (d == null) return null;
			return d.SkipName(xlsTo);
		}
		/// <summary>
		/// Writes a cell range and token list, like AcquireToken, but only for list boxes, combo
		/// boxes or objects with ImplicitFormula, and passes that flag on to Lines1. Example: a
		/// check box without ImplicitFormula is left unchanged.
		/// </summary>
		internal void MovePointLeft(TClientData pos, int column, string entry, FlexCel.Core.TCellAddressRange cellRange, FlexCel.Core.TParsedTokenList jpegData, FlexCel.Core.ExcelFile xlsFrom, 
			bool CalcEngine)
		{
			if (RefType.Payment == null)
				XlsMessages.ThrowException(XlsErr.ErrLoadingEscher);
			TClientData mdrr = pos;
			if (mdrr == null)
			{
				TContainerRecord s = TDrawingObjectPath.FindMembers(RefType, column, entry);
				if (s == null) return;
				mdrr = s.GetListRoot<TClientData>();
			}
			if (mdrr == null) return;
			TObjRecordData m = mdrr.Thisadjust as TObjRecordData;
			if (m != null && 
				(GetFileSearch(m.Ctor) || m.ImplicitFormula))
			{
				m.Lines1(xlsFrom, cellRange, jpegData, m.ImplicitFormula);
			}
		}

		/// <summary>
		/// True only for ListBox and ComboBox; MovePointLeft uses it to choose which objects may
		/// take a range.
		/// </summary>
		private bool GetFileSearch(FlexCel.Core.TObjectType variableformat)
		{
			if (variableformat == FlexCel.Core.TObjectType.ListBox ||
								variableformat == FlexCel.Core.TObjectType.ComboBox)
			{
				return true;
			}
			return false;
		}
		/// <summary>
		/// Returns the string AddTime builds from the object's TObjRecordData with ali passed in;
		/// null when any lookup step finds nothing.
		/// </summary>
		internal string ReadArray(int index, string row, TCellList ali)
		{
			if (RefType.Payment == null)
				XlsMessages.ThrowException(XlsErr.ErrLoadingEscher);
			TContainerRecord s = TDrawingObjectPath.FindMembers(RefType, index, row);
			if (s == null) return null;
			TClientData s2 = s.GetListRoot<TClientData>();
			if (s2 == null) return null;
			TObjRecordData d = s2.Thisadjust as TObjRecordData;
			if (d == null) return null;
			return d.AddTime(ali);
		}
		/// <summary>
		/// Returns the object's TSpinProperties from UpdateCurrent, or null when the object or its
		/// TObjRecordData is missing. Unlike OnNavigatedTo, it does not check the object type.
		/// </summary>
		internal FlexCel.Core.TSpinProperties TestBool (int id, string name)
		{
			if (RefType.Payment == null)
				XlsMessages.ThrowException(XlsErr.ErrLoadingEscher);
			TContainerRecord s = TDrawingObjectPath.FindMembers(RefType, id, name);
			if (s == null) return null;
			TClientData s2 = s.GetListRoot<TClientData>();
			if (s2 == null) return null;
			TObjRecordData m = s2.Thisadjust as TObjRecordData;
			if (m == null) return null;
			return m.UpdateCurrent();
		}

		/// <summary>
		/// Sets spin properties through SetSlaveOk, but only on the types NextOne accepts; other
		/// types and missing objects are ignored without an error.
		/// </summary>
		internal void OnNavigatedTo (int first, string amount, FlexCel.Core.TSpinProperties id)
		{
			if (RefType.Payment == null)
				XlsMessages.ThrowException(XlsErr.ErrLoadingEscher);
			TContainerRecord s = TDrawingObjectPath.FindMembers(RefType, first, amount);
			if (s == null) return ;
			TClientData s2 = s.GetListRoot<TClientData>();
			if (s2 == null) return;
			TObjRecordData m = s2.Thisadjust as TObjRecordData;
			if (m != null && NextOne (m.Ctor))
			{
					m.SetSlaveOk(id);
			}
		}

		/// <summary>
		/// The four types OnNavigatedTo accepts; unlike GetPushDelta, this excludes check boxes and
		/// option buttons.
		/// </summary>
		private bool NextOne(FlexCel.Core.TObjectType rec)
		{
			if (rec == FlexCel.Core.TObjectType.Spinner || 
				rec == FlexCel.Core.TObjectType.ScrollBar || 
				rec == FlexCel.Core.TObjectType.ListBox || 
				rec == FlexCel.Core.TObjectType.ComboBox)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Builds a control from container s with records from GetIdMember and GetCallstack,
		/// centered vertically and with button text. BindGetMember runs only for a state other than
		/// Unchecked, so an unchecked control keeps whatever state GetCallstack gives it. The
		/// return value and f come from SetJSMode.
		/// </summary>
		internal int ParseArgs(FlexCel.Core.TClientAnchor picture, FlexCel.Core.TRichString button, FlexCel.Core.TCheckboxState n, 
			FlexCel.Core.ExcelFile shape, TSheet command, FlexCel.Core.TImageProperties line, string str, TContainerRecord s, out TClientData f)
		{
			TShapeContainer property = ReadInternal(s);
			TShapeOptionsRecord n1 = TShapeOptionsRecord.GetIdMember(DataReader.OutLevel, RefType, property);
			// ImportLess is passed by ref, so the factory can update the value held on RefType.
			TObjRecordData m = TObjRecordData.GetCallstack(ref  RefType.ImportLess, line);
			if (n != FlexCel.Core.TCheckboxState.Unchecked) m.BindGetMember(n);
			return SetJSMode(picture,  button, true, shape, command, line, property, n1, m, FlexCel.Core.TVFlxAlignment.center, str, s, out f);
		}
		/// <summary>
		/// Same sequence as ParseArgs, including the check-state handling, except that the object
		/// record comes from ConstantName.
		/// </summary>
		internal int GetComplete(FlexCel.Core.TClientAnchor picture, FlexCel.Core.TRichString button, FlexCel.Core.TCheckboxState n, 
			FlexCel.Core.ExcelFile shape, TSheet command, FlexCel.Core.TImageProperties line, string str, TContainerRecord s, out TClientData f)
		{
			TShapeContainer property = ReadInternal(s);
			TShapeOptionsRecord n1 = TShapeOptionsRecord.GetIdMember(DataReader.OutLevel, RefType, property);
			TObjRecordData m = TObjRecordData.ConstantName(ref  RefType.ImportLess, line);
			if (n != FlexCel.Core.TCheckboxState.Unchecked) m.BindGetMember(n);
			return SetJSMode(picture,  button, true, shape, command, line, property, n1, m, FlexCel.Core.TVFlxAlignment.center, str, s, out f);
		}
		/// <summary>
		/// Uses ParseReference and OnClosing records with top vertical alignment and button text;
		/// there is no check state argument.
		/// </summary>
		internal int GenNonProto(FlexCel.Core.TClientAnchor picture, FlexCel.Core.TRichString button,  
			FlexCel.Core.ExcelFile shape, TSheet command, FlexCel.Core.TImageProperties line, string str, TContainerRecord s, out TClientData f)
		{
			TShapeContainer property = ReadInternal(s);
			TShapeOptionsRecord n1 = TShapeOptionsRecord.ParseReference(DataReader.OutLevel, RefType, property);
			TObjRecordData m = TObjRecordData.OnClosing(ref  RefType.ImportLess, line);
			return SetJSMode(picture,  button, true, shape, command, line, property, n1, m, FlexCel.Core.TVFlxAlignment.top, str, s, out f);

		}
		/// <summary>
		/// Like GenNonProto, top-aligned with button text, but with records from GetWriteLock and
		/// TestEq1.
		/// </summary>
		internal int AddMimeType(FlexCel.Core.TClientAnchor picture, FlexCel.Core.TRichString button,  
			FlexCel.Core.ExcelFile shape, TSheet command, FlexCel.Core.TImageProperties line, string str, TContainerRecord s, out TClientData f)
		{
			TShapeContainer property = ReadInternal(s);
			TShapeOptionsRecord n1 = TShapeOptionsRecord.GetWriteLock(DataReader.OutLevel, RefType, property);
			TObjRecordData m = TObjRecordData.TestEq1(ref  RefType.ImportLess, line);
			return SetJSMode(picture,  button, true, shape, command, line, property, n1, m, FlexCel.Core.TVFlxAlignment.top, str, s, out f);
			
		}
		/// <summary>
		/// Passes null text and false to SetJSMode, so the control is built without button text;
		/// records come from ScriptNames and ReplayAsync, centered vertically.
		/// </summary>
		internal int ParsePath(FlexCel.Core.TClientAnchor picture, int length,  
			FlexCel.Core.ExcelFile shape, TSheet command, FlexCel.Core.TImageProperties line, string str, TContainerRecord s, out TClientData f)
		{
			TShapeContainer property = ReadInternal(s);
			TShapeOptionsRecord n1 = TShapeOptionsRecord.ScriptNames(DataReader.OutLevel, RefType, property);
			TObjRecordData m = TObjRecordData.ReplayAsync(ref  RefType.ImportLess, line);
			return SetJSMode(picture,  null, false, shape, command, line, property, n1, m, FlexCel.Core.TVFlxAlignment.center, str, s, out f);
	
		}
		/// <summary>
		/// Like ParsePath, but with AddUser and ShrinkCapacity records; the selection type v is
		/// stored in the object record's bgColor before SetJSMode assembles the control.
		/// </summary>
		internal int RegisterCache(FlexCel.Core.TClientAnchor picture,int length,  
			FlexCel.Core.ExcelFile shape, TSheet command, FlexCel.Core.TImageProperties line, string str, FlexCel.Core.TListBoxSelectionType v, TContainerRecord s, out TClientData f)
		{
			TShapeContainer property = ReadInternal(s);
			TShapeOptionsRecord n1 = TShapeOptionsRecord.AddUser(DataReader.OutLevel, RefType, property);
			TObjRecordData m = TObjRecordData.ShrinkCapacity(ref  RefType.ImportLess, line);
			m.bgColor = v;
			return SetJSMode(picture,  null, false, shape, command, line, property, n1, m, FlexCel.Core.TVFlxAlignment.center, str, s, out f);

		}
        /// <summary>
        /// Centered with button text, using SetupAsset and NumberConst records.
        /// </summary>
        internal int GenConstant(FlexCel.Core.TClientAnchor picture, FlexCel.Core.TRichString button,
            FlexCel.Core.ExcelFile shape, TSheet command, FlexCel.Core.TImageProperties line, string str, TContainerRecord s, out TClientData f)
        {
            TShapeContainer property = ReadInternal(s);
            TShapeOptionsRecord n1 = TShapeOptionsRecord.SetupAsset(DataReader.OutLevel, RefType, property);
            TObjRecordData m = TObjRecordData.NumberConst(ref RefType.ImportLess, line);
            return SetJSMode(picture, button, true, shape, command, line, property, n1, m, FlexCel.Core.TVFlxAlignment.center, str, s, out f);
        }
		/// <summary>
		/// Same sequence as GenConstant, but with ParseServers and BuildResults records.
		/// </summary>
		internal int EvaluateRules(FlexCel.Core.TClientAnchor picture, FlexCel.Core.TRichString button,  
			FlexCel.Core.ExcelFile shape, TSheet command, FlexCel.Core.TImageProperties line, string str, TContainerRecord s, out TClientData f)
		{
			TShapeContainer property = ReadInternal(s);
			TShapeOptionsRecord n1 = TShapeOptionsRecord.ParseServers(DataReader.OutLevel, RefType, property);
			TObjRecordData m = TObjRecordData.BuildResults(ref  RefType.ImportLess, line);
			return SetJSMode(picture,  button, true, shape, command, line, property, n1, m, FlexCel.Core.TVFlxAlignment.center, str, s, out f);	
		}
		/// <summary>
		/// No button text and centered; the options come from SetService and the object record from
		/// ValidateCookie.
		/// </summary>
		internal int GetCreator(FlexCel.Core.TClientAnchor picture,   
			FlexCel.Core.ExcelFile shape, TSheet command, FlexCel.Core.TImageProperties line, string str, TContainerRecord s, out TClientData f)
		{
			TShapeContainer property = ReadInternal(s);
			TShapeOptionsRecord n1 = TShapeOptionsRecord.SetService(DataReader.OutLevel, RefType, property);
			TObjRecordData m = TObjRecordData.ValidateCookie(ref  RefType.ImportLess, line);
			return SetJSMode(picture,  null, false, shape, command, line, property, n1, m, FlexCel.Core.TVFlxAlignment.center, str, s, out f);			
		}
		/// <summary>
		/// Shares SetService options with GetCreator and differs only in taking the object record
		/// from AsInt32Test.
		/// </summary>
		internal int TestPullAll(FlexCel.Core.TClientAnchor picture,   
			FlexCel.Core.ExcelFile shape, TSheet command, FlexCel.Core.TImageProperties line, string str, TContainerRecord s, out TClientData f)
		{
			TShapeContainer property = ReadInternal(s);
			TShapeOptionsRecord n1 = TShapeOptionsRecord.SetService(DataReader.OutLevel, RefType, property);
			TObjRecordData m = TObjRecordData.AsInt32Test(ref  RefType.ImportLess, line);
			return SetJSMode(picture,  null, false, shape, command, line, property, n1, m, FlexCel.Core.TVFlxAlignment.center, str, s, out f);			
		}
	}
}
