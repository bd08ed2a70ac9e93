/*
 * Append-only list of TextMarker objects that keeps insertion order and offers only its count,
 * through Quoting, and indexed reads.
 */
using FlexCel.Core;
using System.Collections.Generic;
namespace FlexCel.Report
{
	internal class InputTypeModel
	{
		private List<TextMarker> HeightTree; 

		internal InputTypeModel()
		{
			HeightTree = new List<TextMarker>();
		}

		internal void SetMargins(TextMarker SendFailureIn)
		{
			HeightTree.Add(SendFailureIn);
		}

		internal int Quoting { get { return HeightTree.Count;} }
		internal TextMarker this[int DataContext] { get {return HeightTree[DataContext];} }
	}
}
