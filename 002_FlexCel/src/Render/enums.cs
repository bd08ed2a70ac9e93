/*
 * Declares rendering enums and one interface, EditingMode, whose FindOneAs takes a TFConsts value
 * and hands two rectangles back by reference.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Render
{
    #region Alignment

    /// <summary>
    /// Members carry explicit values, so their numbers stay 0 to 4 even if the declarations are
    /// reordered.
    /// </summary>
    internal enum AllQualifier
    {
        GridFileInfo = 0,
        EnumNames = 1,
        Opportunities = 2,
        ParentModels = 3,
        InitArray = 4
    }
    #endregion Alignment

    #region Metrics Provider Strategy

    internal enum EmitContext
    {
        PendingWrites,
        EventStreamId,
        TypeMap, 
        TheHttpWriter
    }

    #endregion

    internal enum BundleConfig
    {
        MergeChunks,
        LoRange,
        AlphaLower,
    }

    internal enum TFConsts
    {
        HasXOffset,
        ResponseCache,
        Employees
    }

    internal enum MONITORINFO
    {
        IsSubscribed,
        ProtectThunk,
        InvalidRange
    }

    internal interface EditingMode
    {
        /// <summary>
        /// Takes a cell range, a rectangle and a client anchor, and returns a rectangle.
        /// </summary>
        TUIRectangle GetAppDomain(TXlsCellRange DocumentLength, TUIRectangle DataForSpan, TClientAnchor IsSecure);
        /// <summary>
        /// Results come back through the two ref rectangles, so callers must pass variables that
        /// are already assigned.
        /// </summary>
        void FindOneAs(int IdGenerator, int InsideBehavior, AddFunction LineTrackers, TFConsts InitialValue, ref TUIRectangle IndexValue, ref TUIRectangle DateOnly);
    }

    internal enum LeafNestTypeEx
    {
        IgnoredType,
        IsDistinct,
        StartNode,
    }

    internal enum InsertsEntity
    {
        FRAMEDATA, 
        InnerContext,
        ExceptionInfo,
    }
}
