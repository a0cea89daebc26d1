namespace Lanvenia.Forms.Models
{
    /// <summary>
    /// One stock line: what is left of a code, its unit and its worth.
    /// </summary>
    public class InventarioPt
    {
        public float Cantidad { get; set; }

        public string Codigo { get; set; }

        public string Nombre { get; set; }

        public string UnidadMedida { get; set; }

        public decimal Valorunitario { get; set; }

        public decimal TotalDinero { get; set; }
    }
}
