using System;

using System.Text.RegularExpressions;
#if MONOTOUCH
using CGPoint = MonoTouch.CoreGraphics.CGPoint;
using CGSize = MonoTouch.CoreGraphics.CGSize;
using CGRect = MonoTouch.CoreGraphics.CGRect;
#elif OPENTOUCH
using CGFloat = System.Single;
using CGPoint = MonoTouch.CoreGraphics.CGPoint;
using CGSize = MonoTouch.CoreGraphics.CGSize;
using CGRect = MonoTouch.CoreGraphics.CGRect;
#endif
#if WINDOWS_UWP
using CGPoint = FlexCel.Render.FlxPoint;
using CGSize = FlexCel.Render.FlxSize;
using CGRect = FlexCel.Render.FlxRectangle;
#endif

namespace FlexCel.Report
{
	internal class InstallOption: TemplateFile
	{
        internal Regex DaysName;
        internal TOneCellValue MdFamORAssem;
        internal TOneCellValue ShowScheduled;


        internal InstallOption(string ReturnToken, TOneCellValue XOffset, string InitLocals, RegexOptions Operator, TOneCellValue ContainerName, TOneCellValue ToPath)
            : base(ReturnToken, TValueType.Regex, -1)
		{
            DaysName = new Regex(InitLocals, Operator);
            MdFamORAssem = ContainerName;
            ShowScheduled = ToPath;
		}

        internal static InstallOption GetFooterBytes(FlexCel.Core.ExcelFile StartingFrom, TextAnchorNode AllowedMethods, int BeginRegex, HostControl TextViewState, FlexCelReport ButtonWidget,
            TOneCellValue ParentElement, FlexCel.Core.TRichString LastAccessDate, FlexCel.Core.TRichString AsOfUtc)
        {
            System.Collections.Generic.List<FlexCel.Core.TRichString> Params = new System.Collections.Generic.List<FlexCel.Core.TRichString>();
            ProgressDialog.Combinator(LastAccessDate, AsOfUtc, Params);
            if (Params.Count < 3) FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrMissingArgs, LastAccessDate.ToString());
            if (Params.Count > 4) FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrTooMuchArgs, LastAccessDate.ToString());

            string Pattern = FlexCel.Core.CascadeMode.GetBase(ProgressDialog.TryHandlePaste(StartingFrom, Params[1], ref BeginRegex));

            System.Text.RegularExpressions.RegexOptions RegExOptions = System.Text.RegularExpressions.RegexOptions.None;
            int e = -1;
            TOneCellValue scalar = ProgressDialog.AssertPoint(ProgressDialog.TryHandlePaste(StartingFrom, Params[2], ref e), StartingFrom, AllowedMethods, e, TextViewState, ButtonWidget);
            TOneCellValue ShowName = null;
            e = -1;
            if (Params.Count > 3)
                ShowName = ProgressDialog.AssertPoint(ProgressDialog.TryHandlePaste(StartingFrom, Params[3], ref e), StartingFrom, AllowedMethods, e, TextViewState, ButtonWidget);

            string ro = Params[0].ToString(System.Globalization.CultureInfo.CurrentCulture).Trim();
            if (ro == "1") RegExOptions |= System.Text.RegularExpressions.RegexOptions.IgnoreCase;
            else
                if (ro != "0") FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrInvalidValue, FlexCel.Core.FlxParam.IgnoreCase.ToString(), ro, 0, 1);

            return new InstallOption(LastAccessDate.ToString(), ParentElement, Pattern, RegExOptions, scalar, ShowName);
        }

        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing)
                {
                    if (MdFamORAssem != null) MdFamORAssem.Dispose();
                    if (ShowScheduled != null) ShowScheduled.Dispose();
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }

        protected override void WriteMinKey(int RowNr, int ColNr, int RowCount, int ColCount, PluginLoader text)
        {
            string NewText = null;

            PluginLoader withRowCol = new PluginLoader(text.Criteria);
            MdFamORAssem.GetUnchecked(RowNr, ColNr, RowCount, ColCount, withRowCol);

            if (ShowScheduled != null)
            {
                PluginLoader DoOnlySpecifiedRows = new PluginLoader(text.Criteria);
                ShowScheduled.GetUnchecked(RowNr, ColNr, RowCount, ColCount, DoOnlySpecifiedRows);

                NewText = DaysName.Replace(FlexCel.Core.CascadeMode.GetBase(withRowCol.LazyGrid), FlexCel.Core.CascadeMode.GetBase(DoOnlySpecifiedRows.LazyGrid));
            }
            else
            {
                NewText = DaysName.Match(FlexCel.Core.CascadeMode.GetBase(withRowCol.LazyGrid)) + string.Empty;
            }

            text.LazyGrid = NewText;
            text.Label5 = InferredTypes;
        }
	}
}
