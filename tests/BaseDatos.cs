/*
 * Gives tests a direct MySQL path to the database the code under test uses, and builds sample
 * census objects for them. Escalar opens its own connection on every call, so each statement runs
 * on its own, and BorrarCensos uses it to empty both census tables. The assembly-wide attribute
 * turns off parallel test runs because every test class shares this one database.
 */
using System;
using System.Configuration;
using DRABETRO.PorcOcupacion.Data;
using MySqlConnector;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DRABETRO.PorcOcupacion.Tests
{
    /// <summary>
    /// Acceso directo a la base de las pruebas y armado de censos de ejemplo.
    /// </summary>
    public static class BaseDatos
    {
        /// <summary>
        /// Application user passed to every call under test; its credentials are what the
        /// credential tests check.
        /// </summary>
        public const string UserApp = "app_censo";

        public static object Escalar(string sql)
        {
            using (MySqlConnection conexion = new MySqlConnection(ConfigurationManager.ConnectionStrings["INTEG_PORC-OCUPACION-SIRC_DB"].ConnectionString))
            {
                conexion.Open();
                // ExecuteScalar returns the first column of the first row, so COUNT(*) comes back
                // as a long, which is why tests compare it with 2L and 0L.
                return new MySqlCommand(sql, conexion).ExecuteScalar();
            }
        }

        public static void BorrarCensos()
        {
            // Detail rows are deleted first because they point at a master row through
            // IdCensoMaestro.
            Escalar("DELETE FROM CensoCamas; DELETE FROM CensoCamasMaestro;");
        }

        public static dataCensoCamasMaestro Censo(string codHabilitacion, int idTurno, DateTime fechaCenso, params dataCensoCamas[] detalle)
        {
            // The fixed figures 2, 5 and 8 are the values the read-back test expects; with no
            // detail arguments, params gives an empty array.
            return new dataCensoCamasMaestro()
            {
                codHabilitacion = codHabilitacion,
                idTurno = idTurno,
                fechaCenso = fechaCenso,
                camillasRetenidas = 2,
                camillasAislamiento = 5,
                ventiHab = 8,
                quienReporta = "Jefe de enfermería",
                censoCamasDetalle = detalle
            };
        }

        public static dataCensoCamas Detalle(int idGrupoCama, decimal camasDisponibles, decimal camasOcupadas, decimal camasNoOcupadas)
        {
            return new dataCensoCamas()
            {
                idGrupoCama = idGrupoCama,
                camasDisponibles = camasDisponibles,
                camasOcupadas = camasOcupadas,
                camasNoOcupadas = camasNoOcupadas
            };
        }
    }
}
