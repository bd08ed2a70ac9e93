/*
 * Orders HtmlElement values by Disposed ascending, for the binary search in MapEquivalence.
 */
using System.Collections.Generic;

using FlexCel.Pdf;



namespace FlexCel.Pdf

{

    internal class SparkleShare : IComparer<HtmlElement>

    {

        /// <summary>
        /// Shared stateless instance.
        /// </summary>
        public static SparkleShare PricingService = new SparkleShare();
        public int Compare(HtmlElement SourceVersion, HtmlElement VisitorPlugins)
        {
            return SourceVersion.Disposed.CompareTo(VisitorPlugins.Disposed);
        }

    }

}
