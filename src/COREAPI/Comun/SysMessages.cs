/*
 * Defines the shared result codes for transactions and the shift codes. Each member carries a
 * readable Spanish text in a System.ComponentModel Description attribute, which callers can read
 * through reflection.
 */
using System;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.ComponentModel;


namespace DRABETRO.PorcOcupacion.Comunes
{
    /// <summary>
    /// Clase que implementa las enumeraciones de las transacciones
    /// </summary>
    public static class MensajesGrles
    {
        /// <summary>
        /// Backed by short so the negative ErrorTransaccion value fits, and a value cast to short
        /// fits dataMessageContent.transCode. The numbers are not contiguous: 5 to 7, 9 and 10 have
        /// no named member.
        /// </summary>
        public enum Transacciones : short
        { 
            [Description("No se consultaron datos en la transacción")]
            Vacio = 0,
            [Description("Error en la transacción")]
            ErrorTransaccion = -1,
            [Description("Se realizó la consulta con éxito")]
            ConsExitosa = 1,
            [Description("Se realizó la inserción con éxito")]
            InsExitosa = 2,
            [Description("Se realizó la modificación con éxito")]
            ModExitosa = 3,
            [Description("Se realizó la eliminación con éxito")]
            ElimExitosa = 4,
            [Description("La sesión de usuario ya expiró")]
            SesionExpiro = 8,
            [Description("El proveedor de Mensajería SMS no es válido, por favor verifique")]
            ProveedorSmsNoValido = 11,
            [Description("Existen números de celular (destinatarios) errados en el mensaje SMS a despachar")]
            NrosCelularesErrados = 12,
            [Description("Error genérico que se captura en cualquier transacción del Web API")]
            ErrorGenerico = 13,
        }

        /// <summary>
        /// Backed by Byte to match dataQueryParams.codTurno and dataCensoCamasUCI.CodTurno. Zero
        /// has no named member, so only 1, 2 and 3 name a shift.
        /// </summary>
        public enum Turnos : Byte
        {
            [Description("Turno en horas de la mañana")]
            Dia = 1,
            [Description("Turno en horas de la tarde")]
            Tarde = 2,
            [Description("Turno en horas de la noche")]
            Noche = 3,
        }
    }
}
