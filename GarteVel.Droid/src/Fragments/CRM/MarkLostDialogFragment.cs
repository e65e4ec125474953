/*
 * Shows a dialog that marks an opportunity as lost. The opportunity arrives as JSON in the
 * fragment arguments and is wrapped in an OpportunityDetailViewModel. The user can pick a reason
 * from a fetched list or create a new one, then submit the chosen reason text. One layout holds
 * three panels: the main mark-lost panel, the reason list (with its own cancel button), and the
 * add-reason form. Each handler sets the visibility of all of them together and resets the title.
 * Click handlers are attached in OnResume and detached in OnPause, and every handler catches and
 * logs its own exceptions instead of letting them escape.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Support.V4.App;
using Android.Text;
using Android.Views;
using Android.Widget;
using Newtonsoft.Json;
using GarteVel.Droid.Adapter.CRM;
using GarteVel.Models;
using GarteVel.ViewModels;
using static Android.Views.View;

namespace GarteVel.Droid.Fragments.CRM
{
    public class MarkLostDialogFragment : DialogFragment
    {
        private LinearLayout lnrMarkLost;
        private LinearLayout lnrAddLoseReason;
        private RelativeLayout rltLostReason, rltList, rltAdd, rltActive;
        private TextView txtLostReasonValue, txtSubmit, txtCancel, txtSave, txtDiscard, txtCancelList, txtDialogName;
        private ListView lstLostReason;
        private EditText edtName;
        private MarkLostDialogAdapter marklostadapter;
        private ImageView imgCheck;
        /// <summary>
        /// Read from the "OpportunityId" argument; Bundle.GetInt gives 0 when the key is absent.
        /// </summary>
        private int _opportunityId;
        /// <summary>
        /// Stays null when no "ObjOpportunity" argument deserializes, in which case every later
        /// view-model call throws and is only logged by the surrounding catch.
        /// </summary>
        public OpportunityDetailViewModel _opportunityViewModel;
        private OpportunityModel Item => _opportunityViewModel.Item;
        private OpportunityModel _objOpportunity;
        /// <summary>
        /// Checkbox state of the add-reason form: true shows the "check" drawable, false the
        /// "checkbox" drawable. It is passed as the first argument to CreateMarkLostReasonAsync. It
        /// starts true to match the image set in OnCreateView and is reset to true after each save
        /// or discard.
        /// </summary>
        private bool _isCheck = true;

        /// <summary>
        /// Expects the bundle to carry an int under "OpportunityId" and a JSON-serialized
        /// OpportunityModel under "ObjOpportunity"; OnCreateView reads both.
        /// </summary>
        public static MarkLostDialogFragment NewInstace(Bundle bundle)
        {
            MarkLostDialogFragment fragment = new MarkLostDialogFragment
            {
                Arguments = bundle
            };
            return fragment;
        }

        /// <summary>
        /// Runs after the dialog window exists, so window sizing and background can be set here.
        /// The dialog spans the full width and wraps its content height. A transparent
        /// InsetDrawable of 20 px leaves a margin on every side around the layout's own background.
        /// </summary>
        public override void OnStart()
        {
            base.OnStart();
            Dialog.Window.SetLayout(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
            var d = new ColorDrawable(Color.Transparent);
            var insetDrawable = new InsetDrawable(d, 20);
            Dialog.Window.SetBackgroundDrawable(insetDrawable);
        }

        /// <summary>
        /// Finds views, applies the theme colour and Roboto fonts, then builds the view model from
        /// the arguments. If anything throws, it is logged and the inflated view is still returned,
        /// possibly with fields left null.
        /// </summary>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View view = inflater.Inflate(Resource.Layout.MarkLostDialogFragment, container, false);
            try
            {
                txtDialogName = view.FindViewById<TextView>(Resource.Id.txtDialogName);
                txtCancelList = view.FindViewById<TextView>(Resource.Id.txtCancelList);
                lnrMarkLost = view.FindViewById<LinearLayout>(Resource.Id.lnrMarkLost);
                rltLostReason = view.FindViewById<RelativeLayout>(Resource.Id.rltLostReason);
                txtLostReasonValue = view.FindViewById<TextView>(Resource.Id.txtLostReasonValue);
                txtSubmit = view.FindViewById<TextView>(Resource.Id.txtSubmit);
                txtCancel = view.FindViewById<TextView>(Resource.Id.txtCancel);
                rltList = view.FindViewById<RelativeLayout>(Resource.Id.rltList);
                lstLostReason = view.FindViewById<ListView>(Resource.Id.lstLostReasonData);
                rltAdd = view.FindViewById<RelativeLayout>(Resource.Id.rltAdd);
                ImageView imgBack = view.FindViewById<ImageView>(Resource.Id.imgBack);
                TextView txtSaveNew = view.FindViewById<TextView>(Resource.Id.txtSaveNew);
                lnrAddLoseReason = view.FindViewById<LinearLayout>(Resource.Id.lnrAddLoseReason);
                TextView txtLoseReason = view.FindViewById<TextView>(Resource.Id.txtLoseReason);
                edtName = view.FindViewById<EditText>(Resource.Id.edtName);
                txtSave = view.FindViewById<TextView>(Resource.Id.txtSave);
                txtDiscard = view.FindViewById<TextView>(Resource.Id.txtDiscard);
                rltActive = view.FindViewById<RelativeLayout>(Resource.Id.rltActive);
                TextView txtactive = view.FindViewById<TextView>(Resource.Id.txtActive);
                imgCheck = view.FindViewById<ImageView>(Resource.Id.imgActive);

                imgCheck.SetImageResource(Resource.Drawable.check);
                imgCheck.SetColorFilter(Utils.TopNavBackgroundColor);
                txtSubmit.SetTextColor(Utils.TopNavBackgroundColor);
                txtCancel.SetTextColor(Utils.TopNavBackgroundColor);

                // Save starts greyed out with alpha 80 and disabled below; EdtName_TextChanged is
                // the only place that re-enables it.
                txtSave.SetTextColor(Utils.SetBackgroundColorAlpha(80));
                txtDiscard.SetTextColor(Utils.TopNavBackgroundColor);
                txtSaveNew.SetTextColor(Utils.TopNavBackgroundColor);
                edtName.SetTextColor(Utils.TopNavBackgroundColor);
                imgBack.SetColorFilter(Utils.TopNavBackgroundColor);
                imgCheck.SetColorFilter(Utils.TopNavBackgroundColor);
                txtSave.Enabled = false;
                txtDialogName.SetTypeface(FontFactory.GetRobotoMedium(Activity), TypefaceStyle.Normal);
                txtLostReasonValue.SetTypeface(FontFactory.GetRobotoMedium(Activity), TypefaceStyle.Normal);
                txtSubmit.SetTypeface(FontFactory.GetRobotoRegular(Activity), TypefaceStyle.Normal);
                txtCancel.SetTypeface(FontFactory.GetRobotoRegular(Activity), TypefaceStyle.Normal);
                txtSaveNew.SetTypeface(FontFactory.GetRobotoMedium(Activity), TypefaceStyle.Normal);
                txtLoseReason.SetTypeface(FontFactory.GetRobotoRegular(Activity), TypefaceStyle.Normal);
                edtName.SetTypeface(FontFactory.GetRobotoMedium(Activity), TypefaceStyle.Normal);
                txtSave.SetTypeface(FontFactory.GetRobotoMedium(Activity), TypefaceStyle.Normal);
                txtDiscard.SetTypeface(FontFactory.GetRobotoMedium(Activity), TypefaceStyle.Normal);
                txtCancelList.SetTypeface(FontFactory.GetRobotoRegular(Activity), TypefaceStyle.Normal);
                txtactive.SetTypeface(FontFactory.GetRobotoRegular(Activity), TypefaceStyle.Normal);

                if (Arguments != null)
                {
                    _opportunityId = Arguments.GetInt("OpportunityId");
                    _objOpportunity = Arguments?.GetString("ObjOpportunity").Deserialize<OpportunityModel>();
                }
                // The view model is built only when deserialization produced an opportunity; RefId
                // carries the id read above.
                if (_objOpportunity != null)
                {
                    _opportunityViewModel = new OpportunityDetailViewModel { RefId = _opportunityId, Item = _objOpportunity };
                }
            }
            catch (Exception er)
            {
                er.LogException();
            }
            return view;
        }

        /// <summary>
        /// Subscriptions are added on every resume; OnPause removes the same set, so one
        /// pause/resume cycle never leaves a handler attached twice.
        /// </summary>
        public override void OnResume()
        {
            try
            {
                base.OnResume();
                rltLostReason.Click += RltLostReason_Click;
                rltAdd.Click += RltAdd_Click;
                txtDiscard.Click += TxtDiscard_Click;
                txtCancel.Click += TxtCancel_Click;
                txtSave.Click += TxtSave_Click;
                txtCancelList.Click += TxtCancelList_Click;
                rltActive.Click += RltActive_Click;
                edtName.TextChanged += EdtName_TextChanged;
                txtSubmit.Click += TxtSubmit_Click;
            }
            catch (Exception er)
            {
                er.LogException();
            }
        }

        /// <summary>
        /// Must detach exactly the handlers attached in OnResume. A handler left attached here
        /// would be added again on the next resume and fire twice per click.
        /// </summary>
        public override void OnPause()
        {
            try
            {
                base.OnPause();
                rltLostReason.Click -= RltLostReason_Click;
                rltAdd.Click -= RltAdd_Click;
                txtDiscard.Click -= TxtDiscard_Click;
                txtCancel.Click -= TxtCancel_Click;
                txtSave.Click -= TxtSave_Click;
                txtCancelList.Click -= TxtCancelList_Click;
                rltActive.Click -= RltActive_Click;
                edtName.TextChanged -= EdtName_TextChanged;
                txtSubmit.Click -= TxtSubmit_Click;
            }
            catch (Exception er)
            {
                er.LogException();
            }
        }

        /// <summary>
        /// Switches to the list panel before the data arrives. GetLostReasonApi is not awaited, so
        /// this returns at once and the list fills in when the fetch completes. The reasons are
        /// fetched again each time the row is tapped.
        /// </summary>
        private void RltLostReason_Click(object sender, EventArgs e)
        {
            try
            {
                lnrMarkLost.Visibility = ViewStates.Gone;
                rltList.Visibility = ViewStates.Visible;
                txtCancelList.Visibility = ViewStates.Visible;
                txtDialogName.Text = Resources.GetString(Resource.String.Select_Lost_Reason);
                GetLostReasonApi();
            }
            catch (Exception er)
            {
                er.LogException();
            }
        }

        /// <summary>
        /// async void, so its own try/catch is the only thing stopping a failed fetch from escaping
        /// as an unhandled exception. BindData runs only after MarkLostReasonsItems has been
        /// refreshed.
        /// </summary>
        private async void GetLostReasonApi()
        {
            try
            {
                await _opportunityViewModel.GetMarkLostReasonAsync();
                BindData();
            }
            catch (Exception er)
            {
                er.LogException();
            }
        }

        private void BindData()
        {
            try
            {
                RelativeLayout.LayoutParams layoutParams = (RelativeLayout.LayoutParams)lstLostReason.LayoutParameters;
                // Caps the list height so long lists scroll inside the dialog. For example, 5
                // reasons give a fixed 150 dp, while 3 reasons or fewer wrap to their content.
                if (_opportunityViewModel.MarkLostReasonsItems.Count > 3)
                {
                    layoutParams.Height = Utils.DpToPixels(150);
                }
                else
                {
                    layoutParams.Height = ViewGroup.LayoutParams.WrapContent;
                }
                lstLostReason.LayoutParameters = layoutParams;
                // The adapter is created on the first fetch and reused afterwards through
                // UpdateItem. It receives this fragment, which lets it reach SelectedListItem.
                if (marklostadapter == null)
                {
                    marklostadapter = new MarkLostDialogAdapter(Activity, _opportunityViewModel.MarkLostReasonsItems, this);
                    lstLostReason.Adapter = marklostadapter;
                }
                else
                {
                    marklostadapter.UpdateItem(_opportunityViewModel.MarkLostReasonsItems, this);
                }
            }
            catch (Exception er)
            {
                er.LogException();
            }
        }

        /// <summary>
        /// Flips _isCheck and swaps the drawable to match, reapplying the tint after each image
        /// change.
        /// </summary>
        private void RltActive_Click(object sender, EventArgs e)
        {
            try
            {
                if (_isCheck)
                {
                    imgCheck.SetImageResource(Resource.Drawable.checkbox);
                    imgCheck.SetColorFilter(Utils.TopNavBackgroundColor);
                    _isCheck = false;
                }
                else
                {
                    imgCheck.SetImageResource(Resource.Drawable.check);
                    imgCheck.SetColorFilter(Utils.TopNavBackgroundColor);
                    _isCheck = true;
                }
            }
            catch (Exception er)
            {
                er.LogException();
            }
        }

        /// <summary>
        /// Opens the add-reason form and hides the list and its cancel button; typed text and
        /// checkbox state persist until saved or discarded.
        /// </summary>
        private void RltAdd_Click(object sender, EventArgs e)
        {
            try
            {
                lnrMarkLost.Visibility = ViewStates.Gone;
                rltList.Visibility = ViewStates.Gone;
                txtCancelList.Visibility = ViewStates.Gone;
                lnrAddLoseReason.Visibility = ViewStates.Visible;
                txtDialogName.Text = Resources.GetString(Resource.String.Add_New_Lost_Reason);
            }
            catch (Exception er)
            {
                er.LogException();
            }
        }

        /// <summary>
        /// Save is enabled only when the event text is non-empty and the field still has content
        /// after trimming. For example, "  " fails the trimmed check and keeps Save disabled, while
        /// " Price " enables it.
        /// </summary>
        private void EdtName_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                if (!string.IsNullOrEmpty(e.Text.ToString()))
                {
                    if (!string.IsNullOrEmpty(edtName.Text.Trim()))
                    {
                        txtSave.SetTextColor(Utils.TopNavBackgroundColor);
                        txtSave.Enabled = true;
                    }
                    else
                    {
                        txtSave.SetTextColor(Utils.SetBackgroundColorAlpha(80));
                        txtSave.Enabled = false;
                    }
                }
                else
                {
                    txtSave.SetTextColor(Utils.SetBackgroundColorAlpha(80));
                    txtSave.Enabled = false;
                }
            }
            catch (Exception er)
            {
                er.LogException();
            }
        }

        /// <summary>
        /// The Enabled check guards against clicks while Save is disabled. The new reason is
        /// created with the current checkbox state and the untrimmed field text. The dialog then
        /// returns to the main panel with that text shown as the selected reason.
        /// </summary>
        private async void TxtSave_Click(object sender, EventArgs e)
        {
            try
            {
                if (txtSave.Enabled)
                {
                    await _opportunityViewModel.CreateMarkLostReasonAsync(_isCheck, edtName.Text.ToString());
                    lnrMarkLost.Visibility = ViewStates.Visible;
                    rltList.Visibility = ViewStates.Gone;
                    txtCancelList.Visibility = ViewStates.Gone;
                    lnrAddLoseReason.Visibility = ViewStates.Gone;
                    txtDialogName.Text = Resources.GetString(Resource.String.Select_Lost_Reason);
                    // Must run before the field is cleared on the next line, or the selected
                    // reason would be copied as an empty string.
                    txtLostReasonValue.Text = edtName.Text.ToString();
                    // Clearing the field raises EdtName_TextChanged, which greys out and disables
                    // Save again for the next entry.
                    edtName.Text = string.Empty;
                    _isCheck = true;
                    imgCheck.SetImageResource(Resource.Drawable.check);
                    imgCheck.SetColorFilter(Utils.TopNavBackgroundColor);
                }
            }
            catch (Exception er)
            {
                er.LogException();
            }
        }

        /// <summary>
        /// Returns from the list to the main panel without changing the currently shown reason.
        /// </summary>
        private void TxtCancelList_Click(object sender, EventArgs e)
        {
            try
            {
                lnrMarkLost.Visibility = ViewStates.Visible;
                rltList.Visibility = ViewStates.Gone;
                txtCancelList.Visibility = ViewStates.Gone;
                lnrAddLoseReason.Visibility = ViewStates.Gone;
                txtDialogName.Text = Resources.GetString(Resource.String.Select_Lost_Reason);
            }
            catch (Exception er)
            {
                er.LogException();
            }
        }

        /// <summary>
        /// Goes back to the list panel rather than the main one. It resets the name field and
        /// checkbox to their defaults and hides the soft keyboard.
        /// </summary>
        private void TxtDiscard_Click(object sender, EventArgs e)
        {
            try
            {
                lnrMarkLost.Visibility = ViewStates.Gone;
                rltList.Visibility = ViewStates.Visible;
                txtCancelList.Visibility = ViewStates.Visible;
                lnrAddLoseReason.Visibility = ViewStates.Gone;
                txtDialogName.Text = Resources.GetString(Resource.String.Select_Lost_Reason);
                edtName.Text = string.Empty;
                _isCheck = true;
                imgCheck.SetImageResource(Resource.Drawable.check);
                imgCheck.SetColorFilter(Utils.TopNavBackgroundColor);
                Utils.HideKeyboard(edtName);
            }
            catch (Exception er)
            {
                er.LogException();
            }
        }

        /// <summary>
        /// A reason value equal to the Select_Lost_Reason string counts as no selection, so nothing
        /// is sent. The dialog closes only when the view model reports success; on false it stays
        /// open with the selection kept.
        /// </summary>
        private async void TxtSubmit_Click(object sender, EventArgs e)
        {
            try
            {
                if (txtLostReasonValue.Text != Resources.GetString(Resource.String.Select_Lost_Reason))
                {
                    var response = await _opportunityViewModel.SubmitMarkLostReasonAsync(txtLostReasonValue.Text.ToString());
                    if (response)
                    {
                        Dialog.Dismiss();
                    }
                }
            }
            catch (Exception er)
            {
                er.LogException();
            }
        }

        /// <summary>
        /// Closes without submitting anything; a reason created with Save stays created.
        /// </summary>
        private void TxtCancel_Click(object sender, EventArgs e)
        {
            try
            {
                Dialog.Dismiss();
            }
            catch (Exception er)
            {
                er.LogException();
            }
        }

        /// <summary>
        /// Public so the adapter, which receives this fragment in BindData, can report the tapped
        /// reason. It restores the main panel with that reason shown.
        /// </summary>
        public void SelectedListItem(BaseTitleModel markLostReason)
        {
            try
            {
                lnrMarkLost.Visibility = ViewStates.Visible;
                rltList.Visibility = ViewStates.Gone;
                txtCancelList.Visibility = ViewStates.Gone;
                lnrAddLoseReason.Visibility = ViewStates.Gone;
                // Only the Title is kept; TxtSubmit_Click later sends this text, not any
                // identifier of the reason.
                txtLostReasonValue.Text = markLostReason.Title;
                txtDialogName.Text = Resources.GetString(Resource.String.Select_Lost_Reason);
            }
            catch (Exception er)
            {
                er.LogException();
            }
        }
    }
}
