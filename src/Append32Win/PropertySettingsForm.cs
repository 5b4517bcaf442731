/*
 * Dialog that edits any object in a property grid and returns OK or Cancel through its buttons.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Append32Win
{
    /// <summary>
    /// Редактирование настроек в таблице свойств
    /// </summary>
    public class PropertySettingsForm : Form
    {
        public PropertySettingsForm(object settings)
        {
            InitializeComponent();
            // The grid edits this same object in place, and SelectedObject returns that same
            // instance.
            propertyGrid.SelectedObject = settings;
        }

        /// <summary>
        /// Редактируемый объект
        /// </summary>
        public object SelectedObject
        {
            get { return propertyGrid.SelectedObject; }
        }

        private PropertyGrid propertyGrid;
        private Button buttonOk;
        private Button buttonCancel;

        private void InitializeComponent()
        {
            this.propertyGrid = new PropertyGrid();
            this.buttonOk = new Button();
            this.buttonCancel = new Button();
            this.SuspendLayout();
            // 
            // propertyGrid
            // 
            this.propertyGrid.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.propertyGrid.Location = new Point(4, 4);
            this.propertyGrid.Name = "propertyGrid";
            this.propertyGrid.Size = new Size(476, 400);
            this.propertyGrid.TabIndex = 0;
            // 
            // buttonOk
            // 
            this.buttonOk.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.buttonOk.DialogResult = DialogResult.OK;
            this.buttonOk.Location = new Point(324, 410);
            this.buttonOk.Name = "buttonOk";
            this.buttonOk.Size = new Size(75, 23);
            this.buttonOk.TabIndex = 1;
            this.buttonOk.Text = "OK";
            // 
            // buttonCancel
            // 
            this.buttonCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.buttonCancel.DialogResult = DialogResult.Cancel;
            this.buttonCancel.Location = new Point(405, 410);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new Size(75, 23);
            this.buttonCancel.TabIndex = 2;
            this.buttonCancel.Text = "Отмена";
            // 
            // PropertySettingsForm
            // 
            this.AcceptButton = this.buttonOk;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new Size(484, 441);
            this.Controls.Add(this.propertyGrid);
            this.Controls.Add(this.buttonOk);
            this.Controls.Add(this.buttonCancel);
            this.Name = "PropertySettingsForm";
            this.ShowIcon = false;
            this.Text = "Настройки";
            this.ResumeLayout(false);
        }
    }
}
