using PeldaRo.Core.Common;
using PeldaRo.Core.Logic;
using PeldaRo.DeviceInterface;

namespace PeldaRo.WinForm;

/// <summary>
/// 主窗口
/// </summary>
public partial class FormMain : Form
{
    /// <summary>
    /// 设备配置
    /// </summary>
    private DeviceConfig config = new DeviceConfig();

    /// <summary>
    /// The calibration number of the last identified ECU; FormFiles lists its files.
    /// </summary>
    private string? calibrationNumber;

    public FormMain()
    {
        // The handlers are attached to singletons and static events; FormMain_FormClosed removes them.
        Singleton<SpecialFunctionLogic>.Instance.OnDo += SpecialFunctionLogic_OnDo;
        DeviceEvents.OnIdentify += DeviceEvents_OnIdentify;
        DeviceEvents.OnWriteTune += DeviceEvents_OnWriteTune;
        InitializeComponent();
    }

    /// <summary>
    /// 日志输出至RichTextBox
    /// </summary>
    /// <param name="message"></param>
    /// <param name="action"></param>
    private void LogInfo(string message, string action = "")
    {
        if (IsDisposed) return;
        var output = (string.IsNullOrWhiteSpace(action) ? "" : (action + ": ")) + message;
        Invoke(new Action(() =>
        {
            richTextBoxLog.AppendText($"[{DateTime.Now:HH:mm:ss}] {output}{Environment.NewLine}");
            richTextBoxLog.SelectionStart = richTextBoxLog.Text.Length;
            richTextBoxLog.ScrollToCaret();
        }));
        LogUtilities.LogInformation(output);
    }

    /// <summary>
    /// 特殊功能点击
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void buttonSpecialFunction_Click(object sender, EventArgs e)
    {
        if (Core.Config.Configuration.SelectedDevice == null)
        {
            MessageBox.Show("Please select a device in \"Settings\"!");
            return;
        }

        // The button stays disabled until the run ends with OK or NG; no file chosen ends with NG.
        buttonSpecialFunction.Enabled = false;
        var executionArgs = new SpecialFunctionLogic.DoExecutionArgs()
        {
            Config = config
        };
        Singleton<SpecialFunctionLogic>.Instance.DoAsync(executionArgs).ConfigureAwait(false);
    }

    /// <summary>
    /// 特殊功能事件
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void SpecialFunctionLogic_OnDo(object sender, SpecialFunctionLogic.OnDoEventArgs e)
    {
        if (e.Code == "CHOOSING")
        {
            // DoAsync reads SelectedFile right after this handler returns, so the choice is made
            // here, synchronously.
            Invoke(new Action(() =>
            {
                using (var formFiles = new FormFiles(null, null, calibrationNumber!))
                {
                    // Under Mono the tree lets go of its selection once the dialog has closed, so the
                    // choice is read while it closes.
                    Api.Models.File.List.FileItem? chosenFile = null;
                    formFiles.FormClosing += (s, args) => chosenFile = formFiles.SelectedFile;
                    Singleton<SpecialFunctionLogic>.Instance.SelectedFile = formFiles.ShowDialog(this) == DialogResult.OK ? chosenFile : null;
                }
            }));
            LogInfo(Singleton<SpecialFunctionLogic>.Instance.SelectedFile?.Name ?? "No file chosen.", "Choose");
            return;
        }

        if (!string.IsNullOrWhiteSpace(e.Message))
        {
            LogInfo(e.Message, "Special Function");
        }
        if (e.Code == "OK" || e.Code == "NG")
        {
            LogInfo(e.Code == "OK" ? "Finished." : "Stopped.", "Special Function");
            Invoke(new Action(() =>
            {
                buttonSpecialFunction.Enabled = true;
            }));
        }
    }

    /// <summary>
    /// 识别事件
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void DeviceEvents_OnIdentify(object sender, DeviceEvents.OnIdentifyEventArgs e)
    {
        if (e.ECUInfo != null)
        {
            calibrationNumber = e.ECUInfo.CalibrationNumber;
            LogInfo($"VIN={e.ECUInfo.VIN}, Calibration={e.ECUInfo.CalibrationNumber}", "Identify");
        }
        LogInfo($"{e.Code} {e.Message}", "Identify");
    }

