/*
 * Supplies the pages of a pager for LeadOpportunityActivity, one page for each string in
 * _leadsOpportunityDictionary. Every page is a new PipeLineFragment built from the same activity
 * and opportunity list.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.App;
using Android.Support.V4.View;
using Android.Util;
using Android.Views;
using Android.Widget;
using Android.Support.Design.Widget;
using GarteVel.Droid.Activity.CRM;
using GarteVel.Droid.Fragments.CRM;
using GarteVel.Models;

namespace GarteVel.Droid.Adapter
{
    /// <summary>
    /// Used to display tabs.
    /// </summary>
    public class PipeLineTabAdapter : FragmentStatePagerAdapter
    {
        LeadOpportunityActivity _leadOpportunityActivity;
        /// <summary>
        /// Only its Count is used; the strings are not read here.
        /// </summary>
        List<string> _leadsOpportunityDictionary;
        List<OpportunityModel> _opportunityModels;

        public PipeLineTabAdapter(Android.Support.V4.App.FragmentManager fm, LeadOpportunityActivity leadOpportunityActivity, List<string> leadsOpportunityDictionary, List<OpportunityModel> opportunityModels) : base(fm)
        {
            _leadOpportunityActivity = leadOpportunityActivity;
            _leadsOpportunityDictionary = leadsOpportunityDictionary;
            _opportunityModels = opportunityModels;
        }

        public override int Count
        {
            get
            {
                return _leadsOpportunityDictionary.Count;
            }
        }

        /// <summary>
        /// Called by the state pager whenever a page must be created; the position is ignored, so
        /// every page receives the same _opportunityModels.
        /// </summary>
        public override Android.Support.V4.App.Fragment GetItem(int position)
        {
            // Fallback page: if the PipeLineFragment constructor throws, the exception is logged
            // and this empty Fragment is shown instead.
            Android.Support.V4.App.Fragment fragment = new Android.Support.V4.App.Fragment();
            try
            {
                fragment = new PipeLineFragment(_leadOpportunityActivity, _opportunityModels);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
            return fragment;
        }
    }
}
