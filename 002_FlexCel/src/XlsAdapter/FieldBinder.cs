/*
 * Groups one source record with the parts that follow it: pane selections, horizontal and vertical
 * page breaks, page setup and an InputTypeModel. ShouldBeOfType copies every part. ReadByteAsync
 * writes the parts in a fixed order and ends with ModelObject3.UpdateRules. UnlockUser adds up one
 * size term for each of those writes.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    internal class FieldBinder
    {
        internal LambdaBase Source;
        internal TPaneSelectionList SetKW;
        internal THorizontalPageBreakList SeqRange1;
        internal TVerticalPageBreakList HorzPadding;
        internal TSheetPageSetup Event5;
        internal InputTypeModel NumberOfJobs;

        public FieldBinder(LambdaBase source)
        {
            Source = source;
            SetKW = new TPaneSelectionList();
            SeqRange1 = new THorizontalPageBreakList();
            HorzPadding = new TVerticalPageBreakList();
            Event5 = new TSheetPageSetup();
            NumberOfJobs = new InputTypeModel();
        }

        #region Members

        internal FieldBinder ShouldBeOfType(TCopyContext copyContext)
        {
            // Source is copied through TBaseRecord.CopyOrNull and cast via object. SetKW is
            // replaced through OnInlineSingle. The break lists start out empty from the
            // constructor and then receive the old entries through RemapNormal and AsInterfaces.
            FieldBinder a = new FieldBinder((LambdaBase)(object)TBaseRecord.CopyOrNull(Source, copyContext)) { SetKW = TPaneSelectionList.OnInlineSingle(SetKW) };
            a.SeqRange1.RemapNormal(SeqRange1);
            a.HorzPadding.AsInterfaces(HorzPadding);
            a.Event5 = Event5.ContainsGetter(copyContext);
            a.NumberOfJobs = NumberOfJobs.ExplicitUnsafe(copyContext);
            return a;
        }

        internal void ReadByteAsync(IXlsStreamWriter writer, TSaveData saveData, TXlsCellRange range)
        {
            // The order of these calls sets the order in the stream. Event5 is given the source's
            // ItemGuid, and SetKW is given null where the break lists get the range.
            Source.SaveToStream(writer, saveData, 0);
            SetKW.TestManyPoints(writer, saveData, null);
            SeqRange1.GetAllModules(writer, saveData, range);
            HorzPadding.GetAllModules(writer, saveData, range);
            Event5.ClearSubject(writer, saveData, Source.ItemGuid);
            NumberOfJobs.CreateFolder(writer, saveData);
            ModelObject3.UpdateRules(writer);
        }

        internal int UnlockUser(TXlsCellRange range)
        {
            // Adds one term for each write in ReadByteAsync, including ModelObject3, with the same
            // null and range arguments. The list sizes are narrowed to int, and the whole sum is
            // checked.
            return checked(Source.TotalStreamSize() + (int)SetKW.UseIfValid(null) + (int)SeqRange1.ReadBsonType(range) + (int)HorzPadding.ReadBsonType(range) + Event5.AddOAuthData() + NumberOfJobs.CreateOne() + ModelObject3.StringReverse());
        }
        #endregion Members
    }
}
