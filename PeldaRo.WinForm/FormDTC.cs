/*
 * Shows a window that reads and clears diagnostic trouble codes through the shared DeviceLogic
 * singleton and writes a colored, timestamped log into a read-only rich text box. A read starts as
 * soon as the form loads, and each button click starts another read or a clear without awaiting
 * it. Results come back through the static DeviceEvents.OnReadDTC and OnClearDTC events, which are
 * subscribed in the constructor and removed in FormClosed. The handlers treat code "ING" as
 * progress, "OK" as success and any other code as failure, and they re-enable the matching button
 * on either final code.
 */
using PeldaRo.Core.Common;
using PeldaRo.DeviceInterface;
using PeldaRo.Core.Logic;
using System.Linq;

namespace PeldaRo.WinForm;

/// <summary>
/// DTC 功能窗口
/// </summary>
public partial class FormDTC : Form
{
    /// <summary>
    /// 启用车辆列表
    /// </summary>
    private bool enableVehicleList = false;

    /// <summary>
    /// 设备配置
    /// </summary>
    private DeviceConfig config = new DeviceConfig();

    /// <summary>
    /// The handlers are attached to static events before the controls exist, and they stay attached
    /// until FormDTC_FormClosed removes them.
    /// </summary>
    public FormDTC()
    {
        DeviceEvents.OnReadDTC += DeviceEvents_OnReadDTC;
        DeviceEvents.OnClearDTC += DeviceEvents_OnClearDTC;
        InitializeComponent();
    }

    /// <summary>
    /// 窗口加载
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void FormDTC_Load(object sender, EventArgs e)
    {
        // The read is not awaited, so Load returns at once and the outcome arrives only through
        // DeviceEvents_OnReadDTC. The same config instance is passed to every read and clear this
        // form starts.
        LogInfoDTC("Starting to read DTC...", "", true);
        var executionArgs = new DeviceLogic.ReadDTCExecutionArgs()
        {
            Config = config
        };
        Singleton<DeviceLogic>.Instance!.ReadDTCAsync(executionArgs).ConfigureAwait(false);
        // The designer creates both buttons disabled. Clear becomes usable once the form has
        // loaded; Read only when DeviceEvents_OnReadDTC gets the final code of the read started
        // here, or at once when no device is selected, so a click says so.
        buttonReadDTC.Enabled = Core.Config.Configuration.SelectedDevice == null;
        buttonClearDTC.Enabled = true;
    }

    /// <summary>
    /// Builds the version prefix for log lines. A non-blank WindowVersionTag wins: it is
    /// upper-cased when it starts with V, or else V is put in front. Otherwise ClientVersion is
    /// used, trying its second dot-separated number, then a positive first number, then all its
    /// digits joined, and falling back to V0. For example "1.23.4" gives V23, "1.x" gives V1, "5"
    /// gives V5, "build7" gives V7, and an empty version gives V0.
    /// </summary>
    private static string ResolveLogVersionTag()
    {
        var windowTag = (VersionUtilities.WindowVersionTag ?? string.Empty).Trim();
        if (!string.IsNullOrWhiteSpace(windowTag))
        {
            return windowTag.StartsWith("V", StringComparison.OrdinalIgnoreCase)
                ? windowTag.ToUpperInvariant()
                : $"V{windowTag}";
        }

        var rawVersion = (VersionUtilities.ClientVersion ?? string.Empty).Trim();
        if (string.IsNullOrWhiteSpace(rawVersion))
        {
            return "V0";
        }

        if (rawVersion.StartsWith("V", StringComparison.OrdinalIgnoreCase))
        {
            return rawVersion.ToUpperInvariant();
        }

        // Empty segments are dropped before indexing, so "1..5" becomes the parts 1 and 5 and
        // yields V5.
        var parts = rawVersion.Split('.').Select(part => part.Trim()).Where(part => part.Length > 0).ToArray();
        if (parts.Length >= 2 && int.TryParse(parts[1], out var minor))
        {
            return $"V{minor}";
        }

        if (parts.Length >= 1 && int.TryParse(parts[0], out var major) && major > 0)
        {
            return $"V{major}";
        }

        // Every digit in the string is joined, so "r1b2" becomes 12; a digit run too long for int
        // fails TryParse and falls through to V0.
        var digits = new string(rawVersion.Where(char.IsDigit).ToArray());
        if (int.TryParse(digits, out var trailingVersion) && trailingVersion > 0)
        {
            return $"V{trailingVersion}";
        }

        return "V0";
    }

