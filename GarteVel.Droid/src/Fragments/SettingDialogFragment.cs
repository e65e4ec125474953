/*
 * Shows the theme colours in a four-column vertical grid. The current colour comes from
 * Settings.ThemeBackgroundColor, or from the "Color" argument when arguments exist. The adapter
 * receives the SettingsViewModel colour list, the current colour and this fragment. When
 * SelectedThemeColor is called, the choice is stored, its position is reported through ChooseColor
 * and the dialog closes.
 */
using System;
using Android.OS;
using Android.Support.V4.App;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using GarteVel.Droid.Adapter;
using GarteVel.Helpers;
using GarteVel.ViewModels;

namespace GarteVel.Droid.Fragments
{
    public class SettingDialogFragment : DialogFragment
    {
        private RecyclerView recyclerViewThemeColor;


        private SettingDialogAdapter settingAdapter;

        private SettingsViewModel _settingsViewModel;
        private string _themeColor;

        /// <summary>
        /// Receives only the position of the chosen colour, not its value.
        /// </summary>
        public Action<int> ChooseColor;

        /// <summary>
        /// Index of the selected colour; it stays 0 until SelectedThemeColor runs.
        /// </summary>
        private int _position;
        public static SettingDialogFragment NewInstace(Bundle bundle)
        {
            var frag = new SettingDialogFragment { Arguments = bundle };
            return frag;
        }


        public override void OnStart()
        {
            base.OnStart();

            // Full width, with the height wrapping the grid.
            Dialog.Window.SetLayout(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);

            var back = new Android.Graphics.Drawables.ColorDrawable(Android.Graphics.Color.Transparent);
            // A transparent background inset 20 pixels on each side leaves a margin around the
            // dialog.
            var inset = new Android.Graphics.Drawables.InsetDrawable(back, 20);
            Dialog.Window.SetBackgroundDrawable(inset);

        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View view = inflater.Inflate(Resource.Layout.change_theme_color_dialog_fragment, container, false);

            try
            {
                TextView txtCancel = (TextView)view.FindViewById(Resource.Id.txtCancel);
                recyclerViewThemeColor = (RecyclerView)view.FindViewById(Resource.Id.recyclerViewThemeColor);

                GridLayoutManager lManager = new GridLayoutManager(Activity, 4);
                lManager.Orientation = GridLayoutManager.Vertical;

                recyclerViewThemeColor.SetLayoutManager(lManager);
                recyclerViewThemeColor.SetItemAnimator(new DefaultItemAnimator());

                _settingsViewModel = new SettingsViewModel();
                _themeColor = Settings.ThemeBackgroundColor;

                if (Arguments != null)
                {
                    // Whenever arguments exist, this replaces the saved setting, even with null
                    // when the bundle lacks "Color".
                    _themeColor = Arguments?.GetString("Color");
                }


                BindData();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
            return view;
        }

        private void BindData()
        {
            try
            {

                // The adapter gets the fragment so it can call SelectedThemeColor when a colour is
                // tapped.
                settingAdapter = new SettingDialogAdapter(Activity, _settingsViewModel.ThemeColors, _themeColor, this);
                recyclerViewThemeColor.SetAdapter(settingAdapter);

            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        public override void OnResume()
        {
            try
            {
                base.OnResume();

            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }


        public override void OnPause()
        {
            try
            {
                base.OnPause();

            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Reports the stored position and closes the dialog without changing the selection.
        /// </summary>
        private void TxtSelect_Click(object sender, EventArgs e)
        {
            try
            {
                ChooseColor?.Invoke(_position);
                Dialog.Dismiss();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// The callback fires before Dismiss, so listeners see the position while the dialog is
        /// still attached.
        /// </summary>
        public void SelectedThemeColor(string themeColor, int position)
        {
            try
            {
                _themeColor = themeColor;
                _position = position;
                ChooseColor?.Invoke(_position);
                Dialog.Dismiss();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
    }
}
