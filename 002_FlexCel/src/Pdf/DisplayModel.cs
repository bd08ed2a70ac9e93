/*
 * Abstract base for entries that fetch an integer from SimpleMessage.GitLocalConfig only once,
 * cache it, return it from SafeConvert and pass it to ZoomTool.CreateAsync in FindApp.
 */
namespace FlexCel.Pdf
{
	internal abstract class DisplayModel: CaseStatement
	{
		internal DisplayModel()
		{
		}

		internal virtual int SafeConvert(PortFinder DbConnection, SimpleMessage IsFinal, bool LastUsedAt)
		{
			if (LastUsedAt)
				return -1;

			// -1 marks "not fetched yet", so later calls return the cached value even when given a
			// different IsFinal.
			if (CoreQueue < 0)
				CoreQueue = IsFinal.GitLocalConfig();
			return CoreQueue;
		}

		protected void FindApp(PortFinder Threads, SimpleMessage AsByteArray)
		{
			// Passes the cached CoreQueue, which is still -1 unless SafeConvert has already run
			// with LastUsedAt false.
			ZoomTool.CreateAsync(AsByteArray, Threads, CoreQueue);
			ResumeJob(Threads);
		}

		protected static void TryHandleRedo(PortFinder HasFiles, SimpleMessage LastReading)
		{
			ChooseNextTest(HasFiles);

			ZoomTool.TestFindModulo(HasFiles);
		}

		internal abstract void VisitListInit(PortFinder DisabledMode, SimpleMessage IsImport, TokenScope IsResuming);


		internal virtual void CreatePanels(PortFinder PaddingTop)
		{

		}

		int CoreQueue = -1;
	}
}
