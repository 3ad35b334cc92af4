using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading;

namespace Torsalin.Common.Collections
{
	/// <summary>
	/// Items live in a ring of fixed slots. Lock order is always addSync before extractSync.
	/// Extract, Peek and the status reads take only extractSync, so they do not wait behind the
	/// outer lock.
	/// </summary>
	public class FastSyncQueue : IDisposable
	{
		#region Положения
		/// <summary>
		/// Массив элементов очереди
		/// </summary>
		protected object[] items;
		/// <summary>
		/// Максимальное количество элементов в очереди
		/// </summary>
		protected uint capacity;
		/// <summary>
		///  Количество элементов в очереди
		/// </summary>
		protected int count;
		/// <summary>
		/// Индекс следующего свободной ячейки в массиве элементов очереди
		/// </summary>
		protected uint freeIndex;
		/// <summary>
		/// Индекс первого не извлеченного элемента в массиве элементов очереди
		/// </summary>
		protected uint beginIndex;
		/// <summary>
		/// Максимальное количество элементов в очереди
		/// </summary>
		private static int maxQueueCapacity = 10 * 1000;
		/// <summary>
		/// Объект для синхронизации добавления
		/// </summary>
		protected object addSync = new object();
		/// <summary>
		/// Объект для синхронизации извлечения
		/// </summary>
		protected object extractSync = new object();
		/// <summary>
		/// Событие добавления новых данных
		/// </summary>
		private ManualResetEvent newDateEvent = new ManualResetEvent(false);
		private Boolean disposed = false;
		private Boolean stoped;
		#endregion

		#region Конструктор, деструктор, метод освобождения
		/// <summary>
		/// Конструктор очереди
		/// </summary>
		/// <param name="capacity"></param>
		public FastSyncQueue(uint capacity)
		{
			// A capacity equal to the limit is accepted.
			if (capacity > maxQueueCapacity)
			{
				throw new ArgumentOutOfRangeException(
					string.Format("Вместимость очереди должна быть меньше {0}.", maxQueueCapacity)
					);
			}

			this.capacity = capacity;
			// Создание массива элементов очереди
			items = new object[capacity];
		}

		/// <summary>
		/// Деструктор
		/// </summary>
		~FastSyncQueue()
		{
			Dispose(false);
		}

