using System;
using FlexCel.Core;

namespace FlexCel.Report
{
    /// <summary>
    /// A class passed to <see cref="FlexCelReport.CustomizeChart">CustomizeChart event</see>, containing information about the data inside the chart.
    /// </summary>
    public class CustomizeChartEventArgs: EventArgs
    {
        /// <summary>
        /// Held but not owned; this class never disposes the file or the chart.
        /// </summary>
        [Borrower]
        private readonly ExcelFile aExcelFile;
        [Borrower]
        private readonly ExcelChart aChart;
        private readonly string aChartName;


        /// <summary>
        /// Creates a new instance of this class.
        /// </summary>
        public CustomizeChartEventArgs(ExcelFile aExcelFile, ExcelChart aChart, string aChartName)
        {
            this.aExcelFile = aExcelFile;
            this.aChart = aChart;
            this.aChartName = aChartName;
        }

        /// <summary>
        /// Excel File where the chart is. The file can be modified, but if moved crazy things will happen. Use this property to change the fonts in the chart for example.
        /// </summary>
        public ExcelFile File
        {
            // Handlers may edit the file, but moving the chart can break the report later.
            get{return aExcelFile;}
        }

        /// <summary>
        /// Chart that will be customized. Use this object to change the data ranges used in the chart.
        /// </summary>
        public ExcelChart Chart
        {
            get{return aChart;}       
        }

        /// <summary>
        /// The name of the chart the user is getting information about. If the chart was defined inside a master band, this name will report the correct information for each chart in that band.
        /// </summary>
        public string ChartName
        {
            // Inside a master band each chart copy gets its own name, so handlers can tell the
            // copies apart.
            get {return aChartName;}
        }
    }
}
