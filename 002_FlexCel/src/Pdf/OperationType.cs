/*
 * Converts numbers, colors, rectangles, number arrays and byte arrays into invariant-culture text
 * with a dot as the decimal separator. Every double goes through FromNewFormat, which clamps and
 * rounds it, except those passed to SetPrinter. The rectangle and array methods can wrap their
 * output in array-open and array-close tokens taken from ObjectPool.TryRemoveRule.
 */
using System;
using System.Text;
using System.Globalization;

namespace FlexCel.Pdf
{
	static class OperationType
	{
		/// <summary>
		/// Clamps to plus or minus 4,000,000, then keeps at most four decimals and drops trailing
		/// zeros; for example, 5000000 gives "4000000" and 1.234567 gives "1.2346".
		/// </summary>
		static public string FromNewFormat(double SendCallbacks)
		{
			if (SendCallbacks > 4000000) SendCallbacks = 4000000;
			if (SendCallbacks < -4000000) SendCallbacks = -4000000;

			return SendCallbacks.ToString("0.####", CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Uses the same formatting as FromNewFormat but does not clamp, so large values pass
		/// through unchanged.
		/// </summary>
		static public string SetPrinter(double IsImplicit)
		{
			return IsImplicit.ToString("0.####", CultureInfo.InvariantCulture);
		}

		static public string WithResolver(Int64 IsConnected)
		{
			return IsConnected.ToString(CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Each channel is scaled from 0–255 to 0–1; for example, R=255, G=128, B=0 gives "1 0.502
		/// 0".
		/// </summary>
		static public string AppRelative(FlexCel.Core.TUIColor OpenImpl)
		{
			return FromNewFormat(((double)OpenImpl.R) / 255) + " " +
				FromNewFormat(((double)OpenImpl.G) / 255) + " " +
				FromNewFormat(((double)OpenImpl.B) / 255);
		}

		/// <summary>
		/// Writes Left, Top, Right and Bottom separated by single spaces, and adds brackets only
		/// when AddAnnotations is true.
		/// </summary>
		static public string SingleModule(FlexCel.Core.TUIRectangle GitCommitId, bool AddAnnotations)
		{
			StringBuilder sb = new StringBuilder();
			if (AddAnnotations) sb.Append(ObjectPool.TryRemoveRule(TPdfToken.OpenArray));
			sb.Append(OperationType.FromNewFormat(GitCommitId.Left));
			sb.Append(" ");
			sb.Append(OperationType.FromNewFormat(GitCommitId.Top));
			sb.Append(" ");
			sb.Append(OperationType.FromNewFormat(GitCommitId.Right));
			sb.Append(" ");
			sb.Append(OperationType.FromNewFormat(GitCommitId.Bottom));
			if (AddAnnotations) sb.Append(ObjectPool.TryRemoveRule(TPdfToken.CloseArray));
			return sb.ToString();
		}

		/// <summary>
		/// Works like SingleModule, except the last two values are Width and Height instead of
		/// Right and Bottom.
		/// </summary>
		static public string ExtractIconEx(FlexCel.Core.TUIRectangle RotationX, bool QueryUrl)
		{
			StringBuilder sb = new StringBuilder();
			if (QueryUrl) sb.Append(ObjectPool.TryRemoveRule(TPdfToken.OpenArray));
			sb.Append(OperationType.FromNewFormat(RotationX.Left));
			sb.Append(" ");
			sb.Append(OperationType.FromNewFormat(RotationX.Top));
			sb.Append(" ");
			sb.Append(OperationType.FromNewFormat(RotationX.Width));
			sb.Append(" ");
			sb.Append(OperationType.FromNewFormat(RotationX.Height));
			if (QueryUrl) sb.Append(ObjectPool.TryRemoveRule(TPdfToken.CloseArray));
			return sb.ToString();
		}

		static public string UpdateRules(double[] IndexSizes, bool InnerValidator)
		{
			StringBuilder sb = new StringBuilder();
			if (InnerValidator) sb.Append(ObjectPool.TryRemoveRule(TPdfToken.OpenArray));
			for (int i = 0; i < IndexSizes.Length; i++)
			{
				sb.Append(OperationType.FromNewFormat(IndexSizes[i]));

				// A separator goes only between items, so there is no trailing space; an empty
				// array gives only the brackets, or an empty string when no brackets are asked
				// for.
				if (i < IndexSizes.Length - 1)
					sb.Append(" ");
			}
			if (InnerValidator) sb.Append(ObjectPool.TryRemoveRule(TPdfToken.CloseArray));
			return sb.ToString();
		}

		static public string MakeMacro(Int32[] ForToken, bool Jobgroup)
		{
			StringBuilder sb = new StringBuilder();
			if (Jobgroup) sb.Append(ObjectPool.TryRemoveRule(TPdfToken.OpenArray));
			for (int i = 0; i < ForToken.Length; i++)
			{
				sb.Append(OperationType.WithResolver(ForToken[i]));

				if (i < ForToken.Length - 1)
					sb.Append(" ");
			}
			if (Jobgroup) sb.Append(ObjectPool.TryRemoveRule(TPdfToken.CloseArray));
			return sb.ToString();
		}

		/// <summary>
		/// Each byte becomes two uppercase hex digits, so {0x0A, 0xFF} gives "0AFF", or
		/// "&lt;0AFF&gt;" when IsAddOn is true; the initial capacity covers two digits per byte
		/// plus the brackets.
		/// </summary>
		static public string GetCaption(Byte[] ReportedError, bool IsAddOn)
		{
			StringBuilder sb = new StringBuilder(ReportedError.Length * 2 + 4);
			if (IsAddOn) sb.Append("<");
			for (int i = 0; i < ReportedError.Length; i++)
			{
				sb.AppendFormat(CultureInfo.InvariantCulture, "{0:X2}", ReportedError[i]);
			}
			if (IsAddOn) sb.Append(">");
			return sb.ToString();
		}
	}
}
