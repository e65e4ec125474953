/*
 * Maps contact records from JSON into objects that are also stored as SQLite rows, and holds
 * company address defaults in the same style. Text fields are read back through ToEmptyString.
 * Each relation field arrives as an untyped value. Its setter keeps the raw value and, when the
 * text is not a boolean, parses it as a JSON array: the first item becomes an integer id and the
 * second a display name. The derived ids and names are hidden from JSON but lack [Ignore], so they
 * are table columns, while the raw values are not stored and are null on rows read back from the
 * table. Location and CategoryName are built from the other fields.
 */
using System;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using SQLite;
using GarteVel.Helpers;

namespace GarteVel.Models
{
    public class ContactModel
    {
        /// <summary>
        /// Raw values last given to the relation properties below. Each getter returns exactly what
        /// was set, whether a boxed boolean or a JArray.
        /// </summary>
        object _branchid;
        object _country;
        object _state;
        object _parent;
        object _saleperson;
        object _pricelist;
        object _customerPaymentTerms;
        object _purchasePaymentTerms;
        object _FiscalPositionTerms;

        public ContactModel()
        {
        }

        /// <summary>
        /// Id is both the table's primary key and the record id, and ImageUrl embeds it in the
        /// image address.
        /// </summary>
        [PrimaryKey, JsonProperty("id")]
        public int Id { get; set; }

        [JsonProperty("display_name")]
        public string DisplayName { get; set; }


        [JsonProperty("name")]
        public string Name { get; set; }

        /// <summary>
        /// Email, Type, City, Phone, Mobile, Street, Street2 and Zip carry no JsonProperty, so
        /// Newtonsoft matches them to JSON keys by property name, ignoring case.
        /// </summary>
        string email { get; set; }
        public string Email
        {
            get { return email.ToEmptyString(); }
            set { email = value; }
        }

        string createddate { get; set; }
        [JsonProperty("create_date")]
        public string CreatedDate
        {
            get { return createddate.ToEmptyString(); }
            set { createddate = value; }
        }
        /// <summary>
        /// Parses CreatedDate with Convert.ToDateTime, which follows the current culture. An empty
        /// CreatedDate yields DateTime.MinValue, while text it cannot read throws FormatException
        /// on every read.
        /// </summary>
        public DateTime createdDateTime
        {
            get
            {
                if (!string.IsNullOrEmpty(CreatedDate))
                {
                    return Convert.ToDateTime(CreatedDate);
                }

                return DateTime.MinValue;
            }
        }

        public string Type { get; set; }


        string city { get; set; }
        public string City
        {
            get { return city.ToEmptyString(); }
            set { city = value; }
        }

        string phone { get; set; }
        public string Phone
        {
            get { return phone.ToEmptyString(); }
            set { phone = value; }
        }

        string mobile { get; set; }
        public string Mobile
        {
            get { return mobile.ToEmptyString(); }
            set { mobile = value; }
        }


        /// <summary>
        /// JSON text of the category id list. This is the column SQLite keeps, because CategoryIds
        /// itself is ignored by the table and reads and writes through this text.
        /// </summary>
        [JsonIgnore]
        public string strCategoryIds { get; set; }

        [Ignore, JsonProperty("category_id")]
        public List<int> CategoryIds
        {
            get
            {
                // With no stored text the getter returns null rather than an empty list, so
                // callers must check for null before iterating.
                if (strCategoryIds.StringEmptyOrNull())
                {
                    return null;
                }

                return strCategoryIds.Deserialize<List<int>>();
            }
            set
            {
                // Besides storing the ids, the setter rebuilds CategoryName from the locally
                // stored CategoryModel rows. Ids with no matching stored category add no name, so
                // categories saved later are not reflected until the ids are assigned again.
                strCategoryIds = value.Serialize();

                // Names follow the order GetAll returns, not the order of the ids, and are joined
                // with a bare comma. For example, ids [5, 2] with stored categories 2 "Gold" and 5
                // "VIP" give "Gold,VIP" when GetAll lists 2 first.
                var result = DataManager<CategoryModel>.Instance.GetAll().Where(x => value.Contains(x.Id)).Select(x => x.Name);
                CategoryName = string.Join(",", result);
            }
        }


