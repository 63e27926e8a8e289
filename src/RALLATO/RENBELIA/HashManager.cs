/*
 * Keeps a de-duplicated list of order strings that persists across runs, one text file per day
 * named Hash-yyyyMMdd.txt. Add and Contains first reload the list from the current day's file when
 * the date has changed or the list is empty; Add then writes unseen entries both to the list and
 * to the file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Configuration;

namespace RALLATO.RENBELIA
{
    public class HashManager : List<string>
    {
        private NLog.Logger log = NLog.LogManager.GetCurrentClassLogger();
        private string hashDirectory;
        /// <summary>
        /// Holds only the file name until InitHashDir prefixes the directory.
        /// </summary>
        private string curFile = $"Hash-{DateTime.Now:yyyyMMdd}.txt";

        public HashManager()
        {
            InitHashDir();
        }

        /// <summary>
        /// The HashFile setting names a directory, not a file; without it the current directory is
        /// used, and a missing directory is created.
        /// </summary>
        void InitHashDir()
        {
            if (ConfigurationManager.AppSettings["HashFile"] != null)
                hashDirectory = ConfigurationManager.AppSettings["HashFile"];
            if (hashDirectory == null)
                hashDirectory = Directory.GetCurrentDirectory();
            if (!Directory.Exists(hashDirectory))
                Directory.CreateDirectory(hashDirectory);
            curFile = Path.Combine(hashDirectory, curFile);
        }

        /// <summary>
        /// Hides List.Add rather than overriding it, so calls through a List&lt;string&gt;
        /// reference skip the file.
        /// </summary>
        public new void Add(String NewOrder)
        {
            AddRecord(NewOrder);
        }

        public new bool Contains(string Order)
        {
            return CheckContains(Order);
        }

        bool CheckContains(string Order)
        {
            //Get Hash file
            LoadHashIfNeeded();

            return base.Contains(Order);
        }

        void AddRecord(string NewOrder)
        {
            LoadHashIfNeeded();
            if (!base.Contains(NewOrder))
            {
                base.Add(NewOrder);
                using (StreamWriter sw = File.AppendText(curFile))
                {
                    sw.WriteLine(NewOrder);
                }
            }
        }

        /// <summary>
        /// On a date change this returns false and points curFile at the new day's file, which may
        /// not exist yet.
        /// </summary>
        bool IsCurDThash()
        {
            String fileName = $"Hash-{DateTime.Now:yyyyMMdd}.txt";
            bool b = curFile.EndsWith(fileName);
            if (!b)
                curFile = Path.Combine(hashDirectory, fileName);
            return b;
        }

        bool LoadHashIfNeeded()
        {
            bool b = false;
            // An empty list also forces a reload, so while the day's file is missing or empty it
            // is read again on every call.
            if (!IsCurDThash() || this.Count == 0)
            {
                //Load the hash
                this.Clear();
                if (File.Exists(curFile))
                {
                    using (StreamReader reader = new StreamReader(curFile))
                    {
                        while (!reader.EndOfStream) 
                        {
                            String temp = reader.ReadLine();   
                            if (temp != null && !base.Contains(temp)) base.Add(temp);
                        }
                    }
                }
                else
                    log.Debug("New hash file, does not exist at load");
                b = true;
            }
            return b;
        }
    }
} 
