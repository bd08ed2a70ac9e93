/*
 * Collects content tags for one structure element and later writes, as a PDF array object, which
 * page each struct reference belongs to. AddContentTag gives AddEntries a callback that writes the
 * KName entry with structRef and the PgName entry from StructParent, then records the page in
 * Objs. ParsePath writes that array between GenericUri and AddReader and returns the number from
 * EditOpts.TestCount().
 */
using System;
using System.Collections.Generic;
using FlexCel.Pdf;
using FlexCel.Core;


namespace FlexCel.Pdf
{
    internal class Entity: FileParameter, IPdfPageTagger, IPdfTagger
    {
        int StructParent;
        List<int> Objs;
        public Entity(MethodExpr aDataStream, Notify aResources, Counted aParent, int StructParent): base(aDataStream, aResources, aParent)
        {
            this.StructParent = StructParent;
            Objs = new List<int>();
        }

        public void AddContentTag(int pageNo, int mcidRef, int structRef, string PageTag, string TagType)
        {
            AddEntries(pageNo, mcidRef, PageTag, TagType, delegate{ ScopeFixture.EnableShutdown(TableName, TPdfToken.KName, structRef);
            ScopeFixture.NotNullCheck(TableName, TPdfToken.PgName, SeatQuantity.GuessHintType(StructParent));});

            // Pads Objs with -1 up to structRef. For example, with Count 2 and structRef 4 this
            // adds indices 2, 3 and 4; index 4 then gets pageNo and 2 and 3 stay -1. A repeated
            // structRef overwrites the earlier page.
            for (int i = Objs.Count; i <= structRef; i++)
            {
                Objs.Add(-1);
            }
            Objs[structRef] = pageNo;
        }

        internal int ParsePath()
        {
            // Returns -1 and writes nothing when no tag was added.
            if (Objs.Count <= 0) return -1;

            int ret = EditOpts.TestCount();
            SeatQuantity.GenericUri(EditOpts, TableName, ret);
            QueueMessage.DivMod(TableName, PdbLine.CloseInternal(TPdfToken.OpenArray));
            foreach (var obj in Objs)
            {
                // Padding gaps are written as null tokens, so each array position still matches
                // its struct index.
                if (obj < 0)
                {
                    QueueMessage.TestAsGuid(TableName, PdbLine.CloseInternal(TPdfToken.NullText));
                }
                else
                {
                    SeatQuantity.SimpleLinq(TableName, obj);
                }
            }

            QueueMessage.TestAsGuid(TableName, PdbLine.CloseInternal(TPdfToken.CloseArray));
            SeatQuantity.AddReader(TableName);

            return ret;
        }
    }
}
