/*
 * Describes a PDF function of type 2, writing its C0 and C1 arrays and its exponent N as
 * dictionary entries. For output it overrides only MergeGenerated, so it writes no stream body.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Pdf
{
	  internal class DockLayout : IndexEventArgs
	  {
			private double[] c0;
			private double[] c1;
			private double exponent;
			
			internal DockLayout(double[] domain, double[] range, double[] aC0
				  , double[] aC1, double aExponent)
				  : base(2, domain, range)
			{
				  c0 = aC0;
				  c1 = aC1;
				  exponent = aExponent;
			}

			/// <summary>
			/// Orders first by the base fields, then by C0, C1 and the exponent, returning the
			/// first nonzero result; 0 means all of them match.
			/// </summary>
			public override int CompareTo(object obj)
			{
				  int result = base.CompareTo(obj);
				  if (result != 0) return result;

				  DockLayout nc = obj as DockLayout;

				  result = StreamInfo.GetMantissa(c0, nc.c0);
				  if (result != 0) return result;

				  result = StreamInfo.GetMantissa(c1, nc.c1);
				  if (result != 0) return result;

				  result = exponent.CompareTo(nc.exponent);
				  if (result != 0) return result;

				  return result;
			}

			public override int GetHashCode()
			{

				  return MinifyAssets.AddInstruction(new int[]{  RequestPathKey, TranslateFlag(Serializer), 
							 TranslateFlag(Written2), TranslateFlag(c0), TranslateFlag(c1),
							 exponent.GetHashCode()});
			}

			protected override void MergeGenerated(PersonModel pdfDoc, Identifier pageResources, bool compress)
			{
				  pdfDoc.LoadResources(TPdfToken.C0Name, ToolBarLabel.GetPinvokeMap(c0, true));
				  pdfDoc.LoadResources(TPdfToken.C1Name, ToolBarLabel.GetPinvokeMap(c1, true));
				  pdfDoc.LoadResources(TPdfToken.NName, ToolBarLabel.GetShared(exponent));
				  
			}


	  }
}
