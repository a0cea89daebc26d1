using System;

namespace Lanvenia.Forms.Models
{
    /// <summary>
    /// The token that the owner lookup sends as a bearer credential.
    /// </summary>
    public class TokenResponse
    {
        public string Token { get; set; }

        public DateTime Expiration { get; set; }
    }
}
