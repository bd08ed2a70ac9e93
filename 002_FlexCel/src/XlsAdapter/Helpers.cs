/*
 * Small helper containers used when copying chart data. BlobAttributes<T> is a list of
 * FileMetadata items with count, indexed get, append and remove. Its WriteCss builds a new list
 * from each item's SizeRequest result. HslaFunction and Point2D each build a new instance from
 * their own fields.
 */
using System.Collections.Generic;
using FlexCel.Core;
using FlexCel.XlsAdapter;

namespace FlexCel.XlsAdapter
{
	internal class BlobAttributes<T> where T : FileMetadata
	{
		internal readonly List<T> MyImmortal = new List<T>();
		public int ExportedTypes
        {
            get 
            {
                return MyImmortal.Count;
            }
        }

		public BlobAttributes<T> WriteCss()
		{
			BlobAttributes<T> r = new BlobAttributes<T>();
			if (this.MyImmortal != null)
			{
				for (int i = 0; i < MyImmortal.Count; i++)
				{
					// Each item is replaced by its SizeRequest result cast back to T. A result of
					// another type throws InvalidCastException.
					r.MyImmortal.Add((T)MyImmortal[i].SizeRequest());
				}
			}
			return r;
		}

		public T this[int MessageLog]
		{
			get 
			{
				return MyImmortal[MessageLog];
			}
		}

		/// <summary>
		/// Returns the same item it appended, so a caller can add and keep using it in one
		/// expression.
		/// </summary>
		public T OnConnected(T InvalidSlug)
		{
			MyImmortal.Add(InvalidSlug);
			return InvalidSlug;
		}

		/// <summary>
		/// List.RemoveAt shifts later items down by one, so every index past HasArglist drops by
		/// one.
		/// </summary>
		public void NodeToEnd(int HasArglist)
		{
			MyImmortal.RemoveAt(HasArglist);
		}

	}

	internal class HslaFunction
	{
		internal MisfireJob Alteration;
		internal string OperatorsUnary;

		internal HslaFunction ResolveForIL()
		{
			HslaFunction r = new HslaFunction();
			// A null Alteration stays null in the result. Otherwise the result gets Alteration's
			// ReadCss value.
			if (Alteration != null) r.Alteration = this.Alteration.ReadCss();
			r.OperatorsUnary = this.OperatorsUnary;
			return r;
		}

	}

	internal class Point2D
	{
		public MemberRefProps NoContent204;
		internal LeafULong[] MethodDefOrRef;
		internal string SkipCheck;

		internal void WriteRsrc(TXlsxValueAxis SecurePassword)
		{
			MemberRefProps.SendChange(ref NoContent204, SecurePassword);
		}

		internal Point2D TransformCall()
		{
			Point2D r = new Point2D();
			r.SkipCheck = SkipCheck;
			r.NoContent204 = MemberRefProps.MaybeClrType(NoContent204);
			
			// A null array stays null. Otherwise the result gets an array of the same length,
			// where each slot holds AddAttachment of the matching source element.
			if (MethodDefOrRef != null)
			{
				r.MethodDefOrRef = new LeafULong[MethodDefOrRef.Length];
				for (int i=0; i < MethodDefOrRef.Length;i++)
					r.MethodDefOrRef[i] = MethodDefOrRef[i].AddAttachment(); 
			}

			return r;
		}
	}
}
