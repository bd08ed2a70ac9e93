/*
 * Counts matching cells, numeric or not; the constructor fixes the argument count at two, and the
 * result is Count as a double.
 */
namespace FlexCel.Core
{
	internal class PanoramaDemo: ProactiveModel
	{
		internal PanoramaDemo(TParsedTokenKind IMaximaClass, TFunctionAndCache provideHttp)
			: base(2, IMaximaClass, provideHttp)
		{
		}

		protected override void ClearRules(double ThisPrefix, bool navigateBasePath, ref TValueAndCount attributeValue)
		{
			attributeValue.Count++;
		}

		protected override void GetPopReceipt(long postMessage, long BoardTypes, ref TValueAndCount appPoolTasks, SpecBaseBase IIsWebObject)
		{
			// Empty cells never reach ClearRules, so when the criterion accepts an empty cell the
			// unvisited ones are added: 10 cells with 4 visited adds 6.
			if (IIsWebObject.FindOneById(null)) appPoolTasks.Count += (BoardTypes - postMessage);
		}

		protected override object WriteToSync(TValueAndCount dateCase)
		{
			return (double)dateCase.Count;
		}
	}
}
