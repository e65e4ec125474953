/*
 * Fills the follower dialog's ListView in one of two modes chosen by _isSearch. In follower mode
 * it shows the invoice's current followers (InvoiceFollowerModel) with name, email, an avatar or
 * an initial, and a cancel icon that unfollows. In search mode it shows user search results
 * (UserSearchModel) as a name and initial, and tapping a row follows that user. Each mode has its
 * own constructor and update method that set the matching list. Row positions are kept in view
 * tags so that shared click handlers can find their item, and the handlers call the view model of
 * the hosting InvoiceDetailActivity.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Support.V4.Content;
using Android.Views;
using Android.Widget;
using GarteVel.Droid.Activity.Invoice;
using GarteVel.Droid.Fragments.Invoice;
using GarteVel.Models;

namespace GarteVel.Droid.Adapter.Invoice
{
    using Activity = Android.App.Activity;
    public class InvoicesFollowerDialogAdapter : BaseAdapter<InvoiceFollowerModel>
    {
        Activity _context;
        List<InvoiceFollowerModel> _lstInvoiceFollow;
        List<UserSearchModel> _lstInvoiceSearchFollower;
        /// <summary>
        /// Chooses which list Count and GetView read and whether a row tap does anything; the list
        /// for the active mode must be non-null.
        /// </summary>
        bool _isSearch;
        /// <summary>
        /// Set by GetView to the current row's model just before the row is filled; only valid for
        /// that call.
        /// </summary>
        private UserSearchModel userSearch;
        private InvoiceFollowerModel invoiceFollower;
        InvoicesFollowerDialogFragment _invoicesFollowerDialogFragment;
        int _invoiceId = 0;
        /// <summary>
        /// Shared by both click handlers; each handler sets it from the sender's tag before using
        /// it.
        /// </summary>
        int pos;
        /// <summary>
        /// The invoice's current followers, checked in search mode so that an already-following
        /// user is not followed twice.
        /// </summary>
        List<InvoiceFollowerModel> _lstSearchInvoiceFollow;

        public InvoicesFollowerDialogAdapter(Activity context, List<InvoiceFollowerModel> lstInvoiceFollow, bool isSearch = false, InvoicesFollowerDialogFragment invoicesFollowerDialogFragment = null, int invoiceId = 0)
        {
            _context = context;
            _lstInvoiceFollow = lstInvoiceFollow;
            _isSearch = isSearch;
            _invoicesFollowerDialogFragment = invoicesFollowerDialogFragment;
            _invoiceId = invoiceId;
        }

        /// <summary>
        /// Search-mode constructor; it leaves the follower list null, so the indexer returns null
        /// in this mode.
        /// </summary>
        public InvoicesFollowerDialogAdapter(Activity context, List<UserSearchModel> lstInvoiceSearchFollower, bool isSearch, InvoicesFollowerDialogFragment invoicesFollowerDialogFragment = null, int invoiceId = 0, List<InvoiceFollowerModel> lstSearchInvoiceFollow = null)
        {
            _context = context;
            _lstInvoiceSearchFollower = lstInvoiceSearchFollower;
            _isSearch = isSearch;
            _invoicesFollowerDialogFragment = invoicesFollowerDialogFragment;
            _invoiceId = invoiceId;
            _lstSearchInvoiceFollow = lstSearchInvoiceFollow;
        }

        /// <summary>
        /// Reads only the follower list, whatever the mode; it returns null when that list was
        /// never set.
        /// </summary>
        public override InvoiceFollowerModel this[int position]
        {
            get
            {
                if (_lstInvoiceFollow != null)
                {
                    return _lstInvoiceFollow[position];
                }

                return null;
            }
        }

        public override int Count
        {
            get
            {
                if (!_isSearch)
                {
                    return _lstInvoiceFollow.Count;
                }
                // In search mode the row count comes from the search results, not from the
                // follower list.
                return _lstInvoiceSearchFollower.Count;
            }
        }

        public override long GetItemId(int position)
        {
            // The position is used as the row id, so ids are not stable across list changes.
            return position;
        }

        /// <summary>
        /// With isSearch left at its default of false this switches to follower mode; the search
        /// list and the existing-followers list are kept as they were.
        /// </summary>
        public void UpdateItem(List<InvoiceFollowerModel> lstInvoiceFollow, bool isSearch = false, InvoicesFollowerDialogFragment invoicesFollowerDialogFragment = null, int invoiceId = 0)
        {
            try
            {
                _lstInvoiceFollow = lstInvoiceFollow;
                _isSearch = isSearch;
                _invoicesFollowerDialogFragment = invoicesFollowerDialogFragment;
                _invoiceId = invoiceId;
                NotifyDataSetChanged();
            }
            catch (Exception e)
            {
                e.LogException();
            }
        }

        public void UpdateItemSearch(List<UserSearchModel> lstInvoiceSearchFollower, bool isSearch, InvoicesFollowerDialogFragment invoicesFollowerDialogFragment = null, int invoiceId = 0, List<InvoiceFollowerModel> lstSearchInvoiceFollow = null)
        {
            try
            {
                _lstInvoiceSearchFollower = lstInvoiceSearchFollower;
                _isSearch = isSearch;
                _invoicesFollowerDialogFragment = invoicesFollowerDialogFragment;
                _invoiceId = invoiceId;
                _lstSearchInvoiceFollow = lstSearchInvoiceFollow;
                NotifyDataSetChanged();
            }
            catch (Exception e)
            {
                e.LogException();
            }
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            // Read before the try block, so an index outside the active list throws out of GetView
            // instead of being logged.
            if (_isSearch)
            {
                userSearch = _lstInvoiceSearchFollower[position];
            }
            else
            {
                invoiceFollower = _lstInvoiceFollow[position];
            }
            View view = convertView;

            InvoicesFolloweDailogViewHolder holder = null;
            try
            {
                // A recycled view keeps its holder in Tag; a missing holder or a foreign Tag makes
                // a fresh row.
                if (view != null)
                    holder = view.Tag as InvoicesFolloweDailogViewHolder;

                if (holder == null)
                {
                    holder = new InvoicesFolloweDailogViewHolder();

                    view =
                        LayoutInflater.From(_context).Inflate(Resource.Layout.row_invoice_followers_dialog, null);

                    holder.txtLogo = view.FindViewById<TextView>(Resource.Id.txtLogo);
                    holder.imgUserIcon = view.FindViewById<ImageView>(Resource.Id.imgUserIcon);
                    holder.imgCancel = view.FindViewById<ImageView>(Resource.Id.imgCancel);
                    holder.lnrMain = view.FindViewById<LinearLayout>(Resource.Id.lnrMain);

                    holder.txtFollowerName = view.FindViewById<TextView>(Resource.Id.txtFollowerName);
                    holder.txtFollowerEmail = view.FindViewById<TextView>(Resource.Id.txtFollowerEmail);
                    holder.txtFollowerName.SetTypeface(FontFactory.GetRobotoMedium(_context), TypefaceStyle.Normal);
                    holder.txtFollowerEmail.SetTypeface(FontFactory.GetRobotoRegular(_context), TypefaceStyle.Normal);
                    holder.txtLogo.SetTypeface(FontFactory.GetRobotoRegular(_context), TypefaceStyle.Normal);
                    // Removing before adding keeps a single subscription. Handlers are attached
                    // only when the holder is created, and they find their row through the tags
                    // set below.
                    holder.imgCancel.Click -= ImgCancel_Click;
                    holder.imgCancel.Click += ImgCancel_Click;
                    holder.lnrMain.Click -= LnrMain_Click;
                    holder.lnrMain.Click += LnrMain_Click;
                    view.Tag = holder;
                }
                // Re-tagged on every call, so a recycled view's buttons point at the position it
                // shows now, not the one it was built for.
                holder.imgCancel.Tag = position;
                holder.lnrMain.Tag = position;
                if (_isSearch)
                {
                    holder.imgCancel.Visibility = ViewStates.Gone;
                    holder.imgUserIcon.Visibility = ViewStates.Gone;
                    holder.txtLogo.Visibility = ViewStates.Visible;
                    holder.txtFollowerName.Text = userSearch.Name;
                    holder.txtFollowerEmail.Visibility = ViewStates.Gone;
                    // The initial is the name's first character, for example "Sam" gives "S"; an
                    // empty name throws here and the rest of the row stays stale.
                    holder.txtLogo.Text = userSearch.Name.Substring(0, 1);
                }
                else
                {
                    holder.imgCancel.Visibility = ViewStates.Visible;
                    holder.txtFollowerName.Text = invoiceFollower.Name;
                    holder.txtFollowerEmail.Text = invoiceFollower.Email;
                    if (!string.IsNullOrEmpty(invoiceFollower.ImageUrl))
                    {
                        // The remote image is loaded with the default user drawable as its
                        // fallback and is shown in place of the initial.
                        Utils.SetRemoteImage(
                            holder.imgUserIcon, invoiceFollower.ImageUrl, true, false,
                            ContextCompat.GetDrawable(_context, Resource.Drawable.default_user));

                        holder.imgUserIcon.Visibility = ViewStates.Visible;
                        holder.txtLogo.Visibility = ViewStates.Gone;
                    }
                    else
                    {
                        holder.imgUserIcon.Visibility = ViewStates.Gone;
                        holder.txtLogo.Visibility = ViewStates.Visible;
                        holder.txtLogo.Text = invoiceFollower.Name.Substring(0, 1);
                    }
                }
            }
            catch (Exception e)
            {
                e.LogException();
            }
            return view;
        }

        /// <summary>
        /// Only acts in search mode and only when the network is available. A tapped user who is
        /// not yet a follower is followed through the view model and then added to the fragment;
        /// one who already follows just makes the fragment refresh.
        /// </summary>
        async void LnrMain_Click(object sender, EventArgs e)
        {
            try
            {
                if (_isSearch)
                {
                    pos = (int)(sender as LinearLayout).Tag;

                    if (Utils.IsNetworkAvailable)
                    {
                        // Matches the tapped result's Id against each current follower's UserId; a
                        // null existing-followers list makes Where throw, and the catch logs it.
                        List<InvoiceFollowerModel> filteredList = _lstSearchInvoiceFollow.Where(x => x.UserId.Equals(_lstInvoiceSearchFollower[pos].Id)).ToList();

                        if (filteredList.Count == 0)
                        {
                            UserSearchModel tappedUser = _lstInvoiceSearchFollower[pos];
                            // Works only when the context is an InvoiceDetailActivity; any other
                            // activity gives null and the resulting exception is logged.
                            bool ifFollowsuccessful = await (_context as InvoiceDetailActivity)._viewModel.FollowInvoiceAsync(tappedUser.Id);
                            if (ifFollowsuccessful)
                            {
                                _invoicesFollowerDialogFragment.AddFollower(tappedUser);
                            }

                        }
                        else
                        {
                            _invoicesFollowerDialogFragment.RefreshData();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Unfollows the tapped follower through the view model when online, and removes them from
        /// the list only after the call reports success.
        /// </summary>
        async void ImgCancel_Click(object sender, EventArgs e)
        {
            try
            {
                pos = (int)(sender as ImageView).Tag;

                if (Utils.IsNetworkAvailable)
                {
                    InvoiceFollowerModel follower = _lstInvoiceFollow[pos];
                    bool success = await (_context as InvoiceDetailActivity)._viewModel.UnFollowInvoiceAsync(follower.UserId);
                    if (success)
                    {
                        // Removed by reference and then redrawn, so the remaining rows are tagged
                        // again with their new positions.
                        _lstInvoiceFollow.Remove(follower);
                        NotifyDataSetChanged();
                    }
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Cached row views, stored in the row's Tag; it derives from Java.Lang.Object because an
        /// Android view tag must be a Java object.
        /// </summary>
        private class InvoicesFolloweDailogViewHolder : Java.Lang.Object
        {
            public ImageView imgUserIcon { get; set; }
            public TextView txtLogo { get; set; }
            public TextView txtFollowerName { get; set; }
            public TextView txtFollowerEmail { get; set; }
            public ImageView imgCancel { get; set; }
            public LinearLayout lnrMain { get; set; }
        }
    }
}
