/*
 * Base for PDF resources named by a prefix token plus a number. OnRowDeleted writes that name,
 * then a reference number that KeyDown6 supplies on the first call and that is reused on later
 * calls.
 */
using System.Globalization;

namespace FlexCel.Pdf
{
    internal abstract class IsValidValues
    {
        protected int Somethings;
        protected int Opcast;
        private TPdfToken Implicit;

        protected IsValidValues(int SpecialsBag, TPdfToken ReadMode)
        {
            this.Somethings = SpecialsBag;
            this.Implicit = ReadMode;
        }

        public void OnRowDeleted(SpinLock2 WaitingForLock, BlackBranchVal TriggerFlags)
        {
            WaitingForLock.GenTestForInts(IsExpression.EmitArrayNew(Implicit) + Somethings.ToString(CultureInfo.InvariantCulture) + " ");
            // Zero or less means no number has been assigned yet.
            if (this.Opcast <= 0)
                this.Opcast = TriggerFlags.KeyDown6();

            WaitingForLock.Configured(Opcast);


        }

    }
}
