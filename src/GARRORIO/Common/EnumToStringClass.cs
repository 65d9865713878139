using System;

namespace GARRORIO.Common
{
    /// <summary>
    /// Wraps an enum value for a combo box: the item shows the value's name and EnumType gives the
    /// value back.
    /// </summary>
    public class EnumToStringClass
    {
        private readonly Enum _enumType;

        public EnumToStringClass(Enum enumType)
        {
            if (enumType == null)
                throw new ArgumentNullException("enumType");
            _enumType = enumType;
        }

        /// <summary>
        /// The wrapped value; cast it back to its own enum type.
        /// </summary>
        public Enum EnumType
        {
            get { return _enumType; }
        }

        /// <summary>
        /// The value's name, e.g. "Hourly".
        /// </summary>
        public override string ToString()
        {
            return _enumType.ToString();
        }
    }
}
