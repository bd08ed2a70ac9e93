/*
 * Precomputes the sines and cosines of three angles given in degrees, plus a scale taken from the
 * perspective angle, so Advance only multiplies, adds and divides. Advance treats d, startLine and
 * descender as one 3D point and divides the rotated result by its final depth. The fields never
 * change after construction.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Render
{
	//Rotates and projects. This is a perspective projection.
	//It will rotate around Z, Y and X according to the passed values.
	#region ScopeDocument
	internal class ScopeDocument
	{
		private readonly double CbSavedRegs;
		private readonly double FixedArray;
		private readonly double Filter4;
		private readonly double ResponseID;
		private readonly double TotalCommits = 1;
		private readonly double LeftJustify;
		private readonly double IsIndented;

		public ScopeDocument(double degreesX, double degreesY, double degreesZ, double perspective)
		{
			CbSavedRegs = Math.Sin(degreesX * Math.PI / 180.0);
			FixedArray = Math.Cos(degreesX * Math.PI / 180.0);
			IsIndented = Math.Sin(degreesY * Math.PI / 180.0);
			TotalCommits = Math.Cos(degreesY * Math.PI / 180.0);
			Filter4 = Math.Sin(degreesZ * Math.PI / 180.0);
			ResponseID = Math.Cos(degreesZ * Math.PI / 180.0);
			// One over the tangent of half the perspective angle: 90 gives 1, and smaller angles
			// give a larger scale.
			LeftJustify = 1 / Math.Tan((perspective / 2.0) * Math.PI / 180.0);
		}

		public void Advance(double d, double startLine, double descender, out double newX, out double newY)
		{
			//Rotate around Z axis

			double xAfterZRotation = Filter4 * startLine + ResponseID * d;
			double yAfterYRotation = TotalCommits * xAfterZRotation - IsIndented * descender;
			double zAfterYRotation = TotalCommits * descender + IsIndented * xAfterZRotation;
			double xAfterZYRotation = ResponseID * startLine - Filter4 * d;

			//Rotate around X axis
			double yAfterXRotation = CbSavedRegs * zAfterYRotation + FixedArray * xAfterZYRotation;
			double zAfterXYRotation = FixedArray * zAfterYRotation - CbSavedRegs * xAfterZYRotation;

			//Project

			newX = LeftJustify * yAfterYRotation / zAfterXYRotation;
			newY = LeftJustify * yAfterXRotation / zAfterXYRotation;
		}
	}
	#endregion ScopeDocument

}
