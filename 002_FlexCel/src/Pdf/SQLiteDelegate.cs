/*
 * Describes one graphics-state resource: a 0–255 value ConfigsEnv stored under the key Interfaces,
 * plus an optional mask form built from Geometry with bounding box TabPage1. TrySend emits a use
 * of the state in page content, ReduceDyn writes its name and object reference, allocating the
 * object id on first call, and DetachEvents writes the state object and, when mask content exists,
 * its mask dictionary and the form object through IsWrappedBy. CompareTo orders by content so
 * equal states can be shared.
 */
using System;
using System.Globalization;

namespace FlexCel.Pdf
{
    internal class SQLiteDelegate: IComparable
    {
        private int Oldest3;

        /// <summary>
        /// Object id of the state, 0 or less until ReduceDyn assigns it.
        /// </summary>
        private int ReqTimedOut;

        /// <summary>
        /// InnerCache is the mask content, null for no mask; PftNonZero, when set, supplies the
        /// mask form's resources text.
        /// </summary>
        private Css3Fixture Geometry;

        private string TabPage1;

        /// <summary>
        /// Object id of the mask form, assigned by DetachEvents.
        /// </summary>
        private int FnDo3;

        /// <summary>
        /// Value on a 0–255 scale, passed on as ConfigsEnv / 255.0 under the Interfaces key, e.g.
        /// 128 gives about 0.502.
        /// </summary>
        private int ConfigsEnv;

        private TPdfToken Interfaces;

        public SQLiteDelegate(int Offset, int JoinType, TPdfToken NetworkWrites, Css3Fixture Identifiers, string LogOnProvider)
        {
            this.Oldest3 = Offset;
            this.ConfigsEnv = JoinType;
            this.Interfaces = NetworkWrites;
            this.Geometry = Identifiers;
            this.TabPage1 = LogOnProvider;
        }

        public void TrySend(LazyInit JobFactory)
        {
            // Emits TypeProperty followed by the Commandgs operator into the content.
            VBLexer.OnErrorMethod(JobFactory, TypeProperty + " " + ConfirmOrder.GetResolver(TPdfToken.Commandgs));
        }

        public void ReduceDyn(LazyInit MinLevel, CustomProfile1 HRefType)
        {
            VBLexer.TestSelectMany(MinLevel, TypeProperty + " ");
            // The id is allocated once, so every later reference points to the same object.
            if (ReqTimedOut <= 0)
            {
                ReqTimedOut = HRefType.RouteResolver();
            }
            SymWriter.GetLookupName(MinLevel, ReqTimedOut);
        }

        public string TypeProperty
        {
            get
            {
                // Culture-invariant, so Oldest3 = 12 always gives the prefix followed by 12.
                return ConfirmOrder.GetResolver(TPdfToken.GStatePrefix) + Oldest3.ToString(CultureInfo.InvariantCulture);
            }
        }

        public void DetachEvents(LazyInit Synthesized, CustomProfile1 IsAvailable)
        {
            // Uses ReqTimedOut as allocated by ReduceDyn.
            SymWriter.ExpectedLength(IsAvailable, Synthesized, ReqTimedOut);

            DelayedOption.VisitChildren(Synthesized);
            DelayedOption.YahooFinance(Synthesized, TPdfToken.TypeName, TPdfToken.ExtGStateName);
            DelayedOption.Within(Synthesized, Interfaces, SimpleAnchor.ProcessSend(ConfigsEnv / 255.0));

            if (Geometry.InnerCache != null)
            {

                 // The mask form gets its own id here, which the G entry references and
                 // IsWrappedBy reuses, so IsWrappedBy must run after this.
                 FnDo3 = IsAvailable.RouteResolver();
                     VBLexer.OnErrorMethod(Synthesized, ConfirmOrder.GetResolver(TPdfToken.SMaskName));
                    DelayedOption.VisitChildren(Synthesized);
                     DelayedOption.YahooFinance(Synthesized, TPdfToken.TypeName, TPdfToken.MaskName);
                     DelayedOption.YahooFinance(Synthesized, TPdfToken.SName, TPdfToken.LuminosityName);
                     VBLexer.TestSelectMany(Synthesized, ConfirmOrder.GetResolver(TPdfToken.GName) + " ");
                    SymWriter.GetLookupName(Synthesized, FnDo3);

                    DelayedOption.CloneContext(Synthesized);
            }

                DelayedOption.CloneContext(Synthesized);
                SymWriter.CreateTagSpans(Synthesized);

                if (Geometry.InnerCache != null)
                {
                    // The mask form object is written right after the state object ends.
                    IsWrappedBy(Synthesized, IsAvailable);
                }
        }

