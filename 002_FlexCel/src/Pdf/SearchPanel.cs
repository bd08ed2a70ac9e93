using System;
using System.Globalization;
using System.Text;
using FlexCel.Core;

namespace FlexCel.Pdf
{
	/// <summary>
	/// The signature field of a signed file (the entry that <see cref="TAcroForm"/> adds to the form for a
	/// <see cref="TPdfSignature"/>): a widget annotation merged with its field, and the signature dictionary it holds.
	/// The signature is a detached CMS over the whole file but its /Contents: the space for it is kept in the file
	/// when the dictionary is written (<see cref="PdfStream.ReserveSignature"/>), and filled, with the /ByteRange that
	/// tells what was signed, once the file has ended (<see cref="Test1Chunk"/>).
	/// </summary>
	internal class SearchPanel : AliasedMember
	{
		/// <summary>
		/// Room kept after the signature for the /ByteRange line: four numbers of up to 20 digits each.
		/// </summary>
		private const int ByteRangeRoom = 100;

		[Borrower] private readonly TPdfSignature Signature;
		private int SignatureId = -1;
		private int ContentsLength;

		internal SearchPanel(TPdfSignature aSignature)
		{
			Signature = aSignature;
		}

		/// <summary>
		/// The field is its own widget, so the page that shows it lists it among its annotations too.
		/// </summary>
		internal override int Dirname(PdfStream io, PdfWriter objFile, bool MultiID)
		{
			return base.Dirname(io, objFile, false);
		}

		/// <summary>
		/// The id of the signature dictionary, which the permissions (DocMDP) refer to.
		/// </summary>
		internal int PopToken(PdfStream io, PdfWriter objFile)
		{
			if (SignatureId < 0) SignatureId = objFile.NextObj();
			return SignatureId;
		}

		internal override void OnPointPicked(PdfStream io, PdfWriter objFile, int sBase)
		{
			Dirname(io, objFile, false);
			EveryNSessions(io, objFile);
			PdfDict.WriteTokenProp(io, TPdfToken.TypeName, TPdfToken.AnnotName);
			PdfDict.WriteTokenProp(io, TPdfToken.SubtypeName, TPdfToken.WidgetName);
			PdfDict.WriteTokenProp(io, TPdfToken.FTName, TPdfToken.SigName);
			PdfDict.ScanGetter(io, TPdfToken.TName, "Signature1");
			// Print (4) and Locked (128); the field shows nothing, so its rectangle is empty.
			PdfDict.WriteIntProp(io, TPdfToken.FName, 132);
			PdfDict.WriteProp(io, TPdfToken.RectName, TPdfTokens.GetString(TPdfToken.OpenArray) + "0 0 0 0" + TPdfTokens.GetString(TPdfToken.CloseArray));
			if (sBase > 0) PdfDict.WriteProp(io, TPdfToken.PName, ObjectWriter.GetReference(sBase));
			PdfDict.WriteProp(io, TPdfToken.VName, ObjectWriter.GetReference(PopToken(io, objFile)));
			ParseDouble(io, objFile);

			ObjectWriter.BeginObj(objFile, io, SignatureId);
			PdfDict.WriteStart(io);
			PdfDict.WriteTokenProp(io, TPdfToken.TypeName, TPdfToken.SigName);
			PdfDict.WriteTokenProp(io, TPdfToken.FilterName, TPdfToken.AdobePPKLiteName);
			PdfDict.WriteTokenProp(io, TPdfToken.SubFilterName, TPdfToken.AdbePkcs7DetachedName);
			PdfDict.WriteProp(io, TPdfToken.MName, WriteHtml.DeleteIndices(WriteHtml.InjectYield()));
			// The catalog's permissions name this signature as the one that certifies the file (TPdfPerms).
			PdfDict.WriteProp(io, TPdfToken.ReferenceName, TPdfTokens.GetString(TPdfToken.OpenArray) + TPdfTokens.GetString(TPdfToken.StartDictionary)
				+ TPdfTokens.GetString(TPdfToken.TypeName) + TPdfTokens.GetString(TPdfToken.SigRefName)
				+ TPdfTokens.GetString(TPdfToken.TransformMethodName) + TPdfTokens.GetString(TPdfToken.DocMDPName)
				+ TPdfTokens.GetString(TPdfToken.TransformParamsName) + TPdfTokens.GetString(TPdfToken.StartDictionary)
				+ TPdfTokens.GetString(TPdfToken.TypeName) + TPdfTokens.GetString(TPdfToken.TransformParamsName) + TPdfTokens.GetString(TPdfToken.VName) + "/1.2"
				+ TPdfTokens.GetString(TPdfToken.EndDictionary) + TPdfTokens.GetString(TPdfToken.EndDictionary) + TPdfTokens.GetString(TPdfToken.CloseArray));
			PdfText.Write(io, TPdfTokens.GetString(TPdfToken.ContentsName) + " ");
			// The signature is written as hex, two characters a byte, between < and >.
			ContentsLength = 2 * io.EstimateSignatureLength() + 2;
			io.ReserveSignature(ContentsLength + ByteRangeRoom);
			PdfText.WriteLine(io, string.Empty);
			PdfDict.WriteEnd(io);
			ObjectWriter.EndObj(io);
		}

		/// <summary>
		/// Writes the signature into the space kept for it, once every other byte of the file is written.
		/// </summary>
		internal override void Test1Chunk(PdfStream io)
		{
			long start = io.SignatureOffset;
			long end = start + ContentsLength;
			string byteRange = TPdfTokens.NewLine + TPdfTokens.GetString(TPdfToken.ByteRangeName) + " " + TPdfTokens.GetString(TPdfToken.OpenArray)
				+ "0 " + start.ToString(CultureInfo.InvariantCulture) + " " + end.ToString(CultureInfo.InvariantCulture) + " "
				+ (io.Position - end).ToString(CultureInfo.InvariantCulture) + TPdfTokens.GetString(TPdfToken.CloseArray);
			io.WriteSignature(Encoding.ASCII.GetBytes(byteRange), ContentsLength);
		}
	}
}
