/*
 * Resolves dotted member paths by reflection, either to the type at the end of the path or to the
 * value read from an object, and reads required XML attributes. A segment is a public property,
 * else a public field, or a call segment with parentheses. In a call segment, First and Last in
 * any letter case pick an element, and any other name calls a public parameterless method.
 * GetPropertyTypeByPath walks types only and returns null at the first unknown segment;
 * GetValueByPath walks the object itself and can also resolve a type named inside the path.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using System.IO;
using Torsalin.MetaData.Configuration;
using Torsalin.ReferenceCollector;
using Torsalin.Interfaces.Logging;
using Torsalin.MetaData.Configuration.DOD;
using Torsalin.MetaData.Readers;
using Torsalin.MetaData.Interfaces;
using System.Reflection;
using Torsalin.Exceptions;
using System.Xml.Linq;
using Torsalin.Common.Extensions;

namespace Torsalin.MetaData.Helpers
{
    /// <summary>
    /// Класс является вспомогательным и содержит методы, облегчающие разборку конфигурационных файлов.
    /// </summary>
    static class PropertyHelper
    {
        /// <summary>
        /// Получает тип свойства объекта по имени с учетом вложенности.
        /// </summary>
        /// <param name="t">Тип объекта.</param>
        /// <param name="PropertyPath">Путь к нужному свойству.</param>
        /// <returns>Тип найденного свойства или <see langword="null"/>, если свойство не существует.</returns>
        internal static Type GetPropertyTypeByPath(Type t, string PropertyPath)
        {
            // Segments are split on every dot; for example, Items.Last().Name gives Items, Last()
            // and Name.
            string[] levels = PropertyPath.Split('.');

            Type retType = t;
            foreach (var Part in levels)
            {
                //Если функция
                if (Part.Contains("(") && Part.Contains(")"))
                {
                    int L = Part.IndexOf('(');
                    int R = Part.IndexOf(')');
                    // For Get(1), L is 3 and R is 5, so Substring(0, 3) gives Get; the argument
                    // text is dropped and only a parameterless overload is looked up below.
                    string rett = Part.Replace("()", "");
                    if ((L + 1) < R)
                        rett = rett.Substring(0, L);
                    // First and Last map an array to its element type, and a type with an
                    // interface whose name starts with IList to the type of its public Item
                    // property; any other type is kept as is.
                    if (rett.ToLower() == "last" || rett.ToLower() == "first")
                    {
                        if (retType.IsArray)
                            retType = retType.GetElementType();
                        else if (retType.GetInterfaces().FirstOrDefault(x => x.Name.StartsWith("IList")) != null)
                            retType = retType.GetProperties().FirstOrDefault(x => x.Name == "Item").PropertyType;
                    }
                    else
                    {
                        // Method names match case-sensitively and must take no parameters; an
                        // unknown method ends the walk with null.
                        MethodInfo rc = retType.GetMethod(rett, new Type[] { });
                        if (rc != null)
                            retType = rc.ReturnType;
                        else
                            return null;
                    }
                }
                else
                {
                    // Property names must match exactly; a public field of that name is the
                    // fallback, and if neither exists the whole path resolves to null.
                    PropertyInfo rc = retType.GetProperties().FirstOrDefault(x => x.Name == Part);
                    if (rc != null)
                        retType = rc.PropertyType;
                    else
                    {
                        FieldInfo f = retType.GetField(Part);
                        if (f != null)
                            retType = f.FieldType;
                        else
                            return null;
                    }
                }
            }
            return retType;
        }

        /// <summary>
        /// Получает значение свойства обьекта по имени с учетом вложенности.
        /// </summary>
        /// <param name="obj">Объект.</param>
        /// <param name="objectType">Тип объекта.</param>
        /// <param name="Path">Путь к нужному свойству.</param>
        /// <param name="ThrowOnNotFound">Признак, выбрасывать ли исключение в случае, если свойство в объекте не будет найдено.</param>
        internal static object GetValueByPath(object obj, Type objectType, string Path, bool ThrowOnNotFound)
        {
            string[] levels = Path.Split('.');

            // When no starting type is known, newType gathers leading segments until Type.GetType
            // resolves them. For example, with obj and objectType null, System.DateTime.Now tries
            // System, then resolves System.DateTime, then reads the static Now property.
            string newType = null;
            Type newTypeT = objectType;
            if (obj != null)
                newTypeT = obj.GetType();
            foreach (var Part in levels)
            {
                if (newTypeT == null)
                {
                    newType += "." + Part;
                    if (newType[0] == '.') newType = newType.Substring(1);
                    newTypeT = Type.GetType(newType);
                    continue;
                }
                Type t = null;
                // With no object the declared type is searched, which lets static members be read;
                // with an object its runtime type is used, so members of a derived type are found
                // too.
                if (obj == null) t = newTypeT;
                else
                    t = obj.GetType();

                //Если функция
                if (Part.Contains("(") && Part.Contains(")"))
                {
                    int L = Part.IndexOf('(');
                    int R = Part.IndexOf(')');
                    string rett = Part.Replace("()", "");
                    if ((L + 1) < R)
                        rett = rett.Substring(0, L);
                    // An object that is no IList is taken as a one-item list, so a method segment is
                    // called on it and First and Last leave it as it is, as GetPropertyTypeByPath
                    // types them. On an empty list or a null object the segment is skipped.
                    IList list = obj as IList ?? (obj != null ? new object[] { obj } : null);
                    if (list != null && list.Count > 0) if (list[0].GetType() != null)
                        {
                            switch (rett.ToLower())
                            {
                                case "first":
                                    obj = list[0];
                                    break;
                                case "last":
                                    obj = list[list.Count - 1];
                                    break;
                                default:
                                    // Any other name calls a public parameterless method on the
                                    // object; if there is none, obj is kept and the walk
                                    // continues.
                                    MethodInfo rc = t.GetMethod(rett, new Type[] { });
                                    if (rc != null)
                                        obj = rc.Invoke(obj, new object[] { });
                                    break;
                            }
                        }
                }
                else
                {
                    PropertyInfo rc = t.GetProperties().FirstOrDefault(x => x.Name == Part);
                    if (rc != null)
                    {
                        obj = rc.GetGetMethod().Invoke(obj, new object[] { });
                        // The declared property type is kept so that a later segment still has a
                        // type to search when the value read here is null.
                        newTypeT = rc.PropertyType;
                    }
                    else
                    {
                        FieldInfo f = t.GetField(Part);
                        if (f != null)
                        {
                            obj = f.GetValue(obj);
                            newTypeT = f.FieldType;
                        }
                        else
                        {
                            // An unknown member either throws EntryPointNotFoundException or, when
                            // ThrowOnNotFound is false, makes the whole path return null.
                            if (ThrowOnNotFound)
                                throw new EntryPointNotFoundException();
                            else
                            {
                                obj = null;
                                return null;
                            }
                        }
                    }
                }
            }
            return obj;
        }

        /// <summary>
        /// Extension for readers: returns the attribute value and throws
        /// GenUIConfigurationException naming the attribute when SafeValue gives null.
        /// </summary>
        public static string GetObligatoryAttribute(this XElement node, string name)
        {
            var val = node.Attribute(name).SafeValue();
            if (val == null)
                throw new GenUIConfigurationException("Obligatory attribute '{0}' expected.".f(name));
            return val;
        }
    }
}
