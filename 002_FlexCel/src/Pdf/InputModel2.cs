/*
 * Writes an image as a PDF tiling pattern and selects it as the fill colour. The constructor keeps
 * the image size, the pattern matrix and a wrapper around the image. CloseTarget emits the
 * operators that switch the fill to this pattern. HasView writes the pattern object, whose small
 * content stream paints the image once per tile, and then lets the image wrapper write its own
 * data. SearchDetails holds the helpers that write a stream dictionary's header, the stream
 * keyword and the endstream keyword.
 */
using System;
using System.Data;
using System.Text;
using FlexCel.Core;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;

#pragma warning disable 1591 

namespace FlexCel.Pdf
{
	#region InputModel2
	internal class InputModel2: GetMoreMessage, IComparable
	{
		private EdgeDetectData TagNoWrap;
		private int Transform;
		private int Establised;
		private double[] MasterInfo;

		/// <summary>
		/// Width and height are truncated to whole numbers; they set the tile's BBox, its XStep and
		/// YStep, and the scale used to draw the image.
		/// </summary>
		public InputModel2(int PingWindow, TUIImage NotOrdered, double[] OwnerName, bool KeyUpdates)
			:base(PingWindow, TPdfToken.PatternPrefix)
		{
			Transform = (int)NotOrdered.Width;
			Establised = (int)NotOrdered.Height;
			MasterInfo = OwnerName;
			TagNoWrap = new EdgeDetectData(NotOrdered, 0, null, -1, false, KeyUpdates, new TUIRectangle(0, 0, Transform, Establised));
		}

		public void CloseTarget(RoundingMode EndOffset)
		{
			// Emits "/Pattern cs" and then the pattern's resource name followed by scn, so that
			// later fills paint with this tile.
			DoublePoint.IsCorrupt(EndOffset, MisfireJob.GenerateETag(TPdfToken.PatternName) + " " + MisfireJob.GenerateETag(TPdfToken.Commandcs) + " " + MisfireJob.GenerateETag(TPdfToken.PatternPrefix) + TextEffects.ToString(CultureInfo.InvariantCulture) + " " + MisfireJob.GenerateETag(TPdfToken.Commandscn));
		}

		public void HasView(RoundingMode IsUserDefined, SegmentMatch Indexes)
		{
			// The content stream is built first because its byte count must be written as /Length
			// before the stream itself.
			byte[] DrawingBytes = AddArguments();
           

			// InsertLayer here and AddLocal at the end bracket everything written for this pattern
			// object.
			DomRegion.InsertLayer(Indexes, IsUserDefined, ErrorUri);

			MyBinaryWriter.RemapToken(IsUserDefined);
			
			MyBinaryWriter.AwaitInForEach(IsUserDefined, TPdfToken.TypeName, TPdfToken.PatternName);
            // In PDF, PatternType 1 is a tiling pattern, PaintType 1 means the tile carries its
            // own colours, and TilingType 2 keeps the spacing constant at the cost of slight
            // distortion.
            MyBinaryWriter.AppendHeader(IsUserDefined, TPdfToken.PatternTypeName, "1");
            MyBinaryWriter.AppendHeader(IsUserDefined, TPdfToken.PaintTypeName, "1");
            MyBinaryWriter.AppendHeader(IsUserDefined, TPdfToken.TilingTypeName, "2");

			// BBox and steps equal the image size, so tiles touch with no gap; for a 100×50 image
			// this gives [0 0 100 50] with XStep 100 and YStep 50.
			MyBinaryWriter.AppendHeader(IsUserDefined, TPdfToken.BBoxName, String.Format(CultureInfo.InvariantCulture, "[0 0 {0} {1}]", Transform, Establised));
            MyBinaryWriter.AppendHeader(IsUserDefined, TPdfToken.XStepName, SomeEndpoint.ArglistCall(Transform));
            MyBinaryWriter.AppendHeader(IsUserDefined, TPdfToken.YStepName, SomeEndpoint.ArglistCall(Establised));
            MyBinaryWriter.AppendHeader(IsUserDefined, TPdfToken.MatrixName, SomeEndpoint.ResolveIndexer(MasterInfo, true));

            MyBinaryWriter.CanBeVolatile(IsUserDefined, TPdfToken.LengthName, DrawingBytes.Length);

			// Each RemapToken opens a dictionary: the pattern, /Resources and /XObject; the three
			// PerformRight calls below close them innermost first.
			DoublePoint.IsCorrupt(IsUserDefined, MisfireJob.GenerateETag(TPdfToken.ResourcesName)); 
			MyBinaryWriter.RemapToken(IsUserDefined);
			DoublePoint.IsCorrupt(IsUserDefined, MisfireJob.GenerateETag(TPdfToken.XObjectName)); 
			MyBinaryWriter.RemapToken(IsUserDefined);
			// The image adds its entry inside /XObject here, and it is called again by
			// GetPathForNode once the pattern object is finished.
			TagNoWrap.ReplyWith(IsUserDefined, Indexes);

			MyBinaryWriter.PerformRight(IsUserDefined);
			MyBinaryWriter.PerformRight(IsUserDefined);
			MyBinaryWriter.PerformRight(IsUserDefined);
			SearchDetails.NewBrowser(IsUserDefined);

			IsUserDefined.ZipItem1(DrawingBytes);
			SearchDetails.ReadInto(IsUserDefined);

			DomRegion.AddLocal(IsUserDefined);
			TagNoWrap.GetPathForNode(IsUserDefined, Indexes);
		}

