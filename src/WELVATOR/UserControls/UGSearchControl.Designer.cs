namespace WELVATOR.UserControls {
	partial class UGSearchControl {
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.SplitContainer splitContainer1;
		private System.Windows.Forms.Button bStartSearch;
		private System.Windows.Forms.Button bSearchIn;
		private System.Windows.Forms.CheckBox cbHasAttach;
		private System.Windows.Forms.TextBox tHasWords;
		private System.Windows.Forms.TextBox tSubject;
		private System.Windows.Forms.TextBox tTo;
		private System.Windows.Forms.TextBox tFrom;
		private System.Windows.Forms.TextBox tDoesntHave;
		private System.Windows.Forms.TextBox tSearchIn;
		private System.Windows.Forms.Label lDoesntHave;
		private System.Windows.Forms.Label lHasWords;
		private System.Windows.Forms.Label lTo;
		private System.Windows.Forms.Label lDateTo;
		private System.Windows.Forms.Label lDateRange;
		private System.Windows.Forms.Label lSubject;
		private System.Windows.Forms.Label lFrom;
		private System.Windows.Forms.Panel panel1;
		private UGMessageControl ugMessageControl1;
		private System.Windows.Forms.DateTimePicker dtTo;
		private System.Windows.Forms.DateTimePicker dtFrom;
		private System.Windows.Forms.ImageList ilSort;
		private System.Windows.Forms.ToolTip bSortToolTip;
		private System.Windows.Forms.MaskedTextBox tDateTo;
		private System.Windows.Forms.MaskedTextBox tDateFrom;
		private UGSearchHtmlControl ugSearchHtmlControl1;
		private System.Windows.Forms.Panel panel2;
		private System.Windows.Forms.Panel pTopControls;
		private System.Windows.Forms.LinkLabel linkNext;
		private System.Windows.Forms.LinkLabel linkPrevious;
		private System.Windows.Forms.Label lCurrentItems;
		private System.Windows.Forms.Button bSort;
		private System.Windows.Forms.CheckBox cbMarkAll;
		private System.Windows.Forms.CheckBox cbShowAll;
		private System.Windows.Forms.ComboBox cbSort;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing) {
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UGSearchControl));
			this.splitContainer1 = new System.Windows.Forms.SplitContainer();
			this.panel1 = new System.Windows.Forms.Panel();
			this.tDateTo = new System.Windows.Forms.MaskedTextBox();
			this.tDateFrom = new System.Windows.Forms.MaskedTextBox();
			this.dtTo = new System.Windows.Forms.DateTimePicker();
			this.dtFrom = new System.Windows.Forms.DateTimePicker();
			this.bSearchIn = new System.Windows.Forms.Button();
			this.lTo = new System.Windows.Forms.Label();
			this.tSearchIn = new System.Windows.Forms.TextBox();
			this.lDateTo = new System.Windows.Forms.Label();
			this.tDoesntHave = new System.Windows.Forms.TextBox();
			this.lDateRange = new System.Windows.Forms.Label();
			this.tFrom = new System.Windows.Forms.TextBox();
			this.lSubject = new System.Windows.Forms.Label();
			this.tTo = new System.Windows.Forms.TextBox();
			this.lFrom = new System.Windows.Forms.Label();
			this.tSubject = new System.Windows.Forms.TextBox();
			this.lDoesntHave = new System.Windows.Forms.Label();
			this.lHasWords = new System.Windows.Forms.Label();
			this.bStartSearch = new System.Windows.Forms.Button();
			this.tHasWords = new System.Windows.Forms.TextBox();
			this.cbHasAttach = new System.Windows.Forms.CheckBox();
			this.panel2 = new System.Windows.Forms.Panel();
			this.pTopControls = new System.Windows.Forms.Panel();
			this.linkNext = new System.Windows.Forms.LinkLabel();
			this.linkPrevious = new System.Windows.Forms.LinkLabel();
			this.lCurrentItems = new System.Windows.Forms.Label();
			this.bSort = new System.Windows.Forms.Button();
			this.ilSort = new System.Windows.Forms.ImageList(this.components);
			this.cbMarkAll = new System.Windows.Forms.CheckBox();
			this.cbShowAll = new System.Windows.Forms.CheckBox();
			this.cbSort = new System.Windows.Forms.ComboBox();
			this.ugSearchHtmlControl1 = new UGSearchHtmlControl();
			this.ugMessageControl1 = new UGMessageControl();
			this.bSortToolTip = new System.Windows.Forms.ToolTip(this.components);
			this.splitContainer1.Panel1.SuspendLayout();
			this.splitContainer1.Panel2.SuspendLayout();
			this.splitContainer1.SuspendLayout();
			this.panel1.SuspendLayout();
			this.panel2.SuspendLayout();
			this.pTopControls.SuspendLayout();
			this.SuspendLayout();
			// 
			// splitContainer1
			// 
			this.splitContainer1.BackColor = System.Drawing.SystemColors.Window;
			this.splitContainer1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.splitContainer1.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
			this.splitContainer1.Location = new System.Drawing.Point(0, 0);
			this.splitContainer1.Margin = new System.Windows.Forms.Padding(0);
			this.splitContainer1.Name = "splitContainer1";
			this.splitContainer1.Panel1.Controls.Add(this.panel1);
			this.splitContainer1.Panel1MinSize = 300;
			this.splitContainer1.Panel2.Controls.Add(this.panel2);
			this.splitContainer1.Panel2.Controls.Add(this.ugSearchHtmlControl1);
			this.splitContainer1.Size = new System.Drawing.Size(882, 452);
			this.splitContainer1.SplitterDistance = 300;
			this.splitContainer1.SplitterWidth = 3;
			this.splitContainer1.TabIndex = 0;
			// 
			// panel1
			// 
			this.panel1.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.panel1.BackColor = System.Drawing.SystemColors.Window;
			this.panel1.Controls.Add(this.tDateTo);
			this.panel1.Controls.Add(this.tDateFrom);
			this.panel1.Controls.Add(this.dtTo);
			this.panel1.Controls.Add(this.dtFrom);
			this.panel1.Controls.Add(this.bSearchIn);
			this.panel1.Controls.Add(this.lTo);
			this.panel1.Controls.Add(this.tSearchIn);
			this.panel1.Controls.Add(this.lDateTo);
			this.panel1.Controls.Add(this.tDoesntHave);
			this.panel1.Controls.Add(this.lDateRange);
			this.panel1.Controls.Add(this.tFrom);
			this.panel1.Controls.Add(this.lSubject);
			this.panel1.Controls.Add(this.tTo);
			this.panel1.Controls.Add(this.lFrom);
			this.panel1.Controls.Add(this.tSubject);
			this.panel1.Controls.Add(this.lDoesntHave);
			this.panel1.Controls.Add(this.lHasWords);
			this.panel1.Controls.Add(this.bStartSearch);
			this.panel1.Controls.Add(this.tHasWords);
			this.panel1.Controls.Add(this.cbHasAttach);
			this.panel1.Location = new System.Drawing.Point(0, 0);
			this.panel1.Margin = new System.Windows.Forms.Padding(0);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(298, 450);
			this.panel1.TabIndex = 4;
			// 
			// tDateTo
			// 
			this.tDateTo.Location = new System.Drawing.Point(197, 204);
			this.tDateTo.Name = "tDateTo";
			this.tDateTo.Size = new System.Drawing.Size(76, 20);
			this.tDateTo.TabIndex = 17;
			// 
			// tDateFrom
			// 
			this.tDateFrom.Location = new System.Drawing.Point(84, 204);
			this.tDateFrom.Name = "tDateFrom";
			this.tDateFrom.Size = new System.Drawing.Size(76, 20);
			this.tDateFrom.TabIndex = 14;
			// 
			// dtTo
			// 
			this.dtTo.Format = System.Windows.Forms.DateTimePickerFormat.Short;
			this.dtTo.Location = new System.Drawing.Point(197, 204);
			this.dtTo.Name = "dtTo";
			this.dtTo.Size = new System.Drawing.Size(92, 20);
			this.dtTo.TabIndex = 18;
			// 
			// dtFrom
			// 
			this.dtFrom.Format = System.Windows.Forms.DateTimePickerFormat.Short;
			this.dtFrom.Location = new System.Drawing.Point(84, 204);
			this.dtFrom.Name = "dtFrom";
			this.dtFrom.Size = new System.Drawing.Size(92, 20);
			this.dtFrom.TabIndex = 15;
			// 
			// bSearchIn
			// 
			this.bSearchIn.Location = new System.Drawing.Point(3, 7);
			this.bSearchIn.Name = "bSearchIn";
			this.bSearchIn.Size = new System.Drawing.Size(75, 23);
			this.bSearchIn.TabIndex = 0;
			this.bSearchIn.Text = "Search &in...";
			this.bSearchIn.UseVisualStyleBackColor = true;
			this.bSearchIn.Click += new System.EventHandler(this.bSearchIn_Click);
			// 
			// lTo
			// 
			this.lTo.AutoSize = true;
			this.lTo.Location = new System.Drawing.Point(55, 139);
			this.lTo.Name = "lTo";
			this.lTo.Size = new System.Drawing.Size(23, 13);
			this.lTo.TabIndex = 9;
			this.lTo.Text = "T&o:";
			// 
			// tSearchIn
			// 
			this.tSearchIn.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.tSearchIn.Location = new System.Drawing.Point(84, 9);
			this.tSearchIn.Name = "tSearchIn";
			this.tSearchIn.ReadOnly = true;
			this.tSearchIn.Size = new System.Drawing.Size(205, 20);
			this.tSearchIn.TabIndex = 1;
			this.tSearchIn.Text = "Entire database";
			// 
			// lDateTo
			// 
			this.lDateTo.AutoSize = true;
			this.lDateTo.Location = new System.Drawing.Point(179, 208);
			this.lDateTo.Name = "lDateTo";
			this.lDateTo.Size = new System.Drawing.Size(19, 13);
			this.lDateTo.TabIndex = 16;
			this.lDateTo.Text = "to&:";
			// 
			// tDoesntHave
			// 
			this.tDoesntHave.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.tDoesntHave.Location = new System.Drawing.Point(84, 61);
			this.tDoesntHave.Name = "tDoesntHave";
			this.tDoesntHave.Size = new System.Drawing.Size(205, 20);
			this.tDoesntHave.TabIndex = 5;
			// 
			// lDateRange
			// 
			this.lDateRange.AutoSize = true;
			this.lDateRange.Location = new System.Drawing.Point(18, 208);
			this.lDateRange.Name = "lDateRange";
			this.lDateRange.Size = new System.Drawing.Size(63, 13);
			this.lDateRange.TabIndex = 13;
			this.lDateRange.Text = "Date ran&ge:";
			// 
			// tFrom
			// 
			this.tFrom.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.tFrom.Location = new System.Drawing.Point(84, 110);
			this.tFrom.Name = "tFrom";
			this.tFrom.Size = new System.Drawing.Size(205, 20);
			this.tFrom.TabIndex = 8;
			// 
			// lSubject
			// 
			this.lSubject.AutoSize = true;
			this.lSubject.Location = new System.Drawing.Point(34, 178);
			this.lSubject.Name = "lSubject";
			this.lSubject.Size = new System.Drawing.Size(46, 13);
			this.lSubject.TabIndex = 11;
			this.lSubject.Text = "Sub&ject:";
			// 
			// tTo
			// 
			this.tTo.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.tTo.Location = new System.Drawing.Point(84, 136);
			this.tTo.Name = "tTo";
			this.tTo.Size = new System.Drawing.Size(205, 20);
			this.tTo.TabIndex = 10;
			// 
			// lFrom
			// 
			this.lFrom.AutoSize = true;
			this.lFrom.Location = new System.Drawing.Point(45, 113);
			this.lFrom.Name = "lFrom";
			this.lFrom.Size = new System.Drawing.Size(33, 13);
			this.lFrom.TabIndex = 7;
			this.lFrom.Text = "F&rom:";
			// 
			// tSubject
			// 
			this.tSubject.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.tSubject.Location = new System.Drawing.Point(84, 175);
			this.tSubject.Name = "tSubject";
			this.tSubject.Size = new System.Drawing.Size(205, 20);
			this.tSubject.TabIndex = 12;
			// 
			// lDoesntHave
			// 
			this.lDoesntHave.AutoSize = true;
			this.lDoesntHave.Location = new System.Drawing.Point(5, 64);
			this.lDoesntHave.Name = "lDoesntHave";
			this.lDoesntHave.Size = new System.Drawing.Size(73, 13);
			this.lDoesntHave.TabIndex = 4;
			this.lDoesntHave.Text = "&Doesn't have:";
			// 
			// lHasWords
			// 
			this.lHasWords.AutoSize = true;
			this.lHasWords.Location = new System.Drawing.Point(0, 38);
			this.lHasWords.Name = "lHasWords";
			this.lHasWords.Size = new System.Drawing.Size(78, 13);
			this.lHasWords.TabIndex = 2;
			this.lHasWords.Text = "Has the &words:";
			// 
			// bStartSearch
			// 
			this.bStartSearch.Location = new System.Drawing.Point(84, 250);
			this.bStartSearch.Name = "bStartSearch";
			this.bStartSearch.Size = new System.Drawing.Size(205, 23);
			this.bStartSearch.TabIndex = 19;
			this.bStartSearch.Text = "Start Sear&ch";
			this.bStartSearch.UseVisualStyleBackColor = true;
			this.bStartSearch.Click += new System.EventHandler(this.bStartSearch_Click);
			// 
			// tHasWords
			// 
			this.tHasWords.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.tHasWords.Location = new System.Drawing.Point(84, 35);
			this.tHasWords.Name = "tHasWords";
			this.tHasWords.Size = new System.Drawing.Size(205, 20);
			this.tHasWords.TabIndex = 3;
			// 
			// cbHasAttach
			// 
			this.cbHasAttach.AutoSize = true;
			this.cbHasAttach.Location = new System.Drawing.Point(84, 87);
			this.cbHasAttach.Name = "cbHasAttach";
			this.cbHasAttach.Size = new System.Drawing.Size(106, 17);
			this.cbHasAttach.TabIndex = 6;
			this.cbHasAttach.Text = "Has &attachments";
			this.cbHasAttach.UseVisualStyleBackColor = true;
			// 
			// panel2
			// 
			this.panel2.AutoScroll = true;
			this.panel2.Controls.Add(this.pTopControls);
			this.panel2.Dock = System.Windows.Forms.DockStyle.Top;
			this.panel2.Location = new System.Drawing.Point(0, 0);
			this.panel2.Name = "panel2";
			this.panel2.Size = new System.Drawing.Size(577, 63);
			this.panel2.TabIndex = 5;
			// 
			// pTopControls
			// 
			this.pTopControls.AutoScroll = true;
			this.pTopControls.AutoSize = true;
			this.pTopControls.BackColor = System.Drawing.SystemColors.Window;
			this.pTopControls.Controls.Add(this.linkNext);
			this.pTopControls.Controls.Add(this.linkPrevious);
			this.pTopControls.Controls.Add(this.lCurrentItems);
			this.pTopControls.Controls.Add(this.bSort);
			this.pTopControls.Controls.Add(this.cbMarkAll);
			this.pTopControls.Controls.Add(this.cbShowAll);
			this.pTopControls.Controls.Add(this.cbSort);
			this.pTopControls.Location = new System.Drawing.Point(0, 1);
			this.pTopControls.MinimumSize = new System.Drawing.Size(577, 53);
			this.pTopControls.Name = "pTopControls";
			this.pTopControls.Size = new System.Drawing.Size(577, 53);
			this.pTopControls.TabIndex = 6;
			// 
			// linkNext
			// 
			this.linkNext.AutoSize = true;
			this.linkNext.Location = new System.Drawing.Point(523, 17);
			this.linkNext.Name = "linkNext";
			this.linkNext.Size = new System.Drawing.Size(38, 13);
			this.linkNext.TabIndex = 26;
			this.linkNext.TabStop = true;
			this.linkNext.Text = "Next >";
			this.linkNext.Visible = false;
			this.linkNext.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkNext_LinkClicked);
			// 
			// linkPrevious
			// 
			this.linkPrevious.AutoSize = true;
			this.linkPrevious.Location = new System.Drawing.Point(320, 16);
			this.linkPrevious.Name = "linkPrevious";
			this.linkPrevious.Size = new System.Drawing.Size(57, 13);
			this.linkPrevious.TabIndex = 24;
			this.linkPrevious.TabStop = true;
			this.linkPrevious.Text = "< Previous";
			this.linkPrevious.Visible = false;
			this.linkPrevious.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkPrevious_LinkClicked);
			// 
			// lCurrentItems
			// 
			this.lCurrentItems.AutoSize = true;
			this.lCurrentItems.Location = new System.Drawing.Point(386, 17);
			this.lCurrentItems.Name = "lCurrentItems";
			this.lCurrentItems.Size = new System.Drawing.Size(123, 13);
			this.lCurrentItems.TabIndex = 25;
			this.lCurrentItems.Text = "Matches {0} to {1} of {2}";
			this.lCurrentItems.Visible = false;
			// 
			// bSort
			// 
			this.bSort.ImageIndex = 1;
			this.bSort.ImageList = this.ilSort;
			this.bSort.Location = new System.Drawing.Point(207, 11);
			this.bSort.Name = "bSort";
			this.bSort.Size = new System.Drawing.Size(34, 24);
			this.bSort.TabIndex = 22;
			this.bSort.UseVisualStyleBackColor = true;
			this.bSort.Visible = false;
			this.bSort.Click += new System.EventHandler(this.bSort_Click);
			// 
			// ilSort
			// 
			this.ilSort.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("ilSort.ImageStream")));
			this.ilSort.TransparentColor = System.Drawing.Color.Transparent;
			this.ilSort.Images.SetKeyName(0, "Down.ico");
			this.ilSort.Images.SetKeyName(1, "Up.ico");
			// 
			// cbMarkAll
			// 
			this.cbMarkAll.AutoSize = true;
			this.cbMarkAll.Location = new System.Drawing.Point(25, 15);
			this.cbMarkAll.Name = "cbMarkAll";
			this.cbMarkAll.Size = new System.Drawing.Size(63, 17);
			this.cbMarkAll.TabIndex = 20;
			this.cbMarkAll.Text = "Mark all";
			this.cbMarkAll.UseVisualStyleBackColor = true;
			this.cbMarkAll.Visible = false;
			this.cbMarkAll.CheckedChanged += new System.EventHandler(this.cbMarkAll_CheckedChanged);
			// 
			// cbShowAll
			// 
			this.cbShowAll.Appearance = System.Windows.Forms.Appearance.Button;
			this.cbShowAll.Location = new System.Drawing.Point(247, 11);
			this.cbShowAll.Name = "cbShowAll";
			this.cbShowAll.Size = new System.Drawing.Size(71, 24);
			this.cbShowAll.TabIndex = 23;
			this.cbShowAll.Text = "Show All";
			this.cbShowAll.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			this.cbShowAll.UseVisualStyleBackColor = true;
			this.cbShowAll.Visible = false;
			this.cbShowAll.CheckedChanged += new System.EventHandler(this.cbShowAll_CheckedChanged);
			// 
			// cbSort
			// 
			this.cbSort.FormattingEnabled = true;
			this.cbSort.Location = new System.Drawing.Point(94, 13);
			this.cbSort.Name = "cbSort";
			this.cbSort.Size = new System.Drawing.Size(107, 21);
			this.cbSort.TabIndex = 21;
			this.cbSort.Visible = false;
			// 
			// ugSearchHtmlControl1
			// 
			this.ugSearchHtmlControl1.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.ugSearchHtmlControl1.Location = new System.Drawing.Point(2, 61);
			this.ugSearchHtmlControl1.Name = "ugSearchHtmlControl1";
			this.ugSearchHtmlControl1.Size = new System.Drawing.Size(573, 389);
			this.ugSearchHtmlControl1.TabIndex = 4;
			// 
			// ugMessageControl1
			// 
			this.ugMessageControl1.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.ugMessageControl1.BackColor = System.Drawing.SystemColors.Control;
			this.ugMessageControl1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.ugMessageControl1.Location = new System.Drawing.Point(-1, 100);
			this.ugMessageControl1.Name = "ugMessageControl1";
			this.ugMessageControl1.Size = new System.Drawing.Size(521, 94);
			this.ugMessageControl1.TabIndex = 31;
			this.ugMessageControl1.TabStop = false;
			this.ugMessageControl1.Visible = false;
			// 
			// UGSearchControl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.splitContainer1);
			this.Controls.Add(this.ugMessageControl1);
			this.Location = new System.Drawing.Point(-1, -1);
			this.Margin = new System.Windows.Forms.Padding(0);
			this.Name = "UGSearchControl";
			this.Size = new System.Drawing.Size(882, 452);
			this.splitContainer1.Panel1.ResumeLayout(false);
			this.splitContainer1.Panel2.ResumeLayout(false);
			this.splitContainer1.ResumeLayout(false);
			this.panel1.ResumeLayout(false);
			this.panel1.PerformLayout();
			this.panel2.ResumeLayout(false);
			this.panel2.PerformLayout();
			this.pTopControls.ResumeLayout(false);
			this.pTopControls.PerformLayout();
			this.ResumeLayout(false);
		}
	}
}
