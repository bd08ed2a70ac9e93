/*
 * Single-method contract: CompleteDeserialization receives the object it is to finish.
 */
namespace FlexCel.Core
{
	internal interface ISafeSerializationData
	{
	    void CompleteDeserialization(object obj);
	}
}
