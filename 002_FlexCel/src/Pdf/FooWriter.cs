/*
 * Collects MessageBase items for one page and writes them out. BinaryText gives each item an
 * object id through GetRunLength. It returns a bracketed list of their references followed by any
 * text from RegisterModel.GetOrSet. GetFileInfo then asks each item to write itself.
 */
namespace FlexCel.Pdf
{
	using System.Collections.Generic;
	using System.Text;
	using FlexCel.Core;

    internal class FooWriter
    {
        private List<MessageBase> UserInitiated = new List<MessageBase>();

        private int CurrentContent
        {
            get { return UserInitiated.Count; }
        }

        /// <summary>
        /// True as soon as any item was added; otherwise DataSource decides.
        /// </summary>
        internal bool IsAsynchronous(RegisterModel DataSource, int BlobContext, int PreviousChar)
        {
            if (CurrentContent > 0) { return true; }
            return DataSource.WriteRegex(BlobContext, PreviousChar);
        }

        internal string BinaryText(Scanline BlacklistHosts, InputKind Forwarders, RegisterModel Processes, int OutputCount, int ShouldIgnore)
        {
            StringBuilder Result = new StringBuilder();

            int NMessages = CurrentContent;
            for (int j = 0; j < NMessages; j++)
            {
                // In MessageBase, GetRunLength also stores the id in LastWriteDate, the value
                // RemoveListener opens the item's object with.
                int Item = UserInitiated[j].GetRunLength(Forwarders);
                if (j > 0) Result.Append(" ");
                Result.Append(DeniedToHandle.AsyncNewObject(Item));
            }
            string Font = Processes.GetOrSet(BlacklistHosts, Forwarders, OutputCount, ShouldIgnore);

            if (Font.Length > 0)
            {
                Result.Append(" ");
                Result.Append(Font);
            }

            // With no items and no extra text the result is an empty string, not an empty array.
            if (Result.Length == 0) return string.Empty;
            return SepCodSym.AssignSetting(TPdfToken.OpenArray) + Result.ToString() + SepCodSym.AssignSetting(TPdfToken.CloseArray);
        }

        internal void GetFileInfo(Scanline OutputMode, InputKind EmittedEvents, Subscriber IsPublished)
        {
            int NMessages = CurrentContent;
            for (int i = 0; i < NMessages; i++)
                UserInitiated[i].EnqueueTask(OutputMode, EmittedEvents, IsPublished);
        }

        internal void ConstructType(MessageBase WrappedProxy)
        {
            UserInitiated.Add(WrappedProxy);
        }
    }
}
