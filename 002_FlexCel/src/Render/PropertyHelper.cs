/*
 * Carries five doubles filled by the constructor in parameter order; the struct computes nothing
 * from them.
 */
using FlexCel.Core;

namespace FlexCel.Render
{
	internal struct PropertyHelper
	{
		public double FromType;
		public double HboxBottom;
		public double RaiseEventRole;
		public double Operator;
		public double Plugins;
		public PropertyHelper(double ConcreteType, double IsAddOn, double SubType, double LowerBound, double XapFile)
		{
			FromType = ConcreteType; 
			HboxBottom = IsAddOn; 
			RaiseEventRole = SubType; 
			Operator = LowerBound; 
			Plugins = XapFile;	
		}
	}
}
