/*
 * Static helpers shared by the service: enum description lookup, a hand-built JSON reply string,
 * string and date checks, error logging and credential queries through stored procedures,
 * templated HTML mail, and cleanup of database error text. Database work goes through the
 * Enterprise Library _DB created once from a named connection, or through a Database passed in by
 * ref. SendMail needs an ASP.NET request context and reads its SMTP settings as formatter-encoded
 * strings via SerializarDeserializar. ValidarCredencialesApp and SendMail write their failures to
 * an error log procedure first; the SQL helpers and RetNumerosDeCadena rethrow a new Exception
 * naming the method and carrying the original message.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Web;
using System.Net.Mail;
using System.IO;
using Microsoft.Practices.EnterpriseLibrary.Data;

namespace DRABETRO.PorcOcupacion.Comunes
{
    public static class Utilidades
    {
        private static DatabaseProviderFactory factory = new DatabaseProviderFactory();
        /// <summary>
        /// Created once in the type initializer; the methods that take no Database parameter all
        /// share this instance, and a failure creating it surfaces as TypeInitializationException.
        /// </summary>
        private static Microsoft.Practices.EnterpriseLibrary.Data.Database _DB = factory.Create("INTEG_PORC-OCUPACION-SIRC_DB");

        /// <summary>
        /// Current time at a fixed UTC−5 offset with no daylight-saving rule, so 03:00 UTC gives
        /// 22:00 of the previous day.
        /// </summary>
        public static DateTime RetornaFchCbia() {
            return (DateTime.UtcNow).AddHours(-5);
        }

        /// <summary>
        /// Returns the member's Description attribute text, or its name when it has none; the value
        /// must map to one named field, since a combined or undefined value's name matches no field
        /// and GetField returns null.
        /// </summary>
        public static string GetDescriptionFromEnumValue(Enum value)
        {
            DescriptionAttribute attribute = value.GetType().GetField(value.ToString())
                .GetCustomAttributes(typeof(DescriptionAttribute), false)
                .SingleOrDefault() as DescriptionAttribute;
            return attribute == null ? value.ToString() : attribute.Description;
        }

        /// <summary>
        /// Reverse lookup that scans the enum's fields for a DescriptionAttribute equal to
        /// description, compared case-sensitively. A non-enum T throws ArgumentException, no match
        /// returns default(T), the zero value, and two fields with the same description make
        /// SingleOrDefault throw.
        /// </summary>
        public static T GetEnumValueFromDescription<T>(string description)
        {
            var type = typeof(T);
            if (!type.IsEnum) throw new ArgumentException();
            var field = type.GetFields()
                .SelectMany(f => f.GetCustomAttributes(
                    typeof(DescriptionAttribute), false), (
                        f, a) => new { Field = f, Att = a })
                .Where(a => ((DescriptionAttribute)a.Att)
                    .Description == description).SingleOrDefault();
            // GetRawConstantValue yields the boxed underlying integer, which unboxes directly to
            // the enum T.
            return field == null ? default(T) : (T)field.Field.GetRawConstantValue();
        }

        #region "Metodos para Respuestas"

        /// <summary>
        /// Builds the JSON reply by concatenation: Mensaje lands inside quotes as given, so it must
        /// not contain quotes or backslashes, and Datos is inserted raw, so it must already be
        /// JSON. MsjRetorno(1, "Ok", "[]") gives {"Codigo":1,"Mensaje":"Ok","Datos":[]}.
        /// </summary>
        public static string MsjRetorno(short Codigo, string Mensaje, string Datos)
        {
            string MsjRetornar = "{\"Codigo\":" + Codigo.ToString() + ",\"Mensaje\":\"" + Mensaje + "\",\"Datos\":" + Datos + "}";
            return MsjRetornar;
        }

        public static string ElimRetCarroLinea(string Cadena)
        {
            // Only CRLF pairs become <BR>; a lone \n or \r is kept, so "a\r\nb\nc" becomes
            // "a<BR>b\nc".
            string CadNueva = Cadena.Replace("\r\n", "<BR>");

            return CadNueva;
        }

        public static bool IsDate(Object Expression)
        {
            if (Expression != null)
            {
                // A boxed DateTime counts as a date without parsing; any other non-string type,
                // such as DateTimeOffset, falls through to false.
                if (Expression is DateTime)
                {
                    return true;
                }
                if (Expression is String)
                {
                    try
                    {
                        // Parsing follows the server's current culture, so the same day-month text
                        // can pass or fail depending on that culture's date order.
                        Convert.ToDateTime((string)Expression);
                        return true;
                    }
                    catch (Exception) { }
                }
            }
            return false;
        }

        /// <summary>
        /// Metodo para saber si una cadena es numerica
        /// </summary>
        /// <param name="valor"></param>
        /// <returns></returns>
        public static bool IsNumeric(string valor)
        {
            long result;
            // long.TryParse with the default integer style accepts a leading sign and surrounding
            // whitespace but no decimal point or group separator; "-3" gives true, while "12.5",
            // null and values beyond long's range give false.
            return long.TryParse(valor, out result);
        }

        /// <summary>
        /// Retorna solo los numeros que vengan en la cadena.
        /// </summary>
        /// <param name="strCadena"></param>
        /// <returns></returns>
        public static string RetNumerosDeCadena(string strCadena)
        {
            /// Recorre carácter por carácter y muestra solo los numeros que contenga.
            string strNumero = string.Empty;

            try
            {
                // Convert.ToByte throws OverflowException for characters above 255, so such input
                // ends in the wrapped exception below rather than being skipped.
                Func<char, byte> getValAscii = (Caracter) => Convert.ToByte(Caracter);

                // A null strCadena fails at Length and is rethrown wrapped with the method name.
                for (short iCont = 0; iCont <= strCadena.Length - 1; iCont++)
                {
                    /// Comparación para determinar si únicamente son números.
                    byte x = getValAscii(Convert.ToChar(strCadena.Substring(iCont, 1)));

                    // 48 to 57 are the ASCII codes of '0' to '9', so "A-12b3" returns "123"; a
                    // string with no digits returns an empty string.
                    if (x >= 48 && x <= 57)
                    {
                        strNumero += strCadena.Substring(iCont, 1);
                    }
                }
                return strNumero;
            }
            catch (Exception Exc)
            {
                throw new Exception("Error en: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " - " + Exc.Message);
            }

        }
        #endregion

        #region "Metodos SQL"

        /// <summary>
        /// Logs an error through spGrl_InsErrorA_Bitacora using the Database passed in, which
        /// shadows the static _DB field, and returns the procedure's scalar converted to int.
        /// </summary>
        public static int sqlInsErrorBitacora(
                                                ref Database _DB,
                                                string NombMetodo,
                                                string MsjError,
                                                string CadParVr,
                                                int Usuario
                                                )
        {
            try
            {
                using (System.Data.Common.DbCommand dbCommand = _DB.GetStoredProcCommand("spGrl_InsErrorA_Bitacora"))
                {
                    _DB.AddInParameter(dbCommand, "bitNombMetodo", System.Data.DbType.String, NombMetodo);
                    _DB.AddInParameter(dbCommand, "bitMensError", System.Data.DbType.String, MsjError);
                    _DB.AddInParameter(dbCommand, "bitCadParVr", System.Data.DbType.String, CadParVr);
                    _DB.AddInParameter(dbCommand, "bitUsuario", System.Data.DbType.String, Usuario);

                    return Convert.ToInt32(_DB.ExecuteScalar(dbCommand));
                }

            }
            catch (Exception ex)
            {
                throw new Exception("Error en Utilidades." + System.Reflection.MethodBase.GetCurrentMethod().Name + ": " + ex.Message);
            }
        }

        /// <summary>
        /// Takes the same parameters as sqlInsErrorBitacora but writes through
        /// spInzSMS_InsErrorBitacora; ValidarCredencialesApp calls it with user 0.
        /// </summary>
        public static int sqlInzSMSInsErrorBitacora(
                                            ref Database _DB,
                                            string NombMetodo,
                                            string MsjError,
                                            string CadParVr,
                                            int Usuario
                                            )
        {
            try
            {
                using (System.Data.Common.DbCommand dbCommand = _DB.GetStoredProcCommand("spInzSMS_InsErrorBitacora"))
                {
                    _DB.AddInParameter(dbCommand, "bitNombMetodo", System.Data.DbType.String, NombMetodo);
                    _DB.AddInParameter(dbCommand, "bitMensError", System.Data.DbType.String, MsjError);
                    _DB.AddInParameter(dbCommand, "bitCadParVr", System.Data.DbType.String, CadParVr);
                    _DB.AddInParameter(dbCommand, "bitUsuario", System.Data.DbType.String, Usuario.ToString());
                    return Convert.ToInt32(_DB.ExecuteScalar(dbCommand));
                }

            }
            catch (Exception ex)
            {
                throw new Exception("Error en Utilidades." + System.Reflection.MethodBase.GetCurrentMethod().Name + ": " + ex.Message);
            }
        }

        /// <summary>
        /// Matches sqlInzSMSInsErrorBitacora except that it always uses the static _DB, so callers
        /// need no Database reference.
        /// </summary>
        public static int sqlInzSMSInsErrorBitacoraAutenticacion(
                                            string NombMetodo,
                                            string MsjError,
                                            string CadParVr,
                                            int Usuario
                                            )
        {
            try
            {
                using (System.Data.Common.DbCommand dbCommand = _DB.GetStoredProcCommand("spInzSMS_InsErrorBitacora"))
                {
                    _DB.AddInParameter(dbCommand, "bitNombMetodo", System.Data.DbType.String, NombMetodo);
                    _DB.AddInParameter(dbCommand, "bitMensError", System.Data.DbType.String, MsjError);
                    _DB.AddInParameter(dbCommand, "bitCadParVr", System.Data.DbType.String, CadParVr);
                    _DB.AddInParameter(dbCommand, "bitUsuario", System.Data.DbType.String, Usuario.ToString());
                    return Convert.ToInt32(_DB.ExecuteScalar(dbCommand));
                }

            }
            catch (Exception ex)
            {
                throw new Exception("Error en Utilidades." + System.Reflection.MethodBase.GetCurrentMethod().Name + ": " + ex.Message);
            }
        }

        /// <summary>
        /// Returns only the first result table of inzSMS_ConsCredenciales_X_App; if the procedure
        /// yields no result set, Tables[0] throws and the error is rethrown with the method name.
        /// </summary>
        public static DataTable ConsCredencialesConsumoApi(string usuario, short codProveed)
        {
            try
            {
                using (System.Data.Common.DbCommand dbCommand = _DB.GetStoredProcCommand("inzSMS_ConsCredenciales_X_App"))
                {
                    _DB.AddInParameter(dbCommand, "UserApp", System.Data.DbType.String, usuario);
                    _DB.AddInParameter(dbCommand, "CodProveed", System.Data.DbType.Int16, codProveed);

                    return _DB.ExecuteDataSet(dbCommand).Tables[0];
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Error en: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " - " + ex.Message);
            }
        }

        /// <summary>
        /// Valida las credenciales de la aplicación (llamado externo)
        /// </summary>
        public static bool ValidarCredencialesApp(string user, string pwd)
        {
            try
            {
                using (System.Data.Common.DbCommand dbCommand = _DB.GetStoredProcCommand("inzCensoCamas_ValidaCredenciales_X_App"))
                {
                    _DB.AddInParameter(dbCommand, "aplUser", System.Data.DbType.String, user);
                    _DB.AddInParameter(dbCommand, "aplPwd", System.Data.DbType.String, pwd);

                    // The scalar must be a boolean; a null or DBNull result makes the cast throw,
                    // and that is logged and rethrown like any database error.
                    return (bool)_DB.ExecuteScalar(dbCommand);
                }
            }
            catch (Exception ex)
            {
                // Only the user name goes into the logged parameters, not the password. If the
                // logging call itself fails, its exception escapes in place of the one built
                // below.
                string CadParVr = "Parámetros: user=" + user;
                sqlInzSMSInsErrorBitacora(ref _DB, System.Reflection.MethodBase.GetCurrentMethod().Name, ex.Message, CadParVr, 0);
                throw new Exception("Error en: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " - " + ex.Message);
            }
        }

        #endregion

        #region "Envío de correo"

        /// <summary>
        /// Metodo para el envio de correos
        /// </summary>
        /// <returns></returns>
        public static bool SendMail(string from, string pfrom, string to, string subjet, string urlReemplazar, string userReemplazar, string emailReemplazar, string pathTemplate, string host, string port)
        {
            // from, pfrom, host and port arrive as ObjectStateFormatter strings and are decoded
            // before use, while to and subjet are plain text; the decoded sender address also
            // serves as the SMTP user name.
            var mailObj = new MailMessage();
            var smtp = new SmtpClient();

            string bodyTextEmail = string.Empty;

            try
            {
                mailObj.From = new MailAddress(SerializarDeserializar.Deserializar(from));
                smtp.Credentials = new System.Net.NetworkCredential(SerializarDeserializar.Deserializar(from), SerializarDeserializar.Deserializar(pfrom));
                smtp.Host = SerializarDeserializar.Deserializar(host);
                // int.Parse throws on a non-numeric decoded port, which lands in the catch like
                // any other failure.
                smtp.Port = int.Parse(SerializarDeserializar.Deserializar(port));

                mailObj.To.Add(to);
                mailObj.Subject = subjet;
                mailObj.IsBodyHtml = true;

                // pathTemplate is read as the whole HTML body, and every occurrence of
                // {{$username}}, {{$email}} and {{$url}} is replaced with the given text as is.
                bodyTextEmail = File.ReadAllText(pathTemplate);

                bodyTextEmail = bodyTextEmail.Replace("{{$username}}", userReemplazar);
                bodyTextEmail = bodyTextEmail.Replace("{{$email}}", emailReemplazar);
                bodyTextEmail = bodyTextEmail.Replace("{{$url}}", urlReemplazar);


                AlternateView Vista = AlternateView.CreateAlternateViewFromString(bodyTextEmail, null, System.Net.Mime.MediaTypeNames.Text.Html);

                // Each file in ~/EmailTemplate whose name before the first dot splits on '-' into
                // a numeric second part is embedded with Content-ID "Img" plus that number, so
                // "logo-2.jpg" becomes Img2 and the template can reference it as cid:Img2. Every
                // such file is sent as image/jpeg. HttpContext.Current must be set, so this only
                // works inside a request.
                foreach (string ruta in Directory.GetFiles(HttpContext.Current.Server.MapPath("~/EmailTemplate")))
                {
                    var imagen = Path.GetFileName(ruta).Split('.').GetValue(0).ToString().Split('-');
                    if (imagen.Length > 1 && IsNumeric(imagen[1]))
                    {
                        var imagenLinked = new LinkedResource(ruta, "image/jpeg");
                        imagenLinked.ContentId = "Img" + imagen[1];
                        Vista.LinkedResources.Add(imagenLinked);
                    }
                }


                mailObj.AlternateViews.Add(Vista);
                mailObj.Body = bodyTextEmail;

                // SSL is switched on just before sending, whatever the port.
                smtp.EnableSsl = true;
                smtp.Send(mailObj);
                return true;
            }
            catch (Exception ex)
            {
                // Failures are logged through sqlInsErrorBitacora with the static _DB and user 0,
                // and the method then returns false whenever the exception message is non-empty
                // instead of throwing.
                sqlInsErrorBitacora(ref _DB, System.Reflection.MethodBase.GetCurrentMethod().Name, ex.Message, string.Empty, 0);
                return ex.Message.Length > 0 ? false : true;
            }
            finally
            {
                // Disposing in finally releases the message, with its views and linked image
                // files, and the SMTP client whether sending succeeded or not.
                mailObj.Dispose();
                smtp.Dispose();
            }
        }
        #endregion "Envío de correo"

        #region "Mensajes de error de la BD"

        /// <summary>
        /// Extrae el mensaje de error depurado de la BD.
        /// </summary>
        /// <param name="ex"></param>
        /// <returns></returns>
        public static string LimpiaMensajeError(string ex)
        {
            try
            {
                // Messages containing "50000" keep the text after the first colon of the second
                // '-' segment: "Error 50000 - Proc: Texto" gives " Texto", spaces included.
                if (ex.Contains("50000"))
                {
                    return ex.Split('-').GetValue(1).ToString().Split(':').GetValue(1).ToString();
                }
                else
                {
                    // Otherwise the segment after the first colon is returned, or after the second
                    // when the prefix contains "Error en bd": "Error en bd: sp: detalle" gives "
                    // detalle". Each split stops at the next separator, so text holding further
                    // ':' or '-' is cut there.
                    if (ex.Split(':').GetValue(0).ToString().Contains("Error en bd"))
                        return ex.Split(':').GetValue(2).ToString();
                    else
                        return ex.Split(':').GetValue(1).ToString();
                }
            }
            catch (Exception)
            {
                // Too few segments (IndexOutOfRangeException) or a null input end here, returning
                // the input unchanged.
                return ex;
            }
        }

        #endregion
    }
}
