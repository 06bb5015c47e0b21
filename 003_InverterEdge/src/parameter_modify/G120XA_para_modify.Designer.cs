namespace parameter_modify
{
    partial class G120XA_para_modify
    {
        /// <summary>
        /// 必需的设计器变量。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// 清理所有正在使用的资源。
        /// </summary>
        /// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows 窗体设计器生成的代码

        /// <summary>
        /// 设计器支持所需的方法 - 不要修改
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            this.label_Para = new System.Windows.Forms.Label();
            this.label_Index = new System.Windows.Forms.Label();
            this.label_Value = new System.Windows.Forms.Label();
            this.textBox_Para = new System.Windows.Forms.TextBox();
            this.textBox_Index = new System.Windows.Forms.TextBox();
            this.textBox_Value = new System.Windows.Forms.TextBox();
            this.button_Read = new System.Windows.Forms.Button();
            this.button_Write = new System.Windows.Forms.Button();
            this.button_Upload = new System.Windows.Forms.Button();
            this.backgroundWorker_Upload = new System.ComponentModel.BackgroundWorker();
            this.SuspendLayout();
            // 
            // label_Para
            // 
            this.label_Para.AutoSize = true;
            this.label_Para.Location = new System.Drawing.Point(40, 40);
            this.label_Para.Name = "label_Para";
            this.label_Para.Size = new System.Drawing.Size(62, 18);
            this.label_Para.TabIndex = 0;
            this.label_Para.Text = "参数号：";
            // 
            // label_Index
            // 
            this.label_Index.AutoSize = true;
            this.label_Index.Location = new System.Drawing.Point(40, 90);
            this.label_Index.Name = "label_Index";
            this.label_Index.Size = new System.Drawing.Size(62, 18);
            this.label_Index.TabIndex = 0;
            this.label_Index.Text = "索引：";
            // 
            // label_Value
            // 
            this.label_Value.AutoSize = true;
            this.label_Value.Location = new System.Drawing.Point(40, 140);
            this.label_Value.Name = "label_Value";
            this.label_Value.Size = new System.Drawing.Size(62, 18);
            this.label_Value.TabIndex = 0;
            this.label_Value.Text = "参数值：";
            // 
            // textBox_Para
            // 
            this.textBox_Para.Location = new System.Drawing.Point(130, 36);
            this.textBox_Para.Name = "textBox_Para";
            this.textBox_Para.Size = new System.Drawing.Size(191, 28);
            this.textBox_Para.TabIndex = 1;
            // 
            // textBox_Index
            // 
            this.textBox_Index.Location = new System.Drawing.Point(130, 86);
            this.textBox_Index.Name = "textBox_Index";
            this.textBox_Index.Size = new System.Drawing.Size(191, 28);
            this.textBox_Index.TabIndex = 2;
            this.textBox_Index.Text = "0";
            // 
            // textBox_Value
            // 
            this.textBox_Value.Location = new System.Drawing.Point(130, 136);
            this.textBox_Value.Name = "textBox_Value";
            this.textBox_Value.Size = new System.Drawing.Size(191, 28);
            this.textBox_Value.TabIndex = 3;
            // 
            // button_Read
            // 
            this.button_Read.Location = new System.Drawing.Point(40, 200);
            this.button_Read.Name = "button_Read";
            this.button_Read.Size = new System.Drawing.Size(89, 35);
            this.button_Read.TabIndex = 4;
            this.button_Read.Text = "读取";
            this.button_Read.UseVisualStyleBackColor = true;
            this.button_Read.Click += new System.EventHandler(this.button_Read_Click);
            // 
            // button_Write
            // 
            this.button_Write.Location = new System.Drawing.Point(135, 200);
            this.button_Write.Name = "button_Write";
            this.button_Write.Size = new System.Drawing.Size(89, 35);
            this.button_Write.TabIndex = 5;
            this.button_Write.Text = "写入";
            this.button_Write.UseVisualStyleBackColor = true;
            this.button_Write.Click += new System.EventHandler(this.button_Write_Click);
            // 
            // button_Upload
            // 
            this.button_Upload.Location = new System.Drawing.Point(230, 200);
            this.button_Upload.Name = "button_Upload";
            this.button_Upload.Size = new System.Drawing.Size(91, 35);
            this.button_Upload.TabIndex = 6;
            this.button_Upload.Text = "参数上传";
            this.button_Upload.UseVisualStyleBackColor = true;
            this.button_Upload.Click += new System.EventHandler(this.button_Upload_Click);
            // 
            // backgroundWorker_Upload
            // 
            this.backgroundWorker_Upload.DoWork += new System.ComponentModel.DoWorkEventHandler(this.backgroundWorker_Upload_DoWork);
            this.backgroundWorker_Upload.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.backgroundWorker_Upload_RunWorkerCompleted);
            // 
            // G120XA_para_modify
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(9F, 18F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(370, 270);
            this.Controls.Add(this.textBox_Para);
            this.Controls.Add(this.textBox_Index);
            this.Controls.Add(this.textBox_Value);
            this.Controls.Add(this.button_Read);
            this.Controls.Add(this.button_Write);
            this.Controls.Add(this.button_Upload);
            this.Controls.Add(this.label_Value);
            this.Controls.Add(this.label_Index);
            this.Controls.Add(this.label_Para);
            this.Name = "G120XA_para_modify";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "G120X/G120XA在线修改参数";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label label_Para;
        private System.Windows.Forms.Label label_Index;
        private System.Windows.Forms.Label label_Value;
        protected System.Windows.Forms.TextBox textBox_Para;
        protected System.Windows.Forms.TextBox textBox_Index;
        protected System.Windows.Forms.TextBox textBox_Value;
        private System.Windows.Forms.Button button_Read;
        private System.Windows.Forms.Button button_Write;
        protected System.Windows.Forms.Button button_Upload;
        private System.ComponentModel.BackgroundWorker backgroundWorker_Upload;
    }
}
