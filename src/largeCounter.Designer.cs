namespace avitest04 {
    partial class largeCounter {
        /// <summary>
        /// 必要なデザイナー変数です。
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        
        /// <summary>
        /// 使用中のリソースをすべてクリーンアップします。
        /// </summary>
        /// <param name="disposing">マネージド リソースを破棄する場合は true を指定し、その他の場合は false を指定します。</param>
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        
        #region Windows フォーム デザイナーで生成されたコード
        
        /// <summary>
        /// デザイナー サポートに必要なメソッドです。このメソッドの内容を
        /// コード エディターで変更しないでください。
        /// </summary>
        private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(largeCounter));
            this.label1 = new System.Windows.Forms.Label();
            this.counterDisplay = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(0, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(100, 23);
            this.label1.TabIndex = 2;
            // 
            // counterDisplay
            // 
            this.counterDisplay.BackColor = System.Drawing.Color.LightGray;
            this.counterDisplay.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.counterDisplay.Font = new System.Drawing.Font("Arial", 27.75F, System.Drawing.FontStyle.Bold);
            this.counterDisplay.Location = new System.Drawing.Point(0, 0);
            this.counterDisplay.Name = "counterDisplay";
            this.counterDisplay.ShortcutsEnabled = false;
            this.counterDisplay.Size = new System.Drawing.Size(183, 43);
            this.counterDisplay.TabIndex = 1;
            this.counterDisplay.TabStop = false;
            this.counterDisplay.Text = "0.0ms";
            this.counterDisplay.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.counterDisplay.SizeChanged += new System.EventHandler(this.counterDisplay_SizeChanged);
            this.counterDisplay.KeyDown += new System.Windows.Forms.KeyEventHandler(this.counterDisplay_KeyDown);
            // 
            // largeCounter
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.LightGray;
            this.ClientSize = new System.Drawing.Size(214, 43);
            this.ControlBox = false;
            this.Controls.Add(this.counterDisplay);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "largeCounter";
            this.ShowInTaskbar = false;
            this.Text = " XForm Viewer";
            this.TopMost = true;
            this.Load += new System.EventHandler(this.largeCounter_Load);
            this.LocationChanged += new System.EventHandler(this.largeCounter_LocationChanged);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.largeCounter_KeyDown);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label label1;
        public System.Windows.Forms.TextBox counterDisplay;



    }
}
