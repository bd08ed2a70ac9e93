using System;
using System.Linq.Expressions;
using System.Reflection;

namespace FlexCel.Report
{
	/// <summary>
	/// Compiled readers of the fields of a LINQ record type: one function for each field that
	/// returns its value boxed, and the expressions that read a nested property such as
	/// Customer.Address.City, where a null step gives null instead of an exception.
	/// </summary>
	/// <typeparam name="T">Type of the records.</typeparam>
	public class TFieldExpressions<T>
	{
		private readonly PropertyInfo[] FFields;
		private readonly Func<T, object>[] FReaders;

		/// <summary>
		/// Creates the readers of the given fields. Each one is compiled the first time it is used.
		/// </summary>
		/// <param name="aFields">Properties of T, one for each field.</param>
		public TFieldExpressions(PropertyInfo[] aFields)
		{
			FFields = aFields;
			FReaders = new Func<T, object>[aFields.Length];
		}

		/// <summary>
		/// Number of fields.
		/// </summary>
		public int Count
		{
			get { return FFields.Length; }
		}

		/// <summary>
		/// Function that returns the value of the field at index from a record.
		/// </summary>
		public Func<T, object> this[int index]
		{
			get
			{
				Func<T, object> Result = FReaders[index];
				if (Result == null)
				{
					Result = GetNestedProp(new PropertyInfo[] { FFields[index] });
					FReaders[index] = Result;
				}
				return Result;
			}
		}

		/// <summary>
		/// Compiles a function that reads the chain of properties from a record and returns the
		/// value boxed. When the record or any step before the last is null, it returns null.
		/// </summary>
		/// <param name="props">The chain of properties, starting with a property of T.</param>
		public static Func<T, object> GetNestedProp(PropertyInfo[] props)
		{
			ParameterExpression Row = Expression.Parameter(typeof(T), "x");
			Expression Body = GetNestedPropExpression<object>(props, Row);
			if (Body.Type != typeof(object)) Body = Expression.Convert(Body, typeof(object));

			Expression Checked = Body;
			if (!typeof(T).IsValueType)
			{
				// A null record gives null too.
				Checked = Expression.Condition(
					Expression.Equal(Row, Expression.Constant(null, typeof(T))),
					Expression.Constant(null, typeof(object)),
					Body);
			}
			return Expression.Lambda<Func<T, object>>(Checked, Row).Compile();
		}

		/// <summary>
		/// Expression that reads the chain of properties from param. With one property it is the
		/// plain property, of its own type, so that filters compare it with its type. With more,
		/// every step that can be null is tested, and the result is null when one is; a value type
		/// at the end is then made nullable. When R is not object, the result is converted to R.
		/// </summary>
		/// <typeparam name="R">Type of the result; object keeps the type of the last property.</typeparam>
		/// <param name="props">The chain of properties, starting with a property of the type of param.</param>
		/// <param name="param">The expression of the record.</param>
		public static Expression GetNestedPropExpression<R>(PropertyInfo[] props, Expression param)
		{
			if (props == null || props.Length == 0) throw new ArgumentException("props");

			Expression Result = ReadChain(props, 0, param);
			if (typeof(R) != typeof(object) && Result.Type != typeof(R)) Result = Expression.Convert(Result, typeof(R));
			return Result;
		}

		/// <summary>
		/// Reads props[index..] from source, testing source for null when it can be null and there
		/// is a step before it.
		/// </summary>
		private static Expression ReadChain(PropertyInfo[] props, int index, Expression source)
		{
			Expression Value = Expression.Property(source, props[index]);
			if (index == props.Length - 1) return Value;

			Expression Rest = ReadChain(props, index + 1, Value);
			if (!CanBeNull(Value.Type)) return Rest;

			// When this step is null the chain is null, so a value type at the end becomes nullable.
			Type ResultType = CanBeNull(Rest.Type) ? Rest.Type : typeof(Nullable<>).MakeGenericType(Rest.Type);
			if (ResultType != Rest.Type) Rest = Expression.Convert(Rest, ResultType);

			return Expression.Condition(
				Expression.Equal(Value, Expression.Constant(null, Value.Type)),
				Expression.Constant(null, ResultType),
				Rest);
		}

		private static bool CanBeNull(Type t)
		{
			return !t.IsValueType || Nullable.GetUnderlyingType(t) != null;
		}
	}
}