		/// <summary>
		/// Освобождает ресурсы, задействованные в очереди
		/// </summary>
		public void Dispose()
		{
			Dispose(true);

			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Освобождает ресурсы, задействованные в очереди
		/// </summary>
		/// <param name="disposing"></param>
		private void Dispose(Boolean disposing)
		{
			// A repeated call does nothing. Setting stoped first makes the public methods return
			// early. Taking addSync keeps Close from running during an Add that is about to call
			// Set.
			if (!disposed)
			{
				// синхронизация остановки
				stoped = true;
				lock (addSync)
				{
					if (newDateEvent != null)
					{
						newDateEvent.Close();
						newDateEvent = null;
					}
				}
			}
			disposed = true;
		}
		#endregion

		#region Методы добавления, извлечения и вспомогательные методы
		/// <summary>
		/// Добавляет новый элемент, если он не добавлен - false
		/// </summary>
		/// <param name="item"></param>
		/// <returns></returns>
		public Boolean Add(object item)
		{
			// проверка параметров
			if (stoped)
			{
				return false;
			}
			if (item == null)
			{
				throw new ArgumentNullException("item");
			}

			lock (addSync)
			{
				lock (extractSync)
				{
					// freeIndex equals beginIndex both when the queue is empty and when it is
					// full, so only count tells the two apart.
					if (count >= capacity)
					{
						return false;
					}
				}
				// The slot is written before count is raised. Consumers check count under
				// extractSync, so they never read a slot that is still being filled.
				AddInternal(item);
				lock (extractSync)
				{
					Interlocked.Increment(ref count);
				}

				newDateEvent.Set();
			}
			return true;
		}

		/// <summary>
		/// Добавляет новый элемент, при заполненной очереди - удаляет самый старый
		/// </summary>
		/// <param name="item"></param>
		/// <returns></returns>
		public Boolean AddOrReplace(object item)
		{
			// проверка параметров
			if (stoped)
			{
				return false;
			}
			if (item == null)
			{
				throw new ArgumentNullException("item");
			}

			lock (addSync)
			{
				lock (extractSync)
				{
					if (count >= capacity)
					{
						// удалить старый добавить
						ReplaceInternal(item);
						// False here means the item was stored but the oldest one was dropped.
						// True is returned only when nothing was lost.
						return false;
					}
				}

				AddInternal(item);
				lock (extractSync)
				{
					Interlocked.Increment(ref count);
				}

				newDateEvent.Set();
			}
			return true;
		}

		/// <summary>
		/// Возвращает элемент, если нет - null
		/// </summary>
		public object Extract()
		{
			if (stoped)
			{
				return null;
			}

			object result = null;
			lock (extractSync)
			{
				if (count > 0)
				{
					result = ExtractInternal();
				}
			}
			return result;
		}

		/// <summary>
		/// Ожидать waitTimeout мл.c., если нет - null
		/// </summary>
		/// <param name="waitTimeout"></param>
		/// <returns></returns>
		public object Extract(int waitTimeout)
		{
			if (stoped)
			{
				return null;
			}

			object result = Extract();
			if (result != null)
			{
				return result;
			}

			// The reset happens under both locks and only while count is zero. Add calls Set under
			// addSync, so a signal cannot arrive between the check and the reset and then be
			// cleared.
			lock (addSync)
			{
				lock (extractSync)
				{
					if (count == 0)
					{
						newDateEvent.Reset();
					}
				}
			}
			if (newDateEvent != null)
			{
				try
				{
					// Waits at most waitTimeout ms. Other exceptions, such as the event being
					// closed by Dispose, are swallowed, and the final Extract decides the result.
					newDateEvent.WaitOne(waitTimeout, false);
				}
				catch (ThreadAbortException)
				{
					throw;
				}
				catch
				{}
			}
			result = Extract();

			return result;
		}

		/// <summary>
		/// Прочитать первый элемент, если нет то - null
		/// </summary>
		/// <returns></returns>
		public object Peek()
		{
			if (stoped)
			{
				return null;
			}

			object result = null;
			lock (extractSync)
			{
				if (count > 0)
				{
					result = items[beginIndex];
				}
			}
			return result;
		}

		/// <summary>
		/// Производит удаление заданных объектов из очереди
		/// </summary>
		/// <param name="item">Объект, который необходимо удалить</param>
		/// <returns></returns>
		public Boolean Remove(object item)
		{
			// проверка параметров
			if (stoped)
			{
				return false;
			}
			if (item == null)
			{
				return false;
			}

			Boolean result = false;
			lock (addSync)
			{
				lock (extractSync)
				{
					// если очередь пуста - выходим
					if (count == 0)
					{
						return false;
					}

					// поиск первого равного элемента и удаление
					for (UInt32 ti = beginIndex, n = 0; n < count; ti = IncIndexInternal(ti), n++)
					{
						// Only the first equal item, counted from the head, is removed.
						if (item.Equals(items[ti]))
						{
							RemoveInternal(ti);
							result = true;
							break;
						}
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Ищет первое совпадение в очереди, удаляет и возвращает его
		/// </summary>
		/// <param name="condition">Условия фильтра</param>
		/// <returns>Если удаление произошло - вернет удаленный элемент</returns>
		public object RemoveWithCondition(RemoveCondition condition)
		{
			// проверка параметров
			if (stoped)
			{
				return null;
			}
			if (condition == null)
			{
				return null;
			}

			object result = null;
			lock (addSync)
			{
				lock (extractSync)
				{
					// если очередь пуста - выходим
					if (count == 0)
					{
						return null;
					}

					// поиск первого равного элемента и удаление
					for (uint ti = beginIndex, n = 0; n < count; ti = IncIndexInternal(ti), n++)
					{
						// The condition runs while both locks are held, so other threads using the
						// queue wait until it returns.
						if (condition.Invoke(items[ti]))
						{
							// запоминаем значение
							result = items[ti];
							// удаляем и выходим
							RemoveInternal(ti);
							break;
						}
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Возвращает true, если нет элементов
		/// </summary>
		public Boolean IsEmpty()
		{
			if (stoped)
			{
				return false;
			}
			lock (extractSync)
			{
				return (count == 0);
			}
		}

		/// <summary>
		/// Возвращает true, если очередь заполнена
		/// </summary>
		public Boolean IsFull()
		{
			if (stoped)
			{
				return true;
			}
			lock (extractSync)
			{
				return (count >= capacity);
			}
		}

		/// <summary>
		/// Очищает очередь
		/// </summary>
		public void Clear()
		{
			if (stoped)
			{
				return;
			}

			lock (addSync)
			{
				lock (extractSync)
				{
					if (count != 0)
					{
						beginIndex = 0;
						freeIndex = 0;
						count = 0;
					}
				}
			}
		}

		/// <summary>
		/// Возвращает количество элементов в очереди
		/// </summary>
		public int Count
		{
			get
			{
				if (stoped)
				{
					return 0;
				}
				lock (extractSync)
				{
					return count;
				}
			}
		}

		/// <summary>
		/// Добавляет новый элемент в очередь
		/// </summary>
		/// <param name="item"></param>
		protected void AddInternal(object item)
		{
			items[freeIndex] = item;
			freeIndex = IncIndexInternal(freeIndex);
		}

		/// <summary>
		/// Заменяет крайний элемент очереди новым
		/// </summary>
		/// <param name="item"></param>
		protected void ReplaceInternal(object item)
		{
			string aaa = "ReplaceInternal started";
			DateTime timer = DateTime.Now;
			timer = timer.ToUniversalTime();
			Console.WriteLine(aaa + timer.ToString());

			items[freeIndex] = item;
			freeIndex = IncIndexInternal(freeIndex);
			// On a full ring freeIndex equals beginIndex, so the new item overwrites the oldest.
			// Moving beginIndex along with it leaves count unchanged.
			beginIndex = IncIndexInternal(beginIndex);
		}

		/// <summary>
		/// Извлекает первый элемент из очереди
		/// </summary>
		/// <returns></returns>
		protected object ExtractInternal()
		{
			Interlocked.Decrement(ref count);
			object retObj = items[beginIndex];
			// The slot is cleared so the queue holds no reference to the extracted item.
			items[beginIndex] = null;
			beginIndex = IncIndexInternal(beginIndex);
			return retObj;
		}

		/// <summary>
		/// Удаляет указанный элемент из очереди
		/// </summary>
		/// <param name="index"></param>
		protected void RemoveInternal(UInt32 index)
		{
			Interlocked.Decrement(ref count);
			items[index] = null;
			// Later items move one slot back toward the removed one, wrapping at the end. With
			// capacity 4, beginIndex 1, freeIndex 3 and A, B in slots 1 and 2, removing slot 1
			// moves B to slot 1 and freeIndex becomes 2.
			for (UInt32 i = index, j = IncIndexInternal(index); j != freeIndex; i = j, j = IncIndexInternal(j))
			{
				items[i] = items[j];
			}
			// Steps freeIndex back with wrap, so 0 becomes capacity - 1.
			if (freeIndex == 0)
			{
				freeIndex = capacity - 1;
			}
			else
			{
				freeIndex--;
			}
		}

		/// <summary>
		/// Увеличивает индекс, смапинные на длину очереди
		/// </summary>
		[SuppressMessage("Microsoft.Usage", "CA2233:OperationsShouldNotOverflow", MessageId = "index+1")]
		protected UInt32 IncIndexInternal(UInt32 index)
		{
			UInt32 retVal = index + 1;
			// Wraps to the start of the ring. With capacity 3 the order is 0, 1, 2, 0.
			if (retVal >= capacity)
			{
				retVal = 0;
			}
			return retVal;
		}
		#endregion
	}
}
