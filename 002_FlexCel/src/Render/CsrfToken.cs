/*
 * Bundles image rendering settings (a number, smoothing and interpolation modes, naming, a color
 * and two flags) into one mutable object. CreateThread returns a new instance with every field
 * copied one by one.
 */
using FlexCel.Core;

namespace FlexCel.Render
{
	internal class CsrfToken
	{
        internal double File2Contents;
        internal TUISmoothingMode ErrorOutput;
        internal TUIInterpolationMode DateTimeNull;
        internal bool ColumnCode;
        internal TImageNaming ExclusiveOr;
        internal TUIColor CreateHandler;
        internal bool HboxBottom;

        internal CsrfToken()
        {
            // The color starts empty rather than at the default struct value.
            CreateHandler = TUIColor.Empty;
        }

	    /// <summary>
	    /// Copies by assignment, so each field in the copy is a separate value and later changes to
	    /// either object don't reach the other.
	    /// </summary>
	    public object CreateThread()
	    {
            return new CsrfToken()
                 {
                     File2Contents = File2Contents,
                     ErrorOutput = ErrorOutput,
                     DateTimeNull = DateTimeNull,
                     ColumnCode = ColumnCode,
                     ExclusiveOr = ExclusiveOr,
                     CreateHandler = CreateHandler,
                     HboxBottom = HboxBottom
                 };
	    }

	}
}
