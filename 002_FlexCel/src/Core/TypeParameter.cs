namespace FlexCel.Core
{
    /// <summary>
    /// Defines a property of an enum or a class. 
    /// The property id affects the way FlexCel will store the enum value or the class contents. If the <see cref="FlexCel.Core.TypeParameter.ReservationId"/> is less than 0, the property or the class will be ignored.
    /// If the <see cref="FlexCel.Core.TypeParameter.ReservationId"/> == 0, the element it refers to will be mandatory.
    /// </summary>
    internal sealed class TypeParameter : System.Attribute
    {
        private readonly int num;


        /// <summary>
        /// Just marks as default.
        /// </summary>
        public TypeParameter()
        {
            // With no argument the value is 1; a value below 0 means ignore and 0 means mandatory,
            // as the class summary says.
            num = 1;
        }

        /// <summary>
        /// Marks an element (class or enum) as optional (0), ignored (-1) or mandatory (1).
        /// </summary>
        public TypeParameter(int aNum)
        {
            num = aNum;
        }

        /// <summary>
        /// Gets the enum or class property.
        /// </summary>
        public int ReservationId
        {
            get
            {
                return num;
            }
        }
    }
}
