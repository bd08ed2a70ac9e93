namespace FlexCel.Core
{
	internal class RouteResponses: ActionOption
	{
		internal RouteResponses(int ptgPos, LoggerCacheKey wwActualPolicies, GtkExtensions wwNewProxy)
			: base(ptgPos, wwActualPolicies, wwNewProxy, 0, false, false)
		{
		}

		/// <summary>
		/// Passes the mode value TypeElement.TweetConduit and true as the last argument; everything
		/// else goes straight through to BindBlob.
		/// </summary>
		internal override object ReadUInt16(CommandScript wwBatchSize, LeafMethodList forceRoute, DataReportBase wwPublicBlobName, PintaCore pairs, Manifest wwCurrentSchemas)
		{
			return BindBlob(wwBatchSize, forceRoute, TypeElement.TweetConduit, pairs, wwCurrentSchemas, true);
		}
	}
}
