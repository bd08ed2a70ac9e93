/*
 * Maintains a stack of frames, each an array of name/value pairs, and resolves names from the
 * newest frame outward. NestedAwait pushes a frame and GetPoints5 pops it, while HasBounds,
 * CreateSettings and IsSwitchMode all work on the top frame and report ErrInternal through
 * FlxMessages when no frame exists. FindOrderPage drops every frame at once.
 */
using System;
namespace FlexCel.Core
{
	using System.Collections.Generic;
	using System.Diagnostics.CodeAnalysis;

	internal class DomRegion
	{
		private readonly List<DtoSubObject[]> Frames = new();

		public int AllVariables
		{
			get
			{
				return Frames.Count;
			}
		}

		public void FindOrderPage()
		{
			Frames.Clear();
		}

		public bool TestComplement(string name, out object value)
		{
			// Walking from the last frame to the first lets a name in a newer frame hide the same
			// name in an older one; names match ignoring case, and null frames are skipped.
			for (int i = checked(Frames.Count - 1); i >= 0; i = checked(i - 1))
			{
				if (Frames[i] != null)
				{
					for (int k = 0; k < Frames[i].Length; k = checked(k + 1))
					{
						if (string.Equals(Frames[i][k].WriteFloat, name, StringComparison.OrdinalIgnoreCase))
						{
							value = CopyValue(Frames[i][k].RequestBody);
							return true;
						}
					}
				}
			}

			// When no frame holds the name, the out value is BarCommand.LastPayload and the result
			// is false.
			value = BarCommand.LastPayload;
			return false;
		}

		private object CopyValue(object value)
		{
			if (value == null)
			{
				return null;
			}

			// Two-dimensional arrays are copied cell by cell, so the caller gets its own array
			// while the cells themselves are shared; all other values are returned as they are.
			if (value is object[,] source)
			{
				var copy = new object[source.GetLength(0), source.GetLength(1)];
				for (int i = 0; i < source.GetLength(0); i = checked(i + 1))
				{
					for (int k = 0; k < source.GetLength(1); k = checked(k + 1))
					{
						copy[i, k] = source[i, k];
					}
				}

				return copy;
			}

			return value;
		}


		public void NestedAwait(DtoSubObject[] frame)
		{
			Frames.Add(frame);
		}

		[return: Alias("TFormulaValue")]
		public object[] HasBounds(bool convert)
		{
			if (Frames.Count < 1)
			{
				FlxMessages.ThrowException(FlxErr.ErrInternal);
			}
			var frame = Frames[checked(Frames.Count - 1)];
			var result = new object[frame.Length];
			for (int i = 0; i < frame.Length; i = checked(i + 1))
			{
				// Each value of the top frame goes through ConvCast.ClearPageImpl, and a
				// CachedRequest result is replaced with the error value ErrValue.
				result[i] = ConvCast.ClearPageImpl(frame[i].RequestBody, false, convert);
				if (result[i] is CachedRequest)
				{
					result[i] = TFlxFormulaErrorValue.ErrValue;
				}
			}

			return result;
		}

		public void GetPoints5()
		{
			if (Frames.Count < 1)
			{
				FlxMessages.ThrowException(FlxErr.ErrInternal);
			}
			Frames.RemoveAt(checked(Frames.Count - 1));
		}

		public int CreateSettings()
		{
			if (Frames.Count < 1)
			{
				FlxMessages.ThrowException(FlxErr.ErrInternal);
			}
			return Frames[checked(Frames.Count - 1)].Length;
		}

		public void IsSwitchMode(int index, string name, bool ignoreOutOfRange)
		{
			int last = checked(Frames.Count - 1);
			if (last < 0)
			{
				FlxMessages.ThrowException(FlxErr.ErrInternal);
			}

			if (index < 0)
			{
				FlxMessages.ThrowException(FlxErr.ErrInternal);
			}

			// An index past the end of the top frame is ignored silently when ignoreOutOfRange is
			// set, and reported as ErrInternal otherwise.
			if (index >= Frames[last].Length)
			{
				if (ignoreOutOfRange)
				{
					return;
				}

				FlxMessages.ThrowException(FlxErr.ErrInternal);
			}

			// A slot can be named only once; because DtoSubObject is a struct, assigning through
			// the array element changes the stored frame rather than a copy.
			if (!string.IsNullOrEmpty(Frames[last][index].WriteFloat))
			{
				FlxMessages.ThrowException(FlxErr.ErrInternal);
			}

			Frames[last][index].WriteFloat = name;
		}
	}
}
