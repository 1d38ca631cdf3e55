/*
 * Carries a flat set of census values for one CodHabilitacion with no JSON attributes, so every
 * property serializes under its own name. Five code and text pairs sit side by side:
 * CodLocalidad/Localidad, CodTurno/Turno, CodGrupoCama/GrupoCama, CodSubred/Subred and
 * CodTipoEntidad/TipoEntidad. Nothing here keeps each pair consistent, so both halves must be set
 * together.
 */
using System;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Data.SqlClient;
using DRABETRO.PorcOcupacion.Comunes;


namespace DRABETRO.PorcOcupacion.Data
{
    #region DataCells

    public class dataCensoCamasUCI
    {
        public string CodHabilitacion { get; set; }
        public string NombreIps { get; set; }
        public string Direccion { get; set; }
        public decimal CoordX { get; set; }
        public decimal CoordY { get; set; }
        /// <summary>
        /// The byte codes hold 0 to 255, with 0 as the unset default. For CodTurno, 0 also lies
        /// outside the Turnos members 1 to 3.
        /// </summary>
        public byte CodLocalidad { get; set; }
        public string Localidad { get; set; }
        public byte CodTurno { get; set; }
        public string Turno { get; set; }
        public int CodGrupoCama { get; set; }
        public string GrupoCama { get; set; }
        /// <summary>
        /// These counts are int, unlike the decimal counts of dataCensoCamas. Nothing here derives
        /// CamasDisponibles from CamasFuncionales and CamasOcupadasTotal, so each count must be set
        /// on its own.
        /// </summary>
        public int CamasFuncionales { get; set; }
        public int CamasOcupadasTotal { get; set; }
        public int CamasOcupadas_C19 { get; set; }
        public int CamasAsignadas_C19 { get; set; }
        public int CamasDisponibles { get; set; }
        public byte CodSubred { get; set; }
        public string Subred { get; set; }
        public byte CodTipoEntidad { get; set; }
        public string TipoEntidad { get; set; }
        public DateTime FechCenso { get; set; }
        public string TipoCenso { get; set; }
        public dataCensoCamasUCI()
        {
            this.CodHabilitacion = string.Empty;
            this.NombreIps = string.Empty;
            this.Direccion = string.Empty;
            this.CoordX = 0.00m;
            this.CoordY = 0.00m;
            this.CodLocalidad = 0;
            this.Localidad = string.Empty;
            this.CodTurno = 0;
            this.Turno = string.Empty;
            this.CodGrupoCama = 0;
            this.GrupoCama = string.Empty;
            this.CamasFuncionales = 0;
            this.CamasOcupadasTotal = 0;
            this.CamasOcupadas_C19 = 0;
            this.CamasAsignadas_C19 = 0;
            this.CamasDisponibles = 0;
            this.CodSubred = 0;
            this.Subred = string.Empty;
            this.CodTipoEntidad = 0;
            this.TipoEntidad = string.Empty;
            // FechCenso starts from Utilidades.RetornaFchCbia, like the dates in the census
            // classes, so an unset row still carries that date rather than DateTime.MinValue.
            this.FechCenso = Utilidades.RetornaFchCbia();
            this.TipoCenso = string.Empty;
        }
    }
    #endregion
}
