/*
 * Validates, stores and reads bed census records through stored procedures on a single Enterprise
 * Library database object. InsertarCensoCamas first runs local checks and database checks on an
 * incoming census, collecting every failure as a message in one response, and only when none is
 * found hands the census to InsCensoCamas, which writes the master row and then one row per detail
 * inside a new transaction. The query methods read back a saved census by habilitation code, date
 * and shift, or read lists of IPS bed figures, and wrap the result in a status code plus messages
 * or a payload. The public methods catch their own exceptions, write them to an error log through
 * Utilidades together with the serialized input and the application code, and return an error
 * status instead of throwing. All methods share the instance's _DB field.
 */
namespace DRABETRO.PorcOcupacion.Rn
{
    using DRABETRO.PorcOcupacion.Data;
    using DRABETRO.PorcOcupacion.Comunes;
    using static DRABETRO.PorcOcupacion.Comunes.MensajesGrles;
    using Microsoft.Practices.EnterpriseLibrary.Data;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.Common;
    using System.Linq;
    using System.Reflection;
    using System.Transactions;

    /// <summary>
    /// The private validation helpers throw on database errors, while every public method turns
    /// failures into a returned response object, so callers only need to inspect status codes and
    /// messages.
    /// </summary>
    public class CensoCamas
    {
        /// <summary>
        /// The static factory below is already set when this runs, because static field
        /// initializers run before any instance field initializer, even though the factory is
        /// declared later in the class.
        /// </summary>
        private Database _DB = factory.Create("INTEG_PORC-OCUPACION-SIRC_DB");

        /// <summary>
        /// Application code passed as the last argument of every error-log call in this class.
        /// </summary>
        private Int16 codApp = 723;

        private static DatabaseProviderFactory factory = new DatabaseProviderFactory();

        /// <summary>
        /// Runs every validation before stopping, except the empty-detail check, so the caller gets
        /// all problems in one response; each failure sets statusCode to ErrorTransaccion and adds
        /// one message. Nothing is written unless messageContent is still empty after all checks.
        /// </summary>
        public dataResponseCensoCamas InsertarCensoCamas(dataCensoCamasMaestro censoCamas, string userApp)
        {
            dataResponseCensoCamas response = new dataResponseCensoCamas();

            try
            {
                // Asks the database whether the habilitation code is valid; on failure the method
                // keeps going so later checks can add their own messages.
                if (!this.ValidarCodHabilitacion(censoCamas.codHabilitacion))
                {
                    response.statusCode = (short)Transacciones.ErrorTransaccion;
                    response.messageContent.Add(new dataMessageContent()
                    {
                        transCode = (short)Transacciones.ErrorTransaccion,
                        transDescription = $"Código de habilitación: {censoCamas.codHabilitacion} de la IPS no es válido, por favor verifique."
                    });
                }

                // The shift id must equal the byte value of some member of the Turnos enum; for
                // example an idTurno that matches no member's value adds the shift message, while
                // a matching value adds nothing.
                if (Enum.GetValues(typeof(Turnos)).Cast<Turnos>().Where(x => (byte)x == censoCamas.idTurno).Count() == 0)
                {
                    response.statusCode = (short)Transacciones.ErrorTransaccion;
                    response.messageContent.Add(new dataMessageContent()
                    {
                        transCode = (short)Transacciones.ErrorTransaccion,
                        transDescription = $"Código de turno: {censoCamas.idTurno} no es válido, por favor verifique."
                    });
                }

                // This is the only validation that returns at once, because every later check
                // walks the detail list; messages already added for the code or the shift stay in
                // the returned response.
                if (censoCamas.censoCamasDetalle?.Count == 0)
                {
                    response.statusCode = (short)Transacciones.ErrorTransaccion;
                    response.messageContent.Add(new dataMessageContent()
                    {
                        transCode = (short)Transacciones.ErrorTransaccion,
                        transDescription = $"No existen datos del detalle del censo, por favor verifique."
                    });

                    return response;
                }

                // Validar grupos de cama repetidos
                var queryGrupoRepetido = censoCamas.censoCamasDetalle.GroupBy(gc => gc.idGrupoCama)
                                                                     .Select(gc => new { Code = gc.Key, Count = gc.Count() })
                                                                     .Where(x => x.Count > 1);

                // The query groups details by idGrupoCama and keeps groups with more than one
                // entry; for details with groups 5, 5 and 7 it yields one entry, Code 5 and Count
                // 2, giving the message that group 5 is repeated 2 times. The query is deferred,
                // so it runs once for Count and again in the loop.
                if (queryGrupoRepetido != null && queryGrupoRepetido.Count() > 0)
                {
                    response.statusCode = (short)Transacciones.ErrorTransaccion;

                    foreach (var _grupo in queryGrupoRepetido)
                    {
                        response.messageContent.Add(new dataMessageContent()
                        {
                            transCode = (short)Transacciones.ErrorTransaccion,
                            transDescription = $"Código de grupo de cama: {_grupo.Code} repetido {_grupo.Count} veces, por favor verifique."
                        });
                    }
                }

                // Validar camas disponibles del grupo
                var queryCamaSinDispo = censoCamas.censoCamasDetalle.Select(gc => new { Code = gc.idGrupoCama, DispZero = gc.camasDisponibles })
                                                                    .Where(x => x.DispZero == 0);

                // Every detail whose camasDisponibles is exactly zero produces its own message, so
                // the same group listed twice with zero beds yields two messages.
                if (queryCamaSinDispo != null && queryCamaSinDispo.Count() > 0)
                {
                    response.statusCode = (short)Transacciones.ErrorTransaccion;

                    foreach (var _grupo in queryCamaSinDispo)
                    {
                        response.messageContent.Add(new dataMessageContent()
                        {
                            transCode = (short)Transacciones.ErrorTransaccion,
                            transDescription = $"Código de grupo de cama: {_grupo.Code} con camas disponibles {_grupo.DispZero}, por favor verifique."
                        });
                    }
                }

                // Validar grupos de cama
                foreach (var censo in censoCamas.censoCamasDetalle)
                {
                    // One stored-procedure call per detail; a group repeated in the list is
                    // checked and reported once per occurrence.
                    if (!this.ValidarGrupoCama(censo.idGrupoCama))
                    {
                        response.statusCode = (short)Transacciones.ErrorTransaccion;
                        response.messageContent.Add(new dataMessageContent()
                        {
                            transCode = (short)Transacciones.ErrorTransaccion,
                            transDescription = $"Código de grupo de cama: {censo.idGrupoCama} no es válido o no está activo, por favor verifique."
                        });
                    }
                }

                // Validar reglas del detalle del censo
                string respuesta = this.ValidarMem_2020IE9182_9621(censoCamas);

                // The database rule check returns the concatenated text of all failing details, so
                // any non-empty text means at least one detail broke a rule, and the whole text is
                // placed after a line break in a single message.
                if (respuesta.Length > 0)
                {
                    response.statusCode = (short)Transacciones.ErrorTransaccion;
                    response.messageContent.Add(new dataMessageContent()
                    {
                        transCode = (short)Transacciones.ErrorTransaccion,
                        transDescription = $"Los siguientes grupos de camas no cumplen las RN de Provisión de Ss - DRABETRO:{Environment.NewLine}{respuesta}"
                    });
                }

                // Any message here comes from a failed check, and statusCode was already set to
                // ErrorTransaccion, so the census is returned without touching the database.
                if (response.messageContent.Count > 0)
                {
                    return response;
                }

                // Reached only when every check passed; the response built so far is empty and is
                // replaced by the insert result.
                response = this.InsCensoCamas(censoCamas, userApp);
            }
            catch (Exception e)
            {
                // Also catches exceptions rethrown by the private validation helpers, which carry
                // the helper's name in their message.
                string mensaje = string.Empty;

                // Logging is wrapped in its own try so that a failure while writing the log does
                // not replace the original exception; the log error text is kept in mensaje and
                // the response still reports the original message.
                try
                {
                    // The error log receives the method name, the raw exception message and the
                    // whole census serialized as single-line JSON, passed through
                    // Utilidades.ElimRetCarroLinea before storing.
                    Utilidades.sqlInzSMSInsErrorBitacora(ref this._DB, MethodBase.GetCurrentMethod().Name, e.Message, Utilidades.ElimRetCarroLinea(Newtonsoft.Json.JsonConvert.SerializeObject(censoCamas, Newtonsoft.Json.Formatting.None)), this.codApp);
                }
                catch (Exception ex)
                {
                    mensaje = ex.Message;
                }

                // Messages added by validations before the exception remain in the list, so the
                // caller may see them together with the exception text.
                response.statusCode = (short)Transacciones.ErrorTransaccion;
                response.messageContent.Add(new dataMessageContent()
                {
                    transCode = (short)Transacciones.ErrorTransaccion,
                    transDescription = $"{Utilidades.LimpiaMensajeError(e.Message)}"
                });
            }

            return response;
        }

