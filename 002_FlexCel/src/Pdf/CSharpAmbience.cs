/*
 * Emits a pattern whose single tile is one image. The constructor reads the image's width and
 * height and wraps the image in a RoleTransfer of that size. GenLetFnInits writes the operators
 * that select the pattern by its prefixed number. AddBehavior writes the pattern dictionary and
 * its short content stream, then lets PatternContents write the image.
 */
using System;
using System.Text;
using FlexCel.Core;
using System.Globalization;
using FlexCel.Pdf;

namespace FlexCel.Pdf
{
    internal class CSharpAmbience: BsonWriter , IComparable
	{
		private readonly RoleTransfer PatternContents;
		private readonly int FWidth;
		private readonly int Height;
		private readonly double[] FPatternMatrix; // a b c d e f cm.

		public CSharpAmbience(int maxHeight, TUIImage imageWrapper, double[] patternMatrix, bool renderTiles)
			: base(maxHeight, TPdfToken.PatternPrefix)
		{
			this.FWidth = (int)imageWrapper.Width;
			this.Height = (int)imageWrapper.Height;
			this.FPatternMatrix = patternMatrix;

			PatternContents = new RoleTransfer(imageWrapper, 0, null, -1, false, renderTiles, new TUIRectangle(0, 0, this.FWidth, this.Height));
		}

		public void GenLetFnInits(ExitKind mm)
		{
			Vector.GetPattern(mm, TPdfTokens.GetString(TPdfToken.PatternName) + " " +
				TPdfTokens.GetString(TPdfToken.Commandcs) + " " +
				TPdfTokens.GetString(TPdfToken.PatternPrefix) + Convert.ToString(PartitionKeys, CultureInfo.InvariantCulture) + " " +
				TPdfTokens.GetString(TPdfToken.Commandscn));
		}

		public void AddBehavior(ExitKind mm, Destructor rs)
		{
			byte[] s = GetContentStream();
			RedFixture.InNamespace(rs, mm, PtMaxPosition);
			JsonTextWriter.SetDeleteRoles(mm);
			JsonTextWriter.EnableShutdown(mm, TPdfToken.TypeName, TPdfToken.PatternName);
			JsonTextWriter.ReadLeb128(mm, TPdfToken.PatternTypeName, "1");
			JsonTextWriter.ReadLeb128(mm, TPdfToken.PaintTypeName, "1");
			JsonTextWriter.ReadLeb128(mm, TPdfToken.TilingTypeName, "2");
			// BBox, XStep and YStep all use the image size, so tiles sit edge to edge; a 100 by 50
			// image gives [0 0 100 50] and steps of 100 and 50.
			JsonTextWriter.ReadLeb128(mm, TPdfToken.BBoxName, string.Format(CultureInfo.InvariantCulture, "[0 0 {0} {1}]", FWidth, Height));
			JsonTextWriter.ReadLeb128(mm, TPdfToken.XStepName, TableJoin.ConfigureProxy(FWidth));
			JsonTextWriter.ReadLeb128(mm, TPdfToken.YStepName, TableJoin.ConfigureProxy(Height));
			JsonTextWriter.ReadLeb128(mm, TPdfToken.MatrixName, TableJoin.CreateStore(FPatternMatrix, true));
			// Length is taken from s, the same array appended below, so the declared and written
			// byte counts agree.
			JsonTextWriter.WithUsingScope(mm, TPdfToken.LengthName, s.Length);
			Vector.GetPattern(mm, TPdfTokens.GetString(TPdfToken.ResourcesName));
			JsonTextWriter.SetDeleteRoles(mm);
			Vector.GetPattern(mm, TPdfTokens.GetString(TPdfToken.XObjectName));
			JsonTextWriter.SetDeleteRoles(mm);
			PatternContents.Grouping1(mm, rs);
			// Three TestFindById calls in a row, equal in number to the three SetDeleteRoles calls
			// above.
			JsonTextWriter.TestFindById(mm);

			JsonTextWriter.TestFindById(mm);
			JsonTextWriter.TestFindById(mm);

			FormatGroup.GetDomainBase(mm);
			mm.AppendHeader(s);
			FormatGroup.WarnException(mm);

			RedFixture.SetToolTip(mm);

			PatternContents.GetPermissions(mm, rs);
		}

		#region IComparable Members

		public int CompareTo(object obj)
		{
			CSharpAmbience p = obj as CSharpAmbience;
			// Other types are ordered by full type name; for two CSharpAmbience objects the
			// matrices are compared element by element over this matrix's length, and then the
			// wrapped image decides.
			if (p == null) return obj.GetType().FullName.CompareTo(GetType().FullName);
			

			for (int i = 0; i < FPatternMatrix.Length; i++)
			{
				int cmp = FPatternMatrix[i].CompareTo(p.FPatternMatrix[i]);
				if (cmp != 0) return cmp;
			}
			return PatternContents.CompareTo(p.PatternContents);
		}

		#endregion

		/// <summary>
		/// Builds the tile content: the cm values stretch the unit square to the image size, then
		/// Do draws the image named ImgPrefix followed by 0; for 100 by 50 the text begins "100 0 0
		/// 50 0 0 cm".
		/// </summary>
		private byte[] GetContentStream()
		{
			string s = string.Format(CultureInfo.InvariantCulture, "{0} {1} {2} {3} {4} {5} cm", FWidth, 0, 0, Height, 0, 0);
			s += " " + TPdfTokens.GetString(TPdfToken.ImgPrefix) + "0 " + TPdfTokens.GetString(TPdfToken.CommandDo);
			return Encoding.UTF8.GetBytes(s);
		}
	}
}
