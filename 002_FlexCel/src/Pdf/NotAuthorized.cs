/*
 * Represents a colored tiling pattern that repeats one image. The image's width and height set the
 * tile size, and an array of doubles is written as the pattern matrix. CreateServer writes the
 * content operators that select the pattern by name as fill color. TestGeoNear writes the pattern
 * object itself, in order: object header, pattern dictionary, resources pointing to the image,
 * stream, then end of object. CompareTo orders patterns by matrix and then by image, which lets
 * CharSerializer keep them sorted and drop duplicates.
 */
using System;
using FlexCel.Core;
using System.Text;

namespace FlexCel.Pdf
{
	/// <summary>
	/// Pdf tiling. PDF Reference 1.6 4.9
	/// </summary>
	internal class NotAuthorized : TFChunkChaser, IComparable 
	{
		private readonly ContinueType CorrelationId;
		private readonly int IsForced;
		private readonly int CompiledRegex;
		private readonly double[] NextMsgId;
		#region Constructor
		public NotAuthorized(int CurrentResult, TUIImage ClientPassword, double[] OpenMethods, bool IsAtSafePoint) : base(CurrentResult, TPdfToken.PatternPrefix)
		{
			IsForced = (int)ClientPassword.Width;
			CompiledRegex = (int)ClientPassword.Height;
			NextMsgId = OpenMethods;
			// The wrapped image gets a rectangle from the origin to the tile width and height.
			CorrelationId = new ContinueType(ClientPassword, 0, null, -1, false, IsAtSafePoint, new TUIRectangle(0, 0, IsForced, CompiledRegex));
		}
		#endregion

		#region Methods
		public void CreateServer(OptionType Venues)
		{
			HostControl.ReadToken(Venues,
				TPdfTokens.GetString(TPdfToken.PatternName) + " " + 
				TPdfTokens.GetString(TPdfToken.Commandcs) + " " + 
				TPdfTokens.GetString(TPdfToken.PatternPrefix) + SnippetWrite.ToString(System.Globalization.CultureInfo.InvariantCulture) + " " + 
				TPdfTokens.GetString(TPdfToken.Commandscn));				
		}

		public void TestGeoNear(OptionType InfoLink, CV_Line_Flags AllowEmpty)
		{
			// The content bytes are built before the dictionary so that the Length entry can give
			// their exact size.
			byte[] TileContent1 = LoadBitmap();
			HeapBuffer.GetSizeInBytes(AllowEmpty, InfoLink, ReadAs);
				
			// type
			HashedSet.ComposeEmail(InfoLink);
			HashedSet.DownloadItem(InfoLink, TPdfToken.TypeName, TPdfToken.PatternName);
				
			// PatternType
			HashedSet.ScalePoint(InfoLink, TPdfToken.PatternTypeName, "1");
			HashedSet.ScalePoint(InfoLink, TPdfToken.PaintTypeName, "1"); //1: colored tiling pattern
			HashedSet.ScalePoint(InfoLink, TPdfToken.TilingTypeName, "2"); 
			// For a 40 x 20 image this writes [0 0 40 20].
			HashedSet.ScalePoint(InfoLink, TPdfToken.BBoxName, string.Format(System.Globalization.CultureInfo.InvariantCulture, "[0 0 {0} {1}]", IsForced, CompiledRegex));
			HashedSet.ScalePoint(InfoLink, TPdfToken.XStepName, ServiceBuilder.QueryStructure(IsForced));
			HashedSet.ScalePoint(InfoLink, TPdfToken.YStepName, ServiceBuilder.QueryStructure(CompiledRegex));

			HashedSet.ScalePoint(InfoLink, TPdfToken.MatrixName, ServiceBuilder.GetWindowLong(NextMsgId, true));

			// Length
			HashedSet.DoEdge2(InfoLink, TPdfToken.LengthName, TileContent1.Length);


			HostControl.ReadToken(InfoLink, TPdfTokens.GetString(TPdfToken.ResourcesName));
			HashedSet.ComposeEmail(InfoLink);
			HostControl.ReadToken(InfoLink, TPdfTokens.GetString(TPdfToken.XObjectName));
			HashedSet.ComposeEmail(InfoLink);
			// Writes the image's entry inside the XObject dictionary just opened.
			CorrelationId.ParseGitConfig(InfoLink, AllowEmpty);
				
			// These three closes end the XObject, Resources and pattern dictionaries, innermost
			// first.
			HashedSet.SetFieldProps(InfoLink);
			HashedSet.SetFieldProps(InfoLink);
			HashedSet.SetFieldProps(InfoLink);
			ScriptResult.ToFloat64(InfoLink);
			InfoLink.InsertNull(TileContent1);
			ScriptResult.OnLogMessage(InfoLink);
			HeapBuffer.ProcessChange(InfoLink);
			// This image call comes only after the pattern object has been ended.
			CorrelationId.ShouldExist(InfoLink, AllowEmpty);
		}

		#endregion

		#region IComparable Members

		public int CompareTo(object Stepper)
		{
			NotAuthorized P = Stepper as NotAuthorized;
			// Objects of another type are ordered by comparing type full names.
			if (P == null)  return Stepper.GetType().FullName.CompareTo(GetType().FullName);

			// The loop indexes P's matrix at every position of this one, so the other matrix must
			// be at least as long.
			for (int i = 0; i < NextMsgId.Length; i++)
			{
				int Result1 = NextMsgId[i].CompareTo(P.NextMsgId[i]);
				if (Result1 != 0) return Result1;
			}

			return CorrelationId.CompareTo(P.CorrelationId);
		}


		#endregion

		private byte[] LoadBitmap()
		{
            // Scales the unit-sized image to the tile. A 40 x 20 image gives "40 0 0 20 0 0 cm",
            // followed by a Do of the image resource named with ImgPrefix and 0.
            string instructions = string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0} {1} {2} {3} {4} {5} cm", IsForced, 0, 0, CompiledRegex, 0, 0);
            instructions += " " + TPdfTokens.GetString(TPdfToken.ImgPrefix) + "0 " + TPdfTokens.GetString(TPdfToken.CommandDo);
            return Encoding.UTF8.GetBytes(instructions);
		}
	}
}
