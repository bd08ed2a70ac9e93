#if (!COMPACTFRAMEWORK && !SILVERLIGHT && !MONOTOUCH)
using System.Resources;
#endif
using FlexCel.Core;

namespace FlexCel.Pdf
{
    internal class TargetRuntime
    {
		[BlackBranch]
        internal object IdName;
        internal SimpleFactory GlobalCounter = new SimpleFactory();

        public TargetRuntime(object Peer)
        {
            this.IdName = Peer;


        }
        #region Fonts

        //This pair of methods are used when the GetFontData event is called.
        internal bool ExecuteResult()
        {
            return Ckfinite.FdStatic != null || GlobalCounter.FdStatic != null; 
        }

		internal void AddVirtuals(GetFontDataEventArgs ReferencedType)
		{
            if (GlobalCounter.FdStatic != null)
            {
                GlobalCounter.FdStatic(IdName, ReferencedType);
                if (ReferencedType.Applied) return;
            }

            if (Ckfinite.FdStatic != null)
            {
                Ckfinite.FdStatic(IdName, ReferencedType);
                if (ReferencedType.Applied) return;
            }
        }

        //This pair of methods is used when the GetFontFolder event is called.
        internal bool TestMinKey()
        {
            return Ckfinite.NextLocalIndex != null || GlobalCounter.NextLocalIndex != null;
        }

        internal void BindWhere(GetFontFolderEventArgs PurgingStorage)
        {
            if (GlobalCounter.NextLocalIndex != null)
            {
                GlobalCounter.NextLocalIndex(IdName, PurgingStorage);
                if (PurgingStorage.Applied) return;
            }

            if (Ckfinite.NextLocalIndex != null)
            {
                Ckfinite.NextLocalIndex(IdName, PurgingStorage);
                if (PurgingStorage.Applied) return;
            }
        }

        //This pair of methods is used when the GetFontEmbed event is called.
        internal bool OnTextCopied()
        {
            return Ckfinite.UniqueChains != null || GlobalCounter.UniqueChains != null;
        }

        internal void BuildRequest(FontEmbedEventArgs Representation)
        {
            if (GlobalCounter.UniqueChains != null)
            {
                GlobalCounter.UniqueChains(IdName, Representation);
                return;
            }
            if (Ckfinite.UniqueChains != null)
            {
                Ckfinite.UniqueChains(IdName, Representation);
                return;
            }
        }


        #endregion

        internal static SimpleFactory Ckfinite = new SimpleFactory();

    }
}
