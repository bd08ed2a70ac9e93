using System;
using FlexCel.Core;
using System.Reflection;
using ExcelRef = FlexCel.Core.XlsRef3d;
#if (MONOTOUCH || MONOMAC || ANDROID)
#else
using System.Drawing.Printing;
#endif
#if (WindowsCE)
using OpenNETCF.Drawing.Imaging;
using MissingType = System.Reflection.Missing;
#elif (PocketPC || COMPACTFRAMEWORK || SILVERLIGHT)
using MissingType = System.Object;
#else
using System.Drawing.Imaging;
using System.Resources;
using System.Security.Cryptography;

using MissingType = System.Reflection.Missing;
#endif

namespace FlexCel.Pdf
{
	internal class ASomethingDoer : EditTextBox
	{
		protected void GetLuisResult(GlobalData[] NeedTime, LogEventInfo IsInitOnly, YubikeyResult Answers, int IsBsonNull, int CreationTime, SparkleSetup Timezone)
		{
			if (IsBsonNull > 100) FlxMessages.ThrowException(FlxErr.ErrTooManyNestedObjects);

			for (int j = 0; j < NeedTime.Length; j++)
			{
				GlobalData Paragraph = NeedTime[j];
				if (Paragraph.TestFileInput >= Answers.TravelTime) continue;

				BehaviorSpec CompositeTag = Answers[Paragraph.TestFileInput];
				for (int i = 0; i < CompositeTag.GreaterEqual.Length; i++)
				{
					SimpleVaryBy Field = CompositeTag.GreaterEqual[i];
					if (Field != null)
					{
						if (Field.DoRound(IsInitOnly, Answers, checked(IsBsonNull + 1), Timezone, CompositeTag.StartLocations)) break;
					}
				}
			}
		}

		protected void SetDependency(GlobalData[] ThreadStack, LogEventInfo ContentToShow, YubikeyResult NonceStrength, int FindAppData, int DataType, int[] RChevron, int IsEditable, SparkleSetup MyMessages)
		{
			if (FindAppData > 100) FlxMessages.ThrowException(FlxErr.ErrTooManyNestedObjects);

			for (int j = 0; j < ThreadStack.Length; j++)
			{
				GlobalData Key = ThreadStack[j];
				if (Key.TestFileInput >= NonceStrength.TravelTime) continue;

				BehaviorSpec View = NonceStrength[Key.TestFileInput];
				for (int i = 0; i < View.GreaterEqual.Length; i++)
				{
					SimpleVaryBy vbp = View.GreaterEqual[i];
					if (vbp != null)
					{
						if (vbp.CreateTwo(ContentToShow, NonceStrength, checked(FindAppData + 1), RChevron, IsEditable, MyMessages, View.StartLocations)) break;
					}
				}
			}
			ContentToShow.IsKnownPath(DataType);
		}
	}
}
