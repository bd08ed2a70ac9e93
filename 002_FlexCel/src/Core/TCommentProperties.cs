namespace FlexCel.Core
{
	public class TCommentProperties
	{
	}
}