        /// <summary>
        /// Returns the scalar of the active-group procedure unboxed as bool; a null or non-boolean
        /// scalar throws, and every exception is rethrown as a plain Exception naming this method
        /// with the cleaned message, which InsertarCensoCamas catches and logs.
        /// </summary>
        private bool ValidarGrupoCama(int grupoCama)
        {
            try
            {
                // The command is disposed by the using block after the scalar is read, so each
                // call opens a fresh command.
                using (DbCommand dbCommand = this._DB.GetStoredProcCommand("inzCensoCamas_ValidaGrupoCamaActivo"))
                {
                    this._DB.AddInParameter(dbCommand, "codGrupoCama", DbType.Int32, grupoCama);
                    return (bool)this._DB.ExecuteScalar(dbCommand);
                }
            }
            catch (Exception exObj)
            {
                throw new Exception($"Error en: {MethodBase.GetCurrentMethod().Name} - {Utilidades.LimpiaMensajeError(exObj.Message)}");
            }
        }

        /// <summary>
        /// Same pattern as ValidarGrupoCama, but sends the habilitation code as a string; the
        /// procedure's scalar must be a boolean or the cast throws and the error is rethrown with
        /// this method's name.
        /// </summary>
        private bool ValidarCodHabilitacion(string codHabilitacion)
        {
            try
            {
                using (DbCommand dbCommand = this._DB.GetStoredProcCommand("inzCensoCamas_ValidaCodHabilitacionIPS"))
                {
                    this._DB.AddInParameter(dbCommand, "codHabilitacion", DbType.String, codHabilitacion);
                    return (bool)this._DB.ExecuteScalar(dbCommand);
                }
            }
            catch (Exception exObj)
            {
                throw new Exception($"Error en: {MethodBase.GetCurrentMethod().Name} - {Utilidades.LimpiaMensajeError(exObj.Message)}");
            }
        }

        /// <summary>
        /// Calls the detail-rule procedure once per detail, sending the master's habilitation code
        /// plus every count field of that detail, and appends each returned string in detail order.
        /// A null scalar casts to a null string and appends nothing, so details that pass add no
        /// text; for two details where only the second fails, the result equals the second
        /// procedure's text.
        /// </summary>
        private string ValidarMem_2020IE9182_9621(dataCensoCamasMaestro censoCamas)
        {
            System.Text.StringBuilder respuesta = new System.Text.StringBuilder();

            try
            {
                foreach (dataCensoCamas detalle in censoCamas.censoCamasDetalle)
                {
                    using (DbCommand dbCommand = this._DB.GetStoredProcCommand("inzCensoCamas_ValidarInsCensoDetalle"))
                    {
                        this._DB.AddInParameter(dbCommand, "CodHabilitacion", DbType.String, censoCamas.codHabilitacion);
                        this._DB.AddInParameter(dbCommand, "IdGrupoCama", DbType.Int32, detalle.idGrupoCama);
                        this._DB.AddInParameter(dbCommand, "Camasdisponibles", DbType.Decimal, detalle.camasDisponibles);
                        this._DB.AddInParameter(dbCommand, "CamasExpancion", DbType.Decimal, detalle.camasExpancion);
                        this._DB.AddInParameter(dbCommand, "Camasocupadas", DbType.Decimal, detalle.camasOcupadas);
                        this._DB.AddInParameter(dbCommand, "CamasOcupCovid", DbType.Decimal, detalle.camasOcupCovid);
                        this._DB.AddInParameter(dbCommand, "CamasNoOcupadas", DbType.Decimal, detalle.camasNoOcupadas);
                        this._DB.AddInParameter(dbCommand, "Sobrecupo", DbType.Decimal, detalle.sobreCupo);
                        this._DB.AddInParameter(dbCommand, "CamasDispCovid", DbType.Decimal, detalle.camasAsigCovid);
                        this._DB.AddInParameter(dbCommand, "Conversion", DbType.Boolean, detalle.conversion);
                        this._DB.AddInParameter(dbCommand, "CamasConvertida", DbType.Decimal, detalle.camasConvertida);

                        respuesta.Append((string)this._DB.ExecuteScalar(dbCommand));

                        // Parameters are cleared before the command is disposed at the end of the
                        // using block; each detail gets a new command from GetStoredProcCommand.
                        dbCommand.Parameters.Clear();
                    }
                }

                return respuesta.ToString();
            }
            catch (Exception exObj)
            {
                throw new Exception($"Error en: {MethodBase.GetCurrentMethod().Name} - {Utilidades.LimpiaMensajeError(exObj.Message)}");
            }
        }

