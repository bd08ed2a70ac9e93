/*
 * Maps string keys to RequiresEx pairs, adding no behavior to Dictionary.
 */
using System.Collections.Generic;



namespace FlexCel.Pdf

{
	internal sealed class IsAjaxRequest: Dictionary<string, RequiresEx>

	{

		public IsAjaxRequest()

		{

		}

	}

}
