/*
 * Walks the nodes an ActionBehavior yields and hands each one, by its Weather kind, to an abstract
 * handler that a subclass supplies. Two static helpers shift integer positions by an offset.
 * ReadLineInfo starts the walk with VisitTypeIs, then pulls nodes with Normalize until TestSlaveOk
 * is true. Most kinds receive the caller's NameTable flag, while four kinds get a per-node flag
 * from GetXrdsUrl.
 */
using System;
using FlexCel.Core;
using FlexCel.XlsAdapter;


namespace FlexCel.XlsAdapter
{
    internal abstract class ConfigGraph
    {
        /// <summary>
        /// Adds HmacProvider to ParamTypes and writes the result back only if it lies within
        /// 0..Passives. Otherwise, or when the band check below trips, it reports
        /// ErrCantMovePartOfArrayFormula through ParentType.GroupContains and leaves ParamTypes
        /// unchanged.
        /// </summary>
        static protected void EndBreakLease(ref int ParamTypes, int Coefficient, int HmacProvider, int Passives, bool OpenFileImpl)
        {
            // Works in long so that adding the offset near the int limits cannot wrap before the
            // range test.
            long l = ParamTypes;
            // With OpenFileImpl set and a negative offset, a value inside [Coefficient,
            // Coefficient - HmacProvider) is refused. For example, Coefficient 3 and offset -4
            // cover 3..6, so ParamTypes 5 fails while 7 moves to 3.
            if (OpenFileImpl && HmacProvider < 0 && Coefficient >= 0 && l >= Coefficient && l < Coefficient - HmacProvider)
            {
                ParentType.GroupContains(XlsErr.ErrCantMovePartOfArrayFormula);
                return;
            }
            l += HmacProvider;
            if (l < 0 || l > Passives)
            {
                ParentType.GroupContains(XlsErr.ErrCantMovePartOfArrayFormula);
                return;
            }
            ParamTypes = (int)l;
        }

        /// <summary>
        /// Shifts Collections by UpperBound, negated when SortFly is set, and recomputes Selectors
        /// as KeyType counted from the new Collections. Both values are wrapped by
        /// Indent.TimerElapsed with SomeStrings, and the possibly updated Selectors is returned.
        /// </summary>
        static protected int TestQuery(Indent ColorOutLow, ref int Collections, int Selectors, int EffectData, int UpperBound, int KeyType, bool KnownKeys, bool BeginRegexType, bool SortFly, int SomeStrings, bool OnCommitted)
        {
            if (KnownKeys)
            {
                if (KeyType < 0) return Selectors;
                // Moves only when exactly one of BeginRegexType and SortFly is set; with both or
                // neither, both values stay as given.
                if (BeginRegexType ^ SortFly)
                {
                    // The band [EffectData, EffectData - UpperBound) is empty unless UpperBound is
                    // negative, so AsNumber is reached only for a backward shift of a value inside
                    // it.
                    if (OnCommitted && EffectData >= 0 && Collections >= EffectData && Collections < EffectData - UpperBound) 
                    { 
                        ColorOutLow.AsNumber(); 
                    }

                    int IsEmbed = SortFly ? -UpperBound : UpperBound;

                    int Ns = Indent.TimerElapsed(Collections + IsEmbed, SomeStrings);
                    Collections = Ns;
                    Selectors = Indent.TimerElapsed(KeyType + Ns, SomeStrings);
                }
            }
            else if (BeginRegexType)
            {
                // Without KnownKeys the move is delegated to ColorOutLow.ButtonClick, and
                // Selectors takes the new Collections value.
                ColorOutLow.ButtonClick(ref Collections, EffectData, UpperBound, SomeStrings, OnCommitted);
                Selectors = Collections;
            }

            return Selectors;
        }


