/*
 * Report tags derive from Require. Each one validates its arguments against ReportTag keywords
 * when it is constructed, and reports bad input through FlxMessages.ThrowException. Later, its
 * SetStrictMode override copies the parsed settings into a shared BindResult, or acts directly on
 * the workbook or parser held there, before or after calling the base. BindResult is therefore the
 * mutable state that ties these tags together; InitializeVars resets only part of it. Two
 * case-insensitive dictionaries serve as lookup tables: one of cell values and one of database
 * parameters.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.Collections;
using System.Globalization;
using FlexCel.Core;
using FlexCel.Render;

namespace FlexCel.Report
{
	internal class ObjectId
	{
		internal int Width;
		internal int Height;
		internal int Color;

		internal ObjectId(int width, int height, int color)
		{
			Width = width;
			Height = height;
			Color = color;
		}	   
	}

	internal class GotoCase
	{
		internal int Ident;
		internal TFlxApplyFormat Clip;
		internal bool IsWeb;

		internal GotoCase(int ident, TFlxApplyFormat clip, bool isWeb)
		{
			Ident = ident;
			Clip = clip;
			IsWeb = isWeb;
		}
	}
}

#region TLowerInsensitiveDictionary
namespace FlexCel.Report
{
	/// <summary>
	/// Keys compare with OrdinalIgnoreCase, so "Name" and "NAME" are the same entry; Add with such
	/// a duplicate throws ArgumentException, while indexer assignment overwrites.
	/// </summary>
	internal sealed class PluginFinder: Dictionary<string, TOneCellValue>
	{
		public PluginFinder(): base(StringComparer.OrdinalIgnoreCase)
		{
		}
	}
}
#endregion

namespace FlexCel.Report
{
	internal class EventNumber
	{
		internal LeafVBClass Fly;
		internal PluginFinder Lookups;

		internal EventNumber(LeafVBClass fly, PluginFinder caseSensitive)
		{
			Fly = fly;
			Lookups = caseSensitive;		  
		}
	}
}

#region TDataRowHash
namespace FlexCel.Report
{
	/// <summary>
	/// Maps parameter names to IDbDataParameter objects without regard to case; enumerating yields
	/// the names only.
	/// </summary>
	internal class WindowsLive: IEnumerable<string>
	{
		Dictionary<string, System.Data.IDbDataParameter> Hash;
		internal WindowsLive()
		{
			Hash = new Dictionary<string, System.Data.IDbDataParameter> (StringComparer.OrdinalIgnoreCase);
		}

		#region Methods
		internal void FillCollection()
		{
			Hash.Clear();
		}

		/// <summary>
		/// Indexer assignment adds or replaces, so registering a name twice, even with different
		/// case, keeps the last parameter.
		/// </summary>
		internal void Rescale(string name, System.Data.IDbDataParameter dataRow)
		{
			Hash[name] = dataRow;
		}
		#endregion

		#region Properties
		/// <summary>
		/// A missing name is reported through FlxMessages.ThrowException with
		/// ErrSqlParameterNotFound and the requested name.
		/// </summary>
		internal System.Data.IDbDataParameter this[string field]
		{
			get 
			{
				System.Data.IDbDataParameter Result;
				if (!Hash.TryGetValue(field, out Result))
				{
					FlxMessages.ThrowException(FlxErr.ErrSqlParameterNotFound, field);                    
				}
				return Result;
			}
		}

		internal int Count
		{
			get
			{
				return Hash.Count;
			}
		}
		#endregion

		#region IEnumerable<string> Members
		/// <summary>
		/// Both enumerators walk the live key collection, so changing the dictionary during
		/// enumeration makes the enumerator throw InvalidOperationException.
		/// </summary>
		public IEnumerator<string> GetEnumerator()
		{
			return Hash.Keys.GetEnumerator();
		}
		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return Hash.Keys.GetEnumerator();
		}
		#endregion
	}
}
#endregion


namespace FlexCel.Report
{
	/// <summary>
	/// Per-run settings that tags write in SetStrictMode. The int fields set to -1 by
	/// InitializeVars mark a value as not supplied.
	/// </summary>
	internal class BindResult
	{		
		#region Fields
		internal int RefRow = 0;
		internal GotoCase SettingsProc = null;
		internal GotoCase DISENGAGE = null;
		internal object SCustomRenderers = null;
		internal TValueType RichObjectWrite = TValueType.Comment;
		internal int Handled = 0;
		internal int Instrumented = 0;
		internal Indexer HasAlphaChannel = null;
		internal WriteEvents CorrId = null;
		internal FloodTool LineAnchor = null;
		internal bool ArgLocals = false;
		internal bool RemovedPQ = false;
		internal CombinerFunc IsBootstrap = CombinerFunc.HmacSha256;
		internal WebApiConfig Grammar = null;
		internal JobDetailImpl MediaPlayer = null;
		internal int ImageWidth = -1;
		internal int Postfix = -1;
		internal ExcelFile RunningTime = null;
		internal ParserContext PARAMS = null;
		internal HttpParameter SelectColours = null;
		internal HttpParameter TestContextPath = null;

		#endregion

		#region constructor
		/// <summary>
		/// Because InitializeVars runs here, RefRow starts at -1 even though its field initializer
		/// says 0.
		/// </summary>
		internal BindResult()
		{
			InitializeVars();
			PARAMS = null;
			SelectColours=null;
			TestContextPath=null;
			RunningTime=null;
		}

		/// <summary>
		/// Chaining to this() runs InitializeVars first, then attaches the job detail.
		/// </summary>
		internal BindResult(JobDetailImpl pooSymb)
			: this()
		{
			MediaPlayer = pooSymb;
		}
		#endregion


		#region helpers
		/// <summary>
		/// Resets only the per-tag fields. CorrId, LineAnchor, ArgLocals, Grammar, MediaPlayer,
		/// RunningTime, PARAMS, SelectColours and TestContextPath keep their values.
		/// </summary>
		internal void InitializeVars()
		{
			ImageWidth = -1;
			Postfix = -1;
			RefRow = -1;
			SettingsProc = null;
			DISENGAGE = null;
			SCustomRenderers = null;
			RichObjectWrite = TValueType.Comment;
			Handled = 0;
			Instrumented = 0;
			HasAlphaChannel = null;
			RemovedPQ = false;
			IsBootstrap = CombinerFunc.HmacSha256;
		}
		#endregion
	}
}

namespace FlexCel.Report
{
	internal class OutputNode: Require
	{
		internal WriteEvents TheGraph;
		/// <summary>
		/// Private; instances come from CreateResponse, which parses and validates the arguments
		/// first.
		/// </summary>
		private OutputNode(string value, TOneCellValue parent, ParamProps imageAlign, ColType imageSize, TOneCellValue contextPath, TOneCellValue endElementCallback): base(value, TValueType.ImgPos, -1)
		{
			TheGraph = new WriteEvents(imageAlign, imageSize, contextPath, endElementCallback);
		}

		/// <summary>
		/// Null or blank gives the default. Otherwise the value must equal the top, center or
		/// bottom keyword exactly, ignoring case. No trim is applied, so " top " is rejected while
		/// "   " is accepted.
		/// </summary>
		private static ParamProps GetReportImagePosition(string value)
		{
			if (value == null || value.Trim().Length == 0)
			{
				return ParamProps.BitsPerDigit;
			}
			else if (string.Equals(value, ReportTag.StrAlignTop, StringComparison.OrdinalIgnoreCase))
			{
				return ParamProps.InlineNone;
			}
			else if (string.Equals(value, ReportTag.StrAlignCenter, StringComparison.OrdinalIgnoreCase))
			{
				return ParamProps.NoCodec;
			}
			else if (string.Equals(value, ReportTag.StrAlignBottom, StringComparison.OrdinalIgnoreCase))
			{
				return ParamProps.TagKey;
			}

			FlxMessages.ThrowException(FlxErr.ErrInvalidImgPosParameter, value, ReportTag.StrAlignTop, ReportTag.StrAlignCenter, ReportTag.StrAlignBottom);
			return ParamProps.BitsPerDigit;
		}

		/// <summary>
		/// Works like the vertical parser, but with the left, center and right keywords.
		/// </summary>
		private static ColType GetReportImagePositionAlign(string value)
		{
			if (value == null || value.Trim().Length == 0)
			{
				return ColType.WriteShort;
			}
			else if (string.Equals(value, ReportTag.StrAlignLeft, StringComparison.OrdinalIgnoreCase))
			{
				return ColType.Paused;
			}
			else if (string.Equals(value, ReportTag.StrAlignCenter, StringComparison.OrdinalIgnoreCase))
			{
				return ColType.OPTIONS;
			}
			else if (string.Equals(value, ReportTag.StrAlignRight, StringComparison.OrdinalIgnoreCase))
			{
				return ColType.CachedReads;
			}

			FlxMessages.ThrowException(FlxErr.ErrInvalidImgPosParameter, value, ReportTag.StrAlignLeft, ReportTag.StrAlignCenter, ReportTag.StrAlignRight);
			return ColType.WriteShort;
		}

		/// <summary>
		/// Delete6 splits the tag's arguments into four slots: vertical position, horizontal
		/// alignment and two expressions. Any slot left as TRichString.Null keeps its default. Each
		/// expression slot is resolved by MergeTo, then TestEnUs, and each has its own position
		/// variable so the two results stay independent.
		/// </summary>
		internal static OutputNode CreateResponse( ExcelFile xls, EventNumber localVariables, FieldSpec sheetParser, FlexCelReport parentReport, TOneCellValue parent, TRichString name, TRichString property)
		{
			ParamProps imagePosition = ParamProps.BitsPerDigit;
			ColType imageAlign = ColType.WriteShort;
			TOneCellValue contextPath = null;
			TOneCellValue imgClick = null;

			TRichString[] imageId = new TRichString[4];

			UrlEndpoints.Delete6(name, property, imageId, true);

			if (imageId[0] != TRichString.Null)
			{
				imagePosition = GetReportImagePosition(imageId[0].ToString());
			}

			if (imageId[1] != TRichString.Null)
			{
				imageAlign = GetReportImagePositionAlign(imageId[1].ToString());
			}

			int posOpened = -1;
			int posClosed = -1;

			if (imageId[2] != TRichString.Null)
			{
				contextPath = UrlEndpoints.TestEnUs(UrlEndpoints.MergeTo(xls, imageId[2], ref posOpened), xls, localVariables, posOpened, sheetParser, parentReport);
			}

			if (imageId[3] != TRichString.Null)
			{
				imgClick = UrlEndpoints.TestEnUs(UrlEndpoints.MergeTo(xls, imageId[3], ref posClosed), xls,  localVariables, posClosed, sheetParser, parentReport);
			}

			return new OutputNode(name.ToString(), parent, imagePosition, imageAlign, contextPath, imgClick);
		}

		/// <summary>
		/// Publishes the parsed image settings in CorrId before the base processing runs.
		/// </summary>
		protected override void SetStrictMode(int servVeryNice, int postHistorySched, int lastLine, int IOD, BindResult value)
		{
			value.CorrId = TheGraph;
			base.SetStrictMode(servVeryNice, postHistorySched, lastLine, IOD, value);
		}
	}
}

namespace FlexCel.Report
{
	/// <summary>
	/// Marks image deletion by setting ArgLocals, which InitializeVars does not clear.
	/// </summary>
	internal class SetDelegate : Require
	{
        internal SetDelegate(string value, TOneCellValue parent)
			: base(value, TValueType.ImgDelete, -1)
		{
		}

		protected override void SetStrictMode(int producerACutoff, int ConnectedCb, int SCNom, int DisplayHost, BindResult shouldWarn)
		{
			shouldWarn.ArgLocals = true;
			base.SetStrictMode(producerACutoff, ConnectedCb, SCNom, DisplayHost, shouldWarn);
		}
	}
}

namespace FlexCel.Report
{
	internal class CharacterClass : Require
	{
        private Model5 Range;
		internal CharacterClass(string value, TOneCellValue parent, Model5 range)
			: base(value, TValueType.DeleteCol, -1)
		{
			Range = range;
		}

		/// <summary>
		/// The range handed to OnEndClose starts one past the second argument, so 4 gives 5, and
		/// copies StartColor and CurrentKey from the stored range. Without a PARAMS parser, only
		/// the base runs.
		/// </summary>
		protected override void SetStrictMode(int upperVaultsPerInnerCell, int offsetVaultsPerInnerCell, int bookInnerFont, int originalWidth, BindResult gotoCell)
		{
			if (gotoCell.PARAMS != null)
			{
				Model5 NextRange = new Model5(offsetVaultsPerInnerCell + 1, Range.StartColor, Range.CurrentKey);
				gotoCell.PARAMS.OnEndClose(NextRange);
			}

			base.SetStrictMode(upperVaultsPerInnerCell, offsetVaultsPerInnerCell, bookInnerFont, originalWidth, gotoCell);
		}	
	}
}

namespace FlexCel.Report
{
	/// <summary>
	/// Parses a row or column size argument set: show, hide, autofit with limits, or a plain
	/// number.
	/// </summary>
	internal abstract class JsonContract: Require 
	{
		protected double OnContext = 0;
		protected int USEnglishLocaleID = 0;
		protected CommitInfo ReadyState;
		protected double EncodingFor = 0;
		protected double BeforeAlias = 0;
		protected AudienceScope PropertyMarkupEnd;
		protected TXlsCellRange TryField;

		#region Constuctors

		/// <summary>
		/// The first argument is required. Autofit also reads arguments one to four, so
		/// masterReport needs at least five entries in that case.
		/// </summary>
		internal JsonContract(string value, TOneCellValue parent, TValueType objectType, TRichString[] masterReport) 
			: base(value, objectType, -1)
		{
			double dblValue = 0;
			string tmpTuaHighWidth = masterReport[0].ToString().Trim();

			if (string.Equals(tmpTuaHighWidth, ReportTag.StrShow, StringComparison.OrdinalIgnoreCase))
			{
				PropertyMarkupEnd = AudienceScope.BytesToSkip;
				return;
			}

			if (string.Equals(tmpTuaHighWidth, ReportTag.StrHide, StringComparison.OrdinalIgnoreCase))
			{
				PropertyMarkupEnd = AudienceScope.ServerError;
				return;
			}

			if (string.Equals(tmpTuaHighWidth, ReportTag.StrAutofit, StringComparison.OrdinalIgnoreCase))
			{
				PropertyMarkupEnd = AudienceScope.TcpPortDefault;

				string tmpDefMaxWidth = masterReport[1].ToString().Trim();

				if (tmpDefMaxWidth != null && tmpDefMaxWidth.Length > 0)
				{
					if (XmlSerializer.EndOpenWrite(tmpDefMaxWidth, CultureInfo.InvariantCulture, out dblValue))
					{
						// Autofit's second argument is a percentage: "120" becomes 1.2. A plain
						// numeric width, handled below, is not scaled.
						OnContext = dblValue / 100.0;
					}
					else
					{
						FlxMessages.ThrowException(FlxErr.ErrInvalidRowColParameters2, tmpDefMaxWidth);
					}
				}
				else
				{
					OnContext = 0.0;
				}

				string tmpDefMinWidth = masterReport[2].ToString().Trim();

				if (tmpDefMinWidth != null && tmpDefMinWidth.Length > 0)
				{
					if (XmlSerializer.EndOpenWrite(tmpDefMinWidth, CultureInfo.InvariantCulture, out dblValue))
					{
						// Convert.ToInt32 rounds half to even, so "2.5" becomes 2.
						USEnglishLocaleID = Convert.ToInt32(dblValue);
					}
					else
					{
						FlxMessages.ThrowException(FlxErr.ErrInvalidRowColParameters3, tmpDefMinWidth);
					}
				}
				else
				{
					USEnglishLocaleID = 0;
				}

				// Both limit calls may overwrite ReadyState, so when both are keywords the fifth
				// argument wins. For example, DontShrink then DontGrow ends as NEButton. Traced
				// example: "Autofit","120","5","DontShrink","300" gives OnContext 1.2,
				// USEnglishLocaleID 5, ReadyState Lifted, EncodingFor 0 and BeforeAlias 300.
				ReadyState = CommitInfo.DefaultTarget;
				// The fourth and fifth arguments give the minimum and maximum sizes, or a
				// DontShrink/DontGrow keyword.
				XmlGroupEnd(masterReport[3].ToString().Trim(), ref ReadyState, out EncodingFor);
				XmlGroupEnd(masterReport[4].ToString().Trim(), ref ReadyState, out BeforeAlias);
				return;
			}

			//a numeric width.
			if (XmlSerializer.EndOpenWrite(tmpTuaHighWidth, CultureInfo.InvariantCulture, out dblValue))
			{
				// A bare number such as "15.5" is stored unchanged as OnContext 15.5.
				PropertyMarkupEnd = AudienceScope.ExcludeAll;
				OnContext = dblValue;
			}
			else
			{
				FlxMessages.ThrowException(FlxErr.ErrInvalidRowColParameters, tmpTuaHighWidth, ReportTag.StrShow, ReportTag.StrHide, ReportTag.StrAutofit);
			}
		}

		/// <summary>
		/// A keyword changes only the ref state and leaves the out value 0. A number sets the out
		/// value and leaves the state as it was. An empty string changes nothing. Any other text is
		/// reported with ErrInvalidRowColParameters4.
		/// </summary>
		private static void XmlGroupEnd(String recentXml, ref CommitInfo minWidth, out double maxWidth)
		{
			maxWidth = 0;
			if (string.Equals(recentXml, ReportTag.StrDontShrink, StringComparison.OrdinalIgnoreCase))
			{
				minWidth = CommitInfo.Lifted;
				return;
			}	
		
			if (string.Equals(recentXml, ReportTag.StrDontGrow, StringComparison.OrdinalIgnoreCase))
			{
				minWidth = CommitInfo.NEButton;
				return;
			}
		
			if (recentXml != null && recentXml.Length > 0)
		{
			double DblValue = 0;
				if (XmlSerializer.EndOpenWrite(recentXml, CultureInfo.InvariantCulture, out DblValue))
				{
					maxWidth = DblValue;
					return;
				}
				else
				{
					FlxMessages.ThrowException(FlxErr.ErrInvalidRowColParameters4, recentXml, ReportTag.StrDontShrink, ReportTag.StrDontGrow);
				}
			}
		}
		#endregion

		#region Methods
		/// <summary>
		/// Turns the keyword state into a -1 on one bound: NEButton clears BeforeAlias and Lifted
		/// clears EncodingFor. DefaultTarget leaves both bounds as parsed.
		/// </summary>
		protected void ReadAsDateTime(ExcelFile workbook)
		{
  
			switch (ReadyState)
			{
				case CommitInfo.NEButton:
					{						
						BeforeAlias = -1;
					}
					break;
				case CommitInfo.Lifted:
					{							
						EncodingFor = -1;
					}
					break;
			}
		}
		#endregion
	}
}

namespace FlexCel.Report
{
	internal class Snapshot : Require
	{
		private NamespaceEntry HandleMacroEvents;
		private bool APNoKeep;
		private double VersionControl;
		private int FixedAdjustment;
		private TAutofitMerged InitialContent;

		#region Constructors
		/// <summary>
		/// The on/off and keep arguments are mandatory; a null fails both keyword checks and is
		/// reported. "Off" leaves HandleMacroEvents at its default value.
		/// </summary>
		internal Snapshot(string value, TOneCellValue parent, string timerInterval, string suppressWarning, string orderNumber, string utilityProgram, string settingsFile)
			: base(value, TValueType.AutofitSettings, -1)
		{
			if (string.Equals(timerInterval, ReportTag.StrAutofitOn, StringComparison.OrdinalIgnoreCase))
			{
				HandleMacroEvents = NamespaceEntry.ReadyHandler;
			}
			else if (!string.Equals(timerInterval, ReportTag.StrAutofitOff, StringComparison.OrdinalIgnoreCase))
			{
				FlxMessages.ThrowException(FlxErr.ErrInvalidGlobalAutofit, timerInterval, ReportTag.StrAutofitOn, ReportTag.StrAutofitOff);
			}

			if (string.Equals(suppressWarning, ReportTag.StrKeepAutofit, StringComparison.OrdinalIgnoreCase))
			{
				APNoKeep = true;
			}
			else if (string.Equals(suppressWarning, ReportTag.StrDontKeepAutofit, StringComparison.OrdinalIgnoreCase))
			{
				APNoKeep = false;
			}
			else
			{
				FlxMessages.ThrowException(FlxErr.ErrInvalidGlobalAutofit, suppressWarning, ReportTag.StrKeepAutofit, ReportTag.StrDontKeepAutofit);
			}

			if (orderNumber == null || orderNumber.Length == 0)
			{
				VersionControl = 1.0;
			}
			else
			{
				double dblVal = 0;
				if (XmlSerializer.EndOpenWrite(orderNumber, CultureInfo.InvariantCulture, out dblVal))
				{
					// The adjustment is a percentage: "110" becomes 1.1. Empty means 1.0, so sizes
					// are left unscaled.
					VersionControl = dblVal / 100.0;
				}
				else
				{
					FlxMessages.ThrowException(FlxErr.ErrInvalidGlobalAdjustment, orderNumber);
				}
			}

			if (utilityProgram == null || utilityProgram.Length == 0)
			{
				FixedAdjustment = 0;
			}
			else
			{
				double dblVal = 0;
				if (XmlSerializer.EndOpenWrite(utilityProgram, CultureInfo.InvariantCulture, out dblVal))
				{
					FixedAdjustment = Convert.ToInt32(dblVal);
				}
				else
				{
					FlxMessages.ThrowException(FlxErr.ErrInvalidGlobalAdjustmentFixed, utilityProgram);
				}
			}

			// An empty mode means OnLastCell. None and Balanced are tested before the First and
			// Last prefix forms.
			if (settingsFile == null || settingsFile.Length == 0)
			{
				InitialContent = TAutofitMerged.OnLastCell;
				return;
			}
			else if (string.Equals(settingsFile, ReportTag.StrAutofitModeNone, StringComparison.OrdinalIgnoreCase))
			{
				InitialContent = TAutofitMerged.None;
				return;
			}
			else if (string.Equals(settingsFile, ReportTag.StrAutofitModeBalanced, StringComparison.OrdinalIgnoreCase))
			{
				InitialContent = TAutofitMerged.Balanced;
				return;
			}
			else if (!OnCollapsing(settingsFile, ReportTag.StrAutofitModeFirst, "+", TAutofitMerged.OnFirstCell, TAutofitMerged.OnSecondCell, TAutofitMerged.OnThirdCell, TAutofitMerged.OnFourthCell, TAutofitMerged.OnFifthCell))
			{
				if (!OnCollapsing(settingsFile, ReportTag.StrAutofitModeLast, "-", TAutofitMerged.OnLastCell, TAutofitMerged.OnLastCellMinusOne, TAutofitMerged.OnLastCellMinusTwo, TAutofitMerged.OnLastCellMinusThree, TAutofitMerged.OnLastCellMinusFour))
				{
					FlxMessages.ThrowException(FlxErr.ErrInvalidAutoFitMerged, settingsFile, ReportTag.StrAutofitModeFirst, ReportTag.StrAutofitModeLast, ReportTag.StrAutofitModeNone, ReportTag.StrAutofitModeBalanced);
				}
			}
		}

		/// <summary>
		/// Matches a prefix, ignoring case, followed by an optional signed index into suffix.
		/// "First" gives suffix[0]; "First+3" gives OnFourthCell; "Last-2" gives
		/// OnLastCellMinusTwo. An index outside 0 to 4, such as "First+5", is reported. The result
		/// is false only when the prefix does not match, which lets the caller try the next prefix.
		/// </summary>
		private bool OnCollapsing(string value, string parent, string opsvisible, params TAutofitMerged[] suffix)
		{
			if (!value.StartsWith(parent, StringComparison.OrdinalIgnoreCase))
				return false;

			string suffStr = value.Substring(parent.Length).Trim();
			if (suffStr.Length == 0)
			{
				InitialContent = suffix[0];
				return true;
			}

			// A prefix match with the wrong sign, such as "Lastx", is reported here instead of
			// falling through.
			if (!suffStr.StartsWith(opsvisible, StringComparison.Ordinal))
			{				
					FlxMessages.ThrowException(FlxErr.ErrInvalidAutoFitMerged, value, ReportTag.StrAutofitModeFirst, ReportTag.StrAutofitModeLast, ReportTag.StrAutofitModeNone, ReportTag.StrAutofitModeBalanced);
			}
			suffStr = suffStr.Substring(1);

			double dblVal;
			if (XmlSerializer.EndOpenWrite(suffStr, CultureInfo.InvariantCulture, out dblVal))
			{
				// Fractions are rounded, so "+1.5" selects index 2.
				int idx = Convert.ToInt32(dblVal);
				if (idx < 0 || idx >= suffix.Length)
					FlxMessages.ThrowException(FlxErr.ErrInvalidAutoFitMerged, value, ReportTag.StrAutofitModeFirst, ReportTag.StrAutofitModeLast, ReportTag.StrAutofitModeNone, ReportTag.StrAutofitModeBalanced);

				InitialContent = suffix[idx];
				return true;
			}
			FlxMessages.ThrowException(FlxErr.ErrInvalidAutoFitMerged, value, ReportTag.StrAutofitModeFirst, ReportTag.StrAutofitModeLast, ReportTag.StrAutofitModeNone, ReportTag.StrAutofitModeBalanced);
			return false;
		}
		#endregion

		#region protected

		/// <summary>
		/// The base runs first. The five settings are then copied into Grammar, and nothing is
		/// copied when Grammar is null.
		/// </summary>
		protected override void SetStrictMode(int servEmpty, int PPPow, int servNull, int controlCount, BindResult prevValue)
		{
			base.SetStrictMode(servEmpty, PPPow, servNull, controlCount, prevValue);

			if (prevValue.Grammar != null)
			{
				prevValue.Grammar.MacroRecorder = HandleMacroEvents;
				prevValue.Grammar.SpySettings = VersionControl;
				prevValue.Grammar.FnDo2 = FixedAdjustment;
				prevValue.Grammar.MaxJsonLength = APNoKeep;
				prevValue.Grammar.ValueSize = InitialContent;
			}
		}
		#endregion
	}
}

namespace FlexCel.Report
{
	internal class MemberLookup: Require
	{
		internal MemberLookup(string value, TOneCellValue parent)
			: base(value, TValueType.HPageBreak, -1)
		{
		}

		protected override void SetStrictMode(int PPPow, int PPPowValue, int servNull, int nullException, BindResult prevValue)
		{
			if (prevValue.RunningTime != null)
			{
				// The break row is the first argument plus one plus the third, so 10 and 2 give
				// 13. Nothing happens without a workbook.
				prevValue.RunningTime.InsertHPageBreak(PPPow+1+servNull, true);
			}
			
			base.SetStrictMode(PPPow, PPPowValue, servNull, nullException, prevValue);
		}
	}
}

namespace FlexCel.Report
{
	internal class GoodSource : Require
	{
		private int ItemId;
		private int Dispatcher;

		#region constructors
		internal GoodSource(string value, TOneCellValue parent, string percent, string pageScale)
			: base(value, TValueType.AutoPageBreaks, -1)
		{
			// Defaults are 20 for the percent and 95 for the page scale.
			Dispatcher = Sanity1(percent, 20, FlxErr.ErrInvalidAutoPageBreaksPercent);
			ItemId = Sanity1(pageScale, 95, FlxErr.ErrInvalidAutoPageBreaksPageScale);
		}
		/// <summary>
		/// An empty string yields the default. Numbers are truncated by the int cast, so "50.9"
		/// gives 50, and "-0.5" gives 0, which passes. Results outside 0 to 100, or text that fails
		/// to parse, are reported with the caller's error.
		/// </summary>
		private static int Sanity1(string value, int defaultVal, FlxErr err)
		{
			int retVal = -1;
			if (value == null || value.Length == 0)
			{
				retVal = defaultVal;
			}
			else
			{
				double dblVal = 0;
				if (XmlSerializer.EndOpenWrite(value, CultureInfo.InvariantCulture, out dblVal))
				{
					retVal = (int)dblVal;
				}
				else
				{
					FlxMessages.ThrowException(err, value);
				}
			}

			if (retVal < 0 || retVal > 100)
			{
				FlxMessages.ThrowException(err, value);
			}
			return retVal;
		}

		/// <summary>
		/// With no arguments both defaults apply. With one, only the percent is set. With more than
		/// two, ErrTooMuchArgs is reported.
		/// </summary>
		internal static GoodSource ReceiveMessage(TRichString value, TOneCellValue parent, TRichString name)
		{
			List<TRichString> Val = new List<TRichString>();
			UrlEndpoints.GDCTest2(value, name, Val);
			string Arg0 = null;
			string Arg1 = null;

			if (Val.Count > 2)
			{
				FlxMessages.ThrowException(FlxErr.ErrTooMuchArgs, value);
			}
			else if (Val.Count == 2)
			{
				Arg0 = Val[0].ToString();
				Arg1 = Val[1].ToString();
			}
			else if (Val.Count == 1)
			{
				Arg0 = Val[0].ToString();
			}
			return new GoodSource(value.ToString(), parent, Arg0, Arg1);
		}
		#endregion

		protected override void SetStrictMode(int bottomConnector, int vaultsLocation, int servNull, int relativeVaultNum, BindResult maxParams)
		{
			base.SetStrictMode(bottomConnector, vaultsLocation, servNull, relativeVaultNum, maxParams);
			// These overwrite the -1 left by InitializeVars, after the base has run.
			maxParams.ImageWidth = Dispatcher;
			maxParams.Postfix = ItemId;
		}
	}
}
