/*
 * Maps the rc section of app.config onto typed classes: System.Configuration builds a TypeElement
 * for each add entry through CreateNewElement and files it in TypeElementCollection under its type
 * attribute.
 */
using System.Configuration;

namespace Torsalin.Common.ReferenceCollector.Configuration
{
   /// <summary>Секция "rc" файла app.config: &lt;rc&gt;&lt;types&gt;&lt;add type="..." mapTo="..."/&gt;&lt;/types&gt;&lt;/rc&gt;.</summary>
   public class RCConfigurationSection : ConfigurationSection
   {
      [ConfigurationProperty ("types")]
      [ConfigurationCollection (typeof (TypeElement))]
      public TypeElementCollection Types
      {
         get { return (TypeElementCollection)this["types"]; }
      }
   }

   /// <summary>Коллекция регистраций секции "rc".</summary>
   public class TypeElementCollection : ConfigurationElementCollection
   {
      protected override ConfigurationElement CreateNewElement ()
      {
         return new TypeElement ();
      }

      /// <summary>
      /// Because the type attribute is the key, it must be unique among the entries, so one
      /// interface type maps to only one mapTo.
      /// </summary>
      protected override object GetElementKey (ConfigurationElement element)
      {
         return ((TypeElement)element).Type;
      }
   }

   /// <summary>Регистрация: тип интерфейса и тип реализации.</summary>
   public class TypeElement : ConfigurationElement
   {
      /// <summary>
      /// Both attributes are required, so an add entry without type or mapTo makes the section fail
      /// to load.
      /// </summary>
      [ConfigurationProperty ("type", IsRequired = true, IsKey = true)]
      public string Type
      {
         get { return (string)this["type"]; }
      }

      [ConfigurationProperty ("mapTo", IsRequired = true)]
      public string MapTo
      {
         get { return (string)this["mapTo"]; }
      }
   }
}
