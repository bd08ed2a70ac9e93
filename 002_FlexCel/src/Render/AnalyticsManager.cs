/*
 * Declares three internal enumerations whose members take implicit values starting at zero, in
 * declaration order.
 */
namespace FlexCel.Render
{
	internal enum AzureADGraph
	{
		NotEditing,
		InCheckpoint,
		HscalespinBlue,
		XmlIdentifier
	}

	internal enum BlobAttributes
	{
		SaveId, 
		OAuthConsumer,
		IpLeft,
		ParamCount
	}



	internal enum Commands
	{
		TheName,
	PERCENT,

		SyncingUp
	}
}
