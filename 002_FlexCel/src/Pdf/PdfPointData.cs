/*
 * Writes an embedded font program as a stream object, followed by an XMP metadata stream, and
 * writes the byte length of each as a separate object afterwards. PointData hands out its object
 * number through OnNewRequest first, and NotOutputJson2 writes the object once, only after that
 * number exists. When it is built with FauxResultPath, it also keeps a Severity map that FindNext
 * and GetAllValues use to translate numbers and that DropsDatabase reads.
 */
using System.Collections.Generic;
using System.Globalization;
using FlexCel.Core;
using FlexCel.Render;
using System.Xml;

#nullable disable
namespace FlexCel.Pdf;

#region Private Classes (2)

internal sealed class InstanceOfExpr : Dictionary<string, BsonInfo>
{
    #region Internal Fields (1)

    internal List<string> DesiredLength;
    #endregion Internal Fields

    /// <summary>
    /// Replaces any earlier list with an empty one, so entries added before this call are dropped.
    /// </summary>
    internal void GetReason()
    {
        DesiredLength = new List<string>();
    }
}

/// <summary>
/// Writes an embedded font program and its metadata to a PDF document.
/// </summary>
internal class PointData
{
    #region Private Fields (2)

    /// <summary>
    /// Object number of the font stream; -1 means no number has been assigned yet.
    /// </summary>
    private int Width;
    /// <summary>
    /// Set once the stream has been written, so later calls to NotOutputJson2 do nothing.
    /// </summary>
    private bool ChatWrite;
    #endregion Private Fields

    #region Public Fields (1)

    public TPdfType RequestHeaders;
    #endregion Public Fields

    #region Internal Fields (3)

    internal Severity Reader3;
    internal readonly DefaultRules Reclen;
    internal HashSet<int> ExcludeNancy = new();
    #endregion Internal Fields

    #region Constructors (1)

    internal PointData(bool FauxResultPath, DefaultRules CanThrow, TPdfType HandlerDef)
    {
        Width = -1;
        if (FauxResultPath)
        {
            Reader3 = new Severity();
            Reader3.TestConcat(0, 0);
        }
        Reclen = CanThrow;
        RequestHeaders = HandlerDef;
        ChatWrite = false;
    }
    #endregion Constructors

    #region Internal Methods (7)

    internal int OnNewRequest(Int32JsonToken SpaPackage2, ReadOnlySet IsAllDay)
    {
        // The number is taken from IsAllDay only on the first call, and later calls return the
        // same one, so every reference points to a single object.
        if (Width == -1)
        {
            Width = IsAllDay.BeforeStart();
        }

        return Width;
    }

    internal void NotOutputJson2(Int32JsonToken RoomId, ReadOnlySet ChannelType, bool UsingToken, string NumberScanned)
    {
        // Nothing is written if no number was ever requested, because then no object refers to the
        // font, or if the stream was already written.
        if (ChatWrite || Width == -1) return;
        ChatWrite = true;

        // Two more numbers are reserved here: TestRef for the stream's length object and Datarow
        // for the metadata stream that Generics writes.
        int TestRef = ChannelType.BeforeStart();
        int Datarow = ChannelType.BeforeStart();

        CaptureProxy.IanaToWindows(ChannelType, RoomId, Width);
        TChunkByteArray fontData = Reclen.OnesComplement(Reader3);

        TPdfToken[] Preload;
        string[] SchemaInfo;

        // With PropertyMapped set, the dictionary also gets Subtype CIDFontType0C; Length1 always
        // holds fontData.Length.
        if (Reclen.PropertyMapped)
        {
            Preload = [TPdfToken.Length1Name, TPdfToken.MetadataName, TPdfToken.SubtypeName];
            SchemaInfo = [
                fontData.Length.ToString(CultureInfo.InvariantCulture),
                        CaptureProxy.OnDeleteLine(Datarow),
                TPdfTokens.GetString(TPdfToken.CIDFontType0CName)];
        }
        else
        {
            Preload = [TPdfToken.Length1Name, TPdfToken.MetadataName];
            SchemaInfo = [
                fontData.Length.ToString(CultureInfo.InvariantCulture),
                        CaptureProxy.OnDeleteLine(Datarow)];
        }

        RemoveAssembly.GetContexts(RoomId, TestRef, UsingToken, Preload, SchemaInfo);

        long offset = RoomId.IsAccessor;

        // BeginColumn is set to UsingToken only while the font bytes are written, and finally
        // restores it even if Walk throws, so later objects keep the writer's previous setting.
        bool oldBeginColumn = RoomId.BeginColumn;
        try
        {
            RoomId.BeginColumn = UsingToken;
            fontData.Walk(
            delegate(byte[] ParentId)
            {
                RoomId.SetKeyColumns(ParentId);
            });
        }
        finally
        {
            RoomId.BeginColumn = oldBeginColumn;
        }
        long len = RoomId.IsAccessor;

        RemoveAssembly.IsHtmlResponse(RoomId);
        CaptureProxy.TestSave(RoomId);
        CaptureProxy.IanaToWindows(ChannelType, RoomId, TestRef);
        // The length object holds how far IsAccessor advanced during the write, which need not
        // equal fontData.Length once BeginColumn changes the output. For example, positions 1000
        // and 1800 give "800".
        CurrentChain.TestSelectMany(RoomId, (len - offset).ToString(CultureInfo.InvariantCulture));
        CaptureProxy.TestSave(RoomId);

        Generics(RoomId, ChannelType, Datarow, NumberScanned);
    }

