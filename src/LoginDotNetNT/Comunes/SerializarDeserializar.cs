/*
 * Turns objects into strings and back with ASP.NET's ObjectStateFormatter, which produces base64
 * text. Utilidades.SendMail passes its encoded mail settings through Deserializar.
 */
using System;
using System.Web.UI;

namespace DRABETRO.PorcOcupacion.Comunes
{
    public class SerializarDeserializar
    {
        public static string Serializar(object Objeto)
        {
            try
            {
                ObjectStateFormatter Aux = new ObjectStateFormatter();

                return Aux.Serialize(Objeto);
            }
            catch (Exception Exc)
            {
                throw new Exception("Error al serializar: " + Exc.Message);
            }
        }

        public static string Deserializar(object Objeto)
        {

            // ToString runs before the try, so a null argument throws NullReferenceException
            // without being wrapped. Formatter failures are rethrown with only the original
            // message text, and the decoded object is returned as its ToString value.
            string Cadena = Objeto.ToString();

            try
            {
                ObjectStateFormatter Aux = new ObjectStateFormatter();
                return Aux.Deserialize(Cadena).ToString();
            }
            catch (Exception Exc)
            {
                throw new Exception("Error al deserializar: " + Exc.Message);
            }
        }
    }
}
