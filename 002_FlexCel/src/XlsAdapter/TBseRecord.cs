/*
 * Implements a picture-store entry whose raw data keeps the picture type in byte 0, a reference
 * count at offset 24, and a name length in byte 33; the picture bytes follow at 36 plus that
 * length. TIFF and GIF pictures are converted once through BaseType.GetHeading and cached in
 * BookSearch. Saving, size queries and RunImmortal then act on a replacement entry built from the
 * converted bytes by ContextImpl.TestMinLocal. HasExplicit orders entries by total size, then
 * bytes 2 to 17, then the picture bytes. ApiTaskAsync and WriteLong adjust the reference count,
 * and a count of zero hands the entry to the store's list.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
internal partial class TBseRecord: TDrawingDataRecord
{
    internal TBseRecord(TDrawingRecordHeader fieldsInitSettings, TDrawingGroupCache nonVirtMethod, TDrawingContext methodRefEntity, TContainerRecord constructorOwner) : base(fieldsInitSettings, nonVirtMethod, methodRefEntity, constructorOwner)
    {
    }

    /// <summary>
    /// Set by TPictureStoreRecord.StartNew to this entry's 1-based position in the store.
    /// </summary>
    internal int ProjectionRole;
    internal TCellAddressRange ForKeywordRole;
    /// <summary>
    /// Cached converted picture; a null Family means no conversion has been made, either because
    /// the type is not TIFF or GIF or because ReadList has not yet run.
    /// </summary>
    private TCachedImage BookSearch;

    [SuppressMessage("Microsoft.Security", "CA2122:DoNotIndirectlyExposeMethodsWithLinkDemands")]
    private void ReadList()
    {
        // Only a successful conversion short-circuits this check. Entries of other types re-test
        // their type on every call, which only reads byte 0.
        if (BookSearch.Family != null) return; //already read.

        if (AssertNotNull() == TXlsImgType.Tiff || AssertNotNull() == TXlsImgType.Gif)
        {
            using (MemoryStream output = new MemoryStream())
            {
                TXlsImgType imageType;
                DoFind(Subscribed, output, out imageType);
                // The converted bytes and their new type are both stored in BookSearch, and later
                // calls reuse them instead of decoding again.
                BookSearch.Family = BaseType.GetHeading(output.ToArray(), out BookSearch.FakeDnsIpsCmd);
            }
        }
    }

    [SuppressMessage("Microsoft.Security", "CA2122:DoNotIndirectlyExposeMethodsWithLinkDemands")]
    internal void ApiTaskAsync()
    {
        FlexCel.Core.ByteArrayConverter.AddUInt32(Subscribed, 24, 1);
    }

    [SuppressMessage("Microsoft.Security", "CA2122:DoNotIndirectlyExposeMethodsWithLinkDemands")]
    internal void WriteLong()
    {
        // Once the count reaches zero, the entry is passed to GetParent on the list of the store
        // registered in FIsAliased. This is skipped when no store is registered.
        FlexCel.Core.ByteArrayConverter.AddUInt32(Subscribed, 24, - 1);
        if (ReferenceCount == 0 && NullRoleId.FIsAliased != null)
        {
            NullRoleId.FIsAliased.CommandCaches.GetParent(this);
        }

    }

    [SuppressMessage("Microsoft.Security", "CA2122:DoNotIndirectlyExposeMethodsWithLinkDemands")]
    internal override void TestAddGet(IXlsStreamWriter fixedFiles, TSaveData fakeDnsRequestOutcome, DummyTool allCommands)
    {
        ReadList();
        if (BookSearch.Family != null)
        {
            // The replacement takes the place of this entry in the output. It must not carry a
            // conversion of its own, otherwise it would be replaced again, so ErrInternal is
            // raised in that case. It inherits this entry's reference count.
            TBseRecord f2 = ContextImpl.TestMinLocal(BookSearch.Family, BookSearch.FakeDnsIpsCmd, NullRoleId, this.InlineField);
            if (f2.BookSearch.Family != null) FlxMessages.ThrowException(FlxErr.ErrInternal);
            FlexCel.Core.ByteArrayConverter.SetUInt32(f2.Subscribed, 24, ReferenceCount);
            f2.TestAddGet(fixedFiles, fakeDnsRequestOutcome, allCommands);
        }
        else 
            base.TestAddGet(fixedFiles, fakeDnsRequestOutcome, allCommands);
    }

    [SuppressMessage("Microsoft.Security", "CA2122:DoNotIndirectlyExposeMethodsWithLinkDemands")]
    internal override long ToPerson()
    {
        ReadList();
        if (BookSearch.Family != null)
        {
            TBseRecord f2 = ContextImpl.TestMinLocal(BookSearch.Family, BookSearch.FakeDnsIpsCmd, NullRoleId, this.InlineField);
            if (f2.BookSearch.Family != null) FlxMessages.ThrowException(FlxErr.ErrInternal);
            // Reports the size of the replacement, so the size matches what TestAddGet writes.
            return f2.ToPerson();
        }
        return base.ToPerson();
    }

    internal override void RunImmortal(ExcelFile workbook, ref int position, ref int totalSize, ref int pendingId, DummyTool tool, int recordId, int headerSize)
    {
        // The continuation blocks are laid out for the replacement entry that saving writes.
        ReadList();
        if (BookSearch.Family != null) ContextImpl.TestMinLocal(BookSearch.Family, BookSearch.FakeDnsIpsCmd, NullRoleId, this.InlineField).RunImmortal(workbook, ref position, ref totalSize, ref pendingId, tool, recordId, headerSize);
        else base.RunImmortal(workbook, ref position, ref totalSize, ref pendingId, tool, recordId, headerSize);
    }

    [SuppressMessage("Microsoft.Security", "CA2122:DoNotIndirectlyExposeMethodsWithLinkDemands")]
    protected override TDrawingRecord GetTestBitmap(int hashCode, int cS, TDrawingContext mClassNames, TDrawingGroupCache lastCreated, TCopyContext method)
    {
        TBseRecord f2 = (TBseRecord)base.GetTestBitmap(hashCode, cS, mClassNames, lastCreated, method);
        // A copied entry starts with no users, and it gets its own copy of the cached conversion
        // so it never shares the array with this entry.
        FlexCel.Core.ByteArrayConverter.SetUInt32(f2.Subscribed, 24, 0);
        f2.BookSearch = BookSearch.Returns();

        return f2;
    }

    internal long ReferenceCount
    {
        get
        {
            return FlexCel.Core.ByteArrayConverter.GetUInt32(Subscribed, 24);
        }
    }

    /// <summary>
    /// How many shapes use the picture (<see cref="ReferenceCount"/>): the drawing reports it for a shape's
    /// picture, and the xlsx writer leaves out the pictures that nothing uses (0).
    /// </summary>
    internal long b5e55844437ed41309da149ab7d8dcba1
    {
        get
        {
            return ReferenceCount;
        }
    }


    [SuppressMessage("Microsoft.Security", "CA2122:DoNotIndirectlyExposeMethodsWithLinkDemands")]
    internal override int HasExplicit(TDrawingRecord methodOwner)
    {
        // Orders entries for lookup: a null entry sorts first, a smaller total size (OsFlavor)
        // sorts earlier, and then bytes 2 to 17 and the picture bytes are compared in turn.
        if (methodOwner == null)  return - 1;
        if (this.OsFlavor < methodOwner.OsFlavor) return - 1;
        if (this.OsFlavor > methodOwner.OsFlavor) return 1;
        TBseRecord r = (TBseRecord)methodOwner;

        for (int i = 2; i < 18; i++)
        {
            if (Subscribed[i] < r.Subscribed[i]) return - 1;
            if (Subscribed[i] > r.Subscribed[i]) return 1;
        }

        // At this point both arrays have the same total size. The start of the picture bytes is
        // taken from the first array's name length.
        return ReadUInt64(Subscribed, r.Subscribed);
    }

	
    [SuppressMessage("Microsoft.Security", "CA2122:DoNotIndirectlyExposeMethodsWithLinkDemands")]
    private static int ReadUInt64(byte[] rgstyle, byte[] styleName)
    {
        for (int i = 36 + GetNamedColor(rgstyle); i < rgstyle.Length; i++)
        {
            if (rgstyle[i] < styleName[i]) return - 1;
            if (rgstyle[i] > styleName[i]) return 1;
        }

        return 0;
    }

    [SuppressMessage("Microsoft.Security", "CA2122:DoNotIndirectlyExposeMethodsWithLinkDemands")]
    internal void DoSomething(byte[] methodInfos, TDrawingRecordHeader anotherPdf, Stream declaredAlwaysTrue)
    {
        // The stream and header bytes must exactly fill the data after the name, otherwise
        // ErrInternal is raised before anything is written.
        if (36 + GetNamedColor(Subscribed) + declaredAlwaysTrue.Length + anotherPdf.k1da533300fdd4552982cb987109c66dc != OsFlavor) 
            XlsMessages.ThrowException(XlsErr.ErrInternal);

        // Byte 33 is read again after this copy, so the offsets used below come from methodInfos'
        // name length.
        methodInfos.CopyTo(Subscribed, 0);
        anotherPdf.p6c19112714574adfb2f52980d8e97a70.CopyTo(Subscribed, 36 + GetNamedColor(Subscribed));
        Sh.Read(declaredAlwaysTrue, Subscribed, 36 + GetNamedColor(Subscribed) + anotherPdf.k1da533300fdd4552982cb987109c66dc, (int)declaredAlwaysTrue.Length);
        ExtensionsOnly = OsFlavor;
    }

    internal void MatchEvaluator(Stream imageStream, out TXlsImgType imageType)
    {
        DoFind(Subscribed, imageStream, out imageType);
    }

    [SuppressMessage("Microsoft.Security", "CA2122:DoNotIndirectlyExposeMethodsWithLinkDemands")]
    internal TXlsImgType AssertNotNull()
    {
        return RewriteMethod(Subscribed);
    }

    public static void DoFind(byte[] bytes, Stream imageStream, out TXlsImgType imageType)
    {
        imageType = RewriteMethod(bytes);
        // The picture payload starts after the 36 fixed bytes and the name; a name length of 0
        // puts it at offset 36.
        TestUnderflow(bytes, 36 + GetNamedColor(bytes), imageStream, imageType);
    }

    static private byte GetNamedColor(byte[] styleInfo)
    {
        return styleInfo[33];
    }

    private static TXlsImgType RewriteMethod(byte[] imageBytes)
    {
        // Any byte value not listed here maps to Unknown instead of raising an error.
        switch ((SparkleInvite) imageBytes[0])
        {
            case SparkleInvite.VimRaw:
                return TXlsImgType.Emf;
            case SparkleInvite.DoDeleteTask:
                return TXlsImgType.Wmf;
            case SparkleInvite.NotAcceptable:
                return TXlsImgType.Jpeg;
            case SparkleInvite.FreePageMap:
                return TXlsImgType.Png;
            case SparkleInvite.WriteRes:
                return TXlsImgType.Bmp;
            case SparkleInvite.PrivateCache:
                return TXlsImgType.Gif;
            case SparkleInvite.TimerPeriod:
                return TXlsImgType.Tiff;
            default:
                return TXlsImgType.Unknown;
        }
    }
}
}
