/*
 * Holds a cell value that is either a boolean or a formula error in two bytes: Abandon is 0 for a
 * boolean, with IdConvention 0 or 1, and nonzero for an error, with IdConvention holding the error
 * code. The constructors take the pair from offsets 6 and 7 of a byte array, from a bool, from an
 * error value, or directly. Both output streams get the two bytes in the order IdConvention then
 * Abandon, and VariableCurly writes a t attribute of "b" or "e" plus a v attribute. Error codes
 * the enum does not define read back as ErrNA.
 */
using System;
using FlexCel.Core;

namespace FlexCel.XlsAdapter;

internal class SummaryDialog : FakeInputModel
{
	internal byte IdConvention;
	internal byte Abandon;

    internal SummaryDialog(byte[] ExecutablePath)
    {
        // The array must hold at least 8 bytes, or an IndexOutOfRangeException is thrown.
        IdConvention = ExecutablePath[6];
        Abandon = ExecutablePath[7];
    }

    internal SummaryDialog(bool UrlPath)
        : base()
    {
        Abandon = 0;
        if (UrlPath)
        {
            IdConvention = 1;
        }
        else
        {
            IdConvention = 0;
        }
    }

    internal SummaryDialog(TFlxFormulaErrorValue BoolPrimitiveN)
    {
        Abandon = 1;
        // Stores the error's numeric value as a byte.
        IdConvention = (byte)BoolPrimitiveN;
    }

    internal SummaryDialog(byte ILOffset, byte HotelTypes)
    {
        IdConvention = ILOffset;
        Abandon = HotelTypes;
    }

    internal override int RuntimeVersion
    {
        get
        {
            return 0x205;
        }
    }

    internal override byte AddToTextView()
    {
        return 0x05;
    }

    /// <summary>
    /// Maps a stored code back to the enum; any value the enum does not define, such as an unknown
    /// byte, becomes ErrNA.
    /// </summary>
    private static TFlxFormulaErrorValue ReadAttributes(int EnableRunAs)
    {
        if (Enum.IsDefined(typeof(TFlxFormulaErrorValue), EnableRunAs))
            return (TFlxFormulaErrorValue)EnableRunAs;

        return TFlxFormulaErrorValue.ErrNA;
    }

    /// <summary>
    /// Returns a boxed bool, where any nonzero IdConvention is true, or the error enum when Abandon
    /// is nonzero.
    /// </summary>
    internal override object SortBundles(ContentFormat NoDefaultValue, ref GsaslException IsNLogPresent)
    {
        if (Abandon == 0)
        {
            if (IdConvention == 0) return false;
            else return true;
        }
        else return ReadAttributes(IdConvention);
    }

    /// <summary>
    /// Errors return 0 with cell type Error; booleans return 0 or 1 with DoToken set to the fixed
    /// 0xFF value.
    /// </summary>
    internal override double GenerateName(out TCellType ParentNode, out TFlxFormulaErrorValue DoToken)
    {
        if (Abandon != 0)
        {
            DoToken = ReadAttributes(IdConvention);
            ParentNode = TCellType.Error;
            return 0;
        }

        DoToken = (TFlxFormulaErrorValue)0xFF;
        ParentNode = TCellType.Bool;
        if (IdConvention == 0) return 0;
        else return 1;
    }

    protected override IsAjaxRequest VerifyReplace(FileInfoHelper UtcIssued)
    {
        // The base copy is cast back and given this value's two bytes.
        SummaryDialog LogPaths = (SummaryDialog)base.VerifyReplace(UtcIssued);
        LogPaths.Abandon = Abandon;
        LogPaths.IdConvention = IdConvention;

        return LogPaths;
    }

    internal override void EndChangeLease(TXFRecordFields AuthorCountry, JsonArray ExceptionCode, int TokenIssuer)
    {
        byte[] DbgIds = new byte[2];
        DbgIds[0] = IdConvention;
        DbgIds[1] = Abandon;

        AuthorCountry.SetAsIncoming(DbgIds, 2);
    }

    internal override void AddAsDetail(MyTable ControlWorkQ, int NullableEnum, ListDependency Quoting)
    {
        byte[] DbgIds = new byte[2];
        DbgIds[0] = IdConvention;
        DbgIds[1] = Abandon;

        ControlWorkQ.TestMultiply(DbgIds, 0, 2);
    }

    internal override int SameSign()
    {
        // Adds the two payload bytes to the base size.
        return base.SameSign() + 2;
    }

    internal override void VariableCurly(InputNode COMPLETED, int Religion, MongoQuery SelectLambda, UserBlendOps WorkerThreads)
    {
        if (Abandon == 0)
        {
            COMPLETED.AssertMentions("t", "b");
            // Writes true only when IdConvention equals 1.
            COMPLETED.CheckBytes("v", IdConvention == 1);
        }
        else
        {
            COMPLETED.AssertMentions("t", "e");
            // The error text comes from TFormulaMessages.ErrString for the mapped code.
            COMPLETED.VisualMode2("v", TFormulaMessages.ErrString(ReadAttributes(IdConvention)));
        }
    }
}
