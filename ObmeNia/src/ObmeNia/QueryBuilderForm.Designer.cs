namespace ObmeNia
{
    partial class QueryBuilderForm
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.columnsLabel = new System.Windows.Forms.Label();
            this.columnsListBox = new System.Windows.Forms.CheckedListBox();
            this.conditionsLabel = new System.Windows.Forms.Label();
            this.conditionAttributeComboBox = new System.Windows.Forms.ComboBox();
            this.conditionOperatorComboBox = new System.Windows.Forms.ComboBox();
            this.conditionValueTextBox = new System.Windows.Forms.TextBox();
            this.addConditionButton = new System.Windows.Forms.Button();
            this.removeConditionButton = new System.Windows.Forms.Button();
            this.conditionsListBox = new System.Windows.Forms.ListBox();
            this.matchLabel = new System.Windows.Forms.Label();
            this.matchComboBox = new System.Windows.Forms.ComboBox();
            this.loadQueryButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // columnsLabel
            // 
            this.columnsLabel.AutoSize = true;
            this.columnsLabel.Location = new System.Drawing.Point(12, 9);
            this.columnsLabel.Name = "columnsLabel";
            this.columnsLabel.Text = "Columns";
            // 
            // columnsListBox
            // 
            this.columnsListBox.CheckOnClick = true;
            this.columnsListBox.Location = new System.Drawing.Point(12, 28);
            this.columnsListBox.Name = "columnsListBox";
            this.columnsListBox.Size = new System.Drawing.Size(250, 380);
            this.columnsListBox.TabIndex = 0;
            // 
            // conditionsLabel
            // 
            this.conditionsLabel.AutoSize = true;
            this.conditionsLabel.Location = new System.Drawing.Point(280, 9);
            this.conditionsLabel.Name = "conditionsLabel";
            this.conditionsLabel.Text = "Conditions";
            // 
            // conditionAttributeComboBox
            // 
            this.conditionAttributeComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.conditionAttributeComboBox.Location = new System.Drawing.Point(280, 28);
            this.conditionAttributeComboBox.Name = "conditionAttributeComboBox";
            this.conditionAttributeComboBox.Size = new System.Drawing.Size(260, 21);
            this.conditionAttributeComboBox.TabIndex = 1;
            // 
            // conditionOperatorComboBox
            // 
            this.conditionOperatorComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.conditionOperatorComboBox.Location = new System.Drawing.Point(280, 58);
            this.conditionOperatorComboBox.Name = "conditionOperatorComboBox";
            this.conditionOperatorComboBox.Size = new System.Drawing.Size(130, 21);
            this.conditionOperatorComboBox.TabIndex = 2;
            // 
            // conditionValueTextBox
            // 
            this.conditionValueTextBox.Location = new System.Drawing.Point(420, 58);
            this.conditionValueTextBox.Name = "conditionValueTextBox";
            this.conditionValueTextBox.Size = new System.Drawing.Size(120, 20);
            this.conditionValueTextBox.TabIndex = 3;
            // 
            // addConditionButton
            // 
            this.addConditionButton.Location = new System.Drawing.Point(280, 88);
            this.addConditionButton.Name = "addConditionButton";
            this.addConditionButton.Size = new System.Drawing.Size(75, 23);
            this.addConditionButton.TabIndex = 4;
            this.addConditionButton.Text = "Add";
            this.addConditionButton.Click += new System.EventHandler(this.OnAddCondition);
            // 
            // removeConditionButton
            // 
            this.removeConditionButton.Location = new System.Drawing.Point(365, 88);
            this.removeConditionButton.Name = "removeConditionButton";
            this.removeConditionButton.Size = new System.Drawing.Size(75, 23);
            this.removeConditionButton.TabIndex = 5;
            this.removeConditionButton.Text = "Remove";
            this.removeConditionButton.Click += new System.EventHandler(this.OnRemoveCondition);
            // 
            // conditionsListBox
            // 
            this.conditionsListBox.Location = new System.Drawing.Point(280, 118);
            this.conditionsListBox.Name = "conditionsListBox";
            this.conditionsListBox.Size = new System.Drawing.Size(260, 225);
            this.conditionsListBox.TabIndex = 6;
            // 
            // matchLabel
            // 
            this.matchLabel.AutoSize = true;
            this.matchLabel.Location = new System.Drawing.Point(280, 362);
            this.matchLabel.Name = "matchLabel";
            this.matchLabel.Text = "Match";
            // 
            // matchComboBox
            // 
            this.matchComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.matchComboBox.Location = new System.Drawing.Point(330, 358);
            this.matchComboBox.Name = "matchComboBox";
            this.matchComboBox.Size = new System.Drawing.Size(80, 21);
            this.matchComboBox.TabIndex = 7;
            // 
            // loadQueryButton
            // 
            this.loadQueryButton.Location = new System.Drawing.Point(360, 420);
            this.loadQueryButton.Name = "loadQueryButton";
            this.loadQueryButton.Size = new System.Drawing.Size(90, 23);
            this.loadQueryButton.TabIndex = 8;
            this.loadQueryButton.Text = "Load Query";
            this.loadQueryButton.Click += new System.EventHandler(this.OnLoadQuery);
            // 
            // cancelButton
            // 
            this.cancelButton.Location = new System.Drawing.Point(460, 420);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(80, 23);
            this.cancelButton.TabIndex = 9;
            this.cancelButton.Text = "Cancel";
            this.cancelButton.Click += new System.EventHandler(this.OnCancel);
            // 
            // QueryBuilderForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(556, 456);
            this.Controls.Add(this.columnsLabel);
            this.Controls.Add(this.columnsListBox);
            this.Controls.Add(this.conditionsLabel);
            this.Controls.Add(this.conditionAttributeComboBox);
            this.Controls.Add(this.conditionOperatorComboBox);
            this.Controls.Add(this.conditionValueTextBox);
            this.Controls.Add(this.addConditionButton);
            this.Controls.Add(this.removeConditionButton);
            this.Controls.Add(this.conditionsListBox);
            this.Controls.Add(this.matchLabel);
            this.Controls.Add(this.matchComboBox);
            this.Controls.Add(this.loadQueryButton);
            this.Controls.Add(this.cancelButton);
            this.Name = "QueryBuilderForm";
            this.Text = "Query Builder";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Label columnsLabel;
        private System.Windows.Forms.CheckedListBox columnsListBox;
        private System.Windows.Forms.Label conditionsLabel;
        private System.Windows.Forms.ComboBox conditionAttributeComboBox;
        private System.Windows.Forms.ComboBox conditionOperatorComboBox;
        private System.Windows.Forms.TextBox conditionValueTextBox;
        private System.Windows.Forms.Button addConditionButton;
        private System.Windows.Forms.Button removeConditionButton;
        private System.Windows.Forms.ListBox conditionsListBox;
        private System.Windows.Forms.Label matchLabel;
        private System.Windows.Forms.ComboBox matchComboBox;
        private System.Windows.Forms.Button loadQueryButton;
        private System.Windows.Forms.Button cancelButton;
    }
}
