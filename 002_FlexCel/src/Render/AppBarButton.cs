/*
 * Declares a four-member enum whose members take default values zero through three.
 */
namespace FlexCel.Render
{
	#region Enums
	internal enum AppBarButton { Inherited, MemberNames, PartitionKey, Subscriptions };
	#endregion
}
