/*
 * Shows and hides a loader dialog fragment on whichever AppCompat activity is current, through one
 * lazily created shared instance. Show looks up the current activity on each call, removes any
 * fragment tagged "loaderDialog", closes the loader it showed before, then shows a new one.
 * Dismiss closes the last loader that Show created. Both methods log any exception and swallow it.
 */
using System;
using Android.App;
using Android.Support.V4.App;
using Android.Support.V7.App;
using Android.Widget;
using GarteVel.Droid.Fragments;
using GarteVel.Interfaces;
using Plugin.CurrentActivity;

namespace GarteVel.Droid
{
    public class LoadingIndicator : ILoadingIndicator
    {
        private AppCompatActivity _context;
        /// <summary>
        /// Dismiss acts only on this loader, the last one Show created.
        /// </summary>
        LoaderDialogFragment dialogFragment;

        public static LoadingIndicator _instance;

        public LoadingIndicator()
        {


        }
        public static LoadingIndicator Instance
        {
            get
            {
                // The getter creates the instance on first access, and the setter can replace it.
                if (_instance == null)
                {
                    _instance = new LoadingIndicator();
                }
                return _instance;
            }
            set
            {
                _instance = value;
            }
        }
        public void Show(string message = "Loading...")
        {
            try
            {
                _context = Plugin.CurrentActivity.CrossCurrentActivity.Current.Activity as AppCompatActivity;

                // A null or empty message falls back to the loading string resource of the current
                // activity.
                if (string.IsNullOrEmpty(message))
                {
                    message = _context.Resources.GetString(Resource.String.loading);
                }
                // If no AppCompat activity is current or it is finishing, no dialog is shown.
                if (_context != null && !_context.IsFinishing)
                {
                    Android.Support.V4.App.FragmentTransaction ft = _context.SupportFragmentManager.BeginTransaction();
                    // The new loader is added under this same tag by the same transaction ft, so a
                    // later Show finds it and removes it.
                    Android.Support.V4.App.Fragment prev = _context.SupportFragmentManager.FindFragmentByTag("loaderDialog");

                    if (prev != null)
                    {
                        ft.Remove(prev);
                    }

                    // A loader still showing from an overlapping call is closed first, so Dismiss always
                    // reaches the one on screen.
                    dialogFragment?.Dismiss();
                    dialogFragment = LoaderDialogFragment.NewInstance(message);

                    dialogFragment.Show(ft, "loaderDialog");
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        public void Dismiss()
        {
            try
            {
                if (dialogFragment != null)
                    dialogFragment.Dismiss();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
    }
}
