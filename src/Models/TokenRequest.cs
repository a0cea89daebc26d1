namespace Lanvenia.Forms.Models
{
    /// <summary>
    /// Credentials sent to get a token.
    /// </summary>
    public class TokenRequest
    {
        public string Username { get; set; }

        public string Password { get; set; }
    }
}
