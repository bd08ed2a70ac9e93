/*
 * A single shared instance, built with base argument 0, reports FirstEnum.ScrollOwner and returns
 * itself from StatusMessage4.
 */
namespace FlexCel.Core
{
	internal class Accept: NullableGuid
	{
		internal override FirstEnum TheItems
		{
			get {return FirstEnum.ScrollOwner;}
		}
		internal override CountComparer StatusMessage4()
		{
			return this;
		}
		internal static readonly Accept MethodType = new Accept();

		private Accept()
			:base(0)
		{
		}

	}
}
