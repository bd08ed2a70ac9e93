using System;
using System.Collections.Generic;
using System.Data;
using FlexCel.Core;

namespace FlexCel.Report
{
	///<exclude/>
    [Serializable()]
	internal class Resource: IEnumerable<string>
	{
		private Dictionary<string, IDbDataParameter> fParameters;
		
		internal Resource()
		{
			// Parameter names are matched without regard to case; adding the same name again
			// replaces the old value.
			fParameters = new Dictionary<string, IDbDataParameter>(StringComparer.OrdinalIgnoreCase);
		}


		internal void SetRawValue()
		{
			fParameters.Clear();
		}


		/// <summary>
		/// Adds an ADO.NET parameter to this collection.
		/// </summary>
        ///<param name='aParameterName'>The name of the parameter.</param>		
        ///<param name='aParameter'>An ADO.NET IDbDataParameter.</param>		
		internal void GetByOffset(string aParameterName, IDbDataParameter aParameter)
		{
			fParameters[aParameterName] = aParameter;
		}


		/// <summary>
		/// Returns the IdbDataParameter with the supplied name.
		/// </summary>
		internal IDbDataParameter this[string aParameterName] 
		{
			get
			{
			    IDbDataParameter ret = null;
                // An unknown name throws instead of returning null.
                if (!fParameters.TryGetValue(aParameterName, out ret))
                    FlxMessages.ThrowException(FlxErr.ErrSqlParameterNotFound, aParameterName);
                return ret;
			}
		}

        /// <summary>
        /// Number of parameters on this object.
        /// </summary>
        internal int Buffers
        {
            get
            {
                return fParameters.Count;
            }
        }



        #region IEnumerable<string> Members

        public IEnumerator<string> GetEnumerator()
        {
            return fParameters.Keys.GetEnumerator();
        }

        #endregion

        #region IEnumerable Members

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return fParameters.Keys.GetEnumerator();
        }

        #endregion
    }
}
