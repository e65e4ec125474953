/*
 * Supplies the lead screen's pager with one page per header string. Each page is a LeadFragment
 * built from the same LeadsActivity and lead list. FragmentStatePagerAdapter calls GetItem
 * whenever a page has to be created, so fragments are built again as the user returns to pages.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.Support.V4.View;
using Android.Views;
using Android.Widget;
using Android.Support.Design.Widget;
using Android.Support.V7.Widget;
using Android.Support.V4.App;
using GarteVel.Droid.Activity;
using GarteVel.Helpers;
using GarteVel.Models;
using GarteVel.Droid.Fragments;
using GarteVel.LocalizeStrings;

namespace GarteVel.Droid.Adapter
{
    public class LeadTabAdapter : FragmentStatePagerAdapter
    {
        List<LeadModel> _lstLeadModels;
        List<string> _lstHeader;
        LeadsActivity _leadActivity;

        public LeadTabAdapter(FragmentManager fm, LeadsActivity leadActivity, List<string> lstHeader, List<LeadModel> lstLeadModels) : base(fm)
        {
            _leadActivity = leadActivity;
            _lstLeadModels = lstLeadModels;
            _lstHeader = lstHeader;
        }

        /// <summary>
        /// The page count follows the headers, not the number of leads.
        /// </summary>
        public override int Count
        {
            get
            {
                return _lstHeader.Count;
            }
        }

        /// <summary>
        /// Position is not passed on, so every page gets an equivalent fragment over the full lead
        /// list. If construction throws, a blank Fragment is returned instead.
        /// </summary>
        public override Android.Support.V4.App.Fragment GetItem(int position)
        {
            Android.Support.V4.App.Fragment frg = new Android.Support.V4.App.Fragment();
            try
            {
                frg = new LeadFragment(_leadActivity, _lstLeadModels);
            }
            catch (System.Exception ex)
            {
                ex.LogException();
            }
            return frg;
        }
    }
}
