/*
 * The indexer always reads zero and discards any value assigned.
 */
namespace FlexCel.Pdf
{
internal class JsonConvert
{
	public int AttributeRole;
	
	public int this[int LBracketToken]
	{
		get
		{
			return 0;
		}
		set
		{
		}
	}
}}
