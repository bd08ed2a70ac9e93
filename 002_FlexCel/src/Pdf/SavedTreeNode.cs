/*
 * Dictionary from int keys to int values with no added members; the constructor only calls the
 * base.
 */
using System;

#region Using Directives

using System;
using System.Collections.Generic;
using System.Xml.Serialization;

#endregion


namespace FlexCel.Pdf 
{
    internal sealed class SavedTreeNode : Dictionary<Int32, Int32>
    {
        #region Constructors
        public SavedTreeNode():base()
        {
        }
        #endregion
	}
}