        /// <summary>
        /// Inserts the master row and then every detail row inside one new transaction scope, so
        /// either all rows are committed or none are. Returns a success response carrying the new
        /// master id, or an error response after logging; exceptions never leave this method.
        /// </summary>
        private dataResponseCensoCamas InsCensoCamas(dataCensoCamasMaestro censoCamas, string userApp)
        {
            dataResponseCensoCamas response = new dataResponseCensoCamas();

            try
            {
                // A null detail list makes the null-conditional comparison false, so both null and
                // empty lists go to the else branch and are logged as having no details.
                if (censoCamas.censoCamasDetalle?.Count > 0)
                {
                    // RequiresNew starts a separate transaction even when the caller already runs
                    // inside an ambient one, so this insert commits or rolls back on its own.
                    using (TransactionScope transScope = new TransactionScope(TransactionScopeOption.RequiresNew))
                    {
                        int idCensoMaestro = 0;

                        using (DbCommand dbCommand = this._DB.GetStoredProcCommand("inzCensoCamas_InsCensoMaestro"))
                        {
                            this._DB.AddInParameter(dbCommand, "Id_Turno", DbType.Int32, censoCamas.idTurno);
                            this._DB.AddInParameter(dbCommand, "CamillasRetenidas", DbType.Int32, censoCamas.camillasRetenidas);
                            this._DB.AddInParameter(dbCommand, "CamillasAislamiento", DbType.Int32, censoCamas.camillasAislamiento);
                            this._DB.AddInParameter(dbCommand, "EquiposFS", DbType.String, censoCamas.equiposFS);
                            this._DB.AddInParameter(dbCommand, "SalasCirugiaFS", DbType.String, censoCamas.salasCxFS);
                            this._DB.AddInParameter(dbCommand, "QuienReporta", DbType.String, censoCamas.quienReporta);
                            this._DB.AddInParameter(dbCommand, "ModuleID", DbType.Int32, censoCamas.moduleID);
                            this._DB.AddInParameter(dbCommand, "CodEse", DbType.String, censoCamas.codEse);
                            this._DB.AddInParameter(dbCommand, "CodEnt", DbType.String, censoCamas.codEnt);
                            this._DB.AddInParameter(dbCommand, "CreatedByUser", DbType.Int32, censoCamas.createdByUser);
                            this._DB.AddInParameter(dbCommand, "FechaCenso", DbType.DateTime, censoCamas.fechaCenso);
                            this._DB.AddInParameter(dbCommand, "AislaPediatria", DbType.Int32, censoCamas.camasAisladasPediatria);
                            this._DB.AddInParameter(dbCommand, "AislaAdultos", DbType.Int32, censoCamas.camasAisladasAdultos);
                            this._DB.AddInParameter(dbCommand, "CodHabilitacion", DbType.String, censoCamas.codHabilitacion);
                            this._DB.AddInParameter(dbCommand, "VentiHab", DbType.Int16, censoCamas.ventiHab);
                            this._DB.AddInParameter(dbCommand, "VentiOcup", DbType.Int16, censoCamas.ventiOcup);
                            this._DB.AddInParameter(dbCommand, "VentiDisp", DbType.Int16, censoCamas.ventiDisp);
                            this._DB.AddInParameter(dbCommand, "UserApp", DbType.String, userApp);

                            // The master procedure must return the new id as a boxed int; any
                            // other scalar type makes the cast throw, and the exception leaves the
                            // scope without Complete, so nothing is committed.
                            idCensoMaestro = (int)this._DB.ExecuteScalar(dbCommand);

                            if (idCensoMaestro > 0)
                            {
                                // Details are inserted only when the master id is positive, and
                                // each row is tied to that id.
                                foreach (dataCensoCamas detalle in censoCamas.censoCamasDetalle)
                                {
                                    using (DbCommand dBcmd = this._DB.GetStoredProcCommand("inzCensoCamas_InsCensoDetalle"))
                                    {
                                        // Each detail row repeats the master's habilitation code,
                                        // shift, module and entity codes, takes CreatedByUser from
                                        // the detail itself and uses the master's census date as
                                        // CreatedDate.
                                        this._DB.AddInParameter(dBcmd, "IdCensoMaestro", DbType.Int32, idCensoMaestro);
                                        this._DB.AddInParameter(dBcmd, "CodHabilitacion", DbType.String, censoCamas.codHabilitacion);
                                        this._DB.AddInParameter(dBcmd, "Id_Turno", DbType.Int32, censoCamas.idTurno);
                                        this._DB.AddInParameter(dBcmd, "ModuleID", DbType.Int32, censoCamas.moduleID);
                                        this._DB.AddInParameter(dBcmd, "IdGrupoCama", DbType.Int32, detalle.idGrupoCama);
                                        this._DB.AddInParameter(dBcmd, "CodEse", DbType.String, censoCamas.codEse);
                                        this._DB.AddInParameter(dBcmd, "CodEnt", DbType.String, censoCamas.codEnt);
                                        this._DB.AddInParameter(dBcmd, "Camasdisponibles", DbType.Decimal, detalle.camasDisponibles);
                                        this._DB.AddInParameter(dBcmd, "CamasExpancion", DbType.Decimal, detalle.camasExpancion);
                                        this._DB.AddInParameter(dBcmd, "Camasocupadas", DbType.Decimal, detalle.camasOcupadas);
                                        this._DB.AddInParameter(dBcmd, "CamasOcupCovid", DbType.Decimal, detalle.camasOcupCovid);
                                        this._DB.AddInParameter(dBcmd, "CamasNoOcupadas", DbType.Decimal, detalle.camasNoOcupadas);
                                        this._DB.AddInParameter(dBcmd, "Sobrecupo", DbType.Decimal, detalle.sobreCupo);
                                        this._DB.AddInParameter(dBcmd, "CamasDispCovid", DbType.Decimal, detalle.camasAsigCovid);
                                        this._DB.AddInParameter(dBcmd, "Conversion", DbType.Boolean, detalle.conversion);
                                        this._DB.AddInParameter(dBcmd, "CamasConvertida", DbType.Decimal, detalle.camasConvertida);
                                        this._DB.AddInParameter(dBcmd, "CreatedByUser", DbType.Int32, detalle.createdByUser);
                                        this._DB.AddInParameter(dBcmd, "CreatedDate", DbType.DateTime, censoCamas.fechaCenso);

                                        // The detail procedure's scalar must also be a boxed int;
                                        // a failed cast throws out of the scope and rolls back the
                                        // master and any details already inserted.
                                        var respuesta = (int)this._DB.ExecuteScalar(dBcmd);

                                        dBcmd.Parameters.Clear();
                                    }
                                }
                            }
                        }

                        // Complete must come after the last detail insert; the commit itself
                        // happens when the using block disposes the scope, and a commit failure
                        // there is thrown and handled by the catch below.
                        transScope.Complete();

                        response.statusCode = (short)Transacciones.InsExitosa;
                        response.messageContent.Add(new dataMessageContent()
                        {
                            transCode = (short)Transacciones.InsExitosa,
                            transDescription = $"Código de censo: {idCensoMaestro}, registrado exitosamente."
                        });
                    }
                }
                else
                {
                    // The empty-detail case is logged as an error even though no exception
                    // occurred, using the full census serialized as JSON.
                    Utilidades.sqlInzSMSInsErrorBitacora(ref this._DB, MethodBase.GetCurrentMethod().Name, "No existen detalles del censo para procesar", Newtonsoft.Json.JsonConvert.SerializeObject(censoCamas, Newtonsoft.Json.Formatting.None), this.codApp);

                    response.statusCode = (short)Transacciones.ErrorTransaccion;
                    response.messageContent.Add(new dataMessageContent()
                    {
                        transCode = (short)Transacciones.ErrorTransaccion,
                        transDescription = $"No existen datos de detalle del censo para procesar, por favor verifique."
                    });
                }

                return response;
            }
            catch (Exception exObj)
            {
                // Any exception from the inserts, casts or commit arrives here after the
                // transaction has been left uncommitted; the raw message is logged and a cleaned
                // version goes to the caller.
                Utilidades.sqlInzSMSInsErrorBitacora(ref this._DB, MethodBase.GetCurrentMethod().Name, exObj.Message, Newtonsoft.Json.JsonConvert.SerializeObject(censoCamas, Newtonsoft.Json.Formatting.None), this.codApp);

                response.statusCode = (short)Transacciones.ErrorTransaccion;
                response.messageContent.Add(new dataMessageContent()
                {
                    transCode = (short)Transacciones.ErrorTransaccion,
                    transDescription = $"Error en la transacción: {Utilidades.LimpiaMensajeError(exObj.Message)}, por favor verifique."
                });

                return response;
            }
            finally
            {
                if (response != null)
                {
                    response = null;
                }
            }
        }

