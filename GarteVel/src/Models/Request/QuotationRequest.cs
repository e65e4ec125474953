/*
 * Builds JSON-RPC 2.0 request bodies as strings for a sale-order server model and a few related
 * lookups (units of measure, warehouses, branches, fiscal positions). Each method creates a new
 * envelope with "jsonrpc" and "method": "call", fills "params" with a model, a method name and
 * arguments, and returns it through JToken.ToString, which produces indented JSON. Search domains
 * are prefix-notation lists: a "|" ORs the two terms after it, and terms with no operator between
 * them are ANDed. Record writes use the server's many-to-many and one-to-many command triples. The
 * model and fields properties are shared state: several builders read model and some overwrite it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using GarteVel.Helpers;

namespace GarteVel.Models.Request
{
    /// <summary>
    /// One instance holds the target model name and the column list between calls. Because some
    /// builders reassign model, the order of calls on a shared instance decides which model later
    /// builders address.
    /// </summary>
    public class QuotationRequest
    {

        /// <summary>
        /// Sets the defaults that the list and search builders rely on. fields is the column set
        /// read back by QuotationPayload, QuotationByPipelineRequestPayload and SearchPayload.
        /// </summary>
        public QuotationRequest()
        {
          
            model = "sale.order";
            fields = new string[] { "name", "partner_id", "amount_total", "date_order", "state", "currency_id", "activity_ids", "message_ids", "user_id" };
        }

        /// <summary>
        /// Read by QuotationPayload, CreateQuotationRequest, both update builders,
        /// DeleteRequestPayload and SearchPayload. ConfirmSalePayload, CancelPayload and
        /// SetToQuotationPayload reset it to "sale.order". GetFiscalPositionPayload sets it to
        /// "account.fiscal.position", and that value stays for later calls on the same instance.
        /// </summary>
        public string model { get; set; }
        /// <summary>
        /// Column names returned by list queries. Builders add the array to a JArray, which copies
        /// each name in as its own element.
        /// </summary>
        public string[] fields { get; set; }
        public object[] domain { get; set; }




        /// <summary>
        /// Builds the list query for orders. It starts with one state term, adds an optional
        /// partner term or an activity group, then adds one ANDed term or OR group per selected
        /// filter type. For example, isFromsales true with MyOrders and UnReadMessage gives [state
        /// not in [...], user_id = user, message_needaction = true], and the server ANDs all three.
        /// </summary>
        public string QuotationPayload(int partnerID = 0, bool isFromActivity = false, List<QuotationFilterType> filterTypes = null,bool isFromsales = true)
        {
            // A null list is replaced with an empty one, so the Contains checks below need no null
            // guards. With an empty list, the domain holds only the state term and any partner or
            // activity terms.
            if (filterTypes == null)
            {
                filterTypes = new List<QuotationFilterType>();
            }

            // The envelope shared by every builder here. The code below fills in only "params".
            JObject qt1 = new JObject
            {
                { "jsonrpc", "2.0" },
                { "method", "call" }
            };

            JArray args = new JArray();
            JArray Output1 = new JArray();
            // JArray.Add with a string[] adds each element separately, so Output1 is a flat list
            // of column names, not a list holding one array.
            Output1.Add(fields);
            args.Add(Output1);
            JObject dicParams = new JObject();
            dicParams.Add("fields", Output1);
            dicParams.Add("model", model);

            // The top-level domain list. Entries are appended in order, and any two adjacent terms
            // without a "|" before them are ANDed by the server.
            JArray domainSet = new JArray();
            // This state term is always the first entry. True excludes draft, sent and cancelled
            // records. False keeps only those three states.
            if (isFromsales)
            {
                JArray _OutSide = new JArray {
                    "state",
                    "not in",
                    new JArray {
                        "draft",
                        "sent",
                        "cancel"

                    }
                };
                domainSet.Add(_OutSide);
            }
            else
            {

                JArray _OutSide = new JArray {
                    "state",
                    "in",
                    new JArray {
                        "draft",
                        "sent",
                        "cancel"

                    }
                };
                domainSet.Add(_OutSide);
            }

            // A positive partnerID takes precedence: the whole activity branch is skipped even
            // when isFromActivity is true. "child_of" matches the partner and every record below
            // it in the partner hierarchy.
            if (partnerID > 0)
            {
                JArray _OutSide = new JArray {
                    "partner_id",
                    "child_of",
                    partnerID
                };
                domainSet.Add(_OutSide);

            }
            else if (isFromActivity)
            {
                // In activity mode, results are limited to records whose activities are assigned
                // to the signed-in user from Settings.UserId. Any deadline filters below are ANDed
                // with this term.
                JArray _OutSide = new JArray {
                    "activity_user_id",
                    "=",
								Settings.UserId
                };
                domainSet.Add(_OutSide);

                // Counts the chosen deadline filters so that one fewer "|" than the number of
                // terms goes in front of them. Those operators must come before the terms they
                // join. One filter needs no operator.
                int iCounter = 0;

                if (filterTypes.Contains(QuotationFilterType.TodayActivities))
                {
                    iCounter++;
                }
                if (filterTypes.Contains(QuotationFilterType.LateActivities))
                {
                    iCounter++;
                }
                if (filterTypes.Contains(QuotationFilterType.FutureActivities))
                {
                    iCounter++;
                }
                // With all three selected, the list becomes "|", "|", today, late, future. This
                // reads as today OR (late OR future), so any deadline matches as long as it is not
                // blank.
                if (iCounter == 3)
                {
                    domainSet.Add("|");
                    domainSet.Add("|");
                }
                else if (iCounter == 2)
                {
                    domainSet.Add("|");
                }


                // Each deadline term compares against the local date formatted as yyyy-MM-dd.
                // Today, late and future use =, < and > on that same string. The terms are
                // appended in the same Today, Late, Future order used for counting.
                if (filterTypes.Contains(QuotationFilterType.TodayActivities))
                {
                    JArray _Activit = new JArray {
                        "activity_ids.date_deadline",
                        "=",
						  DateTime.Now.ToString("yyyy-MM-dd")
                    };
                    domainSet.Add(_Activit);

                }
                if (filterTypes.Contains(QuotationFilterType.LateActivities))
                {
                    JArray _Activit = new JArray {
                        "activity_ids.date_deadline",
                        "<",
						 DateTime.Now.ToString("yyyy-MM-dd")
                    };
                    domainSet.Add(_Activit);
                }

                if (filterTypes.Contains(QuotationFilterType.FutureActivities))
                {
                    JArray _Activit = new JArray {
                        "activity_ids.date_deadline",
                        ">",
						 DateTime.Now.ToString("yyyy-MM-dd")
                    };
                    domainSet.Add(_Activit);
                }

            }

            // The state group is built the same way as the activity group: count the selected
            // states, prefix count minus one "|", then append the terms. The resulting OR group is
            // still ANDed with the leading isFromsales state term.
            if (filterTypes.Contains(QuotationFilterType.Quotations) || filterTypes.Contains(QuotationFilterType.QuotationSent) || filterTypes.Contains(QuotationFilterType.Sales))
            {
                int iCounter = 0;
                JArray _Outstate = new JArray {

                    "state",
                    "=",
                    "draft"
                };
                JArray _Outstate1 = new JArray {

                    "state",
                    "=",
                    "sent"
                };
                // The Sales choice matches either of two states through "in" with a nested list,
                // so it counts as one term in the OR group.
                JArray _Outstate2 = new JArray {

                    "state",
                    "in",
                    new JArray{"sale","done"}

                };
                if (filterTypes.Contains(QuotationFilterType.Quotations))
                {
                    iCounter++;
                }
                if (filterTypes.Contains(QuotationFilterType.QuotationSent))
                {
                    iCounter++;
                }
                if (filterTypes.Contains(QuotationFilterType.Sales))
                {
                    iCounter++;
                }
                // Example: Quotations and Sales selected gives a count of 2, one "|", then the
                // draft term and the sale/done term. That reads as draft OR (sale or done).
                if (iCounter == 3)
                {
                    domainSet.Add("|");
                    domainSet.Add("|");
                }
                else if (iCounter == 2)
                {
                    domainSet.Add("|");
                }

                if (filterTypes.Contains(QuotationFilterType.Quotations))
                {
                    domainSet.Add(_Outstate);
                }
                if (filterTypes.Contains(QuotationFilterType.QuotationSent))
                {
                    domainSet.Add(_Outstate1);
                }
                if (filterTypes.Contains(QuotationFilterType.Sales))
                {
                    domainSet.Add(_Outstate2);
                }
            }

            // From here on, each selected filter adds exactly one standalone term with no "|", so
            // each one further narrows the result through AND.
            if (filterTypes.Contains(QuotationFilterType.MyOrders))
            {

                JArray _Outstate8 = new JArray {

                    "user_id",
                    "=",
								Settings.UserId
};
                domainSet.Add(_Outstate8);
            }


            // Keeps records that have messages flagged as needing action.
            if (filterTypes.Contains(QuotationFilterType.UnReadMessage))
            {
                JArray _Out = new JArray {
                    "message_needaction",
                    "=",
                    true
                };
                domainSet.Add(_Out);
            }

            // Matches records where any linked activity belongs to the current user. This is
            // independent of the isFromActivity branch above and can add a second user condition
            // on activities.
            if (filterTypes.Contains(QuotationFilterType.MyActivities))
            {
                JArray myActivity = new JArray {
                    "activity_ids.user_id",
                    "=",
							Settings.UserId
};
                domainSet.Add(myActivity);
            }

            // Repeats the sale/done state test as its own ANDed term, apart from the Sales OR
            // group.
            if (filterTypes.Contains(QuotationFilterType.ConfirmedOrders))
            {
                JArray _Outstate2 = new JArray {

                    "state",
                    "in",
                    new JArray{"sale","done"}
                };
                domainSet.Add(_Outstate2);
            }

            // Filters on the type of the linked sales team through a dotted path, so only orders
            // whose team is of website type remain.
            if (filterTypes.Contains(QuotationFilterType.FromWebsite))
            {
                JArray _Outstate2 = new JArray {

                    "team_id.team_type",
                    "=",
                    "website"
                };
                domainSet.Add(_Outstate2);
            }

            // Keeps orders where the recovery email flag is false.
            if (filterTypes.Contains(QuotationFilterType.RecoveryEmailToSend))
            {
                JArray _Outstate2 = new JArray {
                    "cart_recovery_email_sent",
                    "=",
                    false
                };
                domainSet.Add(_Outstate2);
            }

			// The two invoice-status filters each add an equality term. Choosing both ANDs two
			// different values for the same field.
			if (filterTypes.Contains(QuotationFilterType.ToInvoice))
			{
				JArray jT = new JArray
				{
					"invoice_status",
					"=",
					"to invoice"
				};
				domainSet.Add(jT);
			}

			if (filterTypes.Contains(QuotationFilterType.Upselling))
			{
				JArray jT = new JArray
				{
					"invoice_status",
					"=",
					"upselling"
				};
				domainSet.Add(jT);
			}
			// params carries only model, fields and domain, with no method name. The server call
			// is decided by the route this body is posted to.
			dicParams.Add("domain", domainSet);
            qt1.Add("params", dicParams);
            return qt1.ToString();
        }
        /// <summary>
        /// CRM draft to Quotation Request Payload
        /// </summary>
        /// <param name="opportunityID"></param>
        /// <returns></returns>
        public string QuotationByPipelineRequestPayload(int opportunityID,bool isFromsales)
        {

            // Builds a search_read call for orders tied to one opportunity. The positional args
            // stay empty, and domain and fields go in kwargs. The opportunity term is added even
            // when opportunityID is 0.
            JObject qt = new JObject
            {
                { "jsonrpc", "2.0" },
                { "method", "call" }
            };
            JArray prArray = new JArray();
            JObject drr = new JObject();


            // The state term follows the same rule as in QuotationPayload: true excludes draft,
            // sent and cancel, and false keeps only them.
            JArray domainSet = new JArray();
            if (isFromsales)
            {
                JArray _OutSide = new JArray {
                    "state",
                    "not in",
                    new JArray {
                        "draft",
                        "sent",
                        "cancel"

                    }
                };
                domainSet.Add(_OutSide);
            }
            else
            {
                JArray _OutSide = new JArray {
                    "state",
                    "in",
                    new JArray {
                        "draft",
                        "sent",
                        "cancel"

                    }
                };
                domainSet.Add(_OutSide);
            }

            JArray _Outstate = new JArray {

                "opportunity_id",
                "=",
                opportunityID
            };
            domainSet.Add(_Outstate);

            drr.Add("domain", domainSet);

            /*fields*/
            JArray Output1 = new JArray();
            // The shared fields array is flattened into Output1, so kwargs.fields is a plain list
            // of names.
            Output1.Add(fields);
            drr.Add("fields", Output1);

            JObject jo = new JObject();
            // The model here is the literal "sale.order", not the model property, so changes made
            // by other builders do not affect this query.
            jo.Add("model", "sale.order");
            jo.Add("method", "search_read");
            jo.Add("args", prArray);
            jo.Add("kwargs", drr);

            qt.Add("params", jo);
            return qt.ToString();
        }

        /// <summary>
        /// Create Quotation Request
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public string CreateQuotationRequest(CreateQuotationRequest request, List<OrderLineModel> orderLines, CreateQuotationNoBranchRequest requestnoBranch,List<int> TermsAndConductionID)
        {
            // Builds a "create" call for a new order. The header values come from a serialized
            // request object, extra relation commands are added, and then one create command per
            // order line.
            JObject qt = new JObject()
            {
                { "jsonrpc", "2.0" },
                { "method", "call" }
            };
            JArray args = new JArray();
            // Configuration.IsBranchShow decides which of the two request objects is serialized
            // into the values dictionary. Keys added later with JObject.Add throw
            // ArgumentException if the serialized object already has a property with that name.
            var dicParams = Helpers.Configuration.IsBranchShow ? JObject.Parse(JsonExtension.Serialize(request)) : JObject.Parse(JsonExtension.Serialize(requestnoBranch));

            // Terms are sent only when the configuration flag is on and a list is given. An empty
            // non-null list still sends a replace command with no ids.
            if(Helpers.Configuration.IsTearmsandConduction && TermsAndConductionID != null)
            {
                JArray _TermConduction = new JArray();
                JArray _TermConductionStatement = new JArray();

                // The triple (6, false, ids) tells the server to set the relation to exactly these
                // ids. For example, ids [3, 7] become [[6, false, [3, 7]]].
                _TermConductionStatement.Add(6); 
                _TermConductionStatement.Add(false);

                JArray _SubTerCon = new JArray();
                foreach (var item in TermsAndConductionID)
                {
                    _SubTerCon.Add(item);
                }
                _TermConductionStatement.Add(_SubTerCon);
                _TermConduction.Add(_TermConductionStatement);

                dicParams.Add("terms_conditions", _TermConduction);
            }

            // Tags use the same replace triple. They are read from request even when
            // requestnoBranch was the one serialized, so request must not be null.
            JArray _TagId = new JArray();
            JArray _TagStatement = new JArray();
             
            _TagStatement.Add(6);  
            _TagStatement.Add(false);
            JArray _SubTag = new JArray();
            _SubTag.Add(request.TagIds);
            _TagStatement.Add(_SubTag);
            _TagId.Add(_TagStatement);
            dicParams.Add("tag_ids", _TagId);

            JArray fullStatement = new JArray();
            // orderLines must not be null. Each line becomes a (0, 0, values) create command. Two
            // lines give [[0, 0, {...}], [0, 0, {...}]] under order_line.
            foreach (OrderLineModel dicLines in orderLines)
            {
                JObject jOut = new JObject();
                JArray topStatement = new JArray {0,0};
                
                // Every created line gets the same sequence value, 10.
                jOut.Add("sequence", 10);
                jOut.Add("product_uom_qty", dicLines.ProductUOMQty);
                jOut.Add("price_unit", dicLines.PriceUnit);
                jOut.Add("price_unit_per_sq_ft", dicLines.PriceUnitPerSqFt);
                jOut.Add("discount", dicLines.Discount);
                jOut.Add("discount_fixed", dicLines.DiscountFixed);
                jOut.Add("product_id", dicLines.ProductId);
                jOut.Add("name", dicLines.Name);
                // These two relations are sent as false on every new line.
                jOut.Add("layout_category_id", false);
                jOut.Add("route_id", false);
                jOut.Add("product_uom", dicLines.UOMId);
                jOut.Add("product_tmpl_id",dicLines.MasterProductId);
                              
                jOut.Add("discount2", dicLines.Discount2);
                jOut.Add("product_uom_qty2", dicLines.ALTQuantity);
                jOut.Add("discount_amount", dicLines.DiscountAmount);

                JArray _Attribute = new JArray();
                JArray _AttributeState = new JArray {
                    6,
                    false
                };
                var attributes = new JArray();
                // Attribute_value_ids must not be null. Its ids are copied in order into a replace
                // triple for the line.
                for (int index = 0; index < dicLines.Attribute_value_ids.Count; index++)
                {

                    attributes.Add(dicLines.Attribute_value_ids[index]);
                }



                _AttributeState.Add(attributes);


                _Attribute.Add(_AttributeState);
                jOut.Add("attribute_value_ids", _Attribute);


                // Analytic tags are always replaced with an empty id list.
                JArray _AnalyticTag = new JArray();
                JArray _AnalyticTagState = new JArray {
                    6,
                    false
                };

                JArray _SubItem = new JArray();
                _AnalyticTagState.Add(_SubItem);
                _AnalyticTag.Add(_AnalyticTagState);
                jOut.Add("analytic_tag_ids", _AnalyticTag);
                JArray _AnalyticTax = new JArray();
                JArray _AnalyticTaxState = new JArray {
                    6,
                    false
                };

                JArray _SubTax = new JArray();

                // When TaxId is null, the line gets an empty replace list, meaning no taxes.
                // Otherwise ToArray is flattened into the id list.
                if (dicLines.TaxId != null)
                {

                    _SubTax.Add(dicLines.TaxId.ToArray());
                }
                _AnalyticTaxState.Add(_SubTax);
                _AnalyticTax.Add(_AnalyticTaxState);
                jOut.Add("tax_id", _AnalyticTax);

                topStatement.Add(jOut);
                fullStatement.Add(topStatement);

            }
            dicParams.Add("order_line", fullStatement);

            // create receives the values dictionary as its single positional argument.
            args.Add(dicParams);

            // Uses the model property, so a prior GetFiscalPositionPayload call on this instance
            // would redirect this create to that model.
            JObject dicRequest = new JObject()
            {
                { "args", args },
                { "model", model },
                { "method", "create" },
                { "kwargs", new JObject() }
            };
            qt.Add("params", dicRequest);
            return qt.ToString();
        }
        /// <summary>
        /// Update To Quotation
        /// </summary>
        /// <param name="request"></param>
        /// <param name="quotationID"></param>
        /// <param name="deleteOderlineItems"></param>
        /// <returns></returns>
        public string UpdateQuotationRequest(CreateQuotationRequest request, int quotationID, List<OrderLineModel> orderLines, List<OrderLineModel> deleteOderlineItems,CreateQuotationNoBranchRequest requesnobranch, List<int> TermsAndConductionID)
        {
            // Builds a "write" call that changes order header values and line commands for one
            // existing order.
            JObject qt = new JObject
            {
                { "jsonrpc", "2.0" },
                { "method", "call" }
            };

            JArray args = new JArray();
            // Chooses the serialized request object the same way as the create builder. The same
            // duplicate-key rule applies to the properties added later.
            var dicParams = Helpers.Configuration.IsBranchShow ? JObject.Parse(JsonExtension.Serialize(request)) : JObject.Parse(JsonExtension.Serialize(requesnobranch));

            if (Helpers.Configuration.IsTearmsandConduction && TermsAndConductionID != null)
            {
                JArray _TermConduction = new JArray();
                JArray _TermConductionStatement = new JArray();

                _TermConductionStatement.Add(6);
                _TermConductionStatement.Add(false);

                JArray _SubTerCon = new JArray();
                foreach (var item in TermsAndConductionID)
                {
                    _SubTerCon.Add(item);
                }
                _TermConductionStatement.Add(_SubTerCon);
                _TermConduction.Add(_TermConductionStatement);

                dicParams.Add("terms_conditions", _TermConduction);
            }

            // write takes the record id list first and the values second, so args ends as
            // [[quotationID], values].
            JArray idArray = new JArray();
            idArray.Add(quotationID);
            args.Add(idArray);

            /*Tags*/
            JArray _TagId = new JArray();
            JArray _TagStatement = new JArray();

            _TagStatement.Add(6);
            _TagStatement.Add(false);
            JArray _SubTag = new JArray();
            // Tag replacement dereferences request.TagIds, so request must not be null even when
            // requesnobranch supplies the header values.
            _SubTag.Add(request.TagIds);
            _TagStatement.Add(_SubTag);
            _TagId.Add(_TagStatement);
            dicParams.Add("tag_ids", _TagId);
            /*Tags - ends*/
            JArray fullStatement = new JArray();
           
            // Turns each line into a command. An added line becomes a create triple and an edited
            // line becomes an update triple carrying its values.
            foreach (OrderLineModel dicLines in orderLines)
            {
                JObject jOut = new JObject();
                JArray topStatement = new JArray();

                // This step sets IsEdited on the caller's own objects, so the change remains after
                // this method returns. Afterwards every line has IsAdded or IsEdited set to true.
                if ((!dicLines.IsEdited && !dicLines.IsAdded) || !dicLines.IsDeleted)
                {
                    dicLines.IsEdited = true;
                }

                    if (dicLines.IsEdited || dicLines.IsAdded)
                {
                    // IsAdded is checked first. A line flagged both ways is sent as a new line (0,
                    // 0, values), and only edited lines use (1, Id, values) to update the existing
                    // line by its id.
                    if (dicLines.IsAdded)
                    {
                        topStatement.Add(0);
                        topStatement.Add(0);
                    }
                    else if (dicLines.IsEdited)
                    {
                        topStatement.Add(1);
                        topStatement.Add(dicLines.Id);
                    }

                    jOut.Add("product_uom_qty", dicLines.ProductUOMQty);
                    jOut.Add("price_unit", dicLines.PriceUnit);
                    jOut.Add("price_unit_per_sq_ft", dicLines.PriceUnitPerSqFt);
                    jOut.Add("discount", dicLines.Discount);
                    jOut.Add("discount_fixed", dicLines.DiscountFixed);
                    jOut.Add("product_id", dicLines.ProductId);
                    jOut.Add("name", dicLines.Name);
                    jOut.Add("layout_category_id", false);
                    jOut.Add("route_id", false);
                    jOut.Add("product_uom", dicLines.UOMId);
                    jOut.Add("product_tmpl_id", dicLines.MasterProductId);

                
                    // Discount2 is a string. Case-insensitive "true" or "false" is sent as a JSON
                    // boolean; bool.ToString gives "True", which lowers to "true". Any other text
                    // is sent unchanged as a string. For example, "TRUE" becomes true and "5"
                    // stays "5".
                    if (dicLines.Discount2.ToLower() == true.ToString().ToLower() || dicLines.Discount2.ToLower() == false.ToString().ToLower()) 
                    {
                        jOut.Add("discount2", ((dicLines.Discount2.ToLower() == true.ToString().ToLower()) ? true : false));
                    }
                    else
                    {
                        jOut.Add("discount2", dicLines.Discount2);
                    }

                    jOut.Add("product_uom_qty2", dicLines.ALTQuantity);
                    jOut.Add("discount_amount", dicLines.DiscountAmount);

                    // Attribute ids, analytic tags and taxes are built the same way as in the
                    // create builder: attributes and taxes are replaced from the line, and
                    // analytic tags are cleared.
                    JArray _Attribute = new JArray();
                    JArray _AttributeState = new JArray();
                    _AttributeState.Add(6);
                    _AttributeState.Add(false);
                    var attributes = new JArray();

                    int iAttributes = 0;
                    for (int index = 0; index < dicLines.Attribute_value_ids.Count; index++)
                    {
                        attributes.Add(dicLines.Attribute_value_ids[iAttributes++]);
                    }

                    _AttributeState.Add(attributes);
                    _Attribute.Add(_AttributeState);
                    jOut.Add("attribute_value_ids", _Attribute);
                    JArray _AnalyticTag = new JArray();
                    JArray _AnalyticTagState = new JArray();
                    _AnalyticTagState.Add(6);
                    _AnalyticTagState.Add(false);
                    JArray _SubItem = new JArray();
                   
                    _AnalyticTagState.Add(_SubItem);
                    _AnalyticTag.Add(_AnalyticTagState);
                    jOut.Add("analytic_tag_ids", _AnalyticTag);
                    JArray _AnalyticTax = new JArray();
                    JArray _AnalyticTaxState = new JArray();
                    _AnalyticTaxState.Add(6);
                    _AnalyticTaxState.Add(false);
                    JArray _SubTax = new JArray();
                    if (dicLines.TaxId != null)
                    {

                        _SubTax.Add(dicLines.TaxId.ToArray());
                    }
                    _AnalyticTaxState.Add(_SubTax);
                    _AnalyticTax.Add(_AnalyticTaxState);
                    jOut.Add("tax_id", _AnalyticTax);
                    topStatement.Add(jOut);
                }
                else if (dicLines.IsDeleted)
                {
                    topStatement.Add(2);
                    topStatement.Add(dicLines.ProductId);
                    topStatement.Add(false);
                }
                fullStatement.Add(topStatement);

            }
            // Separately removed lines become (2, Id, false) delete commands, using each line's
            // Id.
            foreach (OrderLineModel in_Delete in deleteOderlineItems)
            {
                JArray topStatement = new JArray();
                if (in_Delete.IsDeleted)
                {
                    topStatement.Add(2);
                    topStatement.Add(in_Delete.Id);
                    topStatement.Add(false);
                }
                fullStatement.Add(topStatement);
            }
            // order_line is sent only when either list has entries. With both lists empty the key
            // is omitted, so the write does not touch lines.
            if (orderLines.Count > 0 || deleteOderlineItems.Count > 0)
            {
                dicParams.Add("order_line", fullStatement);
            }
            args.Add(dicParams);

            // Uses the model property as its target, just like create.
            JObject dicRequest = new JObject
            {
                { "args", args },
                { "model", model },
                { "method", "write" },
                { "kwargs", new JObject() }
            };
            qt.Add("params", dicRequest);
            return qt.ToString();
        }



		/// <summary>
		/// Builds a "write" that changes only tags and, per line, analytic tags and taxes. request
		/// is used only for its TagIds, and other header and line fields are not sent. Line flags
		/// are normalized the same way as in UpdateQuotationRequest, including setting IsEdited on
		/// the caller's objects.
		/// </summary>
		public string UpdateQuotationTagRequest(CreateQuotationRequest request, int quotationID, List<OrderLineModel> orderLines, List<OrderLineModel> deleteOderlineItems)
		{

		JObject qt = new JObject
		{
			{ "jsonrpc", "2.0" },
			{ "method", "call" }
		};
		JArray args = new JArray();
		// A fresh values object, so no serialized header values are included.
		JObject dicParams = new JObject();
		JArray idArray = new JArray();
			idArray.Add(quotationID);
			args.Add(idArray);

			/*Tags*/
			JArray _TagId = new JArray();
			JArray _TagStatement = new JArray();

			_TagStatement.Add(6);
			_TagStatement.Add(false);
			JArray _SubTag = new JArray();
			_SubTag.Add(request.TagIds);
			_TagStatement.Add(_SubTag);
			_TagId.Add(_TagStatement);
			dicParams.Add("tag_ids", _TagId);

			/*Tags - ends*/
			JArray fullStatement = new JArray();
			foreach (OrderLineModel dicLines in orderLines)
			{
				JObject jOut = new JObject();
				JArray topStatement = new JArray();
				if ((!dicLines.IsEdited && !dicLines.IsAdded) || !dicLines.IsDeleted)
				{
					dicLines.IsEdited = true;
				}

				if (dicLines.IsEdited || dicLines.IsAdded)
				{
					if (dicLines.IsAdded)
					{
						topStatement.Add(0);
						topStatement.Add(0);
					}
					else if (dicLines.IsEdited)
					{
						topStatement.Add(1);
						topStatement.Add(dicLines.Id);
					}
					// Edited or added lines carry only the analytic tag and tax replace commands.
					// Price, quantity and product are not sent.
					JArray _AnalyticTag = new JArray();
					JArray _AnalyticTagState = new JArray();
					_AnalyticTagState.Add(6);
					_AnalyticTagState.Add(false);
					JArray _SubItem = new JArray();
					_AnalyticTagState.Add(_SubItem);
					_AnalyticTag.Add(_AnalyticTagState);
					jOut.Add("analytic_tag_ids", _AnalyticTag);

					JArray _AnalyticTax = new JArray();
					JArray _AnalyticTaxState = new JArray();
					_AnalyticTaxState.Add(6);
					_AnalyticTaxState.Add(false);
					JArray _SubTax = new JArray();
					if (dicLines.TaxId != null)
					{

						_SubTax.Add(dicLines.TaxId.ToArray());
					}
					_AnalyticTaxState.Add(_SubTax);
					_AnalyticTax.Add(_AnalyticTaxState);
					jOut.Add("tax_id", _AnalyticTax);
					topStatement.Add(jOut);
				}
				else if (dicLines.IsDeleted)
				{
					topStatement.Add(2);
					topStatement.Add(dicLines.ProductId);
					topStatement.Add(false);
				}
					fullStatement.Add(topStatement);
			}

		// Delete commands follow the same rule as in UpdateQuotationRequest: flagged items become
		// (2, Id, false).
		foreach (OrderLineModel in_Delete in deleteOderlineItems)
		{
			JArray topStatement = new JArray();
			if (in_Delete.IsDeleted)
			{
				topStatement.Add(2);
				topStatement.Add(in_Delete.Id);
				topStatement.Add(false);
			}
			fullStatement.Add(topStatement);
		}
        // The same emptiness check applies: with no lines in either list, order_line is omitted.
        if(orderLines.Count > 0 || deleteOderlineItems.Count > 0)
        {
            dicParams.Add("order_line", fullStatement);
        }

		args.Add(dicParams);
		JObject dicRequest = new JObject
		{
			{ "args", args },
			{ "model", model },
			{ "method", "write" },
			{ "kwargs", new JObject() }
		};
		qt.Add("params", dicRequest);
		return qt.ToString();
	}

		
        /// <summary>
		/// Confirm Sale Order Type Quotation
		/// </summary>
		/// <param name="QuotationId"></param>
		/// <returns></returns>
		public string ConfirmSalePayload(int QuotationId)
        {

            // Builds a call to the order's confirm action for one record id.
            JObject qt1 = new JObject
            {
                { "jsonrpc", "2.0" },
                { "method", "call" }
            };
            // Reassigns the shared model property, so later builders on this instance also target
            // "sale.order".
            model = "sale.order";
            JArray arg = new JArray();
            JArray Output2 = new JArray();
            // The id is wrapped twice, [[QuotationId]], because the action's first positional
            // argument is the record id list.
            Output2.Add(QuotationId);
            arg.Add(Output2);
            JObject dicParams = new JObject();
            dicParams.Add("model", model);
            dicParams.Add("method", "action_confirm");
            dicParams.Add("domain_id", null);
            dicParams.Add("context_id", 1);
            dicParams.Add("args", arg);
            qt1.Add("params", dicParams);
            return qt1.ToString();
        }

        /// <summary>
        /// Cancel Sales Order Type Quotation
        /// </summary>
        /// <param name="QuotationId"></param>
        /// <returns></returns>
        public string CancelPayload(int QuotationId)
        {

            // Builds a call to the cancel action. Its shape matches ConfirmSalePayload except for
            // the method name.
            JObject qt1 = new JObject
            {
                { "jsonrpc", "2.0" },
                { "method", "call" }
            };
            // Like the confirm builder, this resets the shared model to "sale.order".
            model = "sale.order";
            JArray arg = new JArray();
            JArray Output2 = new JArray();
            Output2.Add(QuotationId);
            arg.Add(Output2);
            JObject dicParams = new JObject();
            dicParams.Add("model", model);
            dicParams.Add("method", "action_cancel");
            dicParams.Add("domain_id", null);
            dicParams.Add("context_id", 1);
            dicParams.Add("args", arg);
            qt1.Add("params", dicParams);
            return qt1.ToString();
        }

        /// <summary>
        /// Reset Sales Order To Quotation Request 
        /// </summary>
        /// <param name="QuotationId"></param>
        /// <returns></returns>
        public string SetToQuotationPayload(int QuotationId)
        {

            // Builds a call to the action that returns an order to draft. Its shape matches the
            // confirm and cancel builders.
            JObject qt1 = new JObject
            {
                { "jsonrpc", "2.0" },
                { "method", "call" }
            };
            // Also resets the shared model property.
            model = "sale.order";
            JArray arg = new JArray();
            JArray Output2 = new JArray();
            Output2.Add(QuotationId);
            arg.Add(Output2);
            JObject dicParams = new JObject();
            dicParams.Add("model", model);
            dicParams.Add("method", "action_draft");
            dicParams.Add("domain_id", null);
            dicParams.Add("context_id", 1);
            dicParams.Add("args", arg);
            qt1.Add("params", dicParams);
            return qt1.ToString();
        }
        /// <summary>
        /// Delete Request Payload
        /// </summary>
        /// <param name="refId"></param>
        /// <returns></returns>
        public string DeleteRequestPayload(int refId)
        {

            // Builds an "unlink" call that deletes one record of whatever model the model property
            // holds at call time.
            JObject qt1 = new JObject
            {
                { "jsonrpc", "2.0" },
                { "method", "call" }
            };
            JArray args = new JArray();
            JArray Output2 = new JArray();
            Output2.Add(refId);
            args.Add(Output2);
            JObject dicParams = new JObject();
            // model is not reset here. After GetFiscalPositionPayload this would address
            // "account.fiscal.position"; after the constructor or an action builder it addresses
            // "sale.order".
            dicParams.Add("model", model);
            dicParams.Add("method", "unlink");

            dicParams.Add("args", args);
            dicParams.Add("kwargs", new JObject());
            qt1.Add("params", dicParams);
            return qt1.ToString();
        }
        /// <summary>
        /// Get User Defaults
        /// </summary>
        /// <param name="userId"></param>
        /// <returns></returns>
        public string GetUserDefaultsPayload(int userId)
        {

            // Builds an onchange call that asks the server for the default values that follow from
            // setting a partner on a new order.
            JObject qt1 = new JObject
            {
                { "jsonrpc", "2.0" },
                { "method", "call" }
            };
            // The first positional argument is an empty id list, because the onchange runs on a
            // record that has not been created yet.
            JArray args = new JArray();
            JArray Output2 = new JArray();
            args.Add(Output2);

            JObject first = new JObject();
            // The userId parameter is sent as the partner_id value. Price list and payment term
            // are sent as false so the server can fill them.
            first.Add("partner_id", userId);
            first.Add("pricelist_id", false);
            first.Add("payment_term_id", false);
            args.Add(first);
            // The name of the field treated as changed, followed by the field specification
            // object.
            args.Add("partner_id");
            JObject second = new JObject();
            second.Add("partner_id", "1");
            second.Add("pricelist_id", false);
            second.Add("payment_term_id", false);
            args.Add(second);

            JObject dicParams = new JObject();
            dicParams.Add("model", "sale.order");
            dicParams.Add("method", "onchange");

            dicParams.Add("args", args);
            dicParams.Add("kwargs", new JObject());
            qt1.Add("params", dicParams);
            return qt1.ToString();
        }
        /// <summary>
        /// Select UOM - Search Action
        /// </summary>
        /// <param name="product_uom"></param>
        /// <returns></returns>
        public string GetUOMPayload(List<List<object>> product_uom)
        {

            // Builds a name_search on units of measure, limited to one category.
            JObject qt1 = new JObject
            {
                { "jsonrpc", "2.0" },
                { "method", "call" }
            };
            JArray args = new JArray();
            // The category id is the last element of the first inner list, so product_uom needs at
            // least one inner list. For example, [[5, "Units", 2]] gives category 2.
            var last = product_uom.FirstOrDefault().LastOrDefault();

            JArray arrCatID = new JArray();
            arrCatID.Add("category_id");
            arrCatID.Add("=");
            arrCatID.Add(last);



            args.Add(arrCatID);
            JObject second = new JObject();
            second.Add("args", args);

            JObject dicParams = new JObject();
            dicParams.Add("model", "product.uom");
            dicParams.Add("method", "name_search");

            // The positional args are an empty object. The category domain goes in kwargs under
            // "args" as a one-term list.
            dicParams.Add("args", new JObject());
            dicParams.Add("kwargs", second);
            qt1.Add("params", dicParams);
            return qt1.ToString();
        }
        /// <summary>
        /// Warehouse request payload
        /// </summary>
        /// <returns></returns>
        public string WarehouseRequestPayload(List<int> SelectedBranchID)
        {
            // Builds a name_search on warehouses that returns at most 8 matches.
            JObject jOut = new JObject();
            jOut.Add("jsonrpc", "2.0");
            jOut.Add("method", "call");

            JObject jMethod = new JObject();
            jMethod.Add("model", "stock.warehouse");
            jMethod.Add("method", "name_search");

            JObject jArguments = new JObject();
            // An empty name with "ilike" matches every name, so only the limit and the optional
            // domain narrow the result.
            jArguments.Add("operator", "ilike");
            jArguments.Add("limit", 8);
            jArguments.Add("name", "");

            // With a null or empty branch list no domain is sent. Otherwise the domain is [["id",
            // "in", [ids]]]; for example, [4, 9] gives [["id", "in", [4, 9]]].
            if (SelectedBranchID != null && SelectedBranchID.Count > 0)
            {
                JArray full = new JArray();
                JArray itemArray = new JArray
                {
                    "id",
                    "in"

                };
                JArray _Id = new JArray();
                foreach (var item in SelectedBranchID)
                {
                    _Id.Add(item);
                }
                itemArray.Add(_Id);
                full.Add(itemArray);

                jArguments.Add("args", full);
            }

            jMethod.Add("args", new JArray());
            jMethod.Add("kwargs", jArguments);


            jOut.Add("params", jMethod);

            return jOut.ToString();
        }
        /// <summary>
        /// Fiscal Position Request
        /// </summary>
        /// <returns></returns>
        public string GetFiscalPositionPayload()
        {

            // Builds a name_search for fiscal positions with no name text and no domain, limited
            // to 8 results.
            JObject qt1 = new JObject
            {
                { "jsonrpc", "2.0" },
                { "method", "call" }
            };
            // Leaves the shared model set to "account.fiscal.position". Builders that read model
            // afterwards will target that model until something resets it.
            model = "account.fiscal.position";

            JArray args = new JArray();
            JObject argObj = new JObject();
            argObj.Add("operator", "ilike");
            argObj.Add("limit", 8);

            JObject dicParams = new JObject();
            dicParams.Add("model", model);
            dicParams.Add("method", "name_search");
            dicParams.Add("args", args);
            dicParams.Add("kwargs", argObj);
            qt1.Add("params", dicParams);
            return qt1.ToString();
        }

        /// <summary>
        /// Branch request payload
        /// </summary>
        /// <returns></returns>
        public string BranchRequestPayload(List<int> branch_id)
        {
            // Builds a name_search on branches, limited to the given ids and to 8 results.
            JObject branch = new JObject();
            branch.Add("jsonrpc", "2.0");
            branch.Add("method", "call");

            JObject method = new JObject();
            method.Add("model", "res.branch");
            method.Add("method", "name_search");

            method.Add("args", new JArray());

            JObject kwargs = new JObject();

            // Unlike the warehouse builder, the id domain is always added. branch_id must not be
            // null, and an empty list gives an "id in []" term.
            JArray full = new JArray();
            JArray itemArray = new JArray
            {
                    "id",
                    "in"

            };
            JArray _Id = new JArray();
            foreach (var item in branch_id)
            {
                _Id.Add(item);
            }
            itemArray.Add(_Id);
            full.Add(itemArray);

            kwargs.Add("args", full);

            kwargs.Add("operator", "ilike");
            kwargs.Add("limit", 8);
            kwargs.Add("name", "");

            method.Add("kwargs", kwargs);

            branch.Add("params", method);

            return branch.ToString();
        }
        /// <summary>
        /// Branch Onchange request payload
        /// </summary>
        /// <param name="BranchId"></param>
        /// <returns></returns>
        public string OnchangeBranchRequestPayload(int BranchId)
        {
            // Builds an onchange call for a new order after a branch is chosen, so the server can
            // return dependent values.
            JObject jOut = new JObject
            {
                { "jsonrpc", "2.0" },
                { "method", "call" }
            };

            JObject jMethod = new JObject();
            jMethod.Add("model", "sale.order");
            jMethod.Add("method", "onchange");

            // Positional args follow the onchange order: empty id list, current values, changed
            // field name, field specification.
            JArray jArgs = new JArray();
            jArgs.Add(new JArray());

            JObject jBracnh = new JObject();
            jBracnh.Add("company_id", 1);
            jBracnh.Add("branch_id", BranchId);

            jArgs.Add(jBracnh);
            jArgs.Add("branch_id");

            // The specification lists branch_id and warehouse_id, so both fields are part of the
            // onchange response.
            JObject jLast = new JObject();
            jLast.Add("branch_id", "1");
            jLast.Add("warehouse_id", "1");

            jArgs.Add(jLast);
            jMethod.Add("args", jArgs);
            jMethod.Add("kwargs", new JObject());
            jOut.Add("params", jMethod);

            return jOut.ToString();
        }
        /// <summary>
        /// Branch Onchange request list payload
        /// </summary>
        /// <returns></returns>
        public string OnchangeBranchIDsListRequestPayload()
        {
            // Builds an onchange call with only company_id in the values. It names two changed
            // fields at once instead of one.
            JObject jOut = new JObject
            {
                { "jsonrpc", "2.0" },
                { "method", "call" }
            };

            JObject jMethod = new JObject();
            jMethod.Add("model", "sale.order");
            jMethod.Add("method", "onchange");

            JArray jArgs = new JArray();
            jArgs.Add(new JArray());

            JObject jBracnh = new JObject();
            jBracnh.Add("company_id", 1);

            jArgs.Add(jBracnh);

            // The changed-field argument is a list here, not the single string used by
            // OnchangeBranchRequestPayload.
            JArray branchItem = new JArray {
             "branch_id",
             "company_id"
             };
            jArgs.Add(branchItem);

            JObject jLast = new JObject();
            jLast.Add("branch_id", "1");
            jLast.Add("company_id", "1");

            jArgs.Add(jLast);
            jMethod.Add("args", jArgs);
            jMethod.Add("kwargs", new JObject());
            jOut.Add("params", jMethod);

            return jOut.ToString();
        }

		/// <summary>
		///Search Payload
		/// </summary>
		/// <returns></returns>
		public string SearchPayload(List<QuotationFilterType> filterTypes, int opportunityID = 0, bool isFromsales = true)
        {

            // Builds the search query for the orders list. It is close to QuotationPayload but has
            // an opportunity term and no partner term, and the activity filters apply without an
            // activity flag. filterTypes is not null-checked here, so the caller must pass a list.
            JObject qt1 = new JObject
            {
                { "jsonrpc", "2.0" },
                { "method", "call" }
            };
            JArray domains = new JArray();

            // The leading state term follows the same isFromsales rule as the other list builders.
            if (isFromsales)
            {
                JArray _OutSide = new JArray {
                    "state",
                    "not in",
                    new JArray {
                        "draft",
                        "sent",
                        "cancel"

                    }
                };
                domains.Add(_OutSide);
            }
            else
            {
                JArray _OutSide = new JArray {
                    "state",
                    "in",
                    new JArray {
                        "draft",
                        "sent",
                        "cancel"

                    }
                };
                domains.Add(_OutSide);
            }

            // The opportunity term is added only for a positive id, unlike
            // QuotationByPipelineRequestPayload, which always adds it.
            if (opportunityID > 0)
            {
                JArray _Outstate = new JArray {

                    "opportunity_id",
                    "=",
                    opportunityID
                };
                domains.Add(_Outstate);
            }
            // MyOrders comes before the state group here. Its position does not change the result,
            // since standalone terms are ANDed.
            if (filterTypes.Contains(QuotationFilterType.MyOrders))
            {
                JArray _Outstate8 = new JArray {

                    "user_id",
                    "=",
								Settings.UserId
};
                domains.Add(_Outstate8);
            }

            // The state OR group works as in QuotationPayload: one fewer "|" than selected states,
            // placed before the terms.
            if (filterTypes.Contains(QuotationFilterType.Quotations) || filterTypes.Contains(QuotationFilterType.QuotationSent) || filterTypes.Contains(QuotationFilterType.Sales))
            {
                int iOrCount = 0;

                JArray _Outstate = new JArray {

                    "state",
                    "=",
                    "draft"
                };
                JArray _Outstate1 = new JArray {

                    "state",
                    "=",
                    "sent"
                };
                JArray _Outstate2 = new JArray {

                    "state",
                    "in",
                    new JArray{"sale","done"}


                };

                if (filterTypes.Contains(QuotationFilterType.Quotations))
                {
                    iOrCount++;
                }
                if (filterTypes.Contains(QuotationFilterType.QuotationSent))
                {
                    iOrCount++;
                }
                if (filterTypes.Contains(QuotationFilterType.Sales))
                {
                    iOrCount++;
                }

                if (iOrCount == 3)
                {
                    domains.Add("|");
                    domains.Add("|");
                }
                else if (iOrCount == 2)
                {
                    domains.Add("|");
                }

                if (filterTypes.Contains(QuotationFilterType.Quotations))
                {

                    domains.Add(_Outstate);
                }
                if (filterTypes.Contains(QuotationFilterType.QuotationSent))
                {

                    domains.Add(_Outstate1);
                }
                if (filterTypes.Contains(QuotationFilterType.Sales))
                {

                    domains.Add(_Outstate2);
                }
            }


            if (filterTypes.Contains(QuotationFilterType.UnReadMessage))
            {
                JArray _Out = new JArray {
                    "message_needaction",
                    "=",
                    true
                };
                domains.Add(_Out);
            }

            if (filterTypes.Contains(QuotationFilterType.MyActivities))
            {
                JArray myActivity = new JArray {
                    "activity_ids.user_id",
                    "=",
							Settings.UserId
};
                domains.Add(myActivity);
            }


            // The deadline group is built whenever any of the three deadline filters is chosen,
            // with no requirement on user or partner. It is ANDed with the other terms.
            if (filterTypes.Contains(QuotationFilterType.LateActivities) || filterTypes.Contains(QuotationFilterType.TodayActivities) || filterTypes.Contains(QuotationFilterType.FutureActivities))
            {
                JArray _yesterday = new JArray {
                     "activity_ids.date_deadline",
                     "<",
                      DateTime.Now.ToString("yyyy-MM-dd")
                    };
                JArray _today = new JArray {
                     "activity_ids.date_deadline",
                     "=",
							  DateTime.Now.ToString("yyyy-MM-dd")
                    };
                JArray _tomorrow = new JArray {
                     "activity_ids.date_deadline",
                     ">",
							  DateTime.Now.ToString("yyyy-MM-dd")
                    };

                // Example: Late and Future give a count of 2, one "|", then the before-today and
                // after-today terms. Only records whose deadline is not today's date match.
                int iActCount = 0;

                if (filterTypes.Contains(QuotationFilterType.LateActivities))
                {
                    iActCount++;
                }
                if (filterTypes.Contains(QuotationFilterType.TodayActivities))
                {
                    iActCount++;
                }
                if (filterTypes.Contains(QuotationFilterType.FutureActivities))
                {
                    iActCount++;
                }
                if (iActCount == 3)
                {
                    domains.Add("|");
                    domains.Add("|");
                }
                else if (iActCount == 2)
                {
                    domains.Add("|");
                }

                // Terms are appended Late, Today, Future. This order differs from
                // QuotationPayload, but it does not change an OR group's result.
                if (filterTypes.Contains(QuotationFilterType.LateActivities))
                {
                    domains.Add(_yesterday);
                }
                if (filterTypes.Contains(QuotationFilterType.TodayActivities))
                {
                    domains.Add(_today);
                }
                if (filterTypes.Contains(QuotationFilterType.FutureActivities))
                {
                    domains.Add(_tomorrow);
                }
            }

            // Each filter from here on adds one ANDed term, matching the tail of QuotationPayload.
            if (filterTypes.Contains(QuotationFilterType.ConfirmedOrders))
            {
                JArray _Outstate2 = new JArray {

                    "state",
                    "in",
                    new JArray{"sale","done"}
                };
                domains.Add(_Outstate2);
            }

            if (filterTypes.Contains(QuotationFilterType.FromWebsite))
            {
                JArray _Outstate2 = new JArray {

                    "team_id.team_type",
                    "=",
                    "website"
                };
                domains.Add(_Outstate2);
            }

            if (filterTypes.Contains(QuotationFilterType.RecoveryEmailToSend))
            {
                JArray _Outstate2 = new JArray {
                    "cart_recovery_email_sent",
                    "=",
                    false
                };
                domains.Add(_Outstate2);
            }

			if (filterTypes.Contains(QuotationFilterType.ToInvoice))
			{
				JArray jT = new JArray
				{
					"invoice_status",
					"=",
					"to invoice"
				};
				domains.Add(jT);
			}

			if (filterTypes.Contains(QuotationFilterType.Upselling))
			{
				JArray jT = new JArray
				{
					"invoice_status",
					"=",
					"upselling"
				};
				domains.Add(jT);
			}

			// The shared fields array is flattened into a plain list of names for the request.
			JArray fullArray = new JArray();
            fullArray.Add(fields);

            // Like QuotationPayload, params carries model, domain and fields with no method name.
            JObject y = new JObject();
            y.Add("model", model);
            y.Add("domain", domains);
            y.Add("fields", fullArray);
            qt1.Add("params", y);
            return qt1.ToString();
        }

        /// <summary>
        /// CRM Group By Stage Payload
        /// </summary>
        /// <param name="strGroupByType"></param>
        /// <param name="_lstquotationFilters"></param>
        /// <returns></returns>
        public string QuotationGroupByStagesPayload(string strGroupByType, List<QuotationFilterType> _lstquotationFilters)
        {

            // Builds a read_group call that counts orders per value of one grouping field. Unlike
            // the other list builders, all chosen filters are ORed and no leading state term is
            // added.
            JObject qt1 = new JObject();
            qt1.Add("jsonrpc", "2.0");
            qt1.Add("method", "call");
            JObject args = new JObject();
            // read_group gets empty positional args. Domain, fields and grouping all travel in
            // kwargs.
            args.Add("args", new JArray());
            args.Add("model", "sale.order");
            args.Add("method", "read_group");
            JObject y = new JObject();
            // Each selected filter appends one term in turn, reusing the ActiveArray variable but
            // always with a new array. ToInvoice and Upselling are not handled here.
            JArray domains = new JArray();

            // One "|" per added term after the first is placed in front of the terms once they
            // are collected, so all chosen filters are ORed. For example, [A, B, C] becomes
            // A OR B OR C.
            JArray ActiveArray = new JArray();
            if (_lstquotationFilters.Contains(QuotationFilterType.MyOrders))
            {
                ActiveArray = new JArray();
                ActiveArray.Add("user_id");
                ActiveArray.Add("=");
                ActiveArray.Add(GarteVel.Helpers.Settings.UserId);
                domains.Add(ActiveArray);
            }

            if (_lstquotationFilters.Contains(QuotationFilterType.Quotations))
            {
                ActiveArray = new JArray();
                ActiveArray.Add("state");
                ActiveArray.Add("=");
                ActiveArray.Add("draft");
                domains.Add(ActiveArray);
            }
            if (_lstquotationFilters.Contains(QuotationFilterType.QuotationSent))
            {
                ActiveArray = new JArray();
                ActiveArray.Add("state");
                ActiveArray.Add("=");
                ActiveArray.Add("sent");
                domains.Add(ActiveArray);
            }
            if (_lstquotationFilters.Contains(QuotationFilterType.Sales))
            {
                ActiveArray = new JArray();
                ActiveArray.Add("state");
                ActiveArray.Add("in");
                JArray arr = new JArray();
                arr.Add("sale");
                arr.Add("done");
                ActiveArray.Add(arr);
                domains.Add(ActiveArray);
            }

            if (_lstquotationFilters.Contains(QuotationFilterType.UnReadMessage))
            {
                ActiveArray = new JArray();
                ActiveArray.Add("message_needaction");
                ActiveArray.Add("=");
                ActiveArray.Add(true);
                domains.Add(ActiveArray);
            }
            if (_lstquotationFilters.Contains(QuotationFilterType.MyActivities))
            {
                ActiveArray = new JArray();
                ActiveArray.Add("activity_ids.user_id");
                ActiveArray.Add("=");
                ActiveArray.Add(GarteVel.Helpers.Settings.UserId);
                domains.Add(ActiveArray);
            }
            if (_lstquotationFilters.Contains(QuotationFilterType.LateActivities))
            {
                ActiveArray = new JArray();
                ActiveArray.Add("activity_ids.date_deadline");
                ActiveArray.Add("<");
                ActiveArray.Add(DateTime.Now.ToString("yyyy-MM-dd"));
                domains.Add(ActiveArray);
            }
            if (_lstquotationFilters.Contains(QuotationFilterType.TodayActivities))
            {
                ActiveArray = new JArray();
                ActiveArray.Add("activity_ids.date_deadline");
                ActiveArray.Add("=");
                ActiveArray.Add(DateTime.Now.ToString("yyyy-MM-dd"));
                domains.Add(ActiveArray);
            }
            if (_lstquotationFilters.Contains(QuotationFilterType.FutureActivities))
            {
                ActiveArray = new JArray();
                ActiveArray.Add("activity_ids.date_deadline");
                ActiveArray.Add(">");
                ActiveArray.Add(DateTime.Now.ToString("yyyy-MM-dd"));
                domains.Add(ActiveArray);
            }
            if (_lstquotationFilters.Contains(QuotationFilterType.ConfirmedOrders))
            {
                ActiveArray = new JArray();
                ActiveArray.Add("state");
                ActiveArray.Add("in");
                JArray arr = new JArray();
                arr.Add("sale");
                arr.Add("done");
                ActiveArray.Add(arr);
                domains.Add(ActiveArray);
            }
            if (_lstquotationFilters.Contains(QuotationFilterType.FromWebsite))
            {
                ActiveArray = new JArray();
                ActiveArray.Add("team_id.team_type");
                ActiveArray.Add("=");
                ActiveArray.Add("website");
                domains.Add(ActiveArray);
            }

            if (_lstquotationFilters.Contains(QuotationFilterType.RecoveryEmailToSend))
            {
                ActiveArray = new JArray();
                ActiveArray.Add("cart_recovery_email_sent");
                ActiveArray.Add("=");
                ActiveArray.Add(false);
                domains.Add(ActiveArray);
            }

            // The term count is taken before the loop, so inserting at index 0 cannot change how
            // many times it runs. Three terms give two inserts; zero or one term gives none. An
            // empty domain matches every record.
            int iTermCount = domains.Count;
            for (int i = 1; i < iTermCount; i++) { domains.Insert(0, "|"); }

			y.Add("domain", domains);

            // This local array hides the fields property, so grouped queries read only these three
            // columns and not the constructor's list.
            JArray fields = new JArray(new object[] { "user_id", "partner_id", "date_order" });
            y.Add("fields", fields);

            // Only one grouping field is sent, taken as given from strGroupByType.
            JArray groupBY = new JArray();
            groupBY.Add(strGroupByType);

            y.Add("groupby", groupBY);
            y.Add("orderby", "");
            // lazy true groups by the first groupby field only, so each group row covers one value
            // of strGroupByType.
            y.Add("lazy", true);
            args.Add("kwargs", y);

            qt1.Add("params", args);
            return qt1.ToString();

        }


    }
}
