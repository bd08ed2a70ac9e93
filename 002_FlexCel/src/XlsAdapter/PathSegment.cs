/*
 * Holds SparkleSetup items. Each method passes its arguments to every item's Keyslots in index
 * order, adding that item's own SchemaProvider where the call takes one. ExternalHttpIp is always
 * 0.
 */
namespace FlexCel.XlsAdapter
{
	#region HyperLinkList
	internal class PathSegment: TBlackWhiteMode
	{
		internal PathSegment(): base(0)
		{
		}

        internal sealed override int ExternalHttpIp
		{
			get
			{
				return 0;
			}
		}

		internal void CloseFigure(XmlBamlNode IsAnonymous, int OrderbyToken, ModelWithGuid Abstract, bool AllHidden, UrlContext ServiceBus)
		{
			for (int j = 0; j < Count; j++) 
			{
				SparkleSetup XLS = this[j];
                XLS.Keyslots.BaseCtorCall(IsAnonymous, OrderbyToken, this[j].SchemaProvider, Abstract, AllHidden, ServiceBus);
			}
		}

		internal void GetMappers(int Existing, ModelWithGuid NodeValue)
		{
			for (int j = 0; j < Count; j++) 
			{
				SparkleSetup XLS = this[j];
                XLS.Keyslots.SaveStreamHead(Existing, this[j].SchemaProvider, NodeValue);
			}
		}

		internal void HandleJoins(CStringId ExamplePrefix)
		{
			for (int j = 0; j < Count; j++) 
			{
				this[j].Keyslots.Route4(ExamplePrefix);
			}
		}
	}
	#endregion

}