        /// <summary>
        /// Reads one census in two steps: the master row matching habilitation code, census date
        /// and shift, then the detail rows of that master's id. On success the whole master, with
        /// its details, is returned as JSON text inside the message's transDescription rather than
        /// as a typed object.
        /// </summary>
        public dataResponseCensoCamas ConsultarCensoCamasIPS(dataQueryParams paramConsulta, string userApp)
        {
            dataResponseCensoCamas response = new dataResponseCensoCamas();
            // A new master object starts with idCensoMaestro at zero, and that zero is what later
            // marks the census as not found.
            dataCensoCamasMaestro censoCamasMaestro = new dataCensoCamasMaestro();

            try
            {
                if (paramConsulta != null)
                {
                    using (DbCommand dbCommand = this._DB.GetStoredProcCommand("inzCensoCamas_ConsCensoCamasMaestro"))
                    {
                        this._DB.AddInParameter(dbCommand, "CodHabilitacion", DbType.String, paramConsulta.codHabilitacion);
                        this._DB.AddInParameter(dbCommand, "FechaCenso", DbType.DateTime, paramConsulta.fechaCenso);
                        this._DB.AddInParameter(dbCommand, "CodTurno", DbType.Int32, paramConsulta.codTurno);
                        this._DB.AddInParameter(dbCommand, "UserApp", DbType.String, userApp);

                        // Each row read overwrites the same master object, so if the procedure
                        // returns several rows only the values of the last one are kept.
                        using (IDataReader dataReader = this._DB.ExecuteReader(dbCommand))
                        {
                            while (dataReader.Read())
                            {
                                // Direct casts require exact column types: int for ids and counts
                                // and smallint for the ventilator columns; a different type or a
                                // DBNull value throws and ends in the catch block.
                                censoCamasMaestro.idCensoMaestro = (int)dataReader["Id_CensoMaestro"];
                                censoCamasMaestro.idTurno = (int)dataReader["Id_Turno"];
                                censoCamasMaestro.codHabilitacion = dataReader["CodHabilitacion"].ToString();
                                censoCamasMaestro.fechaCenso = Convert.ToDateTime(dataReader["FechaCenso"]);
                                censoCamasMaestro.quienReporta = dataReader["QuienReporta"].ToString();
                                censoCamasMaestro.camillasRetenidas = (int)dataReader["camillasRetenidas"];
                                censoCamasMaestro.camillasAislamiento = (int)dataReader["CamillasAislamiento"];
                                censoCamasMaestro.camasAisladasPediatria = (int)dataReader["AislaPediatria"];
                                censoCamasMaestro.camasAisladasAdultos = (int)dataReader["AislaAdultos"];
                                censoCamasMaestro.ventiHab = (short)dataReader["VentiHab"];
                                censoCamasMaestro.ventiOcup = (short)dataReader["VentiOcup"];
                                censoCamasMaestro.ventiDisp = (short)dataReader["VentiDisp"];
                                censoCamasMaestro.equiposFS = dataReader["EquiposFS"].ToString();
                                censoCamasMaestro.salasCxFS = dataReader["SalasCirugiaFS"].ToString();
                                censoCamasMaestro.createdDate = Convert.ToDateTime(dataReader["CreatedDate"]);
                            }
                        }
                    }

                    // Zero here means the master query returned no rows, so the detail query is
                    // skipped and the response reports Vacio.
                    if (censoCamasMaestro.idCensoMaestro > 0)
                    {
                        using (DbCommand dbCommand = this._DB.GetStoredProcCommand("inzCensoCamas_ConsCensoCamas"))
                        {
                            this._DB.AddInParameter(dbCommand, "CodCensoMaestro", DbType.Int32, censoCamasMaestro.idCensoMaestro);

                            using (IDataReader dataReader = this._DB.ExecuteReader(dbCommand))
                            {
                                while (dataReader.Read())
                                {
                                    // Count columns go through Convert.ToDecimal, which accepts
                                    // any numeric column type but throws on DBNull, while
                                    // Conversion needs a real bit value for the bool cast.
                                    censoCamasMaestro.censoCamasDetalle.Add(new dataCensoCamas()
                                    {
                                        idCensoCamas = (int)dataReader["Id_CensoCamas"],
                                        idCensoMaestro = (int)dataReader["IdCensoMaestro"],
                                        idGrupoCama = (int)dataReader["IdGrupoCama"],
                                        grupoCama = dataReader["NomGrupo"].ToString(),
                                        camasDisponibles = Convert.ToDecimal(dataReader["Camasdisponibles"]),
                                        camasExpancion = Convert.ToDecimal(dataReader["CamasExpancion"]),
                                        camasOcupadas = Convert.ToDecimal(dataReader["Camasocupadas"]),
                                        camasOcupCovid = Convert.ToDecimal(dataReader["CamasOcupCovid"]),
                                        camasAsigCovid = Convert.ToDecimal(dataReader["CamasDispCovid"]),
                                        camasNoOcupadas = Convert.ToDecimal(dataReader["CamasNoOcupadas"]),
                                        conversion = (bool)dataReader["Conversion"],
                                        camasConvertida = Convert.ToDecimal(dataReader["CamasConvertida"])
                                    });
                                }
                            }
                        }
                    }

                    // Both the status and the message code follow the same test: with a master id
                    // such as 42 the result is ConsExitosa with the JSON text, with 0 it is Vacio
                    // with that enum value's description.
                    response.statusCode = censoCamasMaestro.idCensoMaestro > 0 ? (short)Transacciones.ConsExitosa : (short)Transacciones.Vacio;
                    response.messageContent.Add(new dataMessageContent()
                    {
                        transCode = censoCamasMaestro.idCensoMaestro > 0 ? (short)Transacciones.ConsExitosa : (short)Transacciones.Vacio,
                        transDescription = censoCamasMaestro.idCensoMaestro > 0 ? Newtonsoft.Json.JsonConvert.SerializeObject(censoCamasMaestro, Newtonsoft.Json.Formatting.None) : Utilidades.GetDescriptionFromEnumValue(Transacciones.Vacio)
                    });
                }
                else
                {
                    // A null parameter object is logged as the JSON text null, and the caller
                    // receives an error status instead of a query.
                    Utilidades.sqlInzSMSInsErrorBitacora(ref this._DB, MethodBase.GetCurrentMethod().Name, "No existen parámetros para realizar la consulta", Newtonsoft.Json.JsonConvert.SerializeObject(paramConsulta, Newtonsoft.Json.Formatting.None), this.codApp);

                    response.statusCode = (short)Transacciones.ErrorTransaccion;
                    response.messageContent.Add(new dataMessageContent()
                    {
                        transCode = (short)Transacciones.ErrorTransaccion,
                        transDescription = $"No existen parámetros para realizar la consulta, por favor verifique."
                    });
                }

                return response;
            }
            catch (Exception exObj)
            {
                Utilidades.sqlInzSMSInsErrorBitacora(ref this._DB, MethodBase.GetCurrentMethod().Name, exObj.Message, Newtonsoft.Json.JsonConvert.SerializeObject(paramConsulta, Newtonsoft.Json.Formatting.None), this.codApp);

                response.statusCode = (short)Transacciones.ErrorTransaccion;
                response.messageContent.Add(new dataMessageContent()
                {
                    transCode = (short)Transacciones.ErrorTransaccion,
                    transDescription = $"Error en la transacción: {Utilidades.LimpiaMensajeError(exObj.Message)}, por favor verifique."
                });

                return response;
            }
            finally
            {
                if (response != null)
                {
                    response = null;
                }
            }
        }

