/*
 * Shows the program's windows through WindowRunner against a started ApiStandIn and, for FormDTC,
 * the Tactrix console ECU. It drives them from the step callback by reading controls found by name
 * and clicking buttons. Each step returns false until the window has loaded what it needs, so the
 * runner keeps polling. After a window closes, OnListTargets reads a logic singleton's private
 * OnList field by reflection to check that the form unsubscribed, so a closed window gets no
 * further list results.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Forms;
using PeldaRo.Api.Models.File.List;
using PeldaRo.Core.Logic;
using PeldaRo.WinForm;
using Xunit;

namespace PeldaRo.Tests
{
    /// <summary>
    /// The windows, shown as the program shows them, against the API and console stand-ins.
    /// </summary>
    public class WindowTests
    {
        [Fact]
        public async Task FormFilesListsTheFilesAndAnswersTheChosenOne()
        {
            using (await ApiStandIn.StartAsync())
            {
                // Read in FormClosing rather than after ShowDialog returns.
                FileItem chosen = null;
                var result = WindowRunner.ShowDialog(() =>
                {
                    // As FormMain reads it: the tree lets go of its selection once the dialog has closed.
                    var formFiles = new FormFiles(null, null, "06A906032HN");
                    formFiles.FormClosing += (s, e) => chosen = formFiles.SelectedFile;
                    return formFiles;
                }, form =>
                {
                    var tree = WindowRunner.Find<TreeView>(form, "treeViewFiles");
                    // No nodes yet means the list hasn't come back from the API; false waits for
                    // the next tick.
                    if (tree.Nodes.Count == 0)
                    {
                        return false;
                    }
                    // The stock file first, a separator line, then the Stage 1 file, all for
                    // calibration 06A906032HN.
                    Assert.Equal(new[] { "Stock 06A906032HN", "-------------------------------------------------------------", "Stage 1 06A906032HN" },
                        tree.Nodes.Cast<TreeNode>().Select(node => node.Text));
                    // Node index 2 is the Stage 1 file, whose Id is 2.
                    tree.SelectedNode = tree.Nodes[2];
                    WindowRunner.Find<Button>(form, "buttonOK").PerformClick();
                    return true;
                });
                Assert.Equal(DialogResult.OK, result);
                Assert.Equal(2, chosen?.Id);
                Assert.DoesNotContain(OnListTargets(FileLogic.Instance), target => target is FormFiles);
            }
        }

        /// <summary>
        /// What a logic singleton's OnList event still calls.
        /// </summary>
        private static object[] OnListTargets(object logic)
        {
            // A field-like event is stored in a private instance field of the same name holding
            // the multicast delegate, null once no handler is left.
            var handlers = (Delegate)logic.GetType().GetField("OnList", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(logic);
            // Each handler's Target is the object whose method it calls, so a form among them
            // means that form is still subscribed.
            return handlers?.GetInvocationList().Select(handler => handler.Target).ToArray() ?? new object[0];
        }

        [Fact]
        public async Task FormDTCReadsOnOpeningAndClears()
        {
            // Selects the console device with a fresh ECU, as the Tactrix tests' constructor does.
            EcuState.SelectTactrix();
            using (var api = await ApiStandIn.StartAsync())
            {
                bool clearing = false;
                WindowRunner.ShowDialog(() => new FormDTC(), form =>
                {
                    string text = WindowRunner.Find<RichTextBox>(form, "richTextBoxDTC").Text;
                    if (!text.Contains("Finished to read DTC."))
                    {
                        // Read stays disabled while the read started on opening runs.
                        Assert.False(WindowRunner.Find<Button>(form, "buttonReadDTC").Enabled);
                    }
                    // The clearing flag makes sure Clear is clicked only once, on the first tick
                    // after the read finished.
                    if (!clearing && text.Contains("Finished to read DTC."))
                    {
                        Assert.Contains("ReadDTC: DTC=P0420, Status=Stored, Message=Catalyst system efficiency below threshold", text);
                        clearing = true;
                        WindowRunner.Find<Button>(form, "buttonClearDTC").PerformClick();
                    }
                    return text.Contains("Finished to clear DTC.");
                });
                // The clear reached the console: the ECU file's DTC array is now empty.
                Assert.Equal("[]", Newtonsoft.Json.Linq.JObject.Parse(System.IO.File.ReadAllText(EcuState.FilePath))["DTCs"].ToString());
                // The clear's log entry can reach the server after the window has closed, so the
                // server's log list is polled.
                await ApiStandIn.WaitUntilAsync(() => api.Server.Data.Logs.Any(log => log.log_message.Contains("Finished to clear DTC.")));
            }
        }

        [Fact]
        public async Task FormFileListShowsThePurchasedListAndAnUnboughtRowStartsAPayment()
        {
            using (var api = await ApiStandIn.StartAsync())
            {
                string[] unbought = null;
                bool clicked = false;
                WindowRunner.ShowDialog(() => new FormFileList("06A906032HN"), form =>
                {
                    var grid = WindowRunner.Find<DataGridView>(form, "dataGridViewFiles");
                    // Waits while the grid is empty and, once a click is queued, until that queued
                    // click has run.
                    if (grid.Rows.Count == 0 || (unbought != null && !clicked))
                    {
                        return false;
                    }
                    if (clicked)
                    {
                        // The click only selected the row: the list is the one window open, and
                        // nothing was added.
                        Assert.Equal(new[] { form }, Application.OpenForms.Cast<Form>().Where(open => open.Visible));
                        Assert.Single(api.Server.Data.Transactions);
                        return true;
                    }
                    // Row order: true for the purchased file, false for the unbought one.
                    Assert.Equal(new object[] { true, false }, grid.Rows.Cast<DataGridViewRow>().Select(row => row.Cells["Action"].Value));
                    // Paints the Action cells: "Purchased", and the buy image.
                    using (var bitmap = new Bitmap(grid.Width, grid.Height))
                    {
                        grid.DrawToBitmap(bitmap, new Rectangle(0, 0, grid.Width, grid.Height));
                    }
                    unbought = grid.Rows[1].Cells.Cast<DataGridViewCell>().Select(cell => cell.Value.ToString()).ToArray();
                    // A click on the unbought row's name, as the grid raises it.
                    form.BeginInvoke(new Action(() =>
                    {
                        // BeginInvoke runs this after the step returns, outside the tick, and
                        // setting clicked first lets later ticks know the click has happened.
                        clicked = true;
                        // OnCellClick is protected, so it is invoked by reflection for the Name
                        // column of row 1.
                        typeof(DataGridView).GetMethod("OnCellClick", BindingFlags.Instance | BindingFlags.NonPublic)
                            .Invoke(grid, new object[] { new DataGridViewCellEventArgs(grid.Columns["Name"].Index, 1) });
                    }));
                    return false;
                });
                // FormFileList must have unsubscribed from PurchasedFilesLogic when it closed.
                Assert.DoesNotContain(OnListTargets(PurchasedFilesLogic.Instance), target => target is FormFileList);

                // The steps behind a click on the row's buy cell, with its cells read as the form
                // reads them.
                double amount = Convert.ToDouble(unbought[2]);
                // Adds a transaction on the server from the amount and two cells of the unbought
                // row, and answers its token.
                string token = await CustomerTransactionLogic.CustomerTransactionAdd(amount, unbought[4], unbought[0]);
                var stored = api.Server.Data.Transactions.Single(item => item.transaction_token == token);
                // The stored row is pending, for customer 1 and file 3, the unbought one.
                Assert.Equal(("pending", 1, 3), (stored.status, stored.customer_id, stored.file_id));

                // The payment link must end with the HandleTransaction address carrying the same
                // token.
                string link = new PayPalPayment(token).CreatePayment(amount, "USD");
                Assert.EndsWith("HandleTransaction?transactionToken=" + token, link);
            }
        }
    }
}
