using System.Collections.Generic;
using FlexCel.Core;
using FlexCel.Render;

#if(WPF)
namespace FlexCel.XpsAdapter
#else
namespace FlexCel.XlsAdapter
#endif
{
    internal class Promise<K, T> where K:Router3 where T:OpenImagesPad<K>
    {
        private List<T> InactiveCode ;
        internal Promise()
        {
            InactiveCode = new List<T>();
        }

        internal List<T> RenderThreads
        {
            get
            {
                return InactiveCode;
            }
        }

        internal void TableTraffic(TXlsCellRange ProviderHelper,  int ModelResult,  int CurrentProcess, LeafModifier PreviousLine)
        {
            for (int Index = 0; Index < InactiveCode.Count; Index++)
            {
                T Renderer = InactiveCode[Index];

                if (Renderer != null) Renderer.Test2x1x2(ProviderHelper, ModelResult, CurrentProcess, PreviousLine);
            }
        }

        internal void ParseKeyword(TXlsCellRange GoToFileReturn, int JumpOrigins, int CssClass, LeafModifier MainMenu)
        {
            for (int Index = 0; Index < InactiveCode.Count; Index++)
            {
                T Renderer = InactiveCode[Index];
                if (Renderer != null) Renderer.AnalyzeCtor(GoToFileReturn, JumpOrigins, CssClass, MainMenu);
            }
        }

        internal virtual void FindBigWord1(Promise<K, T> DefaultHeight, LeafModifier InnerText)
        {
            for (int Index = 0; Index < InactiveCode.Count; Index++)
            {
                DefaultHeight.InactiveCode.Add(InactiveCode[Index] == null ? default(T) : (T)(InactiveCode[Index].ReturnsJson(InnerText)));
            }
        }

        internal void FindOne(int WhitelistHosts,  int Translation, CodeWriter WrittenEvents)
        {
            for (int Index = 0; Index < InactiveCode.Count; Index++)
            {
                T Renderer = InactiveCode[Index];

                if (Renderer != null) Renderer.GetFileStream(WhitelistHosts, Translation, WrittenEvents);
            }
        }
    }
}
