// Stand-in for Android's activity manager: one task, its back stack, and the lifecycle calls a
// device makes when activities start, finish and return results.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Android.App;
using Android.Content;

namespace AndroidStandIn
{
    internal sealed class ActivityStack
    {
        readonly List<Activity> stack = new List<Activity>();

        public Activity Top => stack.LastOrDefault(a => !a.IsFinishing) ?? stack.LastOrDefault();

        public IReadOnlyList<Activity> All => stack;

        /// <summary>The other app's screen (picker, camera) that the caller waits on for a result.</summary>
        public (Activity Caller, int RequestCode, Intent Target)? Waiting { get; private set; }

        /// <summary>
        /// The other app answers with the file the user picked or took: written to the camera's output,
        /// else returned as the result's data (a file manager's downloads document, a gallery's file).
        /// </summary>
        public void Answer(string file)
        {
            var (caller, requestCode, target) = Waiting ?? throw new InvalidOperationException("No other app is waiting for a file.");
            Waiting = null;
            var data = new Intent();
            var output = target.ExtrasBundle.GetRaw(Android.Provider.MediaStore.ExtraOutput) as Android.Net.Uri;
            var types = target.ExtrasBundle.GetRaw(Intent.ExtraMimeTypes) as string[] ?? new string[0];
            if (output != null) System.IO.File.Copy(file, output.Path, true);
            // The file manager, opened for documents rather than photos or videos, answers with its downloads document.
            else if (target.Action == Intent.ActionOpenDocument && !types.Any(t => t.StartsWith("image/") || t.StartsWith("video/")))
                data.SetData(Android.Net.Uri.Parse("content://com.android.providers.downloads.documents/document/raw:" + System.IO.Path.GetFullPath(file)));
            else data.SetData(Android.Net.Uri.FromFile(new Java.IO.File(System.IO.Path.GetFullPath(file))));
            caller.PerformActivityResult(requestCode, Result.Ok, data);
        }

        /// <summary>startActivity: queued, as on a device, so the caller's handler finishes first.</summary>
        public void Start(Context from, Intent intent, int requestCode, Android.OS.Bundle options)
        {
            if (intent.Component == null)
            {
                var target = intent.Action == Intent.ActionChooser ? intent.ExtrasBundle.GetRaw(Intent.ExtraIntent) as Intent ?? intent : intent;
                // An intent with no component is only noted and never matched against any app;
                // Android would resolve it through intent filters and throw
                // ActivityNotFoundException when no activity handles it.
                Device.Note($"intent for another app{(requestCode >= 0 ? " (waiting for a result)" : "")}: {target}");
                if (requestCode >= 0) Waiting = (from as Activity, requestCode, target);
                return;
            }
            var caller = from as Activity;
            Device.Ui.Post(() => Launch(caller, new Intent(intent), requestCode));
        }

        public void Launch(Activity caller, Intent intent, int requestCode)
        {
            var type = intent.Component;
            // Only types that are not Activity subclasses are refused here; the manifest is never
            // checked, whereas on Android an explicit activity that the manifest does not declare
            // also throws ActivityNotFoundException.
            if (!typeof(Activity).IsAssignableFrom(type)) throw new ActivityNotFoundException($"Unable to find explicit activity class {{{type.FullName}}}");
            var flags = intent.Flags;
            var previous = Top;

            if (flags.HasFlag(ActivityFlags.ClearTask) && flags.HasFlag(ActivityFlags.NewTask))
            {
                foreach (var a in stack.ToList()) a.Finish();
            }
            else if (flags.HasFlag(ActivityFlags.ClearTop) || flags.HasFlag(ActivityFlags.ReorderToFront))
            {
                var existing = stack.LastOrDefault(a => a.GetType() == type && !a.IsFinishing);
                if (existing != null)
                {
                    if (flags.HasFlag(ActivityFlags.ReorderToFront) && !flags.HasFlag(ActivityFlags.ClearTop))
                    {
                        if (existing == previous) { existing.PerformNewIntent(intent); return; }
                        previous?.PerformPause();
                        stack.Remove(existing);
                        stack.Add(existing);
                        existing.PerformNewIntent(intent);
                        existing.PerformRestart();
                        previous?.PerformStop();
                        return;
                    }
                    foreach (var a in stack.Skip(stack.IndexOf(existing) + 1).ToList()) a.Finish();
                    if (flags.HasFlag(ActivityFlags.SingleTop))
                    {
                        if (existing != previous) Device.Ui.Post(() => existing.PerformNewIntent(intent));
                        else existing.PerformNewIntent(intent);
                        return;
                    }
                    existing.Finish();
                }
            }
            else if (flags.HasFlag(ActivityFlags.SingleTop) && previous != null && previous.GetType() == type && !previous.IsFinishing)
            {
                previous.PerformPause();
                previous.PerformNewIntent(intent);
                previous.PerformResume();
                return;
            }

            if (previous != null && !previous.IsFinishing) previous.PerformPause();
            var activity = (Activity)Activator.CreateInstance(type);
            activity.Intent = intent;
            activity.ResultTo = requestCode >= 0 ? caller : null;
            activity.RequestCode = requestCode;
            stack.Add(activity);
            activity.PerformCreate(null);
            activity.PerformStart();
            activity.PerformResume();
            if (previous != null && !previous.IsFinishing)
            {
                var attr = previous.GetType().GetCustomAttribute<ActivityAttribute>();
                if ((attr != null && attr.NoHistory) || previous.Intent.Flags.HasFlag(ActivityFlags.NoHistory)) previous.Finish();
                else previous.PerformStop();
            }
        }

        /// <summary>Removes a finishing activity; the one below comes back with any result.</summary>
        public void Remove(Activity activity)
        {
            if (!stack.Contains(activity)) return;
            bool wasTop = stack.LastOrDefault() == activity;
            if (activity.IsResumed) activity.PerformPause();
            stack.Remove(activity);
            if (wasTop)
            {
                var below = stack.LastOrDefault(a => !a.IsFinishing);
                if (below != null)
                {
                    if (activity.ResultTo == below) below.PerformActivityResult(activity.RequestCode, activity.ResultCode, activity.ResultData);
                    below.PerformRestart();
                }
            }
            if (activity.IsStarted) activity.PerformStop();
            activity.PerformDestroy();
        }
    }
}
