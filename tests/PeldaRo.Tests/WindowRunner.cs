using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace PeldaRo.Tests
{
    /// <summary>
    /// Shows a window modally, as the program does, on one STA thread kept for every window (Mono's
    /// WinForms hands async results back to the thread that first ran it), and calls step every
    /// 50 ms on that thread until step answers true (or 20 s pass); then closes it and any window
    /// it left open.
    /// </summary>
    internal static class WindowRunner
    {
        private static readonly BlockingCollection<Action> windowThreadWork = StartWindowThread();

        private static BlockingCollection<Action> StartWindowThread()
        {
            var work = new BlockingCollection<Action>();
            var thread = new Thread(() =>
            {
                foreach (var action in work.GetConsumingEnumerable())
                {
                    action();
                }
            }) { IsBackground = true };
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            return work;
        }

        public static DialogResult ShowDialog(Func<Form> create, Func<Form, bool> step)
        {
            Exception error = null;
            bool done = false;
            DialogResult result = DialogResult.None;
            using (var finished = new ManualResetEventSlim())
            {
                windowThreadWork.Add(() =>
                {
                    try
                    {
                        using (var form = create())
                        using (var timer = new System.Windows.Forms.Timer() { Interval = 50 })
                        {
                            var stopwatch = Stopwatch.StartNew();
                            timer.Tick += (s, e) =>
                            {
                                try
                                {
                                    done = !form.IsDisposed && form.Visible && step(form);
                                }
                                catch (Exception ex)
                                {
                                    error = ex;
                                }
                                if (done || error != null || stopwatch.Elapsed > TimeSpan.FromSeconds(20))
                                {
                                    timer.Stop();
                                    // A message box the window left open would block its close.
                                    foreach (Form open in Application.OpenForms.Cast<Form>().ToArray())
                                    {
                                        open.Close();
                                    }
                                }
                            };
                            timer.Start();
                            result = form.ShowDialog();
                        }
                    }
                    catch (Exception ex)
                    {
                        error = ex;
                    }
                    finished.Set();
                });
                finished.Wait();
            }
            if (error != null)
            {
                throw new Exception("The window failed.", error);
            }
            Assert.True(done, "The window did not get there in time.");
            return result;
        }

        public static T Find<T>(Form form, string name) where T : Control
        {
            return (T)form.Controls.Find(name, true)[0];
        }
    }
}
