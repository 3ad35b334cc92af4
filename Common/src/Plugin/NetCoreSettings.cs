using System;
using System.Drawing;
using System.Windows.Forms;
using Common.Net;

namespace Common.Plugin
{
	/// <summary>
	/// Всплывающая панель настройки подключения к серверу сопряжения (адрес и порт).
	/// </summary>
	public class NetCoreSettings : UserControl
	{
		public event EventHandler OkButtonClicked;

		private TextBox txtHost;
		private NumericUpDown nudPort;
		private Button btnOk;

		public NetCoreSettings()
		{
			Size = new Size(230, 84);
			Controls.Add(new Label { Text = "Сервер:", Location = new Point(4, 8), AutoSize = true });
			Controls.Add(new Label { Text = "Порт:", Location = new Point(4, 34), AutoSize = true });
			txtHost = new TextBox { Location = new Point(60, 4), Width = 164 };
			nudPort = new NumericUpDown { Location = new Point(60, 30), Width = 80, Minimum = 1, Maximum = 65535 };
			btnOk = new Button { Text = "OK", Location = new Point(149, 56), Width = 75 };
			btnOk.Click += btnOk_Click;
			Controls.Add(txtHost);
			Controls.Add(nudPort);
			Controls.Add(btnOk);

			NetCore nc = PluginManager.NetCore;
			RemoteHost = nc != null ? nc.RemoteHost : NetCore.CONST_DEFVALUE_HOST;
			RemotePort = nc != null ? nc.RemotePort : NetCore.CONST_DEFVALUE_PORT;
		}

		public string RemoteHost
		{
			get { return txtHost.Text; }
			set { txtHost.Text = value; }
		}

		public int RemotePort
		{
			get { return (int)nudPort.Value; }
			set { nudPort.Value = value; }
		}

		private void btnOk_Click(object sender, EventArgs e)
		{
			if (OkButtonClicked != null)
				OkButtonClicked(this, EventArgs.Empty);
			Form popup = FindForm();
			if (popup != null)
				popup.Close();
		}
	}
}
