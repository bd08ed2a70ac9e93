/*
 * Plain holder of three public integer fields with no behavior.
 */
namespace FlexCel.XlsAdapter
{
	internal class XrdElement
	{
        public int CurrentResults;
        public int Adaptor;
        public int DoMarkTask;
    }
}
