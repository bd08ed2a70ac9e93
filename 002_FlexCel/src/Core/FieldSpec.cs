/*
 * Keeps a stack of argument lists, one for each nested function call. MergeEnd pushes a list and
 * ToGdkRectangle pops it. TrickyCast5, ChooseNextTest and FromTo work on the top list and throw
 * ErrInternal when the stack is empty. ReadyStateOneWay looks up a named argument from the
 * innermost list outward, and Serve drops every level.
 */
using System;
using FlexCel.Core;
using System.Collections.Generic;

namespace FlexCel.Core
{
	/// <summary>
	/// This class holds the parameters to a function call.
	/// </summary>
	internal class FieldSpec
	{
		#region Private Fields
		readonly List<PluginFixture[]> args = new List<PluginFixture[]>();
		#endregion

		#region Public Properties
		public int Resources
		{
			get{ return this.args.Count; }
		}

		public void Serve()
		{
			this.args.Clear();
		}

		#endregion

		/// <summary>
		/// Searches from the last pushed list back to the first, so a name in an inner call hides
		/// the same name in an outer one. Null lists are skipped and names match ignoring case. On
		/// a miss it returns false and sets value to ValueParser.UsersStream.
		/// </summary>
		public bool ReadyStateOneWay(string name, out object value)
		{
			for (int i = args.Count - 1; i >= 0; i--)
			{
				if (args[i] != null)
				{
					for (int j = 0; j < args[i].Length; j++)
					{
						if (string.Equals(args[i][j].CcString, name, StringComparison.OrdinalIgnoreCase))
						{
							value = CopyValue(args[i][j].SrcGroup);
							return true;						
						}
					}
				}
			}
			value = ValueParser.UsersStream;
			return false;
		}

		/// <summary>
		/// A 2D object array gets a new array holding the same elements; any other value is
		/// returned as it is.
		/// </summary>
		private object CopyValue(object value)
		{
			if (value == null) return null;
			object[,] array = value as object[,];
			if (array != null)
			{
				object[,] res = new object[array.GetLength(0), array.GetLength(1)];
				for (int i = 0; i < array.GetLength(0); i++)
				{
					for (int j = 0; j < array.GetLength(1); j++)
					{
						res[i, j] = array[i, j];
					}
				}
				return res;
			}

			return value;
		}

		public void MergeEnd(PluginFixture[] newarg)
		{
			args.Add(newarg);
		}

		/// <summary>
		/// Converts every argument of the top list with CountComparer.TestProjection, and turns a
		/// DropTarget result into ErrValue. The list stays on the stack.
		/// </summary>
		[return: Alias("TFormulaValue")]
		public object[] TrickyCast5(bool Editing)
		{
			if (args.Count < 1) FlxMessages.ThrowException(FlxErr.ErrInternal);
			PluginFixture[] t = args[args.Count - 1];
			object[] result = new object[t.Length];

			for (int i = 0; i < t.Length; i++)
			{
				result[i] = CountComparer.TestProjection(t[i].SrcGroup, false, Editing);
				if (result[i] is DropTarget) result[i] = TFlxFormulaErrorValue.ErrValue;
			}

			return result;
		}	

		public void ToGdkRectangle()
		{
			if (args.Count < 1) FlxMessages.ThrowException(FlxErr.ErrInternal);
			args.RemoveAt(args.Count - 1);
		}

		public int ChooseNextTest()
		{
			if (args.Count < 1) FlxMessages.ThrowException(FlxErr.ErrInternal);
			return args[args.Count - 1].Length;
		}

		/// <summary>
		/// Names argument argNum of the top list. An index past the end is ignored when
		/// fromFunction is set and throws otherwise. Naming an argument that already has a name
		/// throws. PluginFixture is a struct, so the assignment changes the array element itself.
		/// </summary>
		public void FromTo(int argNum, string argText, bool fromFunction)
		{
			int t = args.Count - 1;
			if (t < 0) FlxMessages.ThrowException(FlxErr.ErrInternal);
			if (argNum < 0) FlxMessages.ThrowException(FlxErr.ErrInternal);
			if (argNum >= args[t].Length) 
			{
				if (fromFunction) return;
				FlxMessages.ThrowException(FlxErr.ErrInternal);
			}

			if (!string.IsNullOrEmpty(args[t][argNum].CcString)) FlxMessages.ThrowException(FlxErr.ErrInternal);

			args[t][argNum].CcString = argText;
		}
	}
}