        string street { get; set; }
        public string Street
        {
            get { return street.ToEmptyString(); }
            set { street = value; }
        }

        string street2 { get; set; }
        public string Street2
        {
            get { return street2.ToEmptyString(); }
            set { street2 = value; }
        }

        string zip { get; set; }
        public string Zip
        {
            get { return zip.ToEmptyString(); }
            set { zip = value; }
        }

        /// <summary>
        /// Untyped so it accepts either a boolean or an array of id then name. [Ignore] keeps this
        /// raw value out of the table.
        /// </summary>
        [Ignore, JsonProperty("branch_id")]
        public object BranchID
        {
            get
            {
                return _branchid;

            }
            set
            {
                _branchid = value;
                bool result;
                // A value whose text parses as a boolean, such as false, is stored and nothing
                // else changes. Neither BranchId nor BranchName is reset here, so both keep what
                // an earlier assignment set. A null value throws at ToString.
                if (!bool.TryParse(_branchid.ToString(), out result))
                {
                    // Any other text must be a JSON array, or JArray.Parse throws. For example,
                    // [3, "Main"] sets BranchId 3 and BranchName "Main", [3] sets only the id, and
                    // [] sets nothing.
                    var resultArray = JArray.Parse(_branchid.ToString());
                    if (resultArray?.Count > 0)
                    {
                        // Convert.ToInt32 throws FormatException if the first item is not numeric
                        // text.
                        BranchId = Convert.ToInt32(resultArray[0].ToString());
                        if (resultArray?.Count > 1)
                        {
                            BranchName = resultArray[1].ToString();
                        }
                    }
                }

            }
        }
        [JsonIgnore]
        public int BranchId { get; set; }

        [JsonIgnore]
        public string BranchName { get; set; }

        /// <summary>
        /// Parsed the same way as BranchID, into CountryId and CountryName. Neither is reset when a
        /// boolean arrives.
        /// </summary>
        [Ignore, JsonProperty("country_id")]
        public object Country
        {
            get
            {
                return _country;

            }
            set
            {
                _country = value;
                bool result;
                if (!bool.TryParse(_country.ToString(), out result))
                {
                    var resultArray = JArray.Parse(_country.ToString());
                    if (resultArray?.Count > 0)
                    {
                        CountryId = Convert.ToInt32(resultArray[0].ToString());
                        if (resultArray?.Count > 1)
                        {
                            CountryName = resultArray[1].ToString();
                        }
                    }
                }

            }
        }

        [JsonIgnore]
        public int CountryId { get; set; }

        [JsonIgnore]
        public string CountryName { get; set; }

        [Ignore, JsonProperty("state_id")]
        public object State
        {
            get
            {
                return _state;

            }
            set
            {

                _state = value;
                // Unlike BranchID and Country, the name is cleared before parsing. A boolean value
                // therefore leaves StateName empty while StateId keeps its earlier number.
                StateName = string.Empty;

                bool result;
                if (!bool.TryParse(_state.ToString(), out result))
                {
                    var resultArray = JArray.Parse(_state.ToString());
                    if (resultArray?.Count > 0)
                    {
                        StateId = Convert.ToInt32(resultArray[0].ToString());
                        if (resultArray?.Count > 1)
                        {
                            StateName = resultArray[1].ToString();
                        }
                    }
                }

            }
        }

        [JsonIgnore]
        public int StateId { get; set; }

        [JsonIgnore]
        public string StateName { get; set; }

        /// <summary>
        /// Joins the non-empty parts street, street2, city, state name and country name, putting ",
        /// " after each part except the country. For example, "1 Main", "Austin" and "Texas" with
        /// no country give "1 Main, Austin, Texas, ", trailing separator included. Zip is not part
        /// of the result.
        /// </summary>
        [Ignore, JsonIgnore]
        public string Location
        {
            get
            {
                string result = string.Empty;
                if (!string.IsNullOrEmpty(Street.ToEmptyString()))
                {
                    result += Street.ToEmptyString() + ", ";
                }
                if (!string.IsNullOrEmpty(Street2.ToEmptyString()))
                {
                    result += Street2.ToEmptyString() + ", ";
                }
                if (!string.IsNullOrEmpty(City.ToEmptyString()))
                {
                    result += City.ToEmptyString() + ", ";
                }
                if (!string.IsNullOrEmpty(StateName.ToEmptyString()))
                {
                    result += StateName.ToEmptyString() + ", ";
                }
                if (!string.IsNullOrEmpty(CountryName.ToEmptyString()))
                {
                    result += CountryName.ToEmptyString();
                }

                return result;
            }
        }

