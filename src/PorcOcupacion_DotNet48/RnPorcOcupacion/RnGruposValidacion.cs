namespace DRABETRO.PorcOcupacion.Rn
{
    /// <summary>
    /// Grupo de cama con el número de veces que se repite en el detalle del censo
    /// </summary>
    public class b<TCodigo, TCantidad>
    {
        public TCodigo Code { get; }
        public TCantidad Count { get; }

        public b(TCodigo code, TCantidad count)
        {
            this.Code = code;
            this.Count = count;
        }
    }

    /// <summary>
    /// Grupo de cama con sus camas disponibles en el detalle del censo
    /// </summary>
    public class c<TCodigo, TDisponibles>
    {
        public TCodigo Code { get; }
        public TDisponibles DispZero { get; }

        public c(TCodigo code, TDisponibles dispZero)
        {
            this.Code = code;
            this.DispZero = dispZero;
        }
    }
}
