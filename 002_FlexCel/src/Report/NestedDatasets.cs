using System;
using System.Collections.Generic;
using System.Data;
using FlexCel.Core;


#if (MONOTOUCH || ANDROID)
using Color = System.Drawing.Color;
#elif (MACOS)
using Color = System.Drawing.Color;
#else
using Color = System.Drawing.Color;
#endif

namespace FlexCel.Report
{
	internal class DummySource: IEnumerable<string>
	{

		private readonly Dictionary<string,TDataAdapterInfo> data = new Dictionary<string, TDataAdapterInfo>(StringComparer.OrdinalIgnoreCase);

		internal DummySource()
		{
		}


		internal void VisitBinding()
		{
			data.Clear();
		}

		internal void WriteType(string s, TDataAdapterInfo tr)
		{
			data[s] = tr;
		}

		internal TDataAdapterInfo this[string s]
		{
			get
			{
                TDataAdapterInfo tr = null;
                if (data.TryGetValue(s, out tr)) return tr;
                return null;
            }
		}

		internal int Count
		{
			get
			{
				return data.Count;
			}
		}

		#region IEnumerable<string> Members

		IEnumerator<string> IEnumerable<string>.GetEnumerator()
		{
			return ((IEnumerable<string>)data.Keys).GetEnumerator();
		}

		#endregion

		#region IEnumerable Members

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return ((System.Collections.IEnumerable)data.Keys).GetEnumerator();
		}

		#endregion

    }

	internal class DockGroupType : System.Collections.IEnumerable, IEnumerable<string>
	{
		private readonly Dictionary<string, IDbDataParameter> data = new Dictionary<string, IDbDataParameter>(StringComparer.OrdinalIgnoreCase);

		internal DockGroupType()
		{
		}


		internal void Rebase()
		{
			data.Clear();
		}

		internal void Unquote(string key, IDbDataParameter value)
		{
            data[key] = value;
        }

		/// <summary>
		/// A SqlParameter associated to this name.
		/// </summary>
		/// <param name="index">Name of the parameter.</param>
		/// <returns>The parameter.</returns>
		/// <exception cref="FlxException">If the parameter does not exist.</exception>
		internal IDbDataParameter this[string index]
		{
			get
			{
                IDbDataParameter r;
                if (!data.TryGetValue(index, out r)) FlxMessages.ThrowException(FlxErr.ErrSqlParameterNotFound, index);
                return r;
			}
		}

		internal int Count
		{
			get
			{
				return data.Count;
			}
		}

		#region IEnumerable<string> Members

		public IEnumerator<string> GetEnumerator()
		{
			return ((IEnumerable<string>)data.Keys).GetEnumerator();
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return ((System.Collections.IEnumerable)data.Keys).GetEnumerator();
		}

		#endregion

	}
}
