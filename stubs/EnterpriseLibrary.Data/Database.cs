// Sustituto del bloque de datos de Enterprise Library (Microsoft.Practices.EnterpriseLibrary.Data), escrito desde sus
// llamadas en este proyecto: los procedimientos almacenados corren por el proveedor ADO.NET de la cadena de conexión.
// Dentro de un TransactionScope, los comandos de una misma transacción comparten una conexión inscrita en ella.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Transactions;

namespace Microsoft.Practices.EnterpriseLibrary.Data
{
    /// <summary>
    /// Unlike Enterprise Library, where Database is abstract with a protected constructor and is
    /// used through a subclass such as GenericDatabase, this stub can be created directly.
    /// </summary>
    public class Database
    {
        private readonly string connectionString;
        private readonly DbProviderFactory providerFactory;
        private readonly Dictionary<Transaction, DbConnection> transactionConnections = new Dictionary<Transaction, DbConnection>();

        public Database(string connectionString, DbProviderFactory providerFactory)
        {
            this.connectionString = connectionString;
            this.providerFactory = providerFactory;
        }

        public DbCommand GetStoredProcCommand(string storedProcedureName)
        {
            DbCommand command = this.providerFactory.CreateCommand();
            command.CommandType = CommandType.StoredProcedure;
            command.CommandText = storedProcedureName;
            return command;
        }

        public void AddInParameter(DbCommand command, string name, DbType dbType, object value)
        {
            DbParameter parameter = command.CreateParameter();
            parameter.ParameterName = name;
            parameter.DbType = dbType;
            parameter.Direction = ParameterDirection.Input;
            parameter.Value = value ?? DBNull.Value;
            command.Parameters.Add(parameter);
        }

        public object ExecuteScalar(DbCommand command)
        {
            bool ownConnection = this.Connect(command);

            try
            {
                return command.ExecuteScalar();
            }
            finally
            {
                this.Release(command, ownConnection);
            }
        }

        public IDataReader ExecuteReader(DbCommand command)
        {
            bool ownConnection = this.Connect(command);

            try
            {
                return command.ExecuteReader(ownConnection ? CommandBehavior.CloseConnection : CommandBehavior.Default);
            }
            catch
            {
                this.Release(command, ownConnection);
                throw;
            }
        }

        public DataSet ExecuteDataSet(DbCommand command)
        {
            DataSet dataSet = new DataSet();

            using (IDataReader reader = this.ExecuteReader(command))
            {
                while (!reader.IsClosed)
                {
                    DataTable table = new DataTable();
                    table.Load(reader);
                    dataSet.Tables.Add(table);
                }
            }

            return dataSet;
        }

        /// <summary>
        /// Da al comando una conexión: la suya, o la de la transacción en curso. Verdadero cuando es la suya.
        /// </summary>
        private bool Connect(DbCommand command)
        {
            Transaction transaction = Transaction.Current;
            DbConnection connection;

            if (transaction == null)
            {
                command.Connection = this.Open();
                return true;
            }

            lock (this.transactionConnections)
            {
                if (!this.transactionConnections.TryGetValue(transaction, out connection))
                {
                    connection = this.Open();
                    this.transactionConnections.Add(transaction, connection);
                    transaction.TransactionCompleted += (sender, e) =>
                    {
                        lock (this.transactionConnections)
                        {
                            this.transactionConnections.Remove(transaction);
                        }
                        connection.Dispose();
                    };
                }
            }

            command.Connection = connection;
            return false;
        }

        private DbConnection Open()
        {
            DbConnection connection = this.providerFactory.CreateConnection();
            connection.ConnectionString = this.connectionString;
            connection.Open();
            return connection;
        }

        private void Release(DbCommand command, bool ownConnection)
        {
            if (ownConnection)
            {
                command.Connection.Dispose();
            }
        }
    }
}
