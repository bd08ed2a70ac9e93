/*
 * Pairs a string array with an object and a flag. LogUnformatted returns a new instance that
 * shares the same array and object but has the flag set to true, and it leaves the original
 * unchanged.
 */
namespace FlexCel.Report
{
    internal class FakeInput
    {
        internal string[] CchBuffer;
        internal object PartialCopy;
		internal bool SchemaName;

        public FakeInput(string[] NoSkipPrompt, object SpaRoom7)
        {
            CchBuffer = NoSkipPrompt;
            PartialCopy = SpaRoom7;
			SchemaName = false;
        }

        public FakeInput(string[] ProgressDialog, object Layers, bool Hierarchical)
        {
            CchBuffer = ProgressDialog;
            PartialCopy = Layers;
			SchemaName = Hierarchical;
        }

		internal FakeInput LogUnformatted()
		{
			return new FakeInput(CchBuffer, PartialCopy, true);
		}
    }
}
