namespace FlexCel.Core
{
	/// <summary>
	/// Counts cells, always taking two arguments.
	/// </summary>
	internal class PanoramaDemo: ProactiveModel
	{
		internal PanoramaDemo(LoggerCacheKey IMaximaClass, GtkExtensions provideHttp)
			: base(2, IMaximaClass, provideHttp)
		{
		}

		protected override void CustomIndex(double ThisPrefix, bool navigateBasePath, ref UnaryMutator attributeValue)
		{
			attributeValue.CommitSequence++;
		}

		protected override void GetPopReceipt(long postMessage, long BoardTypes, ref UnaryMutator appPoolTasks, SubModule2 IIsWebObject)
		{
			// When the criterion matches blanks, the cells the scan never visited are added. A
			// 30-cell range with 12 stored cells adds 18.
			if (IIsWebObject.FindOneById(null)) appPoolTasks.CommitSequence += (BoardTypes - postMessage);
		}

		protected override object WriteToSync(UnaryMutator dateCase)
		{
			return (double)dateCase.CommitSequence;
		}
	}
}
