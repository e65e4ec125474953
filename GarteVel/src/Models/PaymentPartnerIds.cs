/*
 * Holds a single integer id and nothing else.
 */
namespace GarteVel.Models
{
    public class PaymentPartnerIds
    {
        public int id { get; set; }
    }
}
