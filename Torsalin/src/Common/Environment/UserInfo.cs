/*
 * Records which Windows account, machine, OS version and process a client runs as, captured once
 * when the object is constructed, and serializes it for the wire. Login and Description fall back
 * to the account name when they are empty. Equality and hashing use login, machine name and
 * process id, so two instances match only when they describe the same process.
 */
using System.Security.Principal;
using System;
using System.Runtime.Serialization;
using Torsalin.Enums;

namespace Torsalin.Common.Environment
{
	[DataContract]
	public class UserInfo
	{
		[DataMember]
		public string id;
		[DataMember]
		private string systemName;
		[DataMember]
		public string fio;
		[DataMember]
		private string login;
		[DataMember]
		UserRole userRole;
		[DataMember]
		private string description;
		[DataMember]
		private string machineName;
		[DataMember]
		private string osVersion;
		[DataMember]
		private int processId;

		public UserInfo()
		{
			systemName = WindowsIdentity.GetCurrent().Name;
			machineName = System.Environment.MachineName;
			osVersion = System.Environment.OSVersion.ToString();
			processId = System.Diagnostics.Process.GetCurrentProcess().Id;
			userRole = UserRole.User;
		}

		public string SystemName
		{
			get { return systemName; }
		}

		public string FIO
		{
			get { return fio; }
			set { fio = value; }
		}

		public string Login
		{
			get
			{
				// A null or empty login falls back to systemName. Login therefore returns null
				// only when both are unset.
				if (!string.IsNullOrEmpty(login))
					return login;
				return systemName;
			}
			set { login = value; }
		}

		public UserRole UserRole
		{
			get { return userRole; }
			set { userRole = value; }
		}

		public string Description
		{
			get
			{
				if (!string.IsNullOrEmpty(description))
					return description;
				return systemName;
			}
			set { description = value; }
		}

		public string MachineName
		{
			get { return machineName; }
		}

		public string OSVersion
		{
			get { return osVersion; }
		}

		public int ProcessId
		{
			get { return processId; }
		}

		public override bool Equals(object obj)
		{
			UserInfo ui = obj as UserInfo;
			if (null == ui)
				return false;
			// Login and MachineName are called directly. If either is null on this instance, the
			// comparison throws instead of returning false.
			if (Login.Equals(ui.Login) &&
				MachineName.Equals(ui.MachineName))
				return ProcessId.Equals(ui.ProcessId);
			return false;
		}

		public override int GetHashCode()
		{
			// The hash combines the same three values as Equals, so instances that are equal also
			// hash the same.
			return Login.GetHashCode() ^ MachineName.GetHashCode() ^ ProcessId.GetHashCode();
		}

		public override string ToString()
		{
			string result = null;
			// This tests the raw description field, not the Description property. The property
			// never looks empty while the account name is set, so testing it would always pick the
			// longer format.
			if (string.IsNullOrEmpty(description))
				result = string.Format("{0}={1} ({2}\\{3}\\{4}) ", Login, SystemName, MachineName, ProcessId, OSVersion);
			else
				result = string.Format("{0}={1}({2}) ({3}\\{4}\\{5}) ", Login, SystemName, Description, MachineName, ProcessId, OSVersion);

			return result;
		}
	}
}
