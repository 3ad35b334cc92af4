/*
 * Forwards PropertyChanged from each item added through this Add as the collection's own
 * PropertyChanged event.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace Torsalin.Common.Collections
{
  /// <summary>
  /// данная коллекция пересылает событие изменения свойств своих элементов
  /// </summary>
  public class NotifyPropertyChangedObservableCollection<T> : ObservableCollection<T>
    where T : INotifyPropertyChanged
  {
    public void Add(T item)
    {
      item.PropertyChanged += ItemModified;
      base.Add(item);
    }

    private void ItemModified(object item, PropertyChangedEventArgs args)
    {
      // The item's args pass through unchanged, so the property name refers to the item's
      // property.
      this.OnPropertyChanged(args);
    }
  }

}
