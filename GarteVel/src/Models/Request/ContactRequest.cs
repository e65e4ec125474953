/*
 * Builds JSON-RPC 2.0 "call" request bodies, returned as strings, for listing, reading, creating,
 * updating, deleting and filtering partner records, plus lookups of countries, states and
 * branches. The constructor fixes the shared field list, and each field-sending payload copies it
 * and appends "branch_id" when Configuration.IsBranchShow is set. Filters are written in prefix
 * form, with "|" or "&" placed before the conditions they join. CountryPayload and StatePayload
 * overwrite model, which ContactPayload, create, write, unlink and SearchPayload read, so call
 * order on one instance decides which model those target.
 */
using GarteVel.Helpers;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;

namespace GarteVel.Models.Request
{
	public class ContactRequest
	{
		public ContactRequest()
		{
			// Default target model; CountryPayload and StatePayload replace it on this instance.
			model = "res.partner";
			fields = new string[] {"id", "name", "color", "display_name", "title", "email",
				"parent_id", "is_company", "function", "phone",
				"mobile", "street", "street2", "zip", "city",
				"country_id","mobile","opportunity_count","meeting_count","state_id","category_id", "type",
				"function", "website", "company_id", "parent_id",
				"vat", "comment", "customer",  "user_id",  "property_product_pricelist", "supplier",
				"property_payment_term_id", "property_supplier_payment_term_id","create_date","property_account_position_id" };
			// Arrays have a fixed size, so the list is copied, extended and turned back into an
			// array; "total_invoiced" is requested only when the user has access to the
			// "account.invoice" menu.
			if (Helpers.Utility.IsMenuAccess("account.invoice"))
			{
				var field = fields.ToList();
				field.Add("total_invoiced");
				fields = field.ToArray();
			}
			// Same pattern: "sale_order_count" is added only with "sale.order" menu access, after
			// any invoice field.
			if (Helpers.Utility.IsMenuAccess("sale.order"))
			{
				var field = fields.ToList();
				field.Add("sale_order_count");
				fields = field.ToArray();
			}
		}
		public string model { get; set; }
		public string[] fields { get; set; }
		public object[] domain { get; set; }

		/// <summary>
		/// Produces a paged fetch body whose params hold fields, model, an optional domain, limit
		/// and offset; the defaults request the first 50 records starting at offset 0.
		/// </summary>
		public string ContactPayload(bool isFromActivity = false, List<InvoiceFilterType> filterTypes = null,
			int offset = 0, int limit = 50, bool IsPullTorefresh = false, string UpdatedLastdate = "")
		{
			var root = new JObject
			{
				{"jsonrpc", "2.0"},
				{"method", "call"}
			};

			var paramArray = new JArray();
			var kwargs = new JArray();

			// Working on a copy keeps the fields property unchanged, so repeated calls never add
			// "branch_id" more than once.
			var field = fields.ToList();

			if (Helpers.Configuration.IsBranchShow)
			{
				field.Add("branch_id");
			}


			// The field array is wrapped in another array, so "fields" is sent as [[...names]].
			kwargs.Add(field.ToArray());
			paramArray.Add(kwargs);

			var paramObject = new JObject();
			paramObject.Add("fields", kwargs);
			paramObject.Add("model", this.model);
			//filters
			var domains = new JArray();
			// filterTypes must be non-null here. The first condition limits results to activities
			// of Settings.UserId, and any date conditions follow it.
			if (isFromActivity)
			{
				var domainArray = new JArray()
				{
					"activity_user_id","=",Settings.UserId
				};
				domains.Add(domainArray);
				int isOrOperatorCount = 0;
				if (filterTypes.Contains(InvoiceFilterType.TodayActivities))
				{
					isOrOperatorCount++;
				}
				if (filterTypes.Contains(InvoiceFilterType.LateActivities))
				{
					isOrOperatorCount++;
				}
				if (filterTypes.Contains(InvoiceFilterType.FutureActivities))
				{
					isOrOperatorCount++;
				}
				// if there are conditions on activities
				if (isOrOperatorCount == 3)
				{
					domains.Add("|");
					domains.Add("|");
				}
				else if (isOrOperatorCount == 2)
				{
					domains.Add("|");

				}
				// Deadlines are compared against the local date as a "yyyy-MM-dd" string, using
				// "=" for today, "<" for late and ">" for future.
				if (filterTypes.Contains(InvoiceFilterType.TodayActivities))
				{
					var todayFilter = new JArray()
					{
						"activity_ids.date_deadline","=",DateTime.Now.ToString("yyyy-MM-dd")
					};
					domains.Add(todayFilter);
				}
				if (filterTypes.Contains(InvoiceFilterType.LateActivities))
				{
					var todayFilter = new JArray()
					{
						"activity_ids.date_deadline","<",DateTime.Now.ToString("yyyy-MM-dd")
					};
					domains.Add(todayFilter);
				}
				if (filterTypes.Contains(InvoiceFilterType.FutureActivities))
				{
					var todayFilter = new JArray()
					{
						"activity_ids.date_deadline",">",DateTime.Now.ToString("yyyy-MM-dd")
					};
					domains.Add(todayFilter);
				}
			}
			// Pull-to-refresh keeps only records whose create_date is later than UpdatedLastdate.
			if (IsPullTorefresh)
			{
				var todayFilter = new JArray()
					{
						"create_date",">",UpdatedLastdate
					};
				domains.Add(todayFilter);
			}
			// The domain is attached only in activity mode or when UpdatedLastdate is non-empty;
			// with a date but no refresh flag, it is sent as an empty array.
			if (isFromActivity || !string.IsNullOrEmpty(UpdatedLastdate))
			{
				paramObject.Add("domain", domains);
			}
			paramObject.Add("limit", limit);
			paramObject.Add("offset", offset);
			root.Add("params", paramObject);
			return root.ToString();
		}

