/*
 * Reads its configuration, opens an OLE DB or ODBC connection, then polls a configured main query
 * on a timer and posts each new row, keyed by DEL_DOC_NUM, to a SOAP import service, taking
 * quantity and price from a per-row sub query. Start loads settings, connects and starts the
 * timer. Each tick stops the timer, checks an optional hour window, reconnects if needed, runs
 * GetNewOrders, closes a non-persistent connection, prunes old hash files and restarts the timer
 * unless Stop has set bStopped. GetNewOrders consults hm to skip numbers already posted and adds a
 * number only after a successful post. Field reads go through GetFieldString, GetFieldInt and
 * GetFieldMoney, which turn missing columns and unparsable text into defaults. A second path,
 * CreateXML with GetXml, appends a row to an XML file and, when AutoImport is TRUE, posts it as
 * well.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Configuration;
using System.Xml;
using NLog;

#endregion

// *****************************************************************************
// 
// NAMESPACE DECLARATION
// 
// *****************************************************************************

namespace RALLATO.RENBELIA { 
	
    // *************************************************************************
    // 
    // NAME:     ExportClass
    // PURPOSE:  SERVICE DECLARATION
    //
    // *************************************************************************
    public class ExportClass : IDisposable
	{ 
		/// <summary>
		/// SOAP proxy for the import service; InitializeMemberVariables replaces its Url with the
		/// ServiceURL setting, or with a fixed default, before any post.
		/// </summary>
		private LorvaBex.Import_Customer.Service1 oRallatoImport = new LorvaBex.Import_Customer.Service1();
		/// <summary>
		/// Record of document numbers already posted; GetNewOrders checks it before posting and
		/// adds to it only after a successful post.
		/// </summary>
		private HashManager hm = new HashManager();
		/// <summary>
		/// Database wrapper; Connect replaces it whenever it is null or its State is not Open, and
		/// Dispose closes it.
		/// </summary>
		private RENBELIADatabaseObject _DBO;
		/// <summary>
		/// Counters incremented by PostToWS on each success and on each caught failure.
		/// </summary>
		private int postSuccess = 0;
		private int postFail = 0;
		/// <summary>
		/// Drives the polling; InitTimer sets its period from _Interval, and _Timer_Elapsed stops
		/// and restarts it around each run.
		/// </summary>
		private System.Timers.Timer _Timer = new System.Timers.Timer();
		/// <summary>
		/// Period in milliseconds; it stays 10000 unless the Interval setting parses.
		/// </summary>
		private int _Interval = 10000;
		/// <summary>
		/// Inclusive start and end hours of the processing window, compared with DateTime.Now.Hour;
		/// when either stays null, every tick runs.
		/// </summary>
		private int? _iStart = null;
		private int? _iEnd = null;
		/// <summary>
		/// The copy path gets a timestamp and a GUID once per InitializeMemberVariables call, so
		/// every CreateXML save between calls writes to the same copy file.
		/// </summary>
		private string sXmlCopyDirectory;
		private string sXmlCopyFile;
		/// <summary>
		/// When true, the connection stays open between ticks; when false, _Timer_Elapsed closes it
		/// after each run.
		/// </summary>
		private bool bPersistConnection;
		/// <summary>
		/// Set by Stop so that a tick already running does not restart the timer when it finishes.
		/// </summary>
		private bool bStopped = false;
		
		private string sSystemType = "";
		private Dictionary<string, string> oStores = new Dictionary<string, string>();
		private int    iDealerID = 0;
		private string sCompany = "";
		/// <summary>
		/// Upper-cased StoreQuotes setting; FormatMainQuery leaves store codes unquoted only when
		/// this value contains FALSE.
		/// </summary>
		private string sUseStoreQuotes = "";
		private string cnString = "";
		private string dbType = "";
		/// <summary>
		/// Directory that CleanupHash scans for old hash- files.
		/// </summary>
		private string sHashFilePath = "";
		private string sXMLFile = "";
		private string sMainQuery = "";
		private string sSubQuery = "";
		private int iDeleteHashDays = 0;
		/// <summary>
		/// Upper-cased AutoImport setting; GetXml posts to the service as well only when this
		/// equals TRUE.
		/// </summary>
		private string sAutoImport = "";
        private string sServiceURL = "";

        private static Logger s_log = LogManager.GetCurrentClassLogger();


        #region Constructors and Initialization

        public ExportClass()
        {
            s_log.Debug("ExportClass instantiated");
        }

        /// <summary>Called by the Service Manager to the on_starting method</summary>
        public void Start()
        {
            s_log.Debug("ExportClass.Start() called");
            bStopped = false;
            // Settings must be loaded and the connection opened before the timer starts, because
            // the first tick uses sMainQuery and _DBO. An exception from either step propagates,
            // and the timer is then never started.
            InitializeMemberVariables();
            InitTimer();
        }

		/// <summary>Called by the Service Manager to the on_stopping method</summary>
        public void Stop()
        {
            s_log.Debug("ExportClass.Stop() called");
            bStopped = true;
            // This does not interrupt a tick already inside its handler; bStopped keeps that tick
            // from starting the timer again.
            _Timer.Stop();
        }

		/// <summary>Determines if the timer is enabled and running</summary>
        public bool IsRunning
        {
            // Enabled is also false while a tick is being processed, because the handler stops the
            // timer for the length of the run.
            get { return _Timer.Enabled; }
        }		

		/// <remarks>Sets all class variables from the application settings, and handles the failover if a legacy app.config is found</remarks>
		protected void InitializeMemberVariables()
		{
			s_log.Debug("Read Application Settings");
			int iTmp = 0;

			// A missing or unparsable value logs an error and leaves the field unchanged: null on
			// the first call, or an earlier value on a later call.
			if (int.TryParse(ConfigurationManager.AppSettings["StartTime"], out iTmp)) _iStart = iTmp; else s_log.Error("StartTime parameter was supplied but was invalid: {0}", ConfigurationManager.AppSettings["StartTime"]);
			if (int.TryParse(ConfigurationManager.AppSettings["StopTime"], out iTmp)) _iEnd = iTmp; else s_log.Error("StopTime parameter was supplied but was invalid: {0}", ConfigurationManager.AppSettings["StopTime"]);
			if (!_iStart.HasValue || !_iEnd.HasValue) s_log.Warn("The Start and Stop time was not specified so the service will run continuously");

			if (int.TryParse(ConfigurationManager.AppSettings["Interval"], out iTmp)) _Interval = iTmp; else s_log.Error("Interval parameter missing: using {0}", _Interval);
			// Values under 10000 are taken as seconds, so a setting of 30 becomes 30000 ms; 10000
			// or more is used as milliseconds unchanged.
			if (_Interval < 10000)
			{
				_Interval *= 1000;
				s_log.Info("Adjusted interval to {0}", _Interval);
			}
			// SystemType, DealerID, Company, the two queries, ConnectionString and ConnectionType
			// are required and throw when absent; the other settings fall back to defaults with an
			// error logged.
			try
			{
				sSystemType = ConfigurationManager.AppSettings["SystemType"];
				if (sSystemType == null) throw new ArgumentException("SystemType parameter cannot be null");
				s_log.Trace("SystemType: {0}", sSystemType);
			}
			catch (Exception ex)
			{
				s_log.Error("SystemType parameter cannot be null: Cannot continue {0}", ex.Message);
				throw new ArgumentException("SystemType parameter cannot be null");
			}

			// Runs after SystemType is read; when StoreList is missing it only logs, leaving
			// oStores empty.
			LoadLegacyStores();

			// A DealerID that is present but not an integer throws here, just as a missing one
			// does.
			if (!int.TryParse(ConfigurationManager.AppSettings["DealerID"], out iDealerID)) throw new ArgumentException("DealerID parameter cannot be null");

			try
			{
				sCompany = ConfigurationManager.AppSettings["Company"];
				if (sCompany == null) throw new ArgumentException("Company parameter cannot be null");
				s_log.Trace("Company: {0}", sCompany);
			}
			catch (Exception ex)
			{
				s_log.Error("Company parameter cannot be null: Cannot continue", ex);
				throw new ArgumentException("Company parameter cannot be null:");
			}
			try
			{
				// When the StoreQuotes key is missing, ToUpper on null throws a
				// NullReferenceException, and the catch turns that into the fallback value.
				sUseStoreQuotes = ConfigurationManager.AppSettings["StoreQuotes"].ToUpper();
				if(sUseStoreQuotes == null) throw new ArgumentException("StoreQuites pParameter cannot be null");
				s_log.Trace("StoreQuotes: {0}", sCompany);
			}
			catch (Exception ex)
			{ 
				s_log.Error("Company parameter missing: using False", ex);
				sUseStoreQuotes = "False";
			}
			try
			{
				sHashFilePath = ConfigurationManager.AppSettings["HashFile"];
				if (sHashFilePath == null) throw new ArgumentException("HashFile parameter cannot be null");
				// Only the directory part of the configured file path is kept, because CleanupHash
				// scans a folder rather than a single file.
				sHashFilePath = Path.GetDirectoryName(sHashFilePath);
				s_log.Trace("HashFilePath: {0}", sHashFilePath);
			}
            catch(Exception ex)
            {
				Debug.Print(ex.ToString());
				s_log.Error("HashFile parameter missing: using {0}", Path.Combine(Path.GetTempPath(), @"RENBELIA\"));
                sHashFilePath = Path.Combine(Path.GetTempPath(), @"RENBELIA\");
            }
            try
            {
                sXMLFile = ConfigurationManager.AppSettings["XMLFile"];
                if(sXMLFile == null) throw new ArgumentException("Parameter cannot be null:");
			}
            catch (Exception ex)
			{
				Debug.Print(ex.ToString());
				s_log.Error("HashFile parameter missing: using {0}", Path.Combine(Path.GetTempPath(), @"RENBELIA\"));
                sXMLFile = Path.Combine(Path.GetTempPath(), @"RENBELIA\");
            }

			try
			{
				sXmlCopyDirectory = ConfigurationManager.AppSettings["XMLCopy"];
				if (sXmlCopyDirectory == null) throw new ArgumentException("Parameter cannot be null:");
				
				// The copy name combines local time to the second with a new GUID, so two
				// initializations within the same second still produce different names.
				sXmlCopyFile = Path.Combine(sXmlCopyDirectory, DateTime.Now.ToString("yyyy-MM-dd HHmmss") + " " + Guid.NewGuid().ToString() + ".xml");
				s_log.Trace("XmlCompyFile: {0}", sXmlCopyFile);
			}
			catch(Exception ex)
			{
				Debug.Print(ex.ToString());
				s_log.Error("XMLCopy parameter missing: using {0}", Path.Combine(Path.GetTempPath(), @"RENBELIA\"));
				sXmlCopyDirectory = Path.Combine(Path.GetTempPath(), @"RENBELIA\");
				sXmlCopyFile = Path.Combine(sXmlCopyDirectory, DateTime.Now.ToString("yyyy-MM-dd HHmmss") + " " + Guid.NewGuid().ToString() + ".xml");
			}
            if (int.TryParse(ConfigurationManager.AppSettings["DeleteHash"], out iTmp)) iDeleteHashDays = iTmp; else
            {
				s_log.Error("DeleteHash parameter missing: using 30");
                iDeleteHashDays = 30;
            }
			// A missing key means TRUE; any value other than true, in any letter case, disables
			// the extra post in GetXml.
			if (ConfigurationManager.AppSettings["AutoImport"] != null) sAutoImport = ConfigurationManager.AppSettings["AutoImport"].ToUpper(); else
			{
				s_log.Error("Autoimport parameter missing: using TRUE");
				sAutoImport = "TRUE";
			}

			// Query keys are prefixed with the SystemType value, so SystemType X reads XMainQuery
			// and XSubQuery.
			if (ConfigurationManager.AppSettings[sSystemType + "MainQuery"] != null) { sMainQuery = ConfigurationManager.AppSettings[sSystemType + "MainQuery"]; s_log.Trace("MainQuery: {0}", sMainQuery); }
			else throw new ArgumentException(string.Format("Expecting configuration for {0}MainQuery", sSystemType));

			if (ConfigurationManager.AppSettings[sSystemType + "SubQuery"] != null) { sSubQuery = ConfigurationManager.AppSettings[sSystemType + "SubQuery"]; s_log.Trace("SubQuery: {0}", sSubQuery); }
			else throw new ArgumentException(string.Format("Expecting configuration for {0}SubQuery", sSystemType));

			if (ConfigurationManager.AppSettings["ConnectionString"] != null) { cnString = ConfigurationManager.AppSettings["ConnectionString"]; s_log.Trace("ConnectionString read from settings"); }
			else throw new ArgumentException("ConnectionString parameter cannot be null:");

            // The proxy URL is set on every initialization, overriding whatever the proxy held
            // before.
            if (ConfigurationManager.AppSettings["ServiceURL"] != null) oRallatoImport.Url = ConfigurationManager.AppSettings["ServiceURL"];
            else { s_log.Warn("The default URI to the service was used since ServiceURI was not set"); oRallatoImport.Url = "https://import.service.example/Import_WebService/Import_Cust.asmx"; }

            bool bTmp = true;
            // bool.TryParse sets bTmp to false when it fails, so a missing or unparsable
            // PersistConnection gives a non-persistent connection, and the log line prints that
            // false.
            if (!bool.TryParse(ConfigurationManager.AppSettings["PersistConnection"], out bTmp)) s_log.Error("PersistConnection missing using: {0}", bTmp);
            bPersistConnection = bTmp;
                
            if (ConfigurationManager.AppSettings["ConnectionType"] != null) { dbType = ConfigurationManager.AppSettings["ConnectionType"]; s_log.Trace("ConnectionType: {0}", dbType); }
			else
                throw new ArgumentException("ConnectionType parameter cannot be null");
			
			// Connecting comes last so that dbType and cnString are already set; if the database
			// cannot be opened, Connect throws an ArgumentException that aborts initialization.
			Connect(bPersistConnection);
        }
		/// <summary>Connect method passed through to create a none persistant connection</summary>
		public void Connect() { Connect(false); }
		/// <remarks>Connect method, dbType must be populated prior to attempting this connect</remarks>
		public void Connect(bool ExpectedPersistant)
		{
			try
			{
				// An open connection is reused whether or not persistence was expected; only the
				// log message differs.
				if (_DBO != null && _DBO.State == System.Data.ConnectionState.Open)
				{
					if (!ExpectedPersistant)	s_log.Debug("Attempted to connect, persistance was not anticipated, however connection was already open, skipped reestablishing connection");
					else	s_log.Trace("Persistant connection was verified as still open");
					return;
				}
				if (ExpectedPersistant) s_log.Warn("Persistant connection was found to not be open, will attempt to reestablish");

				// The type is matched by substring after upper-casing, and OLE is checked first,
				// so OLEDB selects OLE, as does any value containing both words.
				if (dbType.ToUpper().Contains("OLE")) _DBO = new RENBELIADatabaseObject(cnString, RENBELIADatabaseObject.dbType.OLE);
				else if (dbType.ToUpper().Contains("ODBC")) _DBO = new RENBELIADatabaseObject(cnString, RENBELIADatabaseObject.dbType.ODBC);
				else
				{
					if (string.IsNullOrEmpty(dbType)) throw new ArgumentException("ConnectionType parameter cannot be null:");
					else throw new ArgumentException(string.Format("ConnectionType parameter \"{0}\" is invalid", dbType));
				}
				// A wrapper that was built but is not Open counts as a failure; the catch below
				// wraps this and every other exception in an ArgumentException with the original
				// message appended.
				if (_DBO != null && _DBO.State != System.Data.ConnectionState.Open) throw new ArgumentException(string.Format("OpenDatabase failed: check connection string", dbType));
				else	s_log.Info("Opened {0} connection", dbType);
			}
			catch (Exception ex)
			{
				s_log.Error("Cannot connect to database: {0}", ex.Message);
				throw new ArgumentException("Cannot connect to database. " + ex.Message);
			}
		}

        /// <summary>
        /// Dispose of the database connection
        /// </summary>
        public void Dispose()
        {
            s_log.Trace("Disposing ExportClass");
            // Closing leaves _DBO in place; because its State is then no longer Open, the next
            // Connect builds a new wrapper. When nothing is open, the method only logs.
            if (_DBO != null && _DBO.State == System.Data.ConnectionState.Open)
            {
                _DBO.CloseDatabase();
                s_log.Info("Closed open DB connection");
            }
            s_log.Info("ExportClass Disposed");
        }

        /// <summary>
        /// Loads legacy store
        /// </summary>
        private void LoadLegacyStores()
		{
			try
			{
				// StoreList is a comma-separated list of codes, and each code's value comes from
				// Store<code>, so 01,02 reads Store01 and Store02. Codes are not trimmed, so "01,
				// 02" gives a key with a leading space.
				string sStoreListValue = ConfigurationManager.AppSettings["StoreList"];
				string[] sStoreCodes = sStoreListValue.Split(',');
				foreach (string sStore in sStoreCodes)
				{
					try
					{
						// A code listed twice makes Add throw, and it is logged and skipped. A
						// missing Store<code> key adds the code with a null value, which later
						// makes PostToWS fail for that store's rows and makes GetXml write
						// Unknown.
						oStores.Add(sStore, ConfigurationManager.AppSettings["Store" + sStore]);
					}
					catch
					{
						s_log.Warn("Unable to get Store{0} from application settings", sStore);
					}
				}
			}
			catch (Exception ex)
			{
				s_log.Error("Unable to read legacy store settings:");
				s_log.Error("Error: {0}", ex.Message);
				// Returning here skips the rewrite and removal steps; oStores keeps whatever had
				// been added.
				return;
			}
			//Format data to new stores
			try
			{
				int intStoreCount = 0;
				foreach (KeyValuePair<string, string> Store in oStores)
				{
					// Rewrites the stores as numbered entries Store0, Store1 and so on, each
					// holding "code, value", numbered in the dictionary's enumeration order.
					ConfigurationManager.AppSettings["Store" + intStoreCount] = string.Format("{0}, {1}", Store.Key, Store.Value);
					intStoreCount++;
				}
			}
			catch (Exception ex)
			{
				s_log.Error("Unable to write new store settings format:");
				s_log.Error("Error: {0}", ex.Message);
				return;
			}
			//Remove old settings storelist
			try
			{
				// StoreList is read from the settings again here, then each legacy Store<code> key
				// and StoreList itself are removed.
				string sStoreListValue = ConfigurationManager.AppSettings["StoreList"];
				string[] sStoreCodes = sStoreListValue.Split(",".ToCharArray());
				foreach (string sStore in sStoreCodes)
				{
					ConfigurationManager.AppSettings.Remove("Store" + sStore);
				}
				ConfigurationManager.AppSettings.Remove("StoreList");
			}
			catch (Exception ex)
			{
				s_log.Error("Unable to read legacy store settings:");
				s_log.Error("Error: {0}", ex.Message);
			}
		}

		/// <summary>Initialize the timer</summary>
		protected void InitTimer()
		{
			// _Interval / 1000 is integer division, so 30500 ms is logged as 30.0 seconds.
			s_log.Debug("Initialize timer to {0:#,##0.0} seconds", _Interval / 1000);
			
			_Timer.Interval = _Interval;
			// The handler is subscribed on every call and never unsubscribed here, so the number
			// of handler runs per tick equals the number of InitTimer calls.
			_Timer.Elapsed += new System.Timers.ElapsedEventHandler(this._Timer_Elapsed);
			_Timer.Start();
		}
        #endregion

        #region Formatting of string data
        /// <summary>
        /// Formats store specific parameters into the query
        /// </summary>
        /// <param name="sQuery"></param>
        /// <returns></returns>
        private string FormatMainQuery(string sQuery)
        {
            // Null or blank input returns an empty string, which GetDT then runs as the query.
            if (sQuery == null || sQuery.Trim().Length == 0) return string.Empty;

            //Replace any date format tokens with Today's date
            sQuery = FormatDates(sQuery, DateTime.Today);

            //Format the Store List
            string sStoreList = "";
            int Count = 0;
            foreach (KeyValuePair<string, string> store in oStores)
            {
                string sStore = store.Key;
                // Codes are joined with commas and any single quote is doubled: keys 01 and 02
                // give '01','02', or 01,02 when StoreQuotes contains FALSE.
                if (sUseStoreQuotes.Contains("FALSE"))
                {
                    sStoreList += ((Count > 0) ? "," : "") + sStore.Replace("'", "''");
                }
                else
                {
                    sStoreList += ((Count > 0) ? "," : "") + "'" + sStore.Replace("'", "''") + "'";
                }
                Count++;
            }
            // Every @STORELIST@ occurrence is replaced; with no stores it becomes empty text.
            sQuery = sQuery.Replace("@STORELIST@", sStoreList);

            return sQuery;
        }

		/// <summary>
		/// Finds all {#DATEFORMAT()#} in the query string and replaces the contents with the specified formatted date.
		/// </summary>
		/// <param name="sInput"></param>
		/// <param name="oDateTime"></param>
		/// <returns></returns>
		private string FormatDates(string sInput, DateTime oDateTime)
		{
			// The token has the form {#DATEFORMAT(fmt)#}, where fmt is a .NET DateTime format
			// string that cannot contain a closing parenthesis.
			System.Text.RegularExpressions.Regex findit = new System.Text.RegularExpressions.Regex(@"\{\#DATEFORMAT\([^)]*\)\#\}");
			System.Text.RegularExpressions.Regex strip = new System.Text.RegularExpressions.Regex(@"\([^)]*\)");

			string sOutput = sInput;
			System.Text.RegularExpressions.MatchCollection results = findit.Matches(sInput);
			foreach (System.Text.RegularExpressions.Match result in results)
			{
				string token = result.Value;
				// strip finds the parenthesised part of the token and its parentheses are removed,
				// so {#DATEFORMAT(yyyyMMdd)#} yields yyyyMMdd, which becomes today's eight-digit
				// date. Empty parentheses give the general G format.
				string format = strip.Match(token).Value.Replace("(", "").Replace(")", "");

				// Replace rewrites every copy of an identical token at once, so later matches of
				// the same text find nothing left to replace.
				sOutput = sOutput.Replace(token, oDateTime.ToString(format));
				s_log.Info(token);
				s_log.Info(format);
			}

			return sOutput;
		}
        #endregion Formatting
        
        #region Timer and Get New Orders

		/// <summary>Forces the processing of a given query without sending the timer object too</summary>
        public void ForceProcessQuery(string OrderQuery) { InitializeMemberVariables(); GetNewOrders(OrderQuery, true); }

		/// <remarks>Fires when the interval has passed.  Main entry point after timer is started</remarks>
		private void _Timer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
		{
			s_log.Trace("Timer elapsed, stopping timer");
			// The timer is stopped while a run is in progress so a slow database or web service
			// call cannot overlap the next tick; it is restarted at the end unless Stop was called
			// meanwhile, so the interval counts from the end of one run to the start of the next.
			_Timer.Stop();

			try
			{
				int iCurrent = DateTime.Now.Hour;

				if (_iStart.HasValue && _iEnd.HasValue)
				{
					// Both bounds are inclusive, so StartTime 6 and StopTime 18 allow runs from
					// 6:00 through 18:59. The test does not wrap past midnight, so a start later
					// than the end leaves every hour outside the window.
					if (_iStart.Value > iCurrent || iCurrent > _iEnd.Value)
					{
						// This return skips the restart at the end of the method, so the timer is
						// restarted here instead.
						if (!bStopped) _Timer.Start();
						s_log.Trace("Outside of processing window");
						return;
					}
				}

				// Reopens the connection when it is closed, for example by the Dispose call at the
				// end of the previous non-persistent run.
				Connect(bPersistConnection);
				GetNewOrders(sMainQuery, false);
				// Dispose only closes the connection; the object stays usable, and the next tick
				// reconnects.
				if (!bPersistConnection) Dispose();
				// Runs only when no earlier step threw; a missing hash directory throws here, and
				// the catch below logs it.
				CleanupHash();
			}
			catch (Exception ex)
			{
				s_log.Error("Timer_Elapsed Error: {0}", ex.Message);
			}
			// Reached after both success and failure, so one failed run never stops the service
			// from ticking again; only Stop does.
			if (!bStopped) _Timer.Start();
			s_log.Trace("Finished timer run, started timer");
		}

		/// <summary>
		/// Get any data out of the database that hasn't been processed yet
		/// </summary>
		private void GetNewOrders(string OrderQuery, bool ForceReprocess)
		{
			s_log.Trace("Starting Get New Orders");
			int Skipped = 0;
			// GetDT returns null when the query fails, and the check below reports that instead of
			// throwing.
			System.Data.DataTable oData = GetDT(FormatMainQuery(OrderQuery));

			if (oData != null)
			{
				foreach (System.Data.DataRow oRow in oData.Rows)
				{
					try
					{
						// DEL_DOC_NUM is the key: a row whose number is already in hm counts as
						// skipped unless ForceReprocess is set.
						if (ForceReprocess || !hm.Contains(GetFieldString(oRow, "DEL_DOC_NUM")))
						{
							s_log.Debug("Processing invoice {0}", GetFieldString(oRow, "DEL_DOC_NUM"));
							// Only a successful post records the number, so a row whose post fails
							// is tried again on the next tick.
							if (PostToWS(oRow)) hm.Add(GetFieldString(oRow, "DEL_DOC_NUM")); else s_log.Error("Unable to post to WS, not added to hash");
						}
						else {
							Skipped++;
						}
					}
					catch (Exception ex)
					{
						// An exception from one row goes only to the console and does not stop the
						// remaining rows.
						Console.WriteLine(ex.Message);
					}
				}
				// The new count is total minus skipped, so it includes rows whose post failed or
				// threw: 5 rows with 2 skipped and 1 failed logs 3 new.
				s_log.Info("DB returned {0} row{1}, {2} already existed, {3} were new", oData.Rows.Count, oData.Rows.Count == 1 ? "" : "s", Skipped, oData.Rows.Count - Skipped);
			}
			else
			{
				s_log.Warn("DB returned NULL dataset");
			}
		}
        #endregion Timer and Get New Orders

        #region Database
        /// <summary>
        /// Queries the database and returns the results as a DataTable
        /// </summary>
        /// <param name="sQuery"></param>
        /// <returns></returns>
        private System.Data.DataTable GetDT(string sQuery)
		{
			System.Data.DataTable oDataTable = new System.Data.DataTable();
            try
            {
                s_log.Debug("Execute DB Query {0}", sQuery);
                // Any failure, including a null _DBO, is logged and turned into a null result
                // rather than an exception.
                oDataTable = _DBO.Execute(sQuery);
				s_log.Trace("DB Query Execution Complete");
			}
            catch (Exception ex)
            {
                s_log.Error("Error in GetDT(Query: {0})  {1}", sQuery, ex.Message);
                oDataTable = null;
            }
			return oDataTable;
		}

        /// <summary>
        /// Query for next order number
        /// </summary>
        /// <param name="RecID"></param>
        /// <returns></returns>
        private System.Data.DataRow GetSubQuery(string RecID)
        {
            // The document number is substituted as text with single quotes doubled, a null number
            // becomes empty text, and every @DEL_DOC_NUM@ in the template is replaced.
            string sQuery = sSubQuery.Replace("@DEL_DOC_NUM@", (RecID ?? "").Replace("'", "''"));
			s_log.Trace("Sub Query for Rec ID: {0}", RecID);
			System.Data.DataTable oData = GetDT(sQuery);

			// Only the first row is used. A failed query, which yields a null table, or an empty
			// result ends in an exception, which PostToWS catches and counts as a failed post.
			if (oData.Rows.Count > 0)
			{
				foreach (System.Data.DataColumn oCol in oData.Columns)
				{
					s_log.Debug("{0}: {1} (Data: {2} / Int: {3})", oCol.ColumnName, oCol.DataType.Name, oData.Rows[0][oCol.ColumnName], GetFieldInt(oData.Rows[0], oCol.ColumnName, 0));
				}
				return oData.Rows[0];
			}
			else throw new Exception("Sub query results did not contain any rows");
		}

		/// <summary>
		/// Reloads settings and reconnects, runs the sub query for one document number and returns
		/// one field rounded to an int, or 0 when unparsable. A field name absent from the result
		/// makes the Row indexer in the trace line throw.
		/// </summary>
		public int TestSubQuery(string RecID, string FieldName)
		{
			InitializeMemberVariables();
			System.Data.DataRow Row = GetSubQuery(RecID);
			s_log.Trace("Data Returned for Field {0}: {1}", FieldName, Row[FieldName]);

			return GetFieldInt(Row, FieldName, 0);
		}

        #endregion Database

        #region SOAP
        /// <summary>
        /// Just a debugging method so that we can test things without sending them to the soap services
        /// </summary>
        private void DebugOption()
        {
            Console.ForegroundColor = ConsoleColor.White;
            Console.WriteLine("X = Exit");
            Console.WriteLine("C = Continue");
            // Blocks on the console until X or C is pressed: X ends the whole process with exit
            // code 9, C returns, and any other key prompts again.
            bool flag = true;
            while (flag)
            {
                //Loops for a valid key
                flag = false;
                Console.ForegroundColor = ConsoleColor.Cyan;
                ConsoleKeyInfo keyInfo = Console.ReadKey();
                Console.WriteLine();
                Console.ForegroundColor = ConsoleColor.Yellow;
                switch (keyInfo.Key)
                {
                    case ConsoleKey.X:
                        Console.WriteLine("Exit");
                        Console.ResetColor();
                        Environment.Exit(9);
                        break;

                    case ConsoleKey.C:
                        Console.WriteLine("Continue");
                        break;

                    default:
                        Console.ForegroundColor = ConsoleColor.Red;
                        Console.WriteLine("Invalid Key");
                        flag = true;
                        break;
                }
            }
            Console.ResetColor();
        }

        /// <summary>
        /// Posts to configured web service
        /// </summary>
        /// <param name="oRow"></param>
        /// <returns></returns>
        private bool PostToWS(System.Data.DataRow oRow)
        {
            try
            {
                // A store code not in oStores throws KeyNotFoundException, and a store mapped to
                // null throws on ToString; both end in the catch and a false result.
                string Showroom = oStores[GetFieldString(oRow, "SO_STORE_CD")].ToString();
                string Address = GetFieldString(oRow, "ADDR2");
                // ADDR2 is appended after a space only when it has non-blank text; otherwise ADDR1
                // alone is sent.
                if (!string.IsNullOrWhiteSpace(Address)) Address = GetFieldString(oRow, "ADDR1") + " " + Address;
                else Address = GetFieldString(oRow, "ADDR1");
                string RecNo = GetFieldString(oRow, "DEL_DOC_NUM");

                //Transfer to WebService Class(s)
                System.Data.DataRow SubQuery = GetSubQuery(RecNo);
                // The sub query row for this document supplies quantity and unit price; the main
                // row supplies every other figure.
                s_log.Trace("Qty: {0} / Unit_Prc: {1}", GetFieldInt(SubQuery, "QTY", 0), GetFieldInt(SubQuery, "UNIT_PRC", 0));
                
                // Integer figures pass through GetFieldInt, which rounds to whole numbers and
                // gives 0 for blank or unparsable text. The unit price passes through
                // GetFieldMoney, which rounds to two decimals, and the timestamp is the local time
                // of the post.
                oRallatoImport.InsertData(iDealerID.ToString(), Showroom, GetFieldString(oRow, "LAST_NAME"), GetFieldString(oRow, "FIRST_NAME"),
					GetFieldString(oRow, "EMPLOYEE_ID"), GetFieldString(oRow, "HOME_PHONE"), GetFieldString(oRow, "WORK_PHONE"),
					GetFieldString(oRow, "EXTENSION"), GetFieldString(oRow, "CELL_PHONE"),
					Address, GetFieldString(oRow, "CITY"), GetFieldString(oRow, "STATE"), GetFieldString(oRow, "ZIP"),
					GetFieldString(oRow, "COUNTRY"), GetFieldString(oRow, "EMAIL"), sCompany,
					GetFieldString(oRow, "BIRTHDATE"), RecNo,
					GetFieldInt(SubQuery, "QTY", 0), 
					GetFieldInt(oRow, "ADVER_CODE", 0), GetFieldMoney(SubQuery, "UNIT_PRC", 0), GetFieldInt(oRow, "ACCESSORY_AMOUNT", 0),
					GetFieldInt(oRow, "WARRANTY_AMOUNT", 0), GetFieldInt(oRow, "CREDIT", 0),
					GetFieldInt(oRow, "SQUARE_FEET", 0), DateTime.Now);
                postSuccess++;
                return true;
            }
            catch (Exception ex)
            {
                // Every failure, whether from the store lookup, the sub query or the SOAP call, is
                // logged at Fatal and returned as false, so the caller leaves the number out of
                // hm.
                s_log.Fatal(ex);
                postFail++;
                return false;
            }
        }
		
		private void CleanupHash()
		{
			// Scans only the top level of sHashFilePath; a missing directory throws to the caller.
			string[] files = Directory.GetFiles(sHashFilePath);

			foreach (string file in files)
			{
				// Only files whose names start with hash-, in any letter case, are candidates for
				// deletion.
				if (Path.GetFileName(file).ToLower().StartsWith("hash-"))
				{
					// A file qualifies when it was last written more than iDeleteHashDays days
					// ago: with 30, a file written 31 days ago is deleted and one written 29 days
					// ago stays. With 0, every hash- file older than this moment qualifies.
					if (File.GetLastWriteTime(file) < DateTime.Now.AddDays(-iDeleteHashDays))
					{
						try
						{
							File.Delete(file);
							s_log.Info("Deleted old hash file: " + file);
						}
						catch (Exception ex)
						{
							// A failed delete is logged and the scan continues with the next file.
							s_log.Error("Unable to delete old hash file: " + file, ex);
						}
					}
				}
			}
		}
        #endregion SOAP

        #region GetFieldByType
        /// <summary>
        /// Get Double with Default
        /// </summary>
        /// <param name="oDataRow"></param>
        /// <param name="sField"></param>
        /// <param name="DefaultValue"></param>
        /// <returns></returns>
        private double GetFieldMoney(System.Data.DataRow oDataRow, string sField, int DefaultValue)
        {
            // Tries double and then decimal, both with the current culture; a parsed value is
            // rounded to two places, so 19.999 gives 20. Blank or unparsable text returns
            // DefaultValue as a double.
            string sValue = GetFieldString(oDataRow, sField);
            double d;
            if (double.TryParse(sValue, out d))
            {
                return Math.Round(d, 2);
            }
            decimal dec;
            if (Decimal.TryParse(sValue, out dec))
            {
                return Convert.ToDouble(Math.Round(dec, 2));
            }
            s_log.Debug("Default value for expected decimal field {0}, value returned from DB as string was {1}", sField, sValue);
            return DefaultValue;
        }

        /// <summary>
        /// Get Int with Default
        /// </summary>
        /// <param name="oDataRow"></param>
        /// <param name="sField"></param>
        /// <param name="DefaultValue"></param>
        /// <returns></returns>
        private int GetFieldInt(System.Data.DataRow oDataRow, string sField, int DefaultValue)
        {
            // Decimal parsing comes first, and midpoints round to even, so 2.5 gives 2 and 3.5
            // gives 4. Text only double accepts, such as 1E3, falls through to the second parse
            // and gives 1000. A value beyond the int range makes Convert.ToInt32 throw to the
            // caller.
            string sValue = GetFieldString(oDataRow, sField);
            decimal dec;
            if (Decimal.TryParse(sValue, out dec))
				return Convert.ToInt32(Math.Round(dec, 0));
			double d;
            if (double.TryParse(sValue, out d))
				return Convert.ToInt32(Math.Round(d, 0));
			s_log.Debug("Default value for expected decimal field {0}, value returned from DB as string was {1}", sField, sValue);
            return DefaultValue;
        }

        /// <summary>
        /// Get string
        /// </summary>
        /// <param name="oDataRow"></param>
        /// <param name="sField"></param>
        /// <returns></returns>
        private string GetFieldString(System.Data.DataRow oDataRow, string sField)
        {
            // A missing column gives empty text instead of throwing, a DBNull value also becomes
            // empty through ToString, and surrounding whitespace is trimmed.
            if (oDataRow.Table.Columns.Contains(sField))
            {
                try
                {
                    return oDataRow[sField].ToString().Trim();
                }
                catch (Exception ex)
                {
                    s_log.Debug("GetFieldValue(DataRow oDataRow, string sFieldIdentifier)", ex.ToString() + "\r\n Field Identifier: {" + sField + "}");
                    return string.Empty;
                }
            }
            else
            {
                return string.Empty;
            }
        }
        #endregion Get Field By 
        
        #region XML Creation Logic

        /// <summary>
        /// Appends one row as a Table element under the NewDataSet root of sXMLFile, creating the
        /// file when absent, then saves the whole document to sXMLFile and to sXmlCopyFile. Every
        /// exception is logged at Debug level and swallowed.
        /// </summary>
        private void CreateXML(System.Data.DataRow oRow)
        {
            s_log.Debug("CreateXML()");
            try
            {
                XmlTextWriter xmlWriter;
                XmlDocument xmldoc;
                XmlNode xmlnode;
                XmlDocumentFragment xmlnodeFragment;
                string strInnerXML;

                if (!File.Exists(sXMLFile))
                {
                    // File.Exists is false for a directory, so this branch runs whenever the XML
                    // file is absent; the folder is created beneath the path root, and
                    // CreateSubdirectory does not fail when the folder already exists.
                    if (!File.Exists(Path.GetDirectoryName(sXMLFile)))
                    {
                        DirectoryInfo d = new DirectoryInfo(Path.GetPathRoot(sXMLFile));
                        d.CreateSubdirectory(Path.GetDirectoryName(sXMLFile).Replace(Path.GetPathRoot(sXMLFile), ""));
                    }
                    s_log.Debug("CreateXML(DataRow oRow) Generating Base XML File [" + sXMLFile + "]");
                    xmlWriter = new XmlTextWriter(sXMLFile, null);
                    xmlWriter.WriteStartDocument(true);
                    xmlWriter.WriteStartElement("NewDataSet");
                    xmlWriter.WriteEndElement();
                    xmlWriter.Close();
                    s_log.Debug("CreateXML(DataRow oRow) Base XML File [" + sXMLFile + "] Generated");
                }

                xmldoc = new XmlDocument();
                // A null resolver keeps the load from fetching external entities or DTDs.
                xmldoc.XmlResolver = null;
                xmldoc.Load(sXMLFile);
                s_log.Debug("CreateXML(DataRow oRow) Loaded XML File [" + sXMLFile + "]");
                if (xmldoc != null)
                {
                    xmlnode = xmldoc.DocumentElement;
                    xmlnodeFragment = xmldoc.CreateDocumentFragment();
                    s_log.Debug("CreateXML(DataRow oRow) Start Generating XML Data");
					strInnerXML = GetXml(oRow);
					s_log.Debug("CreateXML(DataRow oRow) Done Generating XML Data");
					
					try
					{
						// When GetXml's text is not well-formed, the error is logged and the
						// still-empty fragment is inserted, so the file is saved without that row.
						xmlnodeFragment.InnerXml = strInnerXML;
					}
					catch(Exception ex)
					{
						s_log.Debug("CreateXML(DataRow oRow){0}", ex.ToString());
					}
					
                    xmlnode.InsertAfter(xmlnodeFragment, xmlnode.LastChild);
					xmldoc.Save(sXMLFile);
					// sXmlCopyDirectory always has a value after initialization, so the copy is
					// written every time, overwriting the same timestamped file with the full
					// document.
					if(!string.IsNullOrWhiteSpace(sXmlCopyDirectory))
                    {
						xmldoc.Save(sXmlCopyFile);
					}
                }
            }
            catch (Exception ex)
            {
                s_log.Debug("CreateXML(DataRow oRow) {0}", ex.ToString());
            }
        }

		private string GetCleanXmlData(object o)
		{
			// Null becomes empty text, and only & is escaped, to &amp;; every other character,
			// including < and quotes, is copied unchanged.
			string s = (o != null) ? o.ToString() : "";
			s = s.Replace("&", "&amp;");
			return s;
		}

		/// <summary>
		/// Build XML Data Containter
		/// </summary>
		/// <param name="oRow"></param>
		/// <returns></returns>
		private string GetXml(System.Data.DataRow oRow)
        {
            s_log.Debug("GetXML()");
            s_log.Debug("GetXml(DataRow oRow)", "Sales Order Number [" + GetCleanXmlData(GetFieldString(oRow, "DEL_DOC_NUM")) + "]");
            string strInnerXML;
			string sShowroom;
            string Qty;
			string UnitPrice;
			// The sub query template is filled from this row: each @NAME@ is replaced by that
			// column's value, with & escaped and single quotes doubled.
			string Query = sSubQuery;
			//Search query for Tokens to replace
			while (Query.Contains("@"))
			{
				string Token;
				// The pattern is greedy, matching from the first @ to the last, so a template
				// holding @A@ and @B@ is read as one token named "A and B", which matches no
				// column and becomes empty text. A lone @ leaves no match, and replacing an empty
				// token throws.
				System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex(@"@.*@");
				Token = regex.Match(Query).Value;
				Query = Query.Replace(Token, GetCleanXmlData(GetFieldString(oRow, Token.Replace("@", ""))).Replace("'", "''"));
			}

			System.Data.DataTable oSubQuery = GetDT(Query);
			// A failed or empty sub query gives 0 for both quantity and price instead of an error.
			if (oSubQuery != null && oSubQuery.Rows.Count > 0)
			{
				Qty = GetCleanXmlData(GetFieldString(oSubQuery.Rows[0], "QTY"));
				UnitPrice = GetCleanXmlData(GetFieldString(oSubQuery.Rows[0], "UNIT_PRC"));
			}
			else
			{
				Qty = "0";
				UnitPrice = "0";
			}
            try
            {
                // An unknown store code, or one mapped to null, becomes Unknown here instead of
                // failing the row.
                sShowroom = oStores[GetCleanXmlData(GetFieldString(oRow, "SO_STORE_CD"))].ToString();
            }
            catch
            {
                sShowroom = "Unknown";
            }
			// Elements are built by concatenation; Showroom_id and Company are written without the
			// & escape that the row fields get.
			strInnerXML = "<Table>";

			strInnerXML += "<Dealer_id>" + iDealerID + "</Dealer_id>";
			strInnerXML += "<Showroom_id>" + sShowroom + "</Showroom_id>";
			strInnerXML += "<Cust_Id>" + GetCleanXmlData(GetFieldString(oRow, "CUST_ID")) + "</Cust_Id>";
			strInnerXML += "<Last_name>" + GetCleanXmlData(GetFieldString(oRow, "LAST_NAME")) + "</Last_name>";
			strInnerXML += "<First_name>" + GetCleanXmlData(GetFieldString(oRow, "FIRST_NAME")) + "</First_name>";
			strInnerXML += "<Employee_Id>" + GetCleanXmlData(GetFieldString(oRow, "EMPLOYEE_ID")) + "</Employee_Id>";
			strInnerXML += "<Home_Phone>" + GetCleanXmlData(GetFieldString(oRow, "HOME_PHONE")) + "</Home_Phone>";
			strInnerXML += "<Work_Phone>" + GetCleanXmlData(GetFieldString(oRow, "WORK_PHONE")) + "</Work_Phone>";
			strInnerXML += "<Extension>" + GetCleanXmlData(GetFieldString(oRow, "EXTENSION")) + "</Extension>";
			strInnerXML += "<Cell_Phone>" + GetCleanXmlData(GetFieldString(oRow, "CELL_PHONE")) + "</Cell_Phone>";
			// Address here is always ADDR1, a space and ADDR2, even when ADDR2 is blank.
			strInnerXML += "<Address>" + GetCleanXmlData(GetFieldString(oRow, "ADDR1")) + " " + GetCleanXmlData(GetFieldString(oRow, "ADDR2")) + "</Address>";
			strInnerXML += "<City>" + GetCleanXmlData(GetFieldString(oRow, "CITY")) + "</City>";
			strInnerXML += "<State>" + GetCleanXmlData(GetFieldString(oRow, "STATE")) + "</State>";
			strInnerXML += "<ZIP>" + GetCleanXmlData(GetFieldString(oRow, "ZIP")) + "</ZIP>";
			strInnerXML += "<Country>" + GetCleanXmlData(GetFieldString(oRow, "COUNTRY")) + "</Country>";
			strInnerXML += "<Email>" + GetCleanXmlData(GetFieldString(oRow, "EMAIL")) + "</Email>";
			strInnerXML += "<Company>" + sCompany + "</Company>";
			strInnerXML += "<Birthdate>" + GetCleanXmlData(GetFieldString(oRow, "BIRTHDATE")) + "</Birthdate>";
			strInnerXML += "<Invoice_ID>" + GetCleanXmlData(GetFieldString(oRow, "DEL_DOC_NUM")) + "</Invoice_ID>";
			strInnerXML += "<Item_Sold>" + Qty + "</Item_Sold>";
			strInnerXML += "<Adver_Code>" + GetCleanXmlData(GetFieldString(oRow, "ADVER_CODE")) + "</Adver_Code>";
			strInnerXML += "<Sale_Amount>" + UnitPrice + "</Sale_Amount>";
			strInnerXML += "<Accessory_Amount>" + GetCleanXmlData(GetFieldString(oRow, "ACCESSORY_AMOUNT")) + "</Accessory_Amount>";
			strInnerXML += "<Warranty_Amount>" + GetCleanXmlData(GetFieldString(oRow, "WARRANTY_AMOUNT")) + "</Warranty_Amount>";
			strInnerXML += "<Credit>" + GetCleanXmlData(GetFieldString(oRow, "CREDIT")) + "</Credit>";
			strInnerXML += "<Square_Feet>" + GetCleanXmlData(GetFieldString(oRow, "SQUARE_FEET")) + "</Square_Feet>";
			
            strInnerXML += "</Table>";

            // With AutoImport TRUE, the row is also posted from here, separately from PostToWS and
            // without consulting hm.
            if (sAutoImport == "TRUE")
            {
                //Transfer to WebService Class(s)
                int Advert = 0;
                int Acc = 0;
                int Credit = 0;
                int Sqft = 0;
                int Warranty = 0;
                int Amount = 0;
                int ItemSold = 0;
                try
                {
                    // int.Parse accepts only whole numbers, so text such as 12.50, or an empty
                    // field, gives 0 for that figure rather than a rounded value.
                    Advert = int.Parse(GetCleanXmlData(GetFieldString(oRow, "ADVER_CODE")));
                }
                catch
                {
                    Advert = 0;
                }
                try
                {
                    Acc = int.Parse(GetCleanXmlData(GetFieldString(oRow, "ACCESSORY_AMOUNT")));
                }
                catch
                {
                    Acc = 0;
                }
                try
                {
                    Credit = int.Parse(GetCleanXmlData(GetFieldString(oRow, "CREDIT")));
                }
                catch
                {
                    Credit = 0;
                }
                try
                {
                    Sqft = int.Parse(GetCleanXmlData(GetFieldString(oRow, "SQUARE_FEET")));
                }
                catch
                {
                    Sqft = 0;
                }
                try
                {
                    Warranty = int.Parse(GetCleanXmlData(GetFieldString(oRow, "WARRANTY_AMOUNT")));
                }
                catch
                {
                    Warranty = 0;
                }
                try
                {
                    // Convert.ToInt32 rounds the decimal price to the nearest whole number, with
                    // ties to even, so 19.5 gives 20 and 18.5 gives 18.
                    Amount = Convert.ToInt32(Decimal.Parse(UnitPrice));
                }
                catch
                {
                    Amount = 0;
                }
                try
                {
                    ItemSold = int.Parse(Qty);
                }
                catch
                {
                    ItemSold = 0;
                }
                try
                {
                    // The values passed here are the &-escaped forms, so a name containing & is
                    // sent as &amp;. A service failure is only logged at Debug level, and the XML
                    // is still returned.
                    oRallatoImport.InsertData(iDealerID.ToString(), sShowroom, GetCleanXmlData(GetFieldString(oRow, "LAST_NAME")), GetCleanXmlData(GetFieldString(oRow, "FIRST_NAME")),
						GetCleanXmlData(GetFieldString(oRow, "EMPLOYEE_ID")), GetCleanXmlData(GetFieldString(oRow, "HOME_PHONE")), GetCleanXmlData(GetFieldString(oRow, "WORK_PHONE")),
						GetCleanXmlData(GetFieldString(oRow, "EXTENSION")), GetCleanXmlData(GetFieldString(oRow, "CELL_PHONE")),
						GetCleanXmlData(GetFieldString(oRow, "ADDR1")) + " " + GetCleanXmlData(GetFieldString(oRow, "ADDR2")),
						GetCleanXmlData(GetFieldString(oRow, "CITY")), GetCleanXmlData(GetFieldString(oRow, "STATE")), GetCleanXmlData(GetFieldString(oRow, "ZIP")),
						GetCleanXmlData(GetFieldString(oRow, "COUNTRY")), GetCleanXmlData(GetFieldString(oRow, "EMAIL")), sCompany,
						GetCleanXmlData(GetFieldString(oRow, "BIRTHDATE")), GetCleanXmlData(GetFieldString(oRow, "DEL_DOC_NUM")),
						ItemSold, Advert, Amount, Acc, Warranty, Credit, Sqft, DateTime.Now);
				}
				catch (Exception ex)
				{
					s_log.Debug("InsertData(Strings) {0}", ex.ToString());
				}
			}
            return strInnerXML;
        }
        #endregion XMLLogic
    } //End of class

} //End of namespace
