// Stand-in for Android's main looper: one UI thread with a message queue and a
// SynchronizationContext, so `await` resumes on it and Handler/RunOnUiThread queue on it.
// The device waits for it to settle (no message due, no async handler running but one waiting for
// the answer to an alert, no HTTP request in flight) before it reports the screen.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.Metrics;
using System.Threading;

namespace AndroidStandIn
{
    public sealed class UiThread : SynchronizationContext
    {
        sealed class Message
        {
            public long Due;
            public long Seq;
            public Action Action;
        }

        public static UiThread Current { get; private set; }

        readonly object gate = new object();
        readonly List<Message> queue = new List<Message>();
        readonly Stopwatch clock = Stopwatch.StartNew();
        readonly Thread thread;
        long skipped;
        long seq;
        bool running;
        int operations;
        int parked;
        static int httpInFlight;
        static MeterListener httpListener;
        long lastActivity;

        /// <summary>Uncaught exceptions from UI work: on a phone each would stop the app.</summary>
        public List<Exception> Crashes { get; } = new List<Exception>();

        public UiThread()
        {
            Current = this;
            StartHttpListener();
            thread = new Thread(Loop) { IsBackground = true, Name = "main" };
            thread.Start();
        }

        public bool IsCurrent => Thread.CurrentThread == thread;

        public void Post(Action action, long delayMillis = 0)
        {
            if (action == null) return;
            lock (gate)
            {
                queue.Add(new Message { Due = clock.ElapsedMilliseconds + skipped + Math.Max(0, delayMillis), Seq = seq++, Action = action });
                lastActivity = clock.ElapsedMilliseconds;
                Monitor.PulseAll(gate);
            }
        }

        public override void Post(SendOrPostCallback d, object state) => Post(() => d(state));

        public override void Send(SendOrPostCallback d, object state) => Invoke(() => d(state));

        public override void OperationStarted() => Interlocked.Increment(ref operations);

        public override void OperationCompleted()
        {
            Interlocked.Decrement(ref operations);
            lock (gate)
            {
                parked = Math.Min(parked, Volatile.Read(ref operations));
                lastActivity = clock.ElapsedMilliseconds;
                Monitor.PulseAll(gate);
            }
        }

        public override SynchronizationContext CreateCopy() => this;

        /// <summary>Runs the action on the UI thread and waits for it (not for what it starts).</summary>
        public void Invoke(Action action)
        {
            if (IsCurrent) { action(); return; }
            Exception error = null;
            using (var done = new ManualResetEventSlim())
            {
                Post(() =>
                {
                    try { action(); }
                    catch (Exception ex) { error = ex; }
                    finally { done.Set(); }
                });
                done.Wait();
            }
            if (error != null) System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(error).Throw();
        }

        public T Invoke<T>(Func<T> func)
        {
            T result = default(T);
            Invoke(() => { result = func(); });
            return result;
        }

        void Loop()
        {
            SetSynchronizationContext(this);
            while (true)
            {
                Message next = null;
                lock (gate)
                {
                    while (next == null)
                    {
                        long now = clock.ElapsedMilliseconds + skipped;
                        Message first = null;
                        foreach (var m in queue)
                            if (first == null || m.Due < first.Due || (m.Due == first.Due && m.Seq < first.Seq)) first = m;
                        if (first != null && first.Due <= now)
                        {
                            queue.Remove(first);
                            next = first;
                            running = true;
                        }
                        else if (first != null)
                            Monitor.Wait(gate, (int)Math.Min(int.MaxValue, Math.Max(1, first.Due - now)));
                        else
                            Monitor.Wait(gate);
                    }
                }
                try
                {
                    next.Action();
                }
                catch (Exception ex)
                {
                    lock (Crashes) Crashes.Add(ex);
                    Console.Error.WriteLine("FATAL EXCEPTION: main\n" + ex);
                }
                finally
                {
                    lock (gate)
                    {
                        running = false;
                        lastActivity = clock.ElapsedMilliseconds;
                        Monitor.PulseAll(gate);
                    }
                }
            }
        }

        bool Busy(out long nextDelayed)
        {
            nextDelayed = long.MaxValue;
            long now = clock.ElapsedMilliseconds + skipped;
            bool due = false;
            foreach (var m in queue)
            {
                if (m.Due <= now) due = true;
                else nextDelayed = Math.Min(nextDelayed, m.Due);
            }
            return running || due || (Volatile.Read(ref operations) > parked && !AwaitingAnswer()) || Volatile.Read(ref httpInFlight) > 0;
        }

        /// <summary>
        /// The async handlers running when the user answers an alert were waiting on that answer; after
        /// it they may wait on nothing (a confirmation whose "No" never completes its task), so until
        /// one of them ends they no longer keep the device busy. Handlers started later do.
        /// </summary>
        public void ParkOperations()
        {
            lock (gate) parked = Volatile.Read(ref operations);
        }

        /// <summary>An async handler that waits for the user's answer to the alert on top is not work in progress.</summary>
        static bool AwaitingAnswer() => Device.TopActivity?.Dialogs.Count > 0 && Device.TopActivity.Dialogs[Device.TopActivity.Dialogs.Count - 1] is Android.App.AlertDialog;

        /// <summary>
        /// Waits until the UI thread has nothing to do: no message due, no async handler running, no
        /// HTTP request in flight, for a short quiet time. While idle, delayed messages (splash
        /// delays, PostDelayed) are brought forward, up to <paramref name="maxSkipMillis"/> in all.
        /// The quiet time also spans the gaps between the requests of work the app runs on the
        /// thread pool (Task.Run), which the device sees only through its HTTP requests.
        /// </summary>
        public void Settle(int maxSkipMillis = 10000, int timeoutMillis = 120000, int quietMillis = 400)
        {
            if (IsCurrent) throw new InvalidOperationException("Settle is called from the host, not the UI thread.");
            var waited = Stopwatch.StartNew();
            long skippedHere = 0;
            lock (gate)
            {
                while (waited.ElapsedMilliseconds < timeoutMillis)
                {
                    if (Busy(out long nextDelayed))
                    {
                        Monitor.Wait(gate, 10);
                        continue;
                    }
                    long quiet = clock.ElapsedMilliseconds - lastActivity;
                    if (quiet < quietMillis)
                    {
                        Monitor.Wait(gate, (int)(quietMillis - quiet));
                        continue;
                    }
                    if (nextDelayed == long.MaxValue) return;
                    long jump = nextDelayed - (clock.ElapsedMilliseconds + skipped);
                    if (skippedHere + jump > maxSkipMillis) return;
                    skipped += jump;
                    skippedHere += jump;
                    lastActivity = clock.ElapsedMilliseconds;
                    Monitor.PulseAll(gate);
                }
            }
        }

        static void StartHttpListener()
        {
            if (httpListener != null) return;
            httpListener = new MeterListener();
            httpListener.InstrumentPublished = (instrument, listener) =>
            {
                if (instrument.Meter.Name == "System.Net.Http" && instrument.Name == "http.client.active_requests")
                    listener.EnableMeasurementEvents(instrument);
            };
            httpListener.SetMeasurementEventCallback<long>((instrument, value, tags, state) =>
            {
                Interlocked.Add(ref httpInFlight, (int)value);
                var ui = Current;
                if (ui != null)
                    lock (ui.gate)
                    {
                        ui.lastActivity = ui.clock.ElapsedMilliseconds;
                        Monitor.PulseAll(ui.gate);
                    }
            });
            httpListener.Start();
        }
    }
}
