using System;

namespace Lanvenia.Forms.Models
{
    /// <summary>
    /// A search of one day's records; TipodeBusqueda says which.
    /// </summary>
    public class RegistroConsulta
    {
        public string Email { get; set; }

        public DateTime FechaIngreso { get; set; }

        public string TipodeBusqueda { get; set; }
    }
}
