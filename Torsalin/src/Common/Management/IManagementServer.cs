using System;
using System.Collections.Generic;
using System.ServiceModel;

namespace Torsalin.Common.Management
{
    /// <summary>
    /// Registry of remotely managed objects; every member after registration addresses an object by
    /// the name it was registered under.
    /// </summary>
    public interface IManagementServer
    {
        /// <summary>
        /// Добавить и зарегистрировать объект управления и мониторинга
        /// </summary>
        /// <param name="name">Имя объекта на сервере</param>
        /// <param name="obj">Объект</param>
        void RegisterManageableObject(string name, Object obj);

        /// <summary>
        /// Удалить объект управления
        /// </summary>
        /// <param name="name">Имя объекта</param>
        void UnregisterManageableObject(string name);

        /// <summary>
        /// The class is given as text, so a wrong name fails only at run time.
        /// </summary>
        Object CreateManageableObject(string name, string className);
        Object CreateManageableObjectWhithParameters(string name, string className, object[] parameters);

        /// <summary>
        /// Получить имена зарегистрированных объектов управления
        /// </summary>
        String[] GetManageableObjectNames();

        /// <summary>
        /// Проверка наличия зарегистрированных объектов
        /// </summary>
        bool IsRegistered(String name);

        /// <summary>
        /// Описание объекта управления
        /// </summary>
        /// <param name="name">Имя зарегистрированного объекта управления</param>
        /// <returns>Описание объекта управления</returns>
        ManageableObjectInfo GetManageableObjectInfo(String name);
        Object GetManageableObject(String name);
        /// <summary>
        /// Properties are read and written by name through Property values, and operations are
        /// invoked by name with an object array, so mismatches show up only at run time.
        /// </summary>
        Property GetProperty(String name, String propertyName);
        List<Property> GetProperties(String name, String[] properties);
        void SetProperty(String name, Property property);
        void SetProperties(String name, List<Property> properties);
        Object InvokeOperation(String name, String operationName, Object[] parameters);
        String GetName();
    }
}
