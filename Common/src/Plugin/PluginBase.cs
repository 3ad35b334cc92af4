using System;
using System.Collections;
using System.Collections.Generic;
using Interfaces;
using Interfaces.Plugin;

namespace Common.Plugin
{
	/// <summary>
	/// Состояние подключаемого модуля
	/// </summary>
	public enum PluginState
	{
		Disabled,
		Loading,
		Enabled,
		Paused
	}

	/// <summary>
	/// Режим запуска подключаемого модуля (хранится в ini: all/Plugins/Plugin[@LoadMode])
	/// </summary>
	public enum PluginLoadMode
	{
		Manual,
		AutoStart
	}

	public delegate void OnParentPluginChangedDelegate(PluginBase p_parentPlugin);
	public delegate void LogFilterChangedDelegate(object sender, EventArgs e);

	/// <summary>
	/// Страница дополнительных параметров плагина в PluginManager_frm
	/// </summary>
	public interface IPluginBasePage
	{
		PluginBase ParentPlugin { get; set; }
		string PageCaption { get; set; }
		Hashtable GetVals();
		void SetVals(Hashtable SetsHT);
	}

	/// <summary>
	/// Базовый класс (предок) для модулей плагинов: PluginManager создаёт наследников из *.ipl / *.dll,
	/// инициализирует, запускает и хранит их настройки.
	/// </summary>
	public abstract class PluginBase : IPluginBase, IDisposable
	{
		public static class Vacab
		{
			public static string msgReflectionTypeLoadException = "Ошибка загрузки типов подключаемого модуля. ";
			public static string msgInitializePluginManager = "Ошибка инициализации менеджера подключаемых модулей";
		}

		private PluginContext _context;
		private PluginState _currentState = PluginState.Disabled;
		private string _pluginFullName;
		private Hashtable _settingsHT = new Hashtable();
		private readonly List<IPluginBasePage> _settingsPages = new List<IPluginBasePage>();

		public event SimpleTemplateDelegate<PluginBase> OnPluginStateChanged;

		public abstract IPluginBaseInfo PluginInformation { get; }

		public PluginContext Context { get { return _context; } }

		public PluginLoadMode LoadMode { get; set; }

		public bool IsInitialized { get; private set; }

		/// <summary>
		/// Полное имя файла, из которого загружен плагин
		/// </summary>
		public string PluginFullName { get { return _pluginFullName; } }

		/// <summary>
		/// Страницы настроек, которые показывает PluginManager_frm
		/// </summary>
		public List<IPluginBasePage> SettingsPages { get { return _settingsPages; } }

		public PluginState CurrentState
		{
			get { return _currentState; }
			protected set
			{
				if (_currentState != value)
				{
					_currentState = value;
					if (OnPluginStateChanged != null)
						OnPluginStateChanged(this);
				}
			}
		}

		public IPluginBaseInfo GetPluginInfo()
		{
			return PluginInformation;
		}

		public void SetPluginFullName(string p_fullFileName)
		{
			_pluginFullName = p_fullFileName;
		}

		/// <summary>
		/// Загружает сохранённые настройки плагина и применяет их.
		/// </summary>
		public virtual void InitializePlugin(PluginContext p_context)
		{
			_context = p_context;
			_settingsHT = PluginManager.LoadPluginAdtSets(this);
			IsInitialized = true;
			DoApplySettings();
		}

		public virtual void Start()
		{
			CurrentState = PluginState.Enabled;
		}

		public virtual void DestroyPlugin()
		{
			CurrentState = PluginState.Disabled;
			IsInitialized = false;
		}

		public virtual void Dispose()
		{
		}

		public Hashtable GetSettingsHashTable()
		{
			return _settingsHT;
		}

		/// <summary>
		/// Переносит значения со страниц настроек в таблицу настроек плагина.
		/// </summary>
		public virtual void UpdateSettingsHashTable()
		{
			foreach (IPluginBasePage page in _settingsPages)
			{
				Hashtable vals = page.GetVals();
				if (vals != null)
					foreach (DictionaryEntry entry in vals)
						_settingsHT[entry.Key] = entry.Value;
			}
		}

		/// <summary>
		/// Применение настроек из таблицы настроек; наследники читают свои параметры здесь.
		/// </summary>
		public virtual void DoApplySettings()
		{
		}
	}
}
