using System;
using System.IO;
using System.Runtime.Serialization;
using System.Threading;

namespace Torsalin.Common.DataBase
{
  /// <summary>
  /// Информация архивном файле
  /// </summary>
  [DataContract]
  [Serializable]
  [RegisterAsKnownType]
  public class ArchiveFileInfo
  {
    /// <summary>
    /// Имя БД данные из которой архивируются
    /// </summary>
    [DataMember]
    public string DataSource { get; set; }
    /// <summary>
    /// Полное имя архивного файла
    /// </summary>
    [DataMember]
    public string FileName { get; set; }
    /// <summary>
    /// Имя архивного файла
    /// </summary>
    public string OnlyFileName
    {
      get
      {
        // Not a data member; derived on each read, and null for a null or empty FileName.
        if (string.IsNullOrEmpty(FileName))
          return null;
        return Path.GetFileName(FileName);
      }
    }
    /// <summary>
    /// Размер архивного файла
    /// </summary>
    [DataMember]
    public long Length { get; set; }
    /// <summary>
    /// Размер архивного файла в Mb
    /// </summary>
    public long LengthMb
    {
      get
      {
        // Integer division truncates, so 1572864 bytes (1.5 Mb) reads as 1.
        return Length / (1024 * 1024);
      }
      set
      {
        // On failure Length keeps its previous value and the error is rethrown as
        // ArgumentException.
        var oldV = Length;
        try
        {
          Length = (long)((value) * 1024 * 1024);
        }
        catch (ThreadAbortException) { throw; }
        catch (Exception ex)
        {
          Length = oldV;
          throw new ArgumentException("Ошибка задания размера.", ex);
        }
      }
    }
    /// <summary>
    /// Время создания файла
    /// </summary>
    [DataMember]
    public DateTime CreationTime { get; set; }
    
    
  }
}
