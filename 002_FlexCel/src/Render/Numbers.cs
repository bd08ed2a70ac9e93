/*
 * Stores CV_LABEL_TYPE values in the order ConvertToUInt adds them, reads them back by index, and
 * gives their count through StepOver.
 */
using FlexCel.Core;

namespace FlexCel.Render
{
	internal class Numbers
	{
		private System.Collections.Generic.List<CV_LABEL_TYPE> AllCommands;

		internal Numbers()
		{
			AllCommands = new System.Collections.Generic.List<CV_LABEL_TYPE>();
		}

		public  void ConvertToUInt(CV_LABEL_TYPE DeclaredKeys)
		{
			AllCommands.Add(DeclaredKeys);
		}

		public CV_LABEL_TYPE this[int CurrentLayer]
		{
			get{ return AllCommands[CurrentLayer];}
		}

		public int StepOver
		{
			get{return AllCommands.Count;}
		}


	}
}
