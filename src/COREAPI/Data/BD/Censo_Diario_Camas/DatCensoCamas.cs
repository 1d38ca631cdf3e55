/*
 * Holds the shapes that carry the daily bed census: query filters, a response with a status and a
 * list of transaction messages, a master record that owns a list of detail rows, and bed group
 * entries. Newtonsoft's JsonIgnore keeps keys, entity codes and audit fields out of JSON in both
 * directions. Deserialized objects therefore keep their constructor defaults for those fields
 * until code sets them. Constructors set strings to empty, numbers to zero, lists to new empty
 * lists and dates from Utilidades.RetornaFchCbia, so no property starts null.
 */
using System;
using System.Collections.Generic;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Data.SqlClient;
using DRABETRO.PorcOcupacion.Comunes;
using Newtonsoft.Json;

namespace DRABETRO.PorcOcupacion.Data
{
    #region DataCells

    /// <summary>
    /// Query filter whose defaults leave codTurno at 0, which is not a MensajesGrles.Turnos member.
    /// To name a shift, the field needs 1, 2 or 3.
    /// </summary>
    public class dataQueryParams
    {
        public string codHabilitacion { get; set; }
        public DateTime fechaCenso { get; set; }
        public Byte codTurno { get; set; }
        public int idGrupoCama { get; set; }

        public dataQueryParams()
        {
            this.codHabilitacion = string.Empty;
            this.fechaCenso = Utilidades.RetornaFchCbia();
            this.codTurno = 0;
            this.idGrupoCama = 0;
        }
    }

    public class dataMessageContent
    {
        /// <summary>
        /// Short, so a MensajesGrles.Transacciones value cast to short fits unchanged, for example
        /// -1 for ErrorTransaccion or 13 for ErrorGenerico.
        /// </summary>
        public short transCode { get; set; }
        public string transDescription { get; set; }

        public dataMessageContent()
        {
            this.transCode = 0;
            this.transDescription = string.Empty;
        }
    }


    /// <summary>
    /// Because messageContent starts as an empty list, a response with no messages serializes as an
    /// empty array rather than null.
    /// </summary>
    public class dataResponseCensoCamas
    {
        public short statusCode { get; set; }
        public IList<dataMessageContent> messageContent { get; set; }

        public dataResponseCensoCamas()
        {
            this.statusCode = 0;
            this.messageContent = new List<dataMessageContent>();
        }
    }

    /// <summary>
    /// Detail row of a census. Only idGrupoCama, grupoCama, the eight bed figures and conversion
    /// reach JSON. moduleID, codHabilitacion, the census ids, idTurno, codEse, codEnt and the audit
    /// fields stay out of it.
    /// </summary>
    public class dataCensoCamas
    {
        [JsonIgnore]
        public int moduleID { get; set; }

        [JsonIgnore]
        public string codHabilitacion { get; set; }

        [JsonIgnore]
        public int idCensoMaestro { get; set; }

        [JsonIgnore]
        public int idCensoCamas { get; set; }

        public int idGrupoCama { get; set; }

        public string grupoCama { get; set; }

        [JsonIgnore]
        public int idTurno { get; set; }

        [JsonIgnore]
        public string codEse { get; set; }

        [JsonIgnore]
        public string codEnt { get; set; }

        /// <summary>
        /// Bed figures are decimal here but int in dataCensoCamasUCI, so a fractional value would
        /// need rounding or truncation if copied there.
        /// </summary>
        public decimal camasDisponibles { get; set; }
        public decimal camasOcupadas { get; set; }
        public decimal camasOcupCovid { get; set; }
        public decimal camasNoOcupadas { get; set; }
        public decimal camasExpancion { get; set; }
        public decimal sobreCupo { get; set; }
        public decimal camasAsigCovid { get; set; }
        public Boolean conversion { get; set; }
        public decimal camasConvertida { get; set; }
        [JsonIgnore]
        public int createdByUser { get; set; }
        [JsonIgnore]
        public DateTime createdDate { get; set; }