        [JsonProperty("is_company")]
        public bool IsCompany { get; set; }

        [JsonProperty("sale_order_count")]
        public int SaleOrderCount { get; set; }

        [JsonProperty("meeting_count")]
        public int MeetingCount { get; set; }

        [JsonProperty("opportunity_count")]
        public int OpportunityCount { get; set; }

        /// <summary>
        /// Built on every read from Configuration.APIImagePath, the partner model, the image_small
        /// field and Id, then passed through ToSessionApplied. For Id 12, the text before that call
        /// ends in "?model=res.partner&amp;field=image_small&amp;id=12".
        /// </summary>
        [Ignore, JsonIgnore]
        public string ImageUrl
        {
            get
            {
                return (string.Format("{0}?model=res.partner&field=image_small&id={1}", Configuration.APIImagePath, Id)).ToSessionApplied();
            }
        }

        /// <summary>
        /// Within this class, only the CategoryIds setter writes this property. Since it is stored
        /// as a column, it holds the names as they stood when the ids were last assigned.
        /// </summary>
        [JsonIgnore]
        public string CategoryName { get; set; }

        string websiteStr { get; set; }
        [JsonProperty("website")]
        public string Website
        {
            get { return websiteStr.ToEmptyString(); }
            set { websiteStr = value; }
        }

        string functionStr { get; set; }
        [JsonProperty("function")]
        public string JobPosition
        {
            get { return functionStr.ToEmptyString(); }
            set { functionStr = value; }
        }

        [JsonProperty("total_invoiced")]
        public double TotalInvoiced { get; set; }


        /// <summary>
        /// Parsed like BranchID, but the id and name go into CompanyId and CompanyName. Neither is
        /// reset when a boolean arrives.
        /// </summary>
        [Ignore, JsonProperty("parent_id")]
        public object Parent
        {
            get
            {
                return _parent;

            }
            set
            {

                _parent = value;
                bool result;
                if (!bool.TryParse(_parent.ToString(), out result))
                {
                    var resultArray = JArray.Parse(_parent.ToString());
                    if (resultArray?.Count > 0)
                    {
                        CompanyId = Convert.ToInt32(resultArray[0].ToString());
                        if (resultArray?.Count > 1)
                        {
                            CompanyName = resultArray[1].ToString();
                        }
                    }
                }

            }
        }
        [JsonIgnore]
        public int CompanyId { get; set; }

        [JsonIgnore]
        public string CompanyName { get; set; }

        string _vat { get; set; }
        [JsonProperty("vat")]
        public string Vat
        {
            get { return _vat.ToEmptyString(); }
            set { _vat = value; }
        }

        string comment { get; set; }
        [JsonProperty("comment")]
        public string Comment
        {
            get { return comment.ToEmptyString(); }
            set { comment = value; }
        }

        [JsonProperty("customer")]
        public bool IsCustomer { get; set; }

        [JsonProperty("supplier")]
        public bool IsVendor { get; set; }


        /// <summary>
        /// Parsed like State: SalesPersonName is cleared before parsing but SalesPersonID is not,
        /// so a boolean leaves the old id beside an empty name.
        /// </summary>
        [Ignore, JsonProperty("user_id")]
        public object SalePerson
        {
            get
            {
                return _saleperson;

            }
            set
            {

                _saleperson = value;
                SalesPersonName = string.Empty;

                bool result;
                if (!bool.TryParse(_saleperson.ToString(), out result))
                {
                    var resultArray = JArray.Parse(_saleperson.ToString());
                    if (resultArray?.Count > 0)
                    {
                        SalesPersonID = Convert.ToInt32(resultArray[0].ToString());
                        if (resultArray?.Count > 1)
                        {
                            SalesPersonName = resultArray[1].ToString();
                        }
                    }
                }

            }
        }

