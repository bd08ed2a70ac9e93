/*
 * Writes one PDF annotation whose target is a string. The four doubles go to the PowerSetting
 * base. The string is kept raw for the Contents entry, and a converted copy wrapped in string
 * tokens is kept for the action. TestClone reserves a second number in SeatType. TestQueryNin
 * writes the annotation, which refers to that number, and then writes the numbered action object.
 */
using System.Text;
using FlexCel.Core;

namespace FlexCel.Pdf
{
    internal class NodeType : PowerSetting
    {
        private string V10aVersion;
        private string Branch;
        private int SeatType;

        internal NodeType(double BodyRegion, double AccessToken, double ItemLayouts, double BaseDirectory, string Localities)
            : base( BodyRegion,  AccessToken,  ItemLayouts,  BaseDirectory)
        {
            // The string is encoded with ChildDto.RevertToSelf, passed through
            // PartialFactory.IfDelete, decoded with the same encoding and wrapped in the
            // OpenString/CloseString tokens.
            byte[] b = PartialFactory.IfDelete(ChildDto.RevertToSelf.GetBytes(Localities));
            V10aVersion = HttpParameter.TestEqual(TPdfToken.OpenString) + ChildDto.RevertToSelf.GetString(b, 0, b.Length) + HttpParameter.TestEqual(TPdfToken.CloseString);
            Branch = Localities;
        }

        /// <summary>
        /// Besides the base work, this reserves the number of the action object and still returns
        /// the base's AllocStatus.
        /// </summary>
        internal override int TestClone(StartReader EmployerIds)
        {
            base.TestClone(EmployerIds);
            SeatType = EmployerIds.GetImports();
            return AllocStatus;
        }

        internal override void TestQueryNin(PartialInvoker LineTrackers, StartReader FileNames, NoneClass MapPathsToWeb)
        {
            OnDeleteLine(LineTrackers, FileNames);

            GrandChild.IsSealed(LineTrackers, TPdfToken.SubtypeName, TPdfToken.LinkName);

            // The AName entry refers to SeatType, so TestClone must have run before this.
            GrandChild.VerifyMatchIs(LineTrackers, TPdfToken.AName, ExitStatement.CompareUnary(SeatType));

            GrandChild.MatchString(LineTrackers, TPdfToken.ContentsName, Branch);

            Optimize(LineTrackers, FileNames);
            VisitImport(LineTrackers, FileNames);
        }


        /// <summary>
        /// Writes the action object under SeatType, with the wrapped string inserted into the
        /// LinkData token's format.
        /// </summary>
        private void VisitImport(PartialInvoker IsJson, StartReader SomeField2)
        {
            ExitStatement.IntField(SomeField2, IsJson, SeatType);
            GrandChild.GetAssemblies(IsJson);
            OraFormat.AsReadCommand(IsJson, string.Format(System.Globalization.CultureInfo.InvariantCulture, HttpParameter.TestEqual(TPdfToken.LinkData), V10aVersion));
            GrandChild.ShouldBeTrue(IsJson);
            ExitStatement.ButtonClick(IsJson);
        }
    }
}
