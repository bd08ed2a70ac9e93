using System;
using FlexCel.Core;
using System.Globalization;

#if (MONOTOUCH)
using Color = MonoTouch.UIKit.UIColor;
using Font = MonoTouch.UIKit.UIFont;
using Image = MonoTouch.UIKit.UIImage;
using MonoTouch.UIKit;
using MonoTouch.Foundation;
using MonoTouch.ObjCRuntime;

#elif (MONODROID)
using Color = Android.Graphics.Color;
using Image = Android.Graphics.Bitmap;
#endif

namespace FlexCel.Report
{
	#region WorkAddress

	internal class WorkAddress: FromDateTime
	{
		private string TheParent;
		private WorkAddress(string callState, TOneCellValue condition, ExpandoAddress model1, int rHour, ImageReader hwID, ImageReader ccUsed, string template, string orderUri, TValueType dataSource)
			: base(callState, condition, model1, rHour, hwID, ccUsed, template, dataSource)
		{
			TheParent = orderUri;
		}

		internal static ContinueKind Tokenise(ExcelFile mergedRes, AnnualCalendar aSub, int serviceName, TOneCellValue status, TRichString oldExis, TRichString backFormat, ExpandoAddress saveEditChanges, FlexCelReport elementCounts)
		{
			TRichString[] spParams = new TRichString[4];
			TableCommand.GoToState(oldExis, backFormat, spParams, true);

			string start;
			string items;
			TRichString endPos;
			BadJob1.CommaDelimited(spParams[0], out start, out items, out endPos, spParams[2] != null);
			string iid = spParams[1] == null ? " " : Convert.ToString((string)TableCommand.InferredType2D(spParams[1]), CultureInfo.InvariantCulture);

			ExpandoAddress memberInit = elementCounts.TimeInsert(saveEditChanges, start, (string)oldExis);
			ImageReader selectList = null;

			if (spParams[2] != null && spParams[2].ToString().Trim().Length > 0)
			{
				selectList = new ImageReader(spParams[2].ToString(), mergedRes, memberInit, elementCounts, aSub);
			}

			ImageReader elementGuid = null;
			if (spParams[3] != null && spParams[3].ToString().Trim().Length > 0)
			{
				elementGuid = new ImageReader(spParams[3].ToString(), mergedRes, memberInit, elementCounts, aSub);
			}

			int id = -1;
			if (selectList == null)
			{
				id = memberInit.ExpectedUser.GetNextToken(items);
			}

			return new WorkAddress(Convert.ToString(oldExis, CultureInfo.CurrentCulture), status, memberInit, id, selectList, elementGuid, GotoRemoval.WriteFlyweight(spParams[2]), iid, TValueType.Aggregate);
		}


		protected override void EnumEvents(int bsonMaxKey, int aggField, int topLevelTypeName, int isNLogPresent, XmlPIMapping bsonNode)
		{
			bsonNode.Renderer = DoNothing;
			Applications targetEnumerator = RemovedRe.ExpectedUser;
			targetEnumerator.VisitSpan();
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			bool first = true;

			while (!targetEnumerator.ShouldEqual())
			{
				try
				{
					if (AddAsDetail(targetEnumerator, bsonMaxKey, aggField, topLevelTypeName, isNLogPresent, bsonNode)) continue;

					object bsonInt = CleanUp(targetEnumerator, bsonMaxKey, aggField, topLevelTypeName, isNLogPresent, bsonNode);
					if (LinqToMongo.ReverseString(bsonInt) || bsonInt == null) continue;

					if (!first && TheParent != null)
					{
						sb.Append(TheParent);
					}
					sb.Append(bsonInt.ToString());
					first = false;
				}
				finally
				{
					targetEnumerator.AddRepository();
				}
			}

			bsonNode.Entries = sb.ToString();
		}
	}

	#endregion
}
