/*
 * Builds and reads a record whose data has a flag at offset 0, a value at offset 2 and a string
 * from offset 4. The four-argument constructor lays out all three, while GetStepper, StartOver and
 * Counter6 set or read the value and the string later.
 */
namespace FlexCel.XlsAdapter
{
    /// <summary>
    /// Represents the file sharing settings of a workbook.
    /// </summary>
    internal class GeoClass : ToplevelBlock
    {
        internal GeoClass(int UpdateDelay, byte[] Altitude, TFormulaChain EventHubName)
            : base(UpdateDelay, Altitude, EventHubName)
        {
        }

        internal GeoClass(bool NextPage, string EntireSurface, string OptionType, bool UrlReferrer)
            : base(0x5B, FlexCel.Core.BadJob2.TestUseSsl<byte>(), null)
        {
            if (OptionType == null) OptionType = string.Empty;
            MemberProps g = new MemberProps(ArrayQuantity.NextOther, OptionType, null, false);
            // The data is replaced here with four fixed bytes plus the size MemberProps reports,
            // and g writes the string at offset 4 once the other fields are set.
            TextConvert = new byte[4 + g.IsReplica()];
            RecordCount = NextPage;
            // With UrlReferrer the value is stored as given: empty stores 0, up to four characters
            // go through ConvertTypeIs, and anything longer leaves the zeroed bytes alone;
            // otherwise GetStepper hashes the text.
            if (UrlReferrer)
            {
                if (EntireSurface == null || EntireSurface.Length == 0) TestFloat(2, 0);
                else if (EntireSurface.Length <= 4) TestFloat(2, FlexCel.Core.DoubleClass.ConvertTypeIs(EntireSurface));
            }
            else
                GetStepper(EntireSurface);
            g.Normal(TextConvert, 4);
        }

        internal bool RecordCount
        {
            get { return Calculate(0) == 1; }
            set 
            {
                if (value)
                    TestFloat(0, 1);
                else
                    TestFloat(0, 0);
            }
        }

        internal void GetStepper(string NIndexesWas)
        {
            // Null or empty stores 0; over 15 characters makes Reparse throw.
            if (NIndexesWas == null || NIndexesWas.Length == 0)
            {
                TestFloat(2, 0);
                return;
            }

            TestFloat(2, MisfireHandler.Reparse(NIndexesWas));
        }

        internal int StartOver
        {
            get { return Calculate(2); }
        }

        internal string Counter6
        {
            get
            {
            	string AusTitle; long nbytesU8;    
            	ThingService.RegisterCache(true, TextConvert, 4, false, 0, out AusTitle, out nbytesU8);
               	return AusTitle;
            }
        }
    }
}
