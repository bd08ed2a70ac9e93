/*
 * Spreadsheet formula functions built around a shared normal-distribution core. Article holds
 * static helpers: GetPageHtml computes a cumulative normal value, GetCertificate inverts it by
 * Newton iteration, and three small routines evaluate polynomials. The sealed subclasses read
 * their arguments in a fixed order with EvaluateNext and pass any incoming error value through
 * unchanged. A value that will not convert becomes ErrValue, and an out-of-range value becomes
 * ErrNum, before any math runs. XshdSpan and ClientBase go through TUnaryNumberFunction's
 * MinusKey1, while ScaleFactor and CFormatString use closed exponential forms without the shared
 * helpers.
 */
using System;
using FlexCel.Core;
using FlexCel.Pdf;

namespace FlexCel.Core
{
	#region EntityResolver
	/// <summary>
	/// Adds no members of its own; it only fixes the first ProductsModule constructor argument to
	/// false.
	/// </summary>
	internal sealed class EntityResolver: ProductsModule
	{
		internal EntityResolver(TParsedTokenKind m_TracePoint, TFunctionAndCache m_Authority): base(false, m_TracePoint, m_Authority)
        {

		}

    }
    #endregion
}
namespace FlexCel.Core
{
	#region Article
	/// <summary>
	/// Abstract base for several formula functions; all of its numeric helpers are static, so
	/// subclasses and unrelated classes such as XshdSpan call them as Article.GetPageHtml and
	/// Article.GetCertificate without an instance.
	/// </summary>
	internal abstract class Article: TFunctionToken
	{
		internal Article(int m_FaxEditor, TParsedTokenKind m_BeamScheme, TFunctionAndCache m_Wholesome): base(m_FaxEditor, m_BeamScheme, m_Wholesome)
        {

		}

        #region The normal distribution under the names NORMSDIST and LOGNORMDIST call
        /// <summary>
        /// Both aliases forward unchanged to GetPageHtml, so any change to GetPageHtml changes them
        /// too.
        /// </summary>
        internal static double ValidateCopier(double z) { return GetPageHtml(z); }
        internal static double IListInsert(double z) { return GetPageHtml(z); }
        #endregion

        /// <summary>
        /// This might look odd, but the point is storing the values in memory, so they don't get optimized
        /// when going out of range.
        /// </summary>
        protected static double BaseInvocation()
        {
            // 2^-52 is the gap between 1.0 and the next larger double; GetPageHtml treats any |z|
            // at or below it as having z squared equal to zero.
            return  Math.Pow(2.0, -52.0);
        }

