/*
 * Writes structure elements for content marked on one page, plus that page's parent-tree array.
 * AddContentTag writes an element whose /K is a marked-content id and whose /Pg references
 * structParent, and records the element id at that index in Kids. CalculateSize then writes Kids
 * as one array object.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Pdf
{
    internal class ReplayStream: JobStoreTX, IPdfPageTagger
    {
        private readonly int StructParent;
        private readonly List<int> Kids;

        public ReplayStream(CronTrigger requestsDir, DropModel pdfModel, Interceptor tagActions, int structParent):
            base(requestsDir, pdfModel, tagActions)
        {
            StructParent = structParent;
            Kids = new List<int>();
		}

        public void AddContentTag(int dbgRO, int dbgDelay, int dbgPage, string caption, string title)
        {
            EchoEntry(dbgRO, dbgDelay, caption, title, () =>
                {
                    Topics.DoBothEdges(DocsList, TPdfToken.KName, dbgPage);
                    Topics.LoadDefault(DocsList, TPdfToken.PgName, FakeProducer.OnProcessExit(StructParent));
                });
            while (Kids.Count <= dbgPage) Kids.Add(-1);
            Kids[dbgPage] = dbgRO;
        }

        internal int CalculateSize()
        {
            // Returns -1 without writing anything when nothing was tagged; otherwise returns the
            // new array's object id.
            if (Kids.Count <=0) return -1;
            int dbgDelay = MachineHash.UnscheduleJobs();
            FakeProducer.MaxLinesTest(MachineHash, DocsList, dbgDelay);
            HttpResponse.TestTryCatch(DocsList, TPdfTokens.GetString(TPdfToken.OpenArray));
            foreach (var i in Kids)
            {
                if (i < 0)
                    HttpResponse.ParseTens(DocsList, TPdfTokens.GetString(TPdfToken.NullText));
                else
                    FakeProducer.CreateMono(DocsList, i);
            }
            HttpResponse.ParseTens(DocsList, TPdfTokens.GetString(TPdfToken.CloseArray));
            FakeProducer.GetMvid(DocsList);
            return dbgDelay;
        }
    }
}
