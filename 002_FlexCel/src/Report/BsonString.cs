/*
 * Mutable context handed to ConvertTypeAs and SetScope calls. Callers set the target workbook in
 * NamespaceStack and the operation collector in Commit, then read the evaluated value back from
 * StringCache. AsText clears the per-value fields between evaluations.
 */
using FlexCel.Core;

namespace FlexCel.Report
{
	#region Setup
		#region Command
	internal class BsonString
	{
		internal int Excluded;
		internal TableType BlendComboBox;

		internal TableType InsertionIndex;

		/// <summary>
		/// Holds the result of an evaluation; SeatTypeName.ToParseable reads it after SetScope and
		/// converts it to a double.
		/// </summary>
		internal object StringCache;

		internal TValueType RefOutMask;

		internal int OPTIONS;
		internal int Cstyle;

		internal TypeExpression ClrTypes;

		internal CastExpression ReadInsights;
		internal SeatTypeName SwitchType;
		internal bool FixedText;
		internal bool Verisign;
		internal NullableType KeyComparer;

		internal TreeSet DefaultHeight;

		internal MvxSetup CachedFiles;

		internal int ExecutionCount;

		internal int ChunksCount;

		internal ExcelFile NamespaceStack;

		internal CancelRef Commit;

		internal Consts Regex;
		internal Consts IsRootClass;
		internal BsonString()
		{
			AsText();

			Commit =  null;
			Regex = null;
			IsRootClass =  null;
			NamespaceStack = null;
		}

		internal BsonString(MvxSetup WarpDistance):this()
		{
			CachedFiles = WarpDistance;
		}

		/// <summary>
		/// Resets only the per-value fields, using -1 as the "unset" marker for the counters.
		/// Commit, NamespaceStack, Regex, IsRootClass, CachedFiles, DefaultHeight, FixedText,
		/// ReadInsights and SwitchType keep their values.
		/// </summary>
		internal void AsText()
		{
			ExecutionCount = -1;
			ChunksCount = -1;
			Excluded = -1;
			BlendComboBox = null;
			InsertionIndex = null;
			StringCache = null;
			RefOutMask = TValueType.Comment;
			OPTIONS = 0;
			Cstyle = 0;
			ClrTypes = null;
			Verisign = false;
			KeyComparer = NullableType.MD5Size;
		}
		#endregion
	}

	#endregion    
}
