/*
 * Checks Utilidades text, date and enum helpers and the SerializarDeserializar round trip, none of
 * which touch the database. Each assertion pins one input to its expected output.
 */
using System;
using DRABETRO.PorcOcupacion.Comunes;
using Xunit;

namespace DRABETRO.PorcOcupacion.Tests
{
    public class UtilidadesTests
    {
        [Fact]
        public void LimpiaMensajeError_DepuraCadaFormaDeMensaje()
        {
            // The result is the text after the last colon, leading space kept: here " El grupo no
            // existe".
            Assert.Equal(" El grupo no existe", Utilidades.LimpiaMensajeError("Error 50000 - inzCensoCamas: El grupo no existe"));
            Assert.Equal(" sin conexión", Utilidades.LimpiaMensajeError("Error en bd: inzCensoCamas: sin conexión"));
            Assert.Equal(" ValidarGrupoCama - falló", Utilidades.LimpiaMensajeError("Error en: ValidarGrupoCama - falló"));
            // Without a colon the message comes back unchanged.
            Assert.Equal("sin separador", Utilidades.LimpiaMensajeError("sin separador"));
        }

        [Fact]
        public void AyudasDeTexto_DevuelvenSusValores()
        {
            // Datos is inserted raw, so "[]" becomes a JSON array rather than a string.
            Assert.Equal("{\"Codigo\":1,\"Mensaje\":\"ok\",\"Datos\":[]}", Utilidades.MsjRetorno(1, "ok", "[]"));
            Assert.Equal("a<BR>b", Utilidades.ElimRetCarroLinea("a\r\nb"));
            // Only digits are kept; brackets, spaces, dash, dot and letters are dropped.
            Assert.Equal("3001234567", Utilidades.RetNumerosDeCadena("(300) 123-45.67 ext"));
            Assert.True(Utilidades.IsNumeric("723"));
            Assert.False(Utilidades.IsNumeric("7a3"));
            Assert.True(Utilidades.IsDate(DateTime.Now));
            // IsDate takes a DateTime or a parseable string; null gives false.
            Assert.True(Utilidades.IsDate("2026-12-10"));
            Assert.False(Utilidades.IsDate("no es fecha"));
            Assert.False(Utilidades.IsDate(null));
            // Expected to be UTC minus five hours, within one minute.
            Assert.Equal(DateTime.UtcNow.AddHours(-5), Utilidades.RetornaFchCbia(), TimeSpan.FromMinutes(1));
        }

        [Fact]
        public void Enumeraciones_SeTraducenDesdeYHaciaSuDescripcion()
        {
            Assert.Equal("Se realizó la consulta con éxito", Utilidades.GetDescriptionFromEnumValue(MensajesGrles.Transacciones.ConsExitosa));
            Assert.Equal(MensajesGrles.Transacciones.InsExitosa, Utilidades.GetEnumValueFromDescription<MensajesGrles.Transacciones>("Se realizó la inserción con éxito"));
            // An unknown description falls back to Transacciones.Vacio instead of throwing.
            Assert.Equal(MensajesGrles.Transacciones.Vacio, Utilidades.GetEnumValueFromDescription<MensajesGrles.Transacciones>("otra"));
            // A type argument that is not an enum throws ArgumentException.
            Assert.Throws<ArgumentException>(() => Utilidades.GetEnumValueFromDescription<int>("otra"));
        }

        [Fact]
        public void SerializarDeserializar_DevuelveElValorTrasIdaYVuelta()
        {
            string serializado = SerializarDeserializar.Serializar("smtp.censo.local");

            // The serialized form must differ from the input, and deserializing must restore it
            // exactly.
            Assert.NotEqual("smtp.censo.local", serializado);
            Assert.Equal("smtp.censo.local", SerializarDeserializar.Deserializar(serializado));
        }
    }
}
