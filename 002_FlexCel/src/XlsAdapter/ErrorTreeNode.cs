/*
 * Builds a new ErrorTreeNode, passes it to the inherited ParseInt, and returns it from NDCTest.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    internal class ErrorTreeNode : ShellExecutor
	{
        public ErrorTreeNode OutputTypes()
        {
            ErrorTreeNode RS = new ErrorTreeNode();
            ParseInt(RS);
            return RS;
        }

        public override CommentBug NDCTest() 
        {return OutputTypes();}
    }
}
