/*
 * Keeps a table of named setting values and keeps it in step, in both directions, with WinForms
 * controls and with object properties reached through reflection. SetBindings registers a control
 * or an object property under a setting name. SetValues loads a table, pushes it into bound
 * properties, reads them back, then fills the controls. Control events and ChangeValue record
 * edits either immediately or, while IsNeedApply is set, in a buffer that SetValueToProperty
 * commits.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Torsalin.Interfaces.Logging;
using System.Data.Common;
using System.Resources;
using System.Xml.Serialization;
using Torsalin.ReferenceCollector;
using Interfaces;



namespace Common.Settings
{
    /// <summary>
    /// Базовый класс для директории насйроек. Является хранилищем настроек и обеспечивает синхронно заполнение объекта контролов
    /// значениями из хранилища.
    /// </summary>
    public class SettingSourceElement
    {
        /// <summary>
        /// When true, control handlers and ChangeValue write to _BufferedValues only, and nothing
        /// reaches bound properties until SetValueToProperty merges the buffer.
        /// </summary>
        protected bool _IsNeedApply = false;
        public bool IsNeedApply
        {
            get { return _IsNeedApply; }
            set { _IsNeedApply = value; }
        }
        public SetsValuesStoreTypeEnum SetsValuesStoreType
        {
            get { return _SetsValuesStoreType; }
            set { _SetsValuesStoreType = value; }
        }

        /// <summary>
        /// Метка для распознавания групп значений для каждого компонента приложения. По этой метке входные значения записываются
        /// в соответствующий объект
        /// </summary>
        public string SetsSign = "0000000000";
        /// <summary>
        /// The store, keyed by setting name. GetValues returns this same instance, so changes by a
        /// caller change the store directly.
        /// </summary>
        protected Hashtable _Values = new Hashtable();
        /// <summary>
        /// Pending edits made while IsNeedApply is set; every SetValueToProperty call merges all of
        /// them into _Values and then clears them.
        /// </summary>
        protected Hashtable _BufferedValues = new Hashtable();
        /// <summary>
        /// One binding per control; binding the same control again replaces its entry.
        /// </summary>
        protected Dictionary<Control, ControlBinding> _Bindings = new Dictionary<Control, ControlBinding>();
        /// <summary>
        /// Maps a setting name to the PropertyBindingCollection of object properties that mirror
        /// it; the collection's policy is fixed by the first SetBindings call for that name.
        /// </summary>
        protected Hashtable _BindingsOfProperties = new Hashtable();
        protected SetsValuesStoreTypeEnum _SetsValuesStoreType = SetsValuesStoreTypeEnum.Locally;

        /// <summary>
        /// Простой конструктор с указанием метки
        /// </summary>
        /// <param name="_Sign">Метка применяемая для распознавания групп значений для каждого компонента приложения</param>
        public SettingSourceElement(string _Sign)
        {
            SetsSign = _Sign;
        }
        /// <summary>
        /// Устанавливает значения в настройки, а затем, приводит контролы в соответствии со значениями
        /// в объекте сохранения настроек
        /// </summary>
        /// <param name="vals"></param>
        public virtual void SetValues(Hashtable vals)
        {
            // A shallow clone keeps later edits to the caller's table out of the store. The method
            // then runs three phases: push values into bound properties, read them back through
            // GetValues, and display them in controls.
            _Values = vals.Clone() as Hashtable;
            if (_BindingsOfProperties.Count > 0)
            {
                foreach (DictionaryEntry de in _BindingsOfProperties)
                {
                    PropertyBindingCollection propCol = de.Value as PropertyBindingCollection;
                    // Collections without the ReadFromSettings flag keep their object values and
                    // are skipped.
                    if ((propCol.ReadWritePolicy & ProperyReadWriteAccess.ReadFromSettings) != ProperyReadWriteAccess.ReadFromSettings) continue;

                    foreach (PropertyBinding prop in propCol)
                    {
                        try
                        {
                            PropertyInfo info = prop.TypeOfBindedObject.GetProperty(prop.ObjPropertyName);
                            MethodInfo mi = info.GetSetMethod();
                            // A property without a public setter, or an instance property with no
                            // target object, is skipped.
                            if (mi == null || !mi.IsStatic && prop.Obj == null) continue;
                            if (info.PropertyType.IsEnum)
                            {
                                // Enum values go through their string form, and null or "" leaves
                                // the property untouched. The parsed value is written back, so a
                                // stored "Two" becomes the enum member Two in _Values.
                                if (Convert.ToString(_Values[de.Key]) != "")
                                {
                                    _Values[de.Key] = Enum.Parse(info.PropertyType, Convert.ToString(_Values[de.Key]));
                                    mi.Invoke(prop.Obj, new object[] { _Values[de.Key] });
                                }
                            }
                            else
                            {
                                if (info.PropertyType.IsValueType)
                                {
                                    // Nullable types are detected by type name, and their value is
                                    // passed without conversion, so a null clears the property.
                                    if (info.PropertyType.ToString().Contains("Nullable"))
                                    {
                                        mi.Invoke(prop.Obj, new object[] { _Values[de.Key] });
                                    }
                                    else
                                    {
                                        // A non-null value is converted with Convert.ChangeType,
                                        // so "5" becomes 5 for an int property. A null is replaced
                                        // by the property's current value, which then acts as the
                                        // default.
                                        if (_Values[de.Key] != null) mi.Invoke(prop.Obj, new object[] { Convert.ChangeType(_Values[de.Key], info.PropertyType) });
                                        else
                                        {
                                            _Values[de.Key] = info.GetGetMethod().Invoke(prop.Obj, new object[] { });
                                        }
                                    }
                                                             
                                }
                                else
                                {
                                    // Null and bare System.Object instances are skipped; other
                                    // values are converted to the property type, so an int 5
                                    // becomes "5" for a string property.
                                    if (_Values[de.Key] != null && _Values[de.Key].GetType() != typeof(Object))
                                    mi.Invoke(prop.Obj, new object[] { Convert.ChangeType(_Values[de.Key], info.PropertyType) });
                                }
                            }
                        }
                        catch (Exception )
                        {
                        }
                    }
                }
            }
            // GetValues also removes names whose collections lack WriteToSettings, so controls
            // bound to those names then receive null.
            GetValues();//Для создания значений по умолчанию
            if (_Bindings.Count > 0)
            {
                foreach (KeyValuePair<Control, ControlBinding> pair in _Bindings)
                {
                    object new_val;
                    // Setting a two-way control fires the handlers attached in SetBindings, which
                    // record the displayed value. A clamped or normalised result replaces the
                    // stored value and is shown again; a stored 150 with Maximum 100 becomes 100.
                    SetValueToControl(pair.Key, _Values[pair.Value.PropertyName], out new_val);
                    if (!pair.Value.IsOneWay && !object.Equals(_Values[pair.Value.PropertyName], new_val))
                    {
                        _Values[pair.Value.PropertyName] = new_val;
                        SetValueToControl(pair.Key, _Values[pair.Value.PropertyName], out new_val);
                    }
                }
            }
        }
        /// <summary>
        /// Получает значение из контролов настроек
        /// </summary>
        /// <returns>Отсавляет контролы настроек в текущем их состоянии и возвращает  
        /// коллекцию всех свойст объекта сохранения значений</returns>
        public virtual Hashtable GetValues()
        {
            // Copies the current getter results of bound properties into _Values; when several
            // properties share a name, the last one read without error wins.
            if (_BindingsOfProperties.Count > 0)
            {
                foreach (DictionaryEntry de in _BindingsOfProperties)
                {
                    PropertyBindingCollection propCol = de.Value as PropertyBindingCollection;
                    if ((propCol.ReadWritePolicy & ProperyReadWriteAccess.WriteToSettings) != ProperyReadWriteAccess.WriteToSettings)
                    {
                        _Values.Remove(de.Key);
                        continue;
                    }

                    foreach (PropertyBinding prop in propCol)
                    {
                        try
                        {
                            MethodInfo mi = prop.TypeOfBindedObject.GetProperty(prop.ObjPropertyName).GetGetMethod();
                            // Static getters are called with a null target; an instance getter
                            // without its object is skipped.
                            if (!mi.IsStatic && prop.Obj == null) continue;
                            object val = mi.Invoke(prop.Obj, new object[] { });
                            _Values[de.Key] = val;
                        }
                        catch (Exception )
                        {
                        }
                    }
                }
            }
            return _Values;
        }

        /// <summary>
        /// Устанавливает привязку свойства объекта сохранения значений к определенному контролу формы.
        /// </summary>
        /// <param name="PropName">Имя свойства объекта сахранения значений</param>
        /// <param name="ctr">Контрол привязки</param>
        /// <param name="IsOneWay">Привязка контрола осуществляется только из хранилища (хранилище не перезаписывается)</param>
        public void SetBindings(string PropName, Control ctr, bool IsOneWay = false)
        {
            // The stored value is shown first. For two-way bindings any adjusted value is stored
            // and shown again, exactly as in SetValues.
            _Bindings[ctr] = new ControlBinding(PropName) { IsOneWay = IsOneWay };
            object new_val;
            SetValueToControl(ctr, _Values[PropName], out new_val);
            if (!IsOneWay && !object.Equals(_Values[PropName], new_val))
            {
                _Values[PropName] = new_val;
                SetValueToControl(ctr, _Values[PropName], out new_val);
            }
            // One-way controls only display values, so no change handler is attached.
            if (IsOneWay) return;
            // Each call attaches another handler, so binding the same control twice handles every
            // change twice. Control types not listed here display values but never report edits.
            if (ctr is TextBox || ctr is MaskedTextBox) ctr.TextChanged += new EventHandler(SetsBase_TextChanged);
            else if (ctr is CheckBox) (ctr as CheckBox).CheckedChanged += new EventHandler(SetsBase_CheckedChanged);
            else if (ctr is ComboBox) (ctr as ComboBox).SelectedIndexChanged += new EventHandler(SetsBase_SelectedIndexChanged);
            else if (ctr is NumericUpDown) (ctr as NumericUpDown).ValueChanged += new EventHandler(SettingSourceElement_ValueChanged);
            else if (ctr is ExtDataTimeBox) (ctr as ExtDataTimeBox).DateValueChanged += new EventHandler(SettingSourceElement_DateValueChanged);
        }

        /// <summary>
        /// Устанавливает привязку свойства объекта сохранения значений к событию объекта.
        /// </summary>
        /// <param name="PropName">Имя свойства объекта сахранения значений</param>
        /// <param name="Object">Объект привязки</param>
        /// <param name="ObjectProperty">Имя свойства привязки</param>
        /// <param name="EventingObject">Объект события привязки</param>
        /// <param name="EventName">Имя события привязки</param>
        public void SetBindings(string PropName, object Object, object ObjectProperty, object EventingObject, string EventName)
        {
            EventInfo ei = EventingObject.GetType().GetEvent(EventName);
        }
        /// <summary>
        /// Ничего не делает
        /// </summary>
        public void NullFunc(params object[] Vals)
        {
        }

        /// <summary>
        /// Устанавливает привязку свойства объекта сохранения значений к определенному объекту класса. При каждом обращении к свойству
        /// объекта сохранения значений происходит чтение или запись значения из указанного свойства указанного объекта.
        /// </summary>
        /// <param name="PropName">Имя свойства объекта сохранения значений</param>
        /// <param name="TypeOfStaticClass">Тип объекта (Необходимо, если свойство является статическим)</param>
        /// <param name="ObjectOfClass">Объект (При статических свойствах должен быть NULL)</param>
        /// <param name="ClassPropertyName">Имя свойства объекта</param>
        public void SetBindings(string PropName, Type TypeOfStaticClass, object ObjectOfClass, string ClassPropertyName, ProperyReadWriteAccess Policy)
        {
            // The first call for a name creates its collection with Policy; later calls add
            // bindings to it but leave the policy unchanged.
            PropertyBindingCollection propBindings = _BindingsOfProperties[PropName] as PropertyBindingCollection;
            if (propBindings == null)
            {
                propBindings = new PropertyBindingCollection();
                propBindings.ReadWritePolicy = Policy;
                _BindingsOfProperties[PropName] = propBindings;
            }
            PropertyBinding pb = new PropertyBinding();
            pb.Obj = ObjectOfClass;
            pb.ObjPropertyName = ClassPropertyName;
            pb.TypeOfBindedObject = TypeOfStaticClass;
            try
            {
                // The property's current value immediately overwrites the stored one. If reading
                // fails, the error is logged and the binding is still added.
                _Values[PropName] = TypeOfStaticClass.GetProperty(ClassPropertyName).GetGetMethod().Invoke(ObjectOfClass, new object[] { });
            }
            catch (Exception ex)
            {
                RC.Get<ILog>().Error(String.Format("Ошибка при получении значения для PropName='{0}' ClassProperyName='{1}' ObjectOfClass='{2}'",PropName,ClassPropertyName,ObjectOfClass));
                RC.Get<ILog>().Error(ex);
            }
            propBindings.Add(pb);
        }
        /// <summary>
        /// Устанавливает привязку свойства объекта сохранения значений к определенному объекту класса. При каждом обращении к свойству
        /// объекта сохранения значений происходит чтение или запись значения из указанного свойства указанного объекта.
        /// </summary>
        /// <param name="PropName">Имя свойства объекта сохранения значений</param>
        /// <param name="TypeOfStaticClass">Тип объекта (Необходимо, если свойство является статическим)</param>
        /// <param name="ObjectOfClass">Объект (При статических свойствах должен быть NULL)</param>
        /// <param name="ClassPropertyName">Имя свойства объекта</param>
        public void SetBindings(string PropName, Type TypeOfStaticClass, object ObjectOfClass, string ClassPropertyName)
        {
            // The default policy copies values in both directions.
            this.SetBindings(PropName, TypeOfStaticClass, ObjectOfClass, ClassPropertyName, ProperyReadWriteAccess.ReadFromSettings | ProperyReadWriteAccess.WriteToSettings);
        }
        
        /// <summary>
        /// Применяет значения настроек согласно связям.
        /// </summary>
        public void ApplyChanges()
        {            
            // Disposed controls are collected and removed after the loop, because removing from a
            // Dictionary while enumerating it throws InvalidOperationException.
            ArrayList keysToRemove = new ArrayList();
            foreach (KeyValuePair<Control, ControlBinding> pair in _Bindings)
            {
                // Each live control's setting is pushed to its bound properties; every push also
                // commits the whole buffer.
                if (!pair.Key.IsDisposed) SetValueToProperty(pair.Value.PropertyName);
                else keysToRemove.Add(pair.Key);
            }
            // A clone is enumerated because SetValueToProperty writes buffered values into
            // _Values, and changing a Hashtable during enumeration throws.
            foreach (DictionaryEntry entry in _Values.Clone() as Hashtable)
            {
                if (_BindingsOfProperties[entry.Key] != null) SetValueToProperty(Convert.ToString(entry.Key));
            }
            foreach (Control key in keysToRemove)
            {
                _Bindings.Remove(key);
            }
        }

        #region Обработчики событий - При изменении контролов
        private void SetValueToControl(Control ctr, object val, out object new_val)
        {
            // new_val starts as the input; only NumericUpDown clamping and the ExtDataTimeBox
            // round trip change it.
            new_val = val;
            if (!ctr.IsDisposed)
            {
                
                // Convert.ToString(null) gives "", and Convert.ToBoolean(null) gives false, so a
                // missing value clears a text box or unchecks a CheckBox.
                if (ctr is TextBox || ctr is MaskedTextBox) ctr.Text = Convert.ToString(val);
                else if (ctr is CheckBox) (ctr as CheckBox).Checked = Convert.ToBoolean(val);
                else if (ctr is ComboBox)
                {
                    // A data-bound combo is matched by SelectedValue. Otherwise the value is used
                    // as an index, and an unconvertible or out-of-range index is ignored.
                    if ((ctr as ComboBox).DataSource != null && val != null)
                    {
                        (ctr as ComboBox).SelectedValue = val;
                    }
                    else
                    {
                        try
                        {
                            (ctr as ComboBox).SelectedIndex = Convert.ToInt32(val);
                        }
                        catch
                        {
                        }
                    }
                }
                else if (ctr is NumericUpDown)
                {
                    // Null converts to 0, but a non-numeric string makes Convert.ToDecimal throw,
                    // and nothing here catches it.
                    decimal d = Convert.ToDecimal(val);
                    if (d >= (ctr as NumericUpDown).Minimum && d <= (ctr as NumericUpDown).Maximum) (ctr as NumericUpDown).Value = Convert.ToDecimal(val);
                    else
                    {
                        // Out-of-range values are clamped to the nearer bound, and the bound
                        // becomes new_val.
                        if (d < (ctr as NumericUpDown).Minimum)
                        {
                            (ctr as NumericUpDown).Value = (ctr as NumericUpDown).Minimum;
                            new_val = (ctr as NumericUpDown).Minimum;
                        }
                        else if (d > (ctr as NumericUpDown).Maximum)
                        {
                            (ctr as NumericUpDown).Value = (ctr as NumericUpDown).Maximum;
                            new_val = (ctr as NumericUpDown).Maximum;
                        }
                    }
                }
                else if (ctr is ExtDataTimeBox) 
                {
                    (ctr as ExtDataTimeBox).GeneralValue = val;
                    // The control's own reading of the assigned value is returned, so the store
                    // gets the normalised form.
                    new_val = (ctr as ExtDataTimeBox).GeneralValue;
                }
                
            }
        }
        private void SettingSourceElement_ValueChanged(object sender, EventArgs e)
        {
            Control ctr = sender as Control;
            // This pattern is shared by every handler below. Without buffering, the control's
            // value is stored and, if the name has property bindings, pushed out at once. With
            // buffering, it only goes to _BufferedValues.
            if (!IsNeedApply)
            {
                if (_Bindings[ctr] != null) _Values[_Bindings[ctr].PropertyName] = (sender as NumericUpDown).Value;
                // ControlBinding.ToString returns PropertyName, so this is the same key as in the
                // lookup.
                if (_BindingsOfProperties[_Bindings[ctr].PropertyName] != null)  SetValueToProperty(_Bindings[ctr].ToString());
            }
            else { if (_Bindings[ctr] != null) _BufferedValues[_Bindings[ctr].PropertyName] = (sender as NumericUpDown).Value; }
        }
        private void SettingSourceElement_DateValueChanged(object sender, EventArgs e)
        {
            Control ctr = sender as Control;
            if (!IsNeedApply)
            {
                if (_Bindings[ctr] != null && sender is ExtDataTimeBox) _Values[_Bindings[ctr].PropertyName] = (sender as ExtDataTimeBox).GeneralValue;
                if (_BindingsOfProperties[_Bindings[ctr].PropertyName] != null) SetValueToProperty(_Bindings[ctr].ToString());
            }
            else { if (_Bindings[ctr] != null && sender is ExtDataTimeBox) _BufferedValues[_Bindings[ctr].PropertyName] = (sender as ExtDataTimeBox).GeneralValue; }
        }
        private void SetsBase_CheckedChanged(object sender, EventArgs e)
        {
            Control ctr = sender as Control;
            if (!IsNeedApply)
            {
                if (_Bindings[ctr] != null) _Values[_Bindings[ctr].PropertyName] = (sender as CheckBox).Checked;
                if (_BindingsOfProperties[_Bindings[ctr].PropertyName] != null) SetValueToProperty(_Bindings[ctr].ToString());
            }
            else { if (_Bindings[ctr] != null) _BufferedValues[_Bindings[ctr].PropertyName] = (sender as CheckBox).Checked; }
        }

        /// <summary>
        /// Позволяет InterLink изменить значения через обмен службами
        /// </summary>
        public void ChangeValue(string ValueName, object Value)
        {
            // The same immediate-or-buffered rule for callers outside the controls. When not
            // buffering, a null name is not stored, but the Hashtable lookup with a null key
            // throws ArgumentNullException.
            if (!IsNeedApply)
            {
                if (ValueName != null) _Values[ValueName] = Value;
                if (_BindingsOfProperties[ValueName] != null) SetValueToProperty(ValueName);
            }
            else { if (ValueName != null) _BufferedValues[ValueName] = Value; }
        }

        private void SetsBase_TextChanged(object sender, EventArgs e)
        {
            Control ctr = sender as Control;
            if (!IsNeedApply)
            {
                if (_Bindings[ctr] != null) _Values[_Bindings[ctr].PropertyName] = (sender as Control).Text;
                if (_BindingsOfProperties[_Bindings[ctr].PropertyName] != null) SetValueToProperty(_Bindings[ctr].ToString());
            }
            else { if (_Bindings[ctr] != null) _BufferedValues[_Bindings[ctr].PropertyName] = (sender as Control).Text; }
        }
        private void SetsBase_SelectedIndexChanged(object sender, EventArgs e)
        {
            Control ctr = sender as Control;
            if (!IsNeedApply)
            {
                if (_Bindings[ctr] != null)
                {
                    // SelectedValue is preferred for data-bound combos, and SelectedIndex is the
                    // fallback, mirroring how SetValueToControl restores the selection.
                    if ((sender as ComboBox).SelectedValue != null)
                        _Values[_Bindings[ctr].PropertyName] = (sender as ComboBox).SelectedValue;
                    else
                        _Values[_Bindings[ctr].PropertyName] = (sender as ComboBox).SelectedIndex;
                }
                if (_BindingsOfProperties[_Bindings[ctr].PropertyName] != null) SetValueToProperty(_Bindings[ctr].PropertyName);
            }
            else
            {
                if (_Bindings[ctr] != null)
                {
                    if ((sender as ComboBox).SelectedValue != null)
                        _BufferedValues[_Bindings[ctr].PropertyName] = (sender as ComboBox).SelectedValue;
                    else
                        _BufferedValues[_Bindings[ctr].PropertyName] = (sender as ComboBox).SelectedIndex;
                }
            }
        }
        #endregion
        private void SetValueToProperty(string PropName)
        {
            // Every buffered value, not just PropName, is merged first, so one call commits all
            // pending edits to the store but pushes only PropName to objects.
            foreach (DictionaryEntry de in _BufferedValues) _Values[de.Key] = de.Value;
            if (_BindingsOfProperties[PropName] != null)
            {
                foreach (PropertyBinding prop in _BindingsOfProperties[PropName] as PropertyBindingCollection)
                {
                    try
                    {
                        PropertyInfo info = prop.TypeOfBindedObject.GetProperty(prop.ObjPropertyName);
                        // Enum values are passed without conversion, so a value that cannot be
                        // passed as-is fails, and the catch skips that binding.
                        if (info.PropertyType.IsEnum) info.GetSetMethod().Invoke(prop.Obj, new object[] { _Values[PropName] });
                        else
                        {
                            if (info.PropertyType.IsValueType)
                            {
                                // A null value is not written to a non-nullable value-type
                                // property, which keeps its current value.
                                if (_Values[PropName] != null)
                                {
                                    if (!info.PropertyType.ToString().Contains("Nullable")) info.GetSetMethod().Invoke(prop.Obj, new object[] { Convert.ChangeType(_Values[PropName], info.PropertyType) });
                                    else  info.GetSetMethod().Invoke(prop.Obj, new object[] { _Values[PropName] });

                                }
                            }
                            else info.GetSetMethod().Invoke(prop.Obj, new object[] { Convert.ChangeType(_Values[PropName], info.PropertyType) });
                        }
                    }
                    catch (Exception)
                    {
                    }

                }
            }
            _BufferedValues.Clear();          
        }


        #region  Работа с массивами
        /// <summary>
        /// Возвращает массив объектов по префиксу. Использовать только при SetsValuesStoreType = SetsValuesStoreTypeEnum.ApplyScheme
        /// </summary>
        /// <param name="Prefix">Префикс значений массива</param>
        /// <returns></returns>
        public object[] GetArray(string Prefix)
        {
            // Keys follow "_Prefix_count" and "_Prefix_Value_i". For Prefix "Cols" with two items
            // they are "_Cols_count", "_Cols_Value_0" and "_Cols_Value_1". Without a count the
            // result is null, and a missing element is null.
            if (_Values["_" + Prefix + "_count"] != null)
            {
                int Count = Convert.ToInt32(_Values["_" + Prefix + "_count"]);
                object[] arr = new object[Count];
                for (int i = 0; i < Count; i++)
                {
                    arr[i] = _Values["_" + Prefix + "_Value_" + i.ToString()];
                }
                return arr;
            }
            return null;
        }
        /// <summary>
        /// Устанавливает массив сохраняемых значений. Использовать только при SetsValuesStoreType = SetsValuesStoreTypeEnum.ApplyScheme
        /// </summary>
        /// <param name="Prefix">Префикс значений массива</param>
        /// <param name="Arr">Массив</param>
        public void SetArray(string Prefix, object[] Arr)
        {
            // Shrinking an array leaves the higher "_Value_i" entries in place, but GetArray reads
            // only as many as the new count.
            _Values["_" + Prefix + "_count"] = Arr.Length;
            for (int i = 0; i < Arr.Length; i++)
            {
                _Values["_" + Prefix + "_Value_" + i.ToString()] = Arr[i];
            }
        }
        #endregion

        #region Методы

        /// <summary>
        /// String formatting of this element yields its group sign.
        /// </summary>
        public override string ToString()
        {
            return SetsSign;
        }
        #endregion
    }


    #region Класс привязки контролов
    /// <summary>
    /// Holds the setting name for one control; ToString returns that name, which the change
    /// handlers use as the key for property bindings.
    /// </summary>
    public class ControlBinding
    {
        public string PropertyName;
        public bool IsOneWay = false;
        public ControlBinding(string PropName)
        {
            PropertyName = PropName;

        }
        public override string ToString()
        {
            return PropertyName;
        }
    }
    #endregion

}