		/// <summary>
		/// Reads one partner by id. The args become [[contactId], [[...fields]]], so with contactId
		/// 7 the first element is [7].
		/// </summary>
		public string ContactRequestPayload(int contactId)
		{
			var root = new JObject
			{
				{"jsonrpc", "2.0"},
				{"method", "call"}
			};
			var argsArray = new JArray();
			var intArray = new JArray();
			intArray.Add(contactId);
			argsArray.Add(intArray);

			var fieldArray = new JArray();

			var field = fields.ToList();

			if (Helpers.Configuration.IsBranchShow)
			{
				field.Add("branch_id");
			}

			fieldArray.Add(field.ToArray());
			argsArray.Add(fieldArray);
			var paramObj = new JObject();
			// The model is given literally here, so this read is unaffected by changes to the
			// model property.
			paramObj.Add("model", "res.partner");
			paramObj.Add("method", "read");
			paramObj.Add("args", argsArray);
			paramObj.Add("kwargs", new JObject());
			root.Add("params", paramObj);
			return root.ToString();
		}

		/// <summary>
		/// Produces a "create" body whose args hold a single values object, built from the
		/// serialized contact plus branch and category entries.
		/// </summary>
		public string CreateContactRequestPayload(CreateContactRequest createContact,int SelectedbranchID=0)
		{
			var root = new JObject
			{
				{"jsonrpc", "2.0"},
				{"method", "call"}
			};
			var paramaArray = new JArray();
			var requestObj = JObject.Parse(createContact.Serialize());
			if (Helpers.Configuration.IsBranchShow)
			{
				// JObject.Add throws when the key already exists, so this relies on the serialized
				// contact having no "branch_id" key.
				requestObj.Add("branch_id",SelectedbranchID);
			}
			var outsideArray = new JArray();
			var insideArray = new JArray();
			// Category ids are sent as a one-element list holding the triple [6, false,
			// [CategoryIds]].
			insideArray.Add(6);
			insideArray.Add(false);
			var insideArrayValue = new JArray();
			insideArrayValue.Add(createContact.CategoryIds);
			insideArray.Add(insideArrayValue);

			outsideArray.Add(insideArray);
			// As with branch_id, Add throws if the serialized contact already has a "category_id"
			// key.
			requestObj.Add("category_id", outsideArray);
			paramaArray.Add(requestObj);
			var paramObj = new JObject()
			{
				{"args", paramaArray},
				{"model", this.model},
				{"method", "create"},
				{"kwargs", new JObject() },
			};
			root.Add("params", paramObj);
			return root.ToString();
		}

