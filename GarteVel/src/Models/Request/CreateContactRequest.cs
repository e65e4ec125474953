/*
 * Carries the values for a new contact record. Newtonsoft.Json attributes map each property to the
 * server's snake_case field name, so several C# names differ from the wire names: JobPosition is
 * "function", Note is "comment" and GSTIN is "vat". Id properties are plain ints and flags plain
 * bools, so unset ones hold 0 and false rather than being absent.
 */
using System;
using System.Collections.Generic;
using GarteVel.Helpers;
using Newtonsoft.Json;

namespace GarteVel.Models.Request
{
    public class CreateContactRequest
    {
        [JsonProperty("name")]
        public String Name { get; set; }

        [JsonProperty("function")]
        public String JobPosition { get; set; }

        /// <summary>
        /// CompanyId is written as "parent_id", which ties the contact to its company record.
        /// </summary>
        [JsonProperty("parent_id")]
        public int CompanyId { get; set; }

        [JsonProperty("street")]
        public String Street { get; set; }

        [JsonProperty("website")]
        public String Website { get; set; }

        [JsonProperty("email")]
        public String Email { get; set; }

        [JsonProperty("phone")]
        public String PhoneNumber { get; set; }

        [JsonProperty("mobile")]
        public String Mobile { get; set; }

        [JsonProperty("is_company")]
        public bool IsCompany { get; set; }

        /// <summary>
        /// JsonIgnore wins over JsonProperty, so this list is left out of the serialized object and
        /// the serializer never emits the "category_id" name.
        /// </summary>
        [JsonIgnore]
        [JsonProperty("category_id")]
        public List<int> CategoryIds { get; set; }

        [JsonProperty("street2")]
        public String Street2 { get; set; }

        [JsonProperty("city")]
        public String City { get; set; }

        [JsonProperty("state_id")]
        public int StateId { get; set; }

        [JsonProperty("zip")]
        public String ZipCode { get; set; }

        [JsonProperty("country_id")]
        public int CountryId { get; set; }

        [JsonProperty("comment")]
        public String Note { get; set; }

        [JsonProperty("customer")]
        public bool IsCustomer { get; set; }

        [JsonProperty("user_id")]
        public int SalePersonID { get; set; }

        [JsonProperty("property_product_pricelist")]
        public int PricelistID { get; set; }

        /// <summary>
        /// The vendor and customer flags are independent, so one contact can be sent as both.
        /// </summary>
        [JsonProperty("supplier")]
        public bool IsVandor { get; set; }

        [JsonProperty("property_payment_term_id")]
        public int CustomerPaymentTermID { get; set; }

        [JsonProperty("property_supplier_payment_term_id")]
        public int VendorPaymentTermID { get; set; }

        [JsonProperty("property_account_position_id")]
        public int FiscalPositionID { get; set; }

        [JsonProperty("vat")]
        public String GSTIN { get; set; }
    }
}
