/*
 * Adds an integer Hruler to MethodAction. AddKeywords, also behind LookupType, builds a new
 * instance, lets OpenReadAsync fill it, then sets Hruler.
 */
namespace FlexCel.XlsAdapter
{
internal class MyResources: MethodAction
{
	internal int Hruler;

	public MyResources AddKeywords()
	{
		MyResources r = new MyResources();
		OpenReadAsync(r);
		r.Hruler = this.Hruler;


		return r;
	}

	public override ChildObject LookupType()
	{
		return AddKeywords();
	}
}
}
