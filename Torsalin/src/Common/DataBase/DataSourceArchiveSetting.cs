using System;
using System.Runtime.Serialization;

namespace Torsalin.Common.DataBase
{
  /// <summary>
  /// Настройка архивирования данных
  /// </summary>
  [DataContract]
  [Serializable]
  [RegisterAsKnownType]
  public class DataSourceArchiveSetting
  {
    /// <summary>
    /// Имя БД данные из которой архивируются
    /// </summary>
    [DataMember]
    public string DataSource { get; set; }
    /// <summary>
    /// Путь к архивам (задает интерфейс, здесь используется для удобства)
    /// </summary>
    [DataMember]
    public string BackupPath { get; set; }
    /// <summary>
    /// Путь к папке для восстановления архива (задает интерфейс, здесь используется для удобства)
    /// </summary>
    [DataMember]
    public string RestorePath { get; set; }
    /// <summary>
    /// Путь к папке в сети для удаленного бэкапа
    /// </summary>
    [DataMember]
    public string NetBackupPath { get; set; }
    /// <summary>
    /// Максимальный суммарный размер архивов в Mb
    /// </summary>
    [DataMember]
    public long MaxBackupsSizeMb { get; set; }
    /// <summary>
    /// Шаблон расписания в формате EMA.Scheduler
    /// </summary>
    [DataMember]
    public string BackupSchedule { get; set; }
    
    
  }
}
