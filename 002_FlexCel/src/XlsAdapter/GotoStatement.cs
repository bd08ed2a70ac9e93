/*
 * Builds a shape whose bounds are four EMU coordinates (left, top, right, bottom) and adjusts
 * those bounds for a rotation angle. When the angle falls in the 45–135 or 225–315 degree bands,
 * width and height are swapped around the box's center. The factory sets the bounds from a point
 * plus two extents, then applies the rotation to itself. The constructor and the copy override
 * point the ShiftLeftRole object's UserLocale back at the shape, and the SetAlignment override
 * clears it.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter;

internal class GotoStatement: BsonBinaryType
{
	internal GotoStatement(RopeTextReader arocurrences, GlowData argument_identifier, MongoMessage rate_code, LinearClamped is_student): base(arocurrences, argument_identifier, rate_code, is_student)
	{
		TestSecond();
	}

	internal static GotoStatement SetDependency(GlowData someList, MongoMessage remain, LinearClamped Members, FlexCel.Core.TDrawingPoint returning, long Leftover, long BlogPosts, double Armor)
	{
		var Result = new GotoStatement(new RopeTextReader(0, 61455, 16L), someList, remain, Members)
		{
			BaseDate = returning.X.Emu,
			ClusterSizeEnv = returning.Y.Emu,
			WideSpaceWidth = checked(returning.X.Emu + BlogPosts),
			Frequency = checked(returning.Y.Emu + Leftover),
		};

		Result.ProtectThunk = Result.Level3;
		// Passing null makes TemplateId overwrite the stored bounds instead of filling an output
		// array.
		Result.TemplateId(null, Armor);
		return Result;
	}

	public void TemplateId(long[] WriteHeaders, double HtmlData)
	{
		// Normalizes the angle into [0, 360), so -90 becomes 270.
		while (HtmlData < 0)
			HtmlData += 360;
		HtmlData %= 360;

		if ((HtmlData >= 45 && HtmlData < 135) || (HtmlData >= 225 && HtmlData < 315))
		{
			// Example: bounds 0,0,200,100 at 90 degrees give cx=100, cy=50, w2=100, h2=50, so the
			// result is 50,-50,150,150.
			double cx = checked(BaseDate + WideSpaceWidth) / 2.0;
			double cy = checked(ClusterSizeEnv + Frequency) / 2.0;
			long width = checked(WideSpaceWidth - BaseDate);
			double w2 = width / 2.0;
			long height = checked(Frequency - ClusterSizeEnv);
			double h2 = height / 2.0;

			if (WriteHeaders != null)
			{
				// A non-null array needs at least four slots, and the shape's own bounds stay
				// unchanged.
				WriteHeaders[0] = checked((long)System.Math.Round(cx - h2));
				WriteHeaders[1] = checked((long)System.Math.Round(cy - w2));
				WriteHeaders[2] = checked(WriteHeaders[0] + height);
				WriteHeaders[3] = checked(WriteHeaders[1] + width);
			}
			else
			{
				BaseDate = checked((long)System.Math.Round(cx - h2));
				ClusterSizeEnv = checked((long)System.Math.Round(cy - w2));
				WideSpaceWidth = checked(BaseDate + height);
				Frequency = checked(ClusterSizeEnv + width);
			}
		}
		else if (WriteHeaders != null)
		{
			// Outside the swap bands, the bounds are reported unchanged.
			WriteHeaders[0] = BaseDate;
			WriteHeaders[1] = ClusterSizeEnv;
			WriteHeaders[2] = WideSpaceWidth;
			WriteHeaders[3] = Frequency;
		}
	}

	protected void TestSecond()
	{
		if (ShiftLeftRole != null)
		{
			((PdbLines)ShiftLeftRole).UserLocale = this;
		}
	}

	internal override void SetAlignment()
	{
		// The base method runs before the back-reference is cleared.
		base.SetAlignment();
		if (ShiftLeftRole != null)
		{
			((PdbLines)ShiftLeftRole).UserLocale = null;
		}
	}


	protected override MvxBindingMode Interrupt(int options_, int query, MongoMessage pos, GlowData contentEncoding, CreateBug colors)
	{
		var newGotoStatement = (GotoStatement)base.Interrupt(options_, query, pos, contentEncoding, colors);
		newGotoStatement.TestSecond();

		if (newGotoStatement.ShiftLeftRole != null)
		{
			((PdbLines)newGotoStatement.ShiftLeftRole).UserLocale = newGotoStatement;
		}

		return newGotoStatement;
	}

}
