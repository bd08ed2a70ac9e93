/*
 * Reads fixed int fields out of the base record through ToEntry, at offsets 0, 2, 4, 6, 8 and 10.
 * Only RouteIndex uses the TypePool given to the constructor: it translates its raw value through
 * InterpretToken.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    internal class DocumentType: BsonException
    {
        [Borrower]
        private readonly TypePool SourceBundle;

        internal DocumentType(int InitialValue, byte[] CreationDate, TypePool ReadWriteProp, MongoGridFS NameStyle)
            : base(InitialValue, CreationDate, NameStyle)
		{
            SourceBundle = ReadWriteProp;
		}

        internal int NativeType
        {
            get { return ToEntry(0); }
        }

        internal int IndentXml
        {
            get { return ToEntry(2); }
        }

        internal int JoinKeyword
        {
            get { return ToEntry(4); }
        }

        internal int RouteIndex
        {
            get 
            {
                // With no pool the raw value at offset 6 is returned as it is, so the pool is
                // optional.
                return (SourceBundle == null) ? ToEntry(6) : SourceBundle.InterpretToken(ToEntry(6)); 
            }
        }

        internal int GroupByAlias
        {
            get { return ToEntry(8); }
        }


        internal int DefaultTag
        {
            get {return ToEntry(10);}
        }

        internal static int ModulePath
        {
            get { return 12; }
        }
    }
}
