using System;
using System.Configuration;
using System.Diagnostics.CodeAnalysis;

using Torsalin.Common;
using Torsalin.Common.ReferenceCollector.Configuration;
using Torsalin.Exceptions;

namespace Torsalin.ReferenceCollector
{
   /// <summary>Класс, описывающий поведение повторно используемого класса.</summary>
   /// <remarks>Позволяет приложениям избежать создания конфигурации жестко и обрабатывает инициализацию и хранение 
   ///  сервисов внутри приложения.
   /// Если обьект регистрируется как экземпляр - то при попытке его получить он отдается всегда один и тот же.
   /// Если обьект регистрируется как тип - то при попытке его получить каждый раз создается новый экземпляр.
   /// </remarks>
   public static class RC
   {
      /// <summary>Конструктор
      /// Автоматически конфигурируется из секции "rc" файла "app.config" 
      /// </summary>
      [SuppressMessage("Microsoft.Design", "CA1065:DoNotRaiseExceptionsInUnexpectedLocations")] static RC ()
      {
         // Any failure makes the type initializer fail, so every later use of RC throws
         // TypeInitializationException for the rest of the AppDomain.
         try
         {
            // Получить конфигурацию из App.Config и зарегистрировать её в локальном регистре
            RCConfigurationSection section = ConfigurationManager.GetSection ("rc") as RCConfigurationSection;
            if (null != section)
            {
               foreach (TypeElement te in section.Types)
               {
                  // Получить типы для регистрации
                  Type interfaceType = Type.GetType (te.Type);
                  // Type.GetType without an assembly-qualified name only searches the calling
                  // assembly and mscorlib, so entries in config usually need the full name.
                  Type objectType = Type.GetType (te.MapTo);

                  // Проверить корректность типов
                  if (null == interfaceType)
                     throw new TorsalinException (string.Format ("Тип интерфейса '{0}' не найден.", te.Type));

                  if (null == objectType)
                     throw new TorsalinException (string.Format ("Тип реализации '{0}' не найден.", te.MapTo));

                  // Зарегистрировать
                  Registry.Register (interfaceType, null, objectType);
               }
            }
         }
         // Если поток прерывается, просто пропустим этот эксепшн дальше
         catch (System.Threading.ThreadAbortException)
         {
            // Rethrown as is, so a thread abort is not hidden inside a configuration error.
            throw;
         }
         catch (Exception ex)
         {
            throw new TorsalinException (string.Format ("Ошибка загрузки конфигурации RC из 'app.config'."), ex);
         }
      }

      /// <summary> Регистрирует обьект.</summary>
      /// <param name="instance">Экземпляр обьекта.</param> 
      /// <typeparam name="TInterface"> Тип - регистрируемый обьект должен реализовывать этот интерфейс. </typeparam>
      public static void Register<TInterface> (TInterface instance) where TInterface : class
      {
         // A registered instance is returned to every Get caller as the same object.
         Registry.Register (typeof (TInterface), null, instance);
      }

      /// <summary>Регистрирует обьект.</summary>
      /// <typeparam name="TInterface">Тип - регистрируемый обьект должен реализовывать этот интерфейс.</typeparam>
      /// <typeparam name="TClass">Тип обьекта для регистрации.</typeparam>
      public static void Register<TInterface, TClass> () where TInterface : class where TClass : TInterface
      {
         Type interfaceType = typeof (TInterface);
         Type type = typeof (TClass);

         // A registered type yields a new instance on each Get through its public parameterless
         // constructor.
         Registry.Register (interfaceType, null, type);
      }

      /// <summary>Регистрирует обьект.</summary>
      /// <param name="instance">Экземпляр обьекта</param>
      /// <param name="name">Имя для регистрации.</param> 
      /// <typeparam name="TInterface">Тип - регистрируемый обьект должен реализовывать этот интерфейс.</typeparam>
      public static void Register<TInterface> (TInterface instance, string name)
      {
         Registry.Register (typeof (TInterface), name, instance);
      }

      public static void Register (object instance, string name)
      {
         // Name-only registration goes into a separate lookup; Get<T>(name) searches by type and
         // name.
         Registry.Register(name, instance);
      }

