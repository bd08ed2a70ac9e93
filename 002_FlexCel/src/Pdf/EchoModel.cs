/*
 * Writes the end of a PDF file: the trailer dictionary with Size, Root, Info and ID, then
 * startxref, the offset and the end marker. It can also make a fresh Guid and turn its bytes into
 * a string through MemberRefTable.FindTypeRef.
 */
using System;
using System.Globalization;
using FlexCel.Core;

namespace FlexCel.Pdf
{
internal static class EchoModel
{
    internal static void AddSort(ValueMapping writer, MetroImage document, int rootId, int infoId, string fileId)
    {
        DataElement.IsRunningOnMac(writer, AfterPipeline.DeleteObject(TPdfToken.Trailer));
        SetValueReport.Display(writer);
        // Size is document.IsBsonMinKey plus one; for example, 20 gives 21.
        ReadAsync(writer, document, 1, rootId, infoId, fileId);
        SetValueReport.FromEvent(writer);
        WriteFlood(writer, document);
    }

    public static void ReadAsync(ValueMapping writer, MetroImage document, int extraSize, int rootId, int infoId, string fileId)
    {
        SetValueReport.GetSpanStack(writer, TPdfToken.SizeName, document.IsBsonMinKey + extraSize);
        SetValueReport.HasDefinition(writer, TPdfToken.RootName, QueryCommand.Intercept(rootId));
        SetValueReport.HasDefinition(writer, TPdfToken.InfoName, QueryCommand.Intercept(infoId));
        // The same fileId is written as both elements of the ID array.
        SetValueReport.HasDefinition(writer, TPdfToken.IDName, AfterPipeline.DeleteObject(TPdfToken.OpenArray) + fileId + " " + fileId + AfterPipeline.DeleteObject(TPdfToken.CloseArray));
    }

    public static void WriteFlood(ValueMapping writer, MetroImage document)
    {
        DataElement.IsRunningOnMac(writer, AfterPipeline.DeleteObject(TPdfToken.StartXRef));
        // The offset from document.Callback is written in invariant culture, so digits are never
        // localized.
        DataElement.IsRunningOnMac(writer, document.Callback.ToString(CultureInfo.InvariantCulture));
        DataElement.IsRunningOnMac(writer, AfterPipeline.DeleteObject(TPdfToken.Eof));
    }

    public static Guid SimpleParseAt()
    {
        return Guid.NewGuid();
    }

    public static string CheckDisposed(Guid id)
    {
        return MemberRefTable.FindTypeRef(id.ToByteArray(), true);
    }
}
}
