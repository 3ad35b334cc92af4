using System;

namespace Torsalin.Common.Collections
{
  /// <summary>
  /// Потокозащищенный кеш
  /// </summary>
  public class SimpleCache
  {
    private object[] internalCollection;
    private const int defaultCapacity = 100;
    private int capacity = defaultCapacity;
    private int pointer = defaultCapacity;

    /// <summary>
    /// Объект для контроля за потокозащищённостью секции с pointer
    /// </summary>
    private object pointerLockObject = new object();

    public SimpleCache(int capacity)
    {
      // Capacity below 1 falls back to 100.
      if (capacity < 1)
        this.capacity = defaultCapacity;
      else
        this.capacity = capacity;
      internalCollection = new object[this.capacity];
    }

    /// <summary>
    /// Ring buffer: each Add writes the next slot and wraps to 0, so once full the oldest entry is
    /// replaced.
    /// </summary>
    public void Add(Object item)
    {
      lock (pointerLockObject)
      {
        pointer++;
        if (pointer >= capacity)
          pointer = 0;
        internalCollection[pointer] = item;
      }
    }

    /// <summary>
    /// Поиск в кэше. Первый найденный объект. Вернет null, если объект не будет найден
    /// </summary>
    /// <param name="condition">Условие поиска</param>
    /// <returns></returns>
    public Object Find(FindCondition condition)
    {
      if (condition == null)
        return null;

      // Scans without the lock, in slot order rather than by age, so a concurrent Add may or may
      // not be seen.
      for (int i = 0; i < capacity; i++)
      {
        Object item = internalCollection[i];

        if (item != null && condition(item))
          return item;
      }
      return null;

    }
  }
}
