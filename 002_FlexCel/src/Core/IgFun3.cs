using System;
using FlexCel.Core;

namespace FlexCel.Core
{
    internal sealed class RefreshToken : OutputCache
    {
        internal RefreshToken(int HasEquals, Connection ProfileValues, TheConstructor CurrentProcess)
            : base(HasEquals, ProfileValues, CurrentProcess, 0, false, false)
        {
        }

        /// <summary>
        /// Keeps the running maximum. The first value (SomeField1) always replaces the seed, so a
        /// seed of zero cannot hide values that are all negative.
        /// </summary>
        internal override void BuildCache(double IsProcessing, ref double FauxResultPath, bool SomeField1, AfterMapAction RequestFormat)
        {
            if (SomeField1 || IsProcessing > FauxResultPath)
            {
                FauxResultPath = IsProcessing;
            }
        }

        /// <summary>
        /// The incoming mode is ignored and replaced by a fixed one.
        /// </summary>
        internal override object HasView(BookSearchItem OperationType, CaseLabel CustomerId, AfterMapAction Member1, CompileTask IsDecrement, ToDoCommonUtil FileReader)
        {
            return base.HasView(OperationType, CustomerId, (AfterMapAction)RefSym2.PendingCalls, IsDecrement, FileReader);
        }
    }

    internal sealed class People : OutputCache
    {
        internal People(int NonSerialized, Connection MarkMap, TheConstructor IsCompiling)
            : base(NonSerialized, MarkMap, IsCompiling, 0, true, false)
        {
        }

        /// <summary>
        /// Same as RefreshToken: take the first value, then keep it only when a larger one comes.
        /// </summary>
        internal override void BuildCache(double ReadOutEvents, ref double IsMultiline, bool NewInfoPrompt, AfterMapAction MainToolBar)
        {
            if (NewInfoPrompt || ReadOutEvents > IsMultiline)
            {
                IsMultiline = ReadOutEvents;
            }
        }

        internal override object HasView(BookSearchItem MessageType, CaseLabel ArrowVisible, AfterMapAction AllEvents1, CompileTask Manifest, ToDoCommonUtil AccelGroup)
        {
            return base.HasView(MessageType, ArrowVisible, (AfterMapAction)RefSym2.TfPos2, Manifest, AccelGroup);
        }
    }
}
