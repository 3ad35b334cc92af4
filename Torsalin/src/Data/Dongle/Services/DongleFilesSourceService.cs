using System;
using System.IO;
using Torsalin.Security.Dongle.Interfaces;
using Data.Dongle.Model;
using System.Text;
using System.Collections.Generic;
using System.Linq;
namespace Data.Dongle.Services {
	/// <summary>
	/// ‘айловый источник данных ключей.
	/// </summary>
	public class DongleFilesSourceService : IDongleDataBaseService {
		/// <summary>
		/// ѕуть дл€ хранение файлов данных ключей.
		/// </summary>
		private string donglesPath;
		/// <summary>
		/// A null or empty value falls back to "Dongles\", which is relative to the current
		/// directory.
		/// </summary>
		public string DonglesPath {
			get {
				if (String.IsNullOrEmpty(donglesPath)) {
					donglesPath = @"Dongles\";
				}
				return donglesPath;
			}
			set {
				donglesPath = value;
			}
		}
		/// <summary>
		/// „тение данных ключа с диска
		/// </summary>
		/// <param name="fileName"></param>
		/// <returns></returns>
		private DongleData ReadDongleData(string fileName) {
			try {
				string id = Path.GetFileNameWithoutExtension(fileName);
				StringBuilder dongleId = new StringBuilder(); ;
				byte[] buff = new byte[] { 0 };
				for (int i = 0; i < id.Length; i += 2) {
					buff[0] = byte.Parse(id.Substring(i, 2), System.Globalization.NumberStyles.HexNumber);
					dongleId.Append(Encoding.Default.GetString(buff));
				}
				byte[] encryptedData = File.ReadAllBytes(fileName);
				return new DongleData() {
					EncryptedData = encryptedData,
					DongleDataId = dongleId.ToString()
				};
			} catch {
				throw;
			}
		}
		#region реализаци€ IDongleDataBaseService

		/// <summary>
		/// „тение данных ключа с Id = DongleId
		/// </summary>
		/// <param name="DongleId"></param>
		/// <returns></returns>
		public DongleData Get(string DongleId) {
			string filePath = Path.Combine(DonglesPath, getDongleFileName(DongleId));
			return ReadDongleData(filePath);
		}

		/// <summary>
		/// „тение данные всех ключей из источника данных
		/// </summary>
		/// <returns></returns>
		public IList<DongleData> GetList() {
			string path = Path.GetFullPath(DonglesPath);
			List<DongleData> ret = new List<DongleData>();
			DirectoryInfo dir = new DirectoryInfo(path);
			if (dir.Exists) {
				foreach (var item in dir.GetFiles("*.key", SearchOption.AllDirectories)) {
					try {
						ret.Add(ReadDongleData(item.FullName));
					} catch { }
				}
			}
			return ret;
		}

		/// <summary>
		/// —охранение данных ключа
		/// </summary>
		/// <param name="data"></param>
		public void Save(DongleData data) {
			// The folder is created before writing. An existing file for the same id is
			// overwritten.
			checkPath();
			string path = DonglesPath;
			string fileName = Path.Combine(path, getDongleFileName((data.DongleDataId)));
			File.WriteAllBytes(fileName, data.EncryptedData);
		}

		/// <summary>
		/// Each byte becomes two uppercase hex digits, so the name holds only safe characters.
		/// Example: "AB" gives bytes 0x41, 0x42, so the name is "4142.key".
		/// </summary>
		private string getDongleFileName(string id) {
			//перевод id ключа в последовательность шестнадцатиричных кодов
			byte[] data = Encoding.Default.GetBytes(id);
			StringBuilder sb = new StringBuilder();
			data.ToList().ForEach(x => sb.Append(x.ToString("X2")));
			sb.Append(".key");
			return sb.ToString();
		}

		private void checkPath() {
			DirectoryInfo d = new DirectoryInfo(DonglesPath);
			if (!d.Exists) {
				d.Create();
			}
		}

		/// <summary>
		/// ”даление данных ключа.
		/// </summary>
		/// <param name="Id"></param>
		public void Remove(string Id) {
			// Removing an id with no file is a no-op.
			string fname = Path.Combine(DonglesPath, getDongleFileName(Id));
			if (File.Exists(fname)) {
				File.Delete(fname);
			}
		}
		#endregion
	}
}
