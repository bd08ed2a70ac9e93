/*
 * Remembers up to three rules of one row by slot, along with the record index and row they belong
 * to, so the rules written in a main record can later be picked out by reference.
 */
using FlexCel.Core;

#nullable disable
namespace FlexCel.XlsAdapter;

internal class UrlHelper
{
    public int ArgLocals;
    internal TCondFmt IsSingleProc;

    internal TCondFmtRule OAKLEY768;
    internal TCondFmtRule UnicodeClass;
    internal TCondFmtRule DefaultContext;

    internal void AddKeyAndValue(int position, TCondFmtRule entry)
    {
        switch (position)
        {
            case 0:
                OAKLEY768 = entry;
                break;
            case 1:
                UnicodeClass = entry;
                break;
            case 2:
                DefaultContext = entry;
                break;
            default:
                FlxMessages.ThrowException(FlxErr.ErrInternal);
                break;
        }
    }

    /// <summary>
    /// Matching is by reference, so an equal but distinct rule object gives -1.
    /// </summary>
    internal int StepInto(TCondFmtRule entry)
    {
        if (ReferenceEquals(entry, OAKLEY768))
            return 0;

        if (ReferenceEquals(entry, UnicodeClass))
            return 1;

        if (ReferenceEquals(entry, DefaultContext))
            return 2;

        return -1;
    }

    /// <summary>
    /// Shallow copy: the clone shares the row and rule references but can hold its own index.
    /// </summary>
    internal UrlHelper ForFolder()
    {
        return (UrlHelper)MemberwiseClone();
    }
}