        public void IsWrappedBy(LazyInit CanSet, CustomProfile1 NextInChain)
        {
            // Reads Geometry.InnerCache.Length, so it applies only when mask content exists.
            SymWriter.ExpectedLength(NextInChain, CanSet, FnDo3);

            DelayedOption.VisitChildren(CanSet);
            DelayedOption.FindTool(CanSet, TPdfToken.LengthName, Geometry.InnerCache.Length);
            DelayedOption.YahooFinance(CanSet, TPdfToken.TypeName, TPdfToken.XObjectName);
            DelayedOption.YahooFinance(CanSet, TPdfToken.SubtypeName, TPdfToken.FormName);
            DelayedOption.Within(CanSet, TPdfToken.BBoxName, TabPage1);
                     
                     VBLexer.OnErrorMethod(CanSet, ConfirmOrder.GetResolver(TPdfToken.GroupName));   
                        DelayedOption.VisitChildren(CanSet);
                        DelayedOption.YahooFinance(CanSet, TPdfToken.CSName, TPdfToken.DeviceGrayName);
                        DelayedOption.YahooFinance(CanSet, TPdfToken.SName, TPdfToken.TransparencyName);

                    DelayedOption.CloneContext(CanSet);

            // Resources are written only when a callback was supplied; its returned text goes in
            // as is.
            if (this.Geometry.PftNonZero != null)
            {
                        VBLexer.OnErrorMethod(CanSet, ConfirmOrder.GetResolver(TPdfToken.ResourcesName));
                        DelayedOption.VisitChildren(CanSet);
                        VBLexer.TestSelectMany(CanSet, Geometry.PftNonZero(CanSet, NextInChain));
                        DelayedOption.CloneContext(CanSet);
            }


            // Closes the form dictionary before the stream body.
            DelayedOption.CloneContext(CanSet);   

            BsonChunk.ReadInt16(CanSet);
            VBLexer.TestSelectMany(CanSet, Geometry.InnerCache);
            BsonChunk.BogusReturn(CanSet);

            SymWriter.CreateTagSpans(CanSet);
        }

        #region IComparable Members

        /// <summary>
        /// Equal states compare 0 so duplicates can be shared; the order is alpha, then the token,
        /// then the mask content, then the bounding box, ordinally. Non-matching types sort first.
        /// </summary>
        public int CompareTo(object ConverterType)
        {
            SQLiteDelegate sq = ConverterType as SQLiteDelegate;
            if (sq == null) return -1;

            // Oldest3, the object ids and PftNonZero take no part, so states differing only in
            // name compare 0.
            int Result = this.ConfigsEnv.CompareTo(sq.ConfigsEnv);
            if (Result != 0) return Result;

            Result = this.Interfaces.CompareTo(sq.Interfaces);
            if (Result != 0) return Result;

            Result = string.Compare(this.Geometry.InnerCache, sq.Geometry.InnerCache, StringComparison.Ordinal);
            if (Result != 0) return Result;

            Result = string.Compare(this.TabPage1, sq.TabPage1, StringComparison.Ordinal);
            if (Result != 0) return Result;

            return 0;
        }

        #endregion
    }
}
