/*
 * Writes an image into a PDF as a tiling pattern, so the image can be used as a fill. The
 * constructor wraps the image in a TypeVisitor with image index 0 and a rectangle the size of the
 * image. WaitForCall selects the pattern as the current fill, and TestArray (inherited) writes its
 * name and object reference. HasNullCheck writes the pattern object and then the image objects.
 * CompareTo orders patterns by their matrix and then by their image.
 */
using System;
using System.Text;
using FlexCel.Core;
using System.Globalization;

namespace FlexCel.Pdf
{
	class ExprClass : UIRequestTools, IComparable
	{
		readonly TypeVisitor Indirect;
		readonly int PositiveTab;
		readonly int Offline;
		readonly double[] DocA1;

		public ExprClass(int RChevronToken, TUIImage UseXmlEncoding, double[] SmtpServer, bool LogsDirectory): base(RChevronToken, TPdfToken.PatternPrefix)
		{
			// Width and height become BBox, XStep and YStep, so one tile is exactly one image; the
			// checked casts throw OverflowException for sizes beyond int.
			PositiveTab = checked((int)UseXmlEncoding.Width);
			Offline = checked((int)UseXmlEncoding.Height);
			DocA1 = SmtpServer;

			// The 0 here is the image index that the SetTabLabel content paints by name, so the
			// two must stay in step; -1 turns off colour-key transparency.
			Indirect = new TypeVisitor(UseXmlEncoding, 0, null, -1, false, LogsDirectory, 
				new TUIRectangle(0, 0, PositiveTab, Offline));
		}

		public void WaitForCall(PortFinder MaxDepth)
		{
			// Writes one line that sets the fill colour space to Pattern and selects this pattern
			// by name; for example, the prefix followed by 3 when Exited is 3.
			_FILETIME.FromExpression(MaxDepth, TPdfTokens.GetString(TPdfToken.PatternName) + " " + TPdfTokens.GetString(TPdfToken.Commandcs) + " " +
											TPdfTokens.GetString(TPdfToken.PatternPrefix) + Exited.ToString(CultureInfo.InvariantCulture) + " " +
											TPdfTokens.GetString(TPdfToken.Commandscn));
		}

		public void HasNullCheck(PortFinder HardwareId, SimpleMessage WebRootUrl)
		{
			// Built first because the Length entry needs its byte count before the stream is
			// written.
			byte[] tabPattern = SetTabLabel();

			// CaretRectangle is only read here; TestArray is what assigns it, so TestArray must
			// run before this method.
			ZoomTool.CreateAsync(WebRootUrl, HardwareId, CaretRectangle);
			CaseStatement.ResumeJob(HardwareId);
			
			CaseStatement.JsonInput3(HardwareId, TPdfToken.TypeName, TPdfToken.PatternName);
			// In PDF terms these values make a coloured tiling pattern (PatternType 1, PaintType
			// 1) with constant spacing (TilingType 2).
			CaseStatement.EnumTest(HardwareId, TPdfToken.PatternTypeName, "1");
			CaseStatement.EnumTest(HardwareId, TPdfToken.PaintTypeName, "1");
			CaseStatement.EnumTest(HardwareId, TPdfToken.TilingTypeName, "2");
			CaseStatement.EnumTest(HardwareId, TPdfToken.BBoxName, string.Format(CultureInfo.InvariantCulture, "[0 0 {0} {1}]", PositiveTab, Offline));
			CaseStatement.EnumTest(HardwareId, TPdfToken.XStepName, ParameterData.ToBsonDocument(PositiveTab));
			CaseStatement.EnumTest(HardwareId, TPdfToken.YStepName, ParameterData.ToBsonDocument(Offline));
			CaseStatement.EnumTest(HardwareId, TPdfToken.MatrixName, ParameterData.DefaultSort(DocA1, true));

			CaseStatement.EnterRunning(HardwareId, TPdfToken.LengthName, tabPattern.Length);

			_FILETIME.FromExpression(HardwareId, TPdfTokens.GetString(TPdfToken.ResourcesName));
			CaseStatement.ResumeJob(HardwareId);
			_FILETIME.FromExpression(HardwareId, TPdfTokens.GetString(TPdfToken.XObjectName));
			CaseStatement.ResumeJob(HardwareId);

			// Writes the image name and its object reference inside the XObject dictionary, and
			// reserves the object numbers that InsertItem uses later.
			Indirect.EqualsTests(HardwareId, WebRootUrl);
			// The three closes match the three ResumeJob calls: XObject first, then Resources,
			// then the pattern dictionary.
			CaseStatement.ChooseNextTest(HardwareId);
			CaseStatement.ChooseNextTest(HardwareId);
			CaseStatement.ChooseNextTest(HardwareId);

			GoodDest.NDCBottomTest(HardwareId);
			HardwareId.Generate(tabPattern);
			GoodDest.GenerateClass(HardwareId);
			ZoomTool.TestFindModulo(HardwareId);

			// The image objects follow the finished pattern object, using the numbers reserved
			// above.
			Indirect.InsertItem(HardwareId, WebRootUrl);
		}

		#region IComparable Members

		public int CompareTo(object TooltipText)
		{
			ExprClass cp = TooltipText as ExprClass;
			// A different type is ordered by the ordinal comparison of type names, so sorting
			// mixed resources stays consistent.
			if(cp == null) return string.CompareOrdinal(TooltipText.GetType().FullName, GetType().FullName);

			// Matrices are compared element by element; the first unequal pair decides. For
			// example, 1 against 2 in slot 0 returns -1.
			for (int i = 0; i < DocA1.Length; i++)
			{
				int t = DocA1[i].CompareTo(cp.DocA1[i]);
				if (t != 0) return t;
			}
			return Indirect.CompareTo(cp.Indirect);
		}

		#endregion

		private byte[] SetTabLabel()
		{
			// A 40×30 image gives "40 0 0 30 0 0 cm", which scales the unit-square image to the
			// tile size before it is painted.
			string colorspaces = string.Format(CultureInfo.InvariantCulture, "{0} {1} {2} {3} {4} {5} cm", PositiveTab, 0, 0, Offline, 0, 0);
			colorspaces += " " + TPdfTokens.GetString(TPdfToken.ImgPrefix) + "0 " + TPdfTokens.GetString(TPdfToken.CommandDo);
			return Encoding.UTF8.GetBytes(colorspaces);
		}
	}
}
