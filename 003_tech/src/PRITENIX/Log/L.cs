/*
 * Static file logger that appends timestamped lines to a text file and moves it into numbered
 * backups once it grows past the size limit. The synchronous path serializes writes with a lock
 * and rotates before appending. The async path appends first and then rotates under a semaphore.
 * LogMessageToFileIfLogEnabled and the MAsync methods write only when CFG.JSON.LOG_Enabled is
 * true, which needs a prior successful CFG.LoadJSONConfig.
 */
using PRITENIX.Config;
//
namespace PRITENIX.Log
{
    public static class L // Logování
    {
        //--------------------------------------------------------------------------
        // Proměnné
        //--------------------------------------------------------------------------
        public const int iOK = 0;
        public const int iWarning = 1;
        public const int iError = 2;
        /// <summary>
        /// Set_FilePathName changes this folder only before the first write, because the full file
        /// path is computed once and then cached in OUT_LOG_FilePathName.
        /// </summary>
        public static string CFG_LOG_FILEPATH = @"logs\"; // příklad: D:\pathlog\
        public static string CFG_LOG_FILE_NAME = "logfile";
        public static string CFG_LOG_FILE_EXT = "txt";
        private const int iLOG_KeepFiles = 10;
        /// <summary>
        /// A value of 1 gives a threshold of 1 * 1024 * 1024 = 1,048,576 bytes, and rotation starts
        /// once the file is strictly larger.
        /// </summary>
        private const int iLOG_MaxFileSizeMB = 1;

        //---------------------------------

        private static string OUT_LOG_FilePathName = "";
        private static readonly object theLock = new object();
        private static SemaphoreSlim semaphore = new SemaphoreSlim(1, 1); // Pro vláknovou bezpečnost

        static public void Set_FilePathName(string _CFG_LOG_FILEPATH){CFG_LOG_FILEPATH=_CFG_LOG_FILEPATH;}	
        /// <summary>
        /// Backup names drop the extension and use a three-digit suffix. With the defaults, backup
        /// 1 is logs\logfile.001 and the live file is logs\logfile.txt.
        /// </summary>
        static private string filenamewithcustompath(int KeepFileNumber) {return Path.Combine(CFG_LOG_FILEPATH,CFG_LOG_FILE_NAME+"."+KeepFileNumber.ToString("D3"));}
        static private string filenamewithcustompath() {return Path.Combine(CFG_LOG_FILEPATH,CFG_LOG_FILE_NAME+"."+CFG_LOG_FILE_EXT);}

        //--------------------------------------------------------------------------
        // WARNING !!! WARNING !!! WARNING !!! WARNING !!! WARNING !!! WARNING !!!
        //--------------------------------------------------------------------------
        // LOGOVACÍ METODY 
        //--------------------------------------------------------------------------
        // Není vidět v konzoli 
        [Obsolete]
        static public void xM(string sMessage)
        {
            LogMessageToFile(new LogEntry { Message = sMessage });
        }
        [Obsolete]
        static public void MC(string sMessage)
        {
            Console.WriteLine(sMessage);
            LogMessageToFile(new LogEntry { Message = sMessage });
        }
        [Obsolete]
	    static public void LogMessageToFileIfLogEnabled(LogEntry msg)
	    {
            if (CFG.JSON.LOG_Enabled)
            {
               LogMessageToFile(msg);
            }
        }

        [Obsolete]
        public static void LogMessageToFile(LogEntry msg)
        {
            string s = $"{msg.Start:G}: {msg.Message}{Environment.NewLine}";
 
            lock (theLock)
            {
                // Failures inside the lock, such as a failed move or append, are caught and
                // dropped, so the caller does not see them.
                try
                {
                    // The path is resolved only on the first call. An empty folder setting falls
                    // back to C:\, and a missing folder is created.
                    if(OUT_LOG_FilePathName.Length <= 0)
                    {
                        if (CFG_LOG_FILEPATH.Length <= 0) CFG_LOG_FILEPATH = @"C:\";
						if(!Directory.Exists(CFG_LOG_FILEPATH)) Directory.CreateDirectory(CFG_LOG_FILEPATH);
						OUT_LOG_FilePathName = filenamewithcustompath();
                    }

					// PŘÍPADNÁ ZMĚNA SOUBORU NA BACKUP
					if((File.Exists(OUT_LOG_FilePathName))&&(new System.IO.FileInfo(OUT_LOG_FilePathName).Length > (Int64)(iLOG_MaxFileSizeMB*1024*1024)))
					{
						// Rotation happens inside the lock and before the append, so only one
						// thread rotates and the new line starts a fresh file.
						rotatefiles();
					}
					// VŠE ZAPSAT

                    File.AppendAllText(OUT_LOG_FilePathName, s);
                }
                catch (Exception ex)
                {
                    string x7 = ex.Message;
                }
            }
        }
        [Obsolete]
		static private void rotatefiles()
        {
            int i;
			string filenameSY="";
			string filenameSZ="";
				
				// Walks from the highest number down, with filenameSY holding the previous, higher
				// name. Example with 10: delete .010, move .009 to .010, and so on down to .001 to
				// .002. The live file then becomes .001.
				i = iLOG_KeepFiles;
				filenameSZ = filenamewithcustompath(iLOG_KeepFiles);
				while(i > 0)
				{
                    if (File.Exists(filenameSZ)) 
                    {
                        if (i != iLOG_KeepFiles)
					        File.Move(filenameSZ,filenameSY);
				        else File.Delete(filenameSZ);
					}
					filenameSY = filenameSZ;
					i--;
					filenameSZ = filenamewithcustompath(i);
				}
				File.Move(filenamewithcustompath(),filenamewithcustompath(1));
		}