		#region IComparable Members

		public int CompareTo(object AdapterType)
		{
			InputModel2 ip2 = AdapterType as InputModel2;
			// Objects of another type are ordered by comparing type names; patterns are ordered by
			// their matrix entries, one by one, and only on a tie by the image wrapper.
			if (ip2 == null) return AdapterType.GetType().FullName.CompareTo(this.GetType().FullName);

			for (int i = 0; i < MasterInfo.Length; i++)
			{
				int result = MasterInfo[i].CompareTo(ip2.MasterInfo[i]);
				if (result != 0) return result;
			}

            return TagNoWrap.CompareTo(ip2.TagNoWrap);
		}

		#endregion

		private byte[] AddArguments()
		{
			// Scales the unit square to the image size and draws the image named with ImgPrefix
			// and 0; for 100×50 this is "100 0 0 50 0 0 cm" followed by the Do operator.
			string Drawing = String.Format(CultureInfo.InvariantCulture, "{0} {1} {2} {3} {4} {5} cm", Transform, 0, 0, Establised, 0, 0);
			Drawing += " " + MisfireJob.GenerateETag(TPdfToken.ImgPrefix) + "0 " + MisfireJob.GenerateETag(TPdfToken.CommandDo);
			return Encoding.UTF8.GetBytes(Drawing);
		}
	}
	#endregion

	#region BitmapEditors
    /// <summary>
    /// The stream bytes must be written between NewBrowser and ReadInto.
    /// </summary>
    internal static class SearchDetails
    {
		public static void ToGuid(RoundingMode Selected, int Attendance, bool PublicAccess)
		{
			StartStopwatch(Selected, Attendance, PublicAccess, null, null);
		}

		public static void StartStopwatch(RoundingMode FirstRecord, int FullLength, bool ImageId, TPdfToken[] RequestOptions, string[] Permanant)
		{
			UrlPolicy(FirstRecord, FullLength, ImageId, RequestOptions, Permanant, null);
		}

		/// <summary>
		/// Opens the dictionary and writes /Length. Each extra key in Whatever is paired with the
		/// value at the same index in YadisLocation, and UpVotes, when given, chooses TestMySql65
		/// instead of AppendHeader for that key. Both arrays must be at least as long as Whatever.
		/// /Filter /FlateDecode is added only when Dimensions is true.
		/// </summary>
		public static void UrlPolicy(RoundingMode KeysAsStrings, int IsWarnEnabled, bool Dimensions, TPdfToken[] Whatever, string[] YadisLocation, bool[] UpVotes)
		{
			MyBinaryWriter.RemapToken(KeysAsStrings);
			DoublePoint.TestPushTwice(KeysAsStrings, MisfireJob.GenerateETag(TPdfToken.LengthName) + " ");
			DomRegion.CheckError(KeysAsStrings, IsWarnEnabled);
			if (Whatever != null)
			{
				for (int i = 0; i < Whatever.Length; i++)
				{
					if (UpVotes == null || !UpVotes[i])
					{
						MyBinaryWriter.AppendHeader(KeysAsStrings, Whatever[i], YadisLocation[i]);
					}
					else
					{
						MyBinaryWriter.TestMySql65(KeysAsStrings, Whatever[i], YadisLocation[i]);
					}
				}
			}

			if (Dimensions)
				TestQueryNin(KeysAsStrings);

			MyBinaryWriter.PerformRight(KeysAsStrings);
			NewBrowser(KeysAsStrings);
		}

		public static void TestQueryNin(RoundingMode Compress)
		{
			MyBinaryWriter.AwaitInForEach(Compress, TPdfToken.FilterName, TPdfToken.FlateDecodeName);
		}

		public static void NewBrowser(RoundingMode AggregateId)
		{
			DoublePoint.IsCorrupt(AggregateId, MisfireJob.GenerateETag(TPdfToken.Stream));
		}

		public static void ReadInto(RoundingMode RequestLimit)
		{
			DoublePoint.TestPushTwice(RequestLimit, MisfireJob.ResourceImage);
			DoublePoint.IsCorrupt(RequestLimit, MisfireJob.GenerateETag(TPdfToken.EndStream));
		}



    }
	#endregion
}
#pragma warning restore 1591 