		/// <summary>
		/// Produces a "write" body with args [[contactId], values], where values are built the same
		/// way as for create.
		/// </summary>
		public string UpdateContactRequestPayload(int contactId, CreateContactRequest createContact,int SelectedbranchID=0)
		{
			var root = new JObject
			{
				{"jsonrpc", "2.0"},
				{"method", "call"}
			};
			var paramaArray = new JArray();
			var contactArray = new JArray();
			contactArray.Add(contactId);
			paramaArray.Add(contactArray);
			var createContactObj = JObject.Parse(createContact.Serialize());
			if (Helpers.Configuration.IsBranchShow)
			{
				createContactObj.Add("branch_id", SelectedbranchID);
			}
			var outsideArray = new JArray();
			var insideArray = new JArray();
			insideArray.Add(6);
			insideArray.Add(false);
			var insideArrayValue = new JArray();
			insideArrayValue.Add(createContact.CategoryIds);
			insideArray.Add(insideArrayValue);

			outsideArray.Add(insideArray);
			createContactObj.Add("category_id", outsideArray);
			paramaArray.Add(createContactObj);
			var paramObj = new JObject()
			{
				{"args", paramaArray},
				{"model", this.model},
				{"method", "write"},
				{"kwargs", new JObject() },
			};
			root.Add("params", paramObj);
			return root.ToString();
		}

		/// <summary>
		/// Produces an "unlink" body with args [[refId]], removing one record of the current model.
		/// </summary>
		public string DeleteRequestPayload(int refId)
		{
			var root = new JObject()
			{
				{"jsonrpc", "2.0"},
				{"method", "call"}
			};

			var paramArray = new JArray();
			var refArray = new JArray();
			refArray.Add(refId);
			paramArray.Add(refArray);
			var paramObj = new JObject();
			paramObj.Add("model", this.model);
			paramObj.Add("method", "unlink");
			paramObj.Add("args", paramArray);
			paramObj.Add("kwargs", new JObject());
			root.Add("params", paramObj);
			return root.ToString();
		}

		/// <summary>
		/// Produces a name_search over countries, with an empty name and limit 0 in kwargs.
		/// </summary>
		public string CountryPayload()
		{
			var root = new JObject()
			{
				{"jsonrpc", "2.0"},
				{"method", "call"}
			};
			// Assigning model changes the target for later payloads on this same instance that
			// read model.
			this.model = "res.country";
			var paramArray = new JArray();
			var kwargsObj = new JObject();
			kwargsObj.Add("name", "");
			kwargsObj.Add("limit", 0);
			var paramObj = new JObject();
			paramObj.Add("model", this.model);
			paramObj.Add("method", "name_search");
			paramObj.Add("args", paramArray);
			paramObj.Add("kwargs", kwargsObj);
			root.Add("params", paramObj);
			return root.ToString();
		}

		/// <summary>
		/// Produces a name_search over states, filtered by country only when countryID is positive;
		/// 0 or a negative id lists states with no country filter.
		/// </summary>
		public string StatePayload(int countryID)
		{
			var root = new JObject()
			{
				{"jsonrpc", "2.0"},
				{"method", "call"}
			};
			this.model = "res.country.state";
			var paramArray = new JArray();
			var kwargsObj = new JObject();
			kwargsObj.Add("name", "");
			kwargsObj.Add("limit", 0);
			// For example, countryID 5 adds kwargs.args [["country_id","=",5]].
			if (countryID > 0)
			{
				var argsArray = new JArray();
				var insideArray = new JArray()
				{
					"country_id","=",countryID
				};
				argsArray.Add(insideArray);
				kwargsObj.Add("args", argsArray);
			}
			var paramObj = new JObject();
			paramObj.Add("model", this.model);
			paramObj.Add("method", "name_search");
			paramObj.Add("args", paramArray);
			paramObj.Add("kwargs", kwargsObj);
			root.Add("params", paramObj);
			return root.ToString();
		}

