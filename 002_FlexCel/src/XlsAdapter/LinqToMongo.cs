/*
 * Base for parsers that pass strategy, RemoveJobs, Indenting and SetSlaveOk calls on to a
 * SubModule2. The constructor builds that SubModule2 from the given GoogleConsumer and this
 * parser.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal abstract class LinqToMongo: LayoutParser
	{
        protected SubModule2 AsyncWaitEvent;

        internal abstract bool PrimalityTest { get; }

        internal abstract void GetRegions(int ARow, GoogleConsumer AXls);

        /// <summary>
        /// Starts at -1; nothing in this class changes it.
        /// </summary>
        internal int OldAliases = -1;

        /// <summary>
        /// aXls is dereferenced for HasCoordinates before the body runs, so it must not be null.
        /// </summary>
        protected LinqToMongo(GroupByBuilder AFullNameCache, IFlexCelFontList AFontList, BindingAuto ALocalFileName, TXlsBiffVersion ACounterName, ParentPrivate ANotFor, MvxTraceLevel ASerializeJson, CodeValueDto AIsLiteral, TypeRankPair AMappedType, GoogleConsumer aXls) : base(AFullNameCache, AFontList, ALocalFileName, ACounterName, ANotFor, ASerializeJson, aXls.HasCoordinates, AIsLiteral, AMappedType)
        {
            AsyncWaitEvent = new SubModule2(null, null, aXls, this, null);
        }

        internal override void WhatIWantToDo(Projections AStrategy)
        {
            AsyncWaitEvent.Strategy = AStrategy;
        }

        internal override void BitNotTest(QueryLetClause AValue)
        {
            AsyncWaitEvent.RemoveJobs(AValue);
        }

        internal override void ParseEquals()
        {
            AsyncWaitEvent.Indenting();
        }

        internal override void UsesVariable()
        {
            AsyncWaitEvent.SetSlaveOk();
        }

        internal void EnumParamProps()
        {
            // Does nothing while StructLayout is null.
            if (StructLayout != null) StructLayout.ReadCustomMods();
        }

        /// <summary>
        /// This hook and PullWrapped are empty, so calling them on this base has no effect.
        /// </summary>
        internal virtual void GetTypes(GoogleConsumer AXls)
        {
        }

        internal virtual void PullWrapped()
        {
        }
    }
}
