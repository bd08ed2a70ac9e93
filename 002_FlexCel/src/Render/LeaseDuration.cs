/*
 * Bundles the state shared while a sheet is rendered. The constructor creates empty item, list,
 * hyperlink-target and seen-id collections, and keeps the caller's styles, table selector, font
 * callback and current color. FlagShadowing is not a separate store: it is the XF store held by
 * the styles object.
 */
using System.IO;
using FlexCel.Core;
using FlexCel.Render;

#pragma warning disable 108 // new keyword hiding
#pragma warning disable 162 // unreachable code
#pragma warning disable 219
#pragma warning disable 219 // unused variables
#pragma warning disable 414 // unused private members
#pragma warning disable 168 // declared but unused variables
namespace FlexCel.Render{
/// <summary>
/// Stores all objects while we are drawing them on a graphics.
/// </summary>
internal class LeaseDuration
{
    #region Variables
    internal MoneyFormatter NoInlining;
    internal OrderStatus BookRestaurant;
    internal NullableType WriteRes;
    internal ArrayCreation ListBox;
    internal StageEntry ReceiveBuffer;
    [Borrower]
    internal MockRealm FlagShadowing;
    internal TCssInformation FakeHost;
    [Borrower]
    internal TSheetSelector HtmlFeedCodec;
    internal IHtmlFontEvent CommentsStack;
    internal TUIColor IsReference;
    internal _COR_IL_MAP Event2;
    internal EventProcessor OrdinaryUser;
    internal NullableMapper DeleteRoles;
    #endregion

    #region Construction
    /// <summary>
    /// Stores all objects while we are drawing them on a graphics.
    /// </summary>
    public LeaseDuration(TCssInformation styles, TSheetSelector htmlTable, IHtmlFontEvent htmlFontEvent, TUIColor currentFormatColor)
    {
        HtmlFeedCodec = htmlTable;
        NoInlining = new MoneyFormatter();
        BookRestaurant = new OrderStatus();
        WriteRes = new NullableType();
        ListBox = new ArrayCreation();
        ReceiveBuffer = new StageEntry();
        
        CommentsStack = htmlFontEvent;
        // A null styles argument gets a TCssInformation built with no writer. FakeHost is
        // therefore never null, and the VarArg read that follows always has an object to read
        // from.
        if (styles == null) FakeHost = new TCssInformation((TextWriter)null, (string)null); else FakeHost = styles;
        // Shares the reference, so formats registered through FlagShadowing land in the styles
        // object's own store.
        FlagShadowing = FakeHost.VarArg;
        IsReference = currentFormatColor;
        Event2 = new _COR_IL_MAP();
    }
    #endregion
}
}//end of namespace