        [JsonIgnore]
        public int SalesPersonID { get; set; }

        [JsonIgnore]
        public string SalesPersonName { get; set; }


        /// <summary>
        /// Same clear-then-parse handling as SalePerson, into PricelistID and PricelistName.
        /// </summary>
        [Ignore, JsonProperty("property_product_pricelist")]
        public object Pricelist
        {
            get
            {
                return _pricelist;

            }
            set
            {

                _pricelist = value;
                PricelistName = string.Empty;

                bool result;
                if (!bool.TryParse(_pricelist.ToString(), out result))
                {
                    var resultArray = JArray.Parse(_pricelist.ToString());
                    if (resultArray?.Count > 0)
                    {
                        PricelistID = Convert.ToInt32(resultArray[0].ToString());
                        if (resultArray?.Count > 1)
                        {
                            PricelistName = resultArray[1].ToString();
                        }
                    }
                }

            }
        }

        [JsonIgnore]
        public int PricelistID { get; set; }

        [JsonIgnore]
        public string PricelistName { get; set; }

        /// <summary>
        /// Same clear-then-parse handling as SalePerson, into CustomerPaymentTermsId and
        /// CustomerPaymentTermsName.
        /// </summary>
        [Ignore, JsonProperty("property_payment_term_id")]
        public object CustomerPaymentTerm
        {
            get
            {
                return _customerPaymentTerms;

            }
            set
            {

                _customerPaymentTerms = value;
                CustomerPaymentTermsName = string.Empty;

                bool result;
                if (!bool.TryParse(_customerPaymentTerms.ToString(), out result))
                {
                    var resultArray = JArray.Parse(_customerPaymentTerms.ToString());
                    if (resultArray?.Count > 0)
                    {
                        CustomerPaymentTermsId = Convert.ToInt32(resultArray[0].ToString());
                        if (resultArray?.Count > 1)
                        {
                            CustomerPaymentTermsName = resultArray[1].ToString();
                        }
                    }
                }

            }
        }

        [JsonIgnore]
        public int CustomerPaymentTermsId { get; set; }

        [JsonIgnore]
        public string CustomerPaymentTermsName { get; set; }


        /// <summary>
        /// Same clear-then-parse handling as SalePerson, into PurchasePaymentTermsId and
        /// PurchasePaymentTermsName.
        /// </summary>
        [Ignore, JsonProperty("property_supplier_payment_term_id")]
        public object PurchasePaymentTerms
        {
            get
            {
                return _purchasePaymentTerms;

            }
            set
            {
                _purchasePaymentTerms = value;
                PurchasePaymentTermsName = string.Empty;

                bool result;
                if (!bool.TryParse(_purchasePaymentTerms.ToString(), out result))
                {
                    var resultArray = JArray.Parse(_purchasePaymentTerms.ToString());
                    if (resultArray?.Count > 0)
                    {
                        PurchasePaymentTermsId = Convert.ToInt32(resultArray[0].ToString());
                        if (resultArray?.Count > 1)
                        {
                            PurchasePaymentTermsName = resultArray[1].ToString();
                        }
                    }
                }

            }
        }

        [JsonIgnore]
        public int PurchasePaymentTermsId { get; set; }

        [JsonIgnore]
        public string PurchasePaymentTermsName { get; set; }

        /// <summary>
        /// Same clear-then-parse handling as SalePerson, into FiscalPositionId and
        /// FiscalPositionName.
        /// </summary>
        [Ignore, JsonProperty("property_account_position_id")]
        public object FiscalPositionTerms
        {
            get
            {
                return _FiscalPositionTerms;

            }
            set
            {

                _FiscalPositionTerms = value;
                FiscalPositionName = string.Empty;

                bool result;
                if (!bool.TryParse(_FiscalPositionTerms.ToString(), out result))
                {
                    var resultArray = JArray.Parse(_FiscalPositionTerms.ToString());
                    if (resultArray?.Count > 0)
                    {
                        FiscalPositionId = Convert.ToInt32(resultArray[0].ToString());
                        if (resultArray?.Count > 1)
                        {
                            FiscalPositionName = resultArray[1].ToString();
                        }
                    }
                }

            }
        }

