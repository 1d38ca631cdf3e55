/*
 * Runs each job of the census library once, outside a web server. Main takes the site root as the
 * folder above the program's own folder and has ApplicationHost create an ASP.NET host there in a
 * separate application domain. Ejecutar then runs inside that domain: it builds a request context
 * and a census of two bed groups, and calls the insert, query, credential and mail jobs one after
 * another. Mostrar writes each result to the console as JSON.
 */
using System;
using System.IO;
using System.Web;
using System.Web.Hosting;
using DRABETRO.PorcOcupacion.Comunes;
using DRABETRO.PorcOcupacion.Data;
using DRABETRO.PorcOcupacion.Rn;
using Newtonsoft.Json;

namespace DRABETRO.PorcOcupacion.Ejemplo
{
    /// <summary>
    /// Ejemplo de uso de la biblioteca: hace la parte del anfitrión ASP.NET y llama una vez cada trabajo.
    /// </summary>
    public static class Program
    {
        public static void Main()
        {
            // The trailing separator is trimmed first, because GetDirectoryName of a path ending
            // in a separator gives back that same folder rather than its parent. ApplicationHost
            // loads Anfitrion's assembly from the bin folder under the given site path, so the
            // program is expected to run from that bin folder.
            string sitio = Path.GetDirectoryName(AppDomain.CurrentDomain.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar));
            // The returned object is a proxy into the new application domain, which is why
            // Anfitrion derives from MarshalByRefObject.
            Anfitrion anfitrion = (Anfitrion)ApplicationHost.CreateApplicationHost(typeof(Anfitrion), "/", sitio);

            anfitrion.Ejecutar(sitio);
        }
    }

    public class Anfitrion : MarshalByRefObject
    {
        private const string UserApp = "app_censo";

        public void Ejecutar(string sitio)
        {
            // Gives the calls below a current request context, as a hosted site would have.
            // Response output goes to a StringWriter that is never read.
            HttpContext.Current = new HttpContext(new SimpleWorkerRequest("/", "", new StringWriter()));
            CensoCamas censoCamas = new CensoCamas();
            dataCensoCamasMaestro censo = new dataCensoCamasMaestro()
            {
                codHabilitacion = "110010001001",
                idTurno = 1,
                quienReporta = "Jefe de enfermería",
                censoCamasDetalle = { new dataCensoCamas() { idGrupoCama = 1, camasDisponibles = 10, camasOcupadas = 7, camasNoOcupadas = 3 },
                                      new dataCensoCamas() { idGrupoCama = 3, camasDisponibles = 30, camasOcupadas = 18, camasNoOcupadas = 12 } }
            };

            this.Mostrar("InsertarCensoCamas", censoCamas.InsertarCensoCamas(censo, UserApp));
            // Reuses the same census object with only the code emptied, so the next line shows how
            // an insert without a code is answered.
            censo.codHabilitacion = string.Empty;
            this.Mostrar("InsertarCensoCamas sin código de habilitación", censoCamas.InsertarCensoCamas(censo, UserApp));
            this.Mostrar("ConsultarCensoCamasIPS", censoCamas.ConsultarCensoCamasIPS(new dataQueryParams() { codHabilitacion = "110010001001", codTurno = 1 }, UserApp));
            this.Mostrar("ConsultarTopIpsMasDispGrupoCamas", censoCamas.ConsultarTopIpsMasDispGrupoCamas(new dataQueryParams() { idGrupoCama = 3 }, UserApp));
            this.Mostrar("ConsultarTopIpsMenosDispGrupoCamas", censoCamas.ConsultarTopIpsMenosDispGrupoCamas(new dataQueryParams() { idGrupoCama = 3 }, UserApp));
            this.Mostrar("ConsultarCamasUciCtrl_DB_DUES", censoCamas.ConsultarCamasUciCtrl_DB_DUES(UserApp));
            this.Mostrar("ConsultarCamasUciGrl_DB_DUES", censoCamas.ConsultarCamasUciGrl_DB_DUES(UserApp));
            // The same user is checked with a matching password and then a wrong one, to show both
            // answers.
            this.Mostrar("ValidarCredencialesApp correcta", Utilidades.ValidarCredencialesApp(UserApp, "Clave*Censo2026"));
            this.Mostrar("ValidarCredencialesApp errada", Utilidades.ValidarCredencialesApp(UserApp, "otra"));
            this.Mostrar("ConsCredencialesConsumoApi", Utilidades.ConsCredencialesConsumoApi(UserApp, 1));
            // The sender account, its password, the mail host and the port are passed through
            // SerializarDeserializar.Serializar rather than as plain text. The template is read
            // from the EmailTemplate folder under the site root.
            this.Mostrar("SendMail", Utilidades.SendMail(SerializarDeserializar.Serializar("censo@hospital.example"), SerializarDeserializar.Serializar("Clave*Correo"),
                                                         "ana@ips.example", "Censo diario de camas", "https://censo.example/ingreso", "Ana", "ana@ips.example",
                                                         Path.Combine(sitio, "EmailTemplate", "Plantilla.html"),
                                                         SerializarDeserializar.Serializar("localhost"), SerializarDeserializar.Serializar("2525")));
        }

        private void Mostrar(string trabajo, object resultado)
        {
            // Results of any type are shown the same way. Newtonsoft.Json turns a null result into
            // the text null.
            Console.WriteLine($"{trabajo}: {JsonConvert.SerializeObject(resultado)}");
        }
    }
}
