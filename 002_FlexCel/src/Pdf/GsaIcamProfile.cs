/*
 * Builds a PDF tiling pattern that repeats one picture at its own pixel size under a given matrix,
 * and writes both the pattern object and the image object it paints. ToMongoUrl emits the commands
 * that select the pattern as the current colour. SendPost writes the pattern dictionary, its
 * resources and its content stream, then the image object. CompareTo lets identical patterns be
 * shared.
 */
using System;
using System.Globalization;
using FlexCel.Core;
using System.Text;

namespace FlexCel.Pdf
{
	/// <summary>
	/// Stores information about a pattern.
	/// </summary>
	internal class GsaIcamProfile:LongConstant, IComparable
    {
		#region Private Variables
		private readonly EdgeDetectData image;
        private readonly int xStep;
        private readonly int yStep;
        private readonly double[] matrix;
		#endregion Private Variables

		#region Constructors

		/// <summary>
		/// The image is created with number 0, no source stream, no colour key and no forced JPEG.
		/// Its clip is the whole image, and the tile steps are taken from the image size.
		/// </summary>
		public GsaIcamProfile(int pattNum, TUIImage im, double[] matrix, bool getSMask):base(pattNum, TPdfToken.PatternPrefix)
		{
            xStep = checked((int)im.Width);
            yStep = checked((int)im.Height);
			this.matrix = matrix;

			image = new EdgeDetectData(im, 0, null, -1, false, getSMask, new TUIRectangle(0, 0, xStep, yStep));
		}
		#endregion Constructors

		#region Write
		/// <summary>
		/// Writes the cs and scn commands that set the Pattern colour space and select this pattern
		/// by name.
		/// </summary>
		public void ToMongoUrl(Int32JsonToken resources)
		{
			CurrentChain.TestSelectMany(resources, TPdfTokens.GetString(TPdfToken.PatternName) + " " + TPdfTokens.GetString(TPdfToken.Commandcs) + " " + TPdfTokens.GetString(TPdfToken.PatternPrefix) + objNum.ToString(CultureInfo.InvariantCulture) + " " + TPdfTokens.GetString(TPdfToken.Commandscn));
		}

		/// <summary>
		/// Writes the pattern object: a coloured tiling pattern (PatternType 1, PaintType 1) with
		/// TilingType 2. Its BBox and steps equal the image size, and it has nested Resources and
		/// XObject dictionaries that name the image. IsSubtypeOf must run before FromMemtable,
		/// because it fetches the image's object numbers.
		/// </summary>
		public void SendPost(Int32JsonToken PatternDoc, ReadOnlySet Pattern)
		{
			byte[] pattcontent = Packages();
            CaptureProxy.IanaToWindows(Pattern, PatternDoc, ignoreMaskCount);

            TypePair.GetMethodProps(PatternDoc);

			TypePair.DoFind(PatternDoc, TPdfToken.TypeName, TPdfToken.PatternName); 
			
			TypePair.GetModuleList(PatternDoc, TPdfToken.PatternTypeName, "1");
			TypePair.GetModuleList(PatternDoc, TPdfToken.PaintTypeName, "1");
			TypePair.GetModuleList(PatternDoc, TPdfToken.TilingTypeName, "2");

			TypePair.GetModuleList(PatternDoc, TPdfToken.BBoxName, string.Format(CultureInfo.InvariantCulture, "[0 0 {0} {1}]", xStep, yStep));
			TypePair.GetModuleList(PatternDoc, TPdfToken.XStepName, ConsoleMain.MiLightRed(xStep));
			TypePair.GetModuleList(PatternDoc, TPdfToken.YStepName, ConsoleMain.MiLightRed(yStep));

            TypePair.GetModuleList(PatternDoc, TPdfToken.MatrixName, ConsoleMain.SetOptions(matrix, true));
			TypePair.ParseIndexer(PatternDoc, TPdfToken.LengthName, pattcontent.Length);

            CurrentChain.TestSelectMany(PatternDoc, TPdfTokens.GetString(TPdfToken.ResourcesName));
            TypePair.GetMethodProps(PatternDoc);
            CurrentChain.TestSelectMany(PatternDoc, TPdfTokens.GetString(TPdfToken.XObjectName));
            TypePair.GetMethodProps(PatternDoc);
			image.IsSubtypeOf(PatternDoc, Pattern);

            // The three closes match the three dictionaries opened above: XObject, Resources and
            // the pattern itself.
            TypePair.SetMaxScan(PatternDoc);
            TypePair.SetMaxScan(PatternDoc);
            TypePair.SetMaxScan(PatternDoc);
            
            RemoveAssembly.ProcessReceive(PatternDoc);
            PatternDoc.SetKeyColumns(pattcontent);
            RemoveAssembly.IsHtmlResponse(PatternDoc);
	        CaptureProxy.TestSave(PatternDoc);
            image.FromMemtable(PatternDoc, Pattern);
		}

		#endregion Write

		#region Compare
		public int CompareTo(object obj)
		{
			GsaIcamProfile arg2 = obj as GsaIcamProfile;
			
			if (arg2 == null)
			{
				// A non-pattern object is ordered by its type's full name.
				return string.CompareOrdinal(obj.GetType().FullName, this.GetType().FullName);
			}


			// Matrices are compared element by element first. Ties fall through to the image
			// comparison.
			for (int i = 0; i < matrix.Length; i++)
			{
				int res = matrix[i].CompareTo(arg2.matrix[i]);
				if (res != 0) return res;
			}

			return image.CompareTo(arg2.image);
		}
		#endregion Compare


		#region Helper functions
		/// <summary>
		/// The content stream scales the unit square to the tile and draws image 0. For example, a
		/// 10×20 image gives "10 0 0 20 0 0 cm" followed by the image name and Do.
		/// </summary>
		private byte[] Packages()
		{
			string sContent = string.Format(CultureInfo.InvariantCulture, "{0} {1} {2} {3} {4} {5} cm", xStep, 0, 0, yStep, 0, 0);
            sContent += " " + TPdfTokens.GetString(TPdfToken.ImgPrefix) + "0 " + TPdfTokens.GetString(TPdfToken.CommandDo);
			
			return Encoding.UTF8.GetBytes(sContent);
		}

		#endregion Helper functions


	}
}
