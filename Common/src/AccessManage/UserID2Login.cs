/*
 * Caches a map from user id to login, loaded from the _users table, behind a single lazily created
 * instance. The constructor loads the table once; Update reloads it and GetUserLogin reads it,
 * both under the same lock that guards creating the instance.
 */
using System.Collections.Generic;
using DataBaseSQLite;

namespace Common.AccessManage
{
    public class UserID2Login
    {
        private static volatile UserID2Login _instance;
        private Dictionary<string, string> _id2NameDict;

        private static object _locker = new object();

        public static UserID2Login Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (_locker)
                    {
                        if (_instance == null)
                            _instance = new UserID2Login();
                    }
                }

                return _instance;
            }
        }

        private UserID2Login()
        {
            _id2NameDict = new Dictionary<string, string>();
            // Update takes _locker again while the Instance getter already holds it; the lock is
            // reentrant on the same thread, so this does not block.
            Update();
        }

        public void Update()
        {
            lock (_locker)
            {
                // A fresh dictionary is built on each reload, so rows removed from the table also
                // disappear from the map.
                _id2NameDict = new Dictionary<string, string>();

                MyDataTable dt = VDB.SQLExec("select id, login from _users");
                if (dt != null)
                {
                    foreach (System.Data.DataRow dr in dt.Rows)
                    {
                        _id2NameDict.Add((string)dr["id"], (string)dr["login"]);
                    }
                }
            }
        }

        public string GetUserLogin(string p_id)
        {
            lock (_locker)
            {
                if (_id2NameDict.ContainsKey(p_id))
                    return _id2NameDict[p_id];

                // An unknown id gives null rather than throwing.
                return null;
            }
        }
    }
}