        /// <summary>
        /// Lists IPS bed figures for one bed group, sending only the group id from the parameters
        /// plus the calling user, and returns them in a MensajesRetornar whose payload is the list
        /// or null when no row came back.
        /// </summary>
        public MensajesRetornar ConsultarTopIpsMasDispGrupoCamas(dataQueryParams paramConsulta, string userApp)
        {
            // Placeholder value; each path below replaces it before returning.
            MensajesRetornar mensaje = new MensajesRetornar(0, "", new object(), "", "");
            IList<dataCensoCamasUCI> listaDataCensoCamasUCI = new List<dataCensoCamasUCI>();

            try
            {
                if (paramConsulta != null)
                {
                    using (DbCommand dbCommand = this._DB.GetStoredProcCommand("inzCensoCamas_ConsIpsMasDispGrpCama"))
                    {
                        this._DB.AddInParameter(dbCommand, "CodGrupoCama", DbType.Int32, paramConsulta.idGrupoCama);
                        this._DB.AddInParameter(dbCommand, "UserApp", DbType.String, userApp);

                        using (IDataReader dataReader = this._DB.ExecuteReader(dbCommand))
                        {
                            // Text columns use ToString, which turns DBNull into an empty string,
                            // while Convert.ToByte throws for values above 255 or for DBNull, and
                            // the direct int cast on CodGrupoCama requires an int column.
                            while (dataReader.Read())
                            {
                                listaDataCensoCamasUCI.Add(new dataCensoCamasUCI()
                                {
                                    CodHabilitacion = dataReader["CodHabilitacion"].ToString(),
                                    NombreIps = dataReader["NombreIps"].ToString(),
                                    Direccion = dataReader["Direccion"].ToString(),
                                    CoordX = Convert.ToDecimal(dataReader["CoordX"]),
                                    CoordY =  Convert.ToDecimal(dataReader["CoordY"]),
                                    CodLocalidad = Convert.ToByte(dataReader["CodLocalidad"]),
                                    Localidad = dataReader["Localidad"].ToString(),
                                    CodTurno = Convert.ToByte(dataReader["CodTurno"]),
                                    Turno = dataReader["Turno"].ToString(),
                                    CodGrupoCama = (int)dataReader["CodGrupoCama"],
                                    GrupoCama = dataReader["GrupoCama"].ToString(),
                                    CamasFuncionales = Convert.ToInt32(dataReader["CamasFuncionales"]),
                                    CamasOcupadasTotal = Convert.ToInt32(dataReader["CamasOcupadasTotal"]),
                                    CamasOcupadas_C19 = Convert.ToInt32(dataReader["CamasOcupadas_C19"]),
                                    CamasAsignadas_C19 = Convert.ToInt32(dataReader["CamasAsignadas_C19"]),
                                    CamasDisponibles = Convert.ToInt32(dataReader["CamasDisponibles"])
                                });
                            }
                        }

                        // An empty result is not an error: it yields the Vacio code, its enum
                        // description and a null payload, so callers must check the code before
                        // using the list.
                        mensaje = new MensajesRetornar(listaDataCensoCamasUCI.Count > 0 ? (int)Transacciones.ConsExitosa : (int)Transacciones.Vacio
                                                       , listaDataCensoCamasUCI.Count > 0 ? Utilidades.GetDescriptionFromEnumValue(Transacciones.ConsExitosa) : Utilidades.GetDescriptionFromEnumValue(Transacciones.Vacio)
                                                       , listaDataCensoCamasUCI.Count > 0 ? listaDataCensoCamasUCI : null
                                                       , String.Empty, "");
                    }
                }
                else
                {
                    // The error text for a missing parameter object goes in the fourth constructor
                    // argument, while the payload stays null.
                    Utilidades.sqlInzSMSInsErrorBitacora(ref this._DB, MethodBase.GetCurrentMethod().Name, "No existen parámetros para realizar la consulta", Newtonsoft.Json.JsonConvert.SerializeObject(paramConsulta, Newtonsoft.Json.Formatting.None), this.codApp);

                    mensaje = new MensajesRetornar((int)Transacciones.ErrorTransaccion
                                                   , Utilidades.GetDescriptionFromEnumValue(Transacciones.ErrorTransaccion)
                                                   , null
                                                   , $"No existen parámetros para realizar la consulta, por favor verifique.", "");
                }

                return mensaje;
            }
            catch (Exception exObj)
            {
                // The exception is logged with the serialized parameters, and the cleaned message
                // is returned in the same position used for the missing-parameter text.
                Utilidades.sqlInzSMSInsErrorBitacora(ref this._DB, MethodBase.GetCurrentMethod().Name, exObj.Message, Newtonsoft.Json.JsonConvert.SerializeObject(paramConsulta, Newtonsoft.Json.Formatting.None), this.codApp);

                mensaje = new MensajesRetornar((int)Transacciones.ErrorTransaccion
                                               , Utilidades.GetDescriptionFromEnumValue(Transacciones.ErrorTransaccion)
                                               , null
                                               , $"Error en la transacción: {Utilidades.LimpiaMensajeError(exObj.Message)}, por favor verifique.", "");

                return mensaje;
            }
            finally
            {
                if (listaDataCensoCamasUCI != null)
                {
                    listaDataCensoCamasUCI = null;
                }
            }
        }

