/*
 * Stores dongle records in a DongleData SQL table, one row per DongleDataId, with the encrypted
 * bytes in its Data column. Each public method fetches an ISqlHelper from RC, builds a
 * parameterized SqlCommand and hands it to the helper to run. Reads map each row through
 * ReadDongleData, which fills only the id and EncryptedData and leaves the XML Data null.
 */
using System.Collections.Generic;
using System.Linq;
using Data.Dongle.Model;
using Torsalin.Security.Dongle.Interfaces;
using System.Data.SqlClient;
using System.Data;
using Torsalin.ReferenceCollector;

namespace Data.Dongle.Services {
	/// <summary>
	///  ласс предоставл€ющий данные работы eStudent с ключами.
	/// </summary>
	public class DonglesDataBaseService : IDongleDataBaseService {
		#region реализаци€ IDonglesDataBaseService

		private DongleData ReadDongleData(IDataReader reader) {
			DongleData dongleData;
			dongleData = new DongleData() { EncryptedData = (byte[])reader["Data"], DongleDataId = reader["DongleDataId"].ToString() };
			return dongleData;
		}

		public DongleData Get(string DongleId) {
			ISqlHelper sqlHelper = Torsalin.ReferenceCollector.RC.Get<ISqlHelper>();;
			using (SqlCommand cmd = new SqlCommand("select * from DongleData where DongleDataId = @p0")) {
				cmd.Parameters.AddWithValue("@p0", DongleId);
				using (SqlDataReader reader = sqlHelper.ExecuteReader(cmd)) {
					// Only the first matching row is used; when no row matches, Get returns null
					// instead of throwing.
					if (reader.Read()) {
						return ReadDongleData(reader);
					}
				}
			}
			return null;
		}

		public IList<DongleData> GetList() {
			ISqlHelper sqlHelper = Torsalin.ReferenceCollector.RC.Get<ISqlHelper>();;
			using (SqlCommand cmd = new SqlCommand("select * from DongleData")) {
				using (SqlDataReader reader = sqlHelper.ExecuteReader(cmd)) {
					List<DongleData> dongleData = new List<DongleData>();
					while (reader.Read()) {
						dongleData.Add(ReadDongleData(reader));
					}
					// An empty table yields an empty list, not null.
					return dongleData;
				}
			}
		}

		public void Save(DongleData data) {
			ISqlHelper sqlHelper = Torsalin.ReferenceCollector.RC.Get<ISqlHelper>();;
			// The if exists branch makes Save an upsert: a known id has its Data overwritten, and
			// a new id gets a row inserted.
			using (SqlCommand cmd = new SqlCommand(
			@"if exists(select DongleDataId from DongleData where DongleDataId=@p1)
				   update DongleData set Data=@p2 where DongleDataId=@p1
				else 
					insert into DongleData(DongleDataId, Data) VALUES (@p1, @p2)"
			)) {
				cmd.Parameters.Add(new SqlParameter("@p1", data.DongleDataId));
				cmd.Parameters.Add(new SqlParameter("@p2", data.EncryptedData));
				sqlHelper.ExecuteNonQuery(cmd);
			}
		}

		/// <summary>
		/// ”даление данных ключа.
		/// </summary>
		/// <param name="Id"></param>
		public void Remove(string Id) {
			string sql = "delete from DongleData where DongleDataId = @p1";
			ISqlHelper sqlHelper = Torsalin.ReferenceCollector.RC.Get<ISqlHelper>();;
			using (SqlCommand cmd = new SqlCommand(sql)) {
				// An id that has no row deletes nothing and raises no error.
				cmd.Parameters.AddWithValue("@p1", Id);
				sqlHelper.ExecuteNonQuery(cmd);
			}
		}
		#endregion
	}
}
