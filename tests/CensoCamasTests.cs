/*
 * Exercises the CensoCamas business class end to end against the test database. xUnit builds a new
 * instance for each test, so the constructor empties the census tables before every test. Each
 * test inserts censuses through InsertarCensoCamas and checks the result with the class's own
 * queries or with raw SQL through Escalar. Status codes seen: 2 for a stored insert, 1 for a query
 * with data, 0 for none and -1 for a rejection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DRABETRO.PorcOcupacion.Comunes;
using DRABETRO.PorcOcupacion.Data;
using DRABETRO.PorcOcupacion.Rn;
using Newtonsoft.Json;
using Xunit;
using static DRABETRO.PorcOcupacion.Tests.BaseDatos;

namespace DRABETRO.PorcOcupacion.Tests
{
    public class CensoCamasTests
    {
        private readonly CensoCamas censoCamas = new CensoCamas();

        public CensoCamasTests()
        {
            // Runs before each test, so the MAX id and COUNT checks below only see rows that test
            // wrote.
            BorrarCensos();
        }

        [Fact]
        public void InsertarCensoCamas_RegistraElCensoQueConsultarCensoCamasIPSDevuelve()
        {
            // The census is stored at 7:00 but queried at 12:00 with the same shift, and it is
            // still found, so the lookup is expected to match on day and shift.
            DateTime hoy = DateTime.Today.AddHours(7);

            dataResponseCensoCamas respuesta = this.censoCamas.InsertarCensoCamas(
                Censo("110010001001", 1, hoy, Detalle(1, 10, 6, 4), Detalle(3, 30, 20, 8)), UserApp);

            // The table was just emptied, so the highest id is the census inserted above.
            int idCenso = Convert.ToInt32(Escalar("SELECT MAX(Id_CensoMaestro) FROM CensoCamasMaestro"));
            Assert.Equal(2, respuesta.statusCode);
            Assert.Equal($"Código de censo: {idCenso}, registrado exitosamente.", respuesta.messageContent.Single().transDescription);
            // One CensoCamas row per Detalle passed, here two.
            Assert.Equal(2L, Escalar($"SELECT COUNT(*) FROM CensoCamas WHERE IdCensoMaestro = {idCenso}"));

            dataResponseCensoCamas consulta = this.censoCamas.ConsultarCensoCamasIPS(
                new dataQueryParams() { codHabilitacion = "110010001001", fechaCenso = hoy.AddHours(5), codTurno = 1 }, UserApp);

            Assert.Equal(1, consulta.statusCode);
            // A successful query carries the master census serialized as JSON in transDescription.
            dataCensoCamasMaestro leido = JsonConvert.DeserializeObject<dataCensoCamasMaestro>(consulta.messageContent.Single().transDescription);
            Assert.Equal(idCenso, leido.idCensoMaestro);
            Assert.Equal(2, leido.camillasRetenidas);
            Assert.Equal(5, leido.camillasAislamiento);
            Assert.Equal(8, leido.ventiHab);
            // Group names are not sent; they come back from group ids 1 and 3, in the order
            // inserted.
            Assert.Equal(new[] { "UCI Adultos", "Hospitalización Adultos" }, leido.censoCamasDetalle.Select(d => d.grupoCama));
            Assert.Equal(8m, leido.censoCamasDetalle[1].camasNoOcupadas);

            // Same day, different shift: no census matches and the fixed no-data message is
            // returned.
            dataResponseCensoCamas otroTurno = this.censoCamas.ConsultarCensoCamasIPS(
                new dataQueryParams() { codHabilitacion = "110010001001", fechaCenso = hoy, codTurno = 2 }, UserApp);

            Assert.Equal(0, otroTurno.statusCode);
            Assert.Equal("No se consultaron datos en la transacción", otroTurno.messageContent.Single().transDescription);
        }

        [Fact]
        public void InsertarCensoCamas_RechazaCadaValidacionSinEscribir()
        {
            // Group 2 breaks three rules at once: 3 occupied + 4 not occupied = 7 exceeds 5
            // available, 4 COVID beds exceed 3 occupied, and it has converted beds without a
            // conversion.
            dataCensoCamas reglasRotas = Detalle(2, 5, 3, 4);
            reglasRotas.camasOcupCovid = 4;
            reglasRotas.camasConvertida = 1;

            // One batch trips every check: unknown IPS code and shift, group 1 twice, group 3 with
            // 0 available, groups 4 and 99 rejected as invalid or inactive, and group 2's broken
            // rules.
            dataResponseCensoCamas respuesta = this.censoCamas.InsertarCensoCamas(
                Censo("110010004004", 4, DateTime.Today,
                      Detalle(1, 10, 5, 5), Detalle(1, 10, 5, 5), Detalle(3, 0, 0, 0), Detalle(4, 6, 1, 1), Detalle(99, 6, 1, 1), reglasRotas), UserApp);
            List<string> mensajes = respuesta.messageContent.Select(m => m.transDescription).ToList();

            Assert.Equal(-1, respuesta.statusCode);
            Assert.Contains("Código de habilitación: 110010004004 de la IPS no es válido, por favor verifique.", mensajes);
            Assert.Contains("Código de turno: 4 no es válido, por favor verifique.", mensajes);
            // A repeated group yields one message carrying the repeat count, not one message per
            // copy.
            Assert.Contains("Código de grupo de cama: 1 repetido 2 veces, por favor verifique.", mensajes);
            Assert.Contains("Código de grupo de cama: 3 con camas disponibles 0, por favor verifique.", mensajes);
            Assert.Contains("Código de grupo de cama: 4 no es válido o no está activo, por favor verifique.", mensajes);
            Assert.Contains("Código de grupo de cama: 99 no es válido o no está activo, por favor verifique.", mensajes);
            // All rule failures are gathered into a single message, one line per broken rule.
            string reglas = mensajes.Single(m => m.StartsWith("Los siguientes grupos de camas no cumplen"));
            Assert.Contains("Grupo de cama 2 (UCI Pediátrica): las camas ocupadas COVID superan las camas ocupadas.", reglas);
            Assert.Contains("Grupo de cama 2 (UCI Pediátrica): las camas ocupadas y no ocupadas superan", reglas);
            Assert.Contains("Grupo de cama 2 (UCI Pediátrica): tiene camas convertidas sin conversión.", reglas);
            // Each group 1 row has 5 + 5 = 10 within its 10 available, so it never appears among
            // the rule failures.
            Assert.DoesNotContain("Grupo de cama 1 ", reglas);
            // Seven messages: IPS, shift, repeat, zero available, group 4, group 99 and the rules
            // summary.
            Assert.Equal(7, respuesta.messageContent.Count);

            dataResponseCensoCamas sinDetalle = this.censoCamas.InsertarCensoCamas(Censo("110010001001", 1, DateTime.Today), UserApp);

            Assert.Equal(-1, sinDetalle.statusCode);
            Assert.Equal("No existen datos del detalle del censo, por favor verifique.", sinDetalle.messageContent.Single().transDescription);
            // The master table is still empty, so neither rejected call wrote anything.
            Assert.Equal(0L, Escalar("SELECT COUNT(*) FROM CensoCamasMaestro"));
        }

        [Fact]
        public void InsertarCensoCamas_SiFallaUnDetalleNoEscribeElMaestro()
        {
            // The trigger fails only the group 3 detail, which comes after the master and the
            // group 1 detail.
            Escalar("CREATE TRIGGER tFallaDetalle BEFORE INSERT ON CensoCamas FOR EACH ROW " +
                    "IF NEW.IdGrupoCama = 3 THEN SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'detalle rechazado'; END IF");

            try
            {
                dataResponseCensoCamas respuesta = this.censoCamas.InsertarCensoCamas(
                    Censo("110010001001", 1, DateTime.Today, Detalle(1, 10, 6, 4), Detalle(3, 30, 20, 8)), UserApp);

                Assert.Equal(-1, respuesta.statusCode);
                Assert.Equal("Error en la transacción: detalle rechazado, por favor verifique.", respuesta.messageContent.Single().transDescription);
                // No master row remains, so the master and the first detail are undone together
                // when a later detail fails.
                Assert.Equal(0L, Escalar("SELECT COUNT(*) FROM CensoCamasMaestro"));
            }
            finally
            {
                // Dropped in finally so a failed assertion cannot leave the trigger to break later
                // tests.
                Escalar("DROP TRIGGER tFallaDetalle");
            }
        }

        [Fact]
        public void ConsultarTopIps_OrdenaPorCamasLibresDelUltimoCensoDeCadaIps()
        {
            // Yesterday's 29 free beds for this IPS would top the list if older censuses counted;
            // only today's 5 should.
            this.Registrar(Censo("110010001001", 3, DateTime.Today.AddDays(-1), Detalle(3, 30, 1, 29)));
            this.Registrar(Censo("110010001001", 1, DateTime.Today, Detalle(3, 30, 25, 5)));
            this.Registrar(Censo("110010002002", 2, DateTime.Today, Detalle(3, 30, 10, 20)));
            // For group 3 the free counts are 5, 20 and 12; the result's CamasDisponibles follows
            // these not-occupied figures, while CamasFuncionales holds the 30 available.
            this.Registrar(Censo("110010003003", 1, DateTime.Today, Detalle(3, 30, 18, 12), Detalle(1, 10, 2, 8)));

            MensajesRetornar mas = this.censoCamas.ConsultarTopIpsMasDispGrupoCamas(new dataQueryParams() { idGrupoCama = 3 }, UserApp);
            MensajesRetornar menos = this.censoCamas.ConsultarTopIpsMenosDispGrupoCamas(new dataQueryParams() { idGrupoCama = 3 }, UserApp);
            // No census has group 2, so the reply has code 0 and null data instead of an empty
            // list.
            MensajesRetornar ninguna = this.censoCamas.ConsultarTopIpsMasDispGrupoCamas(new dataQueryParams() { idGrupoCama = 2 }, UserApp);

            Assert.Equal(1, mas.Codigo);
            Assert.Equal(new[] { 20, 12, 5 }, ((IList<dataCensoCamasUCI>)mas.Datos).Select(d => d.CamasDisponibles));
            // Least free first: 5, then 12, then 20.
            Assert.Equal(new[] { "110010001001", "110010003003", "110010002002" }, ((IList<dataCensoCamasUCI>)menos.Datos).Select(d => d.CodHabilitacion));
            Assert.Equal(30, ((IList<dataCensoCamasUCI>)menos.Datos)[0].CamasFuncionales);
            Assert.Equal(0, ninguna.Codigo);
            Assert.Null(ninguna.Datos);
        }

        [Fact]
        public void ConsultarCamasUci_DUES_CtrlDaElUltimoCensoDeCadaIpsYGrlTodos()
        {
            // Shift 2 on the same day is this IPS's latest census, so Ctrl reports its 3 free beds
            // rather than shift 1's 6.
            this.Registrar(Censo("110010001001", 1, DateTime.Today.AddDays(-1), Detalle(1, 10, 4, 6), Detalle(3, 30, 10, 20)));
            this.Registrar(Censo("110010001001", 2, DateTime.Today.AddDays(-1), Detalle(1, 10, 7, 3)));
            this.Registrar(Censo("110010003003", 1, DateTime.Today, Detalle(2, 8, 2, 6)));

            IList<dataCensoCamasUCI> ctrl = (IList<dataCensoCamasUCI>)this.censoCamas.ConsultarCamasUciCtrl_DB_DUES(UserApp).Datos;
            // Grl lists every census row instead of the latest per IPS.
            IList<dataCensoCamasUCI> grl = (IList<dataCensoCamasUCI>)this.censoCamas.ConsultarCamasUciGrl_DB_DUES(UserApp).Datos;

            Assert.Equal(new[] { 3, 6 }, ctrl.Select(d => d.CamasDisponibles));
            // Subred and entity type are not in the census sent, so they are read from the IPS
            // records in the database.
            Assert.Equal("Subred Centro Oriente", ctrl[0].Subred);
            Assert.Equal("Privada", ctrl[1].TipoEntidad);
            Assert.Equal("Cuidado Intensivo", ctrl[1].TipoCenso);
            Assert.Equal(DateTime.Today, ctrl[1].FechCenso);
            // 6 and 3 from both shifts plus 6 from the other IPS; group 3's 20 free beds are in
            // neither list, so only groups 1 and 2 are reported.
            Assert.Equal(new[] { 6, 3, 6 }, grl.Select(d => d.CamasDisponibles));
        }

        /// <summary>
        /// Setup insert; asserting status 2 here stops the test at setup instead of showing a
        /// misleading order later.
        /// </summary>
        private void Registrar(dataCensoCamasMaestro censo)
        {
            Assert.Equal(2, this.censoCamas.InsertarCensoCamas(censo, UserApp).statusCode);
        }
    }
}