        /// <summary>
        /// Splits |z| into three ranges (up to 0.66291, up to sqrt(32), beyond). Each range uses
        /// its own rational approximation built from the coefficient tables below. Any exception,
        /// NaN or subnormal result comes back as 0. A NaN input fails both range tests, lands in
        /// the last branch and ends as 0 through the NaN check.
        /// </summary>
        internal static double GetPageHtml(double m_CommentTemplate)
        {
            double[] p = new double[] { 2.2352520354606837, 161.02823106855587, 1067.6894854603709, 18154.98125334356, 0.06568233791820745 };
            double[] q = new double[] { 47.202581904688245, 976.0985517377767, 10260.932208618979, 45507.78933502673 };
            double[] r = new double[] { 0.39894151208813466, 8.883149794388377, 93.50665613217785, 597.2702763948002, 2494.5375852903726, 6848.190450536283, 11602.65143764735, 9842.714838383978, 1.0765576773720192e-08 };
            double[] s = new double[] { 22.266688044328117, 235.387901782625, 1519.3775994075547, 6485.558298266761, 18615.571640885097, 34900.95272114598, 38912.00328609327, 19685.429676859992 };
            double[] t = new double[] { 0.215898534057957, 0.12740116116024736, 0.022235277870649807, 0.0014216191932278934, 2.9112874951168793e-05, 0.023073441764940174 };
            double[] u = new double[] { 1.284260096144911, 0.4682382124808651, 0.06598813786892856, 0.0037823963320275824, 7.297515550839662e-05 };

            const double h = 8.0 / 5.0;
            const double sqp = 0.3989422804014327;

            double ret = 0;

            try
            {
                double e = 0.0;
                double y = Math.Abs(m_CommentTemplate);
                // Central range: a rational function of z squared gives an offset that is added to
                // 0.5, keeping the sign of z. For z = 0 every product is 0, so temp is 0 and the
                // result is exactly 0.5.
                if (y <= 0.66291e+0)
                {
                    double xsq = 0.0;
                    // Below 2^-52, xsq stays 0, so the result collapses to 0.5 + z * p[3] / q[3]
                    // with no squaring of a tiny value.
                    if (y > BaseInvocation())
                    {
                        xsq = m_CommentTemplate * m_CommentTemplate;
                    }

                    double xnum = p[4] * xsq;
                    double xden = xsq;
                    for (int i = 0; i < 3; i++)
                    {
                        xnum = (xnum + p[i]) * xsq;
                        xden = (xden + q[i]) * xsq;
                    }

                    double temp = m_CommentTemplate * (xnum + p[3]) / (xden + q[3]);
                    ret = 0.5 + temp;
                }
                else if (y <= Math.Sqrt(32.0)) //y<=sq(32)
                {
                    // Middle range: a rational function of y gives the lower tail for -|z|.
                    // Positive z is then flipped to 1 - tail.
                    double xnum = r[8] * y;
                    double xden = y;
                    for (int i = 0; i < 7; i++)
                    {
                        xnum = (xnum + r[i]) * y;
                        xden = (xden + s[i]) * y;
                    }

                    double temp = (xnum + r[7]) / (xden + s[7]);

                    // xsq is y rounded down to a multiple of 1/h = 0.625, and del = y² - xsq². So
                    // the two Exp factors multiply to exp(-y²/2). For example, y = 1 gives xsq =
                    // 0.625 and del = 0.609375, and 0.390625 + 0.609375 = 1.
                    double xsq = Math.Floor(y * h) / h;
                    double del = (y - xsq) * (y + xsq);

                    ret = Math.Exp(-(xsq * xsq * 0.5)) * Math.Exp(-(del * 0.5)) * temp;
                    e = 1.0 - ret;
                    if (m_CommentTemplate > 0.0)
                    {
                        ret = e;
                    }
                }
                else
                {
                    // Far range: the rational function runs in 1/z². Results here sit very close
                    // to 0 or 1, and once the Exp factors underflow to 0 a positive z returns
                    // exactly 1.
                    ret = 0.0;
                    double xsq = 1.0 / (m_CommentTemplate * m_CommentTemplate);
                    double xnum = t[5] * xsq;
                    double xden = xsq;
                    for (int i = 0; i < 4; i++)
                    {
                        xnum = (xnum + t[i]) * xsq;
                        xden = (xden + u[i]) * xsq;
                    }
                    ret = xsq * (xnum + t[4]) / (xden + u[4]);
                    ret = (sqp - ret) / y;

                    // This floor uses the signed argument rather than y, and the identity still
                    // holds for negative values. For z = -6: xsq = -6.25, del = -3.0625, and
                    // 39.0625 - 3.0625 = 36 = z².
                    xsq = Math.Floor(m_CommentTemplate * h) / h;
                    double del = (m_CommentTemplate - xsq) * (m_CommentTemplate + xsq);

                    ret = Math.Exp(-(xsq * xsq / 2.0)) * Math.Exp(-(del / 2.0)) * ret;
                    e = 1.0 - ret;
                    if (m_CommentTemplate > 0.0)
                    {
                        ret = e;
                    }
                }
            }
            catch (OverflowException)
            {
                return 0;
            }
            catch (ArithmeticException) 
            {
                return 0;
            }

            // Subnormal results are forced to 0 along with NaN, so callers never see a denormal
            // probability.
            if (FlxUtils.IsSubnormal(ret) || double.IsNaN(ret)) ret = 0;
            return ret;
        }

        /// <summary>
        /// Evaluates a polynomial with coefficients in ascending power, so index 0 is the constant
        /// term. For {1, 2, 3} at x = 2 it gives 1 + 4 + 12 = 17.
        /// </summary>
        protected static double ValidateToken(double[] m_Delay, double m_CommentTemplate)
        {
            double sum = 0;
            double z = 1;
            for (int i = 0; i < m_Delay.Length; i++)
            {
                sum = sum + m_Delay[i] * z;
                z = z * m_CommentTemplate;
            }
            return sum;
        }

        /// <summary>
        /// Same sum as ValidateToken but with coefficients in descending power, so the last element
        /// is the constant term. For {1, 2, 3} at x = 2 it gives 3 + 2·2 + 1·4 = 11.
        /// </summary>
        protected static double AddLocal(double[] m_ColumnExceptionString, double m_CommentTemplate)
        {
            double sum = 0;
            double z = 1;
            for (int i = m_ColumnExceptionString.Length - 1; i >= 0; i--)
            {
                sum = sum + m_ColumnExceptionString[i] * z;
                z = z * m_CommentTemplate;
            }
            return sum;
        }

