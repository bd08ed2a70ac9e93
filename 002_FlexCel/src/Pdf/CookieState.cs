/*
 * Replaces the item at position 0 with a per-index value, but only when the items around it match
 * stored context. ThrowProtocol first looks up position 0 in Scanned, then OnSend checks the items
 * before it against Complete and the items after it against Oauth2ScopeBox. Only when both match
 * does FindHomeChain write ControlCTrap[index] at position 0. AnimateShow, DependsOnMsSql and
 * Verify must size the arrays before the matching setters fill them.
 */
using System;

using FlexCel.Core;

using FlexCel.Pdf;



namespace FlexCel.Pdf

{



    internal class CookieState : DTOObject

    {



        /// <summary>
        /// Context matched backward: entry 0 is checked against the first unskipped item before
        /// position 0, entry 1 against the next one further back.
        /// </summary>
        private EventResult[] Complete;
        /// <summary>
        /// Context matched forward from position 1, in the same order.
        /// </summary>
        private EventResult[] Oauth2ScopeBox;
        /// <summary>
        /// Replacement value per Scanned index.
        /// </summary>
        private UInt16[] ControlCTrap;
        internal void AnimateShow(int Passives)
        {
            Complete = new EventResult[Passives];
        }

        internal void DependsOnMsSql(int Int32N)
        {
            Oauth2ScopeBox = new EventResult[Int32N];
        }

        internal void DefineProperty(int CatchBlocks, EventResult TextWrapping)
        {
            Complete[CatchBlocks] = TextWrapping;
        }

        internal void AddLayoutInfo(int CursorID, EventResult NamingStyle)
        {
            Oauth2ScopeBox[CursorID] = NamingStyle;
        }

        internal void Verify(int TitleCaps)
        {
            ControlCTrap = new ushort[TitleCaps];
        }

        internal void TestSetup(int TriggerKey, ushort OffsetLayer)
        {
            ControlCTrap[TriggerKey] = OffsetLayer;
        }

        public override bool ThrowProtocol(MatcherHelpers PathResolver, SomeEndpoint RequestID, int IsAttribute, MvxException Methodk, ushort ImageSource)
        {
            int coverageIndex = Scanned.ForOpenType(PathResolver.LoadFileData(0));
            // Both a missing index and one past ControlCTrap make the call return false without
            // changing anything.
            if (coverageIndex < 0 || coverageIndex >= ControlCTrap.Length) { return false; }

            // The context is checked before any write, so a failed match leaves the data
            // untouched.
            if (!OnSend(PathResolver, Methodk, ImageSource)) { return false; }

            ushort substitute = ControlCTrap[coverageIndex];
            PathResolver.FindHomeChain(0, substitute);

            return true;
        }



        /// <summary>
        /// A null array skips that side, so a record with no context matches on Scanned alone.
        /// </summary>
        private bool OnSend(MatcherHelpers ReaderStrategy, MvxException AllTasks, ushort QueryTimeout)
        {
            if (Complete != null)
            {
                int pos = 0;
                int matched = 0;

                while (matched < Complete.Length)
                {
                    // pos is decremented before use, so the first item checked is at -1.
                    pos--;
                    // A true result from DrawHistogram ends the match as failed.
                    if (ReaderStrategy.DrawHistogram(pos)) { return false; }

                    ushort glyph = ReaderStrategy.LoadFileData(pos);
                    // Items IsTask reports are skipped: pos moves on but matched does not. With
                    // two entries, if -1 is skipped, -2 and -3 are checked against entries 0 and
                    // 1.
                    if (AllTasks.IsTask(glyph, QueryTimeout)) { continue; }


                    if (Complete[matched].ForOpenType(glyph) < 0) { return false; }
                    ++matched;
                }
            }

            if (Oauth2ScopeBox != null)
            {
                int pos = 0;
                int matched = 0;

                while (matched < Oauth2ScopeBox.Length)
                {
                    // Same walk as above, forward from position 1.
                    pos++;
                    if (ReaderStrategy.DrawHistogram(pos)) { return false; }

                    ushort glyph = ReaderStrategy.LoadFileData(pos);
                    if (AllTasks.IsTask(glyph, QueryTimeout)) { continue; }

                    if (Oauth2ScopeBox[matched].ForOpenType(glyph) < 0) { return false; }
                    ++matched;
                }
            }


            return true;
        }


    }

}
