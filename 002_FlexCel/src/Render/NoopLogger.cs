/*
 * Holds only empty methods. TestHex does nothing, and ReadXmlIdent passes a ServiceImage value to
 * one of three private methods whose bodies are empty, so no call here has any effect.
 */
#pragma warning disable 1591

using FlexCel.Core;

namespace FlexCel.Render
{
	internal class NoopLogger
    {
        /// <summary>
        /// Do not use. Test purposes only.
        /// </summary>
        public void TestHex(byte[] data, IFlxGraphics graphics)
        {
        }

        private static void ReadXmlIdent(ServiceImage requestType, long propId, int editorGridConfigId)
        {
            // Values other than the three listed fall to the default branch and do nothing.
            switch (requestType)
            {
                case ServiceImage.NewKeywordRole:
                    GetParents(editorGridConfigId);
                    break;
                case ServiceImage.TheLogs:
                    EmitMain(editorGridConfigId);
                    break;
                case ServiceImage.CtorInvocation:
                    GenerateETag(editorGridConfigId);
                    break;
                default:
                    break;
            }
        }

        private static void GetParents(int id)
        {
        }

        private static void EmitMain(int nTampType)
        {
        }

        private static void GenerateETag(int id)
        {
        }

        public NoopLogger()
        {
        }
    }

}
