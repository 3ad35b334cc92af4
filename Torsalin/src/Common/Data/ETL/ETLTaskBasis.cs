/*
 * Runs a data transfer in three stages: extract from Source, transform, then load into Dest. Each
 * stage is a virtual method that subclasses override, and the count it returns is logged. Run
 * calls the stages in that fixed order, opening and closing the source connection around extract
 * and the destination connection around load. An exception in a stage is logged and counted, and
 * the later stages still run. Only ThreadAbortException is rethrown.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using Torsalin.Common.Logging;
using Torsalin.Common.Threading;

namespace Torsalin.Common.Data.ETL
{
  /// <summary>
  /// Базовая реализация задачи перегрузки данных
  /// </summary>
  public abstract class ETLTaskBasis : IETLTask, IRunnable
  {
    /// <summary>
    /// Backing field for Description; null means the default text built from Name is returned
    /// instead.
    /// </summary>
    string description;

    #region Constructors
    public ETLTaskBasis()
    {
      // The logger is named after the runtime subclass type, so each concrete task logs under its
      // own name.
      log = new Logger(GetType().Name);
    }

    #endregion
    #region Properties
    /// <summary>
    /// Получает источник данных задачи
    /// </summary>
    public IDataSource Source { get; set; }
    /// <summary>
    /// Получает приемник данных задачи
    /// </summary>
    public IDataSource Dest { get; set; }
    /// <summary>
    /// Получает имя задачи перегрузки данных
    /// </summary>
    public abstract string Name { get; }
    /// <summary>
    /// Получает смещение между часовыми поясами
    /// </summary>
    public int TimeZoneDelta
    {
      get
      {
        int result = 0;
        // Dest offset minus Source offset in seconds: source at UTC+3 and destination at UTC+5
        // gives 7200. It is zero when either end is unset. BaseUtcOffset ignores daylight saving.
        if (Source != null && Dest != null)
          result = Convert.ToInt32((Dest.TimeZone.BaseUtcOffset - Source.TimeZone.BaseUtcOffset).TotalSeconds);
        return result;
      }
    }

		public TaskState State { get; set; }
    #endregion
    #region IETLTask Members
		public DateTime PooledTime { get; set; }

    public string Description
    {
      get
      {
        // The default is built on first read and cached, so it reflects Name at that moment.
        if (description == null)
          description = string.Format("Перегрузка данных: '{0}'", Name);

        return description;
      }
      set
      {
        // Assigning null or empty clears the field, so the next read rebuilds the default text.
        if (string.IsNullOrEmpty(value))
        {
          description = null;
          return;
        }
        description = value;
      }
    }
    [SuppressMessage("Microsoft.Usage", "CA2219:DoNotRaiseExceptionsInExceptionClauses")]
    public void Run()
    {
      log.Debug(string.Format("{0} started at '{1}'.", Description, DateTime.Now.ToLongTimeString()));
      // A stage that throws leaves its count at zero; errorsCount counts failed stages, so it
      // never exceeds three.
      int extractedObjects = 0;
      int transformedObjects = 0;
      int loadedObjects = 0;
      int errorsCount = 0;
      try
      {
        OpenSourceConnection();
        extractedObjects = ExtractData();
        log.Debug(string.Format("{0} Extract finised. Extracted {1} object.", Description, extractedObjects));
      }
      catch (ThreadAbortException) { throw; }
      catch (Exception ex)
      {
        errorsCount++;
        log.Error(string.Format("{0} Extract finished with errors.", Description), ex);
      }
      finally
      {
        // Close failures are swallowed and are not added to errorsCount.
        try
        {
          CloseSourceConnection();
        }
        catch (ThreadAbortException) { throw; }
        catch { }
      }

      #region Transform
      // Transform runs even when extract failed.
      try
      {
        transformedObjects = TransformData();
        log.Debug(string.Format("{0} Transform finised. Transformed {1} object.", Description, transformedObjects));
      }
      catch (ThreadAbortException) { throw; }
      catch (Exception ex)
      {
        errorsCount++;
        log.Error(string.Format("{0} Transform finished with errors.", Description), ex);
      }
      #endregion
      #region Load
      // Load also runs after earlier failures; its finally closes the destination connection even
      // if opening it threw.
      try
      {
        OpenDestConnection();
        loadedObjects = LoadData();
        log.Debug(string.Format("{0} Load finised. Loaded {1} object.", Description, loadedObjects));
      }
      catch (ThreadAbortException) { throw; }
      catch (Exception ex)
      {
        errorsCount++;
        log.Error(string.Format("{0} Load finished with errors.", Description), ex);
      }
      #endregion
      finally
      {
        try
        {
          CloseDestConnection();
        }
        catch (ThreadAbortException) { throw; }
        catch { }
      }
      // Only the wording of the closing debug message depends on errorsCount; Run itself returns
      // normally either way.
      if (errorsCount == 0)
        log.Debug(string.Format("{0} finished at '{1}'.", Description, DateTime.Now.ToLongTimeString()));
      else
        log.Debug(string.Format("{0} finished  at '{1}' with errors.", Description, DateTime.Now.ToLongTimeString()));
    }
    /// <summary>
    /// Сохранение выгруженных данных локально.
    /// </summary>
    /// <returns></returns>
    protected virtual int ExtractData()
    {
      // The stage defaults do nothing and report zero objects, so a subclass overrides only the
      // stages it needs.
      return 0;
    }
    /// <summary>
    /// Преобразование данных. Может производиться в ExtractData и LoadData
    /// </summary>
    /// <returns></returns>
    protected virtual int TransformData()
    {
      return 0;
    }
    protected virtual int LoadData()
    {
      return 0;
    }
    /// <summary>
    /// Установить соединение с источником
    /// </summary>
    protected virtual void OpenSourceConnection()
    {
    }
    /// <summary>
    /// Закрыть соединение с источником
    /// </summary>
    protected virtual void CloseSourceConnection()
    {
    }
    /// <summary>
    /// Установить соединение с приемником
    /// </summary>
    protected virtual void OpenDestConnection()
    {
    }
    /// <summary>
    /// Закрыть соединение с приемником
    /// </summary>
    protected virtual void CloseDestConnection()
    {
    }
    #endregion
    /// <summary>
    /// Created in the constructor and available to subclasses for their own messages.
    /// </summary>
    protected Logger log;
  }
}