    private void Generics(Int32JsonToken Privacy, ReadOnlySet InputCount, int MapBsonArrayTo, string ContinueToken)
    {
        CaptureProxy.IanaToWindows(InputCount, Privacy, MapBsonArrayTo);
        int MapToken = InputCount.BeforeStart();
        RemoveAssembly.GetContexts(Privacy, MapToken, false, [TPdfToken.TypeName, TPdfToken.SubtypeName], [TPdfTokens.GetString(TPdfToken.MetadataName), TPdfTokens.GetString(TPdfToken.XMLName)]);
        long len;
        long offset = Privacy.IsAccessor;
        bool oldBeginColumn = Privacy.BeginColumn;
        try
        {
            // The XML is always written with BeginColumn off, whatever the caller's setting.
            Privacy.BeginColumn = false;

            Delete4(Privacy, ContinueToken);
        }
        finally
        {
            Privacy.BeginColumn = oldBeginColumn;
        }
        len = Privacy.IsAccessor;
        RemoveAssembly.IsHtmlResponse(Privacy);

        CaptureProxy.TestSave(Privacy);
        CaptureProxy.IanaToWindows(InputCount, Privacy, MapToken);
        CurrentChain.TestSelectMany(Privacy, (len - offset).ToString(CultureInfo.InvariantCulture));
        CaptureProxy.TestSave(Privacy);
    }

    private void Delete4(Int32JsonToken SpaRoom10, string FieldProps)
    {
        // The XmlWriter is disposed before FakeView.InitObj2 runs on the same output.
        using (XmlWriter xw = FakeView.ComputeHash(SpaRoom10))
        {
            FakeView.UIHasLoaded(xw);

            string rdfPrefix = FakeView.ClassFinish(xw, "dc", "http://purl.org/dc/elements/1.1/");

            // The title comes from the caller and the rights text from Reclen, both under the dc
            // prefix declared just above.
            FakeView.GetAllCommits(FieldProps, "title", xw, "http://www.w3.org/1999/02/22-rdf-syntax-ns#", rdfPrefix);
            FakeView.GetAllCommits(Reclen.Discriminator, "rights", xw, "http://www.w3.org/1999/02/22-rdf-syntax-ns#", rdfPrefix);

            xw.WriteEndElement();

            string xmpRights = FakeView.ClassFinish(xw, "xmpRights", "http://ns.adobe.com/xap/1.0/rights/");
            xw.WriteElementString("Marked", xmpRights, "True");
            FakeView.FindFieldNode(Reclen.Tracking, "Owner", xw, "http://www.w3.org/1999/02/22-rdf-syntax-ns#", xmpRights);
            FakeView.GetAllCommits(Reclen.NewEndDate, "UsageTerms", xw, "http://www.w3.org/1999/02/22-rdf-syntax-ns#", xmpRights);
            xw.WriteEndElement();

            xw.WriteEndElement();
            xw.WriteEndElement();
        }
        FakeView.InitObj2(SpaRoom10);
    }

    internal int FindNext(int KeepFileOpen)
    {
        // Without Reader3, which happens when the constructor got FauxResultPath false, every
        // lookup returns 0.
        if (Reader3 == null) return 0;
        int Result = Reclen.TestExists(KeepFileOpen, true, RequestHeaders, ExcludeNancy);

        // An entry for Result is added only when TestTwoSymbols reports none, using the current
        // Reader3.Handle and the requested KeepFileOpen.
        if (!Reader3.TestTwoSymbols(Result)) Reader3.EndNode(Result, Reader3.Handle, new FakeLogger(KeepFileOpen));

        return Result;
    }

    internal int GetAllValues(int ThrowToken, FakeLogger Manufacture)
    {
        if (Reader3 == null) return ThrowToken;
        // A known number returns its stored value. Otherwise the current Reader3.Handle becomes
        // the value and is recorded for ThrowToken, so later calls with the same number get the
        // same result.
        if (Reader3.GetRoomType(ThrowToken, out int RetVal2)) return RetVal2;

        int Result = Reader3.Handle;
        Reader3.EndNode(ThrowToken, Result, Manufacture);

        return Result;
    }

    internal int DropsDatabase()
    {
        // Calling this without Reader3 is an internal error.
        if (Reader3 == null) FlxMessages.ThrowException(FlxErr.ErrInternal);

        return Reader3.Test3655Case3();
    }

    #endregion Internal Methods
}
#endregion Private Classes
