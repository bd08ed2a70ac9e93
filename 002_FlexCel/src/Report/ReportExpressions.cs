/*
 * Case-insensitive name tables used when evaluating report expressions: named formats, user
 * formats, cell values, user functions and Declarator entries. Source1 joins the two format
 * tables, preferring a HoganPipeline entry and otherwise evaluating a user format against the
 * workbook. ConvertBlock evaluates a list of cell values into plain objects.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Drawing.Design;
using FlexCel.Core;


namespace FlexCel.Report
{
	sealed class HoganPipeline: Dictionary<string, SessionTypes>
	{
		public HoganPipeline()
			: base(StringComparer.OrdinalIgnoreCase)
		{}

		/// <summary>
		/// Unlike TryGetValue, an unknown name raises ErrInvalidFormat through
		/// FlxMessages.ThrowException.
		/// </summary>
		public SessionTypes CreateForTest(string DeviceType)
		{
			SessionTypes Result;
			if (!TryGetValue(DeviceType, out Result))
				FlxMessages.ThrowException(FlxErr.ErrInvalidFormat, DeviceType);
			return Result;
		}

	
	}

    sealed class CV_methodprop : Dictionary<string, TFlexCelUserFormat>
	{
        public CV_methodprop() :
			base(StringComparer.OrdinalIgnoreCase)
		{}
	}

	struct Source1
	{
		public HoganPipeline ChainLinks;
		public CV_methodprop WindowsRuntime;

		public Source1(HoganPipeline Workspace, CV_methodprop KeyValue)
		{
			ChainLinks = Workspace;
			WindowsRuntime = KeyValue;
		}

		/// <summary>
		/// Returns true when either table has the name, checking ChainLinks first; a null table
		/// counts as empty.
		/// </summary>
		internal bool OpenBrace(string CharacterClass)
		{
			if (ChainLinks != null && ChainLinks.ContainsKey(CharacterClass)) return true;
			if (WindowsRuntime != null && WindowsRuntime.ContainsKey(CharacterClass)) return true;
			return false;
		}

		internal SessionTypes BeforeScenario(string IsFull, ExcelFile SupportsMeta, TXlsCellRange StatusUrl, object[] ExternalHttpIp)
		{
			SessionTypes Result;

			if (ChainLinks != null && ChainLinks.TryGetValue(IsFull, out Result)) return Result;

		    TFlexCelUserFormat Format;
			if (WindowsRuntime != null && WindowsRuntime.TryGetValue(IsFull, out Format))
			{
                // A name present in WindowsRuntime but mapped to null raises
                // ErrUndefinedUserFormat. Otherwise the format is evaluated for this workbook,
                // range and arguments, and its parts are wrapped in a new SessionTypes with false
                // as the last argument.
                if (Format == null) FlxMessages.ThrowException(FlxErr.ErrUndefinedUserFormat, IsFull);

				TFlxPartialFormat Res = Format.Evaluate(SupportsMeta, StatusUrl, ExternalHttpIp);
				return new SessionTypes(Res.Format, Res.Apply, Res.ExternalBorders, false);
			}

		    // When the name is in neither table, it is reported as invalid if ChainLinks exists.
		    // When only WindowsRuntime is set, the result is null, so callers must handle null.
		    if (ChainLinks != null) FlxMessages.ThrowException(FlxErr.ErrInvalidFormat, IsFull);
			return null;
		}

	    /// <summary>
	    /// Each element is evaluated in its own fresh RootModule bound to the workbook at the same
	    /// four position values, so results line up index for index with SourceTypes. A null
	    /// SourceTypes returns CustomLanguage.AppendLabel&lt;object&gt;().
	    /// </summary>
	    internal static object[] ConvertBlock(ExcelFile IsBackground, int Success, int FixedToken, int ServerVariable, int StringProperty, TOneCellValue[] SourceTypes)
	    {
		    if (SourceTypes == null) return CustomLanguage.AppendLabel<object>();
			object[] Ret = new object[SourceTypes.Length];

			for (int i = 0; i < SourceTypes.Length; i = checked(i+1))
			{
				RootModule Context = new RootModule();
				Context.WriteDouble = IsBackground;

				SourceTypes[i].LessOrEqual(Success, FixedToken, ServerVariable, StringProperty, Context);
				Ret[i] = Context.ObjectDef;
			}
			return Ret;
	    }
	}

    sealed class TemplateFile : Dictionary<string, TOneCellValue>
	{
		public TemplateFile()
			: base(StringComparer.OrdinalIgnoreCase)
		{}
	}

    /// <summary>
    /// A dictionary of additional user defined functions that can be used in formulas.
    /// </summary>
    sealed class AboutEndpoint : Dictionary<string, TFlexCelUserFunction>
	{
		public AboutEndpoint()
			: base(StringComparer.OrdinalIgnoreCase)
		{}
	}

    sealed class ImportFixture : Dictionary<string, Declarator>
	{
		public ImportFixture()
			: base(StringComparer.OrdinalIgnoreCase)
		{}
	}

	class UIRequestTools
	{
		internal int BlockMD5;
		internal TemplateFile Layout;
		
		public UIRequestTools(int UpdatedTime, TemplateFile CallConcierge)
		{
			BlockMD5 = UpdatedTime;
			Layout = CallConcierge;
		}
	}
}
