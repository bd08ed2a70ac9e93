/*
 * Names six Pdf-side states, numbered 0 through 5 in declaration order.
 */
namespace FlexCel.Pdf
{
  internal enum BaseClass
  {
    PopupWidth = 0,
    Running = 1,
    LoadQueue = 2,
    MaxYear = 3,
    RestParm = 4,
    AppendLink = 5,
  }
}
