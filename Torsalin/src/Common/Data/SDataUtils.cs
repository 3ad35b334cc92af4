/*
 * Holds serializable connection settings and a serializable type reference for data contracts.
 * DataSourceSetting converts between a SQL Server connection string and its separate fields. It
 * uses SqlConnectionStringBuilder to parse in the string constructor and to rebuild in ToString,
 * and Provider decides whether ToString rebuilds at all. SType sends only an assembly-qualified
 * type name and turns it back into a Type on demand.
 */
using System.ServiceModel;
using System.Runtime.Serialization.Json;
using System;
using System.ServiceModel.Configuration;
using System.Runtime.Serialization;

namespace Torsalin.Common.Data
{
    [Serializable]
    [DataContract]
    [RegisterAsKnownType]
    public class DataSourceSetting
    {
        [DataMember]
        public string DataSource { get; set; }
        [DataMember]
        public string InitialCatalog { get; set; }
        [DataMember]
        public string UserID { get; set; }
        [DataMember]
        public string Password { get; set; }
        [DataMember]
        public string IntegratedSecurity { get; set; }
        /// <summary>
        /// Backing field for Provider; the setter maps null or empty input to
        /// SqlServerDataProvider.
        /// </summary>
        private string provider;
        [DataMember]
        public string Provider
            {
                set
                    {
                        provider = string.IsNullOrEmpty(value) ? SqlServerDataProvider : value;
                    }
                get
                    {
                        return provider;
                    }
            }
        /// <summary>
        /// Провайдер данных Microsoft SQL Server, тип соединения System.Data.SqlClient.
        /// </summary>
        public const string SqlServerDataProvider = "System.Data.SqlClient";
        /// <summary>
        /// Провайдер данных Microsoft SQL Server Compact 4.0, тип соединения System.Data.SqlServerCe.4.0.
        /// </summary>
        public const string SqlCe40DataProvider = "System.Data.SqlServerCe.4.0";

        public DataSourceSetting()
            {
                this.Provider = SqlServerDataProvider;
            }
        /// <summary>
        /// Parses a SQL Server connection string into the fields. Any string containing ".sdf" is
        /// rejected with NotImplementedException before parsing. Provider is not assigned here, so
        /// it stays null, and IntegratedSecurity holds the builder's bool text, "True" or "False".
        /// </summary>
        public DataSourceSetting(string connectionString)
            {
                if (connectionString.Contains(".sdf"))
                    throw new NotImplementedException();
                System.Data.SqlClient.SqlConnectionStringBuilder builder = new System.Data.SqlClient.SqlConnectionStringBuilder(connectionString);
                this.DataSource = builder.DataSource;
                this.InitialCatalog = builder.InitialCatalog;
                this.UserID = builder.UserID;
                this.Password = builder.Password;
                this.IntegratedSecurity = builder.IntegratedSecurity.ToString();
            }
        /// <summary>
        /// Rebuilds a SQL Server connection string from the fields; for the Compact provider it
        /// returns the default object text instead.
        /// </summary>
        public override string ToString()
            {
                if (this.Provider == SqlCe40DataProvider)
                    return base.ToString();
                
                System.Data.SqlClient.SqlConnectionStringBuilder builder = new System.Data.SqlClient.SqlConnectionStringBuilder();
                builder.DataSource = this.DataSource;
                builder.InitialCatalog = this.InitialCatalog;
                builder.UserID = this.UserID;
                builder.Password = this.Password;
                // Convert.ToBoolean gives false for null and accepts only "True" or "False" text
                // in any case, so any other string throws FormatException.
                builder.IntegratedSecurity = Convert.ToBoolean(this.IntegratedSecurity);
                return builder.ConnectionString;
            }
    }
    [DataContract]
    public class SType
    {
        private System.Type type;
        [DataMember]
        private string typeName;
        public SType(System.Type type)
        {
            this.Type = type;
        }
        public System.Type Type
        {
            get
            {
                // After deserialization only typeName is filled, so the Type is resolved on first
                // access; if Type.GetType cannot resolve the name it returns null and is tried
                // again next time.
                if (null == type && !string.IsNullOrEmpty(this.typeName))
                    type= System.Type.GetType(this.typeName);
                return type;
            }
            set
            {
                type = value;
                // value must not be null, since its AssemblyQualifiedName is read to keep the
                // serialized typeName in step.
                this.typeName = type.AssemblyQualifiedName;
            }
        }
    }
    public class DataSource : IDataSource
        {
        public string ConnectionString { get; set; }
        public TimeZoneInfo TimeZone { get; set; }
    
            }
}
