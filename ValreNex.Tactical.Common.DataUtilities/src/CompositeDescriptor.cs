using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace ValreNex.Tactical.Common.DataUtilities
{
    /// <summary>
    /// Joins the string forms of its descriptors with Separator. A null Separator appends nothing,
    /// so the parts then run together.
    /// </summary>
    public class CompositeDescriptor
    {
        private const string loc_ExceptionMessage_NullConstructorParams = "A null object was passed to the CompositeIdentifier constructor.";

        #region properties

        /// <summary>
        /// Gets or sets the separater string between indiviual descriptors.
        /// </summary>
        public string Separator {
            get 
            {
                return _separator;
            }
            set 
            { 
                _separator = value; 
            } 
        }

        /// <summary>
        /// Gets or sets the constituent descriptors of this descriptor.
        /// </summary>
        public List<Descriptor> ConstituentDescriptors
        {
            get
            {
                return _descriptors;
            }
            // Unlike the constructor, this setter stores null as given.
            set
            {
                _descriptors = value;
            }
        }
        #endregion


        #region Members
        /// <summary>
        /// The separatator defaulted to a single space.
        /// </summary>
        protected string _separator = " ";

        /// <summary>
        /// The constituent descriptors held by this descriptor.
        /// </summary>
        private List<Descriptor> _descriptors;
        #endregion

        /// <summary>
        /// Initializes the class with the specified values.
        /// </summary>
        /// <param name="descriptors">The constituent descriptors of this descriptor.  If this parameter is null, the constituent descriptors list will be initialized to an empty list.</param>
        public CompositeDescriptor(List<Descriptor> descriptors)
        {
            // The caller's list is kept by reference, so later changes to that list show up in
            // ToString.
            _descriptors = descriptors;

            if (_descriptors == null)
            {
                _descriptors = new List<Descriptor>();
            }
        }

        /// <summary>
        /// Returns a string representation of this identifier.  The string is formed by concatenating the string representations of the constituent descriptors separated by the string in the Separator member.
        /// </summary>
        /// <returns>The string representation of this descriptor.</returns>
        public override string ToString()
        {
            string retVal = string.Empty;

            var stringBuilder = new StringBuilder();
            bool separateDescriptors = false;

            foreach (Descriptor descriptor in _descriptors)
            {
                // Null entries are skipped and get no separator, so [a, null, b] with " " gives "a
                // b". A descriptor whose ToString is empty still counts as a part, which yields a
                // doubled separator.
                if (descriptor == null)
                {
                    continue;
                }

                if (separateDescriptors == true)
                {
                    stringBuilder.Append(_separator);
                }

                stringBuilder.Append(descriptor.ToString());

                separateDescriptors = true;
            }

            retVal = stringBuilder.ToString();

            return retVal;
        }



    }
}
