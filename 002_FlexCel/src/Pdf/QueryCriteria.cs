/*
 * Collects and writes the tags of one sheet on a page. UpdateAll records content items, and
 * UpdateRules counts table cells per row, requiring consecutive marked-content ids. ConvertText
 * writes a TD element for each cell and registers each row's cells with the sheet's table. It then
 * writes the content items under the sheet element and adds their ids to the sheet's kids as one
 * run.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Pdf
{
    internal class QueryCriteria
    {
        private readonly List<FieldBase> PowerAssign = new List<FieldBase>();
        private readonly List <int> LogEnabled = new List<int>();
        private int WasDragged = -1;
        private int ForKeywordRole = -1;
        private int Typearg = 0;


        internal void UpdateAll(int DatetimeV2, string Protection, UpdateResult ThrowToken)
        {
            PowerAssign.Add(new FieldBase(DatetimeV2, Protection, ThrowToken));
        }


        internal void UpdateRules(int IsNestedPublic, int AreChanged, int BoolPrimitiveN)
        {
            // The first cell fixes the base id and the first row. Later cells must continue the
            // ids without gaps and may not lie above that row, or ErrInternal is thrown.
            if (Typearg == 0)
            {
                ForKeywordRole = BoolPrimitiveN;
                WasDragged = IsNestedPublic;
            }
            else
            {
                if (checked(ForKeywordRole + Typearg) != BoolPrimitiveN) FlxMessages.ThrowException(FlxErr.ErrInternal);
                if (IsNestedPublic < WasDragged) FlxMessages.ThrowException(FlxErr.ErrInternal);
            }
            checked {Typearg++; }
            // Example: cells (row 5, id 10), (5, 11) and (7, 12) give WasDragged 5, ForKeywordRole
            // 10, LogEnabled [2, 0, 1] and Typearg 3.
            for (int i = LogEnabled.Count; i <= checked(IsNestedPublic - WasDragged) ; i++) LogEnabled.Add(0);
            LogEnabled[IsNestedPublic - WasDragged] ++;
        }

        internal void ConvertText(ConstantCast QuitMenuItem, IPdfPageTagger NumJobsFired)
        {
            int dbgRO;
            if (QuitMenuItem.Permanant)
            {
                //ColumnTR
                int dbgColR = NumJobsFired.GetObjectIds(Typearg);

                //Cells
                int g = 0;
                for (int j = 0; j < LogEnabled.Count; j++)
                {
                    checked
                    {
                        QuitMenuItem.GetFakePeoples(dbgColR + g, WasDragged + j, LogEnabled[j]);
                    }

                    //Cell(TD)
                    for (int i = 0; i < LogEnabled[j]; i++)
                    {
                        checked
                        {
                            // The parent is row element SatFactor + row - 1. The cell's object id
                            // and its marked-content id share the offset g, so in the example ids
                            // dbgColR to dbgColR + 2 wrap contents 10 to 12.
                            NumJobsFired.AddContentTag(dbgColR + g, QuitMenuItem.DelayBind() + WasDragged - 1 + j, ForKeywordRole + g, "TD", null);
                        }
                        g++;
                    }
                }
            }
            dbgRO = NumJobsFired.GetObjectIds(PowerAssign.Count);

            for (int i = 0; i < PowerAssign.Count; i++)
            {
                NumJobsFired.AddContentTag(dbgRO + i, QuitMenuItem.InnerIndent, PowerAssign[i].ColumnExtract, PowerAssign[i].SmtpUserName, PowerAssign[i].LogPath);
            }

            QuitMenuItem.EnsureBuffers(new TObjectIdRun(dbgRO, PowerAssign.Count));
        }

    }
}
