/*
 * Carries the result of evaluating one cell, and tags fill its fields while they are evaluated.
 * Both constructors call Loader and leave the transfer list, the two rule lists and the workbook
 * null. Loader can run again to reset only the per-value fields. Written1, StatementStart, Entity,
 * Overridable, SchedThread and the list and workbook references keep their values across that
 * reset.
 */
using FlexCel.Core;
using System.Xml.Schema;

namespace FlexCel.Report
{
	/// <summary>
	/// Holds the result of evaluating a cell during the report.
	/// </summary>
	internal class CanAssignArray
	{
		internal int EnvVar2Key;
		internal HttpHeader AllocSize;
		internal HttpHeader AcceptPoolSize;
		internal object DeftypeSym;

		internal TValueType TextTop;
		internal int Analytics;
		internal int TimeStamp;
		
		internal TheLoadMethod KnownTypes;
		internal UpdateFlags Written1;

		internal CronExpression StatementStart;
		internal bool Entity;
		internal bool SparseKey;
		
		internal ClassMap Repeat;

		internal Configurations Overridable;
		internal ConventionPack SchedThread;

		internal int Expressions;
		internal int Streams;
		internal ExcelFile VariableName;
		
		internal UsageProcessor Transfer;
		internal NodeSeq IsFolder;
		internal NodeSeq NdProperty;

		internal CanAssignArray()
		{
			Loader();
			Transfer = null;
			IsFolder = null;
			NdProperty = null;
			VariableName = null;
		}

		internal CanAssignArray(ConventionPack LastResult): this()
		{
			SchedThread = LastResult;
		}

		/// <summary>
		/// Index fields go back to -1, values to null and counters to 0, and the value type goes
		/// back to Comment.
		/// </summary>
		internal void Loader()
		{
			Expressions = -1;
			Streams = -1;
			EnvVar2Key = -1;
			AllocSize = null;
			AcceptPoolSize = null;
			DeftypeSym = null;

			TextTop = TValueType.Comment;
			Analytics = 0;
			TimeStamp = 0;
			
			KnownTypes = null;
			SparseKey = false;

			Repeat = ClassMap.HttpFactory;
		}

	}
}
