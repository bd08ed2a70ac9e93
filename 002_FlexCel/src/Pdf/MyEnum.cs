/*
 * A type 3 (stitching) PDF function that combines child functions with Bounds and Encode arrays.
 * Comparison and hashing include every child in order, so two instances match only when their
 * children match one by one. When written, each child gets an object number if it has none and is
 * referenced by that number in the Functions array.
 */
using System.Text;
using System;
using FlexCel.Core;

namespace FlexCel.Pdf
{
    internal class MyEnum : DbiSecCon
    {
        /// <summary>
        /// Child functions, in the order they are referenced.
        /// </summary>
        readonly DbiSecCon[] IsShared;
        /// <summary>
        /// Bounds array.
        /// </summary>
        double[] HasMeta;
        /// <summary>
        /// Encode array.
        /// </summary>
        double[] Processing;
        internal MyEnum(double[] FileNames, double[] ModelResult, DbiSecCon[] OriginalPath, double[] HasOutModifier, double[] Capabilities)
            : base(3, FileNames, ModelResult)
        {
            this.IsShared = OriginalPath;
            this.HasMeta = HasOutModifier;
            this.Processing = Capabilities;
        }

        public override int CompareTo(object IsNoMangle)
        {
            int result = base.CompareTo(IsNoMangle);
            if (result != 0) return result;


            MyEnum t = IsNoMangle as MyEnum;

            // The child count is compared first, so the loop below never reads past the other
            // array.
            result = IsShared.Length.CompareTo(t.IsShared.Length);
            if (result != 0) return result;

            for (int i = 0; i < IsShared.Length; i++)
            {
                result = IsShared[i].CompareTo(t.IsShared[i]);
                if (result != 0) return result;
            }

            result = Sentinel.FindAncestor(HasMeta, t.HasMeta);
            if (result != 0) return result;



            result = Sentinel.FindAncestor(Processing, t.Processing);
            return result;
        }

        public override int GetHashCode()
        {
            int SharedHash = IsShared.Length;
            // Children are mixed in order with a multiplier of 31, seeded with the count, as
            // SkipWhiteSpace does for numbers.
            foreach (DbiSecCon f in IsShared) SharedHash = unchecked(SharedHash * 31 + f.GetHashCode());
            return BoolLiteral.TryGetOneEntry(new int[] { VerMinor, SkipWhiteSpace(LeaseStatus),
				SkipWhiteSpace(MappingOrder), SharedHash, SkipWhiteSpace(HasMeta), SkipWhiteSpace(Processing)});
        }

        protected override void CloseHandle(LazyInit RootDirectory, CustomProfile1 TestCollection, bool FixedInstances)
        {
            // The Functions value is the child references wrapped in array open and close tokens.
            DelayedOption.Within(RootDirectory, TPdfToken.FunctionsName, ConfirmOrder.GetResolver(TPdfToken.OpenArray) + IsMinima(RootDirectory, TestCollection) + ConfirmOrder.GetResolver(TPdfToken.CloseArray));
            DelayedOption.Within(RootDirectory, TPdfToken.BoundsName, SimpleAnchor.ReadX64Image(HasMeta, true));
            DelayedOption.Within(RootDirectory, TPdfToken.EncodeName, SimpleAnchor.ReadX64Image(Processing, true));
        }

        /// <summary>
        /// For children numbered 5 and 6 the result is ScheduleJobs(5), a space, ScheduleJobs(6)
        /// and a trailing space. Numbers are assigned here, and FindTypeNode keeps any number
        /// already set.
        /// </summary>
        private string IsMinima(LazyInit Exists, CustomProfile1 CompiledType)
        {
            // The capacity is an estimate of 10 characters per child; the builder grows if more is
            // needed.
            StringBuilder secQueryCollection = new StringBuilder(IsShared.Length * 10);

            foreach (DbiSecCon d in IsShared)
            {
                d.FindTypeNode(CompiledType);
                secQueryCollection.Append(SymWriter.ScheduleJobs(d.SystemClass));
                secQueryCollection.Append(" ");
            }

            return secQueryCollection.ToString();
        }
    }
}
