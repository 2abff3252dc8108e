/*
 * Shows a modal progress window while a work delegate runs on a background thread, and moves
 * messages and progress updates from any thread onto the window's thread. SetWork must be called
 * before InitAndShow. The thread starts only once the window has been shown, and it closes the
 * window however the work ends. Debug messages are dropped, while info, warning and error messages
 * replace the label text.
 */
using System;
using System.Threading;
using System.Windows.Forms;

namespace odct.View {
  /// <summary>
  /// Messenger that shows a collection's progress in a small window: the work runs on its own
  /// thread, updates may come from any thread, and the window closes when the work ends.
  /// </summary>
  public class MessageProgress : Messenger {
    private System.Windows.Forms.Form Window;
    private System.Windows.Forms.TableLayoutPanel ProgressLayout;
    private System.Windows.Forms.Label MessageLabel;
    private System.Windows.Forms.ProgressBar Bar;
    private System.Windows.Forms.Button CancelButton;

    private Action<object> work;
    private Thread worker;

    public void SetWork(Action<object> work) {
      this.work = work;
    }

    /// <summary>
    /// Shows the window until the work ends or Cancel is pressed; Cancel stops the work, then calls
    /// onCancel.
    /// </summary>
    public void InitAndShow(int maxWork, Action<object> onCancel) {
      InitializeComponent(maxWork);
      worker = new Thread(() => {
        try {
          work(null);
        } catch (ThreadAbortException) {
          Thread.ResetAbort();
        } finally {
          OnWindow(() => Window.Close());
        }
      });
      worker.IsBackground = true;
      // Starting on Shown means the window's handle exists before the worker's first BeginInvoke,
      // so early messages are not silently dropped by OnWindow.
      Window.Shown += (sender, e) => worker.Start();
      CancelButton.Click += (sender, e) => {
        worker.Abort();
        onCancel(null);
        Window.Close();
      };
      Window.ShowDialog();
    }

    public override void sendDebug(string message) { }

    public override void sendInfo(string message) {
      ShowMessage(message);
    }

    public override void sendWarning(string message) {
      ShowMessage(message);
    }

    public override void sendError(string message) {
      ShowMessage(message);
    }

    public override void update(updateObject o) {
      base.update(o);
      OnWindow(() => {
        if (o.resetTo.HasValue) {
          Bar.Value = 0;
          Bar.Maximum = o.resetTo.Value;
        }
        if (o.adjustMaxBy.HasValue) {
          // The maximum never goes below 0. For example, a maximum of 5 with adjustMaxBy of -8
          // gives 0.
          Bar.Maximum = Math.Max(Bar.Maximum + o.adjustMaxBy.Value, 0);
        }
        if (o.progress.HasValue) {
          // Progress is clamped to the maximum. For example, a value of 8 with a maximum of 10 and
          // progress of 5 gives 10, not 13.
          Bar.Value = Math.Min(Bar.Value + o.progress.Value, Bar.Maximum);
        }
      });
    }

    private void ShowMessage(string message) {
      OnWindow(() => MessageLabel.Text = message.Trim());
    }

    /// <summary>
    /// Runs the action on the window's thread; once the window is closed there is nothing to show.
    /// </summary>
    private void OnWindow(Action action) {
      try {
        // BeginInvoke throws InvalidOperationException when the form has no handle, which happens
        // before it is shown or after it is closed; the update is then discarded.
        Window.BeginInvoke(action);
      } catch (InvalidOperationException) {
      }
    }

    private void InitializeComponent(int maxWork) {
      this.Window = new System.Windows.Forms.Form();
      this.ProgressLayout = new System.Windows.Forms.TableLayoutPanel();
      this.MessageLabel = new System.Windows.Forms.Label();
      this.Bar = new System.Windows.Forms.ProgressBar();
      this.CancelButton = new System.Windows.Forms.Button();
      this.ProgressLayout.SuspendLayout();
      this.Window.SuspendLayout();
      //
      // ProgressLayout
      //
      this.ProgressLayout.ColumnCount = 1;
      this.ProgressLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
      this.ProgressLayout.Controls.Add(this.MessageLabel, 0, 0);
      this.ProgressLayout.Controls.Add(this.Bar, 0, 1);
      this.ProgressLayout.Controls.Add(this.CancelButton, 0, 2);
      this.ProgressLayout.Dock = System.Windows.Forms.DockStyle.Fill;
      this.ProgressLayout.RowCount = 3;
      this.ProgressLayout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
      this.ProgressLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
      this.ProgressLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
      //
      // MessageLabel
      //
      this.MessageLabel.Dock = System.Windows.Forms.DockStyle.Fill;
      this.MessageLabel.Text = "Starting collection...";
      //
      // Bar
      //
      this.Bar.Dock = System.Windows.Forms.DockStyle.Fill;
      this.Bar.Maximum = Math.Max(maxWork, 0);
      //
      // CancelButton
      //
      this.CancelButton.Anchor = System.Windows.Forms.AnchorStyles.None;
      this.CancelButton.Size = new System.Drawing.Size(75, 29);
      this.CancelButton.Text = "&Cancel";
      //
      // Window
      //
      this.Window.ClientSize = new System.Drawing.Size(480, 140);
      this.Window.ControlBox = false;
      this.Window.Controls.Add(this.ProgressLayout);
      this.Window.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
      this.Window.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
      this.Window.Text = "Collecting";
      this.ProgressLayout.ResumeLayout(false);
      this.Window.ResumeLayout(false);
    }
  }
}
