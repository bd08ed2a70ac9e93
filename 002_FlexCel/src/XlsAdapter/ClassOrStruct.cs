/*
 * Value type bundling two strings and a byte array, all set together by its constructor.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    struct ClassOrStruct
    {
       public string NominalType;
       public string LessThanRole;
       /// <summary>
       /// Copies of the struct share this one array, since only its reference is copied.
       /// </summary>
       public byte[] GetPointer;
       public ClassOrStruct(string aNominalType, string aLessThanRole, byte[] aGetPointer)
       {
          NominalType = aNominalType;
          LessThanRole = aLessThanRole;
          GetPointer = aGetPointer;
       }
    }
}
