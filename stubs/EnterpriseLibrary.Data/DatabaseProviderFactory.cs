// Stand-in for the Enterprise Library Data block (Microsoft.Practices.EnterpriseLibrary.Data), written from its
// callers in this project: it creates a Database from a connection string of the application's config and hands
// all the work on to the ADO.NET provider that the connection string names.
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