		/// <summary>
		/// Turns the selected contact filters into one prefix-form domain and returns a body
		/// holding model, domain and fields, with no limit or offset.
		/// </summary>
		public string SearchPayload(List<ContactFilterType> filterTypes)
		{
			var root = new JObject()
			{
				{"jsonrpc", "2.0"},
				{"method", "call"}
			};

			int operatorCount = 0;
			var filterArray = new JArray();
			if (filterTypes.Contains(ContactFilterType.MyPartners))
			{
				operatorCount++;
			}
			int customerVendorCount = 0;
			if (filterTypes.Contains(ContactFilterType.Person) || filterTypes.Contains(ContactFilterType.Companies))
			{
				customerVendorCount++;
				if (customerVendorCount <= 0)
				{
					operatorCount++;
				}
			}
			int contactTypeCount = 0;
			if (filterTypes.Contains(ContactFilterType.Customers) || filterTypes.Contains(ContactFilterType.Vendors))
			{
				contactTypeCount++;
				if (contactTypeCount <= 0)
				{
					operatorCount++;
				}
			}
			if (operatorCount == 2)
			{
				filterArray.Add("&");
			}
			if (operatorCount == 3)
			{
				filterArray.Add("&");
				filterArray.Add("&");
			}
			// "My partners" restricts results to records whose user_id equals Settings.UserId.
			if (filterTypes.Contains(ContactFilterType.MyPartners))
			{
				var userArray = new JArray();
				userArray.Add("user_id");
				userArray.Add("=");
				userArray.Add(Settings.UserId);
				filterArray.Add(userArray);
			}
			//filters
			int customerVendorCounted = 0;
			if (filterTypes.Contains(ContactFilterType.Person))
			{
				customerVendorCounted++;
			}
			if (filterTypes.Contains(ContactFilterType.Companies))
			{
				customerVendorCounted++;
			}
			// When both person and company are chosen, one "|" goes before the two is_company
			// conditions, so either kind matches.
			if (customerVendorCounted == 2)
			{
				filterArray.Add("|");
			}
			// A person is matched with is_company = 0 and a company with is_company = 1.
			if (filterTypes.Contains(ContactFilterType.Person))
			{
				var personArray = new JArray();
				personArray.Add("is_company");
				personArray.Add("=");
				personArray.Add(0);
				filterArray.Add(personArray);
			}

			if (filterTypes.Contains(ContactFilterType.Companies))
			{
				var companyArray = new JArray();
				companyArray.Add("is_company");
				companyArray.Add("=");
				companyArray.Add(1);
				filterArray.Add(companyArray);
			}

			int contactTypeCounted = 0;
			if (filterTypes.Contains(ContactFilterType.Customers))
			{
				contactTypeCounted++;
			}
			if (filterTypes.Contains(ContactFilterType.Vendors))
			{
				contactTypeCounted++;
			}
			// With both customers and vendors chosen, the output is
			// ["|","&",customer,no-parent,"&",supplier,no-parent]. The second "&" is added inside
			// the vendor branch below, so the pairing depends on this order.
			if (contactTypeCounted == 2)
			{
				filterArray.Add("|");
				filterArray.Add("&");
			}

			// Each customer or vendor condition is paired with parent_id = false; with only one of
			// them chosen, the two conditions appear with no operator between them.
			if (filterTypes.Contains(ContactFilterType.Customers))
			{
				var customerArray = new JArray();
				customerArray.Add("customer");
				customerArray.Add("=");
				customerArray.Add(1);
				var pareantArray = new JArray();
				pareantArray.Add("parent_id");
				pareantArray.Add("=");
				pareantArray.Add(false);
				filterArray.Add(customerArray);
				filterArray.Add(pareantArray);
			}
			if (filterTypes.Contains(ContactFilterType.Vendors))
			{
				if (contactTypeCounted == 2)
				{
					filterArray.Add("&");
				}
				var supplierArray = new JArray();
				supplierArray.Add("supplier");
				supplierArray.Add("=");
				supplierArray.Add(1);
				var pareantArray = new JArray();
				pareantArray.Add("parent_id");
				pareantArray.Add("=");
				pareantArray.Add(false);
				filterArray.Add(supplierArray);
				filterArray.Add(pareantArray);
			}

			var kwargsArray = new JArray();
			// This is the same copy-then-append step as the other payloads, so the fields property
			// is left unchanged.
			var field = fields.ToList();

			if (Helpers.Configuration.IsBranchShow)
			{
				field.Add("branch_id");
			}


			kwargsArray.Add(field.ToArray());
			var paramObj = new JObject()
			{
				{"model",this.model},
				{"domain", filterArray},
				{"fields", kwargsArray},
			};
			root.Add("params", paramObj);
			return root.ToString();
		}