        [JsonIgnore]
        public int FiscalPositionId { get; set; }

        [JsonIgnore]
        public string FiscalPositionName { get; set; }
    }

    /// <summary>
    /// Company address defaults, with country and state parsed the same way as in ContactModel.
    /// Country keeps its old name when a boolean arrives, while State clears its name first.
    /// </summary>
    public class ContactDefaults
    {
        string street { get; set; }
        public string Street
        {
            get { return street.ToEmptyString(); }
            set { street = value; }
        }

        string street2 { get; set; }
        public string Street2
        {
            get { return street2.ToEmptyString(); }
            set { street2 = value; }
        }

        string zip { get; set; }
        public string Zip
        {
            get { return zip.ToEmptyString(); }
            set { zip = value; }
        }

        string city { get; set; }
        public string City
        {
            get { return city.ToEmptyString(); }
            set { city = value; }
        }

        object _country;
        [Ignore, JsonProperty("country_id")]
        public object Country
        {
            get
            {
                return _country;

            }
            set
            {
                _country = value;
                bool result;
                if (!bool.TryParse(_country.ToString(), out result))
                {
                    var resultArray = JArray.Parse(_country.ToString());
                    if (resultArray?.Count > 0)
                    {
                        CountryId = Convert.ToInt32(resultArray[0].ToString());
                        if (resultArray?.Count > 1)
                        {
                            CountryName = resultArray[1].ToString();
                        }
                    }
                }

            }
        }

        [JsonIgnore]
        public int CountryId { get; set; }

        [JsonIgnore]
        public string CountryName { get; set; }

        object _state;
        [Ignore, JsonProperty("state_id")]
        public object State
        {
            get
            {
                return _state;

            }
            set
            {

                _state = value;
                StateName = string.Empty;

                bool result;
                if (!bool.TryParse(_state.ToString(), out result))
                {
                    var resultArray = JArray.Parse(_state.ToString());
                    if (resultArray?.Count > 0)
                    {
                        StateId = Convert.ToInt32(resultArray[0].ToString());
                        if (resultArray?.Count > 1)
                        {
                            StateName = resultArray[1].ToString();
                        }
                    }
                }

            }
        }

        [JsonIgnore]
        public int StateId { get; set; }

        [JsonIgnore]
        public string StateName { get; set; }

        /// <summary>
        /// Unlike ContactModel.Location, every part up to and including the country is followed by
        /// ", ", and the zip comes last without one. For example, street "1 Main", country "US" and
        /// zip "73301" give "1 Main, US, 73301", while an empty zip leaves a trailing ", ".
        /// </summary>
        [Ignore, JsonIgnore]
        public string Location
        {
            get
            {
                string result = string.Empty;
                if (!string.IsNullOrEmpty(Street.ToEmptyString()))
                {
                    result += Street.ToEmptyString() + ", ";
                }
                if (!string.IsNullOrEmpty(Street2.ToEmptyString()))
                {
                    result += Street2.ToEmptyString() + ", ";
                }
                if (!string.IsNullOrEmpty(City.ToEmptyString()))
                {
                    result += City.ToEmptyString() + ", ";
                }
                if (!string.IsNullOrEmpty(StateName.ToEmptyString()))
                {
                    result += StateName.ToEmptyString() + ", ";
                }
                if (!string.IsNullOrEmpty(CountryName.ToEmptyString()))
                {
                    result += CountryName.ToEmptyString() + ", ";
                }
                if (!string.IsNullOrEmpty(Zip.ToEmptyString()))
                {
                    result += Zip.ToEmptyString();
                }

                return result;
            }
        }
    }

    /// <summary>
    /// Envelope that Newtonsoft fills from a JSON key "value", matched ignoring case, holding the
    /// defaults.
    /// </summary>
    public class CompanyDefaultModel
    {
        public ContactDefaults value { get; set; }
    }
}
