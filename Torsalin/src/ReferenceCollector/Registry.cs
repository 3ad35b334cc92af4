/*
 * Keeps RC registrations in two static dictionaries under one lock: one keyed by interface type
 * plus name, holding instances or types, and one keyed by name alone. Register overwrites any
 * entry with the same key, while Unregister and Find ignore a missing key.
 */
using System;
using System.Collections.Generic;

namespace Torsalin.ReferenceCollector
{
   /// <summary>Хранилище регистраций RC: экземпляры и типы по паре (тип, имя), отдельно - по имени.</summary>
   internal static class Registry
   {
      private static readonly object sync = new object ();
      /// <summary>
      /// The name is part of the key, so one interface can have several registrations, including
      /// one with a null name.
      /// </summary>
      private static readonly Dictionary<KeyValuePair<Type, string>, object> typed = new Dictionary<KeyValuePair<Type, string>, object> ();
      private static readonly Dictionary<string, object> named = new Dictionary<string, object> ();

      public static void Register (Type interfaceType, string name, object instanceOrType)
      {
         lock (sync)
            typed[new KeyValuePair<Type, string> (interfaceType, name)] = instanceOrType;
      }

      public static void Register (string name, object instance)
      {
         lock (sync)
            named[name] = instance;
      }

      public static void Unregister (Type interfaceType, string name)
      {
         lock (sync)
            typed.Remove (new KeyValuePair<Type, string> (interfaceType, name));
      }

      public static void Unregister (string name)
      {
         lock (sync)
            named.Remove (name);
      }

      /// <summary>Находит зарегистрированный экземпляр или тип; null, если его нет.</summary>
      public static object Find (Type interfaceType, string name)
      {
         object result;
         lock (sync)
            typed.TryGetValue (new KeyValuePair<Type, string> (interfaceType, name), out result);
         return result;
      }

      /// <summary>Освобождает зарегистрированные экземпляры и очищает регистр.</summary>
      public static void DisposeAll ()
      {
         List<object> objects;
         lock (sync)
         {
            objects = new List<object> (typed.Values);
            objects.AddRange (named.Values);
            typed.Clear ();
            named.Clear ();
         }
         // Disposal runs outside the lock. The HashSet means an object stored under several keys,
         // say under an interface type and under a name, is disposed once. Registered Type objects
         // are not IDisposable and are skipped.
         foreach (IDisposable disposable in new HashSet<IDisposable> (objects.FindAll (o => o is IDisposable).ConvertAll (o => (IDisposable)o)))
            disposable.Dispose ();
      }
   }
}
