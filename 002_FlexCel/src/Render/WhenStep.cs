namespace FlexCel.Render;

using System;
using FlexCel.Core;

/// <summary>
/// Projects 3D points into 2D, caching the sines and cosines of the tilt, rotation and planet angles
/// and the scale that comes from the vertical field of view.
/// </summary>
internal class WhenStep
{
    private readonly double sinTilt;
    private readonly double cosTilt;
    private readonly double sinPlanet;
    private readonly double sinRotation;

    /// <summary>
    /// Defaults to 1 so the rotation matrix is the identity before the constructor assigns the real
    /// value.
    /// </summary>
    private readonly double cosRotation = 1;

    private readonly double cosPlanet;

    private readonly double focalScale;

    /// <summary>
    /// Initializes a new instance of the WhenStep class for the given angles, in degrees.
    /// </summary>
    public WhenStep(double tiltAngle, double rotationAngle, double planetAngle, double fieldOfViewY)
    {
        sinTilt = Math.Sin(tiltAngle * System.Math.PI / 180.0);
        cosTilt = Math.Cos(tiltAngle * System.Math.PI / 180.0);

        sinRotation = Math.Sin(rotationAngle * System.Math.PI / 180.0);
        cosRotation = Math.Cos(rotationAngle * System.Math.PI / 180.0);

        sinPlanet = Math.Sin(planetAngle * System.Math.PI / 180.0);
        cosPlanet = Math.Cos(planetAngle * System.Math.PI / 180.0);

        // A field of view of 90 degrees gives a scale of 1; a smaller angle gives a larger scale
        // and a closer view.
        focalScale = 1 / (Math.Tan((fieldOfViewY / 2) * System.Math.PI / 180.0));
    }

    /// <summary>
    /// Rotates the point by planet, rotation and tilt in that order, then divides by depth. A point
    /// whose final depth is zero divides by zero and gives an infinite or NaN result.
    /// </summary>
    public void CreateStub(double rightValue, double upValue, double bottomValue, out double outputLeftValue, out double bottomValue5)
    {
        double tmp = sinPlanet * upValue + cosPlanet * rightValue;

        double tmp2 = cosRotation * tmp - sinRotation * bottomValue;
        double tmp3 = cosRotation * bottomValue + sinRotation * tmp;

        double tmp4 = cosPlanet * upValue - sinPlanet * rightValue;

        double tmp5 = sinTilt * tmp3 + cosTilt * tmp4;
        double tmp6 = cosTilt * tmp3 - sinTilt * tmp4;

        // Perspective divide: with a scale of 1, a point at depth 2 and offset 1 projects to 0.5.
        outputLeftValue = focalScale * tmp2 / tmp6;
        bottomValue5 = focalScale * tmp5 / tmp6;
    }
}
