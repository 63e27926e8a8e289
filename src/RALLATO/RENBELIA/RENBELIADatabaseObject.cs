/*
 * Wraps one database connection, OLE DB or ODBC as chosen at construction, and runs queries on it
 * into DataTables. The constructor opens the connection at once; each member then branches on the
 * stored type to use the matching connection field, and only that field is ever set. Execute
 * retries a failing query once on a reopened connection and throws only when both attempts fail.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Data.Odbc;
using NLog;

namespace RALLATO.RENBELIA
{
    public class RENBELIADatabaseObject
    {
        OleDbConnection _cn_OLE;
        OdbcConnection _cn_ODBC;
        public enum dbType { OLE = 1, ODBC = 2 };
        dbType _dbType;
        static NLog.Logger s_log = LogManager.GetCurrentClassLogger();

        public RENBELIADatabaseObject(string cnString, dbType type)
        {
            s_log.Debug("Attempt to OpenDatabase");
            _dbType = type;
            OpenDatabase(cnString);
        }

        /// <summary>
        /// Failures are logged and returned as false rather than thrown, and the constructor
        /// ignores the result.
        /// </summary>
        bool OpenDatabase(string cnString)
        {
            try
            {
                if (_dbType == dbType.ODBC)
                {
                    _cn_ODBC = new OdbcConnection(cnString);
                    _cn_ODBC.Open();
                }
                else
                {
                    _cn_OLE = new OleDbConnection(cnString);
                    _cn_OLE.Open();
                }
            }
            catch (Exception e)
            {
                s_log.Error("OpenDatabase Failed: {0}", e.Message);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Any type other than ODBC, including values outside the enum, is handled as OLE DB here,
        /// in OpenDatabase and in State.
        /// </summary>
        public bool CloseDatabase()
        {
            try
            {
                if (_dbType == dbType.ODBC)
                {
                    _cn_ODBC.Close();
                }
                else
                {
                    _cn_OLE.Close();
                }
            }
            catch (Exception e)
            {
                s_log.Error("OpenDatabase Failed: {0}", e.Message);
                return false;
            }
            return true;
        }

        public ConnectionState State
        {
            get
            {
                if (_dbType == dbType.ODBC)
                    return _cn_ODBC.State;
                return _cn_OLE.State;
            }
        }

        /// <summary>
        /// The query string goes to the data adapter unchanged, so callers supply the complete SQL.
        /// A type that is neither OLE nor ODBC matches no branch and returns an empty table.
        /// </summary>
        public DataTable Execute(string Qry)
        {
            int i = 0;
            Exception lastError = null;
            // At most two passes: the first uses the connection as it is; the second, reached only
            // after an exception, closes and reopens it before running the query again.
            while (i < 2)
            {
                i++;
                // A fresh table per attempt keeps rows from a failed fill out of the result.
                DataTable dt = new DataTable();
                try
                {
                    if (_dbType == dbType.OLE)
                    {
                        if (i > 1)
                        {
                            s_log.Debug("Attempting to close and reopen ODBC connection");
                            _cn_OLE.Close();
                            _cn_OLE.Open();
                            s_log.Warn("Closed and reopened OLEDB connection");
                        }
                        OleDbDataAdapter da = new OleDbDataAdapter(Qry, _cn_OLE);
                        // CommandTimeout is in seconds, so one attempt may wait up to 500 seconds.
                        da.SelectCommand.CommandTimeout = 500;
                        da.Fill(dt);
                    }
                    else if (_dbType == dbType.ODBC)
                    {
                        if (i > 1)
                        {
                            s_log.Debug("Attempting to close and reopen ODBC connection");
                            _cn_ODBC.Close();
                            _cn_ODBC.Open();
                            s_log.Warn("Closed and reopened ODBC connection");
                        }
                        OdbcDataAdapter da = new OdbcDataAdapter(Qry, _cn_ODBC);
                        da.SelectCommand.CommandTimeout = 500;
                        da.Fill(dt);
                    }
                    return dt;
                }
                catch (Exception e)
                {
                    // Each failure is logged at debug level; the last one is the cause of the
                    // exception thrown after both attempts.
                    lastError = e;
                    s_log.Debug("Failed Execution of DB query - {1}: {0}", Qry, e.Message);
                }
            }
            // Reached only after both attempts fail.
            throw new Exception("Failed DB execution twice: " + lastError.Message, lastError);
        }
    }
} 