    private static string BuildLogLine(string output)
    {
        // The tag is resolved again for every line, and the timestamp is local time to the second.
        return $"{ResolveLogVersionTag()} - [{DateTime.Now:HH:mm:ss}] {output}{Environment.NewLine}";
    }

    /// <summary>
    /// 日志输出至RichTextBox
    /// </summary>
    /// <param name="message"></param>
    /// <param name="action"></param>
    /// <param name="isSendAPI"></param>
    private void LogInfoDTC(string message = "", string action = "", bool isSendAPI = false)
    {
        // Invoke on a disposed control throws, so logging stops quietly once the form is gone.
        if (IsDisposed) return;
        var output = (string.IsNullOrWhiteSpace(action) ? "" : (action + ": ")) + message;
        var outputMessage = BuildLogLine(output);
        // Invoke runs the append on the UI thread and blocks until it finishes, so the device
        // events can call this from another thread. A blank message only adds an empty line to the
        // box, yet the text is still passed to LogUtilities below.
        Invoke(new Action(() =>
        {
            if (string.IsNullOrWhiteSpace(message))
            {
                richTextBoxDTC.AppendText(Environment.NewLine);
            }
            else
            {
                // SelectionColor is set before AppendText so the new text takes that color; moving
                // the caret to the end and scrolling keeps the newest line visible.
                richTextBoxDTC.SelectionColor = Color.Black;
                richTextBoxDTC.AppendText(outputMessage);
                richTextBoxDTC.SelectionStart = richTextBoxDTC.Text.Length;
                richTextBoxDTC.ScrollToCaret();
            }
        }));
        LogUtilities.LogInformation(output);
        if (isSendAPI)
        {          
            LogUtilities.LogWithAPI(outputMessage);
        }
    }    

    /// <summary>
    /// 清除DTC事件
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void DeviceEvents_OnClearDTC(object? sender, DeviceEvents.OnClearDTCEventArgs e)
    {
        // A progress message leaves the Clear button disabled from the click; only a final code
        // re-enables it.
        if (e.Code == "ING")
        {
            LogInfoDTC(e.Message, "ClearDTC", true);
        }
        else if (e.Code != "OK")
        {
            LogWarnDTC(e.Message, "ClearDTC", true);
            LogWarnDTC("Stopped to clear DTC.", "", true);
            Invoke(new Action(() =>
            {
                buttonClearDTC.Enabled = true;
            }));
        }
        else
        {
            LogInfoDTC("Finished to clear DTC.", "", true);
            Invoke(new Action(() =>
            {
                buttonClearDTC.Enabled = true;
            }));
        }
    }    

    /// <summary>
    /// 读取DTC事件
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void DeviceEvents_OnReadDTC(object? sender, DeviceEvents.OnReadDTCEventArgs e)
    {
        // On success the message, then one blue line per DTC entry, then a closing line are
        // written in that order; a null or empty DTCInfoList writes no entry lines.
        if (e.Code == "ING")
        {
            LogInfoDTC(e.Message, "ReadDTC", true);
        }
        else if (e.Code != "OK")
        {
            LogWarnDTC(e.Message, "ReadDTC", true);
            LogWarnDTC("Stopped to read DTC.", "", true);
            Invoke(new Action(() =>
            {
                buttonReadDTC.Enabled = true;
            }));
        }
        else
        {
            LogInfoDTC(e.Message ?? "", "ReadDTC", true);
            if (e.DTCInfoList != null && e.DTCInfoList.Count > 0)
            {
                foreach (var item in e.DTCInfoList)
                {
                    LogDebug($"DTC={item.DTCCode}, Status={item.DTCStatus}, Message={item.DTCMessage}", "ReadDTC", true);
                }
            }                        
            LogInfoDTC("Finished to read DTC.", "", true);
            Invoke(new Action(() =>
            {
                buttonReadDTC.Enabled = true;
            }));
        }
    }    

