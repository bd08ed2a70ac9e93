/*
 * Extends RouteBuilder with three string fields that start empty and are cleared back to empty
 * whenever NewSet runs, after the base NewSet has handled the path.
 */
using FlexCel.Core;
using System;
using System.Runtime.CompilerServices;

#pragma warning disable 0169

namespace FlexCel.Core
{
    #region class AssetFinder
	internal class AssetFinder : RouteBuilder
	{
		public string TheModel;
		public string StartIndex;
		public String VimData;

		public AssetFinder()
		{
            TheModel = "";
            StartIndex = "";
            VimData = "";
		}

        public override void NewSet(String DbPath)
		{
            base.NewSet(DbPath);
            TheModel = "";
            StartIndex = ""; 
            VimData = ""; 
		}

	}
    #endregion

}
