using System;
using System.Collections.Generic;

namespace FlexCel.Core
{
    /// <summary>
    /// Contains the evaluated values at the time a cache object is evaluated.
    /// </summary>
    /// <remarks>The evaluated value is not the last value copied to the cache object, but the last value evaluated for that object.
    /// This means that we can copy some value to a cache item x, and later if we copy a value of cache#9 and value#0 to it,
    /// this new evaluation will override the first one.</remarks>
    class Foreach
    {
        /// <summary>
        /// Stack of cache frames, one per formula being evaluated; the last entry is the innermost.
        /// </summary>
        private readonly List<ToDoStrings[]> Reader2 = new List<ToDoStrings[]>();

        public int SectionType
        {
            get { return Reader2.Count; }
        }

        public void GetBlobRequest()
        {
            Reader2.Clear();
        }

        /// <summary>
        /// Gets a name of a cache index syntax and returns the evaluated value.
        /// </summary>
        public bool GetIndexName(string ColonToken, out object BaseDirectory)
        {
            // Searches from the innermost frame outwards, so inner names hide outer ones; matching
            // ignores case.
            for (int j = Reader2.Count - 1; j >= 0; j--) //This should normally be the last one.
            {
                if (Reader2[j] != null)
                {
                    for (int i = 0; i < Reader2[j].Length; i++)
                    {
                        if (string.Equals(Reader2[j][i].Aliases, ColonToken, StringComparison.OrdinalIgnoreCase))
                        {
                            // Two-dimensional arrays are copied so callers cannot change the
                            // cached value.
                            BaseDirectory = CreateStore(Reader2[j][i].LastException);
                            return true;
                        }
                    }
                }
            }
            BaseDirectory = ServiceAdded.GoChain;
            return false;
        }

        private object CreateStore(object TextEditor)
        {
            if (TextEditor == null) return null;
            object[,] array = TextEditor as object[,];
            if (array != null)
            {
                object[,] array2 = new object[array.GetLength(0), array.GetLength(1)];
                for (int i = 0; i < array.GetLength(0); i++)
                {
                    for (int j = 0; j < array.GetLength(1); j++)
                    {
                        array2[i, j] = array[i, j];
                    }
                }

                return array2;
            }

            return TextEditor;
        }

        /// <summary>
        /// Should be called before evaluating a formula.
        /// </summary>
        public void AddAssignment(ToDoStrings[] Exists)
        {
            Reader2.Add(Exists);
        }

        [return: Alias("TFormulaValue")]
        public object[] FolderExists(bool Mapped1)
        {
            if (Reader2.Count < 1) FlxMessages.ThrowException(FlxErr.ErrInternal);

            ToDoStrings[] Repository = Reader2[Reader2.Count - 1];
            object[] CloseOnEof = new object[Repository.Length];
            for (int i = 0; i < Repository.Length; i++)
            {
                CloseOnEof[i] = CheckIdWindow.AtMinute(Repository[i].LastException, false, Mapped1);
                // Unevaluated expressions cannot be returned as values and become #VALUE!.
                if (CloseOnEof[i] is FnExpr) CloseOnEof[i] = TFlxFormulaErrorValue.ErrValue;
            }

            return CloseOnEof;
        }

        /// <summary>
        /// Should be called after evaluating a formula.
        /// </summary>
        public void GetSentences4()
        {
            // Must pair with AddAssignment; popping an empty stack is an internal error.
            if (Reader2.Count < 1) FlxMessages.ThrowException(FlxErr.ErrInternal);
            Reader2.RemoveAt(Reader2.Count - 1);
        }

        /// <summary>
        /// Returns the total number of cache objects that we are managing.
        /// </summary>
        public int DoInit()
        {
            if (Reader2.Count < 1) FlxMessages.ThrowException(FlxErr.ErrInternal);
            return Reader2[Reader2.Count - 1].Length;
        }

        public void AnchorPoint1(int LongValue, string OfficeLocation, bool FieldDirection)
        {
            int Index = Reader2.Count - 1;
            if (Index < 0) FlxMessages.ThrowException(FlxErr.ErrInternal);
            if (LongValue < 0) FlxMessages.ThrowException(FlxErr.ErrInternal);
            // An index past the frame is ignored only when FieldDirection is set.
            if (LongValue >= Reader2[Index].Length)
            {
                if (FieldDirection) return;
                FlxMessages.ThrowException(FlxErr.ErrInternal);
            }
            // Each slot may be named once; renaming throws.
            if (!string.IsNullOrEmpty(Reader2[Index][LongValue].Aliases)) FlxMessages.ThrowException(FlxErr.ErrInternal);
            Reader2[Index][LongValue].Aliases = OfficeLocation;
        }

    }
}