        /// <summary>
        /// Descending-power polynomial like AddLocal, plus an implied leading coefficient of 1 at
        /// power Length. After the loop z equals x^Length. For {2, 3} at x = 2 it gives 3 + 4 + 4 =
        /// 11.
        /// </summary>
        protected static double Defiddler(double[] m_CheckboxGeneratorAttributes, double m_InspectionToken)
        {
            double sum = 0;
            double z = 1;
            for (int i = m_CheckboxGeneratorAttributes.Length - 1; i >= 0; i--)
            {
                sum = sum + m_CheckboxGeneratorAttributes[i] * z;
                z = z * m_InspectionToken;
            }
            sum += z;
            return sum;
        }

        /// <summary>
        /// Starting guess for GetCertificate, a rational approximation in y = sqrt(-2 ln w) that
        /// gets near the answer so Newton converges in a few steps. It returns a negative value for
        /// inputs up to 0.5. Inputs above 0.5 are folded to 1 - p and give a positive one.
        /// </summary>
        private static double RepeatTest2(double m_ExportIssue)
        {
            double[] a = new double[] { 0.099348462606, 0.588581570495, 0.531103462366, 0.10353775285, 0.0038560700634 };

            double[] b = new double[] { -0.322232431088, -1, -0.342242088547, -0.0204231210245, -4.53642210148e-05 };

            // Callers inside this class always pass w <= 0.5, so the sign stays -1 and the guess
            // is negative. The fold to 1 - p only matters for direct calls with p > 0.5.
            double sgn = -1.0;
            double w = m_ExportIssue;
            if (m_ExportIssue > 0.5)
            {
                sgn = 1.0;
                w = 1.0 - m_ExportIssue;
            }
            // At w = 0 the logarithm is negative infinity and y becomes infinite. This is why the
            // callers exclude 0 and 1 before reaching GetCertificate.
            double y = Math.Sqrt(-(2.0 * Math.Log(w)));
            double x = y + ValidateToken(b, y) / ValidateToken(a, y);
            return sgn * x;
        }
        
        /// <summary>
        /// Works on the lower half (w &lt;= 0.5), where the answer is negative, and mirrors the
        /// sign back for inputs above 0.5. Because of this folding, p and 1 - p give answers of
        /// equal size and opposite sign.
        /// </summary>
        internal static double GetCertificate(double m_ExportIssue)
        {
            double w = m_ExportIssue;
            if (m_ExportIssue > 0.5) w = 1.0 - m_ExportIssue;
            double x = RepeatTest2(w);
            double x_old = x;
            // Newton step: the error GetPageHtml(x) - w is divided by the normal density at x,
            // which is the derivative of the cumulative value. The loop stops once a step is below
            // 1e-13 of x, and is capped at 100 iterations.
            for (int i = 0; i < 100; i++)
            {
                double t = (GetPageHtml(x) - w)/(0.3989422804014326*Math.Exp(-0.5*x*x));
                x -= t;
                if (Math.Abs(t/x) < 1E-13)
                {
                    if (m_ExportIssue <= 0.5) return x;
                    else return -x;
                }
            }
            // If the loop never meets the tolerance, the starting guess from RepeatTest2 is
            // returned, not the last Newton iterate.
            if (m_ExportIssue <= 0.5) return x_old;
            else return -x_old;
        }

        #region The same helpers under the names the gamma and chi-square functions call
        /// <summary>
        /// These four forward unchanged. ToVendor uses descending coefficient order (AddLocal), and
        /// ExecuteHandler adds the implied leading 1 (Defiddler).
        /// </summary>
        protected static double StoreValue() { return BaseInvocation(); }
        internal static double LongDateTest(double p) { return GetCertificate(p); }
        internal static double ToVendor(double[] Coefs, double x) { return AddLocal(Coefs, x); }
        internal static double ExecuteHandler(double[] Coefs, double x) { return Defiddler(Coefs, x); }
        #endregion
    }
    #endregion
}
namespace FlexCel.Core
{
	#region IgeMacMenu
	internal sealed class IgeMacMenu: Article
	{
		/// <summary>
		/// Four values are read by Evaluate, in this order: cumulative flag, divisor, offset, then
		/// the value being standardised.
		/// </summary>
		internal IgeMacMenu(TParsedTokenKind m_TracePoint, TFunctionAndCache m_Authority): base(4/*v*/, m_TracePoint, m_Authority)
        {

		}

