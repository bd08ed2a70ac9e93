/*
 * Pairs two TFlxBorderStyle values in one struct that is copied on assignment.
 */
using FlexCel.Core;

namespace FlexCel.Render
{
	internal struct Launchpad
	{
		public TFlxBorderStyle OrderList;
		public TFlxBorderStyle ErrorHandlers;
	}
}
