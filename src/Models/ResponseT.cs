namespace Lanvenia.Forms.Models
{
    /// <summary>
    /// A service answer with a typed Result.
    /// </summary>
    public class Response<T>
    {
        public bool IsSuccess { get; set; }

        public string Message { get; set; }

        public T Result { get; set; }
    }
}
