/*
 * Holds a postal address as display strings and, for country and state, also as numeric ids.
 */
namespace GarteVel.Models
{
    public class AddressModel
    {
        public string Street { get; set; }

        public string Street2 { get; set; }

        public string City { get; set; }

        public string State { get; set; }

        public string Zipcode { get; set; }

        public string Country { get; set; }

        public int CountryId { get; set; }

        public int StateId { get; set; }
    }
}