        internal override object Evaluate(TParsedTokenList m_Focus, TFormulaCellContext registrationRequest, TRangeAggregator m_MediaType, TEvalState m_SubsequentPin, TEvaluationId m_ConversionInProgress)
        {
            bool m_SessionInfoConfig;
            object mn_ValidRadiobutton = m_Focus.EvaluateNext(registrationRequest, m_SubsequentPin, m_ConversionInProgress);
            if (mn_ValidRadiobutton is TFlxFormulaErrorValue) return mn_ValidRadiobutton;
            // UpdateSeats turns the first argument into a bool that chooses between the cumulative
            // result and the density.
            if (!TParsedToken.UpdateSeats(mn_ValidRadiobutton, out m_SessionInfoConfig)) return TFlxFormulaErrorValue.ErrValue;

            double m_REscapingCacheV;
            object m_EstablishingPersistence = m_Focus.EvaluateNext(registrationRequest, m_SubsequentPin, m_ConversionInProgress);
            if (m_EstablishingPersistence is TFlxFormulaErrorValue) return m_EstablishingPersistence;
            if (!TParsedToken.Whitespace(m_EstablishingPersistence, out m_REscapingCacheV, registrationRequest.Dates1904)) return TFlxFormulaErrorValue.ErrValue;
            // The divisor must be strictly positive; zero would make entranceD infinite or NaN.
            if (m_REscapingCacheV <= 0) return TFlxFormulaErrorValue.ErrNum;

            double m_HarqQoS;
            object m_WpanModule = m_Focus.EvaluateNext(registrationRequest, m_SubsequentPin, m_ConversionInProgress);
            if (m_WpanModule is TFlxFormulaErrorValue) return m_WpanModule;
            if (!TParsedToken.Whitespace(m_WpanModule, out m_HarqQoS, registrationRequest.Dates1904)) return TFlxFormulaErrorValue.ErrValue;

            double m_ImpulseResponserW;
            object m_AccessingConfiguration = m_Focus.EvaluateNext(registrationRequest, m_SubsequentPin, m_ConversionInProgress);
            if (m_AccessingConfiguration is TFlxFormulaErrorValue) return m_AccessingConfiguration;
            if (!TParsedToken.Whitespace(m_AccessingConfiguration, out m_ImpulseResponserW, registrationRequest.Dates1904)) return TFlxFormulaErrorValue.ErrValue;

            // For example, divisor 2, offset 3 and value 3 give entranceD = 0, and the cumulative
            // branch returns GetPageHtml(0) = 0.5.
            double entranceD = (m_ImpulseResponserW - m_HarqQoS) / m_REscapingCacheV;

            if (m_SessionInfoConfig)
            {
                return Article.GetPageHtml(entranceD);
            }
            else
            {
                double entrance2 = entranceD * entranceD / 2.0;
                // The density branch skips GetPageHtml and evaluates exp(-d²/2) directly, scaled
                // down by the divisor.
                return 1.0 / Math.Sqrt(6.283185307179586) / m_REscapingCacheV * Math.Exp(-entrance2);
            }
        }

    }
    #endregion
}
namespace FlexCel.Core
{
	#region InProcAdapter
	internal sealed class InProcAdapter: Article
	{
		/// <summary>
		/// Reads three values in order: a positive scale, a shift and a probability. It returns the
		/// inverse-normal value stretched by the scale and moved by the shift.
		/// </summary>
		internal InProcAdapter(TParsedTokenKind m_TracePoint, TFunctionAndCache m_Authority): base(3, m_TracePoint, m_Authority)
        {

		}

