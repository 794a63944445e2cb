/*
 * Shows an about dialog with a version label and a release-date label. The version comes from the
 * executing assembly, and the release date from the timestamp in the assembly file's PE header.
 * The constructor builds the designer controls first and then fills the two labels, because the
 * labels must exist before their text is set. The OK button closes the form.
 */
using System;
using System.IO;

namespace EGISGatewayAddIn
{
    /// <summary>
    /// About box showing the version and release date.
    /// </summary>
    public class aboutForm : System.Windows.Forms.Form
	{
        private System.Windows.Forms.Label lblTitle;
        private System.Windows.Forms.Label lblVersion;
        private System.Windows.Forms.Label lblOffice;
        private System.Windows.Forms.Label lblEngrDiv;
        private System.Windows.Forms.ImageList imageList1;
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Button btnOk;
        private System.Windows.Forms.Label lblReleaseDate;
        private System.Windows.Forms.PictureBox pictureBox1;


        public aboutForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			InitTextLabels();

		}

        private void btnOk_Click(object sender, System.EventArgs e)
        {
            this.Close();
        }


        private void InitTextLabels()
        {
            System.Reflection.Assembly myAssembly = System.Reflection.Assembly.GetExecutingAssembly();
            System.Reflection.AssemblyName myAssemblyName = myAssembly.GetName();
            System.Version version = myAssemblyName.Version;
            string strVersionNumber = version.ToString();
            this.lblVersion.Text = "Version: " + strVersionNumber;

            DateTime buildDate = RetrieveLinkerTimestamp();
            string formattedDate = buildDate.ToShortDateString();
            this.lblReleaseDate.Text = "Release Date: " + formattedDate;
        }

        #region getBuildDate
        /// <summary>
        /// Reads the first 2048 bytes of the assembly file. The 32-bit value at offset 60 gives
        /// where the PE header starts, and the 32-bit value 8 bytes past that is seconds since
        /// 1970; a header at 128 puts the timestamp at 136. The result is shifted by the whole
        /// hours of the local UTC offset.
        /// </summary>
        private DateTime RetrieveLinkerTimestamp()
        {
            string filePath = System.Reflection.Assembly.GetCallingAssembly().Location;
            const int c_PeHeaderOffset = 60;
            const int c_LinkerTimestampOffset = 8;
            byte[] b = new byte[2048];
            System.IO.Stream s = null;

            try
            {
                s = new System.IO.FileStream(filePath, System.IO.FileMode.Open, System.IO.FileAccess.Read);
                s.Read(b, 0, 2048);
            }
            finally
            {
                if (s != null)
                {
                    s.Close();
                }
            }

            int i = System.BitConverter.ToInt32(b, c_PeHeaderOffset);
            int secondsSince1970 = System.BitConverter.ToInt32(b, i + c_LinkerTimestampOffset);
            DateTime dt = new DateTime(1970, 1, 1, 0, 0, 0);
            dt = dt.AddSeconds(secondsSince1970);
            dt = dt.AddHours(TimeZone.CurrentTimeZone.GetUtcOffset(dt).Hours);
            return dt;
        }

        #endregion getBuildDate

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
		{
            // Disposes the designer container only on explicit disposal, not from a finalizer.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(aboutForm));
            this.lblTitle = new System.Windows.Forms.Label();
            this.lblVersion = new System.Windows.Forms.Label();
            this.lblOffice = new System.Windows.Forms.Label();
            this.lblEngrDiv = new System.Windows.Forms.Label();
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.btnOk = new System.Windows.Forms.Button();
            this.lblReleaseDate = new System.Windows.Forms.Label();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // lblTitle
            // 
            this.lblTitle.AutoSize = true;
            this.lblTitle.Font = new System.Drawing.Font("Microsoft Sans Serif", 14F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblTitle.Location = new System.Drawing.Point(57, 12);
            this.lblTitle.Name = "lblTitle";
            this.lblTitle.Size = new System.Drawing.Size(142, 24);
            this.lblTitle.TabIndex = 0;
            this.lblTitle.Text = "EGIS Gateway";
            // 
            // lblVersion
            // 
            this.lblVersion.AutoSize = true;
            this.lblVersion.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.lblVersion.Location = new System.Drawing.Point(20, 68);
            this.lblVersion.Name = "lblVersion";
            this.lblVersion.Size = new System.Drawing.Size(91, 15);
            this.lblVersion.TabIndex = 1;
            this.lblVersion.Text = "Version No:  x.y.z";
            // 
            // lblOffice
            // 
            this.lblOffice.AutoSize = true;
            this.lblOffice.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.lblOffice.Location = new System.Drawing.Point(20, 186);
            this.lblOffice.Name = "lblOffice";
            this.lblOffice.Size = new System.Drawing.Size(200, 54);
            this.lblOffice.TabIndex = 2;
            this.lblOffice.Text = "Geospatial Engineering Section\r\nExample District Office, Attn: ED-S\r\nP.O. Box" +
                " 10000\r\nSpringfield, ST 00000-0000";
            // 
            // lblEngrDiv
            // 
            this.lblEngrDiv.AutoSize = true;
            this.lblEngrDiv.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.lblEngrDiv.Location = new System.Drawing.Point(20, 136);
            this.lblEngrDiv.Name = "lblEngrDiv";
            this.lblEngrDiv.Size = new System.Drawing.Size(133, 15);
            this.lblEngrDiv.TabIndex = 3;
            this.lblEngrDiv.Text = "Engr Div ID No:  EGIS001";
            // 
            // imageList1
            // 
            this.imageList1.ColorDepth = System.Windows.Forms.ColorDepth.Depth8Bit;
            this.imageList1.ImageSize = new System.Drawing.Size(16, 16);
            this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // btnOk
            // 
            this.btnOk.Location = new System.Drawing.Point(531, 246);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new System.Drawing.Size(40, 25);
            this.btnOk.TabIndex = 6;
            this.btnOk.Text = "OK";
            this.btnOk.UseVisualStyleBackColor = true;
            this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
            // 
            // lblReleaseDate
            // 
            this.lblReleaseDate.AutoSize = true;
            this.lblReleaseDate.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.lblReleaseDate.Location = new System.Drawing.Point(20, 104);
            this.lblReleaseDate.Name = "lblReleaseDate";
            this.lblReleaseDate.Size = new System.Drawing.Size(77, 15);
            this.lblReleaseDate.TabIndex = 7;
            this.lblReleaseDate.Text = "Release Date:";
            // 
            // pictureBox1
            // 
            this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
            this.pictureBox1.Location = new System.Drawing.Point(276, 12);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(300, 228);
            this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.pictureBox1.TabIndex = 8;
            this.pictureBox1.TabStop = false;
            // 
            // aboutForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(583, 283);
            this.Controls.Add(this.pictureBox1);
            this.Controls.Add(this.lblReleaseDate);
            this.Controls.Add(this.btnOk);
            this.Controls.Add(this.lblEngrDiv);
            this.Controls.Add(this.lblOffice);
            this.Controls.Add(this.lblVersion);
            this.Controls.Add(this.lblTitle);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Fixed3D;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "aboutForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "About EGIS Gateway";
            this.TopMost = true;
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
		#endregion
	}
}