		/// <summary>
		/// Produces an "onchange" body with args [[], values, "parent_id", spec]. The values carry
		/// companyId as parent_id and blank address fields, and "parent_id" names the changed
		/// field.
		/// </summary>
		public string GetCompanyDefaultPayload(int companyId)
		{
			var root = new JObject()
			{
				{"jsonrpc", "2.0"},
				{"method", "call"}
			};
			var paramArray = new JArray();
			var pareantid = new JArray();
			paramArray.Add(pareantid);
			// Numeric placeholders (0) are used for state, zip and country, and empty strings for
			// the text fields.
			var parameterObj = new JObject()
			{
				{"type","contact"},
				{"parent_id",companyId },
				{"street","" },
				{"street2","" },
				{"city","" },
				{"state_id",0 },
				{"zip",0},
				{"country_id",0 },
			};
			paramArray.Add(parameterObj);
			paramArray.Add("parent_id");
			// The spec object uses the fixed string values shown, one entry per field sent above.
			var valuesObj = new JObject() {
				{ "parent_id", "1" },
				{ "street", "" },
				{ "street2", ""},
				{ "city","" },
				{ "state_id", "" },
				{ "zip", "1"},
				{ "country_id", "1" }
			};
			paramArray.Add(valuesObj);
			var paramObj = new JObject()
			{
				{"model","res.partner"},
				{"method","onchange"},
				{"args",paramArray},
				{"kwargs",new JObject() }
			};
			root.Add("params", paramObj);
			return root.ToString();
		}

		/// <summary>
		/// Produces an "onchange" body with args [[], {company_id: 1}, ["branch_id","company_id"],
		/// spec], with every value fixed in the code.
		/// </summary>
		public string OnchangeBranchIDsListRequestPayload()
		{
			var root = new JObject()
			{
				{"jsonrpc", "2.0"},
				{"method", "call"}
			};
			var paramObj = new JObject();
			paramObj.Add("model", "res.partner");
			paramObj.Add("method", "onchange");
			var paramArray = new JArray();
			paramArray.Add(new JArray());
			var Cond = new JObject
			{
				{"company_id", 1 }
			};
			paramArray.Add(Cond);
			var Fields = new JArray();
			Fields.Add("branch_id");
			Fields.Add("company_id");
			paramArray.Add(Fields);
			var Values = new JObject()
			{
				{"branch_id","1" },
				{"company_id","1" }

			};
			paramArray.Add(Values);
			paramObj.Add("args", paramArray);
			paramObj.Add("kwargs", new JObject() { });
			root.Add("params", paramObj);
			return root.ToString();
		}

		/// <summary>
		/// Produces a name_search over "res.branch" limited to the given ids, with operator
		/// "ilike", an empty name and at most 8 results. For example, [2,3] yields kwargs.args
		/// [["id","in",[2,3]]]; an empty list yields "in" [].
		/// </summary>
		public string BranchRequestPayload(List<int> branch_id)
		{
			var jsonObj = new JObject();
			jsonObj.Add("jsonrpc", "2.0");
			jsonObj.Add("method", "call");
			var paramsObj = new JObject();
			paramsObj.Add("model", "res.branch");
			paramsObj.Add("method", "name_search");
			paramsObj.Add("args", new JArray());
			var kwargsObj = new JObject();
			var argsArray = new JArray();
			var outsideArray = new JArray();
			outsideArray.Add("id");
			outsideArray.Add("in");
			var insideArray = new JArray();
			// branch_id must be non-null, because foreach over a null list throws.
			foreach (var item in branch_id)
			{
				insideArray.Add(item);
			}
			outsideArray.Add(insideArray);
			argsArray.Add(outsideArray);
			kwargsObj.Add("args", argsArray);
			kwargsObj.Add("operator", "ilike");
			kwargsObj.Add("limit", 8);
			kwargsObj.Add("name", "");
			paramsObj.Add("kwargs", kwargsObj);
			jsonObj.Add("params", paramsObj);
			return jsonObj.ToString();
		}
	}
}