        internal override object Evaluate(TParsedTokenList m_Focus, TFormulaCellContext registrationRequest, TRangeAggregator m_MediaType, TEvalState m_SubsequentPin, TEvaluationId m_ConversionInProgress)
        {
            double m_AbovePushConfigStreamQoS;
            object m_PairWebView = m_Focus.EvaluateNext(registrationRequest, m_SubsequentPin, m_ConversionInProgress);
            if (m_PairWebView is TFlxFormulaErrorValue) return m_PairWebView;
            if (!TParsedToken.Whitespace(m_PairWebView, out m_AbovePushConfigStreamQoS, registrationRequest.Dates1904)) return TFlxFormulaErrorValue.ErrValue;
            if (m_AbovePushConfigStreamQoS <= 0.0) return TFlxFormulaErrorValue.ErrNum;

            double m_InspectionProject;
            object m_ExportStatus = m_Focus.EvaluateNext(registrationRequest, m_SubsequentPin, m_ConversionInProgress);
            if (m_ExportStatus is TFlxFormulaErrorValue) return m_ExportStatus;
            if (!TParsedToken.Whitespace(m_ExportStatus, out m_InspectionProject, registrationRequest.Dates1904)) return TFlxFormulaErrorValue.ErrValue;

            double m_BarcodeTag;
            object m_AnnouncementException = m_Focus.EvaluateNext(registrationRequest, m_SubsequentPin, m_ConversionInProgress);
            if (m_AnnouncementException is TFlxFormulaErrorValue) return m_AnnouncementException;
            if (!TParsedToken.Whitespace(m_AnnouncementException, out m_BarcodeTag, registrationRequest.Dates1904)) return TFlxFormulaErrorValue.ErrValue;

            // The probability must lie strictly between 0 and 1, because GetCertificate takes Log
            // of p or 1 - p.
            if (m_BarcodeTag <= 0.0 || m_BarcodeTag >= 1.0) return TFlxFormulaErrorValue.ErrNum;

            double rCert = Article.GetCertificate(m_BarcodeTag);

            // At a probability of 0.5 the inverse-normal value is near zero, so the result is
            // close to m_InspectionProject.
            return rCert * m_AbovePushConfigStreamQoS + m_InspectionProject;
        }

    }
    #endregion
}
namespace FlexCel.Core
{
    #region XshdSpan
    /// <summary>
    /// One-argument function; TUnaryNumberFunction supplies the converted number to MinusKey1,
    /// which returns the cumulative normal value with no range check.
    /// </summary>
    internal sealed class XshdSpan : TUnaryNumberFunction
	{
        internal XshdSpan(TParsedTokenKind m_TracePoint, TFunctionAndCache m_Authority): base(m_TracePoint, m_Authority)
        {


        }

        protected override object MinusKey1(double m_ExportIssue, bool m_DistortionSecure)
        {
            return Article.GetPageHtml(m_ExportIssue);
        }
    }
    #endregion
}
namespace FlexCel.Core
{
	#region ClientBase
	internal sealed class ClientBase: TUnaryNumberFunction
	{
		internal ClientBase(TParsedTokenKind m_TracePoint, TFunctionAndCache m_Authority): base(m_TracePoint, m_Authority)
        {

		}

        protected override object MinusKey1(double m_ExportIssue, bool m_DistortionSecure)
        {
            double x = m_ExportIssue;

            // Both ends are rejected because GetCertificate would take the logarithm of zero
            // there.
            if (x <= 0 || x >= 1)return TFlxFormulaErrorValue.ErrNum;

            return Article.GetCertificate(x);
        }
    }
    #endregion
}
namespace FlexCel.Core
{
	#region KeyMatcher
	/// <summary>
	/// The argument count comes from the caller, but Evaluate always reads three values: a positive
	/// divisor, a shift, and a positive value whose natural logarithm is standardised.
	/// </summary>
	internal sealed class KeyMatcher: Article
	{
		internal KeyMatcher(int m_FaxEditor, TParsedTokenKind m_TracePoint, TFunctionAndCache m_Authority): base(m_FaxEditor, m_TracePoint, m_Authority)
        {

		}

