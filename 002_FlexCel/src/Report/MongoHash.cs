/*
 * Declares an interface whose single method takes a string and returns an UpdateResult.
 */
namespace FlexCel.Report
{
    internal interface MongoHash
    {
		UpdateResult KeyToKeyInput(string AppDomainID);
	}
}