    /// <summary>
    /// 日志输出至RichTextBox
    /// </summary>
    /// <param name="message"></param>
    /// <param name="action"></param>
    /// <param name="isSendAPI"></param>
    private void LogDebug(string message, string action = "", bool isSendAPI = false)
    {
        // Follows the same steps as LogInfoDTC, but in blue and at debug level, and a blank
        // message still gets a full timestamped line.
        if (IsDisposed) return;
        var output = (string.IsNullOrWhiteSpace(action) ? "" : (action + ": ")) + message;
        var outputMessage = BuildLogLine(output);
        Invoke(new Action(() =>
        {
            richTextBoxDTC.SelectionColor = Color.Blue;
            richTextBoxDTC.AppendText(outputMessage);
            richTextBoxDTC.SelectionStart = richTextBoxDTC.Text.Length;
            richTextBoxDTC.ScrollToCaret();
        }));
        LogUtilities.LogDebug(output);
        if (isSendAPI)
        {            
            LogUtilities.LogWithAPI(outputMessage);
        }
    }    

    /// <summary>
    /// 窗口关闭
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void FormDTC_FormClosed(object sender, FormClosedEventArgs e)
    {
        // After this, later device results no longer reach the closed form.
        DeviceEvents.OnClearDTC -= DeviceEvents_OnClearDTC;
        DeviceEvents.OnReadDTC -= DeviceEvents_OnReadDTC;
    }    

    /// <summary>
    /// 日志输出至RichTextBox
    /// </summary>
    /// <param name="message"></param>
    /// <param name="action"></param>
    /// <param name="isSendAPI"></param>
    private void LogWarnDTC(string message, string action = "", bool isSendAPI = false)
    {
        // Orange variant used for failures, logged at warning level.
        if (IsDisposed) return;
        var output = (string.IsNullOrWhiteSpace(action) ? "" : (action + ": ")) + message;
        var outputMessage = BuildLogLine(output);
        Invoke(new Action(() =>
        {
            richTextBoxDTC.SelectionColor = Color.Orange;
            richTextBoxDTC.AppendText(outputMessage);
            richTextBoxDTC.SelectionStart = richTextBoxDTC.Text.Length;
            richTextBoxDTC.ScrollToCaret();
        }));
        LogUtilities.LogWarning(output);
        if (isSendAPI)
        {
            LogUtilities.LogWithAPI(outputMessage);
        }
    }    

    /// <summary>
    /// 读取DTC点击
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void buttonReadDTC_Click(object sender, EventArgs e)
    {
        // Without a selected device the button stays enabled and only a message box is shown.
        if (Core.Config.Configuration.SelectedDevice == null)
        {
            MessageBox.Show("Please select a device in \"Settings\"!");
            return;
        }

        //读取DTC按钮为禁用
        buttonReadDTC.Enabled = false;
        LogInfoDTC("Starting to read DTC...", "", true);

        var executionArgs = new DeviceLogic.ReadDTCExecutionArgs()
        {
            Config = config
        };
        // Not awaited: the button stays disabled until DeviceEvents_OnReadDTC receives an "OK" or
        // failure code.
        Singleton<DeviceLogic>.Instance!.ReadDTCAsync(executionArgs).ConfigureAwait(false);

    }    

