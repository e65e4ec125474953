/*
 * Holds one order line as read from JSON by Newtonsoft and stored as a SQLite row. Fields that
 * arrive as an id-and-name array, or as a boolean, come in through object-typed properties that
 * SQLite skips. Their setters split the array into plain int and string properties, which JSON
 * skips but SQLite stores. Tax ids are kept in SQLite as serialized text behind a list property.
 * OrderLineAttribute pairs an id with a display name.
 */
using System;
using System.Collections.Generic;

using Newtonsoft.Json;
using SQLite;
using Newtonsoft.Json.Linq;
using GarteVel.Helpers;

namespace GarteVel.Models
{
    public class OrderLineModel
    {
        /// <summary>
        /// Raw values as last assigned through the matching object properties; the getters hand
        /// them back unchanged, not rebuilt from the derived id and name.
        /// </summary>
        private object _productId;
        private object _UOMId;
        private object _UOMId2;

        private object _product_tmpl_id;

        [PrimaryKey]
        [JsonProperty("id")]
        public int Id { get; set; }

        [JsonProperty("product_uom_qty")]
        public double ProductUOMQty { get; set; }
        [JsonProperty("product_uom_qty2")]
        public double ALTQuantity { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("qty_delivered")]
        public double QuantityDelivered { get; set; }

        [Ignore]
        [JsonProperty("product_id")]
        public object ProductIdObject
        {
            get { return _productId; }
            set
            {
                _productId = value;
                ProductName = string.Empty;
                // A boolean such as false passes TryParse, so nothing is parsed: ProductName stays
                // empty and ProductId keeps its earlier value. Otherwise the text must parse as a
                // JSON array; for [7, "Chair"] ProductId becomes 7 and ProductName "Chair", while
                // a one-element array sets only the id.
                if (!bool.TryParse(_productId.ToString(), out bool IsBool))
                {
                    var _array = JArray.Parse(_productId.ToString());
                    if (_array?.Count > 0)
                    {
                        ProductId = Convert.ToInt32(_array[0].ToString());
                        if (_array?.Count > 1)
                            ProductName = _array[1].ToString();
                    }
                }
            }

        }

        /// <summary>
        /// SQLite stores this as a column but JSON leaves it out; it is filled only by the
        /// ProductIdObject setter.
        /// </summary>
        [JsonIgnore]
        public int ProductId { get; set; }

        [JsonIgnore]
        public string ProductName { get; set; }

        [JsonIgnore]
        public string strTaxId { get; set; }

        [Ignore]
        [JsonProperty("tax_id")]
        public List<int> TaxId
        {
            // Each read deserializes strTaxId afresh, so edits to the returned list are lost
            // unless the list is assigned back. An empty or null string reads as null.
            get { return Helpers.Extensions.StringEmptyOrNull(strTaxId) ? null : strTaxId.Deserialize<List<int>>(); }
            set { strTaxId = value.Serialize(); }
        }

        [JsonProperty("price_total")]
        public double PriceTotal { get; set; }

        [JsonProperty("amount_round_off")]
        public double AmountRoundOff { get; set; }

        [JsonProperty("price_unit")]
        public double PriceUnit { get; set; }

        [JsonProperty("price_subtotal")]
        public double PriceSubtotal { get; set; }

        [JsonProperty("discount")]
        public double Discount { get; set; }

        [JsonProperty("discount_fixed")]
        public double DiscountFixed { get; set; }

        [JsonProperty("discount_amount")]
        public double DiscountAmount { get; set; }

        /// <summary>
        /// Without JsonProperty, these three flags use their own names in JSON and are also stored
        /// as SQLite columns.
        /// </summary>
        public bool IsEdited { get; set; }

        public bool IsDeleted { get; set; }

        public bool IsAdded { get; set; }


        /// <summary>
        /// Parses the same way as ProductIdObject, filling UOMId and UOMName.
        /// </summary>
        [Ignore]
        [JsonProperty("product_uom")]
        public object UOMObject
        {
            get { return _UOMId; }
            set
            {
                _UOMId = value;
                UOMName = string.Empty;
                if (!bool.TryParse(_UOMId.ToString(), out bool IsBool))
                {
                    var _array = JArray.Parse(_UOMId.ToString());
                    if (_array?.Count > 0)
                    {
                        UOMId = Convert.ToInt32(_array[0].ToString());
                        if (_array?.Count > 1)
                            UOMName = _array[1].ToString();
                    }
                }
            }

        }

        [JsonIgnore]
        public int UOMId { get; set; }

        [JsonIgnore]
        public string UOMName { get; set; }


        /// <summary>
        /// Same parsing for the second unit, filling UOMId2 and UOMName2.
        /// </summary>
        [Ignore]
        [JsonProperty("product_uom_qty2_uom")]
        public object UOMObject2
        {
            get { return _UOMId2; }
            set
            {
                _UOMId2 = value;
                UOMName2 = string.Empty;
                if (!bool.TryParse(_UOMId2.ToString(), out bool IsBool))
                {
                    var _array = JArray.Parse(_UOMId2.ToString());
                    if (_array?.Count > 0)
                    {
                        UOMId2 = Convert.ToInt32(_array[0].ToString());
                        if (_array?.Count > 1)
                            UOMName2 = _array[1].ToString();
                    }
                }
            }

        }

        [JsonIgnore]
        public int UOMId2 { get; set; }

        [JsonIgnore]
        public string UOMName2 { get; set; }



        /// <summary>
        /// Same parsing for the template, filling MasterProductId and MasterProductName.
        /// </summary>
        [Ignore]
        [JsonProperty("product_tmpl_id")]
        public object product_tmpl_id
        {
            get { return _product_tmpl_id; }
            set
            {
                _product_tmpl_id = value;
                MasterProductName = string.Empty;
                if (!bool.TryParse(_product_tmpl_id.ToString(), out bool IsBool))
                {
                    var _array = JArray.Parse(_product_tmpl_id.ToString());
                    if (_array?.Count > 0)
                    {
                        MasterProductId = Convert.ToInt32(_array[0].ToString());
                        if (_array?.Count > 1)
                            MasterProductName = _array[1].ToString();
                    }
                }
            }

        }

        [JsonIgnore]
        public int MasterProductId { get; set; }

        [JsonIgnore]
        public string MasterProductName { get; set; }

        /// <summary>
        /// Unlike the other discount fields, this one is held as a string rather than a number.
        /// </summary>
        [JsonProperty("discount2")]
        public string Discount2 { get; set; }

        /// <summary>
        /// Marked Ignore, so this list comes only from JSON and is not stored in SQLite.
        /// </summary>
        [Ignore]
        [JsonProperty("attribute_value_ids")]
        public List<int> Attribute_value_ids { get; set; }

        [JsonProperty("price_unit_per_sq_ft")]
        public double PriceUnitPerSqFt { get; set; }
    }

    /// <summary>
    /// Has no PrimaryKey attribute, unlike OrderLineModel.
    /// </summary>
    public class OrderLineAttribute
    {
        [JsonProperty("id")]
        public int Id { get; set; }

        [JsonProperty("display_name")]
        public string Displayname { get; set; }
    }
}
