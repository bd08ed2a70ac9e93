/*
 * Holds an array of SparkleGit items sized by DoKeyRelease; its two setters assign the LeftOperand
 * or the Decimal32 expression of one element.
 */
namespace FlexCel.Pdf
{
    internal class NegativeEnum : AssetFinder
    {
        SparkleGit[] ColorRange;
        internal void DoKeyRelease(int EventStreamId)
        {
            ColorRange = new SparkleGit[EventStreamId];
        }
        internal void AsText(int CanTimeout, TheVarExpr ParentFolder)
        {
            ColorRange[CanTimeout].LeftOperand = ParentFolder;
        }
        internal void GetAbstract(int IsAbstract, TheVarExpr IsCompiling)
        {
            ColorRange[IsAbstract].Decimal32 = IsCompiling;   
        }

    }
}
