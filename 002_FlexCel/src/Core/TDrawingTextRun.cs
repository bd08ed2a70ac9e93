using System;
using System.Globalization;

namespace FlexCel.Core
{
	/// <summary>
	/// A drawing run always references a section of the text in a paragraph plus a set of Text Properties.
	/// </summary>
	public struct TDrawingTextRun : IComparable
	{
		private readonly string text;
		private readonly TDrawingTextProperties textProperties;
		private readonly string fieldName;
		private readonly string fieldId;

		/// <summary>
		/// Plain text runs keep fieldName and fieldId null; only CreateField sets them.
		/// </summary>
		private TDrawingTextRun(string aText, string aFieldName, string aFieldId, TDrawingTextProperties aTextProperties)
		{
			text = aText;
			fieldName = aFieldName;
			fieldId = aFieldId;
			textProperties = aTextProperties;
		}



		/// <summary>
		/// Creates a new instance of TDrawingTextRun by specifying its Text and Properties.
		/// </summary>
		public TDrawingTextRun(string aText, TDrawingTextProperties aTextProperties)
			: this(aText, null, null, aTextProperties)
		{}


		/// <summary>
		/// Creates a new instance of TDrawingTextRun using field syntax
		/// </summary>
		/// <param name="aFieldName">Type of field</param>
		/// <param name="aFieldId">Field id</param>
		/// <param name="aFieldText">Cached text for this field.</param>
		/// <param name="aTextProperties">Text properties.</param>
		public static TDrawingTextRun CreateField(string aFieldName, string aFieldId, string aFieldText, TDrawingTextProperties aTextProperties) 
		{
			
			// No checks are made, so a field can have an empty name or a null id.
			return new TDrawingTextRun(aFieldText, aFieldName, aFieldId, aTextProperties);
		}



		/// <summary>
		/// Gets the text associated with this text run.
		/// </summary>
		public string Text => text;

		/// <summary>
		/// Gets the field name for this text run. Returns null if this and not a field run.
		/// </summary>
		public string FieldName => fieldName;

		/// <summary>
		/// Gets the FieldId for this text run. Returns null if this and not a field run.
		/// </summary>
		public string FieldId => fieldId;

		/// <summary>
		/// Gets if this run is a run field, and not text.
		/// </summary>
		public bool IsFieldName => !string.IsNullOrEmpty(fieldName);



		/// <summary>
		/// Gets the Text Properties for this text run.
		/// </summary>
		public TDrawingTextProperties TextProperties => textProperties;

		#region IComparable Members

		/// <summary>
		/// Compares this instance with a specified Object
		/// </summary>
		/// <param name="obj">An Object to compare with this instance.</param>
		/// <returns> &lt; 0 if this instance is less than obj, 0 if they are equal, &gt; 0 if this instance is greater than obj.</returns>
		public int CompareTo(object obj)
		{
			if (!(obj is TDrawingTextRun b))
				return -1;

			// Text, field name, field id and properties are compared in that order, and the first
			// difference decides.
			if (ConvertArray(text, b.text, out var i)) return i;
			if (ConvertArray(fieldName, b.fieldName, out i)) return i;
			if (ConvertArray(fieldId, b.fieldId, out i)) return i;

			var x = textProperties.CompareTo(b.textProperties);
			if (x != 0) return x;
			return 0;
		}

		/// <summary>
		/// A null string sorts before a non-null one. When name1 is not null, ordinal comparison
		/// treats a null name2 as smaller. Returns true only when the order is decided.
		/// </summary>
		private static bool ConvertArray(string name1, string name2, out int result)
		{
			if (name1 == null)
			{
				if (name2 != null)
				{
					result = -1;
					return true;
				}
			}
			else
			{
				result = string.Compare(name1, name2, StringComparison.Ordinal);
				if (result != 0)
					return true;
			}
			result = 0;
			return false;
		}


		/// <summary>
		/// Serves as a hash function for a particular type. See <see cref="Object.GetHashCode()"/> for details.
		/// </summary>
		/// <returns>A hash code for the current Object.</returns>
		public override int GetHashCode()
		{
			// The same four fields as CompareTo are hashed, so runs that compare equal hash the
			// same, assuming the property types agree.
			return HashCode.Combine(text, fieldName, fieldId, textProperties);
		}

		/// <summary>
		/// Determines whether the specified Object is equal to the current Object.
		/// </summary>
		/// <param name="obj">The Object to compare with the current Object.</param>
		/// <returns><b>true</b> if the specified Object  is equal to the current Object; otherwise, <b>false</b>.</returns>
		public override bool Equals(object obj)
		{
			return obj is TDrawingTextRun && (TDrawingTextRun)obj == this;
		}

		/// <summary>
		/// Determines whether two instances of TDrawingTextRun are equal.
		/// </summary>
		public static bool operator ==(TDrawingTextRun o1, TDrawingTextRun o2)
		{
			return o1.CompareTo(o2) == 0;
		}

		/// <summary>
		/// Determines whether two instances of TDrawingTextRun are not equal.
		/// </summary>
		public static bool operator !=(TDrawingTextRun o1, TDrawingTextRun o2)
		{
			return !(o1 == o2);
		}

		/// <summary>
		/// Determines whether an instance of TDrawingTextRun is less than another.
		/// </summary>
		public static bool operator <(TDrawingTextRun o1, TDrawingTextRun o2)
		{
			return o1.CompareTo(o2) < 0;
		}

		/// <summary>
		/// Determines whether an instance of TDrawingTextRun is greater than another.
		/// </summary>
		public static bool operator >(TDrawingTextRun o1, TDrawingTextRun o2)
		{
			return o1.CompareTo(o2) > 0;
		}

		/// <summary>
		/// Returns the text of this run, useful when debugging.
		/// </summary>
		/// <returns>The text of this run.</returns>
		public override string ToString()
		{
			if (IsFieldName)
				return "[" + fieldName + "]";

			return text;
		}


		/// <summary>
		/// Checks if this text run is a paragraph break.
		/// </summary>
		public bool IsBreak => text == '\n'.ToString();

		/// <summary>
		/// Creates a copy of this run with a new field Id. 
		/// </summary>
		/// <remarks>
		/// If the run is not a field, or no field id does not have a FieldId, this function returns the same instance of the run.
		/// This is useful if you need to insert a field twice on a wocksheet.
		/// </remarks>
		public TDrawingTextRun WithNewFieldId()
		{
			// Runs with a null or empty id come back unchanged, so plain text runs pass through
			// WithNewFieldIds.
			if (string.IsNullOrEmpty(FieldId))
				return this;

			// The "B" format wraps the GUID in braces, and the invariant culture keeps the format
			// the same on every machine.
			string id = Guid.NewGuid().ToString("B", CultureInfo.InvariantCulture);
			return CreateField(fieldName, id, text, textProperties);
		}

		#endregion
	}
}
