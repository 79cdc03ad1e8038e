/*
 * Checks whether the sl_FormaPlatnosci table holds a payment form with the given name and type,
 * querying through a connection string taken from the service arguments.
 */
using System.Data.SqlClient;
using System.Linq;
using Zenrilio.ConnectorAPI.Interfaces;
using Zenrilio.ConnectorAPI.DTO;
using Simple.Data;
using System;
using log4net;
using InterfacesC = Zenrilio.ConnectorAPI.Interfaces;
using Zenrilio.SyncGT.Connector;
using System.Management;

namespace Zenrilio.WelnoTec.InterfacesImpl
{
    public partial class SyncBaseLocalDB: ISyncBaseLocalDB_V9, ISyncBaseLocalDB_V8, ISyncBaseLocalDB_V7, ISyncBaseLocalDB_V6, ISyncBaseLocalDB_V5, ISyncBaseLocalDB_V4, ISyncBaseLocalDB_V3, ISyncBaseLocalDB_V2, ISyncBaseLocalDB, IDisposable
    {

        private bool CheckPayment(string name, int type)
        {
            var db = Database.OpenConnection(_serviceArgs.GetConnectionString());

            // Rows with a null name are excluded, and only the first match is used.
            var sl_formaplatn = db.sl_FormaPlatnosci.FindAll(db.sl_FormaPlatnosci.fp_Typ == type && db.sl_FormaPlatnosci.fp_Nazwa != null && db.sl_FormaPlatnosci.fp_Nazwa == name).FirstOrDefault();
            // A match counts only if its id is positive.
            if (sl_formaplatn != null && (int)sl_formaplatn.fp_Id > 0)
                return true;

            return false;
        }
    }
}
