/*
 * A named operand wraps a LocalBinding expression and caches its last computed value together with
 * the Guid of that pass, so repeated reads within one pass reuse it. Helper methods scale that
 * value by a rectangle and divide by 12700, and DoPurge copies the operand against a MouseHover.
 */
using System;
using System.Globalization;
using System.Diagnostics.CodeAnalysis;

namespace FlexCel.Core
{
internal class StreamResponse
	{
		internal string ObjectId;
		internal LocalBinding NullLogger;

		/// <summary>
		/// Common is the value cached for the pass identified by AfterStart; MockIBots can preset
		/// both.
		/// </summary>
		internal double Common;
		internal Guid AfterStart;

		internal StreamResponse(string FilterStart, LocalBinding ParsedName)
		{
			ObjectId = FilterStart;
			NullLogger = ParsedName;
		}

		/// <summary>
		/// Returns the cached value when FormName matches the Guid of the last computation.
		/// Otherwise it evaluates NullLogger.GetImage and records the value with that Guid.
		/// </summary>
		internal double InitToolbar(int Authority, TDrawingRelativeRect NotNullTwo, Guid FormName)
		{
			if (AfterStart == FormName) return Common;
			Common = NullLogger.GetImage(Authority, NotNullTwo, FormName);
			AfterStart = FormName;
			return Common;
		}

		/// <summary>
		/// With IsAnsiClass 100000, PrivateData 50800 and a value of 50000, scaling gives 25400 and
		/// the result is 2; a zero IsAnsiClass skips the scaling.
		/// </summary>
		internal double ToHttpCall(TDrawingRelativeRect FoodOfGrocery,Guid Created, double IsAnsiClass, double PrivateData)
		{
			double Amount = InitToolbar(0, FoodOfGrocery, Created);

			if (IsAnsiClass != 0)
				Amount = PrivateData * Amount / IsAnsiClass;

			return Amount / 12700;
		}

		/// <summary>
		/// Scales the value by the rectangle width over StartTags and adds Left before dividing by
		/// 12700.
		/// </summary>
		internal double CreateToken(TDrawingRelativeRect LabelText, Guid NoConflicts, double StartTags)
		{
			double Amount = InitToolbar(0, LabelText, NoConflicts);

			if (StartTags != 0)
				Amount = LabelText.Width * Amount / StartTags;

			return (LabelText.Left + Amount) / 12700;
		}
		

		/// <summary>
		/// Vertical counterpart of CreateToken, using Height and Top.
		/// </summary>
		internal double RenderView(TDrawingRelativeRect NoEncryption, Guid ThreadLocks, double XrdsAutoAnswer)
		{
			double Amount = InitToolbar(0, NoEncryption, ThreadLocks);

			if (XrdsAutoAnswer != 0)
				Amount = NoEncryption.Height * Amount / XrdsAutoAnswer;

			return (NoEncryption.Top + Amount) / 12700;
		}

		/// <summary>
		/// A fresh Guid cannot match the cached one, so an unnamed operand is recomputed here.
		/// </summary>
		internal string Grouping3()
		{
			if (ObjectId != null) return ObjectId;

			return Convert.ToString(NullLogger.GetImage(0, new TDrawingRelativeRect(0, 0, 0, 0), Guid.NewGuid()), CultureInfo.InvariantCulture);
		}

		public override string ToString()
		{
			return "[" + ObjectId + ": (" + NullLogger.ToString() + ")] ";
		}

		public override bool Equals(object ModeKind)
		{
			StreamResponse Obj = ModeKind as StreamResponse;
			if (Obj == null) return false;

			if (!Object.Equals(ObjectId, Obj.ObjectId)) return false;
			if (!Object.Equals(NullLogger, Obj.NullLogger)) return false;

			return true;
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		/// <summary>
		/// Reuses the StreamResponse that ListStore.MoveTo returns for a named operand. Otherwise
		/// it builds a new one with the same name and a cloned expression, whose cache starts
		/// empty.
		/// </summary>
		public StreamResponse DoPurge(MouseHover ListStore)
		{
			StreamResponse Sender;
			if (ObjectId != null && ListStore.MoveTo(ObjectId, false, out Sender)) return Sender;

			return new StreamResponse(ObjectId, NullLogger == null? null: NullLogger.AsyncMethod(ListStore));
		}

		public void MockIBots(Guid ConventionPack, double IsModifiable)
		{
			AfterStart = ConventionPack;
			Common = IsModifiable;
		}
	}
}
