/*
 * Prepares a TableExecutor from formula text once, through BlackBranch, and evaluates it on
 * demand. The constructor makes sure the text starts with the formula start token and creates one
 * PathIsRelative. Both methods reuse that PathIsRelative and overwrite six of its fields before
 * each PageDown call.
 */
using System;
using System.Globalization;
using FlexCel.Core;

namespace FlexCel.Report
{
	internal class QueryWrapper
	{
		private TableExecutor DarkRed;
        private PathIsRelative Soap11;

        internal QueryWrapper(string ServiceType, ExcelFile Iterations, AddressOne HasProperties, FlexCelReport JobRunTime, TransformToSsa RegistrantName)
		{
			// Text without the start token gets it in front; null is left as is.
			if (ServiceType != null && !ServiceType.StartsWith(TFormulaMessages.TokenString(TFormulaToken.fmStartFormula), StringComparison.Ordinal)) ServiceType = TFormulaMessages.TokenString(TFormulaToken.fmStartFormula) + ServiceType;

			BlackBranch Comp = new BlackBranch(Iterations, ServiceType, HasProperties, JobRunTime, RegistrantName);
			Soap11 = new PathIsRelative(Iterations, Iterations.ActiveSheet, 0, 0, 0, 0, 0, 0, false);
			Comp.HeaderValueFor();
			DarkRed = Comp.ResetContext();
		}

		internal bool UpdateCurrent(int LogOnToolTip, int SubJoinQuery, int BirthdayDT, int ExternAlias, Utilities CreatedOnUtc, int SupportsMeta)
		{
			Soap11.Delete1 = LogOnToolTip;
			Soap11.Direction = SubJoinQuery;
			Soap11.ExternalTcp = BirthdayDT;
			Soap11.Conditionals = ExternAlias;
			Soap11.FindId = CreatedOnUtc;
			Soap11.IsGenerated = SupportsMeta;

			// Convert.ToBoolean with the current culture turns the result into a bool. A null
			// result gives false, and text other than True or False throws FormatException.
			return Convert.ToBoolean(DarkRed.PageDown(Soap11, new OrderValidator(), new FlexCel.Core.SafeModeResult()), CultureInfo.CurrentCulture);
        }

		internal object TestSetAll(int Shortened, int MaxLevel, int HasLayout, int ViewDispatcher, Utilities OpenConnection, int IsoDateLocal)
		{
			Soap11.Delete1 = Shortened;
			Soap11.Direction = MaxLevel;
			Soap11.ExternalTcp = HasLayout;
			Soap11.Conditionals = ViewDispatcher;
			Soap11.IsGenerated = IsoDateLocal;
			Soap11.FindId = OpenConnection;

			return DarkRed.PageDown(Soap11, new OrderValidator(), new FlexCel.Core.SafeModeResult());
		}
	}
}
