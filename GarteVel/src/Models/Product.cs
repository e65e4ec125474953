/*
 * Deserializes product line data such as prices, discounts, taxes and units from JSON. Each
 * object-typed setter takes a raw value that is either a boolean or an array of an id and a name,
 * keeps the raw value in its backing field, and splits it into an int id and a string name. The
 * split fields are JsonIgnore but carry no SQLite Ignore, while the raw object properties are
 * SQLite-ignored, so only the split fields could become columns. ProductResponse and
 * MasterProductResponse pair a value with a domain of untyped nested lists.
 */
using System;
using System.Collections.Generic;
using SQLite;

namespace GarteVel.Models
{
    /// <summary>
    /// One product line as read from JSON; prices and discounts map straight to doubles, while the
    /// unit fields go through the parsing setters below.
    /// </summary>
    public class Product
    {

        /// <summary>
        /// Raw values behind UOMObject and UOMObject2, returned unchanged by their getters.
        /// </summary>
        private object _UOMId;
        private object _UOMId2;
        [Newtonsoft.Json.JsonProperty("name")]
        public string Description { get; set; }
        [Newtonsoft.Json.JsonProperty("price_total")]
        public double PriceTotal { get; set; }

        [Newtonsoft.Json.JsonProperty("price_subtotal")]
        public double PriceSubtotal { get; set; }

        [Newtonsoft.Json.JsonProperty("price_unit")]
        public double PriceUnit { get; set; }

        [Newtonsoft.Json.JsonProperty("price_unit_per_sq_ft")]
        public double PriceUnitPerSqFt { get; set; }

        /// <summary>
        /// Tax ids arrive as nested int lists. TaxIdList and TaxId below have no JsonProperty, so
        /// Json.NET matches them by their own names, and nothing in this class fills them from
        /// TaxIds.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("tax_id")]
        public List<List<int>> TaxIds { get; set; }

        public List<int> TaxIdList { get; set; }
        public int TaxId { get; set; }

        [Newtonsoft.Json.JsonProperty("discount_fixed")]
        public double DiscountFixed { get; set; }

        [Newtonsoft.Json.JsonProperty("discount")]
        public double Discount { get; set; }

        [Newtonsoft.Json.JsonProperty("invoice_line_tax_ids")]
        public List<List<int>> InvoiceTaxIds { get; set; }

        [Newtonsoft.Json.JsonProperty("product_uom")]
        [Ignore]
        public object UOMObject
        {
            get { return _UOMId; }
            // UOMName is reset first, so a boolean value leaves it empty while UOMId keeps its
            // previous value (0 on a fresh object). Otherwise [5, "kg"] gives UOMId 5 and UOMName
            // "kg", and [5] leaves the name empty.
            set
            {
                _UOMId = value;
                UOMName = string.Empty;
                if (!(bool.TryParse(_UOMId.ToString(), out bool isStatus)))
                {
                    var jarray = Newtonsoft.Json.Linq.JArray.Parse(_UOMId.ToString());
                    if (jarray?.Count > 0)
                    {
                        UOMId = Convert.ToInt32(jarray[0].ToString());
                        if (jarray?.Count > 1)
                            UOMName = jarray[1].ToString();
                    }
                }
            }
        }

        [Newtonsoft.Json.JsonIgnore]
        public int UOMId { get; set; }

        [Newtonsoft.Json.JsonIgnore]
        public string UOMName { get; set; }

        /// <summary>
        /// Second quantity, read beside the unit parsed by UOMObject2.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("product_uom_qty2")]
        public double ALTQuantity { get; set; }

        [Newtonsoft.Json.JsonProperty("discount_amount")]
        public double DiscountAmount { get; set; }

        [Newtonsoft.Json.JsonProperty("product_uom_qty2_uom")]
        [Ignore]
        public object UOMObject2
        {
            get { return _UOMId2; }
            // Same parsing as UOMObject, here for product_uom_qty2_uom, filling only UOMId2 and
            // UOMName2, so the two unit pairs never overwrite each other.
            set
            {
                _UOMId2 = value;
                UOMName2 = string.Empty;
                if (!(bool.TryParse(_UOMId2.ToString(), out bool isStatus)))
                {
                    var jarray = Newtonsoft.Json.Linq.JArray.Parse(_UOMId2.ToString());
                    if (jarray?.Count > 0)
                    {
                        UOMId2 = Convert.ToInt32(jarray[0].ToString());
                        if (jarray?.Count > 1)
                            UOMName2 = jarray[1].ToString();
                    }
                }
            }
        }

        [Newtonsoft.Json.JsonIgnore]
        public int UOMId2 { get; set; }

        [Newtonsoft.Json.JsonIgnore]
        public string UOMName2 { get; set; }

