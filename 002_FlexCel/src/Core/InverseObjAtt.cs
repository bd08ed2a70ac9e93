using System;

#pragma warning disable 1591    // ignore the warning about missing xmldocs

namespace FlexCel.Core
{
	/// <summary>
	/// Methods flagged with this attribute should call serialize on the type they receive or at least make sure it is a valid 
	/// XmlSerializer type for serialization. This should be used for methods that call new XmlSerializer from the type of the instance.
	/// </summary>
	internal sealed class BehaviorGraph : Attribute
	{
		/// <summary>
		/// Marker attributes only; they carry no data and run no logic.
		/// </summary>
		public BehaviorGraph()
		{
		}
	}

	/// <summary>
	/// Constructors flagged with this attribute should call serialize on the type they receive or at least make sure it is a valid 
	/// XmlSerializer type for serialization. This should be used for constructors that call new XmlSerializer from the type of the instance.
	/// </summary>
	internal sealed class ConstructorMap : Attribute
	{

	}

	/// <summary>
	/// Type flagged with this attribute should include serilize on the type they receive or at least make sure it is a valid 
	/// XmlSerializer type for serialization. This should be used for types that call new XmlSerializer from the type of the instance.
	/// </summary>
	internal sealed class ImageService : Attribute
	{
	}

}
