/*
 * Describes a PDF function built from a table of sample bytes, passing 0 as the function type to
 * the base along with its domain and range. MergeGenerated writes the dictionary entries Length,
 * Size and BitsPerSample. MediaBubbling6 writes the stream body. Both pick the same byte form
 * through GetStreamData, so the Length written matches the bytes written.
 */
#region Using directives

using System;
using FlexCel.Core;
using System.Globalization;

#endregion

namespace FlexCel.Pdf
{
	  internal class Artist : IndexEventArgs
	  {

			//fields

			private byte[] data;
			/// <summary>
			/// Alternate byte form from GetSessionID, built once in the constructor and used only
			/// when it saves enough bytes.
			/// </summary>
			private byte[] compressedData;
			private int dataKey;
			private int[] size;
			
			//methods

			internal Artist(double[] domain, double[] range, byte[] aData, int aDataKey, int[] aSize)
				  : base(0, domain, range)
			{	
				  data = aData;
				  compressedData = PersonModel.GetSessionID(aData);					//This is to be a big amount of data that will never change
				  dataKey = aDataKey;
				  size = aSize;
			}



			public override int CompareTo(object obj)
			{
				  int result = base.CompareTo(obj);
				  if (result != 0) return result;

				  Artist nc = obj as Artist;

				  result = StreamInfo.TestFindById(data, nc.data);
				  if (result != 0) return result;

				  result = StreamInfo.IsFound(size, nc.size);
				  if (result != 0) return result;

				  result = dataKey.CompareTo(nc.dataKey);
				  if (result != 0) return result;
				  
				  return result;
			}

			public override int GetHashCode()
			{
				  // Hashes the data length rather than its content, so objects that CompareTo
				  // finds equal still get equal hashes.
				  return MinifyAssets.AddInstruction(new int[]{ RequestPathKey.GetHashCode(), TranslateFlag(Serializer), 
							 TranslateFlag(Written2), data.Length, dataKey.GetHashCode()});
			}

			private byte[] GetStreamData(bool compress)
			{
				  if (UseCompressed(compress)) return compressedData;
				  return data;
			}

			/// <summary>
			/// The alternate form must be more than 30 bytes shorter. With 1000 data bytes, 960
			/// qualifies (1000 &gt; 990), but 975 does not (1000 &gt; 1005 fails).
			/// </summary>
			private bool UseCompressed(bool compress)
			{
				  return compress && data.Length > compressedData.Length + 30;
			}

			protected override void MergeGenerated(PersonModel pdfDoc, Identifier pageResources, bool compress)
			{
				  pdfDoc.LoadResources(TPdfToken.LengthName, GetStreamData(compress).Length.ToString(CultureInfo.InvariantCulture));
				  if (UseCompressed(compress)) pdfDoc.WithOverrides();
				  pdfDoc.LoadResources(TPdfToken.SizeName, ToolBarLabel.TestSymbol(size, true));
				  
				  pdfDoc.IsNamespace(TPdfToken.BitsPerSampleName, dataKey);
				  
			}


			protected override void MediaBubbling6(PersonModel pdfDoc, Identifier pageResources, bool compress)
			{
				  pdfDoc.GetHRESULT();
				  pdfDoc.ConvertToLong(GetStreamData(compress));
				  pdfDoc.GetNamespaces();
			}
	  }
}
