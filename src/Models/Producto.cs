namespace Lanvenia.Forms.Models
{
    /// <summary>
    /// A product of the catalogue.
    /// </summary>
    public class Producto
    {
        public string Nombre { get; set; }

        public string Codigo { get; set; }

        public string ImagenCompleta { get; set; }
    }
}
