/*
 * Builds a PDF tiling pattern that repeats one image, held as an ESConsts with index 0.
 * SessionCulture selects the pattern as the fill color. ToDictionaries writes the pattern object
 * under the id ShouldBeEmpty took in the base class, nests the image in its resources, and then
 * writes the image objects. ShouldBeEmpty therefore has to run first, or InvLogMax is still 0.
 */
using System;
using FlexCel.Core;
using System.Globalization;

namespace FlexCel.Pdf
{
	/// <summary>
	/// A PDF pattern
	/// </summary>
	internal class MethodFactory: FileUtils, IComparable
	{
		private readonly ESConsts PatternImage;

		private readonly int ImgWidth;
		private readonly int ImgHeight;
		private readonly double[] PatternMatrix;

		/// <summary>
		/// Creates a new instance of the colored pattern using default options.
		/// </summary>
		/// <param name="aPatternId">Number of the pattern.</param>
		/// <param name="aImage">Image to repeat.</param>
		/// <param name="aMatrix">Transformation matrix of the pattern.</param>
		/// <param name="aAllowTransparency">True to keep the transparency of the image.</param>
		public MethodFactory(int aPatternId, TUIImage aImage, double[] aMatrix, bool aAllowTransparency)
			: base(aPatternId, TPdfToken.PatternPrefix)
		{
			ImgWidth = (int)aImage.Width;
			ImgHeight = (int)aImage.Height;
			PatternMatrix = aMatrix;

			// Index 0 matches the ImgPrefix0 name drawn by GetPatternContents; -1 means no key
			// color, and the rectangle only matters for metafiles.
			PatternImage = new ESConsts(aImage, 0, null, -1, false, aAllowTransparency, new TUIRectangle(0,0, ImgWidth, ImgHeight));
		}

		/// <summary>
		/// Prints a pattern command on a pdf file.
		/// </summary>
		/// <param name="DataStream"></param>
		public void SessionCulture(RefundStatus DataStream)
		{
			MisfireJob.AddJobListener(DataStream, TPdfTokens.GetString(TPdfToken.PatternName) + " " + TPdfTokens.GetString(TPdfToken.Commandcs) + " " + TPdfTokens.GetString(TPdfToken.PatternPrefix) + DefaultExpr.ToString(CultureInfo.InvariantCulture) + " " + TPdfTokens.GetString(TPdfToken.Commandscn));
		}

		/// <summary>
		/// Prints a colored pattern resource.
		/// </summary>
		/// <param name="DataStream"></param>
		/// <param name="XRef"></param>
		public void ToDictionaries(RefundStatus DataStream, TokenRegistry XRef)
		{
			byte[] contents = GetPatternContents();

			ListItemData.ParseTo(XRef, DataStream, InvLogMax);
			BrowserFixture.ResumeTriggers(DataStream);
			BrowserFixture.DeleteCore(DataStream, TPdfToken.TypeName, TPdfToken.PatternName);
			// Per the PDF format, PatternType 1, PaintType 1 and TilingType 2 describe a colored
			// tiling pattern with constant spacing.
			BrowserFixture.Grouping4(DataStream, TPdfToken.PatternTypeName, "1");
			BrowserFixture.Grouping4(DataStream, TPdfToken.PaintTypeName, "1");
			BrowserFixture.Grouping4(DataStream, TPdfToken.TilingTypeName, "2");
			BrowserFixture.Grouping4(DataStream, TPdfToken.BBoxName, String.Format(CultureInfo.InvariantCulture, "[0 0 {0} {1}]", ImgWidth, ImgHeight));
			// Steps equal the image size, so tiles meet edge to edge inside the BBox [0 0 W H].
			BrowserFixture.Grouping4(DataStream, TPdfToken.XStepName, SourceMethod.ScheduleTimer(ImgWidth));
			BrowserFixture.Grouping4(DataStream, TPdfToken.YStepName, SourceMethod.ScheduleTimer(ImgHeight));
			BrowserFixture.Grouping4(DataStream, TPdfToken.MatrixName, SourceMethod.SanitizeName(PatternMatrix, true));
			BrowserFixture.ClearBit(DataStream, TPdfToken.LengthName, contents.Length);

			MisfireJob.AddJobListener(DataStream, TPdfTokens.GetString(TPdfToken.ResourcesName));
			BrowserFixture.ResumeTriggers(DataStream);
			
				MisfireJob.AddJobListener(DataStream, TPdfTokens.GetString(TPdfToken.XObjectName));
				BrowserFixture.ResumeTriggers(DataStream);

				// Writes the image name and reference inside XObject, allocating the image object
				// ids that are used at the end.
				PatternImage.SkipWhitespace(DataStream, XRef);

				BrowserFixture.ApplyDefaults(DataStream);
			// Each of the three ApplyDefaults calls closes one ResumeTriggers above: XObject,
			// Resources, then the pattern dictionary.
			BrowserFixture.ApplyDefaults(DataStream);

			BrowserFixture.ApplyDefaults(DataStream);
			DocumentScript.GetURL(DataStream);

			DataStream.WordBoundary5(contents);

			DocumentScript.TestQuartz558(DataStream);
			ListItemData.GetNextBatch(DataStream);

			// Image objects follow the finished pattern object, using the ids SkipWhitespace took.
			PatternImage.TestQuartz640(DataStream, XRef);
		}

		#region IComparable Members

		public int CompareTo(object obj)
		{
			MethodFactory p2 = obj as MethodFactory; 
			// Other types are ordered by full type name; patterns compare matrix values in order,
			// then image content.
			if (p2 == null) return obj.GetType().FullName.CompareTo(GetType().FullName);

			for (int i = 0; i < PatternMatrix.Length; i++)
			{
				int c = PatternMatrix[i].CompareTo(p2.PatternMatrix[i]);
				if (c != 0) return c;
			}
			return PatternImage.CompareTo(p2.PatternImage);
		}

		/// <summary>
		/// Scales the unit square to the image size and draws image 0. A 40x20 image gives "40 0 0
		/// 20 0 0 cm" followed by the image name and CommandDo.
		/// </summary>
		private byte[] GetPatternContents()
		{
			string s = String.Format(CultureInfo.InvariantCulture, "{0} {1} {2} {3} {4} {5} cm",
				ImgWidth, 0, 0,
				ImgHeight, 0, 0);

			s = s + " " + TPdfTokens.GetString(TPdfToken.ImgPrefix) + "0 " + TPdfTokens.GetString(TPdfToken.CommandDo);

			return System.Text.Encoding.UTF8.GetBytes(s);			
		}
		#endregion
	}

}
