/*
 * Shows the calibration files that match the current type and calibration number and lets the user
 * pick one. On load it starts a list request through the shared FileLogic singleton, and the
 * OnList handler fills the tree and enables OK only once a successful response arrives. Picking a
 * file by OK or double-click sets DialogResult to OK, and the caller then reads SelectedFile.
 */
using PeldaRo.Api.Models;
using PeldaRo.Api.Models.File.List;
using PeldaRo.Api.Models.Vehicle.List;
using PeldaRo.Core.Logic;
using System;
using System.Windows.Forms;

namespace PeldaRo.WinForm
{
    public partial class FormFiles : Form
    {
        /// <summary>
        /// Null when nothing is selected or when a separator node is selected, because separators
        /// carry a null Tag.
        /// </summary>
        public FileItem SelectedFile
        {
            get
            {
                return treeViewFiles.SelectedNode?.Tag as FileItem;
            }
        }

        private VehicleItem? curVehicle;
        private string? curType;
        private string? curCalibrationNumber;

        public FormFiles(VehicleItem? curVehicle, string? curType, string curCalibrationNumber)
        {
            InitializeComponent();

            this.curVehicle = curVehicle;
            this.curType = curType;
            this.curCalibrationNumber = curCalibrationNumber;

            PeldaRo.Core.Common.Singleton<FileLogic>.
                Instance.OnList +=
                FileLogic_OnList;
            // The singleton lets go of this form when it closes.
            FormClosed += (s, e) => PeldaRo.Core.Common.Singleton<FileLogic>.Instance.OnList -= FileLogic_OnList;
        }

        private void FormFiles_Load(object sender, EventArgs e)
        {
            var executionArgs = new FileLogic.ListExecutionArgs();
            executionArgs.Request = new BaseRequest<PeldaRo.Api.Models.File.List.ListRequestBody>();
            executionArgs.Request.Body = new PeldaRo.Api.Models.File.List.ListRequestBody();
            executionArgs.Request.Body.Type = curType;
            executionArgs.Request.Body.CalibrationNumber = curCalibrationNumber;
            // The returned task is discarded, so this method neither waits nor sees errors;
            // results come back only through the OnList event.
            _ = PeldaRo.Core.Common.Singleton<FileLogic>.Instance.ListAsync(executionArgs).
                ConfigureAwait(false);
        }

        private void FileLogic_OnList(object? sender, FileLogic.OnListEventArgs e)
        {
            // A not-logged-in reply ends the dialog with Abort, which is distinct from the Cancel
            // set by the Cancel button.
            if (e.Response!.Code == "UNLOGIN")
            {
                MessageBox.Show("File/List: " + e.Response.Message,
                    this.Text);

                DialogResult = DialogResult.Abort;
                return;
            }

            // Any other failure shows the message but leaves the dialog open with OK still
            // disabled and reading "Waiting".
            if (e.Response!.Code != "OK")
            {
                MessageBox.Show("File/List: " + e.Response.Message,
                    this.Text);
                return;
            }

            // Nodes are added without clearing the tree first, so every OnList event raised while
            // this form is subscribed appends more entries.
            foreach (var item in e.Response.Body!.DataList!)
            {
                var node = new TreeNode();
                node.Text = item.Name;
                node.Tag = item;
                treeViewFiles.Nodes.Add(node);

                // A separator row follows each stock entry; its null Tag makes OK and double-click
                // reject it.
                if (item.Type == "OEM/Stock")
                {
                    node = new TreeNode();
                    node.Text = "-------------------------------------------------------------";
                    node.Tag = null;
                    treeViewFiles.Nodes.Add(node);
                }

            }

            treeViewFiles.ExpandAll();

            buttonOK.Enabled = true;
            buttonOK.Text = "OK";

        }

        private void buttonCancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
        }

        private void buttonOK_Click(object sender, EventArgs e)
        {
            if (SelectedFile == null)
            {
                MessageBox.Show("Please select a File!", this.Text);
                return;
            }

            DialogResult = DialogResult.OK;
        }

        private void treeViewFiles_DoubleClick(object sender, EventArgs e)
        {
            if (SelectedFile == null)
            {
                MessageBox.Show("Please select a File!", this.Text);
                return;
            }

            DialogResult = DialogResult.OK;
        }

        private void buttonPurchaseFile_Click(object sender, EventArgs e)
        {
            // Opens the purchase dialog modally for the same calibration number.
            var formFileList = new FormFileList(curCalibrationNumber);

            formFileList.ChildButtonClicked += ChildForm_ChildButtonClicked;

            formFileList.ShowDialog();
        }

        private void ChildForm_ChildButtonClicked(object sender, EventArgs e)
        {

            // Closing a modal form without an explicit result leaves DialogResult as Cancel, so
            // the caller sees no file chosen.
            this.Close();

        }
    }
}
