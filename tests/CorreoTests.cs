/*
 * Sends a templated mail through Utilidades.SendMail inside an ASP.NET application host, then
 * reads the delivered message from the folder where the local SMTP stub writes mails. The host
 * runs in its own application domain, and AnfitrionWeb, a MarshalByRefObject, is reached through a
 * proxy to make each call there. A second send to port 1 must fail and add one Bitacora row.
 */
using System;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.Hosting;
using DRABETRO.PorcOcupacion.Comunes;
using Xunit;

namespace DRABETRO.PorcOcupacion.Tests
{
    public class CorreoTests
    {
        [Fact]
        public void SendMail_EntregaLaPlantillaConSusDatosYLaImagenEnlazada()
        {
            // The site root is the parent of the test output folder; the template lives under it,
            // and the stub's mail folder sits beside it.
            string sitio = Path.GetDirectoryName(AppDomain.CurrentDomain.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar));
            // A fresh subject lets Single pick this run's mail among any left by earlier runs.
            string asunto = "Censo " + Guid.NewGuid().ToString("N");
            AnfitrionWeb anfitrion = (AnfitrionWeb)ApplicationHost.CreateApplicationHost(typeof(AnfitrionWeb), "/", sitio);

            Assert.True(anfitrion.EnviarCorreo(asunto, Path.Combine(sitio, "EmailTemplate", "Plantilla.html"), "2525"));

            string mensaje = Directory.GetFiles(Path.Combine(sitio, "..", "stubs", "smtp", "correos"))
                                      .Select(File.ReadAllText).Single(m => m.Contains(asunto));
            // The image travels as a linked resource referenced by Content-ID Img1.
            Assert.Contains("Content-ID: <Img1>", mensaje, StringComparison.OrdinalIgnoreCase);
            Assert.Contains("Hola Ana,", mensaje);
            Assert.Contains("Su usuario del censo diario de camas es ana@ips.example.", mensaje);
            // 3D is the quoted-printable encoding of the equals sign in the stored message.
            Assert.Contains("<a href=3D\"https://censo.example/ingreso\">", mensaje);
            // No template placeholder may be left unreplaced.
            Assert.DoesNotContain("{{$", mensaje);

            // Error rows are counted before the failing send so the increase of exactly one can be
            // checked.
            int errores = Convert.ToInt32(BaseDatos.Escalar("SELECT COUNT(*) FROM Bitacora WHERE NombMetodo = 'SendMail'"));
            Assert.False(anfitrion.EnviarCorreo(asunto, Path.Combine(sitio, "EmailTemplate", "Plantilla.html"), "1"));
            Assert.Equal(errores + 1, Convert.ToInt32(BaseDatos.Escalar("SELECT COUNT(*) FROM Bitacora WHERE NombMetodo = 'SendMail'")));
        }
    }

    /// <summary>
    /// Hace la parte del anfitrión ASP.NET: llama SendMail dentro de una petición web.
    /// </summary>
    public class AnfitrionWeb : MarshalByRefObject
    {
        public bool EnviarCorreo(string asunto, string plantilla, string puerto)
        {
            // Gives SendMail a current HttpContext as if it ran inside a web request; the
            // StringWriter takes any response output.
            HttpContext.Current = new HttpContext(new SimpleWorkerRequest("/", "", new StringWriter()));

            // Sender account, password, SMTP host and port are given in serialized form, the way
            // SendMail takes them.
            return Utilidades.SendMail(SerializarDeserializar.Serializar("censo@hospital.example"), SerializarDeserializar.Serializar("Clave*Correo"),
                                       "ana@ips.example", asunto, "https://censo.example/ingreso", "Ana", "ana@ips.example", plantilla,
                                       SerializarDeserializar.Serializar("localhost"), SerializarDeserializar.Serializar(puerto));
        }
    }
}
