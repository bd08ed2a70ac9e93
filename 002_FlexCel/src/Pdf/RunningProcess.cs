/*
 * Runs the lookups listed under each tag of a ChainPredicate over its values. RunningProcess keeps
 * the shared tables: AppVirtualPath maps a tag to indices into Deserialize, and each TokenElement
 * there holds rules that are tried in order. For every index, CV_SourceFile walks the values with
 * one of two cursor loops on ChainPredicate, and at each stop the first rule that reports a match
 * wins.
 */
namespace FlexCel.Pdf
{
    using FlexCel.Core;
    using Styles;
    using PDFv14;

    internal abstract class RunningProcess
    {
        public ErrorViewModel UndoGroup = new ErrorViewModel();
        public SystemMetadata AppVirtualPath = new SystemMetadata();
        public ArrayCreation Deserialize = new ArrayCreation();
    }

    internal class CV_SourceFile: RunningProcess
	{
        internal void GetValidTypes(ChainPredicate DateTimeNull, NullHttp LuisResult)
		{
            NameStyle[] NextOp = DateTimeNull.OpenRecent;
            if (NextOp == null || NextOp.Length == 0) return; //This should never happen
            for (int i = 0; i < NextOp.Length; i++)
            {
                ushort[] selectNodes = AppVirtualPath.TryInsertData(NextOp[i]);
                if (selectNodes != null)
                {
                    for (int j = 0; j < selectNodes.Length; j++)
                    {
                        TokenElement s2 = Deserialize[selectNodes[j]];
                        // Entries with MinPosition 8 use the DisposeAll/GetTodoHtml/ParseOption
                        // loop; all others use the CheckIsFaulted/SetJMC/GoToFile1 loop.
                        if (s2.ThrowProtocol(true))
                        {
                            DateTimeNull.DisposeAll();
                            while (DateTimeNull.GetTodoHtml())
                            {
                                for (int k = 0; k < s2.OpenCurlyBrace.Length; k++)
                                {
                                    CV_int s3 = s2.OpenCurlyBrace[k];
                                    // Stops at the first rule that reports a match, so later rules
                                    // don't act on the same stop; slots left null are passed over.
                                    if (s3 != null && s3.SetLoadedEvent(DateTimeNull, Deserialize, 0, LuisResult, s2.CacheFolder)) break;
                                }
                                // Advances after each stop, whether a rule matched or not.
                                DateTimeNull.ParseOption();
                            }
                        }
                        else
                        {
                            DateTimeNull.CheckIsFaulted();
                            while (DateTimeNull.SetJMC())
                            {
                                for (int k = 0; k < s2.OpenCurlyBrace.Length; k++)
                                {
                                    CV_int s3 = s2.OpenCurlyBrace[k];
                                    if (s3 != null && s3.SetLoadedEvent(DateTimeNull, Deserialize, 0, LuisResult, s2.CacheFolder)) break;
                                }
                                DateTimeNull.GoToFile1();
                            }
                        }
                    }
                }
            }
        }

    }

}
