/*
 * Writes tiling patterns that repeat an image. TimeOutState.UnZipCatalog writes the resource name
 * and reserves the object number that FindConference writes the pattern under, so UnZipCatalog
 * must run first. FindConference writes the pattern dictionary and a resources entry naming the
 * wrapped image. It then writes a short content stream that draws the image, followed by the image
 * objects.
 */
using System;
using System.Text;
using FlexCel.Core;
using System.Globalization;
using FlexCel.Render;

#pragma warning disable 1591 // Missing XML Comment
namespace FlexCel.Pdf 
{
	#region internal class TimeOutState
	internal abstract class TimeOutState
	{
		/// <summary>
		/// SigningElement stays 0 until UnZipCatalog fills it from xRef.TryGet, and after that it
		/// is reused.
		/// </summary>
		protected int HasBeenSet;
		protected int SigningElement;
		private readonly TPdfToken Prefix;

		protected TimeOutState(int id, TPdfToken prefix)
		{
			HasBeenSet = id;
			Prefix = prefix;
		}

		public void UnZipCatalog(AsyncAction dataStream, Return xRef)
		{
			Detail.ParseAliasList(dataStream, TPdfTokens.GetString(Prefix) + HasBeenSet.ToString(CultureInfo.InvariantCulture) + " ");
			if (SigningElement <= 0) SigningElement = xRef.TryGet();
			FadeInFunction.InvalidateAll(dataStream, SigningElement);
		}
	}
	#endregion

	#region internal class PatternUsage

	internal class ClaimsRequest: EdgeDetectData, IComparable
	{
		private readonly SspiHandle img;
		private readonly int width;
		private readonly int height;
		private readonly double[] matrix;

		public ClaimsRequest(int id, TUIImage image, double[] patternMatrix, bool jpx)
			:base(id, TPdfToken.PatternPrefix)
		{
			width = checked((int)image.Width);
			height = checked((int)image.Height);
			matrix = patternMatrix;
			// The wrapped image gets id 0, no colour key and the whole image as its source
			// rectangle. ValidateNull draws ImgPrefix plus 0, so the two ids must match.
			img = new SspiHandle(image, 0, null, -1, false, jpx, new TUIRectangle(0, 0, width, height));
		}

		public void ExecuteSync(AsyncAction dataStream)
		{
			Detail.Test3x1(dataStream, TPdfTokens.GetString(TPdfToken.PatternName) + " " + TPdfTokens.GetString(TPdfToken.Commandcs) + " " + TPdfTokens.GetString(TPdfToken.PatternPrefix) + HasBeenSet.ToString(CultureInfo.InvariantCulture) + " " + TPdfTokens.GetString(TPdfToken.Commandscn));
		}

		public void FindConference(AsyncAction dataStream, Return xRef)
		{
			// The content bytes are built first because their length is written into the
			// dictionary.
			byte[] pattern = ValidateNull();

			FadeInFunction.Unprocessed(xRef, dataStream, SigningElement);

			DateAuto.GetUserState(dataStream);
			DateAuto.WriteIntPtr(dataStream, TPdfToken.TypeName, TPdfToken.PatternName);
			DateAuto.Current(dataStream, TPdfToken.PatternTypeName, "1");
			DateAuto.Current(dataStream, TPdfToken.PaintTypeName, "1");
			// XStep and YStep equal the BBox size, so the tiles touch with no gap.
			DateAuto.Current(dataStream, TPdfToken.TilingTypeName, "2");
			DateAuto.Current(dataStream, TPdfToken.BBoxName, string.Format(CultureInfo.InvariantCulture, "[0 0 {0} {1}]", width, height));
			DateAuto.Current(dataStream, TPdfToken.XStepName, HmacAlgorithms.GetRank(width));
			DateAuto.Current(dataStream, TPdfToken.YStepName, HmacAlgorithms.GetRank(height));
			DateAuto.Current(dataStream, TPdfToken.MatrixName, HmacAlgorithms.GetTypesString(matrix, true));
			DateAuto.Detect(dataStream, TPdfToken.LengthName, pattern.Length);
			
			Detail.Test3x1(dataStream, TPdfTokens.GetString(TPdfToken.ResourcesName));
			DateAuto.GetUserState(dataStream);
			Detail.Test3x1(dataStream, TPdfTokens.GetString(TPdfToken.XObjectName));
			DateAuto.GetUserState(dataStream);
			// This reserves the image's object numbers, which ReadBString uses at the end. The
			// three NestedGenerics calls balance the three GetUserState calls.
			img.RemoveBuffer2(dataStream, xRef);
			DateAuto.NestedGenerics(dataStream);
			DateAuto.NestedGenerics(dataStream);
			DateAuto.NestedGenerics(dataStream);

			ArrayComparer.ReportMatch(dataStream);
			
			dataStream.GetMagnitude(pattern);
			
			ArrayComparer.TestIsEmpty(dataStream);

			FadeInFunction.PutAsString(dataStream);

			img.ReadBString(dataStream, xRef);
		}

		public int CompareTo(object obj)
		{
			ClaimsRequest e2 = obj as ClaimsRequest;
			if (e2 == null) return obj.GetType().FullName.CompareTo(this.GetType().FullName);

			for (int i = 0; i < matrix.Length; i++)
			{
				int ret = matrix[i].CompareTo(e2.matrix[i]);
				if (ret != 0) return ret;
			}

			return img.CompareTo(e2.img);
		}

		private byte[] ValidateNull()
		{
			// cm scales the image's unit square to one tile. A 40 by 20 image gives 40 0 0 20 0 0
			// cm.
			string pattern = string.Format(CultureInfo.InvariantCulture, "{0} {1} {2} {3} {4} {5} cm", width, 0, 0, height, 0, 0);
			pattern += " " + TPdfTokens.GetString(TPdfToken.ImgPrefix) + "0 " + TPdfTokens.GetString(TPdfToken.CommandDo);

			return Encoding.UTF8.GetBytes(pattern);
		}
			
	}
	#endregion
}
