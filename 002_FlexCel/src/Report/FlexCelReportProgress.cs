namespace FlexCel.Report
{
	/// <summary>
	/// Gives information about special phases the report is going thru.
	/// </summary>
	public class FlexCelReportProgress
	{
		/// <summary>
		/// Each field is volatile so another thread sees the latest write, but the three are set
		/// separately and may not match one another.
		/// </summary>
		volatile FlexCelReportProgressPhase phase;
		volatile int counter;
		volatile int sheet;

		internal FlexCelReportProgress()
		{
			Clear();
		}

		/// <summary>
		/// Returns to the state before a run: NotRunning, with counter and sheet at zero.
		/// </summary>
		internal void Clear()
		{
			phase = FlexCelReportProgressPhase.NotRunning;
			counter = 0;
			sheet = 0;
		}

		internal void SetPhase(FlexCelReportProgressPhase aPhase)
		{
			phase = aPhase;
		}

		internal void SetCounter(int aCounter)
		{
			counter = aCounter;
		}

		internal void SetSheet(int aSheet)
		{
			sheet = aSheet;
		}

		/// <summary>
		/// Current phase of the report.
		/// </summary>
		public FlexCelReportProgressPhase Phase
		{
			get { return phase; }
		}

		/// <summary>
		/// For long running loops, it returns the step we are in.
		/// </summary>
		public int Counter
		{
			get { return counter; }
		}

		/// <summary>
		/// Contains the index of the sheet being processed.
		/// </summary>
		public int Sheet
		{
			get { return sheet; }
		}
	}
}
