/*
 * Checks the Utilidades calls that read application credentials and write error rows to the
 * Bitacora table in the test database. Credential lookups are checked against the configured
 * application user, and each logging call's returned id is used to read back the row it wrote.
 */
using System;
using System.Data;
using DRABETRO.PorcOcupacion.Comunes;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Xunit;
using static DRABETRO.PorcOcupacion.Tests.BaseDatos;

namespace DRABETRO.PorcOcupacion.Tests
{
    public class UtilidadesBaseDatosTests
    {
        [Fact]
        public void ValidarCredencialesApp_AceptaSoloLaClaveCorrecta()
        {
            // Only the matching user and password pass; a wrong password or an unknown user both
            // give false.
            Assert.True(Utilidades.ValidarCredencialesApp(UserApp, "Clave*Censo2026"));
            Assert.False(Utilidades.ValidarCredencialesApp(UserApp, "otra"));
            Assert.False(Utilidades.ValidarCredencialesApp("desconocida", "Clave*Censo2026"));
        }

        [Fact]
        public void ConsCredencialesConsumoApi_DevuelveLasCredencialesDelProveedor()
        {
            DataTable credenciales = Utilidades.ConsCredencialesConsumoApi(UserApp, 1);

            Assert.Equal("censo_sms", credenciales.Rows[0]["Usuario"]);
            // A provider with no credentials gives an empty table, not null.
            Assert.Equal(0, Utilidades.ConsCredencialesConsumoApi(UserApp, 2).Rows.Count);
        }

        [Fact]
        public void InsErrorBitacora_EscribeUnaFilaYDevuelveSuId()
        {
            // Built through the data-block factory from the same connection string Escalar uses.
            Database db = new DatabaseProviderFactory().Create("INTEG_PORC-OCUPACION-SIRC_DB");

            // Returns the new IdBitacora; the last argument is stored in the Usuario column, as
            // the check below reads it.
            int id = Utilidades.sqlInsErrorBitacora(ref db, "Prueba", "Error de prueba", "a=1", 723);
            int idSms = Utilidades.sqlInzSMSInsErrorBitacora(ref db, "PruebaSms", "Error SMS", "b=2", 723);
            // This variant takes no Database yet still writes a Bitacora row, storing its third
            // argument in CadParVr.
            int idAut = Utilidades.sqlInzSMSInsErrorBitacoraAutenticacion("PruebaAut", "Error de autenticación", "c=3", 0);

            Assert.Equal("Error de prueba|723", Escalar($"SELECT CONCAT(MensError, '|', Usuario) FROM Bitacora WHERE IdBitacora = {id}"));
            Assert.Equal("PruebaSms", Escalar($"SELECT NombMetodo FROM Bitacora WHERE IdBitacora = {idSms}"));
            Assert.Equal("c=3", Escalar($"SELECT CadParVr FROM Bitacora WHERE IdBitacora = {idAut}"));
        }
    }
}
