using System.Drawing.Drawing2D;
using FlexCel.Core;
using FlexCel.Render;
using FlexCel.Pdf.Filters;
#if(WPF)
#else
using System.Drawing.Printing; 
#endif

//Disable warnings about XML comments
#pragma warning disable 1591

namespace FlexCel.Pdf
{
    internal struct InputTarget
    {
        public readonly string IsInfoEnabled;
        public string LineInput;
        public PromptTextBox[] TheTag;
        public PromptTextBox[] SpinOrbitals;
        public ReaderStrategy TailLength;

        public InputTarget(string text)
        {
            IsInfoEnabled = text;
            TailLength = GetStrategy(text);
            if ((TailLength & ReaderStrategy.ReadDeferred) != 0)
            {
                LineInput = CustomPolicy.GetStackFrame(text, out TheTag, out SpinOrbitals);
                return;
            }

            LineInput = IsInfoEnabled;
            TheTag = null;
            SpinOrbitals = null;
        }

        public bool NewNode
        {
            get
            {
                return (TailLength & ReaderStrategy.INTERR) != 0;
            }
        }

        public bool FrameworkName
        {
            get
            {
                return (TailLength & ReaderStrategy.ReadDeferred) != 0;
            }
        }

        private static ReaderStrategy GetStrategy(string text)
        {
            ReaderStrategy result = ReaderStrategy.MessageText;
            for (int i = 0; i < text.Length; i++)
            {
                if (!InsertedBlock.WriteType(text[i])) result |= ReaderStrategy.INTERR;
                if (CustomPolicy.SignRequest(text[i])) result |= ReaderStrategy.ReadDeferred;
                if (result == ReaderStrategy.PlaceInOutput) return result;
            }
            return result;
        }
    }
}
