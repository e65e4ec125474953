/*
 * Carries one invoice line between JSON and a SQLite table. Each reference field arrives as false
 * or as an array of id then name. Its setter splits that into a plain int id and a name, and those
 * two are the stored columns because the raw property is marked Ignore. Tax ids live in one
 * serialized string column. The three Is flags are stored locally but never written to JSON.
 */
using System;
using System.Collections.Generic;
using GarteVel.Helpers;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SQLite;


namespace GarteVel.Models
{
    public class InvoiceLineModel
    {
        /// <summary>
        /// Hold the raw JSON values so the getters return them as given; rows loaded from SQLite
        /// leave them null because their properties are not columns.
        /// </summary>
        private object _productId,_uomId;
        [PrimaryKey]
        [JsonProperty("id")]
        public int Id { get; set; }
        [JsonProperty("sequence")]
        public double Sequence { get; set; }
        [JsonProperty("name")]
        public string Name { get; set; }
        [Ignore]
        [JsonProperty("product_id")]
        public object ProductIdObject
        {
            get { return _productId; }
            // Example: [12, "Box"] sets ProductId 12 and ProductName "Box", and [12] sets only the
            // id. False parses as a bool and skips the array, which clears the name but leaves
            // ProductId as it was. Editing ProductId later does not change what product_id
            // serializes to.
            set
            {
                _productId = value;
                ProductName = string.Empty;
                if (!bool.TryParse(_productId.ToString(), out var isBool))
                {
                    var productIdArray = JArray.Parse(_productId.ToString());
                    if (productIdArray?.Count > 0)
                    {
                        ProductId = Convert.ToInt32(productIdArray[0].ToString());
                        if (productIdArray?.Count > 1)
                        {
                            ProductName = productIdArray[1].ToString();
                        }
                    }
                }
            }
        }
        [JsonIgnore]
        public int ProductId { get; set; }
        [JsonIgnore]
        public string ProductName { get; set; }
        [JsonProperty("quantity")]
        public double Quantity { get; set; }
        [Ignore]
        [JsonProperty("uom_id")]
        public object UOMIdObject
        {
            get { return _uomId; }
            set
            {
                _uomId = value;
                UOMName = string.Empty;
                if (!bool.TryParse(_uomId.ToString(), out var isBool))
                {
                    var uomIdIdArray = JArray.Parse(_uomId.ToString());
                    if (uomIdIdArray?.Count > 0)
                    {
                        UOMId = Convert.ToInt32(uomIdIdArray[0].ToString());
                        if (uomIdIdArray?.Count > 1)
                        {
                            UOMName = uomIdIdArray[1].ToString();
                        }
                    }
                }
            }
        }
        [JsonIgnore]
        public int UOMId { get; set; }
        [JsonIgnore]
        public string UOMName { get; set; }
        [JsonProperty("price_unit")]
        public double PriceUnit { get; set; }
        [JsonProperty("price_total")]
        public double PriceTotal { get; set; }
        [JsonProperty("price_subtotal")]
        public double PriceSubtotal { get; set; }
        [JsonProperty("discount")]
        public double Discount { get; set; }
        [JsonIgnore]
        public string strTaxId { get; set; }
        [Ignore]
        [JsonProperty("invoice_line_tax_ids")]
        public List<int> TaxId
        {
            // A new list is built from strTaxId on each read, so changes to a returned list reach
            // strTaxId only when the list is assigned back. The property reads as null when
            // StringEmptyOrNull holds for the string.
            get => strTaxId.StringEmptyOrNull() ? null : strTaxId.Deserialize<List<int>>();
            set => strTaxId = value.Serialize();
        }
        [JsonIgnore]
        public bool IsEdited { get; set; }
        [JsonIgnore]
        public bool IsDeleted { get; set; }
        [JsonIgnore]
        public bool IsAdded { get; set; }
    }
    
}
