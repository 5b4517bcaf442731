/*
 * Modal window that shows text in a read-only, scrollable text box, closed with OK or Enter.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Append32Win
{
    /// <summary>
    /// Окно с текстом только для чтения
    /// </summary>
    public class InfoDialog : Form
    {
        public InfoDialog(string text)
        {
            InitializeComponent();
            textBoxInfo.Text = text;
        }

        private TextBox textBoxInfo;
        private Button buttonOk;

        private void InitializeComponent()
        {
            this.textBoxInfo = new TextBox();
            this.buttonOk = new Button();
            this.SuspendLayout();
            // 
            // textBoxInfo
            // 
            this.textBoxInfo.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.textBoxInfo.Location = new Point(4, 4);
            this.textBoxInfo.Multiline = true;
            this.textBoxInfo.Name = "textBoxInfo";
            this.textBoxInfo.ReadOnly = true;
            this.textBoxInfo.ScrollBars = ScrollBars.Both;
            this.textBoxInfo.Size = new Size(476, 300);
            this.textBoxInfo.TabIndex = 0;
            // 
            // buttonOk
            // 
            this.buttonOk.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.buttonOk.DialogResult = DialogResult.OK;
            this.buttonOk.Location = new Point(405, 310);
            this.buttonOk.Name = "buttonOk";
            this.buttonOk.Size = new Size(75, 23);
            this.buttonOk.TabIndex = 1;
            this.buttonOk.Text = "OK";
            // 
            // InfoDialog
            // 
            this.AcceptButton = this.buttonOk;
            this.ClientSize = new Size(484, 341);
            this.Controls.Add(this.textBoxInfo);
            this.Controls.Add(this.buttonOk);
            this.Name = "InfoDialog";
            this.ShowIcon = false;
            this.Text = "Информация";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
