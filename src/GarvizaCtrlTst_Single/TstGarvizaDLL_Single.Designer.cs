namespace Garviza.Communication.Test
{
    partial class TstGarvizaDLL_Single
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

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TstGarvizaDLL_Single));
            this.btExit = new System.Windows.Forms.Button();
            this.gbCommuniction = new System.Windows.Forms.GroupBox();
            this.txTanques = new System.Windows.Forms.TextBox();
            this.txOfe = new System.Windows.Forms.TextBox();
            this.txMessage = new System.Windows.Forms.TextBox();
            this.lbTanques = new System.Windows.Forms.Label();
            this.lbOfe = new System.Windows.Forms.Label();
            this.btClean = new System.Windows.Forms.Button();
            this.btSend = new System.Windows.Forms.Button();
            this.btConnect = new System.Windows.Forms.Button();
            this.cbCom = new System.Windows.Forms.ComboBox();
            this.lbCom = new System.Windows.Forms.Label();
            this.cbType = new System.Windows.Forms.ComboBox();
            this.lbType = new System.Windows.Forms.Label();
            this.btCreate = new System.Windows.Forms.Button();
            this.cbMessage = new System.Windows.Forms.ComboBox();
            this.lbMessage = new System.Windows.Forms.Label();
            this.gbCommuniction.SuspendLayout();
            this.SuspendLayout();
            // 
            // btExit
            // 
            this.btExit.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this.btExit.Location = new System.Drawing.Point(418, 334);
            this.btExit.Name = "btExit";
            this.btExit.Size = new System.Drawing.Size(70, 25);
            this.btExit.TabIndex = 4;
            this.btExit.Text = "Exit";
            this.btExit.UseVisualStyleBackColor = true;
            this.btExit.Click += new System.EventHandler(this.btExit_Click);
            // 
            // gbCommuniction
            // 
            this.gbCommuniction.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.gbCommuniction.Controls.Add(this.txTanques);
            this.gbCommuniction.Controls.Add(this.txOfe);
            this.gbCommuniction.Controls.Add(this.txMessage);
            this.gbCommuniction.Controls.Add(this.lbTanques);
            this.gbCommuniction.Controls.Add(this.lbMessage);
            this.gbCommuniction.Controls.Add(this.lbOfe);
            this.gbCommuniction.Controls.Add(this.btClean);
            this.gbCommuniction.Controls.Add(this.btSend);
            this.gbCommuniction.Controls.Add(this.btConnect);
            this.gbCommuniction.Controls.Add(this.cbMessage);
            this.gbCommuniction.Location = new System.Drawing.Point(12, 47);
            this.gbCommuniction.Name = "gbCommuniction";
            this.gbCommuniction.Size = new System.Drawing.Size(910, 275);
            this.gbCommuniction.TabIndex = 3;
            this.gbCommuniction.TabStop = false;
            this.gbCommuniction.Text = "Communiction";
            // 
            // txTanques
            // 
            this.txTanques.Location = new System.Drawing.Point(757, 29);
            this.txTanques.Name = "txTanques";
            this.txTanques.ReadOnly = true;
            this.txTanques.Size = new System.Drawing.Size(53, 20);
            this.txTanques.TabIndex = 8;
            // 
            // txOfe
            // 
            this.txOfe.Location = new System.Drawing.Point(757, 9);
            this.txOfe.Name = "txOfe";
            this.txOfe.ReadOnly = true;
            this.txOfe.Size = new System.Drawing.Size(53, 20);
            this.txOfe.TabIndex = 6;
            // 
            // txMessage
            // 
            this.txMessage.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.txMessage.Font = new System.Drawing.Font("Lucida Console", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txMessage.Location = new System.Drawing.Point(6, 51);
            this.txMessage.Multiline = true;
            this.txMessage.Name = "txMessage";
            this.txMessage.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.txMessage.Size = new System.Drawing.Size(898, 218);
            this.txMessage.TabIndex = 10;
            // 
            // lbTanques
            // 
            this.lbTanques.AutoSize = true;
            this.lbTanques.Location = new System.Drawing.Point(699, 32);
            this.lbTanques.Name = "lbTanques";
            this.lbTanques.Size = new System.Drawing.Size(52, 13);
            this.lbTanques.TabIndex = 7;
            this.lbTanques.Text = "Tanques:";
            // 
            // lbOfe
            // 
            this.lbOfe.AutoSize = true;
            this.lbOfe.Location = new System.Drawing.Point(699, 12);
            this.lbOfe.Name = "lbOfe";
            this.lbOfe.Size = new System.Drawing.Size(31, 13);
            this.lbOfe.TabIndex = 5;
            this.lbOfe.Text = "OFE:";
            // 
            // btClean
            // 
            this.btClean.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btClean.Location = new System.Drawing.Point(834, 24);
            this.btClean.Name = "btClean";
            this.btClean.Size = new System.Drawing.Size(70, 25);
            this.btClean.TabIndex = 9;
            this.btClean.Text = "Clean";
            this.btClean.UseVisualStyleBackColor = true;
            this.btClean.Click += new System.EventHandler(this.btClean_Click);
            // 
            // btSend
            // 
            this.btSend.Location = new System.Drawing.Point(255, 20);
            this.btSend.Name = "btSend";
            this.btSend.Size = new System.Drawing.Size(70, 25);
            this.btSend.TabIndex = 4;
            this.btSend.Text = "Send";
            this.btSend.UseVisualStyleBackColor = true;
            this.btSend.Click += new System.EventHandler(this.btSend_Click);
            // 
            // btConnect
            // 
            this.btConnect.Location = new System.Drawing.Point(13, 20);
            this.btConnect.Name = "btConnect";
            this.btConnect.Size = new System.Drawing.Size(70, 25);
            this.btConnect.TabIndex = 0;
            this.btConnect.Text = "Connect";
            this.btConnect.UseVisualStyleBackColor = true;
            this.btConnect.Click += new System.EventHandler(this.btConnect_Click);
            // 
            // cbCom
            // 
            this.cbCom.FormattingEnabled = true;
            this.cbCom.Location = new System.Drawing.Point(81, 16);
            this.cbCom.Name = "cbCom";
            this.cbCom.Size = new System.Drawing.Size(121, 21);
            this.cbCom.TabIndex = 0;
            // 
            // lbCom
            // 
            this.lbCom.AutoSize = true;
            this.lbCom.Location = new System.Drawing.Point(9, 16);
            this.lbCom.Name = "lbCom";
            this.lbCom.Size = new System.Drawing.Size(66, 13);
            this.lbCom.TabIndex = 5;
            this.lbCom.Text = "Canal Serial:";
            // 
            // cbType
            // 
            this.cbType.FormattingEnabled = true;
            this.cbType.Location = new System.Drawing.Point(289, 16);
            this.cbType.Name = "cbType";
            this.cbType.Size = new System.Drawing.Size(82, 21);
            this.cbType.TabIndex = 1;
            // 
            // lbType
            // 
            this.lbType.AutoSize = true;
            this.lbType.Location = new System.Drawing.Point(219, 16);
            this.lbType.Name = "lbType";
            this.lbType.Size = new System.Drawing.Size(64, 13);
            this.lbType.TabIndex = 6;
            this.lbType.Text = "Equip. Type";
            // 
            // btCreate
            // 
            this.btCreate.Location = new System.Drawing.Point(438, 16);
            this.btCreate.Name = "btCreate";
            this.btCreate.Size = new System.Drawing.Size(70, 25);
            this.btCreate.TabIndex = 2;
            this.btCreate.Text = "Open";
            this.btCreate.UseVisualStyleBackColor = true;
            this.btCreate.Click += new System.EventHandler(this.btCreate_Click);
            // 
            // cbMessage
            // 
            this.cbMessage.FormattingEnabled = true;
            this.cbMessage.Location = new System.Drawing.Point(159, 24);
            this.cbMessage.Name = "cbMessage";
            this.cbMessage.Size = new System.Drawing.Size(78, 21);
            this.cbMessage.TabIndex = 3;
            // 
            // lbMessage
            // 
            this.lbMessage.AutoSize = true;
            this.lbMessage.Location = new System.Drawing.Point(156, 9);
            this.lbMessage.Name = "lbMessage";
            this.lbMessage.Size = new System.Drawing.Size(81, 13);
            this.lbMessage.TabIndex = 5;
            this.lbMessage.Text = "Message Send:";
            // 
            // TstGarvizaDLL_Single
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(934, 371);
            this.Controls.Add(this.lbType);
            this.Controls.Add(this.lbCom);
            this.Controls.Add(this.cbType);
            this.Controls.Add(this.cbCom);
            this.Controls.Add(this.gbCommuniction);
            this.Controls.Add(this.btCreate);
            this.Controls.Add(this.btExit);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MinimumSize = new System.Drawing.Size(950, 410);
            this.Name = "TstGarvizaCommunication";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
            this.Text = "Teste de Comunicação Garviza";
            this.gbCommuniction.ResumeLayout(false);
            this.gbCommuniction.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Button btExit;
        private System.Windows.Forms.GroupBox gbCommuniction;
        private System.Windows.Forms.Button btConnect;
        private System.Windows.Forms.TextBox txMessage;
        private System.Windows.Forms.ComboBox cbCom;
        private System.Windows.Forms.Label lbCom;
        private System.Windows.Forms.ComboBox cbType;
        private System.Windows.Forms.Label lbType;
        private System.Windows.Forms.Button btCreate;
        private System.Windows.Forms.Button btSend;
        private System.Windows.Forms.Button btClean;
        private System.Windows.Forms.TextBox txTanques;
        private System.Windows.Forms.TextBox txOfe;
        private System.Windows.Forms.Label lbTanques;
        private System.Windows.Forms.Label lbOfe;
        private System.Windows.Forms.Label lbMessage;
        private System.Windows.Forms.ComboBox cbMessage;
    }
}
