/*
 * Declares a value struct that pairs two TFlxBorderStyle fields, MasterBus and Painting, copied
 * together on assignment.
 */
using FlexCel.Core;

namespace FlexCel.Render
{
	internal struct MedianEffect
	{
		public TFlxBorderStyle MasterBus;
		public TFlxBorderStyle Painting;
	}
}
