/*
 * For each BsonElement the RestClient reports, looks up that element's UInt16 tag list through
 * CorILFrame. For each tag, it resets the client with FromNewFormat and loops while WriteEnumValue
 * returns true. On each pass it offers the client to the tag's nodes until one CreationImpl
 * returns true, starting at nesting depth 0, and then calls WithHeaders.
 */
namespace FlexCel.Pdf
{
    #region Using Directives

    using System;
    #endregion

    #region Class SystemUsers

    internal class SystemUsers : BinderHelper
    {

        internal void DefineType(RestClient Localities, int[] CharacterClass, int ScopeCompleted, SparkleGit CssClass)
        {
            BsonElement[] Tagged = Localities.UseExplict;
            // With no elements there is nothing to dispatch.
            if (Tagged == null || Tagged.Length == 0) return;

            for (int i = 0; i < Tagged.Length; i++)
            {
                UInt16[] SpecType = CorILFrame.FindColumn(Tagged[i]);
                if (SpecType == null) continue;

                for (int j = 0; j < SpecType.Length; j++)
                {
                    // Called once per tag, so every tag starts its own WriteEnumValue loop.
                    Localities.FromNewFormat();
                    while (Localities.WriteEnumValue())
                    {
                        TaggerUtil tgInit = MiddleName[SpecType[j]];
                        for (int k = 0; k < tgInit.CommitPosition.Length; k++)
                        {
                            AttributedNode gs = tgInit.CommitPosition[k];
                            if (gs != null && gs.CreationImpl(Localities, MiddleName, 0, CharacterClass, ScopeCompleted, CssClass, tgInit.GrfStateBits)) break;
                        }
                        Localities.WithHeaders();
                    }
                }
            }
        }
    }
    #endregion
}
