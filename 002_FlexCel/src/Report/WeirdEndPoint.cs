/*
 * Stores a name, a value type and an integer, and when FindMethod runs it looks up an object by
 * that name through the behavior's Consecutive, resets the behavior's IsChecked and Priority, then
 * copies IsChecked onto the found object. The value and resource getters return null unless a
 * subclass overrides them.
 */
using System;
using FlexCel.Core;
namespace FlexCel.Report
{
	[HostStartMode("Object", "TReportValue")]
	internal class WeirdEndPoint : IDisposable
	{
		internal TValueType SeqNoComparer;
		internal int EntryPoint;
		internal string VariableB;
		internal WeirdEndPoint(string WarningAssert, TValueType MapBsonArrayTo, int KeyMaker)
		{
			VariableB = WarningAssert;
			SeqNoComparer = MapBsonArrayTo;
			EntryPoint = KeyMaker;
		}
		private CecilType NativePath(SimpleBehavior FeatureArgs)
		{
			CecilType result = null;
			if (FeatureArgs.Consecutive != null)
			{
				// The lookup reads IsChecked here, before CoreCharList1 clears it.
				result = FeatureArgs.Consecutive.FromUrl(VariableB, FeatureArgs.IsChecked);
				FeatureArgs.Consecutive.SetStartMode();
			}
			return result;
		}
		internal void IListRemoveAt(SimpleBehavior ExpiresColumn)
		{
			ExpiresColumn.IsChecked = null;
			ExpiresColumn.Priority = SeqNoComparer;
		}
		protected virtual void CoreCharList1(int TiltFactor, int Factory, int VisualTop, int AddNewLines, SimpleBehavior CreationDate)
		{
			IListRemoveAt(CreationDate);
		}
		internal void FindMethod(int Repeat, int Rating, int AllVariables, int HotelTypes, SimpleBehavior JsonResponses)
		{
			CecilType cecilType = NativePath(JsonResponses);
			CoreCharList1(Repeat, Rating, AllVariables, HotelTypes, JsonResponses);
			// When Consecutive is null, NativePath returns null, so neither the copy nor
			// CreateFileW runs.
			if (cecilType != null)
			{
				cecilType.InvalidUri = JsonResponses.IsChecked;
				JsonResponses.Consecutive.CreateFileW();
			}
		}
		internal virtual TOneCellValue ValidateRunAs(int HasBody, int CustomerId, int Compress, int ReadWindow, SimpleConstant SendQueueSize, int TestContext)
		{
			return null;
		}
		internal virtual TOneCellValue ConvertNum()
		{
			return ValidateRunAs(0, 0, 0, 0, null, 0);
		}
		internal virtual MyResources GetContentPath()
		{
			return null;
		}
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
		/// <summary>
		/// The base version releases nothing. Subclasses override it to free their own resources.
		/// </summary>
		protected virtual void Dispose(bool InsertSQL)
		{
		}
	}
}