        //------------------------------------------------------------------------------
        // LOGOVACÍ METODY PRO ASYNC
        static public async Task MAsync(string sMessage)
        {
            if (CFG.JSON.LOG_Enabled)
            {
                await LogMessageToFileAsync(new LogEntry { Message = sMessage });
            }
        }
        static public async Task MAsync(string sMessage,List<string> seznam)
        {
            // The message joins the list before the enabled check, so the list collects it even
            // when file logging is off.
            seznam.Add(sMessage);
            if (CFG.JSON.LOG_Enabled)
            {
                await LogMessageToFileAsync(new LogEntry { Message = sMessage });
            }
        }
        static public async Task MCAsync(string sMessage)
        {
            Console.WriteLine(sMessage);
            await MAsync(sMessage);
        }

        /// <summary>
        /// Called directly, this writes regardless of LOG_Enabled, and errors go to the console
        /// instead of being thrown.
        /// </summary>
        static public async Task LogMessageToFileAsync(LogEntry msg)
        {
            string s = $"{msg.Start:G}: {msg.Message}{Environment.NewLine}";

            try
            {
                await EnsureLogFilePathAsync();
                await File.AppendAllTextAsync(OUT_LOG_FilePathName, s);
                // Kontrola a rotace souborů pokud je potřeba

                if (new System.IO.FileInfo(OUT_LOG_FilePathName).Length > (Int64)(iLOG_MaxFileSizeMB * 1024 * 1024))
                {
                    // The line was already appended, so the rotated backup includes the line that
                    // crossed the limit.
                    await RotateFilesAsync();
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Chyba při logování do souboru: " + ex.Message);
            }

        }


        static private async Task EnsureLogFilePathAsync()
        {
            // Pokud je cesta už nastavená, nemusíme nic dalšího dělat
            if (!string.IsNullOrEmpty(OUT_LOG_FilePathName)) return;

            // Nastavení default cesty, pokud není specifikována
            if (string.IsNullOrEmpty(CFG_LOG_FILEPATH))
            {
                CFG_LOG_FILEPATH = @"C:\";
            }


            // Vytvoření adresáře, pokud neexistuje
            if (!Directory.Exists(CFG_LOG_FILEPATH))
            {
                Directory.CreateDirectory(CFG_LOG_FILEPATH);
            }

            // Nastavení cesty k souboru
            OUT_LOG_FilePathName = filenamewithcustompath();
        }


        static private async Task RotateFilesAsync()
        {
            // Only one rotation runs at a time, and the finally block releases the semaphore even
            // when a move fails.
            await semaphore.WaitAsync();
            try
            {
                // The destination is deleted first because File.Move fails when the target exists.
                // Example with 10: .011 is deleted, .010 moves to .011, down to .001 moving to
                // .002, then the live file moves to .001.
                for (int i = iLOG_KeepFiles; i > 0; i--)
                {
                    string sourceFilePath = filenamewithcustompath(i);
                    string destinationFilePath = filenamewithcustompath(i + 1);

                    // Pokud existuje soubor, který budeme přejmenovávat na vyšší číslo, smažeme ho, abychom se vyhnuli konfliktu.
                    if (File.Exists(destinationFilePath))
                    {
                        File.Delete(destinationFilePath);
                    }

                    // Pokud existuje zdrojový soubor, přejmenujeme ho.
                    if (File.Exists(sourceFilePath))
                    {
                        File.Move(sourceFilePath, destinationFilePath);
                    }
                }

                // Nakonec přesuneme aktuální log soubor na první záložní pozici.
                string currentFilePath = filenamewithcustompath();
                string backupFilePath = filenamewithcustompath(1);

                if (File.Exists(currentFilePath))
                {
                    File.Move(currentFilePath, backupFilePath);
                }
            }
            finally
            {
                // Ujistíme se, že semafor je uvolněn, i když v průběhu metody nastala výjimka.
                semaphore.Release();
            }
        }



    }
}