        internal override object Evaluate(TParsedTokenList m_Focus, TFormulaCellContext registrationRequest, TRangeAggregator m_MediaType, TEvalState m_SubsequentPin, TEvaluationId m_ConversionInProgress)
        {
            double m_AntinodalTemplate;
            object m_ExportBase = m_Focus.EvaluateNext(registrationRequest, m_SubsequentPin, m_ConversionInProgress);
            if (m_ExportBase is TFlxFormulaErrorValue) return m_ExportBase;
            if (!TParsedToken.Whitespace(m_ExportBase, out m_AntinodalTemplate, registrationRequest.Dates1904)) return TFlxFormulaErrorValue.ErrValue;
            if (m_AntinodalTemplate <= 0.0) return TFlxFormulaErrorValue.ErrNum;
            

            double m_FullSize;
            object m_DownScatter = m_Focus.EvaluateNext(registrationRequest, m_SubsequentPin, m_ConversionInProgress);
            if (m_DownScatter is TFlxFormulaErrorValue) return m_DownScatter;
            if (!TParsedToken.Whitespace(m_DownScatter, out m_FullSize, registrationRequest.Dates1904)) return TFlxFormulaErrorValue.ErrValue;

            double m_ScatteredClassicF;
            object m_QosMarkingHandler = m_Focus.EvaluateNext(registrationRequest, m_SubsequentPin, m_ConversionInProgress);
            if (m_QosMarkingHandler is TFlxFormulaErrorValue) return m_QosMarkingHandler;
            if (!TParsedToken.Whitespace(m_QosMarkingHandler, out m_ScatteredClassicF, registrationRequest.Dates1904)) return TFlxFormulaErrorValue.ErrValue;

            // The value must be positive for Math.Log. For example, value e with shift 1 gives (1
            // - 1) / divisor = 0 and a result of 0.5.
            if (m_ScatteredClassicF <= 0) return TFlxFormulaErrorValue.ErrNum;
            return Article.GetPageHtml((System.Math.Log(m_ScatteredClassicF) - m_FullSize) / m_AntinodalTemplate);
            
        }
    }
    #endregion
}
namespace FlexCel.Core
{
    #region IssueMarker
    internal sealed class IssueMarker : Article
	{
		internal IssueMarker(TParsedTokenKind m_TracePoint, TFunctionAndCache m_Authority): base(3, m_TracePoint, m_Authority)
        {


		}

        /// <summary>
        /// Reads a positive multiplier d, an offset, and a probability strictly inside (0, 1). It
        /// returns Exp(offset + d · inverse-normal(probability)), so every result is positive.
        /// </summary>
        internal override object Evaluate(TParsedTokenList m_Focus, TFormulaCellContext registrationRequest, TRangeAggregator m_MediaType, TEvalState m_SubsequentPin, TEvaluationId m_ConversionInProgress)
        {
            double d;
            object m_SocketTransferReason = m_Focus.EvaluateNext(registrationRequest, m_SubsequentPin, m_ConversionInProgress);
            if (m_SocketTransferReason is TFlxFormulaErrorValue) return m_SocketTransferReason;
            if (!TParsedToken.Whitespace(m_SocketTransferReason, out d, registrationRequest.Dates1904)) return TFlxFormulaErrorValue.ErrValue;
            if (d <= 0) return TFlxFormulaErrorValue.ErrNum;

            double m_EqualizerFrameOffset;
            object m_LlcGateway = m_Focus.EvaluateNext(registrationRequest, m_SubsequentPin, m_ConversionInProgress);
            if (m_LlcGateway is TFlxFormulaErrorValue) return m_LlcGateway;
            if (!TParsedToken.Whitespace(m_LlcGateway, out m_EqualizerFrameOffset, registrationRequest.Dates1904)) return TFlxFormulaErrorValue.ErrValue;

            double m_DUnloading;
            object m_FerryConfiguration = m_Focus.EvaluateNext(registrationRequest, m_SubsequentPin, m_ConversionInProgress);
            if (m_FerryConfiguration is TFlxFormulaErrorValue) return m_FerryConfiguration;
            if (!TParsedToken.Whitespace(m_FerryConfiguration, out m_DUnloading, registrationRequest.Dates1904)) return TFlxFormulaErrorValue.ErrValue;
            // Only after this range check is it safe to call GetCertificate, which takes
            // logarithms of p and 1 - p.
            if (m_DUnloading <= 0 || m_DUnloading >= 1) return TFlxFormulaErrorValue.ErrNum;

            double m_NatUpgrade = Article.GetCertificate(m_DUnloading);
            return System.Math.Exp(m_EqualizerFrameOffset + d * m_NatUpgrade);
        }
    }
    #endregion
}
namespace FlexCel.Core
{
    #region ParensFixture
    internal sealed class ParensFixture : Article
	{
		internal ParensFixture(int m_FaxEditor, TParsedTokenKind m_TracePoint, TFunctionAndCache m_Authority): base(m_FaxEditor, m_TracePoint, m_Authority)
        {

		}