      /// <summary>Убирает обьект из регистра.</summary>
      /// <typeparam name="TInterface">Тип обьекта</typeparam>
      public static void Unregister<TInterface> () where TInterface : class
      {
         Registry.Unregister (typeof (TInterface), null);
      }

      /// <summary>
      /// Убирает обьект из регистра.
      /// </summary>
      /// <typeparam name="TInterface">Тип обьекта</typeparam>
      /// <param name="name">Имя</param>
      public static void Unregister<TInterface> (string name) where TInterface : class
      {
         Registry.Unregister (typeof (TInterface), name);
      }

      public static void Unregister(string name)
      {
          Registry.Unregister(name);
      }

      /// <summary>Disposes all objects in registry.</summary>
      /// <remarks>Only registered instances will be disposed. For instance of registered types, only the type info registration will be clearedm and te instances will not be disposed.</remarks>
      public static void DisposeAll ()
      {
         Registry.DisposeAll();
      }

      /// <summary>На основе типа возвращает экземпляр обьекта.</summary>
      /// <typeparam name="TInterface">Тип обьекта</typeparam>
      /// <exception cref="ApplicationException">Не удается найти обьект такого типа</exception>
      /// <exception cref="ApplicationException">Объект не может быть получен из-за невыполнения его инициализации.</exception>
      /// <returns> Экземпляр объекта.</returns>
      public static TInterface Get<TInterface> () where TInterface : class
      {
         // The null name selects the default unnamed registration.
         return Get <TInterface> (null);
      }
      
      /// <summary>На основе типа возвращает экземпляр обьекта.</summary>
      /// <exception cref="TorsalinException">Объект не может быть получен из-за невыполнения его инициализации.</exception>
      /// <returns> Экземпляр объекта.</returns>
      /// <param name="name">Имя обьекта</param>
      public static TInterface Get <TInterface> (string name) where TInterface : class
      {
         TInterface iface;
         iface = null;
         object objLocator = Registry.Find (typeof (TInterface), name);

         Type type = objLocator as Type;
         // When the registration is a Type, the cast to TInterface fails, so the Type branch below
         // takes precedence.
         TInterface instance = objLocator as TInterface;
         // if type is real type
         if (null != type)
         {
            // create instance
            TInterface obj = Activator.CreateInstance(type) as TInterface;
            if (null != obj)
            {
               iface = obj;
            }
         }
         else if (null != instance)
         {
            iface = instance;
         }

         // Null when nothing is registered; this method itself throws nothing for a missing
         // registration.
         return iface;
      }

      public static object Get (Type interfaceType)
      {
          object obj = null;
          object objLocator = Registry.Find(interfaceType, null);

         Type type = objLocator as Type;
         // if type is real type
         if (null != type)
         {
            // create instance
            obj = Activator.CreateInstance(type) as object;
         }
         else
         {
            obj = objLocator;
         }

         return obj;
      }

    /// <summary>Проверяет, зарегистрирован ли обьект с таким именем.</summary>
    /// <typeparam name="TInterface">Тип обьекта</typeparam>
    /// <exception cref="TorsalinException">Объект не может быть проверен из-за неправильного типа.</exception>
    /// <returns>Boolean.</returns>
    public static bool IsRegistered <TInterface> (string name) where TInterface : class
    {
        bool result = false;
        object objLocator = Registry.Find(typeof(TInterface), name);
        
        // True for both registered types and registered instances; nothing is created.
        if (objLocator != null)
         {
            result = true;
         }
         else
         {
           result = false;
         }

        return result;
      }

    /// <summary>Проверяет, зарегистрирован ли обьект с таким именем.</summary>
    /// <typeparam name="TInterface">Тип обьекта</typeparam>
    /// <exception cref="TorsalinException">Объект не может быть проверен из-за неправильного типа.</exception>
    /// <returns> Boolean.</returns>
    public static bool IsRegistered <TInterface> () where TInterface : class
    {
       return IsRegistered <TInterface> (null);
    }
   }
}
