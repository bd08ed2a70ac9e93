/*
 * A PDF tiling pattern that paints one image stretched over the image's own width and height. The
 * constructor wraps the image in a FooDto with id 0 and no transparent color. AddCalendar writes
 * the operators that select this pattern as the fill color, and ApproxEquals writes the pattern
 * object followed by the image objects it uses.
 */
using System;
using FlexCel.Core;
using System.Globalization;
using System.Text;

namespace FlexCel.Pdf
{
	/// <summary>
	/// A graphic object that contains an image. 
	/// </summary>
	internal class VersionInfo : SspiPackage, IComparable
	{
		private readonly FooDto PdfImage;
		private readonly int Height;
		private readonly int Width;
		private readonly double[] PatternMatrix;
	
		public VersionInfo(int patternId, TUIImage image, double[] patternMatrix, bool maskFromAlpha)
            : base(patternId, TPdfToken.PatternPrefix)
		{
			Width = checked((int)image.Width);
			Height = checked((int)image.Height);
			PatternMatrix = patternMatrix;

			// Id 0 matches the name used in GetPatternContent, since the image lives in the
			// pattern's own resources.
			PdfImage = new FooDto(image, 0, null, -1, false, maskFromAlpha, new TUIRectangle(0,0,Width, Height));
		}

		public void AddCalendar(ModuleWriter stw)
		{
			ListComparer.UpdateRelease(stw, TPdfTokens.GetString(TPdfToken.PatternName) + " " + TPdfTokens.GetString(TPdfToken.Commandcs) + " " + TPdfTokens.GetString(TPdfToken.PatternPrefix) + LocationEvent.ToString(CultureInfo.InvariantCulture) + " " + TPdfTokens.GetString(TPdfToken.Commandscn));
		}

		public void ApproxEquals(ModuleWriter stw, ActivityDay pw)
		{
			byte[] stream = GetPatternContent();

			// ProfileFields, kept by the base class, is the position the pattern object opens at.
			LogRecordType.InSearch1(pw, stw, ProfileFields);
			DefaultSource.Invert(stw);
			
			DefaultSource.TestOneMinute(stw, TPdfToken.TypeName, TPdfToken.PatternName);
			// Pattern type 1 is tiling, paint type 1 is colored and tiling type 2 is no
			// distortion; the bounds and steps equal the image size, so tiles meet edge to edge.
			DefaultSource.InitResolver(stw, TPdfToken.PatternTypeName, "1");
			DefaultSource.InitResolver(stw, TPdfToken.PaintTypeName, "1");
			DefaultSource.InitResolver(stw, TPdfToken.TilingTypeName, "2");
			DefaultSource.InitResolver(stw, TPdfToken.BBoxName, string.Format(CultureInfo.InvariantCulture, "[0 0 {0} {1}]", Width, Height));
			DefaultSource.InitResolver(stw, TPdfToken.XStepName, OtherDest.DoAsserts(Width));
			DefaultSource.InitResolver(stw, TPdfToken.YStepName, OtherDest.DoAsserts(Height));
			DefaultSource.InitResolver(stw, TPdfToken.MatrixName, OtherDest.EndpointFor(PatternMatrix, true));
			DefaultSource.CloneAndSet(stw, TPdfToken.LengthName, stream.Length);


			ListComparer.UpdateRelease(stw, TPdfTokens.GetString(TPdfToken.ResourcesName));
			DefaultSource.Invert(stw);
			ListComparer.UpdateRelease(stw, TPdfTokens.GetString(TPdfToken.XObjectName));
			DefaultSource.Invert(stw);
			PdfImage.RenderBody(stw, pw);
			// Three closes end the XObject, Resources and pattern dictionaries, in that order.
			DefaultSource.ProcessSend(stw);
			DefaultSource.ProcessSend(stw);
			DefaultSource.ProcessSend(stw);
		

			CheckIdWindow.LastSearch2(stw);
			stw.TestSort(stream);

			CheckIdWindow.CreateView(stw);
			LogRecordType.TestInt64RefId(stw);
			// Image objects are written after the pattern object ends, since PDF objects cannot
			// nest.
			PdfImage.MozTransform(stw, pw);
		}

		public int CompareTo(object obj)
		{
			VersionInfo p2 = obj as VersionInfo;
			// An object of another type is compared by its type's full name.
			if (p2 == null) return obj.GetType().FullName.CompareTo(this.GetType().FullName);
            // Matrix entries are compared pairwise up to the length of this matrix, and then the
            // image data decides.
            for (int i = 0; i < PatternMatrix.Length; i++)
            {
                int ret = PatternMatrix[i].CompareTo(p2.PatternMatrix[i]);
                if (ret != 0) return ret;
            }
			return PdfImage.CompareTo(p2.PdfImage);
		}

		private byte[] GetPatternContent()
		{
			// Scales the unit image to Width by Height: 40 by 30 gives 40 0 0 30 0 0 cm, followed
			// by the Do command for image 0.
			string stream = string.Format(CultureInfo.InvariantCulture, "{0} {1} {2} {3} {4} {5} cm", Width, "0", "0", Height, "0", "0");
			stream += " " + TPdfTokens.GetString(TPdfToken.ImgPrefix) + "0 " + TPdfTokens.GetString(TPdfToken.CommandDo);
			return Encoding.UTF8.GetBytes(stream);
		}
	}
}
