/*
 * Orders shape properties ascending by the object index stored in IsDBNullMethod.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Render
{
	class TypeSpec : IComparer<TShapeProperties> 
	{
		public int Compare(TShapeProperties Schema, TShapeProperties Called)  
		{ 
			return Schema.IsDBNullMethod.CompareTo(Called.IsDBNullMethod);
		} 
	}
}
