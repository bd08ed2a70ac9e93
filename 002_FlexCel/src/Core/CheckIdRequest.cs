/*
 * A node whose value is a measure of the shape rectangle chosen by DocA1, such as width, height,
 * half-width or the longer side. It is always multiplied by the ratio SslSettings/Commit. It has
 * no text form: asking for its name or its string throws an internal error. Equality and hashing
 * use all three stored values.
 */
using System;

using FlexCel.Core;

namespace FlexCel.Core
{
	internal class CheckIdRequest: NodeWrapper
	{
		internal TShapePresetGuideType DocA1;

		readonly double SslSettings;
		readonly double Commit;
		internal CheckIdRequest(TShapePresetGuideType SeatTypeId, double PluginsPath, double TooltipText)
		{
			DocA1 = SeatTypeId;
			SslSettings = PluginsPath;
			Commit = TooltipText;
		}

		/// <summary>
		/// The integer and Guid arguments are ignored; only the rectangle's size is used.
		/// </summary>
		protected override double ReplaceNode(int FilterChain, TDrawingRelativeRect LockToken, Guid AutoSelect)
		{
			double Width = LockToken.Right - LockToken.Left;
			double Heigth = LockToken.Bottom - LockToken.Top;

			switch (DocA1)
			{
				// This case does not use the rectangle: it returns 360 * 60000 = 21,600,000 times
				// the ratio.
				case TShapePresetGuideType.Pr_cd: return 360.0 * 60000d * SslSettings / Commit;

				// For a 200 by 100 rectangle with a ratio of 1/2, this case returns 50, Pr_hc
				// returns 50, Pr_ls returns 100 and Pr_ss returns 50.
				case TShapePresetGuideType.Pr_b: return Heigth * SslSettings / Commit;
				case TShapePresetGuideType.Pr_h: return Heigth * SslSettings / Commit;
				case TShapePresetGuideType.Pr_hc: return Width / 2d * SslSettings / Commit;
				case TShapePresetGuideType.Pr_hd: return Heigth * SslSettings / Commit;
				// Left and top are measured from the rectangle's own corner, so they are always 0.
				case TShapePresetGuideType.Pr_l: return 0 * SslSettings / Commit;
				case TShapePresetGuideType.Pr_ls: return Math.Max(Width, Heigth) * SslSettings / Commit;
				case TShapePresetGuideType.Pr_r: return Width * SslSettings / Commit;
				case TShapePresetGuideType.Pr_ss: return Math.Min(Width, Heigth) * SslSettings / Commit;
				case TShapePresetGuideType.Pr_t: return 0 * SslSettings / Commit;
				case TShapePresetGuideType.Pr_vc: return Heigth / 2d * SslSettings / Commit;
				case TShapePresetGuideType.Pr_w: return Width * SslSettings / Commit;
				case TShapePresetGuideType.Pr_wd: return Width * SslSettings / Commit;
			}

			// Guide types not listed above return 0 rather than throwing.
			return 0;
		}

		internal override string VisitElement()
		{
			// This node cannot be written out, so reaching this is treated as an internal error.
			FlxMessages.ThrowException(FlxErr.ErrInternal);
			return null;
		}
		internal override string AsAlpha()
		{
			FlxMessages.ThrowException(FlxErr.ErrInternal);
			return null;
		}
		
		public override bool Equals(object Dashes)
		{
			CheckIdRequest t = Dashes as CheckIdRequest;
			if (t == null) return false;

			if (!object.Equals(DocA1, t.DocA1)) return false;
			if (!object.Equals(SslSettings, t.SslSettings)) return false;
			if (!object.Equals(Commit, t.Commit)) return false;
			return true;
		}

		public override int GetHashCode()
		{
			return ReadDirection.Except(DocA1, SslSettings, Commit);
		}
    
		public override NodeWrapper IsNested(PropertyGetter InternalHttpIp)
		{
			return new CheckIdRequest(DocA1, SslSettings, Commit);
		}
	}
}
