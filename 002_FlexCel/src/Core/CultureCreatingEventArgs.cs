using System;
using System.Globalization;

namespace FlexCel.Core
{
	/// <summary>
	/// Represents a method that will handle the FlexCelReport.CultureCreating an FlexCelCalcEngine.CultureCreating events.
	/// You can use this event handler to set properties on a CultureInfo when FlexCel creates it.
    /// This is useful when no "back to neutral" culture information exist. The event
    /// might set the number, date and time formatting for this culture. If the event
    /// is not set, a new CultureInfo created this way will have invariant culture units.
	/// </summary>
	/// <example>
    /// This example shows how to use the CultureCreating event in a FlexCelReport:
    /// <code>
    /// using FlexCel.Report;
    /// using FlexCel.Core;
	/// using System.Globalization;
	/// using System.Threading;
    ///
    /// void CultureCreatingHandler(CultureCreatingEventArgs e)
    /// {
	///		if (e.Culture.Name == "m-custom")
	///		{
	///		   e.Culture.DateTimeFormat.Calendar = new PersianCalendar();
    ///        e.Culture.DateTimeFormat.ShortDatePattern = "yyyy/MM/dd";
    ///        e.Culture.DateTimeFormat.LongDatePattern = "yyyy, MMMM d";
    ///        e.Culture.DateTimeFormat.YearMonthPattern = "yyyy, MMMM";
	///		}
    /// }
    ///
    /// try
    /// {
    ///   FlexCelReport fr = new FlexCelReport();
    ///   fr.CultureCreating += new CultureCreatingEventHandler(CultureCreatingHandler);
    ///   fr.Run(workbook, DateTime.Now);
    /// }
    /// finally
    /// {
	///	    FlexCelReport.CleanupReportCache();
    /// }
    /// </code>
	/// </example>
	public delegate void CultureCreatingEventHandler(CultureCreatingEventArgs e);
}