        /// <summary>
        /// s starts at -1 to mark that no explicit divisor was supplied. With more than two
        /// arguments the first value read is s, which must be positive. Otherwise s is later
        /// derived from the range itself.
        /// </summary>
        internal override object Evaluate(TParsedTokenList m_Focus, TFormulaCellContext registrationRequest, TRangeAggregator m_MediaType, TEvalState m_SubsequentPin, TEvaluationId m_ConversionInProgress)
        {
            double s = -1;
            if (FArgCount > 2)
            {
                object m_WebhookReplicationTemplate = m_Focus.EvaluateNext(registrationRequest, m_SubsequentPin, m_ConversionInProgress);
                if (m_WebhookReplicationTemplate is TFlxFormulaErrorValue) return m_WebhookReplicationTemplate;
                if (!TParsedToken.Whitespace(m_WebhookReplicationTemplate, out s, registrationRequest.Dates1904)) return TFlxFormulaErrorValue.ErrValue;
                if (s <= 0) return TFlxFormulaErrorValue.ErrNum; //error
            }

            double m_PooledDefault;
            object mm1 = m_Focus.EvaluateNext(registrationRequest, m_SubsequentPin, m_ConversionInProgress);
            if (mm1 is TFlxFormulaErrorValue) return mm1;
            if (!TParsedToken.Whitespace(mm1, out m_PooledDefault, registrationRequest.Dates1904)) return TFlxFormulaErrorValue.ErrValue;

            // mark is recorded just before the range argument is read. It is handed to
            // FillProperties before that same argument is evaluated a second time with a different
            // aggregator.
            int mark = m_Focus.AssignTest();

            // Evaluator.ReadingMode makes the range come back as a TValueAndCount, whose Value
            // divided by Count is used as the mean x. An empty range gives ErrNA.
            object mm2 = m_Focus.EvaluateNextWith(registrationRequest, Evaluator.ReadingMode, m_SubsequentPin, m_ConversionInProgress);
            if (mm2 is TFlxFormulaErrorValue) return mm2;
            TValueAndCount m = mm2 as TValueAndCount;
            if (m == null) return TFlxFormulaErrorValue.ErrValue; //error

            // When InsideGrip is set, Custom is returned as the result instead of a number.
            if (m.InsideGrip) return m.Custom;

            if (m.Count == 0) return TFlxFormulaErrorValue.ErrNA;

            double x = m.Value / m.Count;

            if (s < 0)
            {
                m_Focus.FillProperties(mark);

                // The second pass is built with the mean x. Its Value divided by Count - 1 is
                // taken as a variance whose square root becomes s, so one value or fewer, or a
                // non-positive variance, gives ErrDiv0.
                object mm3 = m_Focus.EvaluateNextWith(registrationRequest, new BoolParser(x, false), m_SubsequentPin, m_ConversionInProgress);
                if (mm3 is TFlxFormulaErrorValue) return mm3;
                TValueAndCount sq = mm3 as TValueAndCount;
                if (sq == null) return TFlxFormulaErrorValue.ErrValue;
                if (sq.InsideGrip) return sq.Custom;
                if (sq.Count <= 1) return TFlxFormulaErrorValue.ErrDiv0;
                double v = sq.Value / (sq.Count - 1);
                if (v <= 0) return TFlxFormulaErrorValue.ErrDiv0;
                s = Math.Sqrt(v);
                if (s <= 0) return TFlxFormulaErrorValue.ErrDiv0;
            }


            // Returns the upper tail of the standardised mean. For mean 5, m_PooledDefault 4, s =
            // 2 and 4 values: (5 - 4) / 2 · 2 = 1, so the result is 1 - GetPageHtml(1) ≈ 0.159.
            return 1.0 - Article.GetPageHtml((x - m_PooledDefault) / s * Math.Sqrt(m.Count));

        }
    }
    #endregion
}
namespace FlexCel.Core
{
	#region ScaleFactor
	internal sealed class ScaleFactor: Article
	{
		/// <summary>
		/// Reads three values in order: cumulative flag, positive rate kk, and non-negative x.
		/// </summary>
		internal ScaleFactor(TParsedTokenKind m_TracePoint, TFunctionAndCache m_Authority): base(3/*v*/, m_TracePoint, m_Authority)
        {

		}

