/*
 * Chooses and applies an UpdateCommand from a three-level table. In GetJsonText, the id of the
 * element found by FromMemtable picks the first level through OptionsRequest. The PropertyList of
 * the view at element 0 picks the second level. The Descendents of the QuartzThread record found
 * for element 0 through CallConvWinapi picks the third. RuleFor, AddMessage, FindApp and
 * LineNumberTest build the table from the outer level in, and GetFilledData supplies the records.
 */
using FlexCel.Core;

#nullable disable

namespace FlexCel.Pdf
{
    internal class HttpSend : SomethingC
    {
        public BoolLiteral CallConvWinapi;
        public BoolLiteral OptionsRequest;
        QuartzThread[] Reader1;
        UpdateCommand[][][] GenericInst;

        internal void RuleFor(int TodayLower)
        {

            GenericInst = new UpdateCommand[TodayLower][][];
        }

        internal void AddMessage(int ResultPath, int IsInCallback)
        {

            GenericInst[ResultPath] = new UpdateCommand[IsInCallback][];
        }

        internal void FindApp(int ServiceClient, int FSyncTrue, int OwnerName)
        {

            GenericInst[ServiceClient][FSyncTrue] = new UpdateCommand[OwnerName];
        }

        internal void LineNumberTest(int SourceVersion, int CrossStreet, int IsHealthy, UpdateCommand CssClass)
        {

            GenericInst[SourceVersion][CrossStreet][IsHealthy] = CssClass;
        }

        internal void GetFilledData(QuartzThread[] Checkout)
        {

            Reader1 = Checkout;
        }

        public override bool GetJsonText(MailService HasLoadError, OneExtension Ellipsis, int DataUri, int[] SubjectFormat, int ViewModelType, CloudsEffect Dropped, ushort EndDateTime)
        {

            // FromMemtable receives the fixed flag value 8 here, and when it finds no earlier
            // position the method returns false.
            if (!HasLoadError.FromMemtable(Dropped, 8, out int NewElement))
                return false;
            int i = OptionsRequest.EchoEntry(HasLoadError.GetIndexer(NewElement));

            if (i < 0 || i >= GenericInst.Length)
            {
                return false;
            }

            int i2 = CallConvWinapi.EchoEntry(HasLoadError.GetIndexer(0));

            if (i2 < 0 || i2 >= Reader1.Length)
            {
                return false;
            }

            ushort descendents = Reader1[i2].Descendents;

            NotReallyAView view = HasLoadError.FormsAuth(0);

            // Every index is range-checked before use, so an unmatched lookup yields false instead
            // of an exception.
            if (view.PropertyList < 0 || view.PropertyList >= GenericInst[i].Length)
            {
                return false;
            }

            if (descendents >= GenericInst[i][view.PropertyList].Length)
            {
                return false;
            }

            UpdateCommand command = GenericInst[i][view.PropertyList][(int)descendents];
            UpdateCommand namedArguments = Reader1[i2].NamedArguments;
            command.ReadMapping(namedArguments, HasLoadError, CryptoKeyRow.CanBeCloned(HasLoadError.GetIndexer(NewElement), SubjectFormat), ViewModelType, NewElement);

            return true;
        }

    }
}
