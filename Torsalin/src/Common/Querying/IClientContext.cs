using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using System.Security;
using System.ServiceModel;
using Torsalin.Common.Querying.Filters;
using System.Data.Objects;
using System.Linq.Expressions;
using Torsalin.MetaData.Interfaces;
using Torsalin.Common.Querying;
using Torsalin.Exceptions;
using System.Collections.ObjectModel;

namespace Torsalin.Common.Querying
{
    /// <summary>
    /// Client-side data access covering queries, object creation, saving, validation and deletion,
    /// and change subscriptions, plus the UI configuration members it inherits.
    /// </summary>
    public interface IClientContext : IDisposable, Torsalin.MetaData.Interfaces.IGenUIConfigurationManager
    {
        /// <summary>
        /// The query is taken as an expression tree rather than a delegate, so the implementation
        /// can inspect or translate it instead of only calling it.
        /// </summary>
        IList<T> GetList<T>(Expression<Func<ObjectQuery<T>, IQueryable<T>>> query) where T : class;
        IList<T> GetList<T>() where T : class;
        /// <summary>
        /// The query defaults to null, so filters alone are enough.
        /// </summary>
        IList<T> GetList<T>(IList<FilterDescriptor> filters, Expression<Func<ObjectQuery<T>, IQueryable<T>>> query = null) where T : class;

        /// <summary>
        /// Получить список объектов типа J, которые связаны с объектом(+списком) T
        /// через сцепленные свойства (получить основны объекты у детальных, т.е. обратную связь)
        /// </summary>
        /// <typeparam name="T">Тип объекта, основного после возвращаемого типа </typeparam>
        /// <typeparam name="TRet">Тип объекта, получаемого</typeparam>
        IList<TRet> GetListExt<T, TRet>(Expression<Func<ObjectQuery<T>, IQueryable<TRet>>> query) where T : class;

        IList<T> GetList<T>(IList<FilterDescriptor> filters, string[] includes) where T : class;

        /// <summary>
        /// Non-generic forms serve types known only at run time; their items come back as object.
        /// </summary>
        IList GetList(Type objectType);

        IList GetList(Type objectType, IList<FilterDescriptor> filters, string[] includes);


        /// <summary>
        /// ObservableCollection raises change events, so bound views follow later additions and
        /// removals.
        /// </summary>
        ObservableCollection<T> GetObservable<T>(Expression<Func<ObjectQuery<T>, IQueryable<T>>> query) where T : class;
        ObservableCollection<T> GetObservable<T>() where T : class;
        ObservableCollection<object> GetObservable(Type objectType);
        ObservableCollection<object> GetObservable(Type objectType, IList<FilterDescriptor> filters, string[] includes);

        T New<T>() where T : class;

        object New(Type objectType);

        /// <summary>
        /// Save, validate, process and delete take object, so a wrong entity type is caught only at
        /// run time.
        /// </summary>
        void SaveObject(object obj);

        void ValidateObject(object obj);

        /// <summary>
        /// Обработать объект(кол.объект) с помощью определенного метода на стороне сервера
        /// </summary>
        /// <param name="obj">Объект обработки</param>
        /// <param name="methodName">Имя обработчика</param>
        /// <param name="parameters">Параметры которые требуются обработчику</param>
        object ProcessObject(object obj, string methodName, Dictionary<Object,Object> parameters);

        void DeleteObject(object obj);

        object GetDataByDefinition(IDataDefinition dataDef, object dataObject=null, List<FilterDescriptor> extraFilters=null);

        /// <summary>
        /// Each Subscribe form pairs with the matching Unsubscribe; a listener stays registered
        /// until removed.
        /// </summary>
        void Subscribe(IContextListener listener);

        void Subscribe(ClientSubscription clientSubscribtion);

        void Unsubscribe(IContextListener listener);

        void Unsubscribe(ClientSubscription clientSubscribtion);

        /// <summary>
        /// Takes the same EntityStateEntry that IContextListener.Update receives.
        /// </summary>
        void Notify(EntityStateEntry entry);
        void Open();
        void CloseConnection();
        string EndPointAdress { get; }
        bool CheckEndPointAdress { get; set; }
    }
}
