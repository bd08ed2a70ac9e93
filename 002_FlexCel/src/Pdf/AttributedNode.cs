/*
 * Base node with two virtual match-and-apply hooks that return false by default. MsfDirectory and
 * FindsEntity override them, and callers try a tag's nodes in order and stop at the first one that
 * returns true.
 */
namespace FlexCel.Pdf
{
    #region Using Directives

    using System;
    #endregion

    #region Class AttributedNode

    internal abstract class AttributedNode
    {
        public const int V20TypeUris = 100;
        
        
        #region Virtual Methods
        public virtual bool EndOfLine(RestClient IsEmail, BadJob1 TopExpression, int AutoHideDelay, SparkleGit CustomProperty, UInt16 Confidence)
        {
            return false;
        }

        public virtual bool CreationImpl(RestClient Coefficient, BadJob1 NamedArguments, int LastMessage, int[] TargetElement, int IsSecure, SparkleGit IsoDateUtc, UInt16 IsSealed)
        {
            return false;
        }
        #endregion
    }
    #endregion
}
