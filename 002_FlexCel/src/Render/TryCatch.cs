using System;
using System.Collections.Generic;
using FlexCel.Core;
#if (COREWIN || METRO || ANDROID || WPF || WINUI || AVALONIA || FLEXCEL_SERVICE || MAUI) && !FULL
using FlexCel.Pdf;
using Color = FlexCel.Core.FlxColor;
using CompoundCoordinateSchema = FlexCel.Core.TDictionary2;
#else
using FlexCel.XlsAdapter;
#endif


namespace FlexCel.Render
{
    /// <summary>
    /// Keeps a list of distinct clipping shapes and gives each one a numbered name.
    /// </summary>
    internal class TryCatch
    {
        private string NamePrefix;

        private Dictionary<ATransientSet, int> ClipIndexes = new Dictionary<ATransientSet, int>();
        private List<ATransientSet> Clips = new List<ATransientSet>();

        internal TryCatch(string AllNodes)
        {
            if (AllNodes == null) { this.NamePrefix = ""; return; }
            this.NamePrefix = AllNodes;
        }

        /// <summary>
        /// Adds a clipping shape if it is not stored yet, and returns its name.
        /// </summary>
        internal string OptimizeBranch(ATransientSet TypeToValidate)
        {
            int existingIndex;
            if (ClipIndexes.TryGetValue(TypeToValidate, out existingIndex)) return CsvHeaderTest(existingIndex);
            Clips.Add(TypeToValidate);
            ClipIndexes[TypeToValidate] = Clips.Count;
            return CsvHeaderTest(Clips.Count);
        }

        /// <summary>
        /// Gets the name for a given clip index.
        /// </summary>
        public string CsvHeaderTest(int MemberNames)
        {
            return NamePrefix + "clip" + MemberNames.ToString("00");
        }

        /// <summary>
        /// Gets the total number of clipping shapes currently stored.
        /// </summary>
        public int KeyboardId
        {
            get { return Clips.Count; }
        }

        /// <summary>
        /// Gets the clipping shape stored at the given position.
        /// </summary>
        public ATransientSet this[int EmptyTemplate]
        {
            get { return Clips[EmptyTemplate]; }
        }
    }

}