        [Newtonsoft.Json.JsonProperty("product_uom_qty")]
        public double ProductUOMQty { get; set; }

    }
    public class ProductResponse
    {
        public Product value { get; set; }
        public Domain domain { get; set; }
    }
    public class Domain
    {
        /// <summary>
        /// Each inner list holds whatever the JSON array contained, untyped.
        /// </summary>
        public List<List<object>> product_uom { get; set; }
    }

    public class MasterProductResponse
    {
        public MasterDomain domain { get; set; }
        public MasterValue value { get; set; }
    }
    /// <summary>
    /// attribute_value_ids arrive as nested lists and product_id as a flat list, both untyped.
    /// </summary>
    public class MasterDomain
    {
        [Newtonsoft.Json.JsonProperty("attribute_value_ids")]
        public List<List<object>> AttributeValue { get; set; }

        [Newtonsoft.Json.JsonProperty("product_id")]
        public List<object> ProductsId { get; set; }
    }
    /// <summary>
    /// Applies the same id-and-name parsing as Product to product_id, product_uom and
    /// product_uom_qty2_uom; each setter resets only its own name, so the three pairs stay
    /// independent.
    /// </summary>
    public class MasterValue
    {
        private object _product;
        private object _UOMId;
        private object _UOMId2;

        [Newtonsoft.Json.JsonProperty("name")]
        public string ProductAttributeValueName { get; set; }

        [Newtonsoft.Json.JsonProperty("product_uom_qty2")]
        public double ProductAttributeUnitQty { get; set; }

        [Newtonsoft.Json.JsonProperty("discount_amount")]
        public double DiscountAmount { get; set; }

        [Newtonsoft.Json.JsonProperty("product_id")]
        [Ignore]
        public object productObject
        {
            get { return _product; }
            // A boolean value leaves productAttributeId at its previous value and the name empty;
            // [9, "Chair"] gives id 9 and name "Chair".
            set
            {
                _product = value;
                productAttributeName = string.Empty;
                if (!(bool.TryParse(_product.ToString(), out bool isStatus)))
                {
                    var jarray = Newtonsoft.Json.Linq.JArray.Parse(_product.ToString());
                    if (jarray?.Count > 0)
                    {
                        productAttributeId = Convert.ToInt32(jarray[0].ToString());
                        if (jarray?.Count > 1)
                            productAttributeName = jarray[1].ToString();
                    }
                }
            }
        }

        [Newtonsoft.Json.JsonIgnore]
        public int productAttributeId { get; set; }

        [Newtonsoft.Json.JsonIgnore]
        public string productAttributeName { get; set; }

        [Newtonsoft.Json.JsonProperty("product_uom")]
        [Ignore]
        public object UOMObject
        {
            get { return _UOMId; }
            // Fills ProductAttributeUOMId and ProductAttributeUOMName from product_uom in the same
            // way.
            set
            {
                _UOMId = value;
                ProductAttributeUOMName = string.Empty;
                if (!(bool.TryParse(_UOMId.ToString(), out bool isStatus)))
                {
                    var jarray = Newtonsoft.Json.Linq.JArray.Parse(_UOMId.ToString());
                    if (jarray?.Count > 0)
                    {
                        ProductAttributeUOMId = Convert.ToInt32(jarray[0].ToString());
                        if (jarray?.Count > 1)
                            ProductAttributeUOMName = jarray[1].ToString();
                    }
                }
            }
        }

        [Newtonsoft.Json.JsonIgnore]
        public int ProductAttributeUOMId { get; set; }

        [Newtonsoft.Json.JsonIgnore]
        public string ProductAttributeUOMName { get; set; }

        [Newtonsoft.Json.JsonProperty("product_uom_qty2_uom")]
        [Ignore]
        public object UOMObject2
        {
            get { return _UOMId2; }
            // Fills the second unit pair from product_uom_qty2_uom; the matching quantity is
            // ProductAttributeUnitQty from product_uom_qty2.
            set
            {
                _UOMId2 = value;
                ProductAttributeUOMName2 = string.Empty;
                if (!(bool.TryParse(_UOMId2.ToString(), out bool isStatus)))
                {
                    var jarray = Newtonsoft.Json.Linq.JArray.Parse(_UOMId2.ToString());
                    if (jarray?.Count > 0)
                    {
                        ProductAttributeUOMId2 = Convert.ToInt32(jarray[0].ToString());
                        if (jarray?.Count > 1)
                            ProductAttributeUOMName2 = jarray[1].ToString();
                    }
                }
            }
        }

        [Newtonsoft.Json.JsonIgnore]
        public int ProductAttributeUOMId2 { get; set; }

        [Newtonsoft.Json.JsonIgnore]
        public string ProductAttributeUOMName2 { get; set; }


    }
}
