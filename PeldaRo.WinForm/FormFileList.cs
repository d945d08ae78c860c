/*
 * Lists the purchasable files for one calibration number in a grid and starts a payment when the
 * user clicks a row's Action cell. Load sends a list request through the PurchasedFilesLogic
 * singleton without awaiting it. The OnList handler then binds the returned FileItem list, styles
 * and hides columns, and attaches the painting and click handlers. Painting draws a buy image or a
 * green Purchased label in the Action column. The click handler checks the row, raises
 * ChildButtonClicked, closes the form, records a transaction and opens the returned payment link
 * in the browser.
 */
using PeldaRo.Api.Models.PurchasedFiles.GetFileList;
using PeldaRo.Core.Common;
using PeldaRo.Core.Logic;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace PeldaRo.WinForm
{
    public partial class FormFileList : Form
    {
        #region 事件

        /// <summary>
        /// 子窗口里面按钮的事件，提供给父窗口使用
        /// </summary>
        public event EventHandler? ChildButtonClicked;

        #endregion

        #region 界面列表数据

        /// <summary>
        /// 界面列表数据
        /// </summary>
        List<FileItem> fileItemData;

        #endregion

        #region 构造函数

        /// <summary>
        /// 校准编号
        /// </summary>
        string CalibrationNumber { get; set; }

        /// <summary>
        /// 校准编码
        /// </summary>
        /// <param name="calibrationNumber"></param>
        public FormFileList(string calibrationNumber)
        {
            InitializeComponent();
            this.CalibrationNumber = calibrationNumber;

            // The singleton keeps a reference to this form through OnList until the form closes.
            Singleton<PurchasedFilesLogic>.Instance!.OnList += FormFileList_OnList;
            FormClosed += (s, e) => Singleton<PurchasedFilesLogic>.Instance!.OnList -= FormFileList_OnList;
        }
        #endregion 

        #region 窗口加载

        /// <summary>
        /// 窗口加载
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FormFileList_Load(object sender, EventArgs e)
        {
           
            // The calibration number from the constructor is the only request field set; the
            // response arrives through FormFileList_OnList, not from this call.
            var executionArgs = new PurchasedFilesLogic.ListExecutionArgs()
            {
                Request = new Api.Models.BaseRequest<Api.Models.PurchasedFiles.GetFileList.ListRequestBody>()
                {
                    Body = new Api.Models.PurchasedFiles.GetFileList.ListRequestBody()
                    {
                        CalibrationNumber = this.CalibrationNumber
                    }
                }
            };
            Singleton<PurchasedFilesLogic>.Instance!.ListAsync(executionArgs).ConfigureAwait(false);
        }

        #endregion

        #region 读取列表响应

        /// <summary>
        /// 读取列表响应
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FormFileList_OnList(object? sender, PurchasedFilesLogic.OnListEventArgs e)
        {
            // Setting DialogResult to Abort closes a form shown with ShowDialog, so the caller can
            // tell this case apart by the Abort result.
            if (e.Response.Code == "UNLOGIN")
            {
                MessageBox.Show("PurchasedFiles/GetFileList: " + e.Response.Message, this.Text);
                this.DialogResult = DialogResult.Abort;
                return;
            }

            // Any other non-OK code shows the message and leaves the grid unbound and the form
            // open.
            if (e.Response.Code != "OK")
            {
                MessageBox.Show("PurchasedFiles/GetFileList: " + e.Response.Message, this.Text);
                return;
            }        

            // Binding creates one column per public FileItem property, named after it, which the
            // "Price" and "Action" lookups depend on.
            fileItemData = e.Response.Body.DataList;

            dataGridViewFiles.DataSource = fileItemData;
     
            dataGridViewFiles.ColumnHeadersDefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
          
            dataGridViewFiles.ColumnHeadersDefaultCellStyle.Font = new Font(dataGridViewFiles.Font, FontStyle.Bold);

            dataGridViewFiles.Columns["Price"].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;         

            // Columns come from FileItem property order. dataGridViewFiles_CellClick reads cells
            // 0 to 4 as id, file name, amount, status and customer id. Columns 0 and 4 are hidden
            // but keep their values.
            dataGridViewFiles.Columns[0].Visible = false;
            dataGridViewFiles.Columns[4].Visible = false;

            dataGridViewFiles.CellPainting += dataGridViewFiles_CellPainting;

            dataGridViewFiles.CellClick += dataGridViewFiles_CellClick;

        }

        #endregion

        #region 设置购买按钮和购买完成显示

        /// <summary>
        /// 单元格绘制事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void dataGridViewFiles_CellPainting(object? sender, DataGridViewCellPaintingEventArgs e)
        {
            // The Action cell holds the purchased flag; Convert.ToBoolean turns a null value into
            // false, so such a row gets the buy image.
            if (e.ColumnIndex == dataGridViewFiles.Columns["Action"].Index && e.RowIndex >= 0)
            {    
                var purchased = Convert.ToBoolean(dataGridViewFiles.Rows[e.RowIndex].Cells[e.ColumnIndex].Value);

                e.PaintBackground(e.ClipBounds, true); 

                if (!purchased)
                {

                    using (Image buyImage = PeldaRo.WinForm.Properties.Resources.buy)
                    {
                        // The image is inset 90 pixels from each side and raised 4 pixels, so a
                        // 300-pixel-wide cell gets a 120-pixel-wide image.
                        e.Graphics.DrawImage(buyImage, e.CellBounds.Left + 90, e.CellBounds.Top - 4,
                                            e.CellBounds.Width - 180, e.CellBounds.Height);
                    }
                }
                else
                {
                    //Purchased文本
                    Color textColor = Color.White;

                    e.Graphics.FillRectangle(Brushes.DarkOliveGreen, e.CellBounds);

                    Font font = new Font(e.CellStyle.Font, FontStyle.Bold);
                    TextRenderer.DrawText(e.Graphics, "Purchased", font, e.CellBounds, textColor, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);

                    using (Pen pen = new Pen(Color.Black))
                    {
                        e.Graphics.DrawRectangle(pen, e.CellBounds);
                    }

                    font.Dispose();

                    e.Handled = true;
                }               

                // Handled is set in both branches, so the grid never paints its own content in the
                // Action column.
                e.Handled = true;
            }
        }

        #endregion

        #region 获取支付连接并打开

        /// <summary>
        /// 列表点击事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void dataGridViewFiles_CellClick(object? sender, DataGridViewCellEventArgs e)
        {
            // Only a click on the Action cell of a data row starts a purchase; other cells just
            // select the row.
            if (e.RowIndex >= 0 && e.ColumnIndex == dataGridViewFiles.Columns["Action"].Index)
            {
                this.Cursor = Cursors.WaitCursor;

                var row = dataGridViewFiles.Rows[e.RowIndex];

                var id = row.Cells[0].Value.ToString(); 
                var fileName = row.Cells[1].Value.ToString();

                var fileAmount = row.Cells[2].Value.ToString();

                var status = row.Cells[3].Value.ToString();

                var customerId = row.Cells[4].Value.ToString();

                double amountDouble = Convert.ToDouble(fileAmount);

                var currency = "USD";

                // The status cell holds a bool, and bool true turns into the text "True".
                if (status == "True")
                {
                    MessageBox.Show("Already Buy This File");

                    this.Cursor = Cursors.Arrow;

                    return;
                }

                // Only an amount of exactly zero is turned away here.
                if (amountDouble == 0)
                {
                    MessageBox.Show("File Amount Not Valid");

                    this.Cursor = Cursors.Arrow;

                    return;
                }

                // Listeners are told and the form is closed before the transaction is created, so
                // the rest of this method runs after the window has closed and reports only
                // through message boxes and the browser.
                ChildButtonClicked?.Invoke(this, EventArgs.Empty);

                this.Close();

                MessageBox.Show("Please complete transaction on browser");

                // No payment is made for a transaction the server did not store.
                var token = await CustomerTransactionLogic.CustomerTransactionAdd(amountDouble, customerId!, id!);

                // A null token skips payment creation; a null or empty link leads to the failure
                // message below.
                var payLink = token == null ? null : new PayPalPayment(token).CreatePayment(amountDouble, currency);

                if (!string.IsNullOrEmpty(payLink))
                {
                    // Windows opens the link through the shell; Linux and macOS hand it to
                    // xdg-open and open. On any other platform nothing is opened and no message is
                    // shown.
                    if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
                    {
                        Process.Start(new ProcessStartInfo(payLink) { UseShellExecute = true });
                    }
                    else if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
                    {
                        Process.Start("xdg-open", payLink);
                    }
                    else if (RuntimeInformation.IsOSPlatform(OSPlatform.OSX))
                    {
                        Process.Start("open", payLink);
                    }
                }
                else
                {
                    MessageBox.Show("Payment initiation failed.");
                }

                this.Cursor = Cursors.Arrow;
            }
        }

        #endregion

        #region 窗口控制器设计器自动生成代码

        private System.ComponentModel.IContainer? components = null; 
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        DataGridView dataGridViewFiles;

        /// <summary>
        /// Builds the single grid that fills the window. Columns come from data binding, so none
        /// are declared here, and Fill mode shares the width among them.
        /// </summary>
        private void InitializeComponent()
        {
            dataGridViewFiles = new DataGridView();           

            ((System.ComponentModel.ISupportInitialize)dataGridViewFiles).BeginInit();

            SuspendLayout();

            dataGridViewFiles.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;

            dataGridViewFiles.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;

            dataGridViewFiles.Location = new Point(1, 1);

            dataGridViewFiles.Name = "dataGridViewFiles";

            dataGridViewFiles.RowTemplate.Height = 25;

            dataGridViewFiles.Size = new Size(798, 444);

            dataGridViewFiles.TabIndex = 0;           
            
            AutoScaleDimensions = new SizeF(7F, 15F);

            AutoScaleMode = AutoScaleMode.Font;

            ClientSize = new Size(800, 450);

            Controls.Add(dataGridViewFiles);

            Name = "FormFileList";

            StartPosition = FormStartPosition.CenterScreen;

            Text = "FileList";

            Load += FormFileList_Load;
            
            ((System.ComponentModel.ISupportInitialize)dataGridViewFiles).EndInit();

            ResumeLayout(false);
        }
        #endregion
    }
}
