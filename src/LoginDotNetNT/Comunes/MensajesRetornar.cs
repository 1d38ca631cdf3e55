/*
 * Holds one response envelope: a numeric code, a message, optional data, a system error text and a
 * token that defaults to an empty string when the constructor is called without one.
 */
namespace DRABETRO.PorcOcupacion.Comunes
{
    public class MensajesRetornar
    {
        public int Codigo { get; set; }
        public string Mensaje { get; set; }
        public string Token { get; set; }
        public string ErrorSys { get; set; }
        public object Datos { get; set; }
        public MensajesRetornar(int Codigo, string Mensaje, object Datos, string ErrorSys, string Token = "")
        {
            this.Codigo = Codigo;
            this.Mensaje = Mensaje;
            this.ErrorSys = ErrorSys;
            this.Datos = Datos;
            this.Token = Token;
        }
    }
}