        /// <summary>
        /// Same mapping and result rules as ConsultarTopIpsMasDispGrupoCamas, differing only in the
        /// stored procedure called.
        /// </summary>
        public MensajesRetornar ConsultarTopIpsMenosDispGrupoCamas(dataQueryParams paramConsulta, string userApp)
        {
            MensajesRetornar mensaje = new MensajesRetornar(0, "", new object(), "", "");
            IList<dataCensoCamasUCI> listaDataCensoCamasUCI = new List<dataCensoCamasUCI>();

            try
            {
                if (paramConsulta != null)
                {
                    using (DbCommand dbCommand = this._DB.GetStoredProcCommand("inzCensoCamas_ConsIpsMenosDispGrpCama"))
                    {
                        this._DB.AddInParameter(dbCommand, "CodGrupoCama", DbType.Int32, paramConsulta.idGrupoCama);
                        this._DB.AddInParameter(dbCommand, "UserApp", DbType.String, userApp);

                        using (IDataReader dataReader = this._DB.ExecuteReader(dbCommand))
                        {
                            while (dataReader.Read())
                            {
                                listaDataCensoCamasUCI.Add(new dataCensoCamasUCI()
                                {                                    
                                    CodHabilitacion = dataReader["CodHabilitacion"].ToString(),
                                    NombreIps = dataReader["NombreIps"].ToString(),
                                    Direccion = dataReader["Direccion"].ToString(),
                                    CoordX = Convert.ToDecimal(dataReader["CoordX"]),
                                    CoordY = Convert.ToDecimal(dataReader["CoordY"]),
                                    CodLocalidad = Convert.ToByte(dataReader["CodLocalidad"]),
                                    Localidad = dataReader["Localidad"].ToString(),
                                    CodTurno = Convert.ToByte(dataReader["CodTurno"]),
                                    Turno = dataReader["Turno"].ToString(),
                                    CodGrupoCama = (int)dataReader["CodGrupoCama"],
                                    GrupoCama = dataReader["GrupoCama"].ToString(),
                                    CamasFuncionales = Convert.ToInt32(dataReader["CamasFuncionales"]),
                                    CamasOcupadasTotal = Convert.ToInt32(dataReader["CamasOcupadasTotal"]),
                                    CamasOcupadas_C19 = Convert.ToInt32(dataReader["CamasOcupadas_C19"]),
                                    CamasAsignadas_C19 = Convert.ToInt32(dataReader["CamasAsignadas_C19"]),
                                    CamasDisponibles = Convert.ToInt32(dataReader["CamasDisponibles"])
                                });
                            }
                        }

                        // Count decides code, description and payload together: for example three
                        // rows give ConsExitosa with the three-item list, no rows give Vacio with
                        // null.
                        mensaje = new MensajesRetornar(listaDataCensoCamasUCI.Count > 0 ? (int)Transacciones.ConsExitosa : (int)Transacciones.Vacio,
                                                       listaDataCensoCamasUCI.Count > 0 ? Utilidades.GetDescriptionFromEnumValue(Transacciones.ConsExitosa) : Utilidades.GetDescriptionFromEnumValue(Transacciones.Vacio),
                                                       listaDataCensoCamasUCI.Count > 0 ? listaDataCensoCamasUCI : null,
                                                       String.Empty, "");
                    }
                }
                else
                {
                    Utilidades.sqlInzSMSInsErrorBitacora(ref this._DB, MethodBase.GetCurrentMethod().Name, "No existen parámetros para realizar la consulta", Newtonsoft.Json.JsonConvert.SerializeObject(paramConsulta, Newtonsoft.Json.Formatting.None), this.codApp);
                    Utilidades.sqlInzSMSInsErrorBitacora(ref this._DB, MethodBase.GetCurrentMethod().Name, "No existen parámetros para realizar la consulta", Newtonsoft.Json.JsonConvert.SerializeObject(paramConsulta, Newtonsoft.Json.Formatting.None), this.codApp);

                    mensaje = new MensajesRetornar((int)Transacciones.ErrorTransaccion
                                                   , Utilidades.GetDescriptionFromEnumValue(Transacciones.ErrorTransaccion)
                                                   , null
                                                   , $"No existen parámetros para realizar la consulta, por favor verifique.", "");
                }

                return mensaje;
            }
            catch (Exception exObj)
            {
                // Logged with the serialized parameters, which may be the JSON text null only if
                // the exception happened despite the earlier null check.
                Utilidades.sqlInzSMSInsErrorBitacora(ref this._DB, MethodBase.GetCurrentMethod().Name, exObj.Message, Newtonsoft.Json.JsonConvert.SerializeObject(paramConsulta, Newtonsoft.Json.Formatting.None), this.codApp);

                mensaje = new MensajesRetornar((int)Transacciones.ErrorTransaccion
                                               , Utilidades.GetDescriptionFromEnumValue(Transacciones.ErrorTransaccion)
                                               , null
                                               , $"Error en la transacción: {Utilidades.LimpiaMensajeError(exObj.Message)}, por favor verifique.", "");

                return mensaje;
            }
            finally
            {
                if (listaDataCensoCamasUCI != null)
                {
                    listaDataCensoCamasUCI = null;
                }
            }
        }

