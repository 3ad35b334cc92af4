/*
 * Settings page that binds a year, a subject and a department text to the settings source. The
 * year's range runs from the earliest year in the ter table up to the current year. Each change of
 * year reloads that year's subjects from ter into the combo and keeps the previous subject
 * selected by name when it is still there. The two buttons start downloads through one shared
 * downloader: subjects for the year, or data for the year and subject. The downloader reports back
 * through Notify, and the continuations marshal results to the UI thread.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using Common.Settings;
using DataBaseSQLite;
using Torsalin.ReferenceCollector;
using Torsalin.Interfaces.Logging;
using ObleNix.Download;
using ObleNix.Properties;


namespace ObleNix.Controls.Settings
{


  public class MACommonSets : SetsBase
  {
    /// <summary>
    /// Created in the constructor with Notify as its progress callback, and disposed in Dispose.
    /// </summary>
    private GalnoLinDownloader downloader;

    public override SettingSourceElement DataSourceElement
    {
      get { return base.DataSourceElement; }
      set
      {
        base.DataSourceElement = value;
        // Binding happens only for a non-null source, and only then is the page marked fully
        // loaded.
        if (_DataSourceElement != null)
        {
          _DataSourceElement.SetBindings("CurrentYear", numYear, false);
          int now = DateTime.Today.Year;
          // A zero year means no saved year. The current year is used only when it lies in range,
          // so with an empty ter table (Maximum stays 0) the year stays 0.
          if (numYear.Value == 0 && now >= numYear.Minimum && now <= numYear.Maximum )
          {
            numYear.Value = now;
          }
          // The subjects of the bound year are loaded even when binding left the year's value as
          // it was (the saved year equal to Minimum raises no ValueChanged).
          numYear_ValueChanged(null, new EventArgs());

          _DataSourceElement.SetBindings("SubjectCode", cmbSubject, false);
          // If the bound subject code matches no row, the first subject is selected, provided the
          // year has any.
          if (cmbSubject.SelectedIndex == -1 && cmbSubject.Items.Count > 0)
          {
            cmbSubject.SelectedIndex = 0;
          }

          _DataSourceElement.SetBindings("ControlDepartment", txtControlDep, false);
          

          FullyLoaded = true;
        }
      }
    }

    protected override void InitLayout()
    {
      base.InitLayout();

      // Centres the label and progress bar, then the download button, across the control's width.
      lblEntityName.Left = progrBarDownload.Left = Width / 2 - progrBarDownload.Width / 2;
      btnDownloadData.Left = Width/ 2 - btnDownloadData.Width / 2;

      Update();
    }

    public MACommonSets()
    {

      InitializeComponent();
      // Set after InitializeComponent, so this value replaces the one the designer code assigns.
      SetsSign = "МФОАвиа";
      DownloadRegionBtn.Enabled = false;
      downloader = new GalnoLinDownloader(Notify);

      MyDataTable dtYear = VDB.SQLExec(@"select min(year) as min from ter");

      // Changing Minimum can push Value up and raise ValueChanged, which would query subjects
      // here. The handler is detached while the range is set.
      numYear.ValueChanged -= numYear_ValueChanged;
      if (dtYear != null && dtYear.Count() > 0 && !Convert.IsDBNull(dtYear.GC(0, 0)))
      {
        numYear.Minimum = Convert.ToInt32(dtYear.GC(0, 0));
        numYear.Maximum = DateTime.Today.Year;
      }
      numYear.ValueChanged += numYear_ValueChanged;
    }



    private void numYear_ValueChanged(object sender, EventArgs e)
    {
      try
      {
        // The year is formatted with four digits and compared as text, for example 2023 becomes
        // '2023'.
        MyDataTable dtSubject = VDB.SQLExec(@"select name, year, id, cod from ter where year = '" + numYear.Value.ToString("0000") + @"' order by name");

        if (dtSubject == null)
          return;

        object oldName = null;
        DataRowView cur = cmbSubject.SelectedItem as DataRowView;
        if (cur != null)
          oldName = cur.Row["name"];

        // The source is cleared and the members are set before the new table is attached, so the
        // combo binds the table with name shown and id as value.
        cmbSubject.DataSource = null;
        cmbSubject.DisplayMember = "name";
        cmbSubject.ValueMember = "id";
        cmbSubject.DataSource = dtSubject;

        // Fetching subjects is offered only for a year that has none.
        DownloadRegionBtn.Enabled = dtSubject.Rows.Count == 0;
        // Data download needs a selected id that is a non-blank string.
        btnDownloadData.Enabled = !String.IsNullOrWhiteSpace(cmbSubject.SelectedValue as string);

        if (oldName != null)
        {
          // Single quotes are doubled for the DataTable filter: a name a'b becomes 'a''b'.
          var findRows = dtSubject.Select("name = '" + Convert.ToString(oldName).Replace("'", "''") + "'");
          if (findRows.Length > 0)
          {
            // Setting an empty value first moves the selection off the row, so selecting the found
            // id still counts as a change even when that row was already selected.
            cmbSubject.SelectedValue = "";
            cmbSubject.SelectedValue = findRows[0]["id"];
          }
        }

      }
      catch (Exception ex)
      {
        RC.Get<ILog>().Error("Ошибка при заполнении списка субъектов", ex);
        MessageBox.Show("Непредвиденная ошибка. Подробности в логе", "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
      }
    }


    private void MACommonSets_HelpRequested(object sender, HelpEventArgs hlpevent)
    {
      Help.ShowHelp(this, "Help.chm", "settings.htm");
    }

    private void DownloadRegionBtn_Click(object sender, EventArgs e)
    {
      DownloadRegionBtn.Enabled = btnDownloadData.Enabled = false;
      int year;
      // Value 2023 formats as "2023" and parses back to 2023.
      if (!int.TryParse(numYear.Value.ToString("0000"), out year))
        return;

      // The continuation runs off the UI thread, so all control changes inside it go through
      // Invoke.
      downloader.GetTer(year).ContinueWith(res =>
                                           {
                                             if (res.Exception != null)
                                               HandleTaskException(res.Exception);
                                             DownloadRegionBtn.Invoke(new Action(() =>
                                                                                 {
                                                                                   // Reloads the subjects so the newly fetched rows
                                                                                   // appear; if none arrived, fetching stays available
                                                                                   // and data download stays off.
                                                                                   numYear_ValueChanged(null, new EventArgs());
                                                                                   if (cmbSubject.Items.Count == 0)
                                                                                   {
                                                                                     DownloadRegionBtn.Enabled = true;
                                                                                     btnDownloadData.Enabled = false;
                                                                                   }
                                                                                   else
                                                                                   {
                                                                                     btnDownloadData.Enabled = true;
                                                                                   }
                                                                                 }));
                                           });
    }

    private void Notify(int? progress, string text)
    {
      // A null progress compares false on both sides and passes through; numbers outside 0–100 are
      // dropped.
      if (progress < 0 || progress > 100)
        return;

      // Invoked on this control, whose handle exists: the hidden bar has none until first shown,
      // and under Mono its Invoke would then run here and tie the bar to this worker thread.
      Invoke(new Action(() =>
      {
        // Without a number, a null text hides and resets the bar and label, while any text shows a
        // marquee bar with that text.
        if (!progress.HasValue)
        {
          if (text == null)
          {
            progrBarDownload.Visible = false;
            progrBarDownload.Value = 0;
            lblEntityName.Visible = false;
            lblEntityName.Text = "";
          }
          else
          {
            progrBarDownload.Visible = true;
            progrBarDownload.Value = 0;
            progrBarDownload.Style = ProgressBarStyle.Marquee;
            lblEntityName.Visible = true;
            lblEntityName.Text = text;
          }
        }
        else
        {
          progrBarDownload.Style = ProgressBarStyle.Continuous;
          progrBarDownload.Visible = true;
          // Numeric progress only moves forward: 40 then 30 leaves the bar at 40 until a null
          // progress resets it.
          if (progress > progrBarDownload.Value)
            progrBarDownload.Value = progress.Value;
          lblEntityName.Visible = true;
          lblEntityName.Text = text;
        }
      }));
    }

    private void btnDownloadData_Click(object sender, EventArgs e)
    {
      // The button stays disabled if the year or subject check fails, until a year change or a
      // later call enables it again.
      btnDownloadData.Enabled = false;
      int year;
      if (!int.TryParse(numYear.Value.ToString("0000"), out year))
        return;
      string subject = cmbSubject.SelectedValue as string;
      if (String.IsNullOrWhiteSpace(subject))
        return;

      downloader.DownloadData(year, subject).ContinueWith(res =>
      {
        if (res.Exception != null)
          HandleTaskException(res.Exception);
        btnDownloadData.Invoke(new Action(() =>
        {
          btnDownloadData.Enabled = true;
        }));
      });

    }

    private void HandleTaskException(AggregateException aggregateException)
    {
      if (aggregateException != null && aggregateException.InnerExceptions.Count > 0)
      {
        // Only the first inner exception is logged; a single message box is shown on the UI
        // thread.
        Exception ex = aggregateException.InnerExceptions.FirstOrDefault();
        RC.Get<ILog>().Error("Непредвиденная ошибка", ex);

        Invoke(new Action(() =>
          MessageBox.Show("Непредвиденная ошибка. Подробности в логе", "Ошибка", MessageBoxButtons.OK,
            MessageBoxIcon.Error)));
        
      }
      
    }

    private void cmbSubject_SelectedIndexChanged(object sender, EventArgs e)
    {
      // Wired to SelectionChangeCommitted, so a subject the user picks starts a data download at
      // once. Selections made in code do not.
      btnDownloadData_Click(null, null);
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        if (components != null)
        {
          components.Dispose();
        }

        // The downloader is owned by this control and released with it.
        if (downloader != null)
        {
          downloader.Dispose();
        }

      }
      base.Dispose(disposing);
    }

    #region Component Designer generated code

    private IContainer components;

    private GroupBox groupBox1;
    private ComboBox cmbSubject;
    private Label label3;
    private Panel panel1;
    private Label label1;
    private TextBox txtControlDep;
    private NumericUpDown numYear;
    private Label label2;
    private Button DownloadRegionBtn;
    private ProgressBar progrBarDownload;
    private Label lblEntityName;
    private Button btnDownloadData;
    private ToolTip toolTip1;
    private ToolTip toolTip2;

    /// <summary>
    /// Designer layout. The two fixed combo items are replaced once a subject table is bound, and
    /// Maximum 0 holds until the constructor sets the range.
    /// </summary>
    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      groupBox1 = new GroupBox();
      DownloadRegionBtn = new Button();
      txtControlDep = new System.Windows.Forms.TextBox();
      numYear = new System.Windows.Forms.NumericUpDown();
      cmbSubject = new System.Windows.Forms.ComboBox();
      label2 = new System.Windows.Forms.Label();
      label1 = new System.Windows.Forms.Label();
      label3 = new System.Windows.Forms.Label();
      panel1 = new System.Windows.Forms.Panel();
      btnDownloadData = new Button();
      lblEntityName = new Label();
      progrBarDownload = new System.Windows.Forms.ProgressBar();
      toolTip1 = new System.Windows.Forms.ToolTip(components);
      toolTip2 = new System.Windows.Forms.ToolTip(components);
      groupBox1.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(numYear)).BeginInit();
      panel1.SuspendLayout();
      SuspendLayout();
      // 
      // groupBox1
      // 
      groupBox1.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right));
      groupBox1.Controls.Add(DownloadRegionBtn);
      groupBox1.Controls.Add(txtControlDep);
      groupBox1.Controls.Add(numYear);
      groupBox1.Controls.Add(cmbSubject);
      groupBox1.Controls.Add(label2);
      groupBox1.Controls.Add(label1);
      groupBox1.Controls.Add(label3);
      groupBox1.Location = new System.Drawing.Point(3, 3);
      groupBox1.Name = "groupBox1";
      groupBox1.Size = new System.Drawing.Size(465, 110);
      groupBox1.TabIndex = 0;
      groupBox1.TabStop = false;
      // 
      // DownloadRegionBtn
      // 
      DownloadRegionBtn.Anchor = ((AnchorStyles)((AnchorStyles.Right)));
      DownloadRegionBtn.Image = global::ObleNix.Properties.Resources.down3;
      DownloadRegionBtn.Location = new System.Drawing.Point(421, 48);
      DownloadRegionBtn.Name = "DownloadRegionBtn";
      DownloadRegionBtn.Size = new System.Drawing.Size(28, 28);
      DownloadRegionBtn.TabIndex = 16;
      this.toolTip1.SetToolTip(this.DownloadRegionBtn, "Загрузить субъекты за указанный год");
      DownloadRegionBtn.UseVisualStyleBackColor = true;
      DownloadRegionBtn.Click += new EventHandler(DownloadRegionBtn_Click);
      // 
      // txtControlDep
      // 
      txtControlDep.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right)));
      txtControlDep.Location = new System.Drawing.Point(233, 78);
      txtControlDep.Name = "txtControlDep";
      txtControlDep.Size = new System.Drawing.Size(168, 20);
      txtControlDep.TabIndex = 15;
      // 
      // numYear
      // 
      numYear.Location = new System.Drawing.Point(233, 25);
      numYear.Maximum = new decimal(new int[] {
            0,
            0,
            0,
            0});
      numYear.Name = "numYear";
      numYear.Size = new System.Drawing.Size(101, 20);
      numYear.TabIndex = 14;
      numYear.ValueChanged += new EventHandler(numYear_ValueChanged);
      // 
      // cmbSubject
      // 
      cmbSubject.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right)));
      cmbSubject.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      cmbSubject.FormattingEnabled = true;
      cmbSubject.Items.AddRange(new object[] {
            "В долях градусов",
            "В градусах и минутах"});
      cmbSubject.Location = new System.Drawing.Point(233, 51);
      cmbSubject.Name = "cmbSubject";
      cmbSubject.Size = new System.Drawing.Size(168, 21);
      cmbSubject.TabIndex = 3;
      cmbSubject.SelectionChangeCommitted += new EventHandler(cmbSubject_SelectedIndexChanged);
      // 
      // label2
      // 
      label2.AutoSize = true;
      label2.Location = new System.Drawing.Point(12, 54);
      label2.Name = "label2";
      label2.Size = new System.Drawing.Size(49, 13);
      label2.TabIndex = 13;
      label2.Text = "Субъект";
      // 
      // label1
      // 
      label1.AutoSize = true;
      label1.Location = new System.Drawing.Point(12, 81);
      label1.Name = "label1";
      label1.Size = new System.Drawing.Size(206, 13);
      label1.TabIndex = 13;
      label1.Text = "Oрган управления лесным хозяйством";
      // 
      // label3
      // 
      label3.AutoSize = true;
      label3.Location = new System.Drawing.Point(12, 27);
      label3.Name = "label3";
      label3.Size = new System.Drawing.Size(72, 13);
      label3.TabIndex = 13;
      label3.Text = "Текущий год";
      // 
      // panel1
      // 
      panel1.AutoScroll = true;
      panel1.Controls.Add(btnDownloadData);
      panel1.Controls.Add(lblEntityName);
      panel1.Controls.Add(progrBarDownload);
      panel1.Controls.Add(groupBox1);
      panel1.Dock = System.Windows.Forms.DockStyle.Fill;
      panel1.Location = new System.Drawing.Point(0, 0);
      panel1.Name = "panel1";
      panel1.Size = new System.Drawing.Size(471, 258);
      panel1.TabIndex = 3;
      // 
      // btnDownloadData
      // 
      btnDownloadData.Anchor = ((AnchorStyles)((AnchorStyles.Top)));
      btnDownloadData.Location = new System.Drawing.Point(236, 119);
      btnDownloadData.Name = "btnDownloadData";
      btnDownloadData.Size = new System.Drawing.Size(216, 23);
      btnDownloadData.TabIndex = 3;
      btnDownloadData.Text = "Обновить данные справочников";
      this.toolTip2.SetToolTip(this.btnDownloadData, "Загрузить данные справочников по выбранному субъекту и году с сервера ФДС");
      btnDownloadData.UseVisualStyleBackColor = true;
      btnDownloadData.Click += new EventHandler(btnDownloadData_Click);
      // 
      // lblEntityName
      // 
      lblEntityName.Anchor = ((AnchorStyles)((AnchorStyles.Top)));
      lblEntityName.AutoSize = true;
      lblEntityName.Location = new System.Drawing.Point(115, 231);
      lblEntityName.Name = "lblEntityName";
      lblEntityName.Size = new System.Drawing.Size(0, 13);
      lblEntityName.TabIndex = 2;
      lblEntityName.Visible = false;
      // 
      // progrBarDownload
      // 
      progrBarDownload.Anchor = ((AnchorStyles)((AnchorStyles.Top)));
      progrBarDownload.Location = new System.Drawing.Point(18, 148);
      progrBarDownload.Name = "progrBarDownload";
      progrBarDownload.Size = new System.Drawing.Size(434, 23);
      progrBarDownload.Step = 1;
      progrBarDownload.Style = ProgressBarStyle.Continuous;
      progrBarDownload.TabIndex = 1;
      progrBarDownload.Visible = false;
      // 
      // MACommonSets
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(224)))), ((int)(((byte)(224)))));
      this.Controls.Add(panel1);
      this.Image = global::ObleNix.Properties.Resources.wrench;
      this.Name = "MACommonSets";
      this.SetsSign = "ПериодПож.";
      this.Size = new System.Drawing.Size(471, 258);
      this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.MACommonSets_HelpRequested);
      groupBox1.ResumeLayout(false);
      groupBox1.PerformLayout();
      ((System.ComponentModel.ISupportInitialize)(numYear)).EndInit();
      panel1.ResumeLayout(false);
      panel1.PerformLayout();
      ResumeLayout(false);

    }

    #endregion




  }
}