        internal override object Evaluate(TParsedTokenList m_Focus, TFormulaCellContext registrationRequest, TRangeAggregator m_MediaType, TEvalState m_SubsequentPin, TEvaluationId m_ConversionInProgress)
        {
            bool m_SessionInfoConfig;
            object mm1 = m_Focus.EvaluateNext(registrationRequest, m_SubsequentPin, m_ConversionInProgress);
            if (mm1 is TFlxFormulaErrorValue) return mm1;
            if (!TParsedToken.UpdateSeats(mm1, out m_SessionInfoConfig)) return TFlxFormulaErrorValue.ErrValue;

            double kk;
            object mm2 = m_Focus.EvaluateNext(registrationRequest, m_SubsequentPin, m_ConversionInProgress);
            if (mm2 is TFlxFormulaErrorValue) return mm2;
            if (!TParsedToken.Whitespace(mm2, out kk, registrationRequest.Dates1904)) return TFlxFormulaErrorValue.ErrValue;
            if (kk <= 0) return TFlxFormulaErrorValue.ErrNum;

            
            double x;
            object mm3 = m_Focus.EvaluateNext(registrationRequest, m_SubsequentPin, m_ConversionInProgress);
            if (mm3 is TFlxFormulaErrorValue) return mm3;
            if (!TParsedToken.Whitespace(mm3, out x, registrationRequest.Dates1904)) return TFlxFormulaErrorValue.ErrValue;
            // x = 0 is allowed; it gives 0 in the cumulative branch and kk in the other branch.
            if (x < 0) return TFlxFormulaErrorValue.ErrNum;

            if (m_SessionInfoConfig)
            {
                // For example, kk = 2 and x = 0.5 give 1 - e^-1 ≈ 0.632 here and 2·e^-1 ≈ 0.736 in
                // the other branch.
                return 1.0 - Math.Exp(-kk * x);
            }
            else
            {
                return kk * Math.Exp(-kk * x);
            }
        }

    }
    #endregion
}



namespace FlexCel.Core
{
    #region CFormatString
    internal sealed class CFormatString : Article
    {
        /// <summary>
        /// Reads four values in order: cumulative flag, positive scale, positive power kk, and
        /// non-negative x.
        /// </summary>
        internal CFormatString(TParsedTokenKind m_TracePoint, TFunctionAndCache m_Authority) : base(4/*v*/, m_TracePoint, m_Authority)
        {

        }

        internal override object Evaluate(TParsedTokenList m_Focus, TFormulaCellContext registrationRequest, TRangeAggregator m_MediaType, TEvalState m_SubsequentPin, TEvaluationId m_ConversionInProgress)
        {
            bool m_SessionInfoConfig;
            object mm1 = m_Focus.EvaluateNext(registrationRequest, m_SubsequentPin, m_ConversionInProgress);
            if (mm1 is TFlxFormulaErrorValue) return mm1;
            if (!TParsedToken.UpdateSeats(mm1, out m_SessionInfoConfig)) return TFlxFormulaErrorValue.ErrValue;

            double m_AbovePushConfigStreamQoS;
            object mm2 = m_Focus.EvaluateNext(registrationRequest, m_SubsequentPin, m_ConversionInProgress);
            if (mm2 is TFlxFormulaErrorValue) return mm2;
            if (!TParsedToken.Whitespace(mm2, out m_AbovePushConfigStreamQoS, registrationRequest.Dates1904)) return TFlxFormulaErrorValue.ErrValue;
            if (m_AbovePushConfigStreamQoS <= 0) return TFlxFormulaErrorValue.ErrNum;

            double kk;
            object mm3 = m_Focus.EvaluateNext(registrationRequest, m_SubsequentPin, m_ConversionInProgress);
            if (mm3 is TFlxFormulaErrorValue) return mm3;
            if (!TParsedToken.Whitespace(mm3, out kk, registrationRequest.Dates1904)) return TFlxFormulaErrorValue.ErrValue;
            if (kk <= 0) return TFlxFormulaErrorValue.ErrNum;

            double x;
            object mm4 = m_Focus.EvaluateNext(registrationRequest, m_SubsequentPin, m_ConversionInProgress);
            if (mm4 is TFlxFormulaErrorValue) return mm4;
            if (!TParsedToken.Whitespace(mm4, out x, registrationRequest.Dates1904)) return TFlxFormulaErrorValue.ErrValue;
            if (x < 0) return TFlxFormulaErrorValue.ErrNum;

            // Both branches share the term exp(-(x / scale)^kk). For scale 2, kk = 1 and x = 2 the
            // cumulative branch gives 1 - e^-1 ≈ 0.632 and the other gives (1/2)·e^-1 ≈ 0.184.
            if (m_SessionInfoConfig)
            {
                return 1 - Math.Exp(-Math.Pow(x / m_AbovePushConfigStreamQoS, kk));
            }
            else
            {
                return kk / Math.Pow(m_AbovePushConfigStreamQoS, kk) * Math.Pow(x, kk - 1) * Math.Exp(-Math.Pow(x / m_AbovePushConfigStreamQoS, kk));
            }
        }

    }
    #endregion
}
