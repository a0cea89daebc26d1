namespace Lanvenia.Forms.Models
{
    /// <summary>
    /// A service answer whose Result is a list of the type asked for.
    /// </summary>
    public class Response
    {
        public bool IsSuccess { get; set; }

        public string Message { get; set; }

        public object Result { get; set; }
    }
}
