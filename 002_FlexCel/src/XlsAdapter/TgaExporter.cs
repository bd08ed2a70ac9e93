#if (FRAMEWORK30 || COREFX || WPF)
using System.Linq.Expressions;
#endif

namespace FlexCel.XlsAdapter
{
#nullable disable
#pragma warning disable 1591


    internal struct TgaExporter
    {
        #region Privates
        internal long uca00a5fe4af741e09580019c4e850e30;
        internal int g629aaaa0a905453eaaff6f20c7aac03a;

        #endregion

        #region Constructors

        public TgaExporter(int value)
        {
            uca00a5fe4af741e09580019c4e850e30 = value;
            g629aaaa0a905453eaaff6f20c7aac03a = 0;
        }
        #endregion

        #region Operators

        public override bool Equals(object obj)
        {
            if (!FlexCel.Core.FlxUtils.IsValType<TgaExporter>(obj, out var other)) return false;
            return other == this;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public static bool operator ==(TgaExporter left, TgaExporter right)
        {
            return left.uca00a5fe4af741e09580019c4e850e30 == right.uca00a5fe4af741e09580019c4e850e30 && left.g629aaaa0a905453eaaff6f20c7aac03a == right.g629aaaa0a905453eaaff6f20c7aac03a;
        }

        public static bool operator !=(TgaExporter left, TgaExporter right)
        {
            return !(left == right);
        }
        #endregion

        public void EscapeTest()
        {
            uca00a5fe4af741e09580019c4e850e30 = checked(uca00a5fe4af741e09580019c4e850e30 + 1L);
        }

        public void ForwardChar3()
        {
            g629aaaa0a905453eaaff6f20c7aac03a = checked(g629aaaa0a905453eaaff6f20c7aac03a + 1);
            uca00a5fe4af741e09580019c4e850e30 = 0L;
        }
    }
}
