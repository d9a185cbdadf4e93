/*
 * Loads settings from Config/config.json under a base directory into the static JSON snapshot.
 * SetBasePath takes effect only if called before LoadJSONConfig. On success the CFG section
 * replaces JSON; on any failure the method returns ERROR with a message and keeps the previous
 * snapshot.
 */
using PRITENIX.ReturnValues;
using Microsoft.Extensions.Configuration;

namespace PRITENIX.Config
{
    /// <summary>
    /// Bound by property name from the CFG section, so a key such as LOG_Enabled inside CFG sets
    /// the matching flag.
    /// </summary>
    public class ConfigJSON
    {
        public bool UTILS_AllowDirectoryCreate { get; set; } // Povolení vytvářet adresářovou strukturu
        public bool LOG_Enabled { get; set; } // pokud true je logger aktivován a zapisuje se do souboru	
    
    }

    static public class CFG
    {
        static string? BasePath = null;
        public static void SetBasePath(string path)
        {
            BasePath=path;        
        }
        static public ReturnValue__OK_Error LoadJSONConfig()
        {
            try
            {
                // Once BasePath has defaulted to the working directory it keeps that value.
                if(Object.Equals(BasePath,null))
                {
                    // není inicializován, tak použij relativní cestu
                    BasePath=Directory.GetCurrentDirectory(); // relativní cesta
                }
                String path_app_root=System.IO.Path.Combine(BasePath,"Config");
                if(!Directory.Exists(path_app_root)) return new ReturnValue__OK_Error
                {Result=ResultEnum__OK_Error.ERROR,Message="Složka "+path_app_root+" neexistuje"};
                // DŮLEŽITÉ !!!
                //****************************************
                //**** KONFIGURACE JSON ******************
                //****************************************
        
            
                // Sestavte konfiguraci
                var configuration = new ConfigurationBuilder()
                    .SetBasePath(BasePath)
                    .AddJsonFile(Path.Combine("Config","config.json"), optional: false)                
                    .Build();
      
                // Get returns null when the CFG section is absent or empty, which becomes an ERROR
                // result below.
                ConfigJSON? config = configuration.GetSection("CFG").Get<ConfigJSON>();
                if(Object.Equals(config,null)) return new ReturnValue__OK_Error{Result=ResultEnum__OK_Error.ERROR,Message="Neexistuje JSON konfigurace!"};
                JSON = config;

                return new ReturnValue__OK_Error{Result=ResultEnum__OK_Error.OK};

            }
            catch (Exception ex)
            {
                // A missing config.json (optional is false) or invalid JSON throws during Build
                // and is reported here with the exception text.
                return new ReturnValue__OK_Error{Result=ResultEnum__OK_Error.ERROR,Message="Neznáma chyba JSON konfigurace: "+ex.Message};
            }
        }

        /// <summary>
        /// Starts as a default instance, so LOG_Enabled reads false rather than failing before any
        /// load.
        /// </summary>
        public static ConfigJSON JSON { get; private set; } = new ConfigJSON();


    }
}
