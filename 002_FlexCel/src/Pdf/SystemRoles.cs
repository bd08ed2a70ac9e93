/*
 * DerivedPerson whose LoadType binary-searches a ushort array: ImportTypeBase sizes the array and
 * IsVoid fills it slot by slot.
 */
namespace FlexCel.Pdf
{
    using System;

    internal class SystemRoles : DerivedPerson
    {
        private ushort[] CronExpression;

        public void ImportTypeBase(int WrappedTarget)
        {
            CronExpression = new ushort[WrappedTarget];
        }

        public void IsVoid(int RootDirectory, ushort BaseReader)
        {
            CronExpression[RootDirectory] = BaseReader;
        }

        /// <summary>
        /// Needs the array filled in ascending order. It returns the index of a match, or a
        /// negative number, the bitwise complement of the insertion point, when absent.
        /// </summary>
        public override int LoadType(ushort NumParams)
        {
            return Array.BinarySearch<ushort>(CronExpression, NumParams);
        }
    }
}
