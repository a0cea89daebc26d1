namespace Lanvenia.Forms.Models
{
    /// <summary>
    /// An exit of finished product or of raw material, told apart by Tipo.
    /// </summary>
    public class SalidaPTAPP
    {
        public float Cantidad { get; set; }

        public string Email { get; set; }

        public string Codigo { get; set; }

        public string Nombre { get; set; }

        public byte[] ImageArray { get; set; }

        public double Porcentajedeperdida { get; set; }

        public string Responsable { get; set; }

        public bool Retorno { get; set; }

        public string Tipo { get; set; }
    }
}
