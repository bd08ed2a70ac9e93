/*
 * Holds one value whose kind is fixed by the constructor: a long (with an optional error flag), or
 * a byte array tagged as one of two kinds. The Type tag decides which field means anything, and
 * every query and accessor checks it. AsLong and AsHyperLink throw through AssertType on the wrong
 * kind, while AsArray returns null instead. Equals compares the tag first and then the payload for
 * that kind.
 */
using System;
using FlexCel.Core;
using FlexCel.XlsAdapter;


namespace FlexCel.Core
{
	internal class BirthDate
	{
		#region Private Variables
		/// <summary>
		/// Set once by the constructor; the payload fields that don't match this tag keep their
		/// default values.
		/// </summary>
		private readonly ParameterBase Type;
		private readonly long longValue;
		private readonly byte[] ByteArray;
		/// <summary>
		/// Only the (bool, long) constructor sets this; it is false in every other case.
		/// </summary>
		private readonly bool ErrorFlag;
		#endregion

		#region Constructors
		public BirthDate(long Value ) 
		{
			Type = ParameterBase.AnsiClass;
			longValue = Value;
		}

		public BirthDate(bool Value, long Value2) 
		{
			Type = ParameterBase.AnsiClass;
			ErrorFlag = Value;
			longValue = Value2;
		}

		public BirthDate( byte[] Value )
			:this(Value, false)
		{
		}


		/// <summary>
		/// When convert is true the bytes are tagged Populate, which IsString reports. When it is
		/// false they are tagged CurrentSearch, which both IsDate and IsArray report.
		/// </summary>
		public BirthDate( byte[] Value, bool convert)
		{
			if (convert) 
			{
				Type = ParameterBase.Populate;
			}
			else
			{
				Type = ParameterBase.CurrentSearch;
			}
			ByteArray = Value;
		}

		/// <summary>
		/// Copies the tag, the long and the array reference, so both instances share one array;
		/// ErrorFlag keeps its default of false.
		/// </summary>
		public BirthDate(BirthDate Value)
		{
			Type = Value.Type;
			ByteArray = Value.ByteArray;
			longValue = Value.longValue;
		}

		#endregion

		#region Private Methods
		/// <summary>
		/// Throws ErrValueIsNotOfType, naming the expected and the actual tag, when they differ;
		/// otherwise returns normally.
		/// </summary>
		private void AssertType(ParameterBase value)
		{
			if (Type != value) FlxMessages.ThrowException(FlxErr.ErrValueIsNotOfType, UrlNewTarget.ShowLocalFile(typeof(ParameterBase), value), UrlNewTarget.ShowLocalFile(typeof(ParameterBase), Type));
		}

		#endregion

		#region Public Properties
		public bool IsDate
		{
			get {return Type == ParameterBase.CurrentSearch;}
		}
   
		public bool IsNull
		{
			get {return Type == ParameterBase.DomainLength;}
		}

		public bool IsArray
		{
			get {return Type == ParameterBase.CurrentSearch;}
		}

		public bool IsLong
		{
			get {return Type == ParameterBase.AnsiClass;}
		}

		public bool IsString
		{
			get {return Type == ParameterBase.Populate;}
		}

		public bool IsError
		{
			get{return ErrorFlag;}
		}


		/// <summary>
		/// Does not throw on a long-tagged value; it returns null for it.
		/// </summary>
		public byte[] AsArray
		{
			get 
			{
				if (Type != ParameterBase.CurrentSearch && Type != ParameterBase.Populate) return null;
				return this.ByteArray;
			}
		}

		public long AsLong
		{
			get 
			{
				AssertType(ParameterBase.AnsiClass);
				return longValue;
			}
		}
		
		/// <summary>
		/// Copies the bytes into a buffer 8 bytes longer, starting at offset 8. A 20-byte array
		/// gives a 28-byte buffer whose first 8 bytes are zero, and that buffer is passed to
		/// LeafCmplx64.Action1.
		/// </summary>
		public THyperLink AsHyperLink(string text)
		{
			AssertType(ParameterBase.CurrentSearch);
			byte[] bb = new byte[ByteArray.Length + 8];
			Array.Copy(this.ByteArray, 0, bb, 8, ByteArray.Length);
			return LeafCmplx64.Action1(0, bb).FieldRVA(text);
		}
		#endregion

		internal BirthDate NullValue()
		{
			return new BirthDate(this);
		}

		/// <summary>
		/// Longs compare by value, but byte arrays compare by reference, so two separate arrays
		/// with the same contents are not equal. ErrorFlag takes no part.
		/// </summary>
		public override bool Equals(object obj)
		{
			BirthDate o = obj as BirthDate;
			if (o == null) return false;

			if (o.Type != Type) return false;
			
			switch(Type)
			{
				case ParameterBase.DomainLength:
					return o.IsNull;

				case ParameterBase.AnsiClass:
					return (o.longValue == longValue);

				case ParameterBase.Populate:
				case ParameterBase.CurrentSearch:
					return o.ByteArray == ByteArray;
				
			}

			return false;
		}

		/// <summary>
		/// Only the tag and the long go into the hash, so array-tagged values hash by tag alone.
		/// </summary>
		public override int GetHashCode()
		{
			return ReadDirection.InitLookup((int)Type, longValue.GetHashCode());
		}

	}
}
