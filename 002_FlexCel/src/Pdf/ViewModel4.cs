/*
 * Writes the parts of a PDF stream object around its data. CreateListener and TestBAsA forward to
 * CreateTarget with the missing arrays as null. CreateTarget opens a dictionary, writes Length,
 * optional extra entries and an optional FlateDecode filter, then writes the stream keyword.
 * GetILProcessor later closes the data with endstream.
 */
using System.IO;
using FlexCel.Core;

namespace FlexCel.Pdf
{
internal static class ViewModel4
{
    public static void CreateListener(ValueMapping CurrentUser, int ReplicaSetName, bool Ignored)
    {
        TestBAsA(CurrentUser, ReplicaSetName, Ignored, null, null);
    }

    public static void TestBAsA(ValueMapping HasUsers, int InputStream, bool CtorParams, TPdfToken[] StateUrl, string[] Slider)
    {
        CreateTarget(HasUsers, InputStream, CtorParams, StateUrl, Slider, null);
    }

    public static void CreateTarget(ValueMapping LineEnd, int Asserted, bool DateTimeValue, TPdfToken[] FirstRecord, string[] IndexHint, bool[] EpochId)
    {
        SetValueReport.Display(LineEnd);
        DataElement.MergeStatus(LineEnd, AfterPipeline.DeleteObject(TPdfToken.LengthName) + " ");
        QueryCommand.Logical3(LineEnd, Asserted);
        // FirstRecord and IndexHint are parallel arrays, and EpochId is parallel too when it is
        // given. A true flag writes that entry through Relocate instead of HasDefinition.
        if(FirstRecord != null)
        {
            for (int i = 0; i < FirstRecord.Length; i++)
            {
                if (EpochId == null || !EpochId[i])
                {
                    SetValueReport.HasDefinition(LineEnd, FirstRecord[i], IndexHint[i]);
                }
                else
                {
                    SetValueReport.Relocate(LineEnd, FirstRecord[i], IndexHint[i]);
                }
            }
        }
        // When compression is on, the dictionary gets Filter /FlateDecode.
        if(DateTimeValue) UpdateIndices(LineEnd);
        SetValueReport.FromEvent(LineEnd);
        ReplyUpdated(LineEnd);
    }

    public static void UpdateIndices(ValueMapping PreRequest)
    {
        SetValueReport.KeepTemp(PreRequest, TPdfToken.FilterName, TPdfToken.FlateDecodeName);
    }

    public static void ReplyUpdated(ValueMapping PrimaryAddress)
    {
        DataElement.IsRunningOnMac(PrimaryAddress, AfterPipeline.DeleteObject(TPdfToken.Stream));
    }

    public static void GetILProcessor(ValueMapping RuleType)
    {
        // The PushedToken text is written just before endstream.
        DataElement.MergeStatus(RuleType, AfterPipeline.PushedToken);
        DataElement.IsRunningOnMac(RuleType, AfterPipeline.DeleteObject(TPdfToken.EndStream));

    }
}
}
