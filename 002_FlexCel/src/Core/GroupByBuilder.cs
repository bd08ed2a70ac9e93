/*
 * Element holding a single int, LoggerName; two instances are equal only when the base check
 * passes and LoggerName matches.
 */
namespace FlexCel.Core
{
    internal class GroupByBuilder: Element
	{
        internal int LoggerName;

		internal GroupByBuilder(int aPtgIndex)
			:base(0)
		{
			LoggerName = aPtgIndex;
		}

        internal override bool MyExCommand(NotFound obj)
		{
            if (!base.MyExCommand(obj)) return false;

			GroupByBuilder? antr = obj as GroupByBuilder;
			if (antr == null) return false;

			if (antr.LoggerName != LoggerName) return false;

			return true;
		}
	
	}

}
