using FlexCel.Core;
using System.Collections.Generic;

namespace FlexCel.Pdf
{
    class TGlyphSubset
    {

        /// <summary>
        /// Maps each key to its position; positions have to be 0..Count-1 and unique, or
        /// RegisterCache fails.
        /// </summary>
        internal Dictionary<int, int> ResolveLinkTo = new Dictionary<int, int>();
        internal StringUtils ExitCode = new StringUtils();

        internal int[] RegisterCache()
        {
            // Inverts the map, giving the key for each position.
            int[] Indexes = new int[ResolveLinkTo.Count];
            foreach (int Key in ResolveLinkTo.Keys)
                Indexes[ResolveLinkTo[Key]] = Key;

            return Indexes;
        }

        internal bool GetArgCount(int DefaultLabel)
        {
            return ResolveLinkTo.ContainsKey(DefaultLabel);
        }

        public int Bibliography { get { return ResolveLinkTo.Count; } }

        internal bool EscapeHtml(int TargetPath, out int Levels)
        {
            return ResolveLinkTo.TryGetValue(TargetPath, out Levels);
        }

        internal void ParseTestCase(int MessageVersion, int BagType)
        {
            // Throws on a key that is already present.
            ResolveLinkTo.Add(MessageVersion, BagType);
        }

        internal void Rulesets(int Deletions, int FieldSelection, TCodePoints TenantType)
        {
            ParseTestCase(Deletions, FieldSelection);
            ExitCode.NotifyResumed(FieldSelection, TenantType);
        }

        internal int IsTask()
        {
            // Starts at 0, so an empty map or all-negative keys give 0.
            int Max = 0;
            foreach (int Key in ResolveLinkTo.Keys)
            {
                if (Key > Max) Max = Key;
            }
            return Max;
        }

        internal void Test2x1(FlexCel.Core.InstanceOfExpr EqualsSign)
        {
            foreach (int i in ResolveLinkTo.Keys)
            {
                // Negative keys wrap around when cast to uint.
                EqualsSign.Add((uint)i);
            }
        }
    }
}