        /// <summary>
        /// Node kinds without a case are consumed and ignored, and handlers run in the order
        /// Normalize yields the nodes.
        /// </summary>
        internal void ReadLineInfo(ClassOverrides Political, ActionBehavior FieldCount, bool NameTable)
        {
            FieldCount.VisitTypeIs();
            while (!FieldCount.TestSlaveOk())
            {
                SharpTreeNode Node = FieldCount.Normalize();
                switch (Node.Weather)
                {
                    case LeafCmplx80.Radial:
                        // Direct casts here and below throw InvalidCastException when a node of
                        // this kind has another type, whereas the DomainLength and Func/ReadWrite
                        // cases use 'as' and skip such nodes.
                        RemoveTopLevel((FlexCel.Core.DifferentItem2)Node);
                        break;
                    case LeafCmplx80.DomainLength:
                        ProductTypeDto PagesCount = Node as ProductTypeDto;
                        if (PagesCount != null)
                        {
                            PagesFromSize(PagesCount);
                        }
                        break;
                    case LeafCmplx80.TcpPortEnv:
                        ParsePageRange((MisfireJob)Node);
                        break;
                    case LeafCmplx80.LogDelegate:
                    case LeafCmplx80.ShowHelpCmd:
                    case LeafCmplx80.AliasRole:
                        DoResolveName((FlexCel.Core.SqlMessageLog)Node, NameTable);
                        break;
                    case LeafCmplx80.ExpiryDate:
                    case LeafCmplx80.FirstPrimitive:
                    case LeafCmplx80.AllNodes:
                        Activate((FlexCel.Core.HttpEndSend)Node, NameTable);
                        break;
                    case LeafCmplx80.CharSetMask:
                        CtorNullStore(FieldCount, (FlexCel.Core.JsonController)Node, NameTable);
                        break;
                    case LeafCmplx80.CaptureRaw:
                        IsDefaultValue((FlexCel.Core.ConsoleMain)Node);
                        break;
                    case LeafCmplx80.MultiStream:
                    case LeafCmplx80.MongoDefault:
                        bool ErRegexOpt;
                        GetXrdsUrl(Node, out ErRegexOpt);
                        DoResolveName((FlexCel.Core.InstanceOption)Node, ErRegexOpt);
                        break;
                    case LeafCmplx80.PipelineHooks:
                    case LeafCmplx80.AsyncWaitEvent:
                        bool ProjectionList;
                        GetXrdsUrl(Node, out ProjectionList);
                        Activate((QueueMessage)Node, ProjectionList);
                        break;
                    case LeafCmplx80.Func:
                    case LeafCmplx80.ReadWrite:
                        LeafQuad Leaf = Node as LeafQuad;
                        if (Leaf != null)
                        {
                            // When the value's ParameterTypes flag is set, its InstanceName goes
                            // to Political.CanSeek.ToCamelCase with true; no abstract handler runs
                            // for these kinds.
                            CircleBrush IOData = Leaf.GetTypedValue();
                            if (IOData.ParameterTypes)
                            {
                                Political.CanSeek.ToCamelCase(IOData.InstanceName, true);
                            }
                        }
                        break;
                }
            }
        }

        protected abstract void RemoveTopLevel(FlexCel.Core.DifferentItem2 IsBound);

        protected abstract void PagesFromSize(ProductTypeDto IndentCaseBody);

        protected abstract void CtorNullStore(ActionBehavior BasePath, FlexCel.Core.JsonController NoWildcardUri, bool ListStore);

        protected abstract void Activate(FlexCel.Core.HttpEndSend ShowHelp, bool OptionValues);

        protected abstract void DoResolveName(FlexCel.Core.SqlMessageLog DownloadPath, bool StartCalled);

        protected abstract void ParsePageRange(MisfireJob ReadEncoding);

        protected abstract void IsDefaultValue(FlexCel.Core.ConsoleMain OffLabel);

        /// <summary>
        /// Supplies the per-node flag for the MultiStream, MongoDefault, PipelineHooks and
        /// AsyncWaitEvent cases of ReadLineInfo.
        /// </summary>
        protected abstract void GetXrdsUrl(SharpTreeNode PropInt, out bool Finallyblock);
    }
}
