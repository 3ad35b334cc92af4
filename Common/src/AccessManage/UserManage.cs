/*
 * Shows or hides registered tool-strip items by the current user type, and describes users read
 * from the _Users table. UserManage keeps each registered item with a UserRightStruct of per-type
 * flags. ActualizeCurrentUserState records the new type and calls RefreshAccess, which runs on the
 * main form's UI thread, hides every item and then shows those whose flag for the current type is
 * set. ObleNixUser holds one user's details, and GetUserByGUID builds instances from a database
 * row and caches them by id.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Windows.Forms;
using Interfaces;
using Sets;

namespace Common.AccessManage
{
    public class UserManage : IUserManage 
    {
        /// <summary>
        /// The cast value -1 lies outside the named cases and is matched by the _av_Nope flag in
        /// the lookups below.
        /// </summary>
        ObleNixUserType currITS = (ObleNixUserType)(-1);
        /// <summary>
        /// Previous value of currITS, set only in ActualizeCurrentUserState just before currITS is
        /// overwritten.
        /// </summary>
        ObleNixUserType lastITS = (ObleNixUserType)(-1);
        public ObleNixUserType LastUser { get { return lastITS; } }

        /// <summary>
        /// Keys are ToolStripItem instances and values their UserRightStruct; each item is
        /// registered at most once.
        /// </summary>
        private Hashtable _ToolStripItems;

        private List<ToolStripItem> _DefItems;


        /// <summary>
        /// Raised after each ActualizeCurrentUserState refresh, with null sender and arguments.
        /// </summary>
        public event EventHandler AfterAccessRefreshed;

        public UserManage()
        {
            _ToolStripItems = new Hashtable();
            _DefItems = new List<ToolStripItem>();
        }
        public void ActualizeCurrentUserState(ObleNixUserType ITSU)
        {
            // The old type must be saved before currITS is replaced, otherwise LastUser would
            // equal the new type.
            lastITS = currITS;
            currITS = ITSU;

            // Invoke waits until the UI thread finishes, so the event below fires after the items
            // are updated, unless the form was already disposed and no refresh ran.
            RefreshAccess();
            if (AfterAccessRefreshed!=null)
                AfterAccessRefreshed(null, null);
        }
        public void RefreshAccess()
        {
            // Control properties must be changed on the thread that owns the form, so calls from
            // other threads re-enter this method through Invoke.
            if (GlobSet.CMFC.TheForm.InvokeRequired)
            {
                if (!GlobSet.CMFC.TheForm.IsDisposed)
                    GlobSet.CMFC.TheForm.Invoke(new SimpleDelegate(this.RefreshAccess));
                return;
            }

            // Every registered item is hidden first, so after the show pass below only items
            // allowed for currITS stay visible.
            foreach (DictionaryEntry de in _ToolStripItems)
            {
				if (de.Key != null)
					(de.Key as ToolStripItem).Visible = false;
			}

            var av_itm_list = GetToolItemsNOTAvForUserType(currITS);
            if (null != av_itm_list)
            {
                foreach (var itm in av_itm_list)
                {
                    if (itm.Visible)
                        itm.Visible = false;
                }
            }


            // Example: an item registered with Guest true and Admin false ends visible when
            // currITS is Guest and hidden when it is Admin.
            av_itm_list = GetToolItemsAvForUserType(currITS);
            if (null != av_itm_list)
            {
                foreach (var itm in av_itm_list)
                {
                    if (!itm.Visible)
                        itm.Visible = true;
                }
            }
        }

        public void SetConnectionState()
        {
        }

        /// <summary>
        /// Picks the flag matching ITSU for each registered item and collects the items where it is
        /// set; a type other than Admin, Guest, Operator or -1 matches nothing. Returns null
        /// instead of an empty list when no item qualifies, so callers must check for null.
        /// </summary>
        public List<ToolStripItem> GetToolItemsAvForUserType(ObleNixUserType ITSU)
        {
            List<ToolStripItem> av_itm_list = new List<ToolStripItem>();
            
            foreach (DictionaryEntry de in _ToolStripItems)
            {
                if (ITSU == ObleNixUserType.Admin)
                {
                    if ((de.Value as UserRightStruct)._av_Admin)
                        av_itm_list.Add(de.Key as ToolStripItem);
                }
                else if (ITSU == ObleNixUserType.Guest)
                {
                    if ((de.Value as UserRightStruct)._av_Guest)
                        av_itm_list.Add(de.Key as ToolStripItem);
                }
                else if (ITSU == ObleNixUserType.Operator)
                {
                    if ((de.Value as UserRightStruct)._av_Operator)
                        av_itm_list.Add(de.Key as ToolStripItem);
                }
                else if ((int)ITSU== -1)
                {
                    if ((de.Value as UserRightStruct)._av_Nope)
                        av_itm_list.Add(de.Key as ToolStripItem);
                }

            }
            if (av_itm_list.Count == 0) return null;
            return av_itm_list;
        }
        /// <summary>
        /// Mirror of GetToolItemsAvForUserType, collecting items whose flag for ITSU is clear, with
        /// the same null result when none qualify.
        /// </summary>
        public List<ToolStripItem> GetToolItemsNOTAvForUserType(ObleNixUserType ITSU)
        {
            List<ToolStripItem> av_itm_list = new List<ToolStripItem>();

            foreach (DictionaryEntry de in _ToolStripItems)
            {
                if (ITSU == ObleNixUserType.Admin)
                {
                    if (!(de.Value as UserRightStruct)._av_Admin)
                        av_itm_list.Add(de.Key as ToolStripItem);
                }
                else if (ITSU == ObleNixUserType.Guest)
                {
                    if (!(de.Value as UserRightStruct)._av_Guest)
                        av_itm_list.Add(de.Key as ToolStripItem);
                }
                else if (ITSU == ObleNixUserType.Operator)
                {
                    if (!(de.Value as UserRightStruct)._av_Operator)
                        av_itm_list.Add(de.Key as ToolStripItem);
                }
                else if ((int)ITSU == -1)
                {
                    if (!(de.Value as UserRightStruct)._av_Nope)
                        av_itm_list.Add(de.Key as ToolStripItem);
                }
            }
            if (av_itm_list.Count == 0) 
                return null;
            return av_itm_list;
        }

        /// <summary>
        /// Flags pass to UserRightStruct in the same order: guest, operator, admin, then the -1
        /// type. Registering an item already present keeps its first flags and ignores the new
        /// ones; a null item throws.
        /// </summary>
        public void AddItemForControl(ToolStripItem mItm, bool _Guest, bool _Operator, bool _Admin, bool _Nope)
        {
            if(mItm!=null)
            {
                if (!_ToolStripItems.ContainsKey(mItm))
                {
                    UserRightStruct urs = new UserRightStruct(_Guest, _Operator, _Admin, _Nope);
                    _ToolStripItems.Add(mItm, urs);
                }   
            }else
                throw new Exception("Возможно добавление только существующих элементов");
        }
        /// <summary>
        /// Stores the given flags object itself, so later changes to urs affect this item at the
        /// next refresh.
        /// </summary>
        public void AddItemForControl(ToolStripItem mItm, UserRightStruct urs)
        {
            if (mItm != null)
            {
                if (!_ToolStripItems.ContainsKey(mItm))
                {
                    _ToolStripItems.Add(mItm, urs);
                }
            }
            else
                throw new Exception("Возможно добавление только существующих элементов");
        }
        
        public void AddDefaultItem(ToolStripItem mItm)
        {
            _DefItems.Add(mItm);
        }
    }

    /// <summary>
    /// Visibility flags for one item, one per user type, where _av_Nope covers the -1 type.
    /// </summary>
    public class UserRightStruct
    {
        public bool _av_Guest,
        _av_Operator,
        _av_Admin,
        _av_Nope;
        public ToolStripItem TheControl;
        public UserRightStruct()
        {
        }
        public UserRightStruct(bool _av_g, bool _av_o, bool _av_a, bool _av_n)
        {
            _av_Guest = _av_g;
            _av_Operator = _av_o;
            _av_Admin = _av_a;
            _av_Nope = _av_n;
        }
    }

    public class ObleNixUser : IObleNixUser
    {
        string  _login = null;
		string _GUID = null;
		string _FIO = null;
        string _optID  = null;
        string _optName  = null;

        ObleNixUserType _UserState;

        IPEndPoint ipEndPoint = null;
		
		public event EventHandler UserStateChanged;
        /// <summary>
        /// Every assignment raises UserStateChanged, even when the value is unchanged.
        /// </summary>
        public   ObleNixUserType UserState
        {
            get { return _UserState; }
			set 
			{
				_UserState = value;
                if (UserStateChanged != null)
                    UserStateChanged(this, null);
			}
        }

		public string Login
        {
            get { return _login; }
        }

        public string GUID
        {
            get { return _GUID; }
        }

        public string FIO
        {
            get { return _FIO; }
        }
        
        public string OptID
        {
            [DebuggerStepThrough]
            get { return  _optID; }
        }

        public string OptName
        {
            get { return _optName; }
        }

        public ObleNixUser()
        {
        }
        public ObleNixUser(string userGUID)
        {
            _GUID = userGUID;
        }
		
		public void Initialize(string p_FIO, string p_GUID, string p_login, string p_optID, string p_optName)
		{
			_FIO = p_FIO;
			_GUID = p_GUID;
			_login = p_login;
			_optID = p_optID;
			_optName = p_optName;
		}
		
		/// <summary>
		/// Builds the text FIO followed by the state in brackets; a state without a case here
		/// leaves sState null, which concatenates as empty, giving empty brackets.
		/// </summary>
		public override string ToString()
		{
			string sState=null;
			switch(UserState)
			{
				case ObleNixUserType.NotArmitage:sState="Неизвестно";break;
				case ObleNixUserType.Admin:sState="Администратор";break;
				case ObleNixUserType.Operator:sState="Оператор";break;
				case ObleNixUserType.Guest:sState="Гость";break;
			}
			return FIO + " ("+sState+")";
		}
		
		

		/// <summary>
		/// Shared by all callers and keyed by user id; only users found in the database are stored.
		/// </summary>
		private static HashTableTypedDouble<string, ObleNixUser> _UserCache = new HashTableTypedDouble<string, ObleNixUser>(3600);
		/// <summary>
		/// Returns the cached user when present; otherwise queries _Users and, on a hit, fills the
		/// fields directly, bypassing the UserState setter so no event is raised, then caches it.
		/// An id with no row returns null and is not cached, so every later call queries again.
		/// </summary>
		public static ObleNixUser GetUserByGUID(string p_GUID)
		{
			if (_UserCache.ContainsKey(p_GUID))
                return _UserCache[p_GUID];
            ObleNixUser ITSU = new ObleNixUser(p_GUID);

            // Single quotes in the id are doubled so they stay inside the SQL string literal.
            DataBaseSQLite.MyDataTable md_te = DataBaseSQLite.VDB.SQLExec("select * from _Users where id = '" + p_GUID.Replace("'", "''") + "'");
            if (md_te != null && md_te.Rows.Count > 0)
            {
                ITSU._FIO = md_te.GC(0, "fio").ToString();
                ITSU._login = md_te.GC(0, "login").ToString();
                string sSTATUS = md_te.GC(0, "status").ToString();
                // Example: status "1" gives Operator, "0" gives Admin, and any other text, such as
                // "2" or an empty string, gives Guest.
                switch (sSTATUS)
                {
                    case "1": ITSU._UserState = ObleNixUserType.Operator; break;
                    case "0": ITSU._UserState = ObleNixUserType.Admin; break;
                    default: ITSU._UserState = ObleNixUserType.Guest; break;
                }
                _UserCache[p_GUID] = ITSU;
				return ITSU;
            }                
            return null;
		}

		/// <summary>
		/// Null when no user row exists for the id.
		/// </summary>
		public static string GetUserFIOByID(string GUID)
		{
			ObleNixUser us = GetUserByGUID(GUID);
			if (us != null)
				return us.FIO;
			return null;
		}		
    }
}
