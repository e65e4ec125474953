/*
 * Shows a settings screen where the user edits two text fields and picks a theme color, then
 * passes all three to SettingsViewModel.SetConfiguration and closes. OnCreate binds the views,
 * applies fonts, and seeds _selectedColor from Settings.ThemeBackgroundColor so the preview swatch
 * matches the stored color. Click handlers are attached in OnResume and detached in OnPause, so
 * taps reach them only while the activity is in the foreground. Tapping the color row opens a
 * SettingDialogFragment whose ChooseColor event feeds Choosecolor, which updates _selectedColor
 * and recolors the preview, toolbar, status bar and save button. The color is handed on only when
 * Save is pressed.
 */
using System;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Support.V7.Widget;
using Android.Widget;
using GarteVel.Helpers;
using GarteVel.ViewModels;
using Android.Views;
using Android.Support.V4.App;
using GarteVel.Droid.Fragments;
using Android.Graphics;
using Android.Content.Res;

namespace GarteVel.Droid.Activity
{
    [Android.App.Activity(ScreenOrientation = ScreenOrientation.Portrait)]
    public class SettingsActivity : BaseActivity
    {
        Android.Support.V7.Widget.Toolbar toolbar;
        RelativeLayout rltThemeColor;
        public SettingsViewModel _settingsViewModel;
        /// <summary>
        /// A color string in a form Color.ParseColor accepts; it starts as the stored theme color,
        /// is replaced by each pick, and is what Save passes on.
        /// </summary>
        public string _selectedColor;
        View viewThemeColor;
        Button btnSave;
        EditText edtDb, edtApi;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            // The whole setup sits in one try block, so if any lookup or parse throws, the
            // exception is logged and the remaining steps are skipped.
            try
            {
                base.OnCreate(savedInstanceState);
                SetContentView(Resource.Layout.Settings);
                toolbar = FindViewById<Android.Support.V7.Widget.Toolbar>(Resource.Id.toolbar);
                TextView tvTitle = FindViewById<TextView>(Resource.Id.tv_title);
                SetUpActionBar(toolbar, tvTitle, Resources.GetString(Resource.String.settings));
                tvTitle.SetTypeface(FontFactory.GetRobotoBold(this), TypefaceStyle.Normal);
                TextView tvDbTitle = FindViewById<TextView>(Resource.Id.tv_db_title);
                edtDb = FindViewById<EditText>(Resource.Id.edt_db);
                TextView tvApiTitle = FindViewById<TextView>(Resource.Id.tv_api_title);
                edtApi = FindViewById<EditText>(Resource.Id.edt_api);
                TextView tvThemeColor = FindViewById<TextView>(Resource.Id.tv_theme_clr);
                rltThemeColor = FindViewById<RelativeLayout>(Resource.Id.rlt_theme_color);
                ImageView imgThemeColor = FindViewById<ImageView>(Resource.Id.img_expand_graph);
                viewThemeColor = FindViewById<View>(Resource.Id.view_theme_color);
                btnSave = FindViewById<Button>(Resource.Id.btn_save);

                tvDbTitle.SetTypeface(FontFactory.GetRobotoRegular(this), TypefaceStyle.Normal);
                edtDb.SetTypeface(FontFactory.GetRobotoRegular(this), TypefaceStyle.Normal);
                tvApiTitle.SetTypeface(FontFactory.GetRobotoRegular(this), TypefaceStyle.Normal);
                edtApi.SetTypeface(FontFactory.GetRobotoRegular(this), TypefaceStyle.Normal);
                tvThemeColor.SetTypeface(FontFactory.GetRobotoRegular(this), TypefaceStyle.Normal);
                btnSave.SetTypeface(FontFactory.GetRobotoMedium(this), TypefaceStyle.Normal);

                // The starting tint comes from Utils.TopNavBackgroundColor; Choosecolor later
                // replaces it with the picked color.
                btnSave.BackgroundTintList = ColorStateList.ValueOf(Utils.TopNavBackgroundColor);

                _settingsViewModel = new SettingsViewModel();
                // Because the stored theme color is the initial selection, pressing Save without
                // picking anything passes the current color back unchanged.
                _selectedColor = Settings.ThemeBackgroundColor;

                // ParseColor throws on a string it cannot parse as a color; the catch below logs
                // it.
                viewThemeColor.SetBackgroundColor(Color.ParseColor(_selectedColor));
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        protected override void OnResume()
        {
            try
            {
                base.OnResume();
                // Subscribing here and unsubscribing in OnPause keeps each handler attached once
                // per resume, so repeated pause/resume cycles don't stack duplicate calls.
                rltThemeColor.Click += RltThemeColor_Click;
                btnSave.Click += BtnSave_Click;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        protected override void OnPause()
        {
            try
            {
                base.OnPause();
                rltThemeColor.Click -= RltThemeColor_Click;
                btnSave.Click -= BtnSave_Click;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        void BtnSave_Click(object sender, EventArgs e)
        {
            try
            {
                // The raw text of both fields goes through as is, with no checks here;
                // OnBackPressed then closes the screen.
                _settingsViewModel.SetConfiguration(edtDb.Text, edtApi.Text, _selectedColor);
                OnBackPressed();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        private void RltThemeColor_Click(object sender, EventArgs e)
        {
            try
            {
                // Any fragment already tagged "dialog" is removed in the same transaction that
                // shows the new one, so only one dialog holds that tag; AddToBackStack lets Back
                // dismiss the dialog by rolling the transaction back.
                FragmentTransaction fragmentTx = SupportFragmentManager.BeginTransaction();
                Android.Support.V4.App.Fragment prev = SupportFragmentManager.FindFragmentByTag("dialog");
                if (prev != null)
                {
                    fragmentTx.Remove(prev);
                }
                fragmentTx.AddToBackStack(null);

                var bundle = new Bundle();
                // The current selection is passed under the key "Color" so the dialog receives the
                // color chosen so far.
                bundle.PutString("Color", _selectedColor);
                SettingDialogFragment dialogFragment = SettingDialogFragment.NewInstace(bundle);
                dialogFragment.Show(fragmentTx, "dialog");

                // The handler is attached to this new dialog instance and receives an int that
                // Choosecolor passes to GetSelectedColor.
                dialogFragment.ChooseColor += Choosecolor;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        private void Choosecolor(int choosecolor)
        {
            try
            {
                // GetSelectedColor is indexed for two color strings for the picked value: element
                // 0 becomes the background and the saved selection, element 1 the status bar
                // color; it is called three times with the same argument.
                var bacakgroungColor = Color.ParseColor(_settingsViewModel.GetSelectedColor(choosecolor)[0]);
                var statusColor = Color.ParseColor(_settingsViewModel.GetSelectedColor(choosecolor)[1]);
                _selectedColor = _settingsViewModel.GetSelectedColor(choosecolor)[0];
                viewThemeColor.SetBackgroundColor(bacakgroungColor);
                // These recolorings are a live preview; nothing is passed to SetConfiguration
                // until Save.
                toolbar.SetBackgroundColor(bacakgroungColor);
                StatusbarColor(statusColor);
                btnSave.BackgroundTintList = ColorStateList.ValueOf(bacakgroungColor);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        public override void OnBackPressed()
        {
            try
            {
                // Both Save and the toolbar Home button end up here; Finish runs after the base
                // handling, followed by Utils.ExitAnim.
                base.OnBackPressed();
                Finish();
                Utils.ExitAnim(this);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            try
            {
                int id = item.ItemId;
                // Android.Resource.Id.Home is the toolbar's home/up button, handled the same as
                // Back.
                if (id == Android.Resource.Id.Home)
                {
                    OnBackPressed();
                    return true;
                }
                return base.OnOptionsItemSelected(item);
            }
            catch (Exception ex)
            {
                ex.LogException();
				// On an exception, the item is still handed to the default handling.
				return base.OnOptionsItemSelected(item);
            }
        }
    }

}