        /// <summary>
        /// Takes no filter besides the calling user and reads the full control listing, mapping the
        /// shared IPS and bed columns plus entity type, subnet, census date and census
        /// classification.
        /// </summary>
        public MensajesRetornar ConsultarCamasUciCtrl_DB_DUES(string userApp)
        {
            IList<dataCensoCamasUCI> listaDataCensoCamasUCI = new List<dataCensoCamasUCI>();

            try
            {
                // Convert.ToDateTime on FechaCenso and Convert.ToByte on the entity-type and
                // subnet codes throw on DBNull, which sends the whole call to the catch block and
                // discards rows already read.
                using (DbCommand dbCommand = this._DB.GetStoredProcCommand("inzCensoCamas_ConsCensoCamasUciCtrl_DUES"))
                {
                    this._DB.AddInParameter(dbCommand, "UserApp", DbType.String, userApp);

                    using (IDataReader dataReader = this._DB.ExecuteReader(dbCommand))
                    {
                        while (dataReader.Read())
                        {
                            listaDataCensoCamasUCI.Add(new dataCensoCamasUCI()
                            {
                                CodHabilitacion = dataReader["CodHabilitacion"].ToString(),
                                NombreIps = dataReader["NombreIps"].ToString(),
                                Direccion = dataReader["Direccion"].ToString(),
                                CoordX = Convert.ToDecimal(dataReader["CoordX"]),
                                CoordY = Convert.ToDecimal(dataReader["CoordY"]),
                                CodLocalidad = Convert.ToByte(dataReader["CodLocalidad"]),
                                Localidad = dataReader["Localidad"].ToString(),
                                CodTurno = Convert.ToByte(dataReader["CodTurno"]),
                                Turno = dataReader["Turno"].ToString(),
                                CodGrupoCama = (int)dataReader["CodGrupoCama"],
                                GrupoCama = dataReader["GrupoCama"].ToString(),
                                CamasFuncionales = Convert.ToInt32(dataReader["CamasFuncionales"]),
                                CamasOcupadasTotal = Convert.ToInt32(dataReader["CamasOcupadasTotal"]),
                                CamasOcupadas_C19 = Convert.ToInt32(dataReader["CamasOcupadas_C19"]),
                                CamasAsignadas_C19 = Convert.ToInt32(dataReader["CamasAsignadas_C19"]),
                                CamasDisponibles = Convert.ToInt32(dataReader["CamasDisponibles"]),
                                CodTipoEntidad = Convert.ToByte(dataReader["CodTipoEntidad"]),
                                TipoEntidad = dataReader["TipoEntidad"].ToString(),
                                CodSubred = Convert.ToByte(dataReader["CodSubred"]),
                                Subred = dataReader["Subred"].ToString(),                                
                                FechCenso = Convert.ToDateTime(dataReader["FechaCenso"]),
                                TipoCenso = dataReader["ClasifCenso"].ToString()
                            });
                        }
                    }
                }

                // Same empty rule as the other list queries: Vacio with a null payload when no row
                // was read.
                return new MensajesRetornar(listaDataCensoCamasUCI.Count > 0 ? (int)Transacciones.ConsExitosa : (int)Transacciones.Vacio
                                           , listaDataCensoCamasUCI.Count > 0 ? Utilidades.GetDescriptionFromEnumValue(Transacciones.ConsExitosa) : Utilidades.GetDescriptionFromEnumValue(Transacciones.Vacio)
                                           , listaDataCensoCamasUCI.Count > 0 ? listaDataCensoCamasUCI : null
                                           , String.Empty, "");
            }
            catch (Exception exObj)
            {
                // Here the logged JSON is the list as read so far, since there are no parameters
                // to log; rows mapped before the failing one appear in it.
                Utilidades.sqlInzSMSInsErrorBitacora(ref this._DB, MethodBase.GetCurrentMethod().Name, exObj.Message, Newtonsoft.Json.JsonConvert.SerializeObject(listaDataCensoCamasUCI, Newtonsoft.Json.Formatting.None), this.codApp);

                // Unlike the filtered queries, the error response appends the cleaned exception
                // message to the description after an arrow and also passes that message as the
                // payload.
                return new MensajesRetornar((int)Transacciones.ErrorTransaccion
                         , Utilidades.GetDescriptionFromEnumValue(Transacciones.ErrorTransaccion) + " => " + Utilidades.LimpiaMensajeError(exObj.Message)
                         , Utilidades.LimpiaMensajeError(exObj.Message)
                         , String.Empty, "");
            }
            finally
            {
                if (listaDataCensoCamasUCI != null)
                {
                    listaDataCensoCamasUCI = null;
                }
            }
        }