        public dataCensoCamas()
        {
            this.moduleID = 0;
            this.codHabilitacion = string.Empty;
            this.idCensoMaestro = 0;
            this.idCensoCamas = 0;
            this.idGrupoCama = 0;
            this.grupoCama = string.Empty;
            this.idTurno = 0;
            this.codEse = string.Empty;
            this.codEnt = string.Empty;
            this.camasDisponibles = 0;
            this.camasOcupadas = 0;
            this.camasOcupCovid = 0;
            this.camasNoOcupadas = 0;
            this.camasExpancion = 0;
            this.sobreCupo = 0;
            this.camasAsigCovid = 0;
            this.conversion = false;
            this.camasConvertida = 0;
            this.createdByUser = 0;
            this.createdDate = Utilidades.RetornaFchCbia();
        }
    }

    /// <summary>
    /// Master record whose detail rows live in censoCamasDetalle. Unlike in the detail rows,
    /// codHabilitacion, idCensoMaestro and idTurno are serialized here. idTurno is int while Turnos
    /// and codTurno are byte-sized.
    /// </summary>
    public class dataCensoCamasMaestro
    {
        [JsonIgnore]
        public int moduleID { get; set; }
        [JsonIgnore]
        public string codEse { get; set; }
        [JsonIgnore]
        public string codEnt { get; set; }
        public string codHabilitacion { get; set; }

        public int idCensoMaestro { get; set; }
        public int idTurno { get; set; }

        public int camillasRetenidas { get; set; }
        public int camillasAislamiento { get; set; }
        public int camasAisladasPediatria { get; set; }
        public int camasAisladasAdultos { get; set; }
        public short ventiHab { get; set; }
        public short ventiOcup { get; set; }
        public short ventiDisp { get; set; }
        public string equiposFS { get; set; }
        public string salasCxFS { get; set; }
        public string quienReporta { get; set; }
        [JsonIgnore]
        public int createdByUser { get; set; }
        /// <summary>
        /// createdDate is serialized here but JsonIgnore'd in dataCensoCamas and GruposCamas, so a
        /// client-supplied creation date can land only on the master.
        /// </summary>
        public DateTime createdDate { get; set; }
        public DateTime fechaCenso { get; set; }

        public IList<dataCensoCamas> censoCamasDetalle { get; set; }

        public dataCensoCamasMaestro()
        {
            this.moduleID = 0;
            this.codEse = string.Empty;
            this.codEnt = string.Empty;
            this.codHabilitacion = string.Empty;
            this.idCensoMaestro = 0;
            this.idTurno = 0;
            this.camillasRetenidas = 0;
            this.camillasAislamiento = 0;
            this.camasAisladasPediatria = 0;
            this.camasAisladasAdultos = 0;
            this.ventiHab = 0;
            this.ventiOcup = 0;
            this.ventiDisp = 0;
            this.equiposFS = string.Empty;
            this.salasCxFS = string.Empty;
            this.quienReporta = string.Empty;
            this.createdByUser = 0;

            this.createdDate = Utilidades.RetornaFchCbia();
            this.fechaCenso = Utilidades.RetornaFchCbia();

            // Starting with an empty list lets code add detail rows without a null check. A JSON
            // payload that omits censoCamasDetalle leaves this list in place, because the
            // constructor runs first.
            this.censoCamasDetalle = new List<dataCensoCamas>();

        }
    }

    /// <summary>
    /// Bed group entry. Only nomGrupo reaches JSON, so a serialized group carries its name without
    /// idGrupoCama, tipoGrupo or activo.
    /// </summary>
    public class GruposCamas
    {
        [JsonIgnore]
        public int moduleID { get; set; }
        [JsonIgnore]
        public int idGrupoCama { get; set; }
        public string nomGrupo { get; set; }
        [JsonIgnore]
        public string codEse { get; set; }
        [JsonIgnore]
        public string codEnt { get; set; }
        [JsonIgnore]
        public int createdByUser { get; set; }
        [JsonIgnore]
        public DateTime createdDate { get; set; }
        [JsonIgnore]
        public short tipoGrupo { get; set; }
        [JsonIgnore]
        public bool activo { get; set; }

        public GruposCamas()
        {
            this.moduleID = 0;
            this.idGrupoCama = 0;
            this.nomGrupo = string.Empty;
            this.codEse = string.Empty;
            this.codEnt = string.Empty;
            this.createdByUser = 0;
            this.createdDate = Utilidades.RetornaFchCbia();
            this.tipoGrupo = 0;
            // activo is the only default in this file that is true rather than zero, false, empty
            // or a date, so a new group starts active.
            this.activo = true;
        }
    }
    #endregion
}
