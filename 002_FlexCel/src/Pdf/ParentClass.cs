/*
 * Wraps an image as a tiling pattern that repeats it at its own pixel size. The constructor builds
 * an MvxParser under image number 0 over the full image area. TryJoin emits the operators that
 * make this pattern the current fill, and DoAsPostAsync writes the pattern object, whose content
 * draws image 0, followed by the image objects. CompareTo orders patterns by matrix and then by
 * image, so equal ones can be matched.
 */
using System;
using System.Globalization;
using FlexCel.Core;

namespace FlexCel.Pdf
	{
	internal class ParentClass: ValSeq, IComparable
		{
		private MvxParser FImage;

		private int FWidth;
		private int FHeight;
		private double[] FMatrix;

		public ParentClass(int aId, TUIImage img, double[] matrix, bool allowDuplicates): base(aId, TPdfToken.PatternPrefix)   
			{
			FWidth = (int)img.Width;
			FHeight = (int)img.Height;
			FMatrix = matrix;
			// Image number 0 matches the name drawn in GetPatternContent; -1 means no mask colour.
			FImage = new MvxParser(img, 0, null, -1, false, allowDuplicates, new TUIRectangle(0, 0, FWidth, FHeight));
			}

		public void TryJoin(ValueMapping DataStream)
			{
			DataElement.IsRunningOnMac(DataStream, AfterPipeline.DeleteObject(TPdfToken.PatternName) + " " +
				 AfterPipeline.DeleteObject(TPdfToken.Commandcs) + " " + AfterPipeline.DeleteObject(TPdfToken.PatternPrefix) +  Convertor.ToString(CultureInfo.InvariantCulture) + " " +
				 AfterPipeline.DeleteObject(TPdfToken.Commandscn));
			}

		public void DoAsPostAsync(ValueMapping DataStream, MetroImage xRef)
			{
			byte[] fData = GetPatternContent();

			QueryCommand.GetString(xRef, DataStream, InlineObjects);
			SetValueReport.Display(DataStream);
			SetValueReport.KeepTemp(DataStream, TPdfToken.TypeName, TPdfToken.PatternName);
			SetValueReport.HasDefinition(DataStream, TPdfToken.PatternTypeName, "1");
			SetValueReport.HasDefinition(DataStream, TPdfToken.PaintTypeName, "1");
			SetValueReport.HasDefinition(DataStream, TPdfToken.TilingTypeName, "2");
			// The bounding box and the X and Y steps equal the image size, so tiles repeat edge to
			// edge.
			SetValueReport.HasDefinition(DataStream, TPdfToken.BBoxName, String.Format(CultureInfo.InvariantCulture, "[0 0 {0} {1}]", FWidth, FHeight));
			SetValueReport.HasDefinition(DataStream, TPdfToken.XStepName, MemberRefTable.ChildQuery(FWidth));
			SetValueReport.HasDefinition(DataStream, TPdfToken.YStepName, MemberRefTable.ChildQuery(FHeight));
			SetValueReport.HasDefinition(DataStream, TPdfToken.MatrixName, MemberRefTable.CreateClassMap(FMatrix, true));

			SetValueReport.GetSpanStack(DataStream, TPdfToken.LengthName, fData.Length);

			//Resources
			DataElement.IsRunningOnMac(DataStream, AfterPipeline.DeleteObject(TPdfToken.ResourcesName));
			SetValueReport.Display(DataStream);
			DataElement.IsRunningOnMac(DataStream, AfterPipeline.DeleteObject(TPdfToken.XObjectName));
			SetValueReport.Display(DataStream);
			FImage.AddParameter(DataStream, xRef);
			// Closes the XObject, Resources and pattern dictionaries opened above.
			SetValueReport.FromEvent(DataStream);
			SetValueReport.FromEvent(DataStream);
			SetValueReport.FromEvent(DataStream);

			ViewModel4.ReplyUpdated(DataStream);
			DataStream.GetArrayRank(fData);
			ViewModel4.GetILProcessor(DataStream);
			QueryCommand.GetUsername(DataStream);
			
			// The image objects follow the pattern stream and use the ids reserved by AddParameter
			// above.
			FImage.AssertRunning(DataStream, xRef);
			}

		public int CompareTo(object obj)
			{
			ParentClass Cur = obj as ParentClass;
			// Objects of different types are ordered by full type name.
			if (Cur == null) return obj.GetType().FullName.CompareTo(this.GetType().FullName);

			// Assumes the other matrix has at least as many entries as this one.
			for (int i = 0; i < FMatrix.Length; i++)
			{
				int r = FMatrix[i].CompareTo(Cur.FMatrix[i]);
				if (r != 0) return r;
			}

			return FImage.CompareTo(Cur.FImage);
		}

		private byte[] GetPatternContent()
		{
			//Scale to new size
			string S = String.Format(CultureInfo.InvariantCulture, "{0} {1} {2} {3} {4} {5} cm", FWidth, 0, 0, FHeight, 0, 0);
			// The content maps the unit square to the image size, e.g. "40 0 0 20 0 0 cm" for a
			// 40x20 image, and then paints image 0.
			S = S + " " +
				 AfterPipeline.DeleteObject(TPdfToken.ImgPrefix) + "0 " + AfterPipeline.DeleteObject(TPdfToken.CommandDo);

			return System.Text.Encoding.UTF8.GetBytes(S);
		}
		}
	}