        /// <summary>
        /// Same as ConsultarCamasUciCtrl_DB_DUES, including column mapping, empty handling and
        /// error shape, but reads the general listing procedure instead of the control one.
        /// </summary>
        public MensajesRetornar ConsultarCamasUciGrl_DB_DUES(string userApp)
        {
            IList<dataCensoCamasUCI> listaDataCensoCamasUCI = new List<dataCensoCamasUCI>();

            try
            {
                using (DbCommand dbCommand = this._DB.GetStoredProcCommand("inzCensoCamas_ConsCensoCamasUciGral_DUES"))
                {
                    this._DB.AddInParameter(dbCommand, "UserApp", DbType.String, userApp);

                    using (IDataReader dataReader = this._DB.ExecuteReader(dbCommand))
                    {
                        while (dataReader.Read())
                        {
                            listaDataCensoCamasUCI.Add(new dataCensoCamasUCI()
                            {
                                CodHabilitacion = dataReader["CodHabilitacion"].ToString(),
                                NombreIps = dataReader["NombreIps"].ToString(),
                                Direccion = dataReader["Direccion"].ToString(),
                                CoordX = Convert.ToDecimal(dataReader["CoordX"]),
                                CoordY = Convert.ToDecimal(dataReader["CoordY"]),
                                CodLocalidad = Convert.ToByte(dataReader["CodLocalidad"]),
                                Localidad = dataReader["Localidad"].ToString(),
                                CodTurno = Convert.ToByte(dataReader["CodTurno"]),
                                Turno = dataReader["Turno"].ToString(),
                                CodGrupoCama = (int)dataReader["CodGrupoCama"],
                                GrupoCama = dataReader["GrupoCama"].ToString(),
                                CamasFuncionales = Convert.ToInt32(dataReader["CamasFuncionales"]),
                                CamasOcupadasTotal = Convert.ToInt32(dataReader["CamasOcupadasTotal"]),
                                CamasOcupadas_C19 = Convert.ToInt32(dataReader["CamasOcupadas_C19"]),
                                CamasAsignadas_C19 = Convert.ToInt32(dataReader["CamasAsignadas_C19"]),
                                CamasDisponibles = Convert.ToInt32(dataReader["CamasDisponibles"]),
                                CodTipoEntidad = Convert.ToByte(dataReader["CodTipoEntidad"]),
                                TipoEntidad = dataReader["TipoEntidad"].ToString(),
                                CodSubred = Convert.ToByte(dataReader["CodSubred"]),
                                Subred = dataReader["Subred"].ToString(),
                                FechCenso = Convert.ToDateTime(dataReader["FechaCenso"]),
                                TipoCenso = dataReader["ClasifCenso"].ToString()
                            });
                        }
                    }
                }

                // A non-empty list is returned as the payload with ConsExitosa; an empty one gives
                // Vacio and null.
                return new MensajesRetornar(listaDataCensoCamasUCI.Count > 0 ? (int)Transacciones.ConsExitosa : (int)Transacciones.Vacio
                                         , listaDataCensoCamasUCI.Count > 0 ? Utilidades.GetDescriptionFromEnumValue(Transacciones.ConsExitosa) : Utilidades.GetDescriptionFromEnumValue(Transacciones.Vacio)
                                         , listaDataCensoCamasUCI.Count > 0 ? listaDataCensoCamasUCI : null
                                         , String.Empty, "");
            }
            catch (Exception exObj)
            {
                // Logs the partially filled list, as in the control listing, because this method
                // has no parameter object to record.
                Utilidades.sqlInzSMSInsErrorBitacora(ref this._DB, MethodBase.GetCurrentMethod().Name, exObj.Message, Newtonsoft.Json.JsonConvert.SerializeObject(listaDataCensoCamasUCI, Newtonsoft.Json.Formatting.None), this.codApp);

                return new MensajesRetornar((int)Transacciones.ErrorTransaccion
                         , Utilidades.GetDescriptionFromEnumValue(Transacciones.ErrorTransaccion) + " => " + Utilidades.LimpiaMensajeError(exObj.Message)
                         , Utilidades.LimpiaMensajeError(exObj.Message)
                         , String.Empty, "");
            }
            finally
            {
                if (listaDataCensoCamasUCI != null)
                {
                    listaDataCensoCamasUCI = null;
                }
            }

        }
    }
}
