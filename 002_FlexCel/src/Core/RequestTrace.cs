/*
 * Defines an abstract base whose subclasses supply the computation and the two text parts.
 * CountFrom wraps that computation with a limit on its first argument, GetPayLoad joins the two
 * text parts, and two helpers convert angles.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Core
{
	internal abstract class RequestTrace
	{
		#region Abstract
		protected abstract double TestQuantize(int ByNameLookup, TDrawingRelativeRect ParentGroup, Guid SubProperty2);

		internal abstract string LoadSession();
		internal abstract string LogCustomEvent();
		public abstract RequestTrace ConvertOrCast(ConverterBase IsGenericType);
		#endregion


		/// <summary>
		/// A first argument above 1024 returns 0 without calling TestQuantize. Otherwise the
		/// subclass receives the value plus one, so 1024 arrives as 1025.
		/// </summary>
		public double CountFrom(int ControllerName, TDrawingRelativeRect BsonArray, Guid ResponseType)
		{
			if (ControllerName > 1024) return 0;
			return TestQuantize(ControllerName + 1, BsonArray, ResponseType);
		}

		/// <summary>
		/// Converts radians to degrees scaled by 60000, so Math.PI gives 180 × 60000 = 10,800,000.
		/// </summary>
		protected double WriteMemory(double ArrowVisible)
		{
			return ArrowVisible * 180 / Math.PI * 60000f;
		}

		/// <summary>
		/// Inverse of WriteMemory: 10,800,000 comes back as Math.PI.
		/// </summary>
		protected double ReleaseLock(double InvokeAccessor)
		{
			return InvokeAccessor /180 * Math.PI / 60000f;
		}

		/// <summary>
		/// The two parts are joined with a single space between them.
		/// </summary>
		internal string GetPayLoad()
		{
			return LoadSession() + " " + LogCustomEvent();
		}
	}
}
