using System;
using System.Collections.Generic;

namespace FlexCel.Core
{
	/// <summary>
	/// The drawing objects of a range of cells, each with the objects copied from it. Fill it with
	/// ExcelFile.GetObjectsInRange, or pass it to ExcelFile.InsertAndCopyRange so the copies made are recorded;
	/// then <see cref="BinaryWrite"/> returns the objects of the original range (copy 0) or of each copy.
	/// Objects are named by their shape id, which does not change when other objects are added or deleted.
	/// </summary>
	public class TExcelObjectList
	{
		#region Variables
		private readonly bool FRecordCopies;
		private readonly List<List<long>> FObjects;
		private readonly Dictionary<long, List<long>> FIndex;
		#endregion

		#region Constructors
		/// <summary>
		/// Creates an empty list.
		/// </summary>
		/// <param name="aRecordCopies">If true, the copies that InsertAndCopyRange makes of the objects are
		/// recorded beside each object. If false, only the objects themselves are kept.</param>
		public TExcelObjectList(bool aRecordCopies)
		{
			FRecordCopies = aRecordCopies;
			FObjects = new List<List<long>>();
			FIndex = new Dictionary<long, List<long>>();
		}
		#endregion

		#region Properties
		/// <summary>
		/// True if the copies of the objects are recorded.
		/// </summary>
		public bool RecordCopies
		{
			get { return FRecordCopies; }
		}

		/// <summary>
		/// Number of objects in the original range.
		/// </summary>
		public int Count
		{
			get { return FObjects.Count; }
		}
		#endregion

		#region Fill
		/// <summary>
		/// Adds an object of the original range. Adding an object twice keeps it once.
		/// </summary>
		/// <param name="shapeId">Shape id of the object.</param>
		public void Add(long shapeId)
		{
			if (FIndex.ContainsKey(shapeId)) return;
			List<long> Instances = new List<long>();
			Instances.Add(shapeId);
			FObjects.Add(Instances);
			FIndex.Add(shapeId, Instances);
		}

		/// <summary>
		/// Records the next copy of an object. The source is added first when it is not in the list. Nothing is
		/// recorded when <see cref="RecordCopies"/> is false.
		/// </summary>
		/// <param name="sourceShapeId">Shape id of the object that was copied.</param>
		/// <param name="copyShapeId">Shape id of the new object.</param>
		public void AddCopy(long sourceShapeId, long copyShapeId)
		{
			Add(sourceShapeId);
			if (!FRecordCopies) return;
			FIndex[sourceShapeId].Add(copyShapeId);
		}

		/// <summary>
		/// Removes all objects.
		/// </summary>
		public void Clear()
		{
			FObjects.Clear();
			FIndex.Clear();
		}
		#endregion

		#region Read
		/// <summary>
		/// Shape ids of the objects of one copy of the range, in the order the objects were added. Objects with
		/// fewer copies are left out.
		/// </summary>
		/// <param name="copyIndex">0 for the objects of the original range, 1 for their first copy, and so on.</param>
		public long[] BinaryWrite(int copyIndex)
		{
			List<long> Result = new List<long>();
			if (copyIndex < 0) return Result.ToArray();
			foreach (List<long> Instances in FObjects)
			{
				if (copyIndex < Instances.Count) Result.Add(Instances[copyIndex]);
			}
			return Result.ToArray();
		}
		#endregion

		#region Other names
		/// <summary>Same as <see cref="BinaryWrite"/>.</summary>
		public long[] AddAsMaster(int copyIndex) { return BinaryWrite(copyIndex); }
		/// <summary>Same as <see cref="BinaryWrite"/>.</summary>
		public long[] AsNumber(int copyIndex) { return BinaryWrite(copyIndex); }
		/// <summary>Same as <see cref="BinaryWrite"/>.</summary>
		public long[] CompileImpl(int copyIndex) { return BinaryWrite(copyIndex); }
		/// <summary>Same as <see cref="BinaryWrite"/>.</summary>
		public long[] CreateGeometry(int copyIndex) { return BinaryWrite(copyIndex); }
		/// <summary>Same as <see cref="BinaryWrite"/>.</summary>
		public long[] DeleteLayout(int copyIndex) { return BinaryWrite(copyIndex); }
		/// <summary>Same as <see cref="BinaryWrite"/>.</summary>
		public long[] DownloadBytes(int copyIndex) { return BinaryWrite(copyIndex); }
		/// <summary>Same as <see cref="BinaryWrite"/>.</summary>
		public long[] EmitSetResult(int copyIndex) { return BinaryWrite(copyIndex); }
		/// <summary>Same as <see cref="BinaryWrite"/>.</summary>
		public long[] GetBoolValue(int copyIndex) { return BinaryWrite(copyIndex); }
		/// <summary>Same as <see cref="BinaryWrite"/>.</summary>
		public long[] GetIds(int copyIndex) { return BinaryWrite(copyIndex); }
		/// <summary>Same as <see cref="BinaryWrite"/>.</summary>
		public long[] GetProtocol(int copyIndex) { return BinaryWrite(copyIndex); }
		/// <summary>Same as <see cref="BinaryWrite"/>.</summary>
		public long[] GetSystemStats(int copyIndex) { return BinaryWrite(copyIndex); }
		/// <summary>Same as <see cref="BinaryWrite"/>.</summary>
		public long[] HttpUrl4(int copyIndex) { return BinaryWrite(copyIndex); }
		/// <summary>Same as <see cref="BinaryWrite"/>.</summary>
		public long[] InlineDefaults(int copyIndex) { return BinaryWrite(copyIndex); }
		/// <summary>Same as <see cref="BinaryWrite"/>.</summary>
		public long[] IsEmptyString(int copyIndex) { return BinaryWrite(copyIndex); }
		/// <summary>Same as <see cref="BinaryWrite"/>.</summary>
		public long[] LocateOrder(int copyIndex) { return BinaryWrite(copyIndex); }
		/// <summary>Same as <see cref="BinaryWrite"/>.</summary>
		public long[] MakeTypedRef(int copyIndex) { return BinaryWrite(copyIndex); }
		/// <summary>Same as <see cref="BinaryWrite"/>.</summary>
		public long[] MapArea(int copyIndex) { return BinaryWrite(copyIndex); }
		/// <summary>Same as <see cref="BinaryWrite"/>.</summary>
		public long[] MixedGeneric(int copyIndex) { return BinaryWrite(copyIndex); }
		/// <summary>Same as <see cref="BinaryWrite"/>.</summary>
		public long[] ReadAllTags(int copyIndex) { return BinaryWrite(copyIndex); }
		/// <summary>Same as <see cref="BinaryWrite"/>.</summary>
		public long[] RegisterSender(int copyIndex) { return BinaryWrite(copyIndex); }
		/// <summary>Same as <see cref="BinaryWrite"/>.</summary>
		public long[] SetTimeToLive(int copyIndex) { return BinaryWrite(copyIndex); }
		/// <summary>Same as <see cref="BinaryWrite"/>.</summary>
		public long[] UnBind(int copyIndex) { return BinaryWrite(copyIndex); }
		/// <summary>Same as <see cref="BinaryWrite"/>.</summary>
		public long[] WriteComment(int copyIndex) { return BinaryWrite(copyIndex); }
		#endregion
	}
}
