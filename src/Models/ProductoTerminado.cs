/*
 * Deserialized in lists by the finished-product entry records call; unlike the other entries,
 * Cantidad here is a whole number.
 */
using System;

namespace Lanvenia.Forms.Models
{
    /// <summary>
    /// A finished-product entry.
    /// </summary>
    public class ProductoTerminado
    {
        public int Cantidad { get; set; }

        public string Codigo { get; set; }

        public string Responsable { get; set; }

        public string Nombre { get; set; }

        public DateTime FechaIngreso { get; set; }
    }
}
