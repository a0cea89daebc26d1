namespace Lanvenia.Forms.Models
{
    /// <summary>
    /// The signed-in user. RoleId 1 is Propietario and 2 is Obrero.
    /// </summary>
    public class OwnerResponse
    {
        public string Email { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        public string Cargo { get; set; }

        public int RoleId { get; set; }
    }
}
