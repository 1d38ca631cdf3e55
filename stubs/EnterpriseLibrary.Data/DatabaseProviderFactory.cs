// Sustituto del bloque de datos de Enterprise Library (Microsoft.Practices.EnterpriseLibrary.Data), escrito desde sus
// llamadas en este proyecto: crea la Database de una cadena de conexión de la configuración de la aplicación y entrega
// todo el trabajo al proveedor ADO.NET que esa cadena nombra.
using System.Configuration;
using System.Data.Common;

namespace Microsoft.Practices.EnterpriseLibrary.Data
{
    public class DatabaseProviderFactory
    {
        /// <summary>
        /// Crea la base de datos de la cadena de conexión con ese nombre; no abre ninguna conexión.
        /// </summary>
        public Database Create(string name)
        {
            ConnectionStringSettings settings = ConfigurationManager.ConnectionStrings[name];

            if (settings == null)
            {
                throw new ConfigurationErrorsException($"No existe la cadena de conexión {name} en la configuración.");
            }

            return new Database(settings.ConnectionString, DbProviderFactories.GetFactory(settings.ProviderName));
        }
    }
}
