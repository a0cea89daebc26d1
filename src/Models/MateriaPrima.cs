/*
 * Read from the service's JSON as a list by the raw-material entry records call; quantities are
 * float, the unit value decimal.
 */
namespace Lanvenia.Forms.Models
{
    /// <summary>
    /// A raw-material entry.
    /// </summary>
    public class MateriaPrima
    {
        public float Cantidad { get; set; }

        public string Codigo { get; set; }

        public string Responsable { get; set; }

        public string Nombre { get; set; }

        public float Presentacion { get; set; }

        public string UnidadMedida { get; set; }

        public decimal ValorUnitario { get; set; }
    }
}