    /// <summary>
    /// 写入事件
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void DeviceEvents_OnWriteTune(object sender, DeviceEvents.OnWriteTuneEventArgs e)
    {
        LogInfo($"{e.Percentage:0}% {e.Message}", "WriteTune");
    }

    /// <summary>
    /// DTC点击
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void buttonDTC_Click(object sender, EventArgs e)
    {
        using (var formDTC = new FormDTC())
        {
            formDTC.ShowDialog(this);
        }
    }

    /// <summary>
    /// 窗口关闭
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void FormMain_FormClosed(object sender, FormClosedEventArgs e)
    {
        Singleton<SpecialFunctionLogic>.Instance.OnDo -= SpecialFunctionLogic_OnDo;
        DeviceEvents.OnIdentify -= DeviceEvents_OnIdentify;
        DeviceEvents.OnWriteTune -= DeviceEvents_OnWriteTune;
    }

    /// <summary>
    /// 窗口控制器
    /// </summary>
    private System.ComponentModel.IContainer? components = null;

    /// <summary>
    /// 窗口释放
    /// </summary>
    /// <param name="disposing"></param>
    protected override void Dispose(bool disposing)
    {
        if (disposing && (components != null))
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    /// <summary>
    /// 日志文本框
    /// </summary>
    private RichTextBox richTextBoxLog = null!;
    /// <summary>
    /// 特殊功能按钮
    /// </summary>
    private Button buttonSpecialFunction = null!;
    /// <summary>
    /// DTC按钮
    /// </summary>
    private Button buttonDTC = null!;

    // 按钮面板
    private Panel panelButtons = null!;

    /// <summary>
    /// 设计器自动生成方法
    /// </summary>
    private void InitializeComponent()
    {
        richTextBoxLog = new RichTextBox();
        buttonSpecialFunction = new Button();
        buttonDTC = new Button();
        panelButtons = new Panel();
        panelButtons.SuspendLayout();
        SuspendLayout();
        // 
        // richTextBoxLog
        // 
        richTextBoxLog.Dock = DockStyle.Fill;
        richTextBoxLog.Name = "richTextBoxLog";
        richTextBoxLog.ReadOnly = true;
        richTextBoxLog.ScrollBars = RichTextBoxScrollBars.ForcedVertical;
        richTextBoxLog.TabIndex = 0;
        richTextBoxLog.Text = "";
        // 
        // buttonSpecialFunction
        // 
        buttonSpecialFunction.Location = new Point(157, 24);
        buttonSpecialFunction.Name = "buttonSpecialFunction";
        buttonSpecialFunction.Size = new Size(130, 28);
        buttonSpecialFunction.TabIndex = 1;
        buttonSpecialFunction.Text = "Special Function";
        buttonSpecialFunction.UseVisualStyleBackColor = true;
        buttonSpecialFunction.Click += buttonSpecialFunction_Click;
        // 
        // buttonDTC
        // 
        buttonDTC.Location = new Point(349, 24);
        buttonDTC.Name = "buttonDTC";
        buttonDTC.Size = new Size(130, 28);
        buttonDTC.TabIndex = 2;
        buttonDTC.Text = "DTC";
        buttonDTC.UseVisualStyleBackColor = true;
        buttonDTC.Click += buttonDTC_Click;
        // 
        // panelButtons
        // 
        panelButtons.BackColor = Color.LightGray;
        panelButtons.Controls.Add(buttonSpecialFunction);
        panelButtons.Controls.Add(buttonDTC);
        panelButtons.Dock = DockStyle.Bottom;
        panelButtons.Name = "panelButtons";
        panelButtons.Size = new Size(633, 88);
        panelButtons.TabIndex = 3;
        // 
        // FormMain
        // 
        AutoScaleDimensions = new SizeF(7F, 15F);
        AutoScaleMode = AutoScaleMode.Font;
        ClientSize = new Size(633, 440);
        Controls.Add(richTextBoxLog);
        Controls.Add(panelButtons);
        Name = "FormMain";
        StartPosition = FormStartPosition.CenterScreen;
        Text = "PeldaRo";
        FormClosed += FormMain_FormClosed;
        panelButtons.ResumeLayout(false);
        ResumeLayout(false);
    }
}
