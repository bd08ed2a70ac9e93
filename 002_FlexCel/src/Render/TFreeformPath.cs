using FlexCel.Core;

namespace FlexCel.Render
{
    internal struct TFreeformPath
    {
        internal bool KeyColumns;
        internal bool EchoInput;
        internal bool[] BaseUri;
        internal TPointF[][] CommandDeploy;

        /// <summary>
        /// Point lists start null, so AddInternal returns false until they are set.
        /// </summary>
        internal TFreeformPath(bool WriteWindow, bool SafeMode)
        {
            BaseUri = null;
            KeyColumns = WriteWindow;
            EchoInput = SafeMode;
            CommandDeploy = null;
        }

        internal bool AddInternal()
        {
            // With no point lists there is nothing to draw.
            if (CommandDeploy == null) return false;

            for (int i = 0; i < CommandDeploy.Length; i++)
            {
                // Null or empty inner lists are skipped; one non-empty list is enough to report
                // points.
                if (CommandDeploy[i] != null && CommandDeploy[i].Length > 0) return true;
            }

            return false;
        }

    }
}