    /// <summary>
    /// 清除DTC点击
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void buttonClearDTC_Click(object sender, EventArgs e)
    {
        if (Core.Config.Configuration.SelectedDevice == null)
        {
            MessageBox.Show("Please select a device in \"Settings\"!");
            return;
        }

        //清除DTC按钮为禁用
        buttonClearDTC.Enabled = false;
        LogInfoDTC("Starting to clear DTC...", "", true);

        var executionArgs = new DeviceLogic.ClearDTCExecutionArgs()
        {
            Config = config
        };
        // Not awaited: the Clear button stays disabled until DeviceEvents_OnClearDTC receives a
        // final code.
        Singleton<DeviceLogic>.Instance!.ClearDTCAsync(executionArgs).ConfigureAwait(false);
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
        // Disposes the component container only when disposing is true, then lets the base form
        // release its controls.
        if (disposing && (components != null))
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    /// <summary>
    /// 日志文本框
    /// </summary>
    private System.Windows.Forms.RichTextBox richTextBoxDTC;
    /// <summary>
    /// 读取DTC按钮
    /// </summary>
    private System.Windows.Forms.Button buttonReadDTC;
    /// <summary>
    /// 清除DTC按钮
    /// </summary>
    private System.Windows.Forms.Button buttonClearDTC;

    // 外层面板
    private Panel panelOuter = null!;

    // 按钮面板
    private Panel panelButtons = null!;

    /// <summary>
    /// 设计器自动生成方法
    /// </summary>
    private void InitializeComponent()
    {
        richTextBoxDTC = new RichTextBox();
        buttonReadDTC = new Button();
        buttonClearDTC = new Button();
        panelOuter = new Panel();
        panelButtons = new Panel();
        panelOuter.SuspendLayout();
        panelButtons.SuspendLayout();
        SuspendLayout();
        // 
        // richTextBoxDTC
        // 
        richTextBoxDTC.Location = new Point(2, 0);
        richTextBoxDTC.Margin = new Padding(2);
        richTextBoxDTC.Name = "richTextBoxDTC";
        richTextBoxDTC.ReadOnly = true;
        richTextBoxDTC.ScrollBars = RichTextBoxScrollBars.ForcedVertical;
        richTextBoxDTC.Size = new Size(631, 352);
        richTextBoxDTC.TabIndex = 0;
        richTextBoxDTC.Text = "";
        // 
        // buttonReadDTC
        // 
        buttonReadDTC.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
        buttonReadDTC.Enabled = false;
        buttonReadDTC.Location = new Point(157, 24);
        buttonReadDTC.Margin = new Padding(2);
        buttonReadDTC.Name = "buttonReadDTC";
        buttonReadDTC.Size = new Size(99, 28);
        buttonReadDTC.TabIndex = 8;
        buttonReadDTC.Text = "Read DTC";
        buttonReadDTC.UseVisualStyleBackColor = true;
        buttonReadDTC.Click += buttonReadDTC_Click;
        // 
        // buttonClearDTC
        // 
        buttonClearDTC.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
        buttonClearDTC.Enabled = false;
        buttonClearDTC.Location = new Point(349, 24);
        buttonClearDTC.Margin = new Padding(2);
        buttonClearDTC.Name = "buttonClearDTC";
        buttonClearDTC.Size = new Size(99, 28);
        buttonClearDTC.TabIndex = 9;
        buttonClearDTC.Text = "Clear DTC";
        buttonClearDTC.UseVisualStyleBackColor = true;
        buttonClearDTC.Click += buttonClearDTC_Click;
        // 
        // panelOuter
        // 
        panelOuter.BackColor = Color.Transparent;
        panelOuter.Controls.Add(panelButtons);
        panelOuter.Controls.Add(richTextBoxDTC);
        panelOuter.Location = new Point(0, 1);
        panelOuter.Name = "panelOuter";
        panelOuter.Size = new Size(633, 439);
        panelOuter.TabIndex = 10;
        // 
        // panelButtons
        // 
        panelButtons.BackColor = Color.LightGray;
        panelButtons.Controls.Add(buttonReadDTC);
        panelButtons.Controls.Add(buttonClearDTC);
        panelButtons.Location = new Point(2, 351);
        panelButtons.Name = "panelButtons";
        panelButtons.Size = new Size(631, 88);
        panelButtons.TabIndex = 10;
        // 
        // FormDTC
        // 
        AutoScaleDimensions = new SizeF(7F, 15F);
        AutoScaleMode = AutoScaleMode.Font;
        ClientSize = new Size(633, 440);
        Controls.Add(panelOuter);
        Name = "FormDTC";
        StartPosition = FormStartPosition.CenterScreen;
        Text = "DTC";
        FormClosed += FormDTC_FormClosed;
        Load += FormDTC_Load;
        panelOuter.ResumeLayout(false);
        panelButtons.ResumeLayout(false);
        ResumeLayout(false);
    }
}
